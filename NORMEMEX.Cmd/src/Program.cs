/*
 * Entry point that shows invalid-command info when no arguments are given, otherwise awaits the
 * command runner with them.
 */
using System.Threading.Tasks;
using NORMEMEX.Common.Programs;

class Program
{
    public static async Task Main(string[] args)
    {
        if (args.Length == 0)
        {
            CmdInfos.DisplayInvalidCmd();
            return;
        }

        await RunCmdPrograms.Run(args);
    }
}
