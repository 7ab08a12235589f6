using Avalonia.Controls;
using NORMEMEX.ViewModels.Controls.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Threading;
using Avalonia.Threading;

namespace NORMEMEX.ViewModels.IDALI
{
    /// <summary>
    /// Holds the state for the export-configuration window. Tips text shows in TipsColor, which
    /// defaults to a red hex color.
    /// </summary>
    public class DALIExportConfigWindowViewModel : ViewModelBase
    {
        public ObservableCollection<CheckBoxItem> DALIExportConfigItems { get; set; }

        [Reactive] public bool CanSave { get; set; } = false;

        [Reactive] public string GTIN { get; set; } = string.Empty;
        [Reactive] public string ModelName { get; set; } = string.Empty;
        [Reactive] public string Tips { get; set; } = string.Empty;
        [Reactive] public string TipsColor { get; set; } = "#E84026";

        public Window? HostWnd { get; set; }
        public ReactiveCommand<Unit, Unit> ExportCommand { get; set; }
        public ReactiveCommand<Unit, Unit> SaveCommand { get; set; }

        /// <summary>Log lines added by Append, one per line.</summary>
        [Reactive] public string Output { get; set; } = string.Empty;
        [Reactive] public int Progress { get; set; }

        /// <summary>0 standard, 1 warm dim, 2 tunable white; only read for tunable-white gear.</summary>
        public ProfileTypeSelectorModel ProfileTypeSelector { get; } = new ProfileTypeSelectorModel();

        [Reactive] public string FolderPath { get; set; } = string.Empty;
        [Reactive] public bool GenerateToBin { get; set; } = true;
        [Reactive] public bool GenerateToHex { get; set; }
        [Reactive] public bool HexDMX { get; set; }
        [Reactive] public bool HexDALI { get; set; }
        [Reactive] public bool HexZIGBEE { get; set; }
        [Reactive] public bool HexBLUETOOTH { get; set; }

        /// <summary>The dialog result Close hands back.</summary>
        public bool IsSucceed { get; set; }

        /// <summary>Token of the export work started from this window.</summary>
        public CancellationTokenSource _cts { get; } = new CancellationTokenSource();

        public void SetWindow(Window window) => HostWnd = window;

        public Window? GetWindow() => HostWnd;

        /// <summary>
        /// Safe from worker threads: the line is added on the UI thread.
        /// </summary>
        public void Append(string message)
        {
            Dispatcher.UIThread.Post(() => Output += message + Environment.NewLine);
        }

        /// <summary>
        /// Callers pass the overall percentage reached; the bar never moves back.
        /// </summary>
        public void IncreaseProgress(int value)
        {
            Dispatcher.UIThread.Post(() => Progress = Math.Max(Progress, value));
        }

        public void Close()
        {
            Dispatcher.UIThread.Post(() => HostWnd?.Close(IsSucceed));
        }

        /// <summary>
        /// The constructor repeats the property defaults; keep both sets in step if a default
        /// changes.
        /// </summary>
        public DALIExportConfigWindowViewModel()
        {
            CanSave = false;
            GTIN = string.Empty;
            ModelName = string.Empty;
            Tips = string.Empty;
            TipsColor = "#E84026";

            // Starts empty; the items are filled in from outside this class.
            DALIExportConfigItems = new ObservableCollection<CheckBoxItem>();

            // Confirms the selection: the dialog returns true. An opener that runs the export
            // inside the window replaces this command.
            ExportCommand = ReactiveCommand.Create(() =>
            {
                IsSucceed = true;
                Close();
            });
        }
    }

    public class ProfileTypeSelectorModel : ReactiveObject
    {
        public string[] Items { get; } = { "Standard", "Warm Dim", "Tunable White" };
        [Reactive] public int SelectedIndex { get; set; }
    }
}
