/*
 * Placeholder update sub-program. AddArgs only notes whether a help argument was given and always
 * accepts. Run prints the help text in that case and otherwise returns without doing anything.
 * Exit has nothing to release.
 */
using System.Threading.Tasks;

namespace NORMEMEX.Common.Programs
{
    public class UpdateProgram : IProgram
    {
        bool cmdHelp;
        public bool AddArgs(Args args)
        {
            

            args.ArgObjects.ForEach(arg =>
            {
                if (arg.Name == "help")
                {
                    cmdHelp = true;
                }
            });

            return true;
        }

        public void Exit()
        {
        }

        public void Help()
        {
            new Usages("Update (no action yet).").Print();
        }

        public async Task Run()
        {
            if (cmdHelp)
            {
                Help();
                return;
            }
        }
    }
}
