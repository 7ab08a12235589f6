// The desktop program's settings: run-time switches, and the values kept between runs in a small JSON file.
using System.Text.Json;

namespace NORMEMEX.Configs
{
    public static class AppConfig
    {
        public const string APP_Name = "NORMEMEX";

        // The version the About box shows too (AppInfo.json).
        public static string APP_VERSION => Info.AppVersion;

        public static string Version => APP_VERSION;

        /// <summary>
        /// The NFC reader in use is the MP02-USB; IsMP02TopMode picks its top antenna over the front one.
        /// </summary>
        public static bool IsMP02Selected { get; set; }

        public static bool IsMP02TopMode { get; set; }

        public static bool IsWriting { get; set; }

        /// <summary>
        /// Set while the MP02 firmware update is under way (and left set when it failed part way).
        /// </summary>
        public static bool IsFirmwareUpdateInit { get; set; }

        /// <summary>
        /// A beta firmware was loaded by hand: the update check stays quiet.
        /// </summary>
        public static bool IsTestFirmwareUpdate { get; set; }

        // The interfaces and menus shown follow the switches ApplicationInfo gives this build.
        public static bool HideDALIInterface => !Info.EnableDALIInterface;

        public static bool HideCOMInterface => !Info.EnableCOMInterface;

        public static bool HideHelp => !Info.EnableHelp;

        public static bool HideLog => !Info.EnableLog;

        public static bool ShowBurnFunction => Stored.ShowBurnFunction;

        /// <summary>
        /// Base address of the firmware / announcement service: the NORMEMEX_SERVER_URL environment
        /// variable, else "ServerUrl" in appconfig.json.
        /// </summary>
        public static string ServerUrl =>
            Environment.GetEnvironmentVariable("NORMEMEX_SERVER_URL") is { Length: > 0 } url ? url : Stored.ServerUrl;

        /// <summary>
        /// Records the MP02 firmware version the user installed or chose to skip.
        /// </summary>
        public static void WriteAppVersion(string version)
        {
            Stored.IgnoredVersion = version;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Stored));
        }

        public static string GetIngoredVersion() => Stored.IgnoredVersion;

        class Data
        {
            public string IgnoredVersion { get; set; } = string.Empty;
            public bool ShowBurnFunction { get; set; } = true;
            public string ServerUrl { get; set; } = "http://127.0.0.1:5000";
        }

        static readonly string FilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), APP_Name, "appconfig.json");

        static Data? _stored;

        static NORMEMEX.Settings.CustomizeInfo? _info;

        static NORMEMEX.Settings.CustomizeInfo Info => _info ??= NORMEMEX.Settings.ApplicationInfo.GetCustomizeInfo();

        static Data Stored => _stored ??= Load();

        static Data Load()
        {
            try
            {
                if (File.Exists(FilePath))
                    return JsonSerializer.Deserialize<Data>(File.ReadAllText(FilePath)) ?? new Data();
            }
            catch (JsonException)
            {
            }
            return new Data();
        }
    }
}
