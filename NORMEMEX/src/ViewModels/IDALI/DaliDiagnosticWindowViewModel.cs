/*
 * Runs a DALI diagnostic from a window and exports its result. StartDiagnosticCommand creates a
 * fresh engine and cancellation source, streams the engine's log entries and progress onto the UI
 * thread while it runs, then copies the report's counts into the bound properties and enables
 * export. StopDiagnosticCommand cancels through the shared _cts, which ends the run with
 * OperationCanceledException. ExportReportCommand needs a finished report and OwnerWindow, asks
 * for a save path and writes Markdown or PDF plus a separate log text file. A subscription on the
 * Bit Error Rate Test flag asks for confirmation whenever the flag is switched on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using NORMEMEX.Common.Diagnostic;
using NORMEMEX.Common.Diagnostic.Models;
using NORMEMEX.Common.Diagnostic.Report;
using NORMEMEX.Common.Product;

namespace NORMEMEX.ViewModels.IDALI
{
    public class DaliDiagnosticWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Replaced at the start of each run and read by StopDiagnosticCommand; it stays null until
        /// the first run, so Stop does nothing before then.
        /// </summary>
        private CancellationTokenSource? _cts;
        /// <summary>
        /// Report of the last run that reached the end; a cancelled run leaves the earlier value in
        /// place, and export reads whatever is here.
        /// </summary>
        private DiagnosticReport? _report;

        /// <summary>
        /// Flag to prevent stacking of multiple confirmation dialogs.
        /// </summary>
        private bool _isConfirming = false;

        // Project Info
        [Reactive] public string ProjectName { get; set; } = string.Empty;
        [Reactive] public string EngineerName { get; set; } = string.Empty;
        [Reactive] public DateTime DiagnosticDate { get; set; } = DateTime.Now;

        // UI State
        [Reactive] public bool IsRunning { get; set; } = false;
        [Reactive] public double Progress { get; set; } = 0;
        [Reactive] public string CurrentStep { get; set; } = string.Empty;

        // Results
        [Reactive] public int CriticalCount { get; set; } = 0;
        [Reactive] public int WarningCount { get; set; } = 0;
        [Reactive] public int InfoCount { get; set; } = 0;
        [Reactive] public int DeviceCount { get; set; } = 0;
        [Reactive] public int GroupCount { get; set; } = 0;

        /// <summary>
        /// Turned off when a run starts and turned on only after a run completes, so a cancelled
        /// run leaves it off.
        /// </summary>
        [Reactive] public bool CanExport { get; set; } = false;

        /// <summary>
        /// Enable 40-minute Bit Error Rate Test (BER).
        /// </summary>
        [Reactive] public bool IsBitErrorRateTestEnabled { get; set; } = false;

        public ObservableCollection<DaliLogEntry> Logs { get; } = new();
        public ReactiveCommand<Unit, Unit> StartDiagnosticCommand { get; }
        public ReactiveCommand<Unit, Unit> StopDiagnosticCommand { get; }
        public ReactiveCommand<Unit, Unit> ExportReportCommand { get; }

        public Window? OwnerWindow { get; set; }
        private readonly ProductDALIGears? _productDb;

        public DaliDiagnosticWindowViewModel(ProductDALIGears? productDb = null)
        {
            _productDb = productDb;

            // Handle the Bit Error Rate Test toggle with a confirmation dialog
            // Using WhenAnyValue (Rx Observable) instead of intercepting the Command avoids popup freeze crash
            // 使用 ObserveOn(MainThreadScheduler) 确保在 UI 线程弹出对话框
            this.WhenAnyValue(x => x.IsBitErrorRateTestEnabled)
                .Where(isChecked => isChecked && !_isConfirming && OwnerWindow != null)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async _ =>
                {
                    // Set before the dialog opens so that, while it is showing, another switch to
                    // true is dropped by the Where filter instead of stacking a second prompt; the
                    // switch back to false is also dropped there, by isChecked. With OwnerWindow
                    // null the filter drops the change, and the flag stays on unconfirmed.
                    _isConfirming = true;
                    try
                    {
                        var confirmBox = MessageBoxManager
                            .GetMessageBoxStandard(
                                "Confirm Bit Error Rate Test",
                                "The Bit Error Rate Test takes a long time (about 40 minutes).\n" +
                                " During the test, the lights will change brightness in four stages: OFF → Minimum → 50% → 100%.\n" +
                                " Are you sure you want to enable it?",
                                ButtonEnum.YesNo,
                                MsBox.Avalonia.Enums.Icon.Question,
                                WindowStartupLocation.CenterScreen);

                        // Any answer other than Yes, including closing the box, turns the test
                        // back off.
                        var confirmResult = await confirmBox.ShowWindowDialogAsync(OwnerWindow);
                        if (confirmResult != ButtonResult.Yes)
                        {
                            IsBitErrorRateTestEnabled = false;
                        }
                    }
                    catch
                    {
                        // If the dialog cannot be shown, the test is turned off rather than left
                        // on unconfirmed.
                        IsBitErrorRateTestEnabled = false;
                    }
                    finally
                    {
                        _isConfirming = false;
                    }
                });

            StartDiagnosticCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                // Clears the console of the previous run; the counters keep their old values until
                // this run finishes.
                Logs.Clear();
                IsRunning = true;
                CanExport = false;
                _cts = new CancellationTokenSource();

                var engine = new DaliDiagnosticEngine();
                // The flag is read once here, so toggling it during a run does not change the
                // running engine.
                engine.Context.EnableBitErrorRateTest = IsBitErrorRateTestEnabled;

                // Subscribe to logs for realtime UI console update
                using var logSubscription = engine.Context.Logger.LogStream.Subscribe(entry =>
                {
                    // Entries may arrive from other threads, so the bound collection is only
                    // changed on the UI thread. The using ends the subscription when this lambda
                    // returns.
                    Dispatcher.UIThread.Post(() => Logs.Add(entry));
                });

                // Each engine report carries a step label and a percentage, and both are posted to
                // the UI thread for the step text and the bar.
                var progress = new Progress<(string Step, double Percentage)>(p =>
                {
                    Dispatcher.UIThread.Post(() =>
                    {
                        CurrentStep = p.Step;
                        Progress = p.Percentage;
                    });
                });

                try
                {
                    // Throws OperationCanceledException when StopDiagnosticCommand cancels _cts,
                    // and _report is then not assigned.
                    _report = await engine.RunAsync(ProjectName, EngineerName, progress, _cts.Token);

                    Dispatcher.UIThread.Post(() =>
                    {
                        CriticalCount = _report.CriticalCount;
                        WarningCount = _report.WarningCount;
                        InfoCount = _report.InfoCount;
                        DeviceCount = _report.TotalDevices;
                        GroupCount = _report.GroupCount;
                        CanExport = true;
                    });
                }
                catch (OperationCanceledException)
                {
                    // Only cancellation is caught here; other exceptions propagate after the
                    // finally block resets IsRunning.
                    CurrentStep = "Diagnostic cancelled by user.";
                }
                finally
                {
                    IsRunning = false;
                }
            });

            StopDiagnosticCommand = ReactiveCommand.Create(() =>
            {
                _cts?.Cancel();
            });

            ExportReportCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                // Does nothing when there is no finished report or no window to own the dialogs
                // and the picker.
                if (_report == null || OwnerWindow == null) return;

                if (string.IsNullOrWhiteSpace(ProjectName) || string.IsNullOrWhiteSpace(EngineerName))
                {
                    var msgBox = MessageBoxManager.GetMessageBoxStandard("Validation Error",
                        "Please enter both Project Name and Engineer Name before exporting the report.",
                        ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, WindowStartupLocation.CenterScreen);
                    await msgBox.ShowWindowDialogAsync(OwnerWindow);
                    return;
                }

                try
                {
                    // Names are copied in at export time, so edits made after the run appear in
                    // the exported files.
                    _report.ProjectName = ProjectName;
                    _report.EngineerName = EngineerName;

                    var options = new FilePickerSaveOptions
                    {
                        Title = "Export Diagnostic Report",
                        SuggestedFileName = $"DALI_Diagnostic_{DateTime.Now:yyyyMMdd_HHmmss}",
                        FileTypeChoices = new List<FilePickerFileType>
                        {
                            new FilePickerFileType("Markdown") { Patterns = new[] { "*.md" } },
                            new FilePickerFileType("PDF") { Patterns = new[] { "*.pdf" } }
                        }
                    };

                    var result = await OwnerWindow.StorageProvider.SaveFilePickerAsync(options);
                    if (result != null)
                    {
                        string path = result.Path.LocalPath;

                        // 判断保存格式：pdf 保存为 PDF，否则为 md。
                        if (path.EndsWith(".pdf"))
                        {
                            await DiagnosticReportGenerator.GeneratePdfAsync(_report, path, _productDb);
                        }
                        else
                        {
                            string md = DiagnosticReportGenerator.GenerateMarkdown(_report, _productDb);
                            await File.WriteAllTextAsync(path, md);
                        }

                        // Auto generate separate plain text log file equal to .txt
                        if (_report.Logs.Any())
                        {
                            // The log file sits next to the report: saving C:\out\site.pdf also
                            // writes C:\out\site_log.txt. It is skipped when the report holds no
                            // log entries.
                            string reportFileName = Path.GetFileNameWithoutExtension(path);
                            string logPath = Path.Combine(Path.GetDirectoryName(path)!, reportFileName + "_log.txt");
                            await DiagnosticReportGenerator.GenerateLogAsync(_report, logPath);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure from generating or writing the files is shown in a message box
                    // instead of leaving the command with an error.
                    var msgBox = MessageBoxManager.GetMessageBoxStandard("Export Error",
                        "Failed to export report: " + ex.Message,
                        ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, WindowStartupLocation.CenterScreen);
                    await msgBox.ShowAsync();
                }
            });
        }
    }
}
