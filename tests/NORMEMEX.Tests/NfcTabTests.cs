using System.Runtime.InteropServices;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using Microsoft.Extensions.DependencyInjection;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Helpers;
using NORMEMEX.Common.Programs;
using NORMEMEX.Common.Reader;
using NORMEMEX.Configs;
using NORMEMEX.ViewModels;
using NORMEMEX.ViewModels.INFC;
using NORMEMEX.Views;
using Xunit;

namespace NORMEMEX.Tests;

/// <summary>The libreader stand-in's tag in a temp folder (env set with libc setenv, put back after).</summary>
public sealed class NfcTabFixture : IDisposable
{
    [DllImport("libc")]
    private static extern int setenv(string name, string value, int overwrite);

    public string Dir { get; } = Directory.CreateTempSubdirectory("normemex-nfc").FullName;
    private readonly string? _state = Environment.GetEnvironmentVariable("LIBREADER_SIM_STATE"),
        _seed = Environment.GetEnvironmentVariable("LIBREADER_SIM_SEED");

    public NfcTabFixture()
    {
        setenv("LIBREADER_SIM_STATE", Path.Combine(Dir, "tag.state"), 1);
        setenv("LIBREADER_SIM_SEED", Path.Combine(Dir, "seed.bin"), 1);
    }

    public void Dispose()
    {
        setenv("LIBREADER_SIM_STATE", _state ?? "", 1);
        setenv("LIBREADER_SIM_SEED", _seed ?? "", 1);
        Directory.Delete(Dir, true);
    }
}

/// <summary>The NFC tab's jobs through NFCInterfaceViewModel and its sub-page view models, on the
/// libreader stand-in's tag (or the MP02 stand-in's), with the progress window and message boxes
/// shown over a window of the test's own.</summary>
public class NfcTabTests(NfcTabFixture fx) : IClassFixture<NfcTabFixture>
{
    private static NFCInterfaceViewModel Vm => App.ServiceProvider.GetService<NFCInterfaceViewModel>();

    /// <summary>A fresh stand-in tag holding the driver image of the configuration JSON, and the
    /// USB reader connected as Settings › Interface does it.</summary>
    private string Tag(string example)
    {
        string json = File.ReadAllText(CliTests.Example(example));
        AppConfig.IsMP02Selected = NativeReader.IsMp02 = false;
        File.WriteAllBytes(Path.Combine(fx.Dir, "seed.bin"), GenBinHelper.GenBinFromConfigContent(App.ServiceProvider.GetService<ProgramInitializer>(), json));
        File.Delete(Path.Combine(fx.Dir, "tag.state"));
        NFCDevice.Instance.Close();
        NFCDevice.Instance.SelectDevice(1);
        Assert.True(NFCDevice.Instance.Open());
        return fx.Dir;
    }

    /// <summary>Bytes of the stand-in tag's memory (its state file starts with the memory image).</summary>
    private byte[] TagBytes(int start, int count) => File.ReadAllBytes(Path.Combine(fx.Dir, "tag.state")).AsSpan(start, count).ToArray();

    /// <summary>Runs a job of the tab over a window of its own; returns the progress window's last
    /// text (or the message boxes' texts), closing every window it opened.</summary>
    private static async Task<string> Run(Action<NFCInterfaceViewModel> job)
    {
        var owner = new Window();
        owner.Show();
        Vm.SetWindow(owner);
        job(Vm);
        string text = "";
        for (int i = 0; i < 200; i++)
        {
            await Task.Delay(50);
            var progress = owner.OwnedWindows.OfType<DataProgressWindow>().FirstOrDefault();
            if (progress?.DataContext is ReadWriteWindowViewModel rw)
            {
                if (rw.ProgressTips is { } t && (t.EndsWith("Completed!") || rw.ProgressContentColor == "#E84026" || rw.HasFunctionLocked == true))
                {
                    text = t;
                    break;
                }
            }
            else if (owner.OwnedWindows.Count > 0)
            {
                text = string.Join("\n", owner.OwnedWindows.SelectMany(w => w.GetVisualDescendants().OfType<TextBlock>()).Select(b => b.Text));
                break;
            }
        }
        foreach (var w in owner.OwnedWindows.ToList())
            w.Close();
        owner.Close();
        return text;
    }

    public async Task<string> ReadOnly(string ex) { Tag(ex); return await Run(vm => vm.OnRead()); }

    [AvaloniaFact]
    public async Task Read_a_dali_driver_fills_its_pages_and_a_write_lands_on_the_tag()
    {
        Tag("dali-nfc-driver.json");
        Assert.Equal("Read Completed!", await Run(vm => vm.OnRead()));
        var config = Vm.ConfigControlViewModel!;
        Assert.Equal(350, config.AOCSubpageViewModel.AOCCurrentValue);

        config.AOCSubpageViewModel.AOCCurrentValue = 700;
        Assert.Equal("Write Completed!", await Run(vm => _ = vm.OnWrite()));
        Assert.Equal(new byte[] { 0x02, 0xBC }, TagBytes(0x24, 2));
    }
}

public class NfcScratch(NfcTabFixture fx) : IClassFixture<NfcTabFixture>
{
    [AvaloniaTheory]
    [InlineData("nfca-driver.json")]
    [InlineData("nfcb-driver.json")]
    [InlineData("floorlamp-driver.json")]
    [InlineData("dmx-driver.json")]
    public async Task Reads(string ex)
    {
        var t = new NfcTabTests(fx);
        NORMEMEX.Common.Traces.LogService.LogItems.Clear();
        string r = await t.ReadOnly(ex);
        foreach (var l in NORMEMEX.Common.Traces.LogService.LogItems.Where(l => l.level != NORMEMEX.Common.Traces.LogService.LogLevel.INFO)) Console.WriteLine($"{l.level} {l.title} {l.message}");
        Assert.Equal("Read Completed!", r);
    }
}
public class NfcScratch3
{
    [Fact]
    public void Xml()
    {
        var ps = NORMEMEX.Common.Config.NFCConfigHelper.DeserializeFromXml(File.ReadAllText("/tmp/j2-exp/dali.xml"));
        Console.WriteLine("TYPE " + ps.type + " " + ps.capacity);
        foreach (var p in ps.parameters) Console.WriteLine("P " + p.name + " " + string.Join(",", p.props.Select(x => x.name + "=" + x.value)));
    }
}
