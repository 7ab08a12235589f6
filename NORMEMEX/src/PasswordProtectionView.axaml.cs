/*
 * Handles two rows of four numeric boxes, one for an entered password and one for a new password.
 * Giving a box a value moves focus to the next box in its row, and focusing a box clears it, so
 * each box starts empty when reached. Only changes in the first row run CheckPasswordStatus.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Threading;

namespace NORMEMEX;

public partial class PasswordProtectionView : UserControl
{
    public PasswordProtectionView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Focus moves only when the new value is not null, because the GotFocus handlers set values to
    /// null and that also raises this event.
    /// </summary>
    private void NumericUpDown1_OnValueChanged(object? sender, NumericUpDownValueChangedEventArgs e)
    {
        if (NumericUpDown1.Value.HasValue)
        {
            NumericUpDown2.Focus(); // 自动跳转到下一个输入框
        }

        // Runs on every change, including a clear, so the status sees empty boxes too.
        CheckPasswordStatus();
    }

    private void NumericUpDown2_OnValueChanged(object? sender, NumericUpDownValueChangedEventArgs e)
    {
        if (NumericUpDown2.Value.HasValue)
        {
            NumericUpDown3.Focus(); // 自动跳转到下一个输入框
        }

        CheckPasswordStatus();
    }

    private void NumericUpDown3_OnValueChanged(object? sender, NumericUpDownValueChangedEventArgs e)
    {
        if (NumericUpDown3.Value.HasValue)
        {
            NumericUpDown4.Focus(); // 自动跳转到下一个输入框
        }

        CheckPasswordStatus();
    }

    /// <summary>
    /// The last box has no next box, so only the status check runs.
    /// </summary>
    private void NumericUpDown4_OnValueChanged(object? sender, NumericUpDownValueChangedEventArgs e)
    {
        CheckPasswordStatus();
    }

    private void NumericUpDown1_OnGotFocus(object? sender, GotFocusEventArgs e)
    {
        // When NumericUpDown1 set this focus, the box is emptied before the user types.
        NumericUpDown1.Value = null;
    }

    private void NumericUpDown2_OnGotFocus(object? sender, GotFocusEventArgs e)
    {
        NumericUpDown2.Value = null;
    }

    private void NumericUpDown3_OnGotFocus(object? sender, GotFocusEventArgs e)
    {
        NumericUpDown3.Value = null;
    }

    private void NumericUpDown4_OnGotFocus(object? sender, GotFocusEventArgs e)
    {
        NumericUpDown4.Value = null;
    }

    /// <summary>
    /// The new-password row moves focus the same way but never runs the status check.
    /// </summary>
    private void Nu_NewPwd1_OnValueChanged(object? sender, NumericUpDownValueChangedEventArgs e)
    {
        if (NuNewPwd1.Value.HasValue)
        {
            NuNewPwd2.Focus(); // 自动跳转到下一个输入框
        }
    }

    private void Nu_NewPwd2_OnValueChanged(object? sender, NumericUpDownValueChangedEventArgs e)
    {
        if (NuNewPwd2.Value.HasValue)
        {
            NuNewPwd3.Focus(); // 自动跳转到下一个输入框
        }
    }

    private void Nu_NewPwd3_OnValueChanged(object? sender, NumericUpDownValueChangedEventArgs e)
    {
        if (NuNewPwd3.Value.HasValue)
        {
            NuNewPwd4.Focus(); // 自动跳转到下一个输入框
        }
    }

    private void Nu_NewPwd1_OnGotFocus(object? sender, GotFocusEventArgs e)
    {
        NuNewPwd1.Value = null;
    }

    private void Nu_NewPwd2_OnGotFocus(object? sender, GotFocusEventArgs e)
    {
        NuNewPwd2.Value = null;
    }

    private void Nu_NewPwd3_OnGotFocus(object? sender, GotFocusEventArgs e)
    {
        NuNewPwd3.Value = null;
    }

    /// <summary>
    /// Reached from NuNewPwd3 after a value is entered there, so it always starts empty.
    /// </summary>
    private void Nu_NewPwd4_OnGotFocus(object? sender, GotFocusEventArgs e)
    {
        NuNewPwd4.Value = null;
    }

    private void CheckPasswordStatus()
    {
    }
}
