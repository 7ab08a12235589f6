/*
 * Avalonia user control whose code-behind only loads the layout defined in its markup.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using NORMEMEX.Common;
using NORMEMEX.Common.Utils;
using NORMEMEX.ViewModels.Common;

namespace NORMEMEX.Views.DMX;

public partial class LightSourceTimeSubpage : UserControl
{
    public LightSourceTimeSubpage()
    {
        // Controls declared in the markup can be used only after this call.
        InitializeComponent();
    }
}
