/*
 * Dispatches a command line to one sub-program: args[0] chooses the program, and the remaining
 * arguments, wrapped in Args, configure it. Unsupported names are rejected first, and help and
 * version are handled inline. The programming, interfaces and remaining programs then follow the
 * same order: AddArgs, register Exit for process exit and for Ctrl+C, then await Run. A false
 * AddArgs result stops before any handler is registered, except for the interfaces program, whose
 * AddArgs result is not checked.
 */
using NORMEMEX.Common.Reader;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace NORMEMEX.Common.Programs
{
    public class RunCmdPrograms
    {
        public static async Task Run(string[] args)
        {

            AppDomain appDomain = AppDomain.CurrentDomain;

            CmdInfos cmds = new CmdInfos();

            // An empty args array throws IndexOutOfRangeException here, before any validation
            // runs.
            string subprogName = args[0];

            // The help check comes after this validation, so "--help" reaches DisplaySupportCmds
            // only if CheckFunction also accepts it.
            bool supportCMD = cmds.CheckFunction(args[0]);

            //
            // Invalid command !
            //

            if (!supportCMD)
            {
                CmdInfos.DisplayInvalidCmd();
                return;
            }

            //
            // help !
            //
            if (subprogName == CmdInfos.CMD_HELP_PROG_NAME || subprogName == "--help")
            {
                cmds.DisplaySupportCmds();
                return;
            }

            //
            // version !
            //
            if (subprogName == CmdInfos.CMD_VERSION_PROG_NAME)
            {
                await new VersionProgram().Run();
                return;
            }

            //
            // Programming Program !!  
            //
            if (subprogName == CmdInfos.CMD_PROGRAMMING_PROG_NAME)
            {
                ProgrammingProgram program = new ProgrammingProgram();
                // Skip(1) drops the sub-program name, so only the options after it reach Args.
                bool res = program.AddArgs(new Args(args.Skip(1).ToArray()));

                if (!res)
                {
                    return;
                }


                // Process eixt.
                appDomain.ProcessExit += (s, e) =>
                {
                    program.Exit();
                };


                // Ctrl + C
                Console.CancelKeyPress += (s, e) =>
                {
                    program.Exit();
                };

                await program.Run();
            }
            

            //
            // Interface Program !!
            //
            if (subprogName == CmdInfos.CMD_INTERFACES_PROG_NAME)
            {
                InterfacesProgram program = new InterfacesProgram();
                program.AddArgs(new Args(args.Skip(1).ToArray()));

                // Process eixt.
                appDomain.ProcessExit += (s, e) =>
                {
                    program.Exit();
                };


                // Ctrl + C
                Console.CancelKeyPress += (s, e) =>
                {
                    program.Exit();
                };

                await program.Run();
                return;
            }

            //
            // The other programs, the same way.
            //
            IProgram? other = subprogName switch
            {
                CmdInfos.CMD_INFO_PROG_NAME => new InfoProgram(),
                CmdInfos.CMD_DUMP_PROG_NAME => new DumpProgram(),
                CmdInfos.CMD_VERIFY_PROG_NAME => new VerifyProgram(),
                CmdInfos.CMD_EMF_PROG_NAME => new EmfProgram(),
                CmdInfos.CMD_GENBIN_PROG_NAME => new GenBinProgram(),
                CmdInfos.CMD_UPDATE_PROG_NAME => new UpdateProgram(),
                _ => null
            };
            if (other != null && other.AddArgs(new Args(args.Skip(1).ToArray())))
            {
                // The lambdas capture other, so the same instance that ran is the one asked to
                // exit.
                appDomain.ProcessExit += (s, e) => other.Exit();
                Console.CancelKeyPress += (s, e) => other.Exit();
                await other.Run();
            }
        }
    }
}
