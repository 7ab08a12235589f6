/*
 * Backs the diagnostic window. It hosts the NFC memory subpage and the raw-row editor, and has
 * read and write commands for the rows. Both commands go through OnTag, which opens a modal
 * progress window. That window's view model runs the chosen AdvancedControlViewModel operation
 * against a tag found on the current reader. SetWindow must be called with the owning window
 * before either command runs, because the dialog opens over that window and the subpage receives
 * the same window.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Threading;
using Microsoft.Extensions.DependencyInjection;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Reader;
using NORMEMEX.Settings;
using NORMEMEX.ViewModels.Controls;
using NORMEMEX.ViewModels.Diagnostic;
using NORMEMEX.Views;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels;

public class DiagnosticWindowViewModel : ViewModelBase
{
    [Reactive]
    public NFCMemorySubpageViewModel NFCMemorySubpageViewModel { get; set; }

    /// <summary>Raw 4-byte rows of the tag, read and written block by block.</summary>
    public AdvancedControlViewModel AdvancedControlViewModel { get; } = new();

    public ReactiveCommand<Unit, Unit> ReadBlocksCommand { get; }
    public ReactiveCommand<Unit, Unit> WriteBlocksCommand { get; }

    private Window MainWindow { get; set; }

    /// <summary>
    /// Stores the owner used by OnTag's ShowDialog and passes it on to the subpage, so it must
    /// follow the constructor that creates the subpage.
    /// </summary>
    public void SetWindow(Window window)
    {
        MainWindow = window;
        NFCMemorySubpageViewModel.SetWindow(window);
    }

    public DiagnosticWindowViewModel()
    {
        NFCMemorySubpageViewModel = new NFCMemorySubpageViewModel();
        // Read and Write are passed as method groups, so OnTag applies either one to the tag
        // pointer and the progress callback in the same way.
        ReadBlocksCommand = ReactiveCommand.CreateFromTask(() => OnTag(false, AdvancedControlViewModel.Read));
        WriteBlocksCommand = ReactiveCommand.CreateFromTask(() => OnTag(true, AdvancedControlViewModel.Write));
    }

    /// <summary>
    /// Runs a read or write of the rows in the progress window, as the NFC tab's pages do, on the
    /// first tag the reader finds; the rows are bound to the view, so the work runs on the UI thread.
    /// </summary>
    private async Task OnTag(bool isWrite, Func<IntPtr, OptAsyncProgressDelegate, OptStatus> io)
    {
        var wnd = new DataProgressWindow();
        wnd.DataContext = new ReadWriteWindowViewModel(App.ServiceProvider.GetService<GlobalSetting>(), wnd, isWrite, progress =>
        {
            // Only the first tag found is used and any others are ignored. With no tag, failure is
            // returned without touching the rows.
            var tags = NativeReader.ScanTags(NFCDevice.Instance.CurrentReaderPtr);
            if (tags.Count == 0)
                return new OptStatus { status = OptStatusEnum.OPT_FAILURE, message = "Not found Tag." };
            var pTag = NativeReader.GetTag(NFCDevice.Instance.CurrentReaderPtr, tags[0]);
            // Invoke blocks the calling thread until the UI thread has run io, so the returned
            // status is the real outcome of the read or write.
            return Dispatcher.UIThread.Invoke(() => io(pTag, progress));
        });
        // ShowDialog completes only when the progress window closes, so the command stays busy
        // until then.
        await wnd.ShowDialog(MainWindow);
    }
}
