/*
 * Declares an Avalonia user control whose constructor loads its paired markup layout.
 */
using Avalonia.Controls;
using Avalonia;
using Avalonia.Markup.Xaml;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform.Storage;
using NORMEMEX.Common.Utils;
using NORMEMEX.Common;
using System.Diagnostics.CodeAnalysis;

namespace NORMEMEX;

public partial class MP02ConfigView : UserControl
{

    public MP02ConfigView()
    {
        // Builds the visual tree from the AXAML, so controls defined there exist only after this
        // call.
        InitializeComponent();

    }
}
