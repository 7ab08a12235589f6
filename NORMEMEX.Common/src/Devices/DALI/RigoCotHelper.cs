/*
 * Reads and writes .cot command sequence files made of a fixed 24-byte header, a uint32 command
 * count and one block per command. ExportToCot numbers the commands and encodes each one with
 * WriteCommandBlock. ImportFromCot checks only the header length, then decodes the blocks with
 * ReadCommandBlock and also returns the device type of the first block. CreateNormalCommand and
 * CreateSpecialCommand build items whose RigoCommandId comes from RigoCommandMapping.
 */
using NORMEMEX.Common.Devices.DALI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NORMEMEX.Common.Devices.DALI
{
    public static class RigoCotHelper
    {
        private static readonly byte[] FileHeader = new byte[]
        {
                    0x0F, 0x43, 0x6F, 0x6D, 0x6D, 0x61, 0x6E, 0x64, 0x4F, 0x76, 0x65, 0x72, 0x54, 0x69, 0x6D, 0x65,
                    0x0C, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        private static readonly byte[] FileEnd = new byte[]
        {
                    0x62, 0x00, 0x00, 0x00, 0x07, 0x00, 0x00, 0x00, 0x06, 0x02, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        private const int COMMAND_BLOCK_SIZE = 72;

        public static bool IsSpecialCommand(byte opcode) => RigoCommandMapping.IsSpecialOpcode(opcode);

        // 带 devType 参数
        public static void ExportToCot(List<RigoDaliSequenceItem> commands, string savePath, byte devType)
        {
            // A null or empty list is rejected with ArgumentException, so every written file has
            // at least one block.
            if (commands == null || commands.Count == 0) throw new ArgumentException("至少需要一条指令");

            // Everything is encoded in memory first, so an exception while encoding leaves no
            // partial file at savePath.
            using var ms = new MemoryStream();
            using var w = new BinaryWriter(ms);

            w.Write(FileHeader);
            w.Write((uint)commands.Count);

            for (int i = 0; i < commands.Count; i++)
            {
                var cmd = commands[i];
                // Index is overwritten on the caller's own items with 1-based positions, and the
                // change remains after export.
                cmd.Index = (uint)(i + 1);
                // The same devType goes into the tail of every block, while each item's GearType
                // decides only the byte after it.
                WriteCommandBlock(w, cmd, devType);  // 传入配置里的 dev_type
            }

            File.WriteAllBytes(savePath, ms.ToArray());
        }

        public static (List<RigoDaliSequenceItem> commands, byte firstDevType) ImportFromCot(string filePath)
        {
            byte[] data = File.ReadAllBytes(filePath);
            List<RigoDaliSequenceItem> list = new();
            // 0x06 is returned as the device type when the file holds zero blocks.
            byte firstDevType = 0x06;

            using var ms = new MemoryStream(data);
            using var r = new BinaryReader(ms);

            byte[] header = r.ReadBytes(FileHeader.Length);
            // Only the header length is checked, not its bytes, so a short file fails here while a
            // different header of the right length is accepted.
            if (header.Length != FileHeader.Length) throw new InvalidDataException("无效的 .cot 文件格式");

            uint count = r.ReadUInt32();
            for (int i = 0; i < count; i++)
            {
                var (cmd, devType) = ReadCommandBlock(r);
                list.Add(cmd);
                if (i == 0) firstDevType = devType;
            }

            return (list, firstDevType);
        }

        private static void WriteCommandBlock(BinaryWriter w, RigoDaliSequenceItem cmd, byte devType)
        {
            // For Broadcast, Group, ShortAddress and Special the block is nine 4-byte fields
            // followed by a 16-byte tail: the constant 2, command id, param, target, mode, delay,
            // two marker values and the packed data word; ReadCommandBlock reads the first of
            // these as Index.
            w.Write((int)2);
            w.Write(cmd.RigoCommandId);

            // Byte Param (Special Command Only)
            if (cmd.Mode == AddressMode.Special)
            {
                w.Write((uint)cmd.Param);
            }
            else
            {
                w.Write(0);
            }

            if (cmd.Mode == AddressMode.Broadcast)
            {
                w.Write((uint)127);
            }
            else if (cmd.Mode == AddressMode.Group)
            {
                w.Write((uint)cmd.Target);
            }
            else if (cmd.Mode == AddressMode.ShortAddress)
            {
                w.Write((uint)cmd.Target);
            }
            else if (cmd.Mode == AddressMode.Special)
            {
                w.Write((uint)cmd.Target);
            }

            w.Write((int)cmd.Mode);          // mode (int32)
            w.Write(cmd.DelayMs);               // delayInMs (uint32)
            w.Write((uint)0xFFFFFFFE);
            w.Write((uint)0xFFFFFFFD);

            // Special Command: S1-S16
            // Normal Command: N1-N20
            if (cmd.RigoCommandId == 999)
            {
                // Only For N17
                byte byte2Value;
                if (cmd.Mode == AddressMode.Broadcast)
                {
                    byte2Value = 0xFE;
                }
                else if (cmd.Mode == AddressMode.Group)
                {
                    byte2Value = (byte)((cmd.Target << 1) | 0x80);
                }
                else
                {
                    byte2Value = (byte)((cmd.Target << 1) | 0x00);
                }
                // The address byte sits above the Param byte: group 3 with Param 0x40 gives
                // (3<<1)|0x80 = 0x86, so the value is 0x8640; broadcast uses 0xFE instead.
                uint value = ((uint)byte2Value << 8) | cmd.Param;
                w.Write(value);
            }
            else
            {
                uint value = cmd.Opcode | ((uint)cmd.Param << 8);
                // Special commands put Opcode in the second byte and Param in the low byte, the
                // reverse of normal commands: opcode 0x20 with param 0x05 gives 0x2005.
                if (cmd.Mode == AddressMode.Special)
                {
                    // Special Command
                    value = ((uint)cmd.Opcode << 8) | cmd.Param;
                    w.Write(value);
                }
                else
                {
                    // 特殊情况：如果 Param 原本是 00 且为广播，CoT 文件通常填 FF
                    if (cmd.Param == 0x00 && cmd.Mode == AddressMode.Broadcast)
                    {
                        // Broadcast with Param 0 stores 0xFF as the param byte, so opcode 0x05
                        // becomes 0xFF05.
                        value = cmd.Opcode | 0xFF00u;
                    }
                    w.Write(value);
                }
            }

            // 写入最终的尾部参数块 (16 字节)
            byte bitByte9 = cmd.GearType == DaliDevType.DevTypeEnumeration.UNKNOWN ? (byte)2 : (byte)0x10;
            // In the 16-byte tail the device type sits at offset 8, followed by 0x10 when GearType
            // is known or 2 when it is UNKNOWN; ReadCommandBlock uses that byte to restore
            // GearType.
            byte[] zeros6 = new byte[] { 0x62, 0x00, 0x00, 0x00, 0x07, 0x00, 0x00, 0x00, devType, bitByte9, 0, 0, 0, 0, 0, 0 };
            w.Write(zeros6);
        }

        private static (RigoDaliSequenceItem item, byte devType) ReadCommandBlock(BinaryReader r)
        {
            var item = new RigoDaliSequenceItem();
            item.Index = r.ReadUInt32();
            item.RigoCommandId = r.ReadUInt32();
            r.ReadUInt32(); // reserved1 
            uint target = r.ReadUInt32();

            // 反推解析数据
            item.Mode = (AddressMode)r.ReadUInt32();
            item.DelayMs = r.ReadUInt32();
            r.ReadUInt32(); // sticky 
            r.ReadUInt32();
            uint data = r.ReadUInt32();
            item.Opcode = (byte)(data & 0xFF);
            item.Param = (byte)((data >> 8) & 0xFF);

            if (item.Mode == AddressMode.Broadcast)
            {
                item.Target = 0x7F;
            }
            else if (item.Mode == AddressMode.Group)
            {
                // Group targets are read as the stored value minus 64, e.g. 67 becomes group 3.
                item.Target = (byte)(target - 64);
            }
            else if (item.Mode == AddressMode.ShortAddress)
            {
                item.Target = (byte)target;
            }
            else
            {
                item.Target = 0;
            }

            if (item.RigoCommandId == 999)
            {
                item.Opcode = (byte)(data & 0xFF);
                item.Param = (byte)((data >> 8) & 0xFF);
                item.Param += 1;

                var byte2Value = (byte)((data >> 8) & 0xFF);
                if (item.Mode == AddressMode.Broadcast)
                {
                    item.Target = 0x7F;
                }
                else if (item.Mode == AddressMode.Group)
                {
                    // Clears the group flag 0x80 and bit 0 before shifting: 0x86 gives (0x86 &
                    // 0x7E) >> 1 = 3.
                    item.Target = (byte)((byte2Value & (~0x81)) >> 1);
                }
                else if (item.Mode == AddressMode.ShortAddress)
                {
                    item.Target = (byte)(byte2Value >> 1);
                }
            }

            byte[] tailBytes = r.ReadBytes(16);
            // A tail shorter than expected falls back to device type 0x06 and flag 2, which yields
            // GearType UNKNOWN.
            byte devType = tailBytes.Length >= 9 ? tailBytes[8] : (byte)0x06;
            byte byte9 = tailBytes.Length >= 10 ? tailBytes[9] : (byte)0x02;
            // GearType takes the stored device type only when the flag byte is 0x10; otherwise it
            // is UNKNOWN even if a device type is present.
            item.GearType = byte9 == 0x10 ? (DaliDevType.DevTypeEnumeration)devType : DaliDevType.DevTypeEnumeration.UNKNOWN;

            // 不做额外读取
            return (item, devType);
        }

        //  普通命令：Opcode + Param + Mode + Target → 自动映射 RigoCommandId
        public static RigoDaliSequenceItem CreateNormalCommand(byte opcode, byte param, AddressMode mode, byte target, uint delayMs, bool isDPAC = false,
            DaliDevType.DevTypeEnumeration gearType = DaliDevType.DevTypeEnumeration.UNKNOWN)
        {
            // RigoCommandId is looked up from opcode, mode, param and the isDPAC flag, so changing
            // any of these after creation leaves the id out of step with them.
            return new RigoDaliSequenceItem
            {
                Opcode = opcode,
                Param = param,
                Mode = mode,
                Target = target,
                DelayMs = delayMs,
                RigoCommandId = RigoCommandMapping.GetRigoCommandId(opcode, mode, param, isDPAC),
                GearType = gearType
            };
        }

        // 特殊命令：S1~S16, Mode 固定 Special
        public static RigoDaliSequenceItem CreateSpecialCommand(byte opcode, byte param, uint delayMs,
            DaliDevType.DevTypeEnumeration gearType = DaliDevType.DevTypeEnumeration.UNKNOWN)
        {
            // Target is fixed at 0 and isDPAC at false, so special commands differ only by opcode,
            // param, delay and gear type.
            return new RigoDaliSequenceItem
            {
                Opcode = opcode,
                Param = param,
                Mode = AddressMode.Special,
                Target = 0,
                DelayMs = delayMs,
                RigoCommandId = RigoCommandMapping.GetRigoCommandId(opcode, AddressMode.Special, param, false),
                GearType = gearType
            };
        }
    }
}
