namespace NORMEMEX.Settings
{
    /// <summary>
    /// One native library the program runs on, as listed in the settings window.
    /// </summary>
    public class EnvItem
    {
        public string Name { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        public string Version { get; set; } = string.Empty;
    }
}
