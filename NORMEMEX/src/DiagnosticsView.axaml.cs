/*
 * Avalonia user control whose XAML bindings draw their data from a DiagnosticsViewModel resolved
 * from the application's service container.
 */
using Avalonia.Controls;
using NORMEMEX.ViewModels.TwoWire;
using Microsoft.Extensions.DependencyInjection;
using SkiaSharp;

namespace NORMEMEX
{
    public partial class DiagnosticsView : UserControl
    {
        public DiagnosticsView()
        {
            InitializeComponent();
            // GetService returns null when the view model isn't registered, which leaves the
            // view's bindings with no data context.
            DataContext = App.ServiceProvider.GetService<DiagnosticsViewModel>(); ;
        }
    }
}
