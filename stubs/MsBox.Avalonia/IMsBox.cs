// Stand-in for MessageBox.Avalonia 3.x (not served): the message box NORMEMEX shows and awaits.
using Avalonia.Controls;

namespace MsBox.Avalonia.Base;

public interface IMsBox<T>
{
    /// <summary>Shows a window of its own; completes with the result of the button clicked.</summary>
    Task<T> ShowAsync();

    /// <summary>Shows a dialog over <paramref name="owner"/>; completes with the result of the button clicked.</summary>
    Task<T> ShowWindowDialogAsync(Window owner);
}
