/*
 * Reads a range of memory from the first NFC tag a USB reader finds, then saves it as a binary
 * file or prints it as rows of four bytes. AddArgs fills the private fields from parsed arguments
 * and Run acts on them, so AddArgs must be called first. When the help flag is set, Run shows Help
 * instead. Otherwise Run connects, polls once a second for a tag, reads the range in chunks of at
 * most 256 bytes, and joins the chunks in order.
 */
using NORMEMEX.Common.Reader;
using NORMEMEX.Common.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NORMEMEX.Common.Programs
{
    public class DumpProgram : IProgram
    {
        private bool cmdHelp = false;
        private string binPath = "";
        /// <summary>
        /// Byte count to dump. The default of 4 matches one block, since Run treats a block as 4
        /// bytes.
        /// </summary>
        private int dumpSize = 4;
        /// <summary>
        /// Byte address where the dump starts, which is also the base added to each printed row
        /// address.
        /// </summary>
        private uint startAddress = 0;
        /// <summary>
        /// Interface index passed to NativeReader.Connect to choose the reader.
        /// </summary>
        private uint deviceID = 0;

        /// <summary>
        /// Arguments apply in list order, so a repeated name keeps its last value, and unknown
        /// names are ignored. The result is always true. Numeric options go through Convert, which
        /// throws on text that is not a number or is out of range.
        /// </summary>
        public bool AddArgs(Args args)
        {
            args.ArgObjects.ForEach(arg =>
            {
                // help command
                if (arg.Name == "help")
                {
                    cmdHelp = true;
                }
                // out bin file path
                else if (arg.Name == "out")
                {
                    binPath = arg.Value;
                }
                // begin address
                else if (arg.Name == "begin")
                {
                    startAddress = Convert.ToUInt32(arg.Value);
                }
                else if (arg.Name == "interface")
                {
                    deviceID = Convert.ToUInt32(arg.Value);
                }
                else if (arg.Name == "size")
                {
                    dumpSize = Convert.ToInt32(arg.Value);
                }
            });
            return true;
        }

        public void Exit()
        {
        }

        public void Help()
        {
            Usages dumpUsage = new("Dumping NFC Chip Memory Data.");

            dumpUsage.Add(new Usages.Info()
            {
                Name = "--begin=0",
                Description = "(Optional) Dumping Memory Begin Address.",
            });
            dumpUsage.Add(new Usages.Info()
            {
                Name = "--out=xxx.bin",
                Description = "(Optional) Input Binary File, omit that will print all bytes to Console.",
            });
            dumpUsage.Add(new Usages.Info()
            {
                Name = "--interface=xxxxx",
                Description = "(Optional) Select special interface.",
            });
            dumpUsage.Add(new Usages.Info()
            {
                Name = "--size=xxxxx",
                Description = "(Optional) Count of Bytes to Dump, omit that will dump 4 bytes(1 block).",
            });
            dumpUsage.Print();
        }

        public async Task Run()
        {
            if (cmdHelp)
            {
                Help();
                return;
            }
            // Opens a USB reader handle that every later NativeReader call uses.
            nint pReader = NativeReader.Init(NativeReader.HwPortType.USB_PORT);
            NativeReader.ConnectStatusCode connectRet = NativeReader.Connect(pReader, deviceID);
            if (connectRet != NativeReader.ConnectStatusCode.CONNECTED)
            {
                Console.ForegroundColor = ConsoleColor.DarkRed;
                Console.WriteLine("Connect to {0} failure!", deviceID);
                Console.ResetColor();
                return;
            }
            // Loops until a tag is both listed and opened, waiting one second between tries, so
            // without a tag the method never returns. Only the first listed UID is used.
            while (true)
            {
                List<string> tagUIDs = NativeReader.ScanTags(pReader);
                nint pTag = tagUIDs.Count > 0 ? NativeReader.GetTag(pReader, tagUIDs[0]) : IntPtr.Zero;
                if ((tagUIDs.Count > 0) && (pTag != IntPtr.Zero))
                {
                    Console.WriteLine("Found Tag: {0}", tagUIDs[0]);
                    // The size is converted to blocks and back to bytes, then split into full
                    // 256-byte reads plus one remainder read. For example, if 600 bytes gives 150
                    // blocks, that is 600 bytes: two reads of 256 and one of 88.
                    var oneTimeDumpMaximum = 256;
                    var maxBlock = CommonUtils.NormalizeByteCountToBlockCount(dumpSize);
                    var maxCount = (maxBlock * 4) / oneTimeDumpMaximum;
                    var maxCountRemain = (maxBlock * 4) % oneTimeDumpMaximum;
                    List<byte> dumpBytes = new();
                    for (var i = 0; i < maxCount; i++)
                    {
                        // Each full chunk starts 256 bytes after the previous one, counted from
                        // startAddress.
                        var bytes = NativeReader.ReadMultipleBlocks(pReader, pTag, (int)startAddress + (i * oneTimeDumpMaximum), CommonUtils.NormalizeByteCountToBlockCount(oneTimeDumpMaximum));
                        dumpBytes.AddRange(bytes);
                    }
                    if (maxCountRemain > 0)
                    {
                        var bytesRemain = NativeReader.ReadMultipleBlocks(pReader, pTag, (int)startAddress + (maxCount * oneTimeDumpMaximum), CommonUtils.NormalizeByteCountToBlockCount(maxCountRemain));
                        dumpBytes.AddRange(bytesRemain);
                    }

                    // An empty result, such as a size that yields no blocks, ends the run with an
                    // error and produces no output.
                    if (dumpBytes.Count == 0)
                    {
                        Console.ForegroundColor = ConsoleColor.DarkRed;
                        Console.WriteLine("Dump (Tag:" + tagUIDs[0] + ") failed, DumpSize can not lower than Zero!");
                        Console.ResetColor();
                        return;
                    }
                    // A non-empty out path saves the raw bytes and replaces any existing file.
                    // Otherwise the bytes are printed.
                    if (binPath.Length > 0)
                    {
                        File.WriteAllBytes(binPath, dumpBytes.ToArray());
                    }
                    else
                    {
                        Console.WriteLine();
                        Console.ForegroundColor = ConsoleColor.Green;
                        Console.WriteLine("Dumping Bytes:");
                        Console.ResetColor();
                        // Each row shows its address in hex and decimal, then four bytes, so the
                        // row at index i starts at startAddress + i.
                        for (var i = 0; i < dumpBytes.Count; i += 4)
                        {
                            Console.ForegroundColor = ConsoleColor.DarkYellow;
                            Console.Write("Address(0x{0:X2}, {1}) =====> ", i + startAddress, i + startAddress);
                            Console.ResetColor();
                            Console.Write("[0x{0:X2}, 0x{1:X2}, 0x{2:X2}, 0x{3:X2}]", dumpBytes[i], dumpBytes[i + 1], dumpBytes[i + 2], dumpBytes[i + 3]);
                            Console.WriteLine();
                        }
                    }
                    Console.WriteLine();
                    Console.ForegroundColor = ConsoleColor.Green;
                    Console.WriteLine(string.Format("Dump (Tag:{0} Size: {1}) successfully!", tagUIDs[0], dumpBytes.Count));
                    Console.ResetColor();
                    return;
                }
                Thread.Sleep(1000);
            }
        }
    }
}
