/*
 * Code-behind that loads its markup through InitializeComponent and nothing more.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views.Settings;

public partial class LanguageSubpage : UserControl
{
    public LanguageSubpage()
    {
        InitializeComponent();
    }
}
