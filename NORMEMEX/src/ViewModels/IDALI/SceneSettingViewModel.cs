/*
 * Holds one scene's editable intensity and colour temperature, each as a slider with display text
 * and a mask flag. Unchecking a scene masks both values and shows MASK. Checking it again unmasks
 * only intensity, resetting it to the slider maximum. Mask changes are pushed to optional
 * callbacks so the owning page can react. Clone copies the values and texts into new sliders,
 * without commands, callbacks or window.
 */
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Common.Utils;
using NORMEMEX.ViewModels.Common;
using NORMEMEX.Views.IDALI;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Reactive;

namespace NORMEMEX.ViewModels.IDALI;

public class SceneIntensityAndCT
{
    /// <summary>
    /// Both values default to -1 until assigned.
    /// </summary>
    public int Intensity { set; get; } = -1;
    public int ColorTemperature { set; get; } = -1;
}

public class SceneSettingViewModel : ViewModelBase, ICloneable
{
    public bool Reconfirm = false;
    public SceneSettingViewModel PreviousObj { set; get; } = null;
    [Reactive] public string Name { set; get; }
    [Reactive] public string Index { set; get; }
    [Reactive] public string IntensityText { set; get; }
    private bool _IntensityMask = false;
    public Action<bool> IntensityMaskCb { get; set; }

    public bool IntensityMask
    {
        get => _IntensityMask;
        set
        {
            // The callback runs before the field changes and on every assignment, even an
            // unchanged one, so it receives the new value while IntensityMask still returns the
            // old one.
            IntensityMaskCb?.Invoke(value);
            this.RaiseAndSetIfChanged(ref _IntensityMask, value);
        }
    }

    [Reactive] public bool WithColorTemperature { set; get; }
    [Reactive] public int DimmingCurve { set; get; }

    private bool _IsChecked = false;

    public bool IsChecked
    {
        get => _IsChecked;
        set
        {
            // Colour temperature is masked here but is not unmasked by checking, so it stays MASK
            // until it is set elsewhere.
            if (value == false)
            {
                IntensityMask = true;
                ColorTemperatureMask = true;
                IntensityText = "MASK";
                ColorTemperatureText = "MASK";
            }
            else
            {
                // This is skipped when intensity is already unmasked, so an existing value and its
                // text survive re-checking.
                if (this.IntensityMask)
                {
                    IntensityValueModel.Value = IntensityValueModel.Max;
                    IntensityMask = false;
                    // The displayed text is the DataUtils percentage for the slider maximum under
                    // the current DimmingCurve, formatted with two decimals plus a percent sign.
                    var levelPercentage = DataUtils.CalculateLevelPercentage(IntensityValueModel.Max, DimmingCurve);
                    var levelPercentageStr = levelPercentage.ToString("0.00");
                    IntensityText = $"{levelPercentageStr} %";
                }
            }
            
            // The change is raised last, so observers of IsChecked already see the updated masks
            // and texts.
            this.RaiseAndSetIfChanged(ref _IsChecked, value);
        }
    }

    [Reactive] public string ColorTemperatureText { get; set; }
    public Action<bool> ColorTemperatureMaskCb { get; set; }

    private bool _ColorTemperatureMask = false;

    public bool ColorTemperatureMask
    {
        get => _ColorTemperatureMask;
        set
        {
            ColorTemperatureMaskCb?.Invoke(value);
            this.RaiseAndSetIfChanged(ref _ColorTemperatureMask, value);
        }
    }

    public ReactiveCommand<string, Unit> ConfirmCommand { set; get; }
    [Reactive] public string ConfirmButtonText { set; get; }
    public ReactiveCommand<string, Unit> OpenSettingCommand { set; get; }
    public ReactiveCommand<string, Unit> ActivateCommand { set; get; }

    [Reactive] public SliderViewModel IntensityValueModel { set; get; }
    [Reactive] public SliderViewModel ColorTemperatureValueModel { set; get; }
    public SceneSettingWindow SelfWindow { set; get; }

    /// <summary>
    /// The three commands are wired by the scene page that builds each scene; the save button
    /// starts with the text ConfirmCommand puts back when it finishes.
    /// </summary>
    public SceneSettingViewModel()
    {
        ConfirmButtonText = "OK";
    }

    public object Clone()
    {
        // IntensityMask is assigned while the new object has no callback, so none fires; each
        // slider value is converted to int for the new slider.
        return new SceneSettingViewModel
        {
            IntensityMask = this.IntensityMask,
            IntensityValueModel = new SliderViewModel(Convert.ToInt32(IntensityValueModel.Value), 0, 0),
            IntensityText = IntensityText,
            ColorTemperatureMask = this.ColorTemperatureMask,
            ColorTemperatureValueModel = new SliderViewModel(Convert.ToInt32(ColorTemperatureValueModel.Value), 0, 0),
            ColorTemperatureText = ColorTemperatureText
        };
    }
}
