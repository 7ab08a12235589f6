/*
 * Code-behind that only loads the control's Avalonia markup at construction.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views.Settings;

public partial class AboutSubpage : UserControl
{
    public AboutSubpage()
    {
        InitializeComponent();
    }
}
