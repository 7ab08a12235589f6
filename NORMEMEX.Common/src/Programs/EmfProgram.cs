/*
 * Packs plain text files into one EMF container and unpacks a container back into separate files.
 * AddArgs records the mode, paths and help flag, and Run acts on them afterwards, so the arguments
 * must be added first. In encrypt mode each input's text is AES-encrypted, and the documents go to
 * EmfHandler.Encode in the given order. In decrypt mode EmfHandler.Decode yields a version and one
 * byte array per document, and each array is written to its own file.
 */
using System.Text;
using NORMEMEX.Common.EMF;
using NORMEMEX.Common.Helpers;

namespace NORMEMEX.Common.Programs
{
    public class EmfProgram : IProgram
    {
        /// <summary>
        /// EMF Encrypt/Decrypt Mode
        /// </summary>
        private enum EmfMode
        {
            ENCRYPT,
            DECRYPT,
            UNSELECTED

        }
        /// <summary>
        /// Stays UNSELECTED unless a mode argument names one of the two modes, and Run stops with
        /// an error in that state.
        /// </summary>
        private EmfMode mode = EmfMode.UNSELECTED;
        /// <summary>
        /// In decrypt mode, the container to read. In encrypt mode, a comma-separated list of names
        /// relative to folderPath.
        /// </summary>
        private string filePath = "";
        private string folderPath = "./";
        private string outFilePath = "out.emf";
        private string key = "";
        private bool hasHelp = false;

        public bool AddArgs(Args args)
        {
            // Each check is independent and arguments apply in list order, so a later repeat
            // overrides an earlier one. The value is upper-cased before it is compared with the
            // enum names, so "encrypt" and "Decrypt" both match. Any other value sets UNSELECTED.
            args.ArgObjects.ForEach(arg =>
            {
                if (arg.Name == "key")
                {
                    key = arg.Value;
                }
                if (arg.Name == "mode")
                {
                    if (arg.Value.ToUpper() == EmfMode.ENCRYPT.ToString())
                    {
                        mode = EmfMode.ENCRYPT;
                    }
                    else if (arg.Value.ToUpper() == EmfMode.DECRYPT.ToString())
                    {
                        mode = EmfMode.DECRYPT;
                    }
                    else
                    {
                        mode = EmfMode.UNSELECTED;
                    }
                }
                if (arg.Name == "out")
                {
                    outFilePath = arg.Value;
                }
                if (arg.Name == "file")
                {
                    filePath = arg.Value;
                }
                if (arg.Name == "folder")
                {
                    folderPath = arg.Value;
                }
                if (arg.Name == "help")
                {
                    hasHelp = true;
                }
            });
            return true;
        }

        public void Help()
        {
            Usages usages = new("Encrypt/Decrypt plain text file(s) to/from EMF format.");
            usages.Add(new Usages.Info()
            {
                Name = "--out=\"output file(s) path\"",
                Description = "Output *.emf file in Encrypt mode."
            });
            usages.Add(new Usages.Info()
            {
                Name = "--file=\"input.ext\"",
                Description = "Input file; in Encrypt mode one or more, comma separated, one document each."
            });
            usages.Add(new Usages.Info()
            {
                Name = "--folder=\"./\"",
                Description = "Folder of the plain files: read in Encrypt mode, written in Decrypt mode."
            });
            usages.Add(new Usages.Info()
            {
                Name = "--mode=\"encrypt/decrypt\"",
                Description = "Operating mode."
            });
            usages.Print();
        }

        public async Task Run()
        {
            // Help takes precedence over every other argument, including an unselected mode.
            if (hasHelp)
            {
                Help();
                return;
            }
            if (mode == EmfMode.UNSELECTED)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine(string.Format("Operating mode must be \"{0}\" or \"{1}\"", EmfMode.ENCRYPT, EmfMode.DECRYPT));
                Console.ResetColor();
                return;
            }

            // Decrypt reads filePath as given, without joining it to folderPath.
            if (mode == EmfMode.DECRYPT) // Deal with Decrypt
            {
                if (File.Exists(filePath) == false)
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine(string.Format("Input Encrypted file {0} is not exists.", filePath));
                    Console.ResetColor();
                    return;
                }
                // The whole container is read into memory before decoding.
                byte[] fileBytes = File.ReadAllBytes(filePath);
                byte[] key = Encoding.UTF8.GetBytes("EMF_KEY_PLACEHOLDER_32_BYTES_XXX");
                byte[] IV = EmfFileKeys.GetIV();

                // A container with no documents ends the run with an error and writes nothing.
                EmfHandler.EmfObject emfObject = EmfHandler.Decode(fileBytes, key, IV);
                if (emfObject.docCount == 0)
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("This file not include any files.");
                    Console.ResetColor();
                    return;
                }
                for(var i = 0; i < emfObject.docCount; i++)
                {
                    // Output names combine the container name, the document index and the version.
                    // If filePath is dir/pack.emf, there are two documents and the version reads
                    // 1.0.0, the files are pack-Index[0]-1.0.0.data and pack-Index[1]-1.0.0.data
                    // in folderPath, replacing any files of those names.
                    var outpuFileName = Path.Combine(folderPath, string.Format("{0}-Index[{1}]-{2}.data",
                        Path.GetFileNameWithoutExtension(filePath),
                        i,
                        emfObject.version
                        ));

                    File.WriteAllBytes(outpuFileName, emfObject.rawPlainDatas[i]);
                }
                Console.ForegroundColor = ConsoleColor.Green;
                Console.WriteLine("Decrypt File {0} Completed!", Path.GetFileName(filePath));
                Console.ResetColor();
            }
            else if (mode == EmfMode.ENCRYPT) // Deal with Encrypt
            {
                // Names are joined to folderPath before the check, and one missing file stops the
                // run before anything is written. An empty file argument gives a single empty name
                // that resolves to the folder itself, and it fails the check because File.Exists
                // is false for directories.
                var inputs = filePath.Split(',').Select(f => Path.Combine(folderPath, f)).ToList();
                if (inputs.Exists(f => File.Exists(f) == false))
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine(string.Format("Input file(s) {0} is not exists.", filePath));
                    Console.ResetColor();
                    return;
                }
                // Each file is one document, AES-encrypted with the EMF keys, in the order given.
                var documents = inputs.Select(f => CipherHelper.EncryptStringToBytesAES(File.ReadAllText(f), EmfFileKeys.GetKey(), EmfFileKeys.GetIV())).ToList();
                // The container is always labelled version 1.0.0 and written to outFilePath,
                // replacing any existing file.
                File.WriteAllBytes(outFilePath, EmfHandler.Encode(documents, "1.0.0"));
                Console.ForegroundColor = ConsoleColor.Green;
                Console.WriteLine("Encrypt {0} File(s) to {1} Completed!", documents.Count, outFilePath);
                Console.ResetColor();
            }

        }

        public void Exit()
        {
        }
    }
}
