/*
 * Drives a DALI bus through the shared DALIDevice.Instance. Each sender builds a two- or
 * three-byte forward frame, and DaliFrame.ParseResponseWithAnswerFramesToGetValue turns the reply
 * into an int; a negative value means no usable answer, and -3 is read as no reply at all. Small
 * wrappers send one command, and the higher routines chain them: they load DTR0, DTR1 or DTR2
 * before the command that reads them, walk memory banks location by location, and scan short
 * addresses 0 to 63. Unaddressed gear is found with the Initialise, Randomize and search-address
 * steps, then given a short address by the bitwise search in AutoAssignNewShortAddress. When
 * isBlockDA24 is true, routines wrap their traffic in the start and stop quiescent-mode commands,
 * while the Get...Batch methods only build BatchCommandItem descriptions and put nothing on the
 * bus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NORMEMEX.Common.Devices.DALI
{
    /// <summary>
    /// Holds no fields and every method is static, so the only state shared between calls is what
    /// DALIDevice.Instance and the gear keep, such as the DTR registers and the search address;
    /// that is why the order of calls matters.
    /// </summary>
    public class DALIManager
    {
        /// <summary>
        /// 查询DALI灯头类型
        /// </summary>
        /// <param name="shortAddr">查询短地址</param>
        /// <returns>
        /// 返回DALI设备类型列表
        /// <para><number! Type Name</para>
        /// <para>0	fluorescent lamp</para>
        /// <para>1	emergency lighting (self-contained)</para>
        /// <para>2	discharge lamp (other than fluorescent lamp)</para>
        /// <para>3	LED lamp</para>
        /// <para>4	low voltage halogen lamp</para>
        /// <para>5	incandescent lamp dimmer</para>
        /// <para>6	DC Dimmer</para>
        /// <para>7	LED</para>
        /// <para>8	Colour/Colour temperature control</para>
        /// <para>255 	multiple types</para>
        /// </returns>
        public static async Task<List<byte>> QueryDALIDeviceTypeByShortAddress(int shortAddr)
        {
            List<byte> result = new List<byte>();

            // The address byte comes from GetDaliAddressByType with false as its last argument, as
            // in every addressed query here; only SendDirectArcPowerCmd passes true.
            byte[] data = new byte[]
            {
                    Convert.ToByte(DaliAddress.GetDaliAddressByType(shortAddr, DaliAddressType.SHORT_ADDRESS, false)),
                    0x99
            };

            var retDeviceType = await DALIDevice.Instance.SendData(data, DaliCommand.CommandRepeatOptions.ONE_TIME);
            // A failed transport returns the empty list, as does a negative parsed answer below,
            // so a caller cannot tell an absent gear from a failed send.
            if (retDeviceType.success)
            {
                int retDeviceTypeByte = DaliFrame.ParseResponseWithAnswerFramesToGetValue(retDeviceType.frames);
                if (retDeviceTypeByte < 0)
                    return result;




                // 255 marks several device types, so the follow-up query is repeated and each
                // answer is added until 254 or no answer comes. Example: answers 255, then 6, 8
                // and 254 give the list [6, 8]; a single first answer of 6 gives [6].
                if (retDeviceTypeByte == 255)
                {

                    // There is no count limit: the loop leaves only on an answer of 254 or a
                    // negative value, and it does not look at retNextDeviceType.success.
                    while (true)
                    {
                        byte[] data1 = new byte[]
                        {
                            Convert.ToByte(DaliAddress.GetDaliAddressByType(shortAddr, DaliAddressType.SHORT_ADDRESS, false)),
                            0xa7
                        };

                        var retNextDeviceType = await DALIDevice.Instance.SendData(data1, DaliCommand.CommandRepeatOptions.ONE_TIME);
                        int retNextDeviceByte = DaliFrame.ParseResponseWithAnswerFramesToGetValue(retNextDeviceType.frames);
                        if (retNextDeviceByte == 254 || retNextDeviceByte < 0)
                            break;
                        result.Add(Convert.ToByte(retNextDeviceByte));

                    }
                }
                else
                {
                    result.Add(Convert.ToByte(retDeviceTypeByte));
                }


                // 如果 retDeviceTypeByte 是 0xff, 表示多种设备类型组合在一起


            }

            return result;
        }

        /// <summary>
        /// Builds, without sending, a batch item holding just the command byte, the address type
        /// and the repeat option; no short address is stored in it, so whatever sends the batch has
        /// to supply one.
        /// </summary>
        public static BatchCommandItem GetSendDataWithoutAnswerBatchCmd(byte cmd,
            DaliAddressType addressType = DaliAddressType.SHORT_ADDRESS,
            DaliCommand.CommandRepeatOptions repeatOptions = DaliCommand.CommandRepeatOptions.ONE_TIME)
        {
            BatchCommandItem item = new BatchCommandItem();
            item.TargetType = addressType;
            item.Data = new int[] { cmd };
            item.RepeatOptions = repeatOptions;
            return item;
        }

        /// <summary>
        /// 发送DALI命令，不需要应答和参数
        /// </summary>
        /// <param name="shortAddr"></param>
        /// <param name="cmd"></param>
        /// <returns>命令状态:true——命令有效可发送；false——命令无效(应答帧不符合预期值)</returns>
        public static async Task<bool> SendDataWithoutAnswer(byte shortAddr,
            byte cmd, DaliAddressType addressType = DaliAddressType.SHORT_ADDRESS,
            DaliCommand.CommandRepeatOptions repeatOptions = DaliCommand.CommandRepeatOptions.ONE_TIME)
        {
            byte[] cmdData = new byte[]
            {
                Convert.ToByte(DaliAddress.GetDaliAddressByType(shortAddr, addressType, false)),
                cmd
            };
            // ret.success is not looked at here; the result rests only on the parsed answer.
            var ret = await DALIDevice.Instance.SendData(cmdData, repeatOptions);
            int value = DaliFrame.ParseResponseWithAnswerFramesToGetValue(ret.frames);
            // True only when the parsed value is -3, meaning the gear sent no reply; any answer
            // byte or any other negative code gives false. Example: an answer of 0x05 returns
            // false.
            return value == -3;
        }

        /// <summary>
        /// 通知符合DALI命令有带参数
        /// </summary>
        /// <param name="shortAddr"></param>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public static async Task<byte?> SendDataWithAnswer(byte shortAddr,
            byte cmd, DaliAddressType addressType = DaliAddressType.SHORT_ADDRESS,
            DaliCommand.CommandRepeatOptions repeatOptions = DaliCommand.CommandRepeatOptions.ONE_TIME)
        {
            byte[] cmdData = new byte[]
            {
                Convert.ToByte(DaliAddress.GetDaliAddressByType(shortAddr, addressType, false)),
                cmd
            };
            var ret = await DALIDevice.Instance.SendData(cmdData, repeatOptions);
            int value = DaliFrame.ParseResponseWithAnswerFramesToGetValue(ret.frames);
            // Every negative code, -3 included, becomes null, so a missing answer and a transport
            // error look the same to the caller; values 0 to 255 come back as the byte.
            if (value < 0)
            {
                return null;
            }
            return Convert.ToByte(value);
        }

        /// <summary>
        /// 发送IEC62386-102 IC_Compare命令
        /// </summary>
        public static async Task<DALISendDataResponse> Send102CompareCmd()
        {
            // The special commands below carry no short address: the first byte selects the
            // command and the second is its data, 0x00 where none is needed. The response goes
            // back unparsed for the caller to read.
            return await DALIDevice.Instance.SendData(new byte[] { 0xA9, 0x00 }, DaliCommand.CommandRepeatOptions.ONE_TIME);
        }

        /// <summary>
        /// 发送IEC62386-102 IC_Terminate命令
        /// </summary>
        public static async Task<DALISendDataResponse> Send102TerminateCmd()
        {
            return await DALIDevice.Instance.SendData(new byte[] { 0xA1, 0x00 }, DaliCommand.CommandRepeatOptions.ONE_TIME);
        }

        /// <summary>
        /// 发送IEC62386-102 IC_Randomize命令
        /// </summary>
        public static async Task<DALISendDataResponse> Send102RandomizeCmd()
        {
            // Sent with REPEAT, like Initialise, while Compare, Terminate, Withdraw, program short
            // address and the three search-address bytes go out once.
            return await DALIDevice.Instance.SendData(new byte[] { 0xA7, 0x00 }, DaliCommand.CommandRepeatOptions.REPEAT);
        }

        /// <summary>
        /// 发送IEC62386-102 IC_PrgShortAddress命令
        /// </summary>
        /// <param name="shortAddr"></param>
        public static async Task<DALISendDataResponse> Send102ProgramShortAddressCmd(int shortAddr)
        {
            // Expects the address byte already encoded: AutoAssignNewShortAddress passes the
            // output of GetDaliAddressByType, not the 0 to 63 index. The cast keeps only the low 8
            // bits of larger values.
            return await DALIDevice.Instance.SendData(new byte[] { 0xB7, (byte)shortAddr }, DaliCommand.CommandRepeatOptions.ONE_TIME);
        }

        /// <summary>
        /// 向广播地址发送快速寻址命令序列 DTR0 = 0xff -> 短地址命令， dtr0 = 128 -> 设置短地址
        /// </summary>
        public static async Task<DALISendDataResponse> SendSetShortAddressToBrocastWithoutDTR0Cmd()
        {
            // Broadcast (0xFF) of command 0x80 with REPEAT; it uses whatever DTR0 already holds,
            // and NewSearchDevices loads 255 into DTR0 just before calling it.
            return await DALIDevice.Instance.SendData(new byte[] { 0xff, 0x80 }, DaliCommand.CommandRepeatOptions.REPEAT);
        }

        /// <summary>
        /// 发送直接亮度控制命令
        /// </summary>
        /// <param name="shortAddr">短地址</param>
        /// <param name="level">level</param>
        /// <returns></returns>
        public static async Task<bool> SendDirectArcPowerCmd(byte shortAddr, byte level)
        {
            DaliAddressType addressType = DaliAddressType.SHORT_ADDRESS;
            // 0xFF selects the broadcast address type instead of being encoded as short address
            // 255.
            if (shortAddr == 0xff)
                addressType = DaliAddressType.ALL;

            // The only call that passes true to GetDaliAddressByType, so this address byte differs
            // from the one built for command frames; level goes out as the second byte, with
            // REPEAT.
            byte cmdAddr = (byte)DaliAddress.GetDaliAddressByType(shortAddr, addressType, true);
            var result = await DALIDevice.Instance.SendData(new byte[]
            {
                cmdAddr,
                level
            }, DaliCommand.CommandRepeatOptions.REPEAT);
            // Only transport success is reported; no answer is parsed.
            return result.success;
        }

        /// <summary>
        /// 发送DTR1(高字节)、DTR0(低字节)、发送带1字节参数的命令
        /// </summary>
        /// <param name="shortAddr">短地址</param>
        /// <param name="mirekValue">mirek色温  2200 2500 2700 3000 4000 5000 6500 8000  </param>
        /// <returns></returns>
        public static async Task<bool> SendSetColorTemeratureCmd(byte shortAddr, int mirekValue)
        {
            int colorH = 0xff;
            int colorL = 0xff;
            // Splits the 16-bit value into DTR1 (high byte) and DTR0 (low byte). Example: 250 =
            // 0x00FA loads DTR1 = 0x00 and DTR0 = 0xFA; the 0xFFFF case gives 0xFF in both, the
            // same as the split would.
            if (mirekValue != 0xffff)
            {
                colorH = (mirekValue >> 8) & 0xff;
                colorL = mirekValue & 0xff;
            }

            bool dtr1Ret = (await Send102DTR1Cmd((byte)colorH)).success;

            bool dtr0Ret = (await Send102DTR0Cmd((byte)colorL)).success;

            // Device type 8 is enabled before each of the two addressed commands, 0xE7 and then
            // 0xE2, so each of them follows its own enable frame.
            bool enableDT8Ret = (await SendEnableDeviceType(8)).success;

            bool ans = await SendDataWithoutAnswer(shortAddr, 0xE7);
            enableDT8Ret = (await SendEnableDeviceType(8)).success;
            ans = await SendDataWithoutAnswer(shortAddr, 0xE2);

            // enableDT8Ret and ans were overwritten by the second pair, so the result combines the
            // two DTR writes with only the second enable and the 0xE2 command.
            bool optRet = dtr1Ret && dtr0Ret && enableDT8Ret && ans;

            return optRet;
        }

        /// <summary>
        /// 设置新短地址
        /// </summary>
        /// <param name="shortAddress">旧短地址</param>
        /// <param name="targetAddr">新短地址</param>
        /// <returns></returns>
        public static async Task<bool> Send102SetShortAddress(byte shortAddress, byte targetAddr)
        {
            // targetAddr goes into DTR0 exactly as given, with no encoding; command 0x80 is then
            // sent twice to the old short address. SendDataWithoutAnswer counts only a missing
            // reply as success, and both steps must succeed for true.
            bool retDtr0 = (await Send102DTR0Cmd(targetAddr)).success;
            bool cmdRet = await SendDataWithoutAnswer(shortAddress, 0x80, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.REPEAT);


            return retDtr0 && cmdRet;
        }

        /// <summary>
        /// 发送IEC62386-102 IC_Whithdraw命令
        /// </summary>
        public static async Task<DALISendDataResponse> Send102WithdrawCmd()
        {
            return await DALIDevice.Instance.SendData(new byte[] { 0xAB, 0x00 }, DaliCommand.CommandRepeatOptions.ONE_TIME);
        }

        /// <summary>
        /// 发送设置短地址后的确认命令
        /// </summary>
        /// <param name="shortAddr">当前短地址</param>
        public static async Task<DALISendDataResponse> Send102QueryShortAddress(int shortAddr)
        {
            // Like Send102ProgramShortAddressCmd, this takes the encoded address byte;
            // AutoAssignNewShortAddress reads its answer to confirm that the gear took the
            // address.
            return await DALIDevice.Instance.SendData(new byte[] { 0xBB, (byte)shortAddr }, DaliCommand.CommandRepeatOptions.ONE_TIME);
        }

        /// <summary>
        /// 发送初始化命令->用于表明系统中存在接收无地址地址帧的控制设备
        /// </summary>
        public static async Task<DALISendDataResponse> Send102InitializeCmd(DaliAddressType addressType)
        {
            // The data byte is 0xFF when addressType is UNADDRESSED and 0x00 for every other type.
            return await DALIDevice.Instance.SendData(new byte[] { 0xA5, (addressType == DaliAddressType.UNADDRESSED ? (byte)0xff : (byte)00) }, DaliCommand.CommandRepeatOptions.REPEAT);
        }

        /// <summary>
        /// 发送启动Quiescent Mode命令
        /// </summary>
        public static async Task<DALISendDataResponse> SendStartQuiescentModeCmd()
        {
            // Three-byte frame sent with REPEAT; SendStopQuiescentModeCmd differs only in its last
            // byte, and callers send the two around a block of traffic when isBlockDA24 is true.
            return await DALIDevice.Instance.SendData(new byte[] { 0xff, 0xfe, 0x1d }, DaliCommand.CommandRepeatOptions.REPEAT);
        }

        public static BatchCommandItem GetSendEnableDeviceTypeBatchCmd(byte dt = 6)
        {
            // Leaves TargetType and RepeatOptions at their defaults; dt defaults to 6, as in
            // SendEnableDeviceType.
            BatchCommandItem item = new BatchCommandItem();
            item.Data = new int[] { 0xc1, dt };
            return item;
        }

        /// <summary>
        /// 发送使能命令->用于指示哪一个控制装置实施的专门的应用程序扩展
        /// </summary>
        /// <param name="dt">device type</param>
        public static async Task<DALISendDataResponse> SendEnableDeviceType(byte dt = 0x06)
        {
            return await DALIDevice.Instance.SendData(new byte[] { 0xc1, dt }, DaliCommand.CommandRepeatOptions.ONE_TIME);
        }

        /// <summary>
        /// 发送停止Quiescent Mode命令
        /// </summary>
        public static async Task<DALISendDataResponse> SendStopQuiescentModeCmd()
        {
            return await DALIDevice.Instance.SendData(new byte[] { 0xff, 0xfe, 0x1e }, DaliCommand.CommandRepeatOptions.REPEAT);
        }

        /// <summary>
        /// 发送IEC62386-102 IC_SearchAddrL命令
        /// </summary>
        public static async Task<DALISendDataResponse> Send102SearchAddressLCmd(byte searchAddrL)
        {
            // H, M and L together make up the 24-bit search address that Compare tests. Each byte
            // is set by its own frame, which lets AutoAssignNewShortAddress change one byte at a
            // time.
            return await DALIDevice.Instance.SendData(new byte[] { 0xB5, searchAddrL }, DaliCommand.CommandRepeatOptions.ONE_TIME);
        }

        /// <summary>
        /// 发送IEC62386-102 IC_SearchAddrM命令
        /// </summary>
        public static async Task<DALISendDataResponse> Send102SearchAddressMCmd(byte searchAddrM)
        {
            return await DALIDevice.Instance.SendData(new byte[] { 0xB3, searchAddrM }, DaliCommand.CommandRepeatOptions.ONE_TIME);
        }

        /// <summary>
        /// 发送IEC62386-102 IC_SearchAddrH命令
        /// </summary>
        public static async Task<DALISendDataResponse> Send102SearchAddressHCmd(byte searchAddrH)
        {
            return await DALIDevice.Instance.SendData(new byte[] { 0xB1, searchAddrH }, DaliCommand.CommandRepeatOptions.ONE_TIME);
        }

        /// <summary>
        /// 根据短地址查询GTIN、SerialNumber
        /// </summary>
        /// <param name="shortAddress">drives短地址</param>
        /// <returns></returns>
        public static async Task<DALIDeviceIdent> QueryGTINByShortAddress(byte shortAddress, bool isBlockDA24 = true)
        {
            // A failed or short read, or one holding an unanswered location, returns an ident with
            // GTIN and serial number left at their default values, never null.
            DALIDeviceIdent ident = new DALIDeviceIdent();
            // Reads 16 locations of bank 0 from location 3 on. Result offsets 0 to 5 become the
            // GTIN, with offset 0 most significant; offsets 8 to 15 become the serial number, with
            // offset 8 least significant; offsets 6 and 7 are not used.
            byte bank = 0x00;
            byte startLocation = 0x03;
            byte readCount = 16;
            var readData = await Get102MemoryBankData(shortAddress, bank, startLocation, readCount, isBlockDA24);
            if (readData == null) return ident;
            if (readData.Count != readCount) return ident;
            if (readData.Any(v => v < 0)) return ident;
            List<int> gtinBytes = new List<int>();
            // Reversing puts the last GTIN byte at index 0, so the loop shifts it by 0 bits.
            // Example: bytes 00 00 00 00 12 34 give gtin 0x1234.
            gtinBytes.AddRange(readData.Take(6).Reverse());
            UInt64 gtin = 0;
            for (int i = 0; i < gtinBytes.Count; i++)
            {
                gtin |= (UInt64)gtinBytes[i] << i * 8;
            }
            ident.GTIN = gtin;
            List<int> snBytes = new List<int>();
            snBytes.AddRange(readData.Skip(8).Take(8));
            UInt64 sn = 0;
            for (int i = 0; i < snBytes.Count; i++)
            {
                sn |= (UInt64)snBytes[i] << i * 8;
            }
            // X2 gives at least two hex digits, PadLeft fills the text to 16 and ToLower
            // lowercases it. The result is the last ten digits, a dot, then the first six.
            // Example: sn 0x0102030405060708 gives "0102030405060708" and then
            // "0405060708.010203".
            string snStr = string.Format("{0:X2}", sn).PadLeft(16, '0').ToLower();
            ident.SerialNumber = $"{new string(snStr.Skip(6).ToArray())}.{new string(snStr.Take(6).ToArray())}";
            return ident;
        }

        /// <summary>
        ///根据短地址查询灯具群组情况
        /// </summary>
        /// <param name="shortAddress"></param>
        /// <returns></returns>
        public static async Task<List<int>?> QueryGroupsByShortAddress(int shortAddress)
        {
            List<int> result = new List<int>();
            // Both queries go out before either result is checked; the first answer fills bits 0
            // to 7 of the combined value and the second bits 8 to 15.
            var daliAddr = Convert.ToByte(DaliAddress.GetDaliAddressByType(shortAddress, DaliAddressType.SHORT_ADDRESS, false));
            DALISendDataResponse queryG0To7 = await DALIDevice.Instance.SendData(new byte[]{
                daliAddr,
                0xc0,
            }, DaliCommand.CommandRepeatOptions.ONE_TIME);
            var queryG8To15 = await DALIDevice.Instance.SendData(new byte[]{
                daliAddr,
                0xc1,
            }, DaliCommand.CommandRepeatOptions.ONE_TIME);
            if (queryG0To7.success && queryG8To15.success)
            {
                int valueL = DaliFrame.ParseResponseWithAnswerFramesToGetValue(queryG0To7.frames);
                int valueH = DaliFrame.ParseResponseWithAnswerFramesToGetValue(queryG8To15.frames);
                // A failed send or a missing answer on either query returns null, not an empty
                // list; an empty list means the gear answered but is in no group.
                if (valueL < 0 || valueH < 0) return null;
                // Example: valueL 0x05 and valueH 0x01 give 0x0105, so groups 0, 2 and 8 are
                // returned.
                int value = (valueH << 8) | valueL;
                for (int i = 0; i < 16; i++)
                {
                    // Index i is added when the helper returns 1 for bit i of the combined value.
                    bool groupBitValid = NORMEMEX.Common.Utils.CommonUtils.GetBitValueFromInt(value, i) == 1;
                    if (groupBitValid)
                        result.Add(i);
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// Always returns a node, never null. Gear that yields no type list, or only a type outside
        /// the cases below, is named like "Unknown (A5)" for address 5.
        /// </summary>
        public static async Task<DALINode> QueryDALINodeByShortAddress(int addr)
        {
            DALINode newNode = new DALINode();
            newNode.ShortAddress = addr;
            List<byte> devTypes = await QueryDALIDeviceTypeByShortAddress(addr);
            if (devTypes.Count > 0)
            {
                byte devType = devTypes[0];
                byte devCount = 0;
                // Only entries below 11 are counted, and the last such entry replaces devType.
                // Example: [6, 8] counts two and becomes 0xFF ("Multi"); [8] stays 8; [200] counts
                // none, so devType keeps 200 and falls through to Unknown.
                devTypes.ToList().ForEach(x =>
                {
                    if (x < 11)
                    {
                        devType = x;
                        devCount++;
                    }
                });

                devType = devCount > 1 ? (byte)0xff : devType;
                if (devType == (byte)DaliDevType.DevTypeEnumeration.COLOUR)
                {
                    newNode.DevType = new DaliDevType { TypeID = DaliDevType.DevTypeEnumeration.COLOUR, Name = DaliDevType.DevTypeEnumeration.COLOUR.ToString() };
                    newNode.DeviceName = string.Format("Color Control (A{0})", addr);
                }
                else if (devType == (byte)DaliDevType.DevTypeEnumeration.LED_LAMP)
                {
                    newNode.DevType = new DaliDevType { TypeID = DaliDevType.DevTypeEnumeration.LED_LAMP, Name = DaliDevType.DevTypeEnumeration.LED_LAMP.ToString() };
                    newNode.DeviceName = string.Format("LED (A{0})", addr);
                }
                else if (devType == (byte)DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY)
                {
                    newNode.DevType = new DaliDevType { TypeID = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY, Name = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY.ToString() };
                    newNode.DeviceName = string.Format("Emergency (A{0})", addr);
                }
                else if (devType == (byte)0xff)
                {
                    // Gear with several types is labelled "Multi" but gets the COLOUR type ID.
                    newNode.DevType = new DaliDevType { TypeID = DaliDevType.DevTypeEnumeration.COLOUR, Name = DaliDevType.DevTypeEnumeration.COLOUR.ToString() };
                    newNode.DeviceName = string.Format("Multi (A{0})", addr);
                }
                else
                {
                    newNode.DevType = new DaliDevType { TypeID = DaliDevType.DevTypeEnumeration.UNKNOWN, Name = DaliDevType.DevTypeEnumeration.UNKNOWN.ToString() };
                    newNode.DeviceName = string.Format("Unknown (A{0})", addr);
                }
            }
            else
            {
                newNode.DevType = new DaliDevType { TypeID = DaliDevType.DevTypeEnumeration.UNKNOWN, Name = DaliDevType.DevTypeEnumeration.UNKNOWN.ToString() };
                newNode.DeviceName = string.Format("Unknown (A{0})", addr);
            }

            return newNode;
        }

        /// <summary>
        /// The callback gets a progress message, the node found or null, the short address
        /// concerned (-1 when none is passed) and whether a device was found there.
        /// </summary>
        public delegate void OptTipsDelegate(string tips, DALINode node, int shortAddr = -1, bool valid = false);
        /// <summary>
        /// Scans the 64 short addresses for present gear, reading the groups and type of each one
        /// that answers and noting each silent address. With isExtension, it then runs unaddressed
        /// gear through Initialise and Randomize and hands out the silent addresses in ascending
        /// order through AutoAssignNewShortAddress. It returns null as soon as a required step
        /// fails, and that return skips the final stop-quiescent command.
        /// </summary>
        public static async Task<List<DALINode>?> ExtensionSearchDevices(OptTipsDelegate tipsCb, bool isExtension = false, bool isBlockDA24 = true)
        {
            List<DALINode> daliNodes = new List<DALINode>();
            List<byte> emptyLocations = new List<byte>();
            if (isBlockDA24)
            {
                var sendQSMode = await DALIManager.SendStartQuiescentModeCmd();
                if (!sendQSMode.success) return null;
            }
            //设置DTR0=128，为发送IC_PRG_SHORT命令做准备工作
            await DALIManager.Send102DTR0Cmd(128);

            // SendSetDT8Current shows this broadcast taking its mode from DTR0, so it uses the 128
            // just loaded.
            await DALIManager.SendSetOperationModeCmd();

            for (int addrIdx = 0; addrIdx < 64; addrIdx++)
            {
                tipsCb($"Searching address {addrIdx}", null, addrIdx);

                int cmdAddr = DaliAddress.GetDaliAddressByType(addrIdx, DaliAddressType.SHORT_ADDRESS, false);

                // A transport failure at any address ends the whole search with null.
                var ret = await SendQueryControlGearPresentCmd((byte)cmdAddr);
                if (!ret.success)
                    return null;
                int retData = DaliFrame.ParseResponseWithAnswerFramesToGetValue(ret.frames);
                // -3 (no reply) marks a free short address for the extension phase; any other
                // value, including other negative codes, is treated as present gear.
                if (retData == -3)
                {
                    emptyLocations.Add((byte)addrIdx);
                }
                else
                {
                    // 查询群组
                    var groups = await DALIManager.QueryGroupsByShortAddress(addrIdx);
                    // Gear whose group query fails gets no node and no callback.
                    if (groups != null)
                    {
                        var newNode = await QueryDALINodeByShortAddress(addrIdx);

                        // QueryDALINodeByShortAddress as shown never returns null; this break
                        // would end the scan of the remaining addresses.
                        if (newNode == null) break;

                        newNode.ShortAddress = addrIdx;

                        groups.ForEach(group =>
                        {
                            newNode.GroupIDs.Add(group);
                        });

                        tipsCb($"Found device {newNode.DeviceName}", newNode, addrIdx, true);
                        daliNodes.Add(newNode);
                    }
                }
            }

            if (isExtension)
            {
                // The results of Terminate, Initialise and Randomize are not checked.
                var sendTerm = await DALIManager.Send102TerminateCmd();
                var sendInit = await DALIManager.Send102InitializeCmd(DaliAddressType.UNADDRESSED);
                var sendRand = await DALIManager.Send102RandomizeCmd();
                foreach (byte addr in emptyLocations)
                {
                    tipsCb($"Searching unaddress {addr}", null, addr);
                    DALISendDataResponse isDeviceAttached = await DALIManager.SendQueryControlGearPresentUnaddressedCmd();
                    int isDeviceAttachedData = DaliFrame.ParseResponseWithAnswerFramesToGetValue(isDeviceAttached.frames);
                    if (!isDeviceAttached.success)
                        return null;
                    // If the unaddressed presence query draws no reply, a Compare is sent with
                    // search address FF FF FF; if that also draws no reply, no unaddressed gear
                    // remains and the loop ends. If either one is answered, the address is
                    // assigned.
                    if (isDeviceAttachedData == -3)
                    {
                        var ret = await Send102SearchAddressLCmd(0xff);
                        if (!ret.success)
                            return null;
                        ret = await Send102SearchAddressMCmd(0xff);
                        if (!ret.success)
                            return null;
                        ret = await Send102SearchAddressHCmd(0xff);
                        if (!ret.success)
                            return null;
                        ret = await Send102CompareCmd();
                        if (!ret.success)
                            return null;
                        int retData = DaliFrame.ParseResponseWithAnswerFramesToGetValue(ret.frames);
                        if (retData == -3)
                            break;
                    }
                    // The node is read at addr whatever AutoAssignNewShortAddress returned,
                    // including -1.
                    int assignedAddr = await AutoAssignNewShortAddress(addr);
                    var retQueryNode = await QueryDALINodeByShortAddress(addr);
                    if (retQueryNode == null)
                        return null;
                    tipsCb($"New device attached {retQueryNode.DeviceName}", retQueryNode, addr, true);
                    daliNodes.Add(retQueryNode);
                }
            }

            if (isBlockDA24)
            {
                var sendStopSQMode = await DALIManager.SendStopQuiescentModeCmd();
            }
            tipsCb($"Search completed!", null);
            return daliNodes;
        }
        /// <summary>
        /// 发送查询无地址控制装置是否存在命令
        /// </summary>
        public static async Task<DALISendDataResponse> SendQueryControlGearPresentUnaddressedCmd()
        {
            // 0xFD takes the place of a short address, reaching gear that has none, as the summary
            // says; the answer comes back unparsed.
            return await DALIDevice.Instance.SendData(new byte[] { 0xfd, 0x91 }, DaliCommand.CommandRepeatOptions.ONE_TIME);
        }

        /// <summary>
        /// 发送查询控制装置是否存在命令
        /// </summary>
        /// <param name="addr">设备短地址</param>
        public static async Task<DALISendDataResponse> SendQueryControlGearPresentCmd(byte addr)
        {
            // addr must already be the encoded address byte; ExtensionSearchDevices and
            // TestQueryControlGearPresent encode the index first.
            return await DALIDevice.Instance.SendData(new byte[] { addr, 0x91 }, DaliCommand.CommandRepeatOptions.ONE_TIME);
        }

        /// <summary>
        /// 查询设备是否存在
        /// </summary>
        /// <param name="shortAddr">短地址</param>
        /// <returns></returns>
        public static async Task<bool> TestQueryControlGearPresent(byte shortAddr)
        {
            // Takes the raw 0 to 63 short address and encodes it here.
            int cmdAddr = DaliAddress.GetDaliAddressByType(shortAddr, DaliAddressType.SHORT_ADDRESS, false);

            var ret = await SendQueryControlGearPresentCmd((byte)cmdAddr);
            if (!ret.success)
                return false;
            int retData = DaliFrame.ParseResponseWithAnswerFramesToGetValue(ret.frames);
            // Only a positive parsed answer counts as present; 0, -3 (no reply) and any other
            // negative value give false.
            return retData > 0;
        }

        /// <summary>
        ///通过DTR0参数1字节值及地址命令xx设置目标短地址
        /// </summary>
        /// <param name="addr">附加短地址->target: opCode = 1 表明地址8位</param>
        /// <param name="dtr0"></param>
        public static async Task<DALISendDataResponse> SendGearSetShortAddressWithDTR0Cmd(byte addr, byte dtr0)
        {
            // DTR0 is loaded first, and a failed DTR0 send is returned as it is, without sending
            // 0x80. addr is the encoded address byte; AutoAssignNewShortAddress calls this with
            // 0xFF after a failed check.
            var setDtr0 = await DALIManager.Send102DTR0Cmd(dtr0);
            if (!setDtr0.success)
                return setDtr0;
            return await DALIDevice.Instance.SendData(new byte[] { addr, 0x80 }, DaliCommand.CommandRepeatOptions.REPEAT);
        }

        /// <summary>
        /// 发送设置操作模式用于实施特征属性->IEC 62386-101 Tindex-properties
        /// </summary>
        public static async Task<DALISendDataResponse> SendSetOperationModeCmd()
        {
            // Broadcast with REPEAT; the mode it sets depends on what DTR0 holds at that moment.
            return await DALIDevice.Instance.SendData(new byte[] { 0xff, 0x23 }, DaliCommand.CommandRepeatOptions.REPEAT);
        }

        /// <summary>
        /// Finds one gear's 24-bit random address by a bitwise search and gives it short address
        /// addr. Starting from search address 00 00 00, each of H, M and L is built from bit 7 down
        /// to bit 0. A bit is kept only if the Compare then draws no answer, so each byte ends as
        /// the largest value that keeps the search address below the lowest random address. Returns
        /// the answer to the verification query, or -1 if any step fails.
        /// </summary>
        public static async Task<int> AutoAssignNewShortAddress(byte addr)
        {
            int currentAddr = addr;
            int randomAddrH = 0x00;
            int randomAddrM = 0x00;
            int randomAddrL = 0x00;
            int randomAddrTemp = 0x00;
            bool inRange = false;
            int retData = -1;

            // L and M start at 0, so the H search compares against H:00:00 only.
            var ret = await Send102SearchAddressLCmd((byte)randomAddrL);
            if (!ret.success)
                return -1;
            ret = await Send102SearchAddressMCmd((byte)randomAddrM);
            if (!ret.success)
                return -1;

            //判断高位地址
            for (int i = 0; i < 8; i++)
            {
                // Example with one gear at random address 0x351234. Candidates 0x80 and 0x40 are
                // answered and dropped; 0x20 and 0x30 are kept; 0x38 is dropped; 0x34 is kept;
                // 0x36 is dropped; 0x35 is kept. H ends as 0x35.
                randomAddrTemp = randomAddrH;
                randomAddrH |= (0x01 << (7 - i));
                ret = await Send102SearchAddressHCmd((byte)randomAddrH);
                if (!ret.success)
                    return -1;
                ret = await Send102CompareCmd();
                if (!ret.success)
                    return -1;
                retData = DaliFrame.ParseResponseWithAnswerFramesToGetValue(ret.frames);
                // An answer of 0xFF or a parsed -4 both count as some gear answering: the bit is
                // dropped, and inRange records that a Compare has been answered.
                if (retData == 0xff || retData == -4)
                {
                    randomAddrH = randomAddrTemp;
                    inRange = true;
                }
            }

            // The final H is sent again because the last step of the loop may have left a dropped
            // candidate on the gear.
            ret = await Send102SearchAddressHCmd((byte)randomAddrH);
            if (!ret.success)
                return -1;

            //判断中位地址
            for (int i = 0; i < 8; i++)
            {
                // The same search for M, with H fixed and L still 0; in the example M ends as
                // 0x12, since 0x351300 would already be answered.
                randomAddrTemp = randomAddrM;
                randomAddrM |= (0x01 << (7 - i));
                ret = await Send102SearchAddressMCmd((byte)randomAddrM);
                if (!ret.success)
                    return -1;
                ret = await Send102CompareCmd();
                if (!ret.success)
                    return -1;
                retData = DaliFrame.ParseResponseWithAnswerFramesToGetValue(ret.frames);
                if (retData == 0xff || retData == -4)
                {
                    randomAddrM = randomAddrTemp;
                    inRange = true;
                }

            }
            // Sent again for the same reason as H.
            ret = await Send102SearchAddressMCmd((byte)randomAddrM);
            if (!ret.success)
                return -1;

            //判断低位地址
            for (int i = 0; i < 8; i++)
            {
                // The L search can stop one below the target. In the example it reaches 0x32, and
                // at i = 7 the candidate 0x33 gives 0x351233, still below the random address, so
                // no answer comes and the increment below makes it exact.
                randomAddrTemp = randomAddrL;
                randomAddrL |= (0x01 << (7 - i));
                ret = await Send102SearchAddressLCmd((byte)randomAddrL);
                if (!ret.success)
                    return -1;
                ret = await Send102CompareCmd();
                if (!ret.success)
                    return -1;
                retData = DaliFrame.ParseResponseWithAnswerFramesToGetValue(ret.frames);
                if (retData == 0xff || retData == -4)
                {
                    // When the last candidate draws an answer, the value without that bit is
                    // compared again. L falls back to it only if it is answered too; otherwise L
                    // keeps the answered candidate. Example: random address 0x351233 makes
                    // candidate 0x33 answer and 0x32 stay silent, so L stays 0x33.
                    if (i == 7)
                    {
                        ret = await Send102SearchAddressLCmd((byte)randomAddrTemp);
                        if (!ret.success)
                            return -1;
                        ret = await Send102CompareCmd();
                        if (!ret.success)
                            return -1;
                        retData = DaliFrame.ParseResponseWithAnswerFramesToGetValue(ret.frames);
                        if (!(retData == 0xff || retData == -4))
                        {
                            break;
                        }
                        randomAddrL = randomAddrTemp;
                        break;
                    }
                    else
                    {
                        randomAddrL = randomAddrTemp;
                        inRange = true;
                    }
                }
                else
                {


                    // The increment happens only at i = 7 and only after some Compare was
                    // answered; otherwise the bytes stay as the loops built them, and each ends as
                    // 0xFF if nothing ever answered.
                    if (inRange && i == 7)
                    {
                        // At i = 7 the added term is 1, and adding it to the whole 24-bit value
                        // carries into M and H. Example: 0x351233 + 1 = 0x351234; a gear at
                        // 0x351200 leaves M = 0x11 and L = 0xFF, and 0x3511FF + 1 = 0x351200.
                        int randommAddr = (randomAddrH << 16) + (randomAddrM << 8) + randomAddrL + (0x01 << (7 - i));
                        randomAddrH = (randommAddr & 0xff0000) >> 16;
                        randomAddrM = (randommAddr & 0xff00) >> 8;
                        randomAddrL = (randommAddr & 0xff) >> 0;
                        inRange = false;
                        break;
                    }

                }
            }

            // All three bytes are sent again so that the gear's search address matches the result
            // before programming.
            ret = await Send102SearchAddressHCmd((byte)randomAddrH);
            if (!ret.success)
                return -1;
            ret = await Send102SearchAddressMCmd((byte)randomAddrM);
            if (!ret.success)
                return -1;
            ret = await Send102SearchAddressLCmd((byte)randomAddrL);
            if (!ret.success)
                return -1;
            byte cmdAddr = (byte)DaliAddress.GetDaliAddressByType(currentAddr, DaliAddressType.SHORT_ADDRESS, false);
            // cmdAddr, the encoded form of addr, is the value that gets programmed.
            ret = await Send102ProgramShortAddressCmd(cmdAddr);
            if (!ret.success)
                return -1;
            // Gives the gear 50 ms before the verification query.
            await Task.Delay(50);
            // 验证、判断、输出 短地址

            ret = await Send102QueryShortAddress(cmdAddr);
            if (!ret.success)
                return -1;
            retData = DaliFrame.ParseResponseWithAnswerFramesToGetValue(ret.frames);
            // No answer means the programming was not confirmed; before -1 is returned,
            // SendGearSetShortAddressWithDTR0Cmd with 0xFF is sent to cmdAddr.
            if (retData < 0)
            {
                ret = await SendGearSetShortAddressWithDTR0Cmd(cmdAddr, 0xff);
                return -1;
            }

            // The query answer is kept as the return value. Withdraw must then draw no reply (-3);
            // otherwise the same 0xFF step runs and -1 is returned.
            int queryData = retData;
            ret = await Send102WithdrawCmd();
            if (!ret.success)
                return -1;
            retData = DaliFrame.ParseResponseWithAnswerFramesToGetValue(ret.frames);
            if (retData != -3)
            {
                ret = await SendGearSetShortAddressWithDTR0Cmd(cmdAddr, 0xff);
                return -1;
            }
            return queryData;
        }

        /// <summary>
        /// Sends broadcast commands 0x70 to 0x7F, one per group from 0 to 15, each with REPEAT; the
        /// first transport failure returns false and the rest are not sent.
        /// </summary>
        public static async Task<bool> RemoveAllGroups()
        {
            for (int i = 0; i < 16; i++)
            {
                byte[] cmd = new byte[]
                {
                    0xff, (byte)(0x70 + i)
                };
                var ret = await DALIDevice.Instance.SendData(cmd, DaliCommand.CommandRepeatOptions.REPEAT);
                if (!ret.success)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// 搜索设备
        /// </summary>
        /// <param name="tipsCb">提示回调</param>
        /// <returns></returns>
        public static async Task<List<DALINode>?> NewSearchDevices(OptTipsDelegate tipsCb, bool isBlockDA24 = true)
        {
            List<DALINode> daliNodes = new List<DALINode>();
            if (isBlockDA24)
            {
                var startQuie = await DALIManager.SendStartQuiescentModeCmd();
                if (!startQuie.success) return null;
            }
            var sendSetDTR0_FF = await DALIManager.Send102DTR0Cmd(255, DaliCommand.CommandRepeatOptions.ONE_TIME);
            var sendSetShortAddr = await DALIManager.SendSetShortAddressToBrocastWithoutDTR0Cmd();
            //设置DTR0=128，为发送IC_PRG_SHORT命令做准备工作
            await DALIManager.Send102DTR0Cmd(128, DaliCommand.CommandRepeatOptions.ONE_TIME);

            await DALIManager.SendSetOperationModeCmd();
            tipsCb($"remove all groups", null);
            await RemoveAllGroups();
            var sendTerm = await DALIManager.Send102TerminateCmd();
            var sendInit = await DALIManager.Send102InitializeCmd(DaliAddressType.UNADDRESSED);
            var sendRand = await DALIManager.Send102RandomizeCmd();

            // At most 64 gear are numbered; the loop ends early once the FF FF FF Compare draws no
            // reply.
            for (int addrIdx = 0; addrIdx < 64; addrIdx++)
            {
                tipsCb($"searching address {addrIdx}", null);

                DALISendDataResponse isDeviceAttached = await DALIManager.SendQueryControlGearPresentUnaddressedCmd();
                int isDeviceAttachedData = DaliFrame.ParseResponseWithAnswerFramesToGetValue(isDeviceAttached.frames);
                if (!isDeviceAttached.success)
                    return null;
                // Same test as in ExtensionSearchDevices: no reply to the unaddressed presence
                // query and then none to a Compare at FF FF FF means no gear is left.
                if (isDeviceAttachedData == -3)
                {
                    var ret = await Send102SearchAddressLCmd(0xff);
                    if (!ret.success)
                        return null;
                    ret = await Send102SearchAddressMCmd(0xff);
                    if (!ret.success)
                        return null;
                    ret = await Send102SearchAddressHCmd(0xff);
                    if (!ret.success)
                        return null;
                    ret = await Send102CompareCmd();
                    if (!ret.success)
                        return null;
                    int retData = DaliFrame.ParseResponseWithAnswerFramesToGetValue(ret.frames);
                    if (retData == -3)
                        break;
                }
                // Addresses are handed out in scan order, so the found gear get short addresses
                // counting up from 0; the node is read at addrIdx even when the result is -1.
                int assignedAddr = await AutoAssignNewShortAddress((byte)addrIdx);
                var retQueryNode = await QueryDALINodeByShortAddress(addrIdx);
                if (retQueryNode == null)
                    return null;
                tipsCb($"found device {retQueryNode.DeviceName}", retQueryNode);
                daliNodes.Add(retQueryNode);
            }

            if (isBlockDA24)
            {
                var sendStopSQMode = await DALIManager.SendStopQuiescentModeCmd();
            }
            tipsCb($"search completed!", null);
            return daliNodes;
        }

        /// <summary>
        /// 获取发送命令设置DTR0、命令数据及等待返回值可指定重复的Batch命令
        /// </summary>
        /// <param name="dtr0"></param>
        /// <param name="repeatOptions"></param>
        /// <returns></returns>
        public static BatchCommandItem GetSend102DTR0BatchCmd(byte dtr0, DaliCommand.CommandRepeatOptions repeatOptions = DaliCommand.CommandRepeatOptions.ONE_TIME)
        {
            // Batch form of Send102DTR0Cmd; TargetType is left at its default.
            BatchCommandItem item = new BatchCommandItem();
            item.RepeatOptions = repeatOptions;
            item.Data = new int[] { 0xa3, dtr0 };
            return item;
        }

        /// <summary>
        /// 发送命令设置DTR0、命令数据及等待返回值可指定重复
        /// </summary>
        /// <param name="dtr0"></param>
        /// <param name="repeatOptions"></param>
        /// <returns></returns>
        public static async Task<DALISendDataResponse> Send102DTR0Cmd(byte dtr0, DaliCommand.CommandRepeatOptions repeatOptions = DaliCommand.CommandRepeatOptions.ONE_TIME)
        {
            // A special command with no short address; callers send it right before the command
            // that reads DTR0.
            return await DALIDevice.Instance.SendData(new byte[] { 0xa3, dtr0 }, repeatOptions);
        }

        /// <summary>
        /// 设备DTR1、Batch命令
        /// </summary>
        /// <param name="dtr1"></param>
        /// <param name="repeatOptions"></param>
        /// <returns></returns>
        public static BatchCommandItem GetSend102DTR1Cmd(byte dtr1, DaliCommand.CommandRepeatOptions repeatOptions = DaliCommand.CommandRepeatOptions.ONE_TIME)
        {
            BatchCommandItem item = new BatchCommandItem();
            item.RepeatOptions = repeatOptions;
            item.Data = new int[] { 0xc3, dtr1 };
            return item;
        }

        /// <summary>
        /// 发送命令设置DTR1、命令数据及等待返回值可指定重复
        /// </summary>
        /// <param name="dtr1"></param>
        /// <param name="repeatOptions"></param>
        /// <returns></returns>
        public static async Task<DALISendDataResponse> Send102DTR1Cmd(byte dtr1, DaliCommand.CommandRepeatOptions repeatOptions = DaliCommand.CommandRepeatOptions.ONE_TIME)
        {
            return await DALIDevice.Instance.SendData(new byte[] { 0xc3, dtr1 }, repeatOptions);
        }

        /// <summary>
        /// 设备DTR2
        /// </summary>
        /// <param name="dtr2"></param>
        /// <param name="repeatOptions"></param>
        /// <returns></returns>
        public static BatchCommandItem GetSend102DTR2Cmd(byte dtr2, DaliCommand.CommandRepeatOptions repeatOptions = DaliCommand.CommandRepeatOptions.ONE_TIME)
        {
            BatchCommandItem item = new BatchCommandItem();
            item.RepeatOptions = repeatOptions;
            item.Data = new int[] { 0xc5, dtr2 };
            return item;
        }

        /// <summary>
        /// 发送命令设置DTR2、命令数据及等待返回值可指定重复
        /// </summary>
        /// <param name="dtr2"></param>
        /// <param name="repeatOptions"></param>
        /// <returns></returns>
        public static async Task<DALISendDataResponse> Send102DTR2Cmd(byte dtr2, DaliCommand.CommandRepeatOptions repeatOptions = DaliCommand.CommandRepeatOptions.ONE_TIME)
        {
            return await DALIDevice.Instance.SendData(new byte[] { 0xc5, dtr2 }, repeatOptions);
        }

        /// <summary>
        /// 读取DALI设备的memory数据 DALI 协议指定 0xff地址表示任意设备
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static async Task<DALISendDataResponse> Send102ReadMemoryDataByLocationCmd(byte address = 0xff)
        {
            // address must be the encoded byte; the default 0xFF is the broadcast address, per the
            // summary.
            return await DALIDevice.Instance.SendData(new byte[] { address, 0xc5 }, DaliCommand.CommandRepeatOptions.ONE_TIME);
        }

        /// <summary>
        /// 获取DALI设备指定bank、开始位置，读取数据数量的数据
        /// </summary>
        /// <param name="bank">bank地址</param>
        /// <param name="startLocation">开始位置</param>
        /// <param name="readCout">读取个数</param>
        /// <returns></returns>
        public static async Task<List<int>?> Get102MemoryBankData(byte shortAddr, byte bank, byte startLocation, uint readCout = 0x01, bool isBlockDA24 = true)
        {
            // Returns null when starting quiescent mode fails, when either DTR write fails, or
            // when any read fails in transport, and those returns skip stopping quiescent mode. An
            // unanswered location is stored as its negative code, such as -3, so callers must
            // check the values; readCout 0 gives an empty list.
            List<int> bankData = new List<int>();
            if (isBlockDA24)
            {
                var sendQSMode = await DALIManager.SendStartQuiescentModeCmd();
                if (!sendQSMode.success) return null;
            }
            // DTR0 is loaded once and the loop sends only the read, so it relies on each read
            // moving the location on, as reading a memory location does in IEC 62386-102. Example:
            // startLocation 3 with readCout 16 covers locations 3 to 18.
            var respSendDTR1 = await DALIManager.Send102DTR1Cmd(bank);
            var respSendDTR0 = await DALIManager.Send102DTR0Cmd(startLocation);
            if (!respSendDTR1.success || !respSendDTR0.success)
                return null;
            for (int i = 0; i < readCout; i++)
            {

                int cmdAddr = DaliAddress.GetDaliAddressByType(shortAddr, DaliAddressType.SHORT_ADDRESS, false);
                var resReadLocation = await DALIManager.Send102ReadMemoryDataByLocationCmd((byte)cmdAddr);
                int dt = DaliFrame.ParseResponseWithAnswerFramesToGetValue(resReadLocation.frames);
                if (!resReadLocation.success)
                    return null;
                bankData.Add(dt);
            }
            if (isBlockDA24)
            {
                var sendStopQSMode = await DALIManager.SendStopQuiescentModeCmd();
            }
            return bankData;
        }

        /// <summary>
        /// Builds the same steps Set102MemoryBankData sends, but without the quiescent-mode bracket
        /// and the final 0x90 query. The steps are DTR1 = bank, DTR0 = 2, an addressed 0x81 with
        /// REPEAT, a write of 0x55, DTR0 = startLocation, then one write per data byte.
        /// </summary>
        public static List<BatchCommandItem> GetSet102MemoryBankDataBatchCmd(byte bank, byte startLocation, byte[] data)
        {
            List<BatchCommandItem> cmd = new List<BatchCommandItem>();
            cmd.Add(GetSend102DTR1Cmd(bank));
            cmd.Add(
                GetSend102DTR0BatchCmd(0x02));
            cmd.Add(new BatchCommandItem { TargetType = DaliAddressType.SHORT_ADDRESS, Data = new int[] { 0x81, }, RepeatOptions = DaliCommand.CommandRepeatOptions.REPEAT });
            byte[] writeCmd = new byte[]
                {
                    0xc7, 0x55
                };
            // The 0x55 write sets no expected answer, while each payload write below expects its
            // own byte back.
            cmd.Add(new BatchCommandItem
            {
                Data = writeCmd.Select(o => (int)Convert.ToInt32(o)).ToArray(),
            });
            cmd.Add(GetSend102DTR0BatchCmd(startLocation));
            foreach (var d in data)
            {
                writeCmd = new byte[]
                {
                    0xc7, d
                };
                cmd.Add(new BatchCommandItem
                {
                    Data = writeCmd.Select(o => (int)Convert.ToInt32(o)).ToArray(),
                    WithAnswer = true,
                    Answer = d
                });
            }

            return cmd;
        }

        /// <summary>
        /// 设置DALI设备memory数据
        /// </summary>
        /// <param name="bank">当前写入bank地址</param>
        /// <param name="startLocation">当前bank保存数据的开始地址</param>
        /// <param name="data">长度、校验和、数据区域数组</param>
        /// <returns></returns>
        public static async Task<bool> Set102MemoryBankData(byte shortAddr, byte bank, byte startLocation, byte[] data, Action<int> cb = null, bool isBlockDA24 = true)
        {
            // Seven fixed steps plus one per byte make the progress scale. Example: 3 data bytes
            // give 10 steps, so the callback sees 10, 30, 40, 50, 60, 70, 80, 90 and finally 100.
            double totalCmdCount = data.Length + 7;
            if (isBlockDA24)
            {
                var sendQSMode = await DALIManager.SendStartQuiescentModeCmd();
                if (!sendQSMode.success) return false;
            }
            cb?.Invoke(Convert.ToInt32((1) / totalCmdCount * 100));
            var dtr1Res = await DALIManager.Send102DTR1Cmd(bank);
            // Location 2 is written with 0x55 before the payload; unlike the payload writes, this
            // write's answer is not compared.
            var dtr0Res = await DALIManager.Send102DTR0Cmd(2);
            if (!dtr1Res.success || !dtr0Res.success)
                return false;
            cb?.Invoke(Convert.ToInt32((3) / totalCmdCount * 100));
            byte cmdAddr = (byte)DaliAddress.GetDaliAddressByType(shortAddr, DaliAddressType.SHORT_ADDRESS, false);
            byte[] writeEnabledCmd = new byte[]
            {
                    cmdAddr, 0x81
            };
            // Command 0x81 goes to the gear's own address with REPEAT, before the 0x55 write.
            var ret = await DALIDevice.Instance.SendData(writeEnabledCmd, DaliCommand.CommandRepeatOptions.REPEAT);
            if (!ret.success)
                return false;
            cb?.Invoke(Convert.ToInt32((4) / totalCmdCount * 100));
            byte[] write0x55Cmd = new byte[]
                {
                    0xc7, 0x55
                };
            ret = await DALIDevice.Instance.SendData(write0x55Cmd, DaliCommand.CommandRepeatOptions.ONE_TIME);
            if (!ret.success)
                return false;
            cb?.Invoke(Convert.ToInt32((5) / totalCmdCount * 100));
            ret = await DALIManager.Send102DTR0Cmd(startLocation);
            if (!ret.success)
                return false;
            cb?.Invoke(Convert.ToInt32((6) / totalCmdCount * 100));
            int i = 0;
            // Each write must be answered with the byte just written. No answer, a transport
            // failure or a different byte returns false at once, leaving the later bytes unwritten
            // and quiescent mode running; empty data writes nothing and still returns true.
            foreach (var item in data)
            {
                byte[] writeCmd = new byte[]
                {
                    0xc7, item
                };
                ret = await DALIDevice.Instance.SendData(writeCmd, DaliCommand.CommandRepeatOptions.ONE_TIME);
                int retData = DaliFrame.ParseResponseWithAnswerFramesToGetValue(ret.frames);
                if (!ret.success || retData < 0)
                    return false;
                i++;
                cb?.Invoke(Convert.ToInt32((6 + i) / totalCmdCount * 100));
                if (retData != item)
                    return false;
            }

            // The answer to this addressed query is not used; the method returns true once all the
            // writes matched.
            await DALIManager.SendDataWithAnswer(shortAddr, 0x90);
            if (isBlockDA24)
            {
                var sendStopQSMode = await DALIManager.SendStopQuiescentModeCmd();
            }
            cb?.Invoke(Convert.ToInt32((totalCmdCount) / totalCmdCount * 100));
            return true;
        }



        /// <summary>
        /// 获取整个bank数据
        /// </summary>
        /// <param name="shortAddr">drives短地址</param>
        /// <param name="bank">bank0</param>
        /// <returns></returns>
        public static async Task<byte[]?> Get102EntireMemoryBankData(byte shortAddr, byte bank = 0, Action<int> cb = null, Action<int, int> cbData = null, bool isBlockDA24 = true)
        {
            if (isBlockDA24)
            {
                // The start result is not checked here, and the DTR1 and DTR0 results below are
                // not checked either.
                await DALIManager.SendStartQuiescentModeCmd();
            }
            // The buffer holds locations 0 to 254.
            byte[] outData = new byte[255];
            byte location = 0;
            byte lastAccessibleLocation = 0;
            bool noData = false;
            var respSendDTR1 = await DALIManager.Send102DTR1Cmd(bank);
            var respSendDTR0 = await DALIManager.Send102DTR0Cmd(location);
            do
            {
                byte cmdAddr = Convert.ToByte(DaliAddress.GetDaliAddressByType(shortAddr, DaliAddressType.SHORT_ADDRESS, false));
                var resReadLocation = await DALIManager.Send102ReadMemoryDataByLocationCmd(cmdAddr);
                int dt = DaliFrame.ParseResponseWithAnswerFramesToGetValue(resReadLocation.frames);
                cbData?.Invoke(location, dt);
                // An unanswered location 0, or one answering 0, means the bank has no data.
                if (dt == -3 && location == 0 || (dt == 0 && location == 0))
                {
                    noData = true;
                    break;
                }
                // -3 at later locations is accepted and stored as 0; any other negative code or a
                // transport failure stops the read.
                if (!resReadLocation.success || (dt < 0 && dt != -3))
                {
                    noData = true;
                    break;
                }

                if (location == 0)
                {
                    lastAccessibleLocation = (byte)dt;
                }

                // Progress is the locations done over the bank size; at location 0 with a last
                // location of 10, the callback gets 9.
                cb?.Invoke(Convert.ToInt32((location + 1d) / (lastAccessibleLocation + 1) * 100));
                outData[location] = dt < 0 ? (byte)0 : (byte)dt;

            }
            while (++location <= lastAccessibleLocation);

            // After a full read, location is one past the last location, so this check catches the
            // early breaks. They return an empty array, not null, and skip stopping quiescent
            // mode.
            if ((location - 1 != lastAccessibleLocation) || noData)
                return Array.Empty<byte>();

            if (isBlockDA24)
            {
                await DALIManager.SendStopQuiescentModeCmd();
            }
            return outData.Take(lastAccessibleLocation + 1).ToArray();
        }

        /// <summary>
        /// Loads DTR0 (location), DTR1 (bank) and DTR2 (value), then sends the addressed command
        /// that consumes them and returns its answer (null when the gear does not answer).
        /// </summary>
        public static async Task<byte?> SendDataWithAnswerForWriteMemoryLocation(byte shortAddr, byte cmd, byte location, byte bank, byte value)
        {
            // The three DTR writes are not checked; only the final answer decides the result.
            await Send102DTR0Cmd(location);
            await Send102DTR1Cmd(bank);
            await Send102DTR2Cmd(value);
            return await SendDataWithAnswer(shortAddr, cmd);
        }

        /// <summary>
        /// Sends the queries cmd and cmd + 1 and returns their answers as decimal text under "High"
        /// and "Low" (null for a query that got no answer); count 1 reads only "High".
        /// </summary>
        public static async Task<Dictionary<string, string?>> SendDataWithAnswerForTwiceBytes(byte shortAddr, byte cmd, byte count,
            DaliAddressType addressType = DaliAddressType.SHORT_ADDRESS,
            DaliCommand.CommandRepeatOptions repeatOptions = DaliCommand.CommandRepeatOptions.ONE_TIME, bool isBlockDA24 = true)
        {
            if (isBlockDA24)
                await SendStartQuiescentModeCmd();
            var result = new Dictionary<string, string?>();
            string[] keys = { "High", "Low" };
            // count 0 leaves the dictionary empty, and any count above 2 is treated as 2. Example:
            // cmd 0xA0 with count 2 puts the answer to 0xA0 under "High" and the answer to 0xA1
            // under "Low"; the byte cast turns cmd 0xFF + 1 into 0x00.
            for (int i = 0; i < Math.Min((int)count, 2); i++)
                result[keys[i]] = (await SendDataWithAnswer(shortAddr, (byte)(cmd + i), addressType, repeatOptions))?.ToString();
            if (isBlockDA24)
                await SendStopQuiescentModeCmd();
            return result;
        }

        /// <summary>
        /// Sends each query (key: command, value: DaliAddressType) to the gear in order and returns
        /// the answers; null as soon as one gets no answer.
        /// </summary>
        public static async Task<int[]?> MixComplexCommands(byte shortAddr, IEnumerable<KeyValuePair<byte, byte>> commands)
        {
            List<int> answers = new List<int>();
            foreach (var command in commands)
            {
                // The value is cast straight to DaliAddressType, so it must hold one of that
                // enum's numeric values. An empty sequence returns an empty array, and no
                // quiescent-mode bracket is sent.
                var answer = await SendDataWithAnswer(shortAddr, command.Key, (DaliAddressType)command.Value);
                if (answer == null)
                    return null;
                answers.Add(answer.Value);
            }
            return answers.ToArray();
        }

        /// <summary>
        /// Loads one of the extra data transfer registers past DTR2; the register enum value is the
        /// special command carrying the data byte, so DTR0 to DTR2 keep their contents.
        /// </summary>
        public static async Task<DALISendDataResponse> Send102DTR(byte shortAddr, byte value, DaliCommand.DeviceTypeCommands register)
        {
            return await DALIDevice.Instance.SendData(new byte[] { (byte)register, value }, DaliCommand.CommandRepeatOptions.ONE_TIME);
        }

        /// <summary>
        /// Puts all gear into operating mode `mode` (DTR0 = mode, then broadcast SET OPERATING MODE).
        /// </summary>
        public static async Task<DALISendDataResponse> SendSetDT8Current(byte mode)
        {
            // A failed DTR0 send is returned without broadcasting the mode.
            var dtr0 = await Send102DTR0Cmd(mode);
            if (!dtr0.success)
                return dtr0;
            return await SendSetOperationModeCmd();
        }

        /// <summary>
        /// Sends an addressed query and returns its answer byte as two hex digits.
        /// </summary>
        public static async Task<DaliResponse1> Send100DataByte(int shortAddr, byte cmd,
            DaliAddressType addressType = DaliAddressType.SHORT_ADDRESS,
            DaliCommand.CommandRepeatOptions repeatOptions = DaliCommand.CommandRepeatOptions.ONE_TIME)
        {
            // The cast keeps only the low 8 bits of shortAddr. Example: an answer of 10 gives
            // receiveData "0A"; no answer gives success false and an empty string.
            var answer = await SendDataWithAnswer((byte)shortAddr, cmd, addressType, repeatOptions);
            return new DaliResponse1 { success = answer != null, receiveData = answer?.ToString("X2") ?? string.Empty };
        }
    }

    /// <summary>
    /// A query answer: whether the gear answered, and the answer as hex text.
    /// </summary>
    public struct DaliResponse1
    {
        /// <summary>
        /// When built by Send100DataByte, success is false exactly when receiveData is empty;
        /// otherwise receiveData has two hex digits.
        /// </summary>
        public bool success { get; set; }
        public string receiveData { get; set; }
    }
}
