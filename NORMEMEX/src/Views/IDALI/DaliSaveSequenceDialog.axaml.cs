using Avalonia.Controls;

namespace NORMEMEX.Views.IDALI;

/// <summary>
/// Asks for the instance format ID stored with a saved sequence; the caller reads IsConfirmed and
/// NextInstFormatIdText after the dialog closes.
/// </summary>
public partial class DaliSaveSequenceDialog : Window
{
    public bool IsConfirmed { get; private set; }

    public string NextInstFormatIdText => NextInstFormatIdBox.Text ?? string.Empty;

    public DaliSaveSequenceDialog(string defaultNextInstFormatId)
    {
        InitializeComponent();
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        CanResize = false;
        NextInstFormatIdBox.Text = defaultNextInstFormatId;
        OkButton.Click += (_, _) =>
        {
            IsConfirmed = true;
            Close();
        };
        CancelButton.Click += (_, _) => Close();
    }
}
