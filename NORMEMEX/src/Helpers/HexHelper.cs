/*
 * Turns Intel-HEX style text into one flat byte array of the data-record payloads, in file order.
 * ParseHexContent splits the text into lines and hands each ':' line to ParseSingleHexLine, which
 * checks length and checksum and then acts on the record type. Base-address records set the
 * current base. Data records compute an absolute address, pad any forward gap since the previous
 * record with 0xFF, reject overlaps within the same base and then append their bytes. All tracking
 * lives in static fields, so ResetAddressConfig must run before each parse and two parses must not
 * run at the same time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NORMEMEX.Helpers
{
    internal class HexHelper
    {
        /// <summary>
        /// 扩展段地址，0表示不启用扩展段地址
        /// </summary>
        private static uint _currentSegmentAddr = 0;
        /// <summary>
        /// 扩展线性地址， 0表示不启用扩展线性地址
        /// </summary>
        private static uint _currentLinearAddr = 0;
        /// <summary>
        /// True after a type 05 record and false after a type 04 record or a reset; it picks which
        /// of the two stored bases CalculatePhysicalAddress and HandleDataRecord use.
        /// </summary>
        private static bool _useLinearAddr = false;
        /// <summary>
        /// 上一个最高物理地址
        /// </summary>
        private static uint _lastPhysicalEndAddr = 0;
        /// <summary>
        /// 上一个扩展地址
        /// </summary>
        private static uint _lastExtendedAddr = 0;
        /// <summary>
        /// 上一条记录的内部最高地址（16位）
        /// </summary>
        private static ushort _lastLow16EndAddr = 0;

        /// <summary>
        /// 解析Hex文件内容并返回连续地址的有效数据
        /// </summary>
        /// <param name="hexContent">Hex文件原始文本内容</param>
        /// <returns>解析后的有效数据字节数组</returns>
        /// <exception cref="FormatException">Hex格式错误</exception>
        public static byte[] ParseHexContent(string hexContent)
        {
            // 每次解析前重置地址配置（避免多次解析互相干扰）
            ResetAddressConfig();

            // Collects payload bytes and 0xFF padding in address order; HandleDataRecord appends
            // to it directly.
            var validDataList = new List<byte>();
            // 按行拆分Hex内容（处理不同换行符）
            var lines = hexContent.Split(new[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);

            // lineNumber counts only the pieces left after the split, which drops empty ones, so
            // with "\r\n" endings or blank lines it can differ from the line number shown in an
            // editor.
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                int lineNumber = i + 1;

                // 跳过空行和不以:开头的行
                if (string.IsNullOrWhiteSpace(line) || line[0] != ':')
                {
                    // Lines that do not begin with ':' are skipped silently rather than reported.
                    continue;
                }

                try
                {
                    ParseSingleHexLine(line, lineNumber, validDataList);
                }
                catch (Exception ex)
                {
                    // Any exception from a record, including Convert or Substring errors on
                    // malformed hex, becomes a FormatException carrying the line number, so
                    // callers need only catch FormatException; parsing stops at the first bad
                    // record.
                    throw new FormatException($"行{lineNumber}解析失败：{line} → {ex.Message}", ex);
                }
            }

            // Padding alone cannot make the list non-empty, since a gap is only filled just before
            // a data record's own bytes.
            if (validDataList.Count == 0)
            {
                throw new FormatException("Hex文件中未找到有效数据（类型00的记录）");
            }

            return validDataList.ToArray();
        }

        /// <summary>
        /// The code bytes of Intel-HEX records given without their leading ':'; empty when the
        /// records do not parse.
        /// </summary>
        public static byte[] ExtractPureCodeData(List<string> records)
        {
            try
            {
                // Each record gets ':' prepended because ParseHexContent skips lines without it;
                // the records are joined with "\n" and parsed as one file, so base-address records
                // in the list still apply to later data records.
                return ParseHexContent(string.Join("\n", records.Select(r => ":" + r.Trim())));
            }
            catch (FormatException)
            {
                // Any parse failure, including a list with no data records, yields an empty array
                // instead of an exception.
                return Array.Empty<byte>();
            }
        }

        /// <summary>
        /// 解析单条Hex记录
        /// </summary>
        private static void ParseSingleHexLine(string line, int lineNo, List<byte> validDataList)
        {
            // 11 characters: ':' plus two for byte count, four for address, two for type and two
            // for checksum; everything between type and checksum is data.
            const int HEADER_LEN = 11;

            if (line.Length < HEADER_LEN)
            {
                throw new FormatException("长度不足（小于11字符）");
            }

            string byteCountStr = line.Substring(1, 2);
            string addressStr = line.Substring(3, 4);
            string recordTypeStr = line.Substring(7, 2);
            // Example: ":0100000041BE" has 13 characters, so dataStr is the 2 characters "41"
            // starting at index 9.
            string dataStr = line.Substring(9, line.Length - HEADER_LEN);
            string checkSumStr = line.Substring(line.Length - 2, 2);

            byte byteCount = Convert.ToByte(byteCountStr, 16);
            ushort low16Addr = Convert.ToUInt16(addressStr, 16);
            byte recordType = Convert.ToByte(recordTypeStr, 16);
            byte checkSum = Convert.ToByte(checkSumStr, 16);

            // The declared byte count must match the data characters exactly; an odd number of
            // data characters always fails here.
            if (dataStr.Length != byteCount * 2)
            {
                throw new FormatException($"数据长度不匹配：声明{byteCount}字节，但实际{dataStr.Length / 2}字节");
            }

            int sum = 0;
            // Adds every byte after ':', checksum included; a valid record sums to a multiple of
            // 256. For ":0100000041BE", 0x01+0x00+0x00+0x00+0x41 = 0x42, plus 0xBE gives 0x100,
            // whose low byte is 0.
            for (int k = 1; k < line.Length; k += 2)
            {
                sum += Convert.ToByte(line.Substring(k, 2), 16);
            }
            if ((sum & 0xFF) != 0)
            {
                throw new FormatException($"校验和错误：0x{checkSum:X2}");
            }

            // 按记录类型处理
            switch (recordType)
            {
                // Types other than 00, 04, 05 and 01 have no case and are ignored; type 01 does
                // not stop the loop, so later lines are still parsed.
                case 0x00: // 数据记录
                    HandleDataRecord(low16Addr, dataStr, lineNo, validDataList);
                    break;
                case 0x04: // 扩展段地址（8位段基址）
                    HandleSegmentAddressRecord(dataStr, lineNo);
                    break;
                case 0x05: // 扩展线性地址（16位线性基址）
                    HandleLinearAddressRecord(dataStr, lineNo);
                    break;
                case 0x01: // 结束记录（忽略）
                    break;
            }
        }

        /// <summary>
        /// 处理数据记录（类型00）
        /// </summary>
        private static void HandleDataRecord(
            ushort low16Addr,
            string dataStr,
            int lineNo,
            List<byte> validDataList)
        {
            // The base in force for this record; it is compared with _lastExtendedAddr in the
            // overlap check below.
            uint currentExtendedAddr = _useLinearAddr ? _currentLinearAddr : _currentSegmentAddr;
            // Example: after a type 04 record with data "0001", address 0x0010 gives (0x1 << 16) +
            // 0x10 = 0x00010010.
            uint currentPhysicalStart = CalculatePhysicalAddress(low16Addr);

            byte currentByteCount = (byte)(dataStr.Length / 2);
            // Inclusive end; 16 bytes at 0x00010010 end at 0x0001001F. With zero bytes it comes
            // out as start minus one, which is why the tracking update at the end requires a
            // non-zero count.
            uint currentPhysicalEnd = currentPhysicalStart + currentByteCount - 1;
            // The same end inside the 16-bit window; the ushort cast wraps, so a record running
            // past 0xFFFF gets a small value here.
            ushort currentLow16End = (ushort)(low16Addr + currentByteCount - 1);


            #region 先计算间隙差值，再填充FF（无合法数据时跳过填充）
            // A previous end of 0 means no data record has been tracked yet, so the first record
            // never gets leading padding; a record that ended exactly at address 0 is treated the
            // same way.
            if (_lastPhysicalEndAddr > 0)
            {
                // 计算本次应申请的新地址区域的起始地址
                uint expectedStart = _lastPhysicalEndAddr + 1;

                // Trace output only; these lines do not affect the result.
                Console.WriteLine($"【最终调试】旧段结束：0x{_lastPhysicalEndAddr:X8} | 新段起始：0x{currentPhysicalStart:X8}");
                Console.WriteLine($"【最终调试】间隙起始：0x{expectedStart:X8} | 间隙长度：0x{currentPhysicalStart - expectedStart:X8}");

                // 间隙存在，填充FF
                if (currentPhysicalStart > expectedStart)
                {
                    // Example: previous end 0x0000000F and start 0x00000020 give expectedStart
                    // 0x10 and 16 bytes of 0xFF, keeping each byte's array offset tied to its
                    // address. A start at or below expectedStart adds nothing.
                    uint gapByteCount = currentPhysicalStart - expectedStart;

                    Console.WriteLine($"【最终调试】触发填充FF，字节数：{gapByteCount}（0x{gapByteCount:X8}）");

                    // 分块填充逻辑
                    const int BLOCK_SIZE = 4096;
                    int remainingFill = (int)gapByteCount;
                    while (remainingFill > 0)
                    {
                        // Appends at most 4096 bytes per pass; a 10000-byte gap is filled as 4096,
                        // 4096 and 1808.
                        int currentBlockSize = Math.Min(remainingFill, BLOCK_SIZE);
                        validDataList.AddRange(Enumerable.Repeat((byte)0xFF, currentBlockSize));
                        remainingFill -= currentBlockSize;
                    }
                }
            }

            #endregion

            // The overlap check runs only when both the previous end and the previous base are
            // non-zero, so records under a base of 0 are never compared.
            if (_lastPhysicalEndAddr != 0 && _lastExtendedAddr != 0)
            {
                // 同扩展段重叠检查
                if (currentExtendedAddr == _lastExtendedAddr)
                {
                    // Base-address records clear _lastLow16EndAddr, so the first data record after
                    // one is not compared; otherwise a start at or below the previous 16-bit end
                    // throws, and the padding already appended is lost with the failed parse.
                    if (_lastLow16EndAddr != 0 && low16Addr <= _lastLow16EndAddr)
                    {
                        throw new FormatException(
                            $"行{lineNo}同扩展段内地址重叠错误：当前低16位地址0x{low16Addr:X4} " +
                            $"≤ 上一个低16位结束地址0x{_lastLow16EndAddr:X4}，扩展地址0x{currentExtendedAddr:X8}");
                    }
                }
            }

            // Decodes the data characters in pairs; the length check in ParseSingleHexLine already
            // guarantees an even count.
            for (int i = 0; i < dataStr.Length; i += 2)
            {
                string byteStr = dataStr.Substring(i, 2);
                byte dataByte = Convert.ToByte(byteStr, 16);
                validDataList.Add(dataByte);
            }

           


            // 记录当前结束地址
            if (currentByteCount > 0)
            {
                // Zero-length data records leave all three tracking fields unchanged, so they
                // neither cause padding nor move the overlap boundary.
                _lastExtendedAddr = currentExtendedAddr;
                _lastPhysicalEndAddr = currentPhysicalEnd;
                _lastLow16EndAddr = currentLow16End;
            }
        }

        /// <summary>
        /// 处理扩展段地址记录（类型04，8位段基址）
        /// </summary>
        private static void HandleSegmentAddressRecord(string dataStr, int lineNo)
        {
            // Four hex characters form a 16-bit value, stored whole and shifted left by 16 later
            // in CalculatePhysicalAddress.
            if (dataStr.Length != 4) // 8位基址 = 4个16进制字符
            {
                throw new FormatException($"扩展段地址记录数据长度错误（应为4字符，实际{dataStr.Length}字符）");
            }

            // Switching base also clears the 16-bit end, which turns off the overlap check for the
            // next data record, and records the new base as the last one seen; the physical end is
            // kept, so a jump in address is still padded.
            _currentSegmentAddr = Convert.ToUInt32(dataStr, 16);
            _useLinearAddr = false;
            _lastLow16EndAddr = 0; // 重置低16位结束地址
            _lastExtendedAddr = _currentSegmentAddr;
        }

        /// <summary>
        /// 处理扩展线性地址记录（类型05，16位线性基址）
        /// </summary>
        private static void HandleLinearAddressRecord(string dataStr, int lineNo)
        {
            // Eight hex characters form a 32-bit value.
            if (dataStr.Length != 8) // 16位基址 = 8个16进制字符
            {
                throw new FormatException($"扩展线性地址记录数据长度错误（应为8字符，实际{dataStr.Length}字符）");
            }

            // Same bookkeeping as the type 04 handler, but selecting the linear base instead.
            _currentLinearAddr = Convert.ToUInt32(dataStr, 16);
            _useLinearAddr = true;
            _lastLow16EndAddr = 0; // 重置低16位结束地址
            _lastExtendedAddr = _currentLinearAddr;
        }

        /// <summary>
        /// 计算绝对物理地址
        /// </summary>
        private static uint CalculatePhysicalAddress(ushort low16Addr)
        {
            uint physicalAddr;
            // Both modes compute base << 16 plus the 16-bit offset; they differ only in which
            // stored base is used.
            if (_useLinearAddr) // 扩展线性地址模式
            {
                physicalAddr = (_currentLinearAddr << 16) + low16Addr;
            }
            else // 扩展段地址模式
            {
                physicalAddr = (_currentSegmentAddr << 16) + low16Addr;
            }

            // Trace output only.
            Console.WriteLine($"【修正地址计算】扩展地址：0x{(_useLinearAddr ? _currentLinearAddr : _currentSegmentAddr):X8}");
            Console.WriteLine($"【修正地址计算】低16位地址：0x{low16Addr:X4}");
            Console.WriteLine($"【修正地址计算】最终物理地址：0x{physicalAddr:X8}");

            return physicalAddr;
        }

        /// <summary>
        /// 重置地址配置（每次解析前调用）
        /// </summary>
        public static void ResetAddressConfig()
        {
            // Called at the start of ParseHexContent and by HttpHelper before downloads;
            // afterwards the next parse starts in segment mode with base 0 and no tracked record.
            _currentSegmentAddr = 0;
            _currentLinearAddr = 0;
            _useLinearAddr = false;
            _lastPhysicalEndAddr = 0;
            _lastExtendedAddr = 0;
            _lastLow16EndAddr = 0;
        }
        public enum ExportFormat
        {
            Binary,
            DecimalText,
            HexText
        }
    }

}
