/*
 * Holds the display state of one selectable group button. Update switches its background, text
 * colour and font weight between a highlighted style and the plain style that the constructor also
 * sets.
 */
using ReactiveUI.Fody.Helpers;
using ReactiveUI;

namespace NORMEMEX.ViewModels.IDALI;

public class GroupSettingVideModel : ViewModelBase
{
    [Reactive] public string Index { get; set; }
    [Reactive] public int IndexNo { get; set; } = -1;
    [Reactive] public bool Selected { get; set; }
    [Reactive] public string Background { get; set; }
    [Reactive] public string FontWeight { get; set; }
    [Reactive] public string Foreground { get; set; }
    [Reactive] public ReactiveCommand<string, System.Reactive.Unit> ToggleCommand { get; set; }

    /// <summary>
    /// Only the look changes here; Selected is not written, so callers must keep it in step
    /// themselves.
    /// </summary>
    public void Update(bool isSelected)
    {
        if (isSelected == true)
        {
            Background = "#330A59F7";
            Foreground = "#0A59F7";
            FontWeight = "DemiBold";
        }
        else
        {
            Background = "#EEE";
            Foreground = "#000";
            FontWeight = "Normal";
        }
    }

    public GroupSettingVideModel()
    {
        Index = string.Empty;
        Selected = false;
        Background = "#EEE";
        FontWeight = "Normal";
        Foreground = "#000";
    }
}
