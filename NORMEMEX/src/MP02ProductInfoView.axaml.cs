/*
 * Builds the product info user control from its markup, with no data context assigned here.
 */
using Avalonia.Controls;

namespace NORMEMEX;

public partial class MP02ProductInfoView : UserControl
{
    public MP02ProductInfoView()
    {
        InitializeComponent();
    }
}
