/*
 * Keeps one channel's dimming limit (an on/off flag plus minimum and maximum levels) in step with
 * the tag through NFCProtocol.Instance. Reading copies the stored values into BaseVM.Channel01VM.
 * Writing sends them back as one DimmingLimitResponse. CheckAfterCompleting reads the tag again
 * and compares it field by field. Validation is handed to BaseVM.
 */
using NORMEMEX.ViewModels.Controls.Configs;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Protocols.TwoWire;
using System.Collections.Generic;

namespace NORMEMEX.ViewModels.NFCMP02;

public class MP02DimmingLimitViewModel : ViewModelBase, IFunction
{
    public FunctionNames FunctionName => FunctionNames.DimmingLimit;

    public byte? Bit => 0;
    [ReactiveUI.Fody.Helpers.Reactive] public bool IsChecked { get; set; }

    [ReactiveUI.Fody.Helpers.Reactive] public bool IsSupport { get; set; } = false;

    public string MapAddress { get; set; }

    public DimmingLimitSubpageViewModel BaseVM { get; set; } = new DimmingLimitSubpageViewModel();


    public MP02DimmingLimitViewModel()
    {
    }

    public string CheckAfterCompleting()
    {
        var data = NFCProtocol.Instance.ReadDimmingLimit();
        // The tag stores the flag as a byte, and only 1 counts as enabled, so any other stored
        // value reads as off. The first field that does not match decides the message, and an
        // empty string means every field matched.
        if ((data.Enable == 1) != BaseVM.Channel01VM.Enabled)
            return $"Error writing Dimming Limit (Enable)";
        // A null level is compared as 0 after GetValueOrDefault and the byte cast, the same
        // conversion Writing uses. An unset level therefore still verifies against what was sent.
        if (data.MinDimPercentage != (byte)BaseVM.Channel01VM.MinLevelLimitVM.Value.GetValueOrDefault())
            return $"Error writing Dimming Limit (Min)";
        if (data.MaxDimPercentage != (byte)BaseVM.Channel01VM.MaxLevelLimitVM.Value.GetValueOrDefault())
            return $"Error writing Dimming Limit (Max)";
        return string.Empty;
    }

    public bool Reading(ReadingParameters item)
    {
        var data = NFCProtocol.Instance.ReadDimmingLimit();
        BaseVM.Channel01VM.Enabled = data.Enable == 1;
        BaseVM.Channel01VM.MinLevelLimitVM.Value = data.MinDimPercentage;
        BaseVM.Channel01VM.MaxLevelLimitVM.Value = data.MaxDimPercentage;
        return true;
    }

    public ValidationMessage Validate()
    {
        return BaseVM.Validate();
    }

    public List<ParamItemType> Writing()
    {
        var p = NFCProtocol.Instance;
        var info = new DimmingLimitResponse
        {
            Enable = (byte)(BaseVM.Channel01VM.Enabled == true ? 1 : 0),
            MinDimPercentage = (byte)BaseVM.Channel01VM.MinLevelLimitVM.Value.GetValueOrDefault(),
            MaxDimPercentage = (byte)BaseVM.Channel01VM.MaxLevelLimitVM.Value.GetValueOrDefault()
        };
        p.WriteDimmingLimit(info);
        return new();
    }
}
