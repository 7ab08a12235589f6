namespace NORMEMEX.Common.Programs
{
    /// <summary>
    /// The option words after the command word: "--name=value" gives Name "name" and Value
    /// "value" (the text after the first '='), "--name" gives Value "". Order and repeats are kept.
    /// </summary>
    public class Args
    {
        public class ArgObject
        {
            public string Name { get; set; } = string.Empty;
            public string Value { get; set; } = string.Empty;
        }

        public List<ArgObject> ArgObjects { get; } = new();

        public Args(string[] args)
        {
            foreach (string arg in args)
            {
                string word = arg.TrimStart('-');
                int eq = word.IndexOf('=');
                ArgObjects.Add(eq < 0
                    ? new ArgObject { Name = word }
                    : new ArgObject { Name = word.Substring(0, eq), Value = word.Substring(eq + 1) });
            }
        }
    }
}
