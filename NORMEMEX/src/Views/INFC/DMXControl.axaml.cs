/*
 * Reactive user control for DMXControlViewModel, with its layout loaded from paired XAML.
 */
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using NORMEMEX.ViewModels.Controls;

namespace NORMEMEX.Views.INFC;

public partial class DMXControl : ReactiveUserControl<DMXControlViewModel>
{
    public DMXControl()
    {
        // Builds this control's content from its XAML markup when the control is constructed.
        AvaloniaXamlLoader.Load(this);
    }
}
