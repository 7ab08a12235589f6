using Avalonia.Controls;

namespace NORMEMEX.Views.INFC;

public partial class NFCBControlView : UserControl
{
    /// <summary>
    /// Data context (NFCBControlViewModel) comes from the NFC page.
    /// </summary>
    public NFCBControlView()
    {
        InitializeComponent();
    }
}
