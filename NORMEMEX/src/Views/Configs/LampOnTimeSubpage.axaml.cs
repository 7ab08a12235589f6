/*
 * An Avalonia user control whose constructor only loads its declared markup.
 */
#nullable enable
namespace NORMEMEX.Views.Configs
{
    public partial class LampOnTimeSubpage : global::Avalonia.Controls.UserControl
    {
        public LampOnTimeSubpage()
        {
            InitializeComponent();
        }
    }
}
