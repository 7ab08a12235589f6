/*
 * Edits the CLO curve of one or two channels. Each CLOChannelViewModel keeps 16 points of time and
 * percentage and checks their order as points change. It loads them from a parameter item and
 * writes them back under the channel's own data name and section. CLOSubpageViewModel owns both
 * channel models, routes Update by the isChannel2 flag, and adds a second parameter item for
 * channel 2 once HasChannel2 is set, which Update does when channel 2 data arrives. Validation
 * reports at most the first bad point per channel and merges both channels only while
 * WithTwoChannel is set.
 */
using System.Collections.ObjectModel;

using NORMEMEX.Common.Constants;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.ViewModels.Interfaces;

using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Kernel;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.VisualElements;

using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Config = NORMEMEX.Common.Config;
using Mapping = NORMEMEX.Common.Mapping;

using SkiaSharp;

namespace NORMEMEX.ViewModels.Controls.Configs;

public class CLOChannelViewModel : ViewModelBase, IChannelViewModel, IValidation
{
    /// <summary>
    /// Chooses the channel 2 section, data name and message prefix in GetParams and Validate.
    /// </summary>
    private bool isChannel2;

    /// <summary>
    /// Creates the 16 points Update and GetParams address by index, point i at time i and 100 %.
    /// Point 0 is the fixed start of the curve.
    /// </summary>
    public CLOChannelViewModel(bool isChannel2)
    {
        this.isChannel2 = isChannel2;
        for (var i = 0; i < 16; i++)
            CLOItems.Add(new CLOItem(i, i, 100) { IsDisabled = i == 0, CheckDelagate = ValidateCLODelgate });
    }

    [Reactive]
    public bool Enabled { get; set; }

    [Reactive]
    public int Version { get; set; }

    public ISeries[] Series { get; set; } = [];
    public LiveChartsCore.SkiaSharpView.Axis[] XAxes { get; set; } = [];
    public LiveChartsCore.SkiaSharpView.Axis[] YAxes { get; set; } = [];
    public LabelVisual Title { get; set; } = new LabelVisual();

    [Reactive]
    public ObservableCollection<CLOItem> CLOItems { get; set; } = [];

    /// <summary>
    /// Runs as every point's check delegate and rechecks the whole curve, whichever point changed.
    /// Point i+1 is flagged when its time is not above point i's or its percentage drops below it.
    /// Example: times 0, 2, 2 flag point 2, while equal percentages are allowed. Point 0 is never
    /// flagged here.
    /// </summary>
    private void ValidateCLODelgate(CLOItem item)
    {
        for (int i = 0; i < (CLOItems.Count - 1); i++)
        {
            if (CLOItems[i + 1].Time <= CLOItems[i].Time || CLOItems[i + 1].Percentage < CLOItems[i].Percentage)
            {
                CLOItems[i + 1].HasError = true;
            }
            else
            {
                CLOItems[i + 1].HasError = false;
            }
        }
    }
    public ValidationMessage Validate()
    {
        ValidationMessage retVal = new()
        {
            Messages = []
        };

        bool hasErr = false;
        // Only the first flagged point is reported, so each channel yields at most one message.
        // The number shown is the point's position in CLOItems.
        for (int i = 0; i < CLOItems.Count; i++)
        {
            if (CLOItems[i].HasError)
            {
                if (isChannel2)
                {
                    retVal.Messages.Add($"Channel 02: CLO [Data: {i}] configs error");
                }
                else
                {
                    retVal.Messages.Add($"Channel 01: CLO [Data: {i}] configs error");
                }

                hasErr = true;

                break;
            }
        }

        retVal.IsValid = !hasErr;

        return retVal;
    }

    public void Update(Config.ParamItemType item)
    {
        item.props.ForEach(x =>
        {
            if (x.name == "version")
            {
                Version = (int)x.value;
            }
            else if (x.name == "enable")
            {
                // Any value other than 1 disables the channel.
                Enabled = (x.value == 1);
            }
            else if (x.name.StartsWith("time"))
            {
                var splitArr = x.name.Split("_");
                var index = Convert.ToInt32(splitArr[1]);
                CLOItems[index].Time = Convert.ToInt32(x.value);
            }
            else if (x.name.StartsWith("percentage"))
            {
                var splitArr = x.name.Split("_");
                var index = Convert.ToInt32(splitArr[1]);
                CLOItems[index].Percentage = Convert.ToInt32(x.value);
            }
        });
    }

