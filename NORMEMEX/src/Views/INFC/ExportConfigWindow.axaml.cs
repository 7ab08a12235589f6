/*
 * Sets up a fixed-size 768 by 400 window, centered on its owner, before loading its markup.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views.INFC;

public partial class ExportConfigWindow : Window
{
    public ExportConfigWindow()
    {
        WindowStartupLocation = WindowStartupLocation.CenterOwner;

        Width = 768;
        Height = 400;
        CanResize = false;
        // Runs after the size and placement are set, so any of these properties set in the markup
        // override them.
        InitializeComponent();
    }
}
