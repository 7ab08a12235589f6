/*
 * Writes a message to standard output in blue, then restores the default console colors.
 */
namespace NORMEMEX.Common.Logger;

public class Logger
{
    public static void LogToSTDOUT(string message)
    {
        Console.ForegroundColor = ConsoleColor.Blue;
        Console.WriteLine(message);
        Console.ResetColor();
    }
}