    public Config.ParamItemType GetParams()
    {
        Config.ParamItemType retVal = new();

        var propItems = new List<Mapping.PropJsonType>();
        var reportItems = new List<Config.PropReportItemType>();

        string section = isChannel2 ? SectionNames.SECTION_CHANNEL_02 : SectionNames.SECTION_CHANNEL_01;

        propItems.Add(
            new()
            {
             propName = "enable",
             value = Enabled ? 1 : 0
            }
        );

        reportItems.Add(
            new()
            {
             name = "Enabled",
             value = Enabled.ToString(),
             section = section
            }
        );

        // All 16 points are written with two-digit indices, matching the names Update parses.
        for (int i = 0; i < 16; i++)
        {
            propItems.Add(
                new()
                {
                 propName = $"time_{i:d2}",
                 value = Convert.ToInt32(CLOItems[i].Time)
                }
            );

            propItems.Add(
                new()
                {
                 propName = $"percentage_{i:d2}",
                 value = Convert.ToInt32(CLOItems[i].Percentage)
                }
            );

            reportItems.Add(
                new()
                {
                 name = $"CLO Data ({i})",
                 value = $"{CLOItems[i].Time}Khrs, {CLOItems[i].Percentage}%",
                 section = section
                }
            );
        }

        // Each channel goes to its own data name, and the section above was chosen the same way.
        if (isChannel2)
        {
            retVal = Config.Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_CLO2_NAME, "CLO", section, propItems, reportItems);
        }
        else
        {
            retVal = Config.Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_CLO_NAME, "CLO", section, propItems, reportItems);
        }


        return retVal;
    }
}

public class CLOSubpageViewModel : ViewModelBase, ISubpageViewModel, IValidation
{
    [Reactive]
    public CLOChannelViewModel Channel01VM { get; set; }
    [Reactive]
    public CLOChannelViewModel Channel02VM { get; set; }

    [Reactive]
    public bool ShowChannelTabs { get; set; }

    [Reactive]
    public bool IsSupport { get; set; }

    [Reactive]
    public bool HasChannel2 { get; set; }

    private bool _WithTwoChannel;

    [Reactive]
    public int TabIndex { get; set; }

    public bool WithTwoChannel
    {
        get => _WithTwoChannel;
        set
        {
            // Turning two channels off moves the view back to the first tab before the change is
            // stored.
            if (!value)
            {
                TabIndex = 0;
            }

            this.RaiseAndSetIfChanged(ref _WithTwoChannel, value);
        }
    }

    public CLOSubpageViewModel() : base()
    {
        ShowChannelTabs = true;
        IsSupport = true;
        HasChannel2 = false;
        TabIndex = 0;

        Channel01VM = new CLOChannelViewModel(false);
        Channel02VM = new CLOChannelViewModel(true);
    }

    public void Update(Config.ParamItemType item, bool? isChannel2 = false)
    {
        // A null flag counts as channel 1. Receiving channel 2 data sets HasChannel2, which
        // nothing here clears, so every later GetParams call includes channel 2.
        if (isChannel2.GetValueOrDefault())
        {
            HasChannel2 = true;
            Channel02VM.Update(item);
        }
        else
        {
            Channel01VM.Update(item);
        }
    }

    public List<Config.ParamItemType> GetParams()
    {
        // Channel 1 is always written first.
        if (HasChannel2)
        {
            return
            [
                Channel01VM.GetParams(),
                Channel02VM.GetParams(),
            ];
        }
        else
        {
            return
            [
                Channel01VM.GetParams(),
            ];
        }
    }

    public NORMEMEX.ViewModels.Interfaces.ValidationMessage Validate()
    {
        // Checks follow WithTwoChannel, not HasChannel2, so channel 2 errors count only while two
        // channels are switched on.
        if (WithTwoChannel)
        {
            ValidationMessage retVal = new()
            {
                Messages = []
            };

            ValidationMessage retVal1 = Channel01VM.Validate();
            ValidationMessage retVal2 = Channel02VM.Validate();

            retVal.Messages.AddRange(retVal1.Messages);
            retVal.Messages.AddRange(retVal2.Messages);

            retVal.IsValid = retVal1.IsValid && retVal2.IsValid;

            return retVal;

        }
        else
        {
            return Channel01VM.Validate();
        }
    }
}
