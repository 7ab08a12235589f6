/*
 * Converts between DaliSequenceItem lists and .cot files through RigoCotHelper. Saving maps each
 * item to a RigoDaliSequenceItem. Loading maps each one back and restores the name, DTR flags and
 * address mode. DAPC entries are written as opcode 0 with the DAPC flag and come back through
 * RigoCommandId 999. Special entries swap Command and Level when loaded. Saving overwrites Level
 * on ordinary group and short-address items, which alters the caller's list.
 */
namespace NORMEMEX.Common.Devices.DALI;

public class DaliSequenceSerializer
{
    public static void SaveToCotFile(string filePath, List<DaliSequenceItem> items, byte devType)
    {
        // More than 255 items throws before anything is converted or written.
        if (items.Count > 255)
            throw new InvalidOperationException("最多支持255条命令");

        var rigoItems = items.Select(item => ConvertToRigoItem(item)).ToList();

        RigoCotHelper.ExportToCot(rigoItems, filePath, devType);
    }


    public static (List<DaliSequenceItem>, byte) LoadFromCotFile(string filePath)
    {
        // The devType read from the file drives the gear-type-specific name lookup and is returned
        // to the caller.
        var (rigoItems, devType) = RigoCotHelper.ImportFromCot(filePath);

        var items = rigoItems.Select(rigoItem => ConvertFromRigoItem(rigoItem, devType)).ToList();

        return (items, devType);
    }

    private static RigoDaliSequenceItem ConvertToRigoItem(DaliSequenceItem item)
    {
        if (item.CommandName == "DAPC")
        {
            AddressMode mode;
            byte target;

            // Address 255 means broadcast. Values 129–159 are read as a group address byte, so 133
            // gives group (133 >> 1) & 0x0F = 2. Any other value is a short address.
            if (item.Address == 255)
            {
                mode = AddressMode.Broadcast;
                target = 0x7F;
            }
            else if (item.Address >= 129 && item.Address <= 159)
            {
                mode = AddressMode.Group;
                target = (byte)((item.Address >> 1) & 0x0F);
            }
            else
            {
                mode = AddressMode.ShortAddress;
                target = item.Address;
            }

            // Opcode 0 with the flag true is the pair that GetRigoCommandId turns into 999, the id
            // that loading reads back as DAPC.
            return RigoCotHelper.CreateNormalCommand(0, (byte)item.Level, mode, target, item.Delay, true, item.GearType);
        }
        else if (item.AddressMode == AddressMode.Special)
        {
            // Passes Command as the opcode and Level as the data byte, with no address argument.
            return RigoCotHelper.CreateSpecialCommand(item.Command, (byte)item.Level, item.Delay, item.GearType);
        }
        else
        {
            AddressMode mode;
            byte target;

            if (item.Address == 255)
            {
                mode = AddressMode.Broadcast;
                target = 0x7F;
            }
            else if (item.Address >= 129 && item.Address <= 159)
            {
                mode = AddressMode.Group;
                target = (byte)((item.Address >> 1) & 0x0F);
                // Level is overwritten with the group address byte (133 stays 133), which changes
                // the caller's item.
                item.Level = item.Address;
            }
            else
            {
                mode = AddressMode.ShortAddress;
                target = item.Address;
                // Short address 5 becomes Level 11 (0x0B), the same byte DisplayFrame prints for
                // short-address commands.
                item.Level = (byte)(item.Address * 2 + 1);
            }

            return RigoCotHelper.CreateNormalCommand((byte)item.Command, (byte)item.Level, mode, target, item.Delay, false, item.GearType);
        }
    }

