/*
 * Builds the two-wire settings control, resolves its view model from the application's service
 * provider, and sets it as the data context.
 */
using Avalonia.Controls;
using NORMEMEX.ViewModels.TwoWire;
using Microsoft.Extensions.DependencyInjection;

namespace NORMEMEX
{
    /// <summary>
    /// 2선식 설정화면
    /// </summary>
    public partial class TwoWireConfigView : UserControl
    {
        /// <summary>
        /// 2선식 설정화면 초기화
        /// </summary>
        public TwoWireConfigView()
        {
            InitializeComponent();

            // GetService returns null when no view model is registered, which leaves the view
            // without a data context.
            var viewModel = App.ServiceProvider.GetService<TwoWireConfigViewModel>();

            DataContext = viewModel;
        }
    }
}
