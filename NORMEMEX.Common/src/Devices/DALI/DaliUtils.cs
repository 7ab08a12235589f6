/*
 * Turns raw DALI bus frames into display records by looking up addresses and commands in the
 * shared command table. GetDaliDaliMonitorItem reads a frame's length to choose how to decode it.
 * For two-byte frames it uses DaliAddress to classify the first byte, then calls FindDaliCmd to
 * resolve the command name and type. It also passes the previous frame in, so an ENABLE DEVICE
 * TYPE sent just before can switch the lookup to a device-type extension table. FindDaliCmd
 * searches DaliCommandIDs.DataList and edits the entry it finds, so every lookup shares and
 * changes that one list.
 */
using NORMEMEX.Common.Utils;
using NORMEMEX.ViewModels.IDALI.DataModels;




namespace NORMEMEX.Common.Devices.DALI;

public class DaliUtils
{

    public static List<BatchCommandItem> DALIFirmwareToBatchCommands(byte[] binData)
    {
        var commands = new List<BatchCommandItem> { };


        return commands;
    }

    /// <summary>
    /// The DALI type matches any type name starting with that prefix; other types must match
    /// exactly. The first match wins.
    /// </summary>
    public static DaliCommand FindDaliCmd(string type, byte cmdData)
    {
        // The search runs in DataList order and returns null when nothing matches. When several
        // entries share a prefix and a command byte, the one listed first decides the result.
        var item = DaliCommandIDs.DataList.FirstOrDefault(obj =>
        {
            if (type == DaliCommand.DALI_COMMAND_TYPE_DALI)
            {
                return obj.TypeName.StartsWith(DaliCommand.DALI_COMMAND_TYPE_DALI) && obj.CommandData == cmdData;

            }
            else
                return obj.TypeName == type && obj.CommandData == cmdData;
        }
        );

        if (item != null)
        {
            // This renames TypeName on the shared list entry itself, so the change persists for
            // later lookups.
            item.TypeName = item.TypeName.Replace("+", " ");
        }

        // Callers must handle a null return; every call site in GetDaliDaliMonitorItem checks for
        // it before reading Name or TypeName.
        return item;
    }


