/*
 * Checks a device's stored parameters against a reference list file. AddArgs records the reference
 * path, an optional interface id and a help flag. Run then checks that the file exists,
 * initializes the product database and mappings, connects the reader, and polls once a second for
 * a tag. For the first tag found, it identifies the device and activates the memory layout for its
 * device type. It then reads each listed address, compares the value with the expected one, and
 * prints pass, fail and skip counts in a table before ending.
 */
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Products;
using NORMEMEX.Common.Reader;
using NORMEMEX.Common.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace NORMEMEX.Common.Programs
{
    public class VerifyProgram : IProgram
    {

        /// <summary>
        /// Stays 0 when no interface argument is given; it is the id passed to
        /// NativeReader.Connect.
        /// </summary>
        uint deviceID = 0;
        bool hasHelp = false;
        string refPath = "";
        ProgramInitializer programInitializer;
        /// <summary>
        /// Native reader handle created in AddArgs and used by Connect, ScanTags and GetTag in Run,
        /// so AddArgs must run before Run.
        /// </summary>
        IntPtr pReader = IntPtr.Zero;

        public bool AddArgs(Args args)
        {

            // The initializer and the USB reader are created here even when only help is
            // requested.
            programInitializer = new();
            pReader = NativeReader.Init(NativeReader.HwPortType.USB_PORT);

            args.ArgObjects.ForEach(arg =>
            {
                if (arg.Name == "interface")
                {
                    // Convert.ToUInt32 throws on a non-numeric or negative value, so a bad
                    // interface argument surfaces as an exception from AddArgs rather than as a
                    // false result.
                    deviceID = Convert.ToUInt32(arg.Value);
                }

                if(arg.Name == "ref")
                {
                    refPath = arg.Value;
                }
                else
                 if (arg.Name == "help")
                {
                    hasHelp = true;
                }


            });
            // Always accepts. A missing ref argument is only caught in Run, because refPath stays
            // empty.
            return true;
        }

        public void Exit()
        {
        }

        public void Help()
        {
            Usages usages = new("Verify the NFC Parameters are Correct or not.");
            usages.Add(new Usages.Info() { Name = "--ref=xxxxx", Description = "Verification of Parameters List File." });
            usages.Add(new Usages.Info() { Name = "--interface=xxxxx", Description = "(Optional) Select special interface." });
            usages.Print();
        }

        public async Task Run()
        {

            Console.ForegroundColor = ConsoleColor.DarkYellow;
            Console.WriteLine("Welcome to Verify Program.");
            Console.ResetColor();


            if (hasHelp)
            {
                Help();
                return;
            }

            // The default empty refPath fails File.Exists, so omitting the ref argument ends the
            // run here.
            if (!File.Exists(  refPath ))
            {
                Console.ForegroundColor = ConsoleColor.DarkRed;
                Console.WriteLine("--refPath=\"{0}\" is non-existent!", refPath);
                Console.ResetColor();
                return;
            }

            


            //
            // Initialization the Product DB & Mapping !!
            //
            if (!programInitializer.InitProductDB() ||
                !programInitializer.InitMapping())
                return;


            //
            // connect
            //  if connect failure. Return.
            //
            var connectRet = NativeReader.Connect(pReader, deviceID);
            // The run only gets here if InitProductDB succeeded and then InitMapping succeeded;
            // the || short-circuit skips InitMapping when the database fails. Any status other
            // than CONNECTED ends the run before the tag loop.
            if (connectRet != NativeReader.ConnectStatusCode.CONNECTED)
            {
                Console.ForegroundColor = ConsoleColor.DarkRed;
                Console.WriteLine("Connect to {0} failure!", deviceID);
                Console.ResetColor();
                return;
            }

            // The IDENT layout is active while the device is detected; the device-specific layout
            // is chosen only after DetectDriver returns the ident.
            programInitializer.MemLayoutMappingInstance.Activate(MemoryLayoutMapping.MappingType.IDENT);

            //
            // Catch Device & Programming.
            //

            ReaderModule readerModule = new ReaderModule();

            // Polls until a tag is present. Each pass without a usable tag sleeps one second. The
            // first pass that gets a tag breaks out after handling it, whether or not the device
            // was identified.
            while (true)
            {

                var tags = NativeReader.ScanTags(pReader);
                // Only the first scanned tag is used, and GetTag is skipped when the list is
                // empty.
                var pTag = tags.Count > 0 ? NativeReader.GetTag(pReader, tags[0]) : IntPtr.Zero;

                if (tags.Count > 0 && pTag != IntPtr.Zero)
                {


                    // A null ident means the device was not recognized. The loop still breaks, so
                    // no report is printed in that case.
                    var ident = Common.DetectDriver(pTag, programInitializer , readerModule);

                    if(ident is not null)
                    {

                        AddressMappingType addressMapping;

                        Console.WriteLine();
                        Console.ForegroundColor = ConsoleColor.DarkGreen;
                        Console.WriteLine("============= Start Up Checking =============");
                        Console.WriteLine();
                        Console.ResetColor();

                        // This empty mapping stays in use for device type numbers other than 1 to
                        // 5, and in that case the active layout remains IDENT.
                        addressMapping = new AddressMappingType();

                        // DALI
                        if (ident?.DeviceType == 2)
                        {
                            // Each branch both activates a layout and picks the AddressMappingType
                            // used by the Exists check below, while the read itself goes through
                            // NFCMappingInstancePtr.
                            programInitializer.MemLayoutMappingInstance.Activate(MemoryLayoutMapping.MappingType.DALI);
                            addressMapping = programInitializer.MemLayoutMappingInstance.DALIMapping;

                        }
                        else
                        // NFC_A
                        if (ident?.DeviceType == 1)
                        {
                            programInitializer.MemLayoutMappingInstance.Activate(MemoryLayoutMapping.MappingType.NFC_A);
                            addressMapping = programInitializer.MemLayoutMappingInstance.DALIMapping;
                        }
                        else
                        // NFC_B
                        if (ident?.DeviceType == 3)
                        {
                            programInitializer.MemLayoutMappingInstance.Activate(MemoryLayoutMapping.MappingType.NFC_B);
                            addressMapping = programInitializer.MemLayoutMappingInstance.NFCBMapping;
                        }
                        else
                        // DMX
                        if (ident?.DeviceType == 5)
                        {
                            programInitializer.MemLayoutMappingInstance.Activate(MemoryLayoutMapping.MappingType.DMX);
                            addressMapping = programInitializer.MemLayoutMappingInstance.DMXMapping;
                        }
                        else
                        // FL
                        if (ident?.DeviceType == 4)
                        {
                            programInitializer.MemLayoutMappingInstance.Activate(MemoryLayoutMapping.MappingType.FLOOR_LAMP);
                            addressMapping = programInitializer.MemLayoutMappingInstance.FLMapping;
                        }


                        //
                        // Verification the Parameters.
                        //

                        var props = File.ReadAllLines(refPath).ToList();

                        // The reference file is read after identification, once for each
                        // identified device, and these counters feed the summary table.
                        int passCount = 0;
                        int skipCount = 0;
                        int failCount = 0;

                        props.ForEach(p =>
                        {

                            // Each line must have the form address:name=expected; for example
                            // "A:Level=5" gives strAddress "A", propName "Level" and expect "5".
                            // Only the text between the first and a second '=' is kept as expect.
                            // A line without both ':' and '=', including a blank line, throws
                            // IndexOutOfRangeException.
                            var strAddress = p.Split(":")[0];
                            var propName = p.Split(":")[1].Split("=")[0];
                            var expect = p.Split("=")[1];


                            // match addr !
                            var existsAddress = addressMapping.Exists(strAddress, propName);

                            // An address and name pair that the mapping does not know is counted
                            // as skipped and never read from the tag.
                            if (!existsAddress)
                            {

                                Console.ForegroundColor = ConsoleColor.DarkYellow;
                                Console.Write("[WARNING]");
                                Console.ForegroundColor = ConsoleColor.White;
                                Console.Write(" >>>>> Not match item: {0} : {1}", strAddress, propName);
                                Console.ForegroundColor = ConsoleColor.DarkYellow;
                                Console.Write(" [Skip]");
                                Console.WriteLine();
                                Console.ResetColor();
         

                                skipCount++;
                                return;
                            }


                            // Reads all values at the address. The loop below keeps only entries
                            // named propName, and if several entries match, the last one wins.
                            var readValues = readerModule.ReadDataByPropName(pTag, programInitializer.MemLayoutMappingInstance.NFCMappingInstancePtr , strAddress);

                            // When no entry matches, -1 stays as the read value, so a numeric
                            // expectation then fails unless it is -1 itself.
                            long readValue = -1;
                            string readChars = null;
                            bool isChars = false;
                            readValues.ForEach(a =>
                            {
                                if (a.name == propName)
                                {
                                    readValue = a.value;

                                    // A non-null arrayValue switches the comparison for this line
                                    // to text.
                                    if (a.arrayValue is not null)
                                    {
                                        isChars = true;
                                        readChars = a.arrayValue;
                                    }
                                }
                            });

                            

                            Console.Write("Read: {0} ==> {1}  ", strAddress, propName);


                            if(isChars)
                            {
                                Console.Write("Expect: {0} Read: {1}    ", expect, readChars);

                                // Text is compared with ==, so case and any surrounding spaces
                                // must match exactly.
                                if (expect == readChars)
                                {
                                    passCount++;
                                    Console.ForegroundColor = ConsoleColor.Green;
                                    Console.Write("[PASS]");
                                    Console.ResetColor();
                                }
                                else
                                {
                                    failCount++;
                                    Console.ForegroundColor = ConsoleColor.DarkRed;
                                    Console.Write("[FAIL]");
                                    Console.ResetColor();
                                }
                            }
                            else
                            {
                                Console.Write("Expect: {0} Read: {1}    ", expect, readValue);

                                // Convert.ToInt32 throws FormatException for a non-numeric
                                // expectation. The exception escapes ForEach and ends the run
                                // without a summary.
                                if ( Convert.ToInt32(expect) == readValue)
                                {
                                    passCount++;
                                    Console.ForegroundColor = ConsoleColor.Green;
                                    Console.Write("[PASS]");
                                    Console.ResetColor();
                                }
                                else
                                {
                                    failCount++;
                                    Console.ForegroundColor = ConsoleColor.DarkRed;
                                    Console.Write("[FAIL]");
                                    Console.ResetColor();
                                }
                            }


                            Console.WriteLine();

                        });

                        Console.WriteLine();
                        Console.ForegroundColor = ConsoleColor.DarkGreen;
                        Console.WriteLine("============= End Up Checking =============");
                        Console.WriteLine();
                        Console.ResetColor();

                        Console.WriteLine("Summary report:");

                        var table = new TablePrinter(new string[]
                        {   
                            "GTIN",
                            "Pass",
                            "Failure",
                            "Skip"
                        });

                        // ident is non-null inside this block, so .Value reads the identified
                        // device's GTIN.
                        table.AddRow(new object[] {
                            ident.Value.GTIN,
                            passCount,
                            failCount,
                            skipCount,
                        });

                        table.Print();

                        Console.WriteLine();

                    }



                    break;
                }

                // Thread.Sleep blocks the calling thread for the one-second wait instead of
                // awaiting.
                System.Threading.Thread.Sleep(1000);


            } // for (Wait device is connected....).


        
        }
    }
}
