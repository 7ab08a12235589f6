/*
 * Avalonia user control whose constructor loads its layout from markup.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using NORMEMEX.ViewModels.Controls;

namespace NORMEMEX.Views.IDALI;

public partial class DALIMemoryBankSubpage : UserControl
{
    public DALIMemoryBankSubpage()
    {
        // Builds the child controls from markup; named elements exist only after this call.
        InitializeComponent();
    }
}
