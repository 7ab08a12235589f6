/*
 * Holds the end-of-life setting, an on/off flag and a LuminaireEndOfLife level that starts at 95,
 * and moves it to and from the tag through NFCProtocol.Instance. Writing sends both values and
 * Reading loads them. CheckAfterCompleting reads them back to confirm the write.
 */
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Protocols.TwoWire;
using System.Collections.Generic;

namespace NORMEMEX.ViewModels.NFCMP02;

public class MP02EndOfLifeViewModel : ViewModelBase, IFunction
{
    public FunctionNames FunctionName => FunctionNames.EndOfLife;

    public byte? Bit => 3;
    [ReactiveUI.Fody.Helpers.Reactive] public bool IsChecked { get; set; }

    [ReactiveUI.Fody.Helpers.Reactive] public bool IsSupport { get; set; } = false;

    [ReactiveUI.Fody.Helpers.Reactive] public bool IsEnabled { get; set; } = false;

    [ReactiveUI.Fody.Helpers.Reactive] public int LuminaireEndOfLife { get; set; } = 95;

    public string MapAddress { get; set; }


    public MP02EndOfLifeViewModel()
    {
    }

    public string CheckAfterCompleting()
    {
        var data = NFCProtocol.Instance.ReadEndOfLife();
        // A difference in either field fails the check. A stored Enable other than 0 or 1 never
        // matches, so it always fails.
        if (data.Enable != (IsEnabled ? 1 : 0) || data.LuminaireEndOfLife != LuminaireEndOfLife)
            return $"Error in writing the EndOfLife";
        return string.Empty;
    }

    public bool Reading(ReadingParameters item)
    {
        var res = NFCProtocol.Instance.ReadEndOfLife();
        IsEnabled = res.Enable == 1;
        LuminaireEndOfLife = res.LuminaireEndOfLife;
        return true;
    }

    public ValidationMessage Validate()
    {
        return new ValidationMessage { IsValid = true };
    }

    public List<ParamItemType> Writing()
    {
        // The flag goes out as 1 or 0 and the level is cast to byte. For example, enabled with 95
        // sends (1, 95).
        NFCProtocol.Instance.WriteEndOfLife(IsEnabled ? (byte)1 : (byte)0, (byte)LuminaireEndOfLife);
        return new();
    }
}
