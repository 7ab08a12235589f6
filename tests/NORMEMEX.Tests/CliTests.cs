using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Programs;
using Xunit;

namespace NORMEMEX.Tests;

/// <summary>Points the libreader stand-in's tag at temp files (libc setenv, before libreader reads
/// them) and makes the driver image the fresh tag starts from with genbin.</summary>
public sealed class CliFixture : IDisposable
{
    /// <summary>
    /// On Unix, Environment.SetEnvironmentVariable changes only the runtime's own copy of the
    /// environment, which native getenv does not see, so the variables are set in the process
    /// environment through libc.
    /// </summary>
    [DllImport("libc")]
    private static extern int setenv(string name, string value, int overwrite);

    /// <summary>
    /// A new temporary directory for each fixture; Dispose deletes it with every file the tests
    /// left in it.
    /// </summary>
    public string Dir { get; } = Directory.CreateTempSubdirectory("normemex-cli").FullName;
    public string State => Path.Combine(Dir, "tag.state");
    public string Image => Path.Combine(Dir, "driver.bin");

    public CliFixture()
    {
        NORMEMEX.Common.Reader.NativeReader.IsMp02 = false; // a desktop test may have chosen the MP02 reader
        setenv("LIBREADER_SIM_STATE", State, 1);
        setenv("LIBREADER_SIM_SEED", Image, 1);
        // A constructor cannot await, so genbin is waited on here; its output is captured by Run
        // and dropped, and the image exists before any test runs.
        CliTests.Run("genbin", "--config=" + CliTests.Example("dali-driver.json"), "--out=" + Image).GetAwaiter().GetResult();
    }

    public void Dispose() => Directory.Delete(Dir, true);
}

/// <summary>Tests that swap Console.Out or use the one stand-in tag run here, one at a time.</summary>
[CollectionDefinition("Console")]
public class ConsoleCollection : ICollectionFixture<CliFixture> { }

/// <summary>The console commands as a user runs them, through RunCmdPrograms.Run.</summary>
[Collection("Console")]
public class CliTests(CliFixture fx)
{
    public static string Example(string name) => Path.Combine(AppContext.BaseDirectory, "examples", name);

