// Stand-in for MessageBox.Avalonia 3.x (not served): the settings of a custom message box.
using Avalonia.Controls;
using MsBox.Avalonia.Enums;
using MsBox.Avalonia.Models;

namespace MsBox.Avalonia.Dto;

public class MessageBoxCustomParams
{
    public IEnumerable<ButtonDefinition> ButtonDefinitions { get; set; } = [];
    public string ContentTitle { get; set; } = "";
    public string ContentMessage { get; set; } = "";
    public Icon Icon { get; set; }
    public WindowStartupLocation WindowStartupLocation { get; set; } = WindowStartupLocation.CenterScreen;
    public bool CanResize { get; set; }
    public double MaxWidth { get; set; } = double.PositiveInfinity;
    public double MaxHeight { get; set; } = double.PositiveInfinity;
    public SizeToContent SizeToContent { get; set; } = SizeToContent.WidthAndHeight;
    /// <summary>Centres the text and the buttons in the window.</summary>
    public bool ShowInCenter { get; set; }
    public bool Topmost { get; set; }
}