    /// <summary>
    /// Decodes one monitored frame. preData is the frame before it and decides how a command byte
    /// is read. Frames whose length is not 2, 3 or 4 get only their hex text.
    /// </summary>
    public static DaliMonitorItem GetDaliDaliMonitorItem(byte[] data, byte[] preData)
    {
        // Fields are filled only by the branch that matches the frame length. Frames of any other
        // length keep the new item's defaults for all fields except HexData.
        DaliMonitorItem item = new();

        // A two-byte frame holds an address byte followed by a command or level byte.
        if (data.Length == 2)
        {
            var b1 = data[0];
            var b2 = data[1];

            var addr = DaliAddress.GetDaliAddressInfo(b1);

            item.AddressType = addr.Description;
            item.Address = addr.AddressName;

            // For special commands the whole first byte picks the command, so the lookup uses b1
            // rather than b2.
            if (addr.Type == DaliAddressType.SPECIAL_COMMAND)
            {
                var cmd = FindDaliCmd(DaliCommand.DALI_COMMAND_TYPE_SPECIAL, b1);

                if (cmd != null)
                {
                    item.CommandName = cmd.Name;
                    item.CommandType = cmd.TypeName;
                }
            }
            else
            {
                // A clear bit 0 in the address byte marks a direct arc power frame, so the second
                // byte is the level.
                if (CommonUtils.GetBitValueFromInt(b1, 0) == 0)
                {
                    //DAPC

                    item.CommandName = $"DIRECT ARC POWER (DAPC) {b2}";
                    item.CommandType = DaliCommand.DALI_COMMAND_TYPE_DAP;
                }
                else
                {
                    // An ENABLE DEVICE TYPE in the previous frame makes this command an
                    // application-extended one for the device type given in that frame's second
                    // byte.
                    if (preData != null)
                    {
                        // This assumes preData holds at least two bytes when it matches the
                        // special command.
                        var cmdPre = FindDaliCmd(DaliCommand.DALI_COMMAND_TYPE_SPECIAL, preData[0]);
                        // When the previous frame's first byte is not a special command, it does
                        // not change how b2 is read, so b2 is decoded as a standard DALI command.
                        if (cmdPre == null)
                        {
                            var cmd = FindDaliCmd(DaliCommand.DALI_COMMAND_TYPE_DALI, b2);

                            if (cmd != null)
                            {
                                item.CommandName = cmd.Name;
                                item.CommandType = cmd.TypeName;
                            }
                            else
                            {
                                item.CommandName = "Undefined Command";
                                item.CommandType = DaliCommand.DALI_COMMAND_TYPE_UNDEFINED;
                            }
                        }
                        else
                        {
                            // This is an exact, case-sensitive match on Name. FindDaliCmd rewrites
                            // only TypeName, so the stored Name must read exactly this way.
                            if (cmdPre.Name == "ENABLE DEVICE TYPE")
                            {
                                //Extended command
                                if (preData[1] == 0x01)
                                {
                                    // For example, a previous frame whose second byte is 0x01
                                    // makes b2 be looked up in the device type 1 extension table.
                                    var cmd0 = FindDaliCmd(DaliCommand.DALI_COMMAND_TYPE_APPEXTDT1, b2);
                                    // CommandType is set from the constant, not from
                                    // cmd0.TypeName, so the extension type still shows when b2 has
                                    // no entry in that table.
                                    item.CommandType = DaliCommand.DALI_COMMAND_TYPE_APPEXTDT1;

                                    if (cmd0 != null)
                                    {
                                        item.CommandName = cmd0.Name;
                                    }
                                    else
                                    {
                                        item.CommandName = "Undefined Command";
                                    }
                                }
                                else if (preData[1] == 0x06)
                                {
                                    var cmd = FindDaliCmd(DaliCommand.DALI_COMMAND_TYPE_APPEXTDT6, b2);
                                    item.CommandType = DaliCommand.DALI_COMMAND_TYPE_APPEXTDT6;

                                    if (cmd != null)
                                    {
                                        item.CommandName = cmd.Name;
                                    }
                                    else
                                    {
                                        item.CommandName = "Undefined Command";
                                    }
                                }
                                else if (preData[1] == 0x08)
                                {
                                    var cmd = FindDaliCmd(DaliCommand.DALI_COMMAND_TYPE_APPEXTDT8, b2);
                                    item.CommandType = DaliCommand.DALI_COMMAND_TYPE_APPEXTDT8;

                                    if (cmd != null)
                                    {
                                        item.CommandName = cmd.Name;
                                    }
                                    else
                                    {
                                        item.CommandName = "Undefined Command";
                                    }
                                }
                                else
                                {
                                    // For any other device type, its number is appended in decimal
                                    // after a space; a previous second byte of 0x11 appends "17".
                                    // No table lookup is made for these.
                                    item.CommandType = $"{DaliCommand.DALI_COMMAND_TYPE_APPEXTDT} {preData[1]}";
                                    item.CommandName = "Undefined AppExt Command";
                                }

                            }
                            else
                            {
                                // A special command other than ENABLE DEVICE TYPE in the previous
                                // frame has no effect, and this frame decodes the same way as with
                                // no special predecessor.
                                var cmd = FindDaliCmd(DaliCommand.DALI_COMMAND_TYPE_DALI, b2);

                                if (cmd != null)
                                {
                                    item.CommandName = cmd.Name;
                                    item.CommandType = cmd.TypeName;
                                }
                                else
                                {
                                    item.CommandName = "Undefined Command";
                                    item.CommandType = DaliCommand.DALI_COMMAND_TYPE_UNDEFINED;
                                }
                            }
                        }
                    }
                    else
                    {
                        // data[1] is the same byte as b2, so with no previous frame this branch
                        // gives the same result as the non-special case above.
                        var cmd = FindDaliCmd(DaliCommand.DALI_COMMAND_TYPE_DALI, data[1]);

                        if (cmd != null)
                        {
                            item.CommandName = cmd.Name;
                            item.CommandType = cmd.TypeName;
                        }
                        else
                        {
                            item.CommandName = "Undefined Command";
                            item.CommandType = DaliCommand.DALI_COMMAND_TYPE_UNDEFINED;
                        }
                    }
                }
            }
        }
        else if (data.Length == 3)
        {

            // Three-byte frames are only labelled, not decoded. AddressType and Address are never
            // set for them.
            item.CommandName = "Undefined Command";
            item.CommandType = DaliCommand.DALI_COMMAND_TYPE_DALI24;

        }
        else if (data.Length == 4)
        {
            // Four-byte frames are labelled in the same way, with the 32-bit undefined type and no
            // address decoding.
            item.CommandName = "Undefined Command";
            item.CommandType = DaliCommand.DALI_COMMAND_TYPE_UNDEFINED_32;
        }

        // The loop runs for every frame length, including lengths that match no branch. Each byte
        // becomes two uppercase hex digits with no separator.
        foreach (var d in data)
        {
            // HexData is appended to, not assigned, so the hex text holds every byte in order, for
            // example "FF05".
            item.HexData += d.ToString("X2");
        }

        return item;
    }


}
