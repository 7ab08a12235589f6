/*
 * Avalonia user control whose constructor does nothing but build its layout from the markup.
 */
using Avalonia.Controls;
using NORMEMEX.ViewModels.IDALI;

namespace NORMEMEX.Views.IDALI
{
    public partial class DALIBasicInfoSubpage : UserControl
    {
        public DALIBasicInfoSubpage()
        {
            InitializeComponent();
        }
    }
}
