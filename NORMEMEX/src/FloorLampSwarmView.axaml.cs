/*
 * Code-behind for an Avalonia user control whose handler turns a cleared NumericUpDown back into
 * zero.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace NORMEMEX;

public partial class FloorLampSwarmView : UserControl
{
    public FloorLampSwarmView()
    {
        InitializeComponent();
    }

    private void NumericUpDown_ValueChanged(object? sender, NumericUpDownValueChangedEventArgs e)
    {
        // Setting 0 raises ValueChanged again, but that value is non-null, so this branch is
        // skipped and does not loop.
        if (e.NewValue == null && sender is NumericUpDown numericUpDown)
        {
            numericUpDown.Value = 0; // 値変化しないと更新イベントが走らないため
        }
    }
}
