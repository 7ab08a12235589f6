/*
 * Avalonia control code-behind that loads its markup, then takes its view model from the
 * application's service container.
 */
using Avalonia.Controls;
using Microsoft.Extensions.DependencyInjection;
using MsBox.Avalonia;
using MsBox.Avalonia.Base;
using MsBox.Avalonia.Dto;
using MsBox.Avalonia.Enums;
using MsBox.Avalonia.Models;
using NORMEMEX.ViewModels.TwoWire;

namespace NORMEMEX
{
    public partial class CloView : UserControl
    {
        public CloView()
        {
            InitializeComponent();
            // GetService returns null if CloViewModel is not registered, leaving the control's
            // bindings without a source.
            DataContext = App.ServiceProvider.GetService<CloViewModel>();
        }
    }
}
