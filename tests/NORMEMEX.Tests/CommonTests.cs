/*
 * Tests shared pieces of the command-line and common code: the command dispatcher's help text,
 * argument splitting, JSON configuration loading, the encrypted product catalogue read back from
 * an EMF container, and the fixed-layout structs that decode two-wire replies. The help test swaps
 * Console.Out, so the class sits in the "Console" collection and does not run in parallel with
 * other classes there.
 */
using System.Runtime.InteropServices;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.DMOs;
using NORMEMEX.Common.EMF;
using NORMEMEX.Common.Helpers;
using NORMEMEX.Common.Products;
using NORMEMEX.Common.Programs;
using NORMEMEX.Common.Protocols.TwoWire;
using Xunit;

[Collection("Console")]
public class CommonTests
{
    [Fact]
    public async Task Help_lists_every_command_and_unknown_words_are_refused()
    {
        var output = new StringWriter();
        var console = Console.Out;
        // Console output is captured here and restored in finally, so a throwing Run cannot leave
        // later tests writing into this writer.
        Console.SetOut(output);
        try
        {
            await RunCmdPrograms.Run(["help"]);
            await RunCmdPrograms.Run(["nosuchcommand"]);
        }
        finally { Console.SetOut(console); }
        string text = output.ToString();
        // Each command must start a line and be followed by a space, so a word that only appears
        // inside another command's description does not count.
        foreach (var word in new[] { "help", "version", "interfaces", "info", "dump", "verify", "programming", "emf", "genbin", "update" })
            Assert.Contains(Environment.NewLine + word + " ", text);
        Assert.Contains("Invalid command", text);
    }

    [Fact]
    public void Args_split_at_the_first_equals_sign()
    {
        // "--config=a=b.enc" splits at the first '=' only, giving the value "a=b.enc"; a flag
        // without '=' gets an empty value.
        var args = new Args(["--config=a=b.enc", "--help"]).ArgObjects;
        Assert.Equal(("config", "a=b.enc"), (args[0].Name, args[0].Value));
        Assert.Equal(("help", ""), (args[1].Name, args[1].Value));
    }

    [Fact]
    public void Config_load_takes_the_product_from_type()
    {
        var config = new Parameters();
        Assert.True(config.Load("""{"type":"dali","capacity":256,"parameters":[{"name":"p","props":[{"name":"x","value":7}]}]}"""));
        Assert.Equal(Parameters.ConfigType.DALI, config.Type);
        Assert.Equal(7, config.ParametersObj.parameters[0].props[0].value);
        // A type outside the known products makes Load return false instead of throwing.
        Assert.False(new Parameters().Load("""{"type":"lamp"}"""));
    }

    [Fact]
    public void Product_catalogue_loads_from_an_emf_file()
    {
        string json = """{"name":"DALI-Products","type":"dali","data":[{"gtin":"123","driver_type":2,"driver_subtype":5,"product_model":"M-1","extensions":{"dt6_max_current":700}}]}""";
        // The catalogue JSON is AES-encrypted with the EMF file key and IV, then wrapped by
        // EmfHandler.Encode as a one-document container, which ProductFeatures.Load reads from the
        // temporary path.
        byte[] doc = CipherHelper.EncryptStringToBytesAES(json, EmfFileKeys.GetKey(), EmfFileKeys.GetIV());
        string path = Path.GetTempFileName();
        File.WriteAllBytes(path, EmfHandler.Encode([doc], "1.0.0"));

        var features = new ProductFeatures();
        Assert.True(features.Load(path));
        Assert.True(features.Exists(2, 5));
        Assert.False(features.Exists(2, 6));
        var model = features.Find<DALIExtensionsDMO>(2, 5)!.Value;
        Assert.Equal(("M-1", 700), (model.product_model, model.extensions.dt6_max_current));
        File.Delete(path);
    }

    [Fact]
    public void Two_wire_replies_are_read_from_offset_six_high_byte_first()
    {
        // Bytes 6 and 7 give 0x02BC = 700 and bytes 8 and 9 give 0x05DC = 1500, high byte first;
        // the same buffer is then decoded as CapabilitiesOptions.
        byte[] reply = [0xAA, 0x55, 0x02, 0x06, 0x00, 0x15, 0x02, 0xBC, 0x05, 0xDC, 1, 0, 0, 0, 0, 0];
        var aoc = BytesHandler.BytesToStruct<AocResponse>(reply);
        Assert.Equal((700, 1500), ((int)aoc.AocCurrent, (int)aoc.AocMaxCurrent));
        var caps = BytesHandler.BytesToStruct<CapabilitiesOptions>(reply);
        Assert.Equal(12, Marshal.SizeOf<CapabilitiesOptions>());
        Assert.True(caps.CLOSupported && caps.DaliAddressSupported == false);
        // Ten zero bytes put 0x01, 0x2C at offset 10, which reads as 0x012C = 300 for RunOnTime1.
        var corridor = BytesHandler.BytesToStruct<CorridorResponse>([.. new byte[10], 0x01, 0x2C, .. new byte[10]]);
        Assert.Equal(300, corridor.RunOnTime1);
    }
}
