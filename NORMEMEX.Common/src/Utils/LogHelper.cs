/*
 * Prints error messages to the console in dark red, prefixed with the caller's file path and line,
 * which the caller-info attributes fill in.
 */
using System.Runtime.CompilerServices;

namespace NORMEMEX.Common.Utils
{
    public class LogHelper
    {

        public enum LogSeverity { 
            WARNING = 0,
            INFO = 1,
            ERROR = 2
        }
        public static void PrintError(string error, [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            Console.ForegroundColor = ConsoleColor.DarkRed;
            // Output format is "path :line msg: text".
            Console.WriteLine("{0} :{1} msg: {2}", filePath, lineNumber, error);
            Console.ResetColor();
        }

        public static void LogToFile(string message, string filePath, LogSeverity severity = LogSeverity.INFO)
        {
        }
    }
}
