/*
 * Avalonia user control that loads its markup and puts any numeric spinner wired to this handler
 * back to zero when it is cleared.
 */
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;

namespace NORMEMEX;

public partial class FloorLampAocView : UserControl
{
    public FloorLampAocView()
    {
        InitializeComponent();
    }

    private void NumericUpDown_ValueChanged(object? sender, NumericUpDownValueChangedEventArgs e)
    {
        // An emptied spinner reports a null new value, so zero is written back in its place.
        if (e.NewValue == null && sender is NumericUpDown numericUpDown)
        {
            numericUpDown.Value = 0;
        }
    }
}
