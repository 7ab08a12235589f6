/*
 * Collects rows of cells as text and prints them as a bordered console table. Column widths start
 * at the title lengths and grow in AddRow to fit the longest cell, so Print needs no second pass.
 */
namespace NORMEMEX.Common.Utils
{
    public class TablePrinter
    {
        private readonly string[] titles;
        private readonly List<int> lengths;
        private readonly List<string[]> rows = [];

        public TablePrinter(params string[] titles)
        {
            this.titles = titles;
            this.lengths = titles.Select(t => t.Length).ToList();
        }

        public void AddRow(params object[] row)
        {
            if (row.Length != this.titles.Length)
            {
                throw new Exception($"Added row length [{row.Length}] is not equal to title row length [{this.titles.Length}]");
            }
            // Each cell is kept as its ToString text; a null cell throws.
            this.rows.Add(row.Select(o => o.ToString()).ToArray()!);
            for (int i = 0; i < this.titles.Length; i++)
            {
                if (this.rows.Last()[i].Length > this.lengths[i])
                {
                    this.lengths[i] = this.rows.Last()[i].Length;
                }
            }
        }

        public void Print()
        {
            // Each column adds '+-', one dash per unit of width and a closing '-', so widths 2 and
            // 5 give "+----+-------+".
            this.lengths.ForEach(l => Console.Write("+-" + new string('-', l) + "-"));
            Console.WriteLine("+");
            string line = "";
            for (int i = 0; i < this.titles.Length; i++)
            {
                // Titles are always left-aligned.
                line += "| " + this.titles[i].PadRight(this.lengths[i]) + " ";
            }
            Console.WriteLine(line + "|");
            this.lengths.ForEach(l => Console.Write("+-" + new string('-', l) + "-"));
            Console.WriteLine("+");
            foreach (var row in this.rows)
            {
                line = "";
                for (int i = 0; i < row.Length; i++)
                {
                    // Cells that parse as int are right-aligned and all others left-aligned. With
                    // widths 2 and 5, the row (12, Lamp) prints "| 12 | Lamp  |", while "3.5"
                    // stays left-aligned.
                    if (int.TryParse(row[i], out _))
                    {
                        line += "| " + row[i].PadLeft(this.lengths[i]) + " ";
                    }
                    else
                    {
                        line += "| " + row[i].PadRight(this.lengths[i]) + " ";
                    }
                }
                Console.WriteLine(line + "|");
            }
            this.lengths.ForEach(l => Console.Write("+-" + new string('-', l) + "-"));
            Console.WriteLine("+");
        }
    }
}
