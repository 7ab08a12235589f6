using Avalonia.Controls;
using NORMEMEX.ViewModels.Diagnostic;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels;

public class DiagnosticWindowViewModel : ViewModelBase
{
    [Reactive]
    public NFCMemorySubpageViewModel NFCMemorySubpageViewModel { get; set; }

    private Window MainWindow { get; set; }

    public void SetWindow(Window window)
    {
        MainWindow = window;
        NFCMemorySubpageViewModel.SetWindow(window);
    }

    public DiagnosticWindowViewModel()
    {
        NFCMemorySubpageViewModel = new NFCMemorySubpageViewModel();
    }
}
