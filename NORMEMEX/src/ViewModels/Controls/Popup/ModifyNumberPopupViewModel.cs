/*
 * Popup view model exposing a bindable Title, initialised to an empty string.
 */
namespace NORMEMEX.ViewModels.Controls.Popup;

using ReactiveUI.Fody.Helpers;

public class ModifyNumberPopupViewModel:ViewModelBase
{
    [Reactive]
    public string? Title { get; set; }

    public ModifyNumberPopupViewModel() 
    {
        Title = string.Empty;
    }
}
