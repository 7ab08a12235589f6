using Avalonia.Controls;
using NORMEMEX.ViewModels.Controls.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace NORMEMEX.ViewModels.IDALI;

/// <summary>
/// What a page read is given: the gear and a progress callback (percent).
/// </summary>
public class WriteParam
{
    public byte shortAddr { get; set; }
    public Action<int>? cb { get; set; }
}

/// <summary>
/// Pages of the generated config file that no page of this tool edits; a null value leaves the
/// gear's setting unchanged.
/// </summary>
public class LEDIndigationPageViewModel
{
    public int? RecieveCmd { get; set; }
    public int? OtherCmd { get; set; }
}

public class HBPageViewModel
{
    public int? Bright { get; set; }
    public int? IntelligentMultiplex { get; set; }
    public int? DurationTime { get; set; }
    public int? OccupiedLevel { get; set; }
    public int? FreeLevel { get; set; }
    public int? PirSensitivity { get; set; }
    public int? DurationTimeContinued { get; set; }
    public int? Cycle { get; set; }
}

public class PowerOnBehaviorPageViewModel
{
    public int? Behavior { get; set; }
}

public class DoubleClickDimmingPageViewModel
{
    public int? Destination { get; set; }
    public int? Flag { get; set; }
}

public class TempConsistencyEnablePageViewModel
{
    public int? Enable { get; set; }
    public int? CCT_High { get; set; }
    public int? CCT_Low { get; set; }
}

public class RGBWPageViewModel
{
    public int? ColourType { get; set; }
}

/// <summary>
/// The config file generator: the exported values in fixed order, written as JSON, as a binary
/// image (the profile type, then one byte per value with 0xFF for an unset value; tunable-white
/// values take two bytes, high byte first) and as Intel HEX of that image.
/// </summary>
public class GenConfigSetWindowViewModel : ViewModelBase
{
    private string _folderPath = string.Empty;
    private byte[] _image = [];

    public List<int?> DALIConfigItems { get; } = new();
    public List<int?> TunableWhiteConfigItems { get; } = new();
    public List<int?> WarmDimConfigItems { get; } = new();
    public List<int?> TestModelConfigItems { get; } = new();
    public List<int?> LEDConfigItems { get; } = new();
    public ObservableCollection<CheckBoxItem> DALIExportConfigItems { get; set; } = new();

    [Reactive] public string FileName { get; set; } = "DALIConfig";
    public ReactiveCommand<Unit, Unit>? SaveCommand { get; set; }

    public void SetWindow(Window window) => window.DataContext = this;

    public void SetFolderPath(string path) => _folderPath = path;

    public async Task<string> GenerateJsonFile()
    {
        var json = JsonSerializer.Serialize(new Dictionary<string, List<int?>>
        {
            ["DALI"] = DALIConfigItems,
            ["TunableWhite"] = TunableWhiteConfigItems,
            ["WarmDim"] = WarmDimConfigItems,
            ["TestMode"] = TestModelConfigItems,
            ["LED"] = LEDConfigItems
        });
        await File.WriteAllTextAsync(Path.Combine(_folderPath, FileName + ".json"), json);
        return json;
    }

    public async Task GenerateBinFile(string json, int profileType)
    {
        var image = new List<byte> { (byte)profileType };
        foreach (var (name, values) in JsonSerializer.Deserialize<Dictionary<string, List<int?>>>(json)!)
        {
            foreach (var value in values)
            {
                if (name == "TunableWhite")
                    image.AddRange(value is int v ? [(byte)(v >> 8), (byte)v] : [0xFF, 0xFF]);
                else
                    image.Add(value is int b ? (byte)b : (byte)0xFF);
            }
        }
        _image = image.ToArray();
        await File.WriteAllBytesAsync(Path.Combine(_folderPath, FileName + ".bin"), _image);
    }

    /// <summary>
    /// Intel HEX of the target list (ASCII, NUL-terminated, e.g. "DMX,DALI") followed by the
    /// binary image made last.
    /// </summary>
    public async Task GenerateHexFile(string targets)
    {
        var data = Encoding.ASCII.GetBytes(targets).Append((byte)0).Concat(_image).ToArray();
        var hex = new StringBuilder();
        for (int addr = 0; addr < data.Length; addr += 16)
        {
            var record = new List<byte> { (byte)Math.Min(16, data.Length - addr), (byte)(addr >> 8), (byte)addr, 0x00 };
            record.AddRange(data.Skip(addr).Take(16));
            record.Add((byte)(-record.Sum(x => x)));
            hex.AppendLine(":" + Convert.ToHexString(record.ToArray()));
        }
        hex.AppendLine(":00000001FF");
        await File.WriteAllTextAsync(Path.Combine(_folderPath, FileName + ".hex"), hex.ToString());
    }
}

/// <summary>
/// One channel's output current as read from a multi-channel DT6 gear.
/// </summary>
public class MultiDT6CurrentsProduct
{
    public byte deviceShortAddr { get; set; }
    public int dtrIndex { get; set; }
    public byte currents { get; set; }
}

/// <summary>
/// The rows a table view shows.
/// </summary>
public class TableSheetModel(IEnumerable<MultiDT6CurrentsProduct> rows)
{
    public ObservableCollection<MultiDT6CurrentsProduct> Rows { get; } = new(rows);
}

/// <summary>
/// Property names that the AOC write reads for its 7-byte layout (products with an operation mode).
/// </summary>
public static class AOC
{
    public const string OPERATION_MODE_NAME = "dt8_operation_mode";
    public const string AUTO_ID_REPEAT_COUNT_NAME = "auto_id_repeat_count";
    public const string POST_ADDRESSING_DELAY_NAME = "post_addressing_delay";
    public const string OPERATING_PERIOD_NAME = "operating_period";
}