    private static DaliSequenceItem ConvertFromRigoItem(RigoDaliSequenceItem rigoItem, byte devType)
    {
        byte command = rigoItem.Opcode;

        // 支持广播和组地址，保持原始值往返一致
        byte address;
        // Special and broadcast entries both load as Address 0xFF. A group entry takes its Address
        // from Param, matching the address byte saved as the level.
        if (rigoItem.Mode == AddressMode.Special)
        {
            address = 0xFF;
        }
        else if (rigoItem.Mode == AddressMode.Broadcast)
        {
            address = 0xFF; // Broadcast地址
        }
        else if (rigoItem.Mode == AddressMode.Group)
        {
            address = rigoItem.Param; // Group地址
        }
        else
        {
            address = rigoItem.Target; // 短地址
        }

        var item = new DaliSequenceItem
        {
            Command = command,
            Address = address, // 支持广播和组地址的往返转换
            Level = rigoItem.Param,
            Delay = (ushort)rigoItem.DelayMs,
            GearType = rigoItem.GearType
        };

        // 确定命令名称和地址模式
        if (rigoItem.Mode == AddressMode.Special)
        {
            // Param is read as the special opcode and Opcode as the data byte, so Param 0xA3 with
            // Opcode 0x10 loads as DTR0 with Level 0x10.
            item.CommandName = GetSpecialCommandName(rigoItem.Param);
            item.AddressMode = AddressMode.Special;
            item.Level = command;
            item.Command = rigoItem.Param;
        }
        else
        {
            // 根据命令码查找命令名称（支持通用命令和AppExt命令）
            var cmd = DaliCommandIDs.DataList.FirstOrDefault(c => c.CommandData == command && (int)c.GearType == devType);
            // A match on both the command code and the file's device type wins. Otherwise the
            // first entry in DataList order with the same code names the item.
            if (cmd != null)
            {
                item.WithDTR0 = cmd.WithDTR0;
                item.WithDTR1 = cmd.WithDTR1;
                item.CommandName = cmd.Name;
            }
            else
            {
                cmd = DaliCommandIDs.DataList.FirstOrDefault(c => c.CommandData == command);
                if (cmd != null)
                {
                    item.WithDTR0 = cmd.WithDTR0;
                    item.WithDTR1 = cmd.WithDTR1;
                    item.CommandName = cmd.Name;
                }
                else
                {
                    item.CommandName = $"Unknown (0x{command:X2})";
                }
            }
        }
        // This runs after the lookup above and overrides its name, command and DTR flags. Level is
        // taken from Opcode instead of Param.
        if (rigoItem.RigoCommandId == 999)//广播或组地址
        {
            // 查找DAPC命令
            DaliCommand cmd = DaliCommandIDs.DataList.
                FirstOrDefault(c => c.Name == "DAPC");
            if (cmd != null)
            {
                item.Command = cmd.CommandData;
                item.CommandName = cmd.Name;
                item.WithDTR0 = cmd.WithDTR0;
                item.WithDTR1 = cmd.WithDTR1;
            }
            else
            {
                item.CommandName = "DAPC";
                item.Command = 0;
            }
            item.Level = rigoItem.Opcode;
        }
        // Mode is set last because UpdateAddressTypeDisplay reads AddressMode to build the label.
        item.AddressMode = rigoItem.Mode;
        item.UpdateAddressTypeDisplay();
        
        return item;
    }

    private static string GetSpecialCommandName(byte opcode)
    {
        // Covers the same opcodes as the RigoCommandMapping special table; any other byte gives an
        // Unknown name with its hex code.
        return opcode switch
        {
            0xA1 => "TERMINATE",
            0xA3 => "DTR0",
            0xA5 => "INITIALIZE",
            0xA7 => "RANDOMIZE",
            0xA9 => "COMPARE",
            0xAB => "WITHDRAW",
            0xAD => "PING",
            0xB1 => "SEARCHADDRH",
            0xB3 => "SEARCHADDRM",
            0xB5 => "SEARCHADDRL",
            0xB7 => "PROGRAM SHORT ADDRESS",
            0xB9 => "VERIFY SHORT ADDRESS",
            0xBB => "QUERY SHORT ADDRESS",
            0xBD => "PHYSICAL SELECTION",
            0xC1 => "ENABLE DEVICE TYPE",
            0xC3 => "DTR1",
            0xC5 => "DTR2",
            0xC7 => "WRITE MEMORY LOCATION",
            0xC9 => "WRITE MEMORY LOCATION NO REPLY",
            _ => $"Unknown (0x{opcode:X2})"
        };
    }
}
