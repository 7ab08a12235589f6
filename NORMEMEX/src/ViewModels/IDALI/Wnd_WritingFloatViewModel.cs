using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.IDALI;

/// <summary>
/// State of the small read/write progress window: a title and the percentage done (0-100).
/// </summary>
public class Wnd_WritingFloatViewModel : ViewModelBase
{
    [Reactive] public string Title { get; set; } = string.Empty;
    [Reactive] public double Value { get; set; }
}
