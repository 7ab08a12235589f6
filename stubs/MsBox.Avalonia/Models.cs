// Stand-in for MessageBox.Avalonia 3.x (not served): a button of a custom message box.
namespace MsBox.Avalonia.Models;

public class ButtonDefinition
{
    /// <summary>The button's label, and the result when it is clicked.</summary>
    public string Name { get; set; } = "";
}
