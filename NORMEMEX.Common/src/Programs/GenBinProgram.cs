/*
 * Turns a product's JSON config file into a binary image on disk, driven from the command line.
 * AddArgs records the help flag and the config and output paths. Run then prepares the
 * memory-layout mappings, reads and deserializes the config, and picks a layout by the config's
 * type string. It passes that layout to GenBinHelper and writes the resulting bytes. Run needs
 * AddArgs to have been called first, because that is where ProgramInitializer is created.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Helpers;
using NORMEMEX.Common.Products;


namespace NORMEMEX.Common.Programs
{
    [JsonSerializable(typeof(ParametersType))]
    public partial class GenBinProgram : JsonSerializerContext, IProgram
    {
        /// <summary>
        /// Created fresh on every AddArgs call. It holds the memory-layout mapping instance that
        /// Run activates and reads from.
        /// </summary>
        private ProgramInitializer ProgramInitializer;
        private bool cmdHelp = false;
        private string configPath = "";
        /// <summary>
        /// Relative path, so it resolves against the current working directory when --out is not
        /// given.
        /// </summary>
        private string outFilePath = "out.bin";
        

        /// <summary>
        /// Matches each argument by exact name and ignores unknown names. A repeated option keeps
        /// its last value, since each match overwrites the field. It always reports success.
        /// </summary>
        public bool AddArgs(Args args)
        {
            this.ProgramInitializer = new ProgramInitializer();

            args.ArgObjects.ForEach(arg =>
            {
                if (arg.Name == "help")
                {
                    cmdHelp = true;
                }
                else if (arg.Name == "config")
                {
                    configPath = arg.Value;
                }
                else if (arg.Name == "out")
                {
                    outFilePath = arg.Value;
                }
            });

            return true;
        }

        public void Exit()
        {
        }

        public void Help()
        {
            Usages usage = new Usages("Generate the Bin file from product's Config.");

            usage.Add(new Usages.Info { Name = "--config=xxx.json", Description = "Input Config file." });
            usage.Add(new Usages.Info { Name = "--out=out.bin", Description = "(Optional) Output Binary file." });
            usage.Print();
        }

        /// <summary>
        /// Help is checked before InitMapping, so --help prints usage even if mapping setup would
        /// fail. An empty or missing config path fails File.Exists and stops the run before
        /// anything is read.
        /// </summary>
        public async Task Run()
        {
           
            if (cmdHelp)
            {
                Help();
                return;
            }

            if (!ProgramInitializer.InitMapping()) return;

            if (!File.Exists(configPath))
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("Config File is not exists!");
                Console.ResetColor();
                return;
            }

            Console.WriteLine("Input: {0} Output: {1}", configPath, outFilePath);
            var configContent = File.ReadAllText(configPath);
            // Default.ParametersType is the serializer metadata generated for this partial class
            // from its JsonSerializable attribute.
            var configParameters = JsonSerializer.Deserialize(configContent, Default.ParametersType);

            byte[]? outputBytes = null;
            // The type is compared case-sensitively, so "DMX" matches no branch. Each branch
            // activates its layout before generating, so the NFC mapping passed alongside belongs
            // to that layout.
            if (configParameters.type == "dmx")
            {
                ProgramInitializer.MemLayoutMappingInstance.Activate(MemoryLayoutMapping.MappingType.DMX);
                outputBytes = GenBinHelper.GenBinFromConfig(ProgramInitializer.MemLayoutMappingInstance.NFCMappingInstancePtr, ProgramInitializer.MemLayoutMappingInstance.DMXMapping, configParameters);
            }
            else if (configParameters.type == "dali")
            {
                ProgramInitializer.MemLayoutMappingInstance.Activate(MemoryLayoutMapping.MappingType.DALI);
                outputBytes = GenBinHelper.GenBinFromConfig(ProgramInitializer.MemLayoutMappingInstance.NFCMappingInstancePtr, ProgramInitializer.MemLayoutMappingInstance.DALIMapping, configParameters);
            }
            else if (configParameters.type == "floorlamp")
            {
                ProgramInitializer.MemLayoutMappingInstance.Activate(MemoryLayoutMapping.MappingType.FLOOR_LAMP);
                outputBytes = GenBinHelper.GenBinFromConfig(ProgramInitializer.MemLayoutMappingInstance.NFCMappingInstancePtr, ProgramInitializer.MemLayoutMappingInstance.FLMapping, configParameters);
            }
            else if (configParameters.type == "ident")
            {
                ProgramInitializer.MemLayoutMappingInstance.Activate(MemoryLayoutMapping.MappingType.IDENT);
                outputBytes = GenBinHelper.GenBinFromConfig(ProgramInitializer.MemLayoutMappingInstance.NFCMappingInstancePtr, ProgramInitializer.MemLayoutMappingInstance.IdentMapping, configParameters);
            }
            

            // Null here covers both an unrecognized type and a generator that produced no bytes.
            if (outputBytes != null)
            {
                File.WriteAllBytes(outFilePath, outputBytes);
                Console.ForegroundColor = ConsoleColor.Green;
                // Write, not WriteLine, so no newline follows the message.
                Console.Write("Generate Binary File Completed: {0} Bytes", outputBytes.Length);
                Console.ResetColor();
            }
            else
            {
                Console.ForegroundColor = ConsoleColor.DarkRed;
                Console.Write("Generate Binary File Failure!");
                Console.ResetColor();
            }
        }
    }
}
