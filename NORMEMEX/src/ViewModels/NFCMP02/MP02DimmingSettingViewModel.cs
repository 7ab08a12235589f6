/*
 * Fills the dimming setting slot of the function list without talking to the tag. Reading reports
 * false, Validate always passes, Writing sends nothing and returns an empty list, and
 * CheckAfterCompleting always returns an empty string. Bit is null here.
 */
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;
using NORMEMEX.Common.Config;
using System.Collections.Generic;

namespace NORMEMEX.ViewModels.NFCMP02;

public class MP02DimmingSettingViewModel : ViewModelBase, IFunction
{
    public FunctionNames FunctionName => FunctionNames.DimmingSetting;

    public byte? Bit => null;
    [ReactiveUI.Fody.Helpers.Reactive] public bool IsChecked { get; set; }

    [ReactiveUI.Fody.Helpers.Reactive] public bool IsSupport { get; set; } = false;

    public string MapAddress { get; set; }

    public string CheckAfterCompleting()
    {
        return string.Empty;
    }

    public bool Reading(ReadingParameters item)
    {
        return false;
    }

    public ValidationMessage Validate()
    {
        return new ValidationMessage { IsValid = true };
    }

    public List<ParamItemType> Writing()
    {
        return new();
    }
}
