using System;
using Avalonia.Controls;

namespace NORMEMEX.Views.IDALI;

/// <summary>
/// Picks the bookmark byte saved with a sequence; the caller reads IsConfirmed and SelectedValue
/// after the window closes.
/// </summary>
public partial class DaliSaveBookmarksWindow : Window
{
    public bool IsConfirmed { get; private set; }

    public byte SelectedValue => (byte)Math.Clamp(BookmarkBox.Value ?? 0, 0, 255);

    public DaliSaveBookmarksWindow()
    {
        InitializeComponent();
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        CanResize = false;
        OkButton.Click += (_, _) =>
        {
            IsConfirmed = true;
            Close();
        };
        CancelButton.Click += (_, _) => Close();
    }
}
