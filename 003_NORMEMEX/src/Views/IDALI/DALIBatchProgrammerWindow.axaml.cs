using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace NORMEMEX.Views.IDALI;

public partial class DALIBatchProgrammerWindow : Window
{
    public DALIBatchProgrammerWindow()
    {
        InitializeComponent();
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        // Keeps the log scrolled to the newest entry.
        LogSource.PropertyChanged += LogScrollViewer_PropertyChanged;
    }

    private void LogScrollViewer_PropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        // Compared by name, so the handler fires only for the property named ItemCount; renaming
        // it on the source breaks auto-scroll.
        if (e.Property.Name == "ItemCount")
        {
            LogScrollViewer.ScrollToEnd();
        }
    }
}
