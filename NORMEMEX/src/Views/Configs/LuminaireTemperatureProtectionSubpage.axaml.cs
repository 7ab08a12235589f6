/*
 * Avalonia user control whose code-behind only loads its XAML layout and holds no state or logic.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace NORMEMEX.Views.Configs
{
    /// <summary>
    /// 灯具温度保护组件页面
    /// </summary>
    public partial class LuminaireTemperatureProtectionSubpage : UserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public LuminaireTemperatureProtectionSubpage()
        {
            // Builds the child controls from the paired XAML markup; without this call the control
            // shows nothing.
            InitializeComponent();
        }
    }
}
