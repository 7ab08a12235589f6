/*
 * Holds the fixed set of console command words with their help lines, tells whether a typed word
 * is one of them, and prints either the whole list or an invalid-command error. The constants and
 * the Cmds list must agree: a word passes CheckFunction and appears in help only if it has an
 * entry in Cmds.
 */
namespace NORMEMEX.Common.Programs
{
    /// <summary>
    /// The console command words, each with the line "help" shows for it.
    /// </summary>
    public class CmdInfos
    {
        /// <summary>
        /// Command words as typed; CheckFunction compares them exactly, so case and spelling
        /// matter.
        /// </summary>
        public const string CMD_HELP_PROG_NAME = "help";
        public const string CMD_VERSION_PROG_NAME = "version";
        public const string CMD_INTERFACES_PROG_NAME = "interfaces";
        public const string CMD_INFO_PROG_NAME = "info";
        public const string CMD_DUMP_PROG_NAME = "dump";
        public const string CMD_VERIFY_PROG_NAME = "verify";
        public const string CMD_PROGRAMMING_PROG_NAME = "programming";
        public const string CMD_EMF_PROG_NAME = "emf";
        public const string CMD_GENBIN_PROG_NAME = "genbin";
        public const string CMD_UPDATE_PROG_NAME = "update";

        /// <summary>
        /// Entry order is the order help prints them in; a new command needs both a constant above
        /// and an entry here.
        /// </summary>
        private static readonly List<Usages.Info> Cmds = new()
        {
            new() { Name = CMD_HELP_PROG_NAME, Description = "List the supported commands." },
            new() { Name = CMD_VERSION_PROG_NAME, Description = "Show the application version." },
            new() { Name = CMD_INTERFACES_PROG_NAME, Description = "List the NFC readers plugged in, with their IDs." },
            new() { Name = CMD_INFO_PROG_NAME, Description = "Read the product and display the infos: GTIN, Product Name and etc." },
            new() { Name = CMD_DUMP_PROG_NAME, Description = "Dumping NFC Chip Memory Data." },
            new() { Name = CMD_VERIFY_PROG_NAME, Description = "Verify the NFC Parameters are Correct or not." },
            new() { Name = CMD_PROGRAMMING_PROG_NAME, Description = "Programming the Binary File to NFC Chip Memory." },
            new() { Name = CMD_EMF_PROG_NAME, Description = "Encrypt/Decrypt plain text file(s) to/from EMF format." },
            new() { Name = CMD_GENBIN_PROG_NAME, Description = "Generate the Bin file from product's Config." },
            new() { Name = CMD_UPDATE_PROG_NAME, Description = "Update (no action yet)." },
        };

        /// <summary>
        /// True for a command word, and for "--help".
        /// </summary>
        public bool CheckFunction(string name)
        {
            // A null or unknown word gives false, and no exception is thrown; "--help" passes
            // although it has no entry, so help never lists it.
            return name == "--help" || Cmds.Exists(x => x.Name == name);
        }

        public void DisplaySupportCmds()
        {
            var usages = new Usages("Commands (\"<command> --help\" lists a command's options):");
            // Each Info goes to Usages.Add in list order, and then a single Print writes them all.
            Cmds.ForEach(usages.Add);
            usages.Print();
        }

        public static void DisplayInvalidCmd()
        {
            // Prints in the error colour through Common.PrintError and names the help word from
            // its constant, so the hint follows a rename.
            Common.PrintError($"Invalid command. Use \"{CMD_HELP_PROG_NAME}\" to list the supported commands.");
        }
    }
}
