/*
 * Builds and prints a help screen: a green title, a "Usage:" line, then one line per entry in the
 * order the entries were added. Each line shows the name in cyan, padded to 32 characters,
 * followed by its description. With no entries, only the title and the Usage line print.
 */
using System;
using System.Collections.Generic;

namespace NORMEMEX.Common.Programs
{
    public class Usages
    {
        public struct Info
        {
            public string Name { get; set; }
            public string Description { get; set; }
        }

        public string Title { get; set; }

        List<Info> usages { get; set; }

        public void Add(Info info)
        {
            usages.Add(info);
        }

        public Usages(String title)
        {
            Title = title;
            usages = new List<Info>();
        }

        public void Print()
        {
            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine(Title);
            Console.ResetColor();

            Console.WriteLine("Usage:");

            usages.ForEach(info =>
            {
                Console.ForegroundColor = ConsoleColor.Cyan;
                // PadRight never truncates, so a name of 32 or more characters runs straight into
                // its description.
                Console.Write(info.Name.PadRight(32));
                Console.ResetColor();
                Console.Write(info.Description);
                Console.WriteLine();
            });


        }
    }
}
