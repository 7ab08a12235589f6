using NORMEMEX.Common.Utils;

namespace NORMEMEX.Common.Programs
{
    /// <summary>
    /// Arguments are added with AddArgs before Run is called; AddArgs returns false when the
    /// arguments are rejected.
    /// </summary>
    public interface IProgram
    {
        /* entry of function */
        Task Run();

        /* read args and add task to manager */
        bool AddArgs(Args args);

        /* function help */
        void Help();

        /* function exit */
        void Exit();
    }
}