    /// <summary>
    /// Console.Out is one writer for the whole process; the finally puts it back even when the
    /// command throws, so later tests do not print into this StringWriter.
    /// </summary>
    public static async Task<string> Run(params string[] args)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try { await RunCmdPrograms.Run(args); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    /// <summary>A fresh stand-in tag: it starts from the driver image.</summary>
    private void DriverTag() => File.Delete(fx.State);

    /// <summary>
    /// Every call overwrites the same dump.bin and returns what the command wrote there.
    /// </summary>
    private async Task<byte[]> Dump(int begin, int size)
    {
        string path = Path.Combine(fx.Dir, "dump.bin");
        await Run("dump", $"--begin={begin}", $"--size={size}", $"--out={path}");
        return File.ReadAllBytes(path);
    }

    /// <summary>The example programming configuration with one change, packed as an .enc file.</summary>
    private string Config(string? from = null, string? to = null)
    {
        // The Guid gives each call a file of its own; Replace changes every occurrence, so from
        // must match the example's text exactly, quotes and colon included.
        string path = Path.Combine(fx.Dir, Guid.NewGuid() + ".enc"), json = File.ReadAllText(Example("dali-config.json"));
        EncryptTextHelper.SavePlainTextToEncryptedFile(path, from is null ? json : json.Replace(from, to));
        return "--config=" + path;
    }

    [Fact]
    public async Task Version_prints_the_application_version() =>
        Assert.Contains("Application Version: 3.6.0-beta", await Run("version"));

    [Fact]
    public async Task Interfaces_lists_the_reader() =>
        Assert.Matches(@"Found 1 interfaces[\s\S]*\|  1 \|", await Run("interfaces"));

    [Fact]
    public async Task Update_help_prints_its_line() =>
        Assert.Contains("Update (no action yet).", await Run("update", "--help"));

    [Fact]
    public async Task Emf_encrypts_a_file_and_decrypts_it_back()
    {
        const string json = """{"name":"doc","data":[1,2,3,4,5,6,7,8]}""";
        File.WriteAllText(Path.Combine(fx.Dir, "doc.json"), json);
        string emf = Path.Combine(fx.Dir, "doc.emf");
        await Run("emf", "--mode=encrypt", $"--folder={fx.Dir}", "--file=doc.json", $"--out={emf}");
        Assert.Equal(json, EncryptTextHelper.DecryptEncryptedContent(File.ReadAllBytes(emf)));
        await Run("emf", "--mode=decrypt", $"--file={emf}", $"--folder={fx.Dir}");
        Assert.Equal(json, File.ReadAllText(Path.Combine(fx.Dir, "doc-Index[0]-1.0.0.data")));
    }

    [Fact]
    public async Task Genbin_packs_a_configuration_into_a_tag_image()
    {
        string bin = Path.Combine(fx.Dir, "genbin.bin");
        // The image is 40 bytes, so the three slices, bytes 0-4, 6-11 and 36-39, all lie inside
        // it; 0x015E is 1×256+94 = 350.
        Assert.Contains("Completed: 40 Bytes", await Run("genbin", "--config=" + Example("dali-driver.json"), $"--out={bin}"));
        byte[] image = File.ReadAllBytes(bin);
        Assert.Equal(Convert.FromHexString("0201010200"), image[..5]);   // type 2/1, firmware 1.2.0
        Assert.Equal(Convert.FromHexString("01D1A94A200F"), image[6..12]); // GTIN 2000000000015
        Assert.Equal(Convert.FromHexString("015E015E"), image[36..40]);   // AOC 350 mA, both channels
    }

    [Fact]
    public async Task Info_identifies_the_driver_on_the_tag()
    {
        DriverTag();
        string text = await Run("info");
        Assert.Contains("GTIN:          2000000000015", text);
        Assert.Contains("Product Model: NFC DALI 40W", text);
    }

    [Fact]
    public async Task Dump_writes_the_tag_memory_to_a_file()
    {
        DriverTag();
        // Reading bytes 0-39 of a fresh tag gives back the whole genbin image byte for byte.
        Assert.Equal(File.ReadAllBytes(fx.Image), await Dump(0, 40));
    }

    [Fact]
    public async Task Programming_writes_the_configuration_to_the_tag()
    {
        DriverTag();
        // The dump covers bytes 32-47, so its AOC words are bytes 36-39 of the tag: 0x015E (350)
        // in the genbin image, 0x02BC (2×256+188 = 700) after programming.
        Assert.Contains("Done!", await Run("programming", Config()));
        // dirty-bytes check pattern, AOC 700 mA on both channels, short addresses 5 and 255
        Assert.Equal(Convert.FromHexString("AA555AA5" + "02BC02BC" + "00000000" + "05FF0000"), await Dump(32, 16));
    }

    [Fact]
    public async Task Verify_passes_matching_lines_and_reports_a_mismatch()
    {
        DriverTag();
        string refFile = Path.Combine(fx.Dir, "ref.txt");
        // The GTIN line matches the fresh tag; the AOC line expects 700 where the image holds 350,
        // so exactly one PASS and one FAIL line are printed.
        File.WriteAllLines(refFile, ["nfc_data_addr_common_product_identification:gtin=2000000000015", "nfc_data_addr_func_aoc:aoc_current=700"]);
        string text = await Run("verify", $"--ref={refFile}");
        Assert.Single(Regex.Matches(text, @"\[PASS\]"));
        Assert.Contains("Expect: 700 Read: 350    [FAIL]", text);
    }

    [Fact]
    public async Task A_missing_config_file_is_reported() =>
        Assert.Contains("Input file is not exists.", await Run("programming", "--config=" + Path.Combine(fx.Dir, "none.enc")));

    [Fact]
    public async Task Without_the_data_files_info_says_so_and_stops()
    {
        string cwd = Directory.GetCurrentDirectory();
        // The temporary directory does not hold the data files; the working directory is
        // process-wide, so the finally restores it for the other tests.
        Directory.SetCurrentDirectory(fx.Dir);
        try { Assert.Contains("Current Runtime Envirement is unsatisfied to excute the Program.", await Run("info")); }
        finally { Directory.SetCurrentDirectory(cwd); }
    }

    [Fact]
    public async Task A_config_without_a_product_type_is_refused() =>
        Assert.Contains("Unknown product type.", await Run("programming", Config("\"device_type\",\"value\":2", "\"device_type\",\"value\":0")));

    [Fact]
    public async Task A_config_for_another_device_is_not_written()
    {
        DriverTag();
        // The config now names type 1/1 while the tag's image begins 02 01 (type 2/1); the dump
        // then shows that the refused command left all 40 bytes unchanged.
        Assert.Contains("ERROR: Device not match([1,1] ==> [2,1])!", await Run("programming", Config("\"device_type\",\"value\":2", "\"device_type\",\"value\":1")));
        Assert.Equal(File.ReadAllBytes(fx.Image), await Dump(0, 40));
    }

    [Fact]
    public async Task An_aoc_outside_the_product_range_is_refused()
    {
        DriverTag();
        // 2000 mA lies above the 1050 mA upper bound the message names, and the dump confirms the
        // tag was not written.
        Assert.Contains("AOC is 2000 mA; allowed range for this product is [100, 1050] mA.", await Run("programming", Config("\"aoc_current\",\"value\":700", "\"aoc_current\",\"value\":2000")));
        Assert.Equal(File.ReadAllBytes(fx.Image), await Dump(0, 40));
    }
}
