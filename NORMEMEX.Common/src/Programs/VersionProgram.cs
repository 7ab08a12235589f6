/*
 * Prints the application's version string as its only action. AddArgs accepts any arguments
 * without reading them, and Run just calls Help. A native mapping instance is created with each
 * object and released in Exit.
 */
using NORMEMEX.Common.Mapping;
using System;
using System.Threading.Tasks;

namespace NORMEMEX.Common.Programs
{
    public class VersionProgram : IProgram
    {
        static readonly string VERSION = "3.6.0-beta";
        IntPtr mappingInstance = NativeMapping.NewInstance();
        bool cmdHelp = false;


        public bool AddArgs(Args args)
        {
            return true;
        }

        public void Exit()
        {
            NativeMapping.DestroyByInstance(mappingInstance);
        }

        public void Help()
        {
            Console.WriteLine("Application Version: {0}", VERSION);
        }

        public async Task Run()
        {
            Help();
        }
    }
}
