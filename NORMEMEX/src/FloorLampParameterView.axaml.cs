/*
 * Avalonia user control whose numeric inputs snap back to zero whenever they are cleared.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace NORMEMEX;

public partial class FloorLampParameterView : UserControl
{
    public FloorLampParameterView()
    {
        InitializeComponent();
    }
	private void NumericUpDown_ValueChanged(object? sender, NumericUpDownValueChangedEventArgs e)
	{
		// Clearing a box gives a null NewValue; setting 0 re-fires this handler with a value,
		// which ends the loop.
		if (!e.NewValue.HasValue && sender is NumericUpDown numericUpDown)
		{
			numericUpDown.Value = 0;
		}
	}
}
