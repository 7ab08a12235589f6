/*
 * A window that opens centred on screen, exposes a styled flag for the DALI scanner feature
 * (default true), and keeps its log view scrolled to the bottom whenever the log source's item
 * count changes.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace NORMEMEX.Views.IDALI;

public partial class DALIBatchProgrammerWindow : Window
{
    // Set this property to enable/disable the DALIScannerFeature
    public static readonly StyledProperty<bool> EnableDALIScannerFeatureProperty =
        AvaloniaProperty.Register<DALIBatchProgrammerWindow, bool>(
            nameof(EnableDALIScannerFeature),
            true // <-- Change this value to false to disable the feature in this window
        );

    /// <summary>
    /// Wrapper over the styled property, so code, XAML, styles and bindings all read and write one
    /// value.
    /// </summary>
    public bool EnableDALIScannerFeature
    {
        get => GetValue(EnableDALIScannerFeatureProperty);
        set => SetValue(EnableDALIScannerFeatureProperty, value);
    }

    public DALIBatchProgrammerWindow()
    {
        InitializeComponent();
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        LogSource.PropertyChanged += LogScrollViewer_PropertyChanged;
    }

    private void LogScrollViewer_PropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        // Matched by name only, so any property called ItemCount on the log source triggers a
        // scroll to the newest entry.
        if (e.Property.Name == "ItemCount")
        {
            LogScrollViewer.ScrollToEnd();
        }
    }
}
