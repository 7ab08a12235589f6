using Avalonia.Controls;
using NORMEMEX.ViewModels.Controls.Configs;
using NORMEMEX.ViewModels.GrMACProxies;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;

namespace NORMEMEX.Views.Configs;

public partial class DALISettingSubpage : UserControl
{
    /// <summary>
    /// The XAML DataTemplates render DALIChannelViewModel as a TextBox and SliderViewModel as a
    /// Slider.
    /// </summary>
    public DALISettingSubpage()
    {
        InitializeComponent();
    }
}
