/*
 * Prints a fixed welcome line to the console through SayHello.
 */
#nullable disable

using NORMEMEX.Common.Utils;

namespace NORMEMEX.Common
{
    internal class Program
    {
        public static void SayHello() {
            Console.WriteLine("Welcome to NORMEMEX!");
        }
    }
}
