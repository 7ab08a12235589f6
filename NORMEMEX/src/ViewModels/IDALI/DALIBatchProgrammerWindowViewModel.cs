/*
 * Runs a batch-programming window for DALI devices. OpenFile loads a config file and lists its
 * sections as checkboxes, and a state subscriber tracks whether a programmer is connected;
 * programming is enabled only when both are in place. GoToWork asks for confirmation and starts a
 * worker thread. Each pass of the worker searches the bus, keeps online devices whose GTIN matches
 * the config and whose serial number is new, runs the checked sections on each, and records the
 * results. The worker and the UI share a lock-guarded cancel flag, and the worker sends every
 * bound-property change through the UI dispatcher. SetWindow must be called before any dialog or
 * picker opens.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Core;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Common.Helpers;
using NORMEMEX.Common.Logs;
using NORMEMEX.Common.Programs;
using NORMEMEX.Common.Product;
using NORMEMEX.Helpers;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.ViewModels.IDALI;
using NORMEMEX.Views.IDALI;
using Microsoft.Extensions.DependencyInjection;
using MsBox.Avalonia;
using MsBox.Avalonia.Base;
using MsBox.Avalonia.Enums;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.IDALI
{
    /// <summary>
    /// Holds state used by both the UI thread and one worker thread at a time. Bound collections
    /// and counters are changed only on the UI thread, and the cancel flag is read and written
    /// under a lock.
    /// </summary>
    public class DALIBatchProgrammerWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Owner for every dialog and file picker, and the source of TopLevel.GetTopLevel in the
        /// pickers. It stays null until SetWindow runs.
        /// </summary>
        private Window _window;
        /// <summary>
        /// Provides ProductDALIGears, which OpenFile searches by GTIN to show a product name.
        /// </summary>
        private ProgramInitializer _ProgramInitializer;

        private StringBuilder _LogBuilder;
        
        /// <summary>
        /// Guards only _IsCancelWorkThread.
        /// </summary>
        private readonly object locker = new object();
        /// <summary>
        /// Written by CancelWork on the UI thread and polled by the worker. Go through
        /// IsCancelWorkThread so that both sides take the lock.
        /// </summary>
        protected bool _IsCancelWorkThread;
        /// <summary>
        /// Replaced by a new Thread on every confirmed GoToWork.
        /// </summary>
        private Thread _WorkThread;
        

        /// <summary>
        /// Receives integer controller states and passes each one to ResponseDaliControllerState.
        /// </summary>
        public Subscriber<int> DALIControllerStateSubscriber;

        [Reactive] public ReactiveCommand<Unit, Unit> OpenFileCommand { get; set; }
        

        /// <summary>
        /// Parsed config; it stays null until OpenFile succeeds. The worker reads its GTIN and
        /// Commands without a null check, so programming is only enabled once this is set.
        /// </summary>
        private DALICommandConfig _DALICommandConfig { get; set; }

        /// <summary>
        /// One checkbox per config section, where Value holds the SectionIndex. The worker runs
        /// only the sections whose box is checked and takes section names from here.
        /// </summary>
        public ObservableCollection<CheckBoxItem> DALIConfigItems { get; set; }

        /// <summary>
        /// Lock-guarded access to the cancel flag. The worker sets it back to false when a run
        /// ends, so a cancel affects only the current run.
        /// </summary>
        public bool IsCancelWorkThread
        {
            get
            {
                lock (locker)
                {
                    return _IsCancelWorkThread;
                }
            }
            set
            {
                lock (locker)
                {
                    _IsCancelWorkThread = value;
                }
            }
        }
        
        
        // Reactive Properties 
        [Reactive] public string OutputText { get; set; }
        [Reactive] public string ModelName { get; set; }
        /// <summary>
        /// BurnDetectedCount is set after each search and reset to 0 when a search fails and when a
        /// run ends. The success and failure counts keep growing across runs until
        /// ClearBurnResults.
        /// </summary>
        [Reactive] public int BurnDetectedCount { get; set; }
        [Reactive] public int BurnSuccessCount { get; set; }
        [Reactive] public int BurnFailureCount { get; set; }
        /// <summary>
        /// Read by the worker on every pass: IsIncludeUnaddressed is passed to the search,
        /// IsKeepShortAddress decides whether each programmed device loses its address afterwards,
        /// and IsClearAddress deletes all addresses before the search.
        /// </summary>
        [Reactive] public bool IsIncludeUnaddressed { get; set; }
        [Reactive] public bool IsKeepShortAddress { get; set; }
        [Reactive] public bool IsClearAddress { get; set; }
        /// <summary>
        /// True for the whole life of the worker, and CanClose refuses while it is set.
        /// IsCancelling is raised by CancelWork and cleared when the worker exits.
        /// </summary>
        [Reactive] public bool IsOnWorking { get; set; }
        [Reactive] public bool IsCancelling { get; set; }
        [Reactive] public bool IsProgrammerConnected { get; set; }
        [Reactive] public string ProgrammerName { get; set; }
        /// <summary>
        /// Set true only when a programmer is connected and a config is loaded, by
        /// ResponseDaliControllerState or OpenFile.
        /// </summary>
        [Reactive] public bool CanProgramming { get; set; }
        [Reactive] public int CaretIndex { get; set; }
        /// <summary>
        /// Status banner colors and text. They are written only by the Set*Status helpers, which
        /// set all three together.
        /// </summary>
        [Reactive] public string TaskStatusColor { get; set; }
        [Reactive] public string TaskStatusBgColor { get; set; }
        [Reactive] public string TaskStatusTips { get; set; }
        public ReactiveCommand<Unit, Unit> ClearBurnResultsCommand { get; set; }
        public ReactiveCommand<Unit, Unit> CancelWorkCommand { get; set; }
        /// <summary>
        /// The parameter picks the mode: "auto" in any letter case loops pass after pass, and any
        /// other string runs a single pass.
        /// </summary>
        public ReactiveCommand<string, Unit> GoToWorkCommand { get; set; }
        public ReactiveCommand<Unit, Unit> CleanLogCommand { get; set; }
        public ReactiveCommand<Unit, Unit> SaveLogCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ExportResultCommand { get; set; }
        public ReactiveCommand<Unit, Unit> OpenBusInterfaceWndCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ShowDeleteAddressInfoCommand { get; set; }
        /// <summary>
        /// Identities of successfully programmed devices. The worker skips any device whose serial
        /// number is already here, so each device is programmed once until ClearBurnResults empties
        /// the list.
        /// </summary>
        private List<DALIDeviceIdent> BurnDeviceList { get; set; }
        /// <summary>
        /// One line per programmed device, success or failure. ExportResult writes these lines out.
        /// </summary>
        private List<LogItem> BurnDeviceLogList { get; set; }
        /// <summary>
        /// Display strings built by OpenFile from the loaded config. ConfigId is also written into
        /// each result line.
        /// </summary>
        [Reactive] public string ConfigFileSourcePath { get; set; }
        [Reactive] public string ConfigId { get; set; }
        
        /// <summary>
        /// Log entries kept parallel to LogMessages, whose strings come from Print(). Both change
        /// only on the UI thread, and SaveLog writes this list.
        /// </summary>
        public List<LogItem> _Logs { get; set; }
        [Reactive] public ObservableCollection<string> LogMessages { get; set; }

        /// <summary>
        /// The state subscriber is only created here; the opener pushes the current bus state
        /// into it and hooks it to DALIDevice.DeviceStatePublisher.
        /// </summary>
        public DALIBatchProgrammerWindowViewModel(ProgramInitializer programInitializer)
        {
            _ProgramInitializer = programInitializer;
            _LogBuilder = new StringBuilder();
            _Logs = new List<LogItem>();
            LogMessages = new ObservableCollection<string>();
            DALIConfigItems = new ObservableCollection<CheckBoxItem>();
            BurnDeviceList = new List<DALIDeviceIdent>();
            BurnDeviceLogList = new List<LogItem>();
            ModelName = string.Empty;
            ProgrammerName = string.Empty;
            ConfigFileSourcePath = string.Empty;
            ConfigId = string.Empty;

            // The subscriber is wired to its handler here. Feeding it states is left to whoever
            // opens the window.
            DALIControllerStateSubscriber = new Subscriber<int>();
            DALIControllerStateSubscriber.SetAction(ResponseDaliControllerState);

            // Each command wraps one private method below. GoToWork is the only one that takes a
            // parameter.
            OpenFileCommand = ReactiveCommand.CreateFromTask(OpenFile);
            ClearBurnResultsCommand = ReactiveCommand.CreateFromTask(ClearBurnResults);
            CancelWorkCommand = ReactiveCommand.Create(CancelWork);
            GoToWorkCommand = ReactiveCommand.CreateFromTask<string>(GoToWork);
            CleanLogCommand = ReactiveCommand.CreateFromTask(CleanLog);
            SaveLogCommand = ReactiveCommand.CreateFromTask(SaveLog);
            ExportResultCommand = ReactiveCommand.CreateFromTask(ExportResult);
            OpenBusInterfaceWndCommand = ReactiveCommand.CreateFromTask(OpenBusInterfaceWindow);
            ShowDeleteAddressInfoCommand = ReactiveCommand.CreateFromTask(ShowDeleteAddressInfo);
        }

        public void SetWindow(Window window)
        {
            _window = window;
        }

        /// <summary>
        /// Dispatcher.UIThread.Invoke runs synchronously, so a worker that calls this waits until
        /// the entry is in both collections. This keeps ObservableCollection changes on the UI
        /// thread for the bound list.
        /// </summary>
        private void _AddToLogs(string message)
        {
            Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
            {
                LogItem item = new LogItem() { Message = message };
                _Logs.Add(item);
                LogMessages.Add(item.Print());
            });
            
            
        }
        /// <summary>
        /// All four status helpers marshal onto the UI thread, so the worker and timer callbacks
        /// can call them. They differ only in the color pair they apply.
        /// </summary>
        private void SetErrorStatus(string message)
        {
            Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
            {
                TaskStatusBgColor = "#33E84026";
                TaskStatusColor = "#E84026";
                TaskStatusTips = message;
            });
        }
        private void SetSuccessStatus(string message)
        {
            Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
            {
                TaskStatusBgColor = "#3352C41A";
                TaskStatusColor = "#52C41A";
                TaskStatusTips = message;
            });
        }
        private void SetInfoStatus(string message)
        {
            Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
            {
                TaskStatusBgColor = "#EEE";
                TaskStatusColor = "#999";
                TaskStatusTips = message;
            });
        }
        private void SetWarningStatus(string message)
        {
            Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
            {
                TaskStatusBgColor = "#33ED6F21";
                TaskStatusColor = "#ED6F21";
                TaskStatusTips = message;
            });
        }

        /// <summary>
        /// Returns false while a run is active, so a close can be refused until the worker finishes
        /// its cleanup.
        /// </summary>
        public bool CanClose()
        {
            return !IsOnWorking;
        }

        /// <summary>
        /// A state of 3 marks the programmer as connected and shows its name as
        /// "ProductName(IdentName)". Programming is enabled only if a config is already loaded. A
        /// state of 4 clears the connection and disables programming, and any other value changes
        /// nothing.
        /// </summary>
        private void ResponseDaliControllerState(int status)
        {
            if (status == 3)
            {
                this.IsProgrammerConnected = true;
                this.ProgrammerName = $"{DALIDevice.Instance.CurrentProductName}({DALIDevice.Instance.CurrentIdentName})";
                if (_DALICommandConfig!=null)
                {
                    this.CanProgramming = true;
                    this.SetInfoStatus("Waiting to start...");
                }
                else
                {
                    this.SetInfoStatus("Please load DALI config file");
                }
            }
            else if (status == 4)
            {
                this.IsProgrammerConnected = false;
                this.ProgrammerName = string.Empty;
                this.CanProgramming = false;
                // CanProgramming was set false just above, so this message is shown on every
                // state-4 notification.
                if (!this.CanProgramming)
                {
                    this.SetInfoStatus("Please connect to iMaster host device");
                }
            }
        }

        /// <summary>
        /// Explains the IsClearAddress option in a warning dialog with a single OK button.
        /// </summary>
        private async Task ShowDeleteAddressInfo()
        {
            await UIHelper.ShowDialogAsyncInUI("Info", $"The 'Delete Address' option will delete all device short addresses before programming.", _window, Icon.Warning, ButtonEnum.Ok, null);
        }
        
        /// <summary>
        /// Shows the interface dialog with the DALIInterfaceViewModel from the service provider as
        /// its DataContext. While the dialog is open, that view model's _InterfaceWindow points to
        /// the dialog.
        /// </summary>
        private async Task OpenBusInterfaceWindow()
        {
            DALIInterfaceWindow wnd = new DALIInterfaceWindow();
            wnd.DataContext = App.ServiceProvider.GetService<DALIInterfaceViewModel>();
            App.ServiceProvider.GetService<DALIInterfaceViewModel>()._InterfaceWindow = wnd;
            await wnd.ShowDialog(_window);
            // Runs only after the modal dialog closes and points _InterfaceWindow back to the view
            // model's _MainWindow.
            App.ServiceProvider.GetService<DALIInterfaceViewModel>()._InterfaceWindow = App.ServiceProvider.GetService<DALIInterfaceViewModel>()._MainWindow;
        }

        /// <summary>
        /// Only requests a stop. The worker checks the flag at the loop head, between vetted nodes,
        /// between devices and between config sections, so a bus command that is already running
        /// finishes first.
        /// </summary>
        private void CancelWork()
        {
            this.IsCancelling = true;
            this.IsCancelWorkThread = true;
        }
        
        /// <summary>
        /// Asks for confirmation. On OK it empties the processed-device list and the result lines
        /// and zeroes the success and failure counts, so devices already programmed become eligible
        /// again. BurnDetectedCount is not touched.
        /// </summary>
        private async Task ClearBurnResults()
        {
            await UIHelper.ShowDialogAsyncInUI("Tips", $"Sure to clear?", _window, Icon.Question, ButtonEnum.OkCancel, delegate(ButtonResult res)
            {
                if (res==ButtonResult.Ok)
                {
                    BurnDeviceList.Clear();
                    BurnDeviceLogList.Clear();
                    
                    this.BurnFailureCount = 0;
                    this.BurnSuccessCount = 0;
                }
            });
        }

        /// <summary>
        /// Clears both log collections. The status is reset only when a programmer is connected, so
        /// other status messages stay visible.
        /// </summary>
        private async Task CleanLog()
        {
            _Logs.Clear();
            LogMessages.Clear();
            if (IsProgrammerConnected)
            {
                this.SetInfoStatus("Waiting to start");
            }
            
        }
        
        /// <summary>
        /// Lets the user pick a .log path and writes one line per entry in BurnDeviceLogList. A
        /// cancelled picker returns null and nothing is written.
        /// </summary>
        private async Task ExportResult()
        {
            FilePickerFileType WriteConfigAllFileFilter = new FilePickerFileType("Report file") { Patterns = new[] { "*.log" } };
            IStorageFile file = await TopLevel.GetTopLevel(_window).StorageProvider.SaveFilePickerAsync(
                    new FilePickerSaveOptions()
                    {
                        Title = "Export report file",
                        FileTypeChoices = new[] { WriteConfigAllFileFilter },
                    });
            if (file != null)
            {
                // The writer is declared after the stream, so it is disposed first and flushes
                // into the stream before the stream closes. Only the write and the success box are
                // inside the try block.
                await using Stream stream = await file.OpenWriteAsync();
                using StreamWriter streamWriter = new StreamWriter(stream);
                StringBuilder sbContent = new StringBuilder();
                // The whole report is built in memory and written in one WriteAsync call.
                BurnDeviceLogList.ForEach(x => { sbContent.AppendLine(x.Print()); });
                try
                {
                    await streamWriter.WriteAsync(sbContent.ToString());
                    var box = MessageBoxManager
                        .GetMessageBoxStandard("Success", $"Export result file successfully!",
                            ButtonEnum.Ok,Icon.Success);
                    await box.ShowWindowDialogAsync(_window);
                }
                catch (Exception ex)
                {
                    var box = MessageBoxManager
                        .GetMessageBoxStandard("Error", $"Export result file failed!",
                            ButtonEnum.Ok,Icon.Error);
                    await box.ShowWindowDialogAsync(_window);
                }
                
            }
        }
        
        /// <summary>
        /// Works like ExportResult but writes the full _Logs list, one Print() line per entry.
        /// </summary>
        private async Task SaveLog()
        {
            FilePickerFileType WriteConfigAllFileFilter = new FilePickerFileType("Log file") { Patterns = new[] { "*.log" } };
            IStorageFile file = await TopLevel.GetTopLevel(_window).StorageProvider.SaveFilePickerAsync(
                    new FilePickerSaveOptions()
                    {
                        Title = "Save log file",
                        FileTypeChoices = new[] { WriteConfigAllFileFilter },
                    });
            if (file != null)
            {
                await using Stream stream = await file.OpenWriteAsync();
                using StreamWriter streamWriter = new StreamWriter(stream);
                StringBuilder sbContent = new StringBuilder();
                _Logs.ForEach(line =>
                {
                    sbContent.AppendLine(line.Print());
                });
                try
                {
                    await streamWriter.WriteAsync(sbContent.ToString());
                    var box = MessageBoxManager
                    .GetMessageBoxStandard("Success", $"Save log file successfully!", ButtonEnum.Ok, Icon.Success);
                    await box.ShowWindowDialogAsync(_window);
                }
                catch (Exception ex)
                {
                    var box = MessageBoxManager
                    .GetMessageBoxStandard("Error", $"Save log file failed!", ButtonEnum.Ok, Icon.Error);
                    await box.ShowWindowDialogAsync(_window);
                }
                
            }
        }

        /// <summary>
        /// For example, "Auto" or "AUTO" gives isAutoMode true, and "manual" gives false.
        /// </summary>
        private async Task GoToWork(string progType)
        {
            bool isAutoMode = progType.ToUpper() == "auto".ToUpper();
            
            bool isReady = false;
            // Cancelling or closing the dialog leaves isReady false, and no thread is started.
            await UIHelper.ShowDialogAsyncInUI("Tips", $"Ready to go?", _window, Icon.Question, ButtonEnum.OkCancel,
                delegate(ButtonResult res)
                {
                    if (res == ButtonResult.Ok)
                    {
                        isReady = true;
                    }
                    else
                    {
                        isReady = false;
                    }
                });

            if (!isReady)
            {
                return;
            }

            // An async lambda used as a ThreadStart is async void, so the new thread runs only up
            // to the first await that does not complete at once. Later steps continue wherever the
            // awaited tasks resume, which is why every UI change still goes through the
            // dispatcher.
            _WorkThread = new Thread(async () =>
            {
                Avalonia.Threading.Dispatcher.UIThread.Invoke(() => { this.IsOnWorking = true; });
                
                try
                {
                    // Each pass is one epoch: enter quiescent mode, optionally clear addresses,
                    // search, vet the nodes, program them, then leave quiescent mode. Manual mode
                    // breaks out after one pass, and auto mode repeats until cancelled.
                    while (!this.IsCancelWorkThread)
                    {
                        await DALIManager.SendStartQuiescentModeCmd();
                        
                        _AddToLogs($"********** Start running programming task *************");
                        this.SetWarningStatus($"Starting...");
                        // As the option's info dialog describes, this deletes all short addresses
                        // before the search. It sends 0xFF as DTR0 followed by the broadcast
                        // set-short-address command.
                        if (this.IsClearAddress)
                        {
                            await DALIManager.Send102DTR0Cmd((byte)0xFF);
                            await DALIManager.SendSetShortAddressToBrocastWithoutDTR0Cmd();
                        }
                        // The callback logs each probed address. An invalid hit logs "Query device
                        // A(n)" and a valid one logs "Found device A(n) √". A null result means
                        // the search failed, while an empty list means no devices were found.
                        List<DALINode> searchNodes = await DALIManager.ExtensionSearchDevices((string value, DALINode node, int addr, bool valid) =>
                        {
                            this.SetWarningStatus($"Querying...");
                            if (!valid)
                            {
                                string text = $"Query device A({addr}) ....";
                                _AddToLogs(text);
                            }
                            else
                            {
                                string text = $"Found device A({addr}) √";
                                _AddToLogs(text);
                            }
                        }, this.IsIncludeUnaddressed);
                        if (searchNodes == null)
                        {
                            _AddToLogs("Query devices failed!");
                            SetErrorStatus("Query devices failed!");
                            Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                            {
                                this.BurnDetectedCount = 0;
                            });
                            // A failed search stops quiescent mode; manual mode then ends, and
                            // auto mode retries after 5 seconds.
                            await DALIManager.SendStopQuiescentModeCmd();
                            if (!isAutoMode)
                            {
                                break;
                            }
                            await Task.Delay(5000);
                            continue;
                        }
                        Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                        {
                            this.BurnDetectedCount = (int)searchNodes.Count;
                        });
                        // _EpochCompletedCount counts successes in this epoch only.
                        // AllNodesWereComplete becomes true once that count equals the number of
                        // matched devices, and it picks the success banner during the auto-mode
                        // wait.
                        int _EpochCompletedCount = 0;
                        bool AllNodesWereComplete = false;
                        // With no devices, auto mode logs and moves on to the wait before the next
                        // epoch. Manual mode resets the status and, after quiescent mode is
                        // stopped, leaves the loop.
                        if (searchNodes.Count == 0)
                        {
                            if (isAutoMode)
                            {
                                _AddToLogs($"No devices found, retry to check devices after 5 seconds!");
                            }
                            else
                            {
                                this.SetInfoStatus("Waiting to start");
                                _AddToLogs($"No devices found, abort programming task.");
                            }
                        }
                        else
                        {
                            _AddToLogs($"Ready to programming task....");
                            _AddToLogs($"Checking all detected DALI devices....");

                            // This first loop only vets nodes. A node is added only if it answers
                            // the presence query, its GTIN equals the config's GTIN, and its
                            // serial number is not in BurnDeviceList.
                            List<BatchTaskNode> batchTaskNodes = new List<BatchTaskNode>();
                            foreach (var node in searchNodes)
                            {
                                // A cancel here stops vetting only. The programming loop below
                                // checks the flag again first, so it exits at once and the epoch
                                // ends.
                                if (this.IsCancelWorkThread)
                                {
                                    _AddToLogs($"*********** User abort programming (Interrupt in Node)! ***************");
                                    SetErrorStatus("Programming was aborted");
                                    await Task.Delay(1000);
                                    this.SetInfoStatus("Waiting to start");
                                    break;
                                }
                                SetWarningStatus($"Checking device A({node.ShortAddress})...");
                                _AddToLogs($"[A({node.ShortAddress})] Checking device status....");
                                bool isOnLine = await DALIManager.TestQueryControlGearPresent((byte)node.ShortAddress);
                                if (isOnLine)
                                {
                                    _AddToLogs($"[A({node.ShortAddress})] Device is online √");
                                }
                                else
                                {
                                    _AddToLogs($"[A({node.ShortAddress})] Device is offline, abort operation.");
                                    continue;
                                }
                                _AddToLogs($"[A({node.ShortAddress})] Checking device infomation...");
                                DALIDeviceIdent ident =  await DALIManager.QueryGTINByShortAddress((byte)node.ShortAddress, false);
                                if (ident.GTIN!=_DALICommandConfig.GTIN)
                                {
                                    _AddToLogs($"[A({node.ShortAddress})] GTIN: {ident.GTIN}, SN: {ident.SerialNumber}, no match, abort operation.");
                                    continue;
                                }
                                // Before a device that was already programmed is skipped, its
                                // short address is turned into a GROUP-type address byte through
                                // DaliAddress.GetDaliAddressByType. That byte is sent with 0xFF
                                // through SendGearSetShortAddressWithDTR0Cmd.
                                if (BurnDeviceList.Exists(x => x.SerialNumber==ident.SerialNumber))
                                {
                                    _AddToLogs($"[A({node.ShortAddress})] GTIN: {ident.GTIN}, SN: {ident.SerialNumber} was processed, abort operation.");
                                    byte randTempDTAddr = (byte)DaliAddress.GetDaliAddressByType(node.ShortAddress, DaliAddressType.GROUP, false);
                                    await DALIManager.SendGearSetShortAddressWithDTR0Cmd(randTempDTAddr, (byte)0xFF);
                                    continue;
                                }
                                batchTaskNodes.Add(new BatchTaskNode() { DeviceIdent = ident, Node = node});
                                _AddToLogs($"[A({node.ShortAddress})] GTIN: {ident.GTIN}, SN: {ident.SerialNumber} match!");
                            }
                            
                            _AddToLogs($">>>> Start programming for each DALI device....");
                            // An empty list only logs here, and the manual status is reset. The
                            // foreach below then has nothing to do.
                            if (batchTaskNodes.Count==0)
                            {
                                _AddToLogs($"No DALI devices were needed processing!");
                                if (!isAutoMode) this.SetInfoStatus("Waiting to start");
                            }
                            // currTasks counts successes only, so the banner shows devices done so
                            // far. For example, with 3 matched devices where the first fails,
                            // programming the second shows "(0/3)".
                            int totalTasks = batchTaskNodes.Count;
                            int currTasks = 0;
                            foreach (var taskNode in batchTaskNodes)
                            {
                                if (this.IsCancelWorkThread)
                                {
                                    break;
                                }
                                SetWarningStatus($"Programming A({taskNode.Node.ShortAddress}) ({currTasks}/{totalTasks})");
                                _AddToLogs($"#### Programming A({taskNode.Node.ShortAddress})");
                                // Presence is checked again because some time passes between
                                // vetting and programming a node, and a device that has gone
                                // offline is skipped without being counted as a failure.
                                bool isReady = await DALIManager.TestQueryControlGearPresent((byte)taskNode.Node.ShortAddress);
                                if (isReady)
                                {
                                    _AddToLogs($"[A({taskNode.Node.ShortAddress})] Device is ready √");
                                }
                                else
                                {
                                    _AddToLogs($"[A({taskNode.Node.ShortAddress})] Device is offline, abort operating.");
                                    continue;
                                }
                                // Keeps only commands whose SectionIndex belongs to a checked
                                // item. GroupBy keeps the order in which each section first
                                // appears, so sections run in config order.
                                List<BatchCommandItem> commands = _DALICommandConfig.Commands
                                    .Where(x => DALIConfigItems.Where(o=>o.IsChecked).Select(a=>a.Value).Contains(x.SectionIndex)).ToList();
                                var commandGroups = commands.GroupBy(x => x.SectionIndex);
                                List<string> names = new List<string>();
                                // Ends up holding the result of the last section that ran. A
                                // failing section breaks out with false. A cancel between sections
                                // also leaves false, and so does the case where no section is
                                // checked, so such a device is counted as a failure.
                                bool allSucceed = false;
                                foreach (var group in commandGroups)
                                {
                                    if (this.IsCancelWorkThread)
                                    {
                                        _AddToLogs($"*********** User abort programming (Interrupt in Config)! ***************");
                                        allSucceed = false;
                                        SetErrorStatus("Programming was aborted");
                                        await Task.Delay(1000);
                                        this.SetInfoStatus("Waiting to start");
                                        break;
                                    }
                                    // First cannot come up empty here, because the commands were
                                    // filtered by these same checkbox values.
                                    string name = DALIConfigItems.Where(x => x.Value == group.First().SectionIndex).First()
                                        .Name;
                                    _AddToLogs($"[A({taskNode.Node.ShortAddress})] Programming config: {name}");
                                    int total = group.Count();
                                    List<BatchCommandItem> batchCommands = group.ToList();
                                    
                                    // Runs the section's commands against the node's address. The
                                    // progress callback logs a percentage line for this config
                                    // name.
                                    bool succeed = await BatchCommandExecutor.Execute(taskNode.Node.ShortAddress, batchCommands, progress =>
                                    {
                                        _AddToLogs($"[A({taskNode.Node.ShortAddress})] Programming config {name} ....  {progress}%");
                                    });
                                    allSucceed = succeed;
                                    if (succeed)
                                    {
                                        _AddToLogs($"[A({taskNode.Node.ShortAddress})] Programming config {name} Completed √");
                                    }
                                    else
                                    {
                                        _AddToLogs($"[A({taskNode.Node.ShortAddress})] Programming config {name} failed, abort operating!");
                                        break;
                                    }
                                    // After each successful section, a 0x90 command is sent to the
                                    // device with an answer expected. The answer is not used, and
                                    // the section name is recorded for the summary line.
                                    await DALIManager.SendDataWithAnswer((byte)taskNode.Node.ShortAddress, 0x90);
                                    names.Add(name);
                                }
                                // This runs whether programming succeeded, failed or was
                                // cancelled. Unless the keep option is set, the device's address
                                // is removed.
                                if (!this.IsKeepShortAddress)
                                {
                                    await DALIManager.Send102SetShortAddress((byte)taskNode.Node.ShortAddress, (byte)0xFF); // remove address
                                }
                                
                                // On success, the UI thread increments the success count and
                                // records the identity, so later epochs skip this serial number.
                                // It also adds a line such as
                                // "PROGRAMMER:…;CONFIG:…;ADDR:A(5);GTIN:…;SN:…;STATUS:SUCCESS".
                                if (allSucceed)
                                {
                                    _AddToLogs(
                                        $"[A({taskNode.Node.ShortAddress})] Programming all config [{string.Join(",", names)}] completed  √√");
                                    Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                                    {
                                        this.BurnSuccessCount++;
                                        this.BurnDeviceList.Add(taskNode.DeviceIdent);
                                        this.BurnDeviceLogList.Add(new LogItem()
                                        {
                                            Message =
                                                $"PROGRAMMER:{this.ProgrammerName};CONFIG:{this.ConfigId};ADDR:A({taskNode.Node.ShortAddress});GTIN:{taskNode.DeviceIdent.GTIN};SN:{taskNode.DeviceIdent.SerialNumber};STATUS:{"SUCCESS"}"
                                        });
                                    });
                                    currTasks++;
                                    _EpochCompletedCount++;
                                    // For example, with totalTasks 3, the first success gives 1
                                    // out of 3 and shows "Programming 1 devices, failed 2
                                    // devices". Only the third success switches the banner to "all
                                    // done".
                                    if (_EpochCompletedCount==totalTasks)
                                    {
                                        AllNodesWereComplete = true;
                                        SetSuccessStatus($"Programming {currTasks} devices, all done!");
                                    }
                                    else
                                    {
                                        SetErrorStatus($"[ERROR] Programming {currTasks} devices, failed {totalTasks - currTasks} devices.");
                                    }
                                }
                                else
                                {
                                    // On failure, the failure count and an error result line are
                                    // added, but the identity is not recorded. The same device is
                                    // tried again in the next auto epoch.
                                    Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                                    {
                                        this.BurnFailureCount++;
                                        this.BurnDeviceLogList.Add(new LogItem()
                                        {
                                            Message =
                                                $"*****[ERROR]***** PROGRAMMER:{this.ProgrammerName};CONFIG:{this.ConfigId};ADDR:A({taskNode.Node.ShortAddress});GTIN:{taskNode.DeviceIdent.GTIN};SN:{taskNode.DeviceIdent.SerialNumber};STATUS:{"FAILURE"}"
                                        });
                                    });
                                    _AddToLogs($"[A({taskNode.Node.ShortAddress})] Programming all config failed, abort operating!");
                                    SetErrorStatus($"[A({taskNode.Node.ShortAddress})] Programming all config failed, abort operating!");
                                }
                                
                            }
                        }
                        // Quiescent mode is stopped after every epoch that got past the search,
                        // including empty searches and cancelled ones.
                        await DALIManager.SendStopQuiescentModeCmd();
                        if (isAutoMode)
                        {
                            if (!this.IsCancelWorkThread)
                            {
                                _AddToLogs($"[Auto Mode] Next epoch starts after 5 seconds!");
                                // The auto-mode pause lasts about 6 seconds: a 1-second sleep,
                                // then a 5-second sleep while a timer ticks every second. The
                                // cancel flag is not checked again until the loop head after the
                                // full pause.
                                Thread.Sleep(1000);
                                int seconds = 0;
                                System.Timers.Timer timer = new System.Timers.Timer();
                                timer.Enabled = true;
                                timer.Interval = 1000;
                                // The timer fires on a pool thread, which is why it only uses the
                                // dispatching helpers. On the third tick, for example, it logs
                                // "Waiting for 3 second(s)..." and shows 5-3 = 2 seconds
                                // remaining.
                                timer.Elapsed += (object sender, ElapsedEventArgs args) =>
                                {
                                    seconds++;
                                    _AddToLogs($"Waiting for {seconds} second(s)...");
                                    if (AllNodesWereComplete)
                                    {
                                        SetSuccessStatus(
                                            $"Programming {_EpochCompletedCount} devices were completed, waiting {5-seconds} second(s) for next epoch...");
                                    }
                                    else
                                    {
                                        SetWarningStatus($"Waiting {5-seconds} second(s) for next epoch...");
                                    }
                                };
                                timer.Start();
                                Thread.Sleep(5000);
                                timer.Stop();
                            }
                        }
                        else
                        {
                            // Manual mode always ends after one programming pass.
                            break;
                        }
                    }
                    
                } 
                catch (Exception ex)
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine($"Burning Work Thread interrupt!");
                    Console.ResetColor();
                }
                // The counters are reset on the UI thread. The cancel flag is cleared last, so the
                // next run starts uncancelled.
                if (this.IsCancelWorkThread)
                {
                    this.SetInfoStatus("Waiting to start");
                }
                
                Avalonia.Threading.Dispatcher.UIThread.Invoke(() =>
                {
                    this.BurnDetectedCount = 0;
                    this.IsCancelling = false;
                    this.IsOnWorking = false;
                });
                this.IsCancelWorkThread = false;

            });
            // As a background thread, it does not keep the process alive on exit.
            _WorkThread.IsBackground = true;
            _WorkThread.Start();
        }

        /// <summary>
        /// Reads one .edc file and parses it into a DALICommandConfig. If parsing returns null, an
        /// error is shown and the previously loaded config, if any, stays in place.
        /// </summary>
        private async Task OpenFile()
        {
            
            FilePickerFileType ReadConfigAllFileFilter = new FilePickerFileType("DALI config file") {Patterns = new[] { "*.edc" }};
            IReadOnlyList<IStorageFile> files = await TopLevel.GetTopLevel(_window).StorageProvider.OpenFilePickerAsync(
                    new FilePickerOpenOptions()
                    {
                        Title = "Open DALI config file",
                        FileTypeFilter = new[] { ReadConfigAllFileFilter },
                        AllowMultiple = false,
                    });
            // A cancelled picker gives an empty list, and nothing changes.
            if (files.Count >= 1)
            {
                await using Stream stream = await files[0].OpenReadAsync();
                byte[] readBytes = DataHelper.ReadFromStream(stream);
                var config = DALICommandConfigHelper.ParseConfigFile(readBytes);
                if (config == null)
                {
                    
                    await UIHelper.ShowDialogAsyncInUI("Error", $"Load DALI config file failed!", _window, Icon.Error, ButtonEnum.Ok, null);
                    return;
                }
                this.ConfigFileSourcePath = $"DALI ==> GTIN: {config.GTIN} | Version: {config.VersionName}";
                this.ConfigId = $"ID ==> {config.Id}";
                _DALICommandConfig = config;
                
                // If no product matches the GTIN, ModelName becomes "---" and loading continues.
                DALIGearFeatureItem item = _ProgramInitializer.ProductDALIGears.Find(_DALICommandConfig.GTIN);
                ModelName = item != null ? "Product Name ==> "+ item.Name : "---";
                
                // The checkbox list is rebuilt from scratch, so any unchecking done for an earlier
                // file is lost. There is one item per distinct SectionIndex, in first-appearance
                // order, all checked, and each is named by the SectionName of its first command.
                this.DALIConfigItems.Clear();
                List<BatchCommandItem> sectionGroups = _DALICommandConfig.Commands
                    .GroupBy(x => x.SectionIndex)
                    .Select(x => x.First()).ToList();
                sectionGroups.ForEach(item =>
                {
                    this.DALIConfigItems.Add(new CheckBoxItem()
                    {
                        IsChecked = true,
                        Name = item.SectionName,
                        Value = item.SectionIndex
                    });
                });
                
                // This matches ResponseDaliControllerState: programming is enabled only when both
                // a config and a connected programmer are present.
                if (IsProgrammerConnected)
                {
                    this.CanProgramming = true;
                    this.SetInfoStatus("Waiting to start...");
                }
                else
                {
                    this.CanProgramming = false;
                    this.SetInfoStatus("Please connect to iMaster host device");
                }
            }
        }
        
    }
}
