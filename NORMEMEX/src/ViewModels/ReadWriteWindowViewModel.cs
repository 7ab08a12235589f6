/*
 * Drives the progress display of a read or write window while a background loop repeatedly invokes
 * the supplied operation delegate against a card. Each pass first tries the USB HID device.
 * Otherwise it polls the NFC reader for a tag once a second, or in local mode runs the operation
 * once without scanning. Each result is mapped to a waiting, in-progress, warning, error or
 * completed status, and every status change is marshalled to the UI thread through
 * Dispatcher.UIThread.Invoke. The operation reports progress through _OptProgress, and closing the
 * window raises the cancel flag that the loop checks between attempts.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Media.Imaging;
using NORMEMEX.Configs;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Reader;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using MsBox.Avalonia.Models;
using ReactiveUI;
using NORMEMEX.Common.Protocols;
using NORMEMEX.Common;
using Avalonia.Controls;
using Avalonia.Threading;
using NORMEMEX.Settings;
using System.IO;
using System.Security.Cryptography;
using MsBox.Avalonia.Base;
using Avalonia.Media;


namespace NORMEMEX.ViewModels
{
    public class ReadWriteWindowViewModel : ViewModelBase
    {
        private double _ProgressValue = 0;
        private string? _progressTips = "Waiting....";
        private string? _ProgressContentColor = "";
        private string? _progressContentBackgroundColor = "";
        /// <summary>
        /// Starts false; only SetWritingWarningStatus sets it, to true, and nothing in this class
        /// sets it back.
        /// </summary>
        private bool? _hasFunctionLocked = false;

        /// <summary>
        /// Foreground colours for each status. Each background constant below repeats the same RGB
        /// with a 0x33 alpha prefix in #AARRGGBB form, making it a translucent tint of its
        /// foreground.
        /// </summary>
        private static string _DefaultColor = "#0A59F7";
        private static string _DefaultBgColor = "#330A59F7";
        private static string _SuccessColor = "#64BB5C";
        private static string _SuccessBgColor = "#3364BB5C";
        private static string _WarnColor = "#ED6F21";
        private static string _WarnBgColor = "#33ED6F21";
        private static string _ErrorColor = "#E84026";
        private static string _ErrorBgColor = "#33E84026";

        private bool _IsWriteMode = false;
        private Window _Window = null;
        private GlobalSetting? _GlobalSetting;
        public WindowIcon AppIco { get; } = ApplicationInfo.GetCustomizeInfo().AppIco;
        public double ProgressValue { get => _ProgressValue; set => this.RaiseAndSetIfChanged(ref _ProgressValue, value); }
        public string? ProgressTips { get => _progressTips; set => this.RaiseAndSetIfChanged(ref _progressTips, value); }
        public string? ProgressContentColor { get => _ProgressContentColor; set => this.RaiseAndSetIfChanged(ref _ProgressContentColor, value); }
        public string? ProgressContentBackgroundColor { get => _progressContentBackgroundColor; set => this.RaiseAndSetIfChanged(ref _progressContentBackgroundColor, value); }
        public bool? HasFunctionLocked { get => _hasFunctionLocked; set => this.RaiseAndSetIfChanged(ref _hasFunctionLocked, value); }
        public ReactiveCommand<Unit, Unit> ShowLockedFunctionsCommand { get; set; }

        /// <summary>
        /// Starts the polling loop at once on a thread-pool task, so the status begins changing as
        /// soon as this view model is built; optAsync is therefore called off the UI thread.
        /// </summary>
        public ReadWriteWindowViewModel(GlobalSetting setting, Window wnd, bool isWriteMode, OptAsyncDelegate optAsync)
        {
            _GlobalSetting = setting;
            _Window = wnd;
            _IsWriteMode = isWriteMode;
            // Shared by the worker loop and the Closing handler through closure capture. It is
            // read only at the top of each pass and after the end-of-pass step, so a close during
            // a running operation takes effect only after optAsync returns.
            bool isCanceled = false;

            Task.Run(async () =>
            {
                Dispatcher.UIThread.Invoke(() =>
                {
                    if (_IsWriteMode)
                    {
                        this.SetWaitToWriteStatus();
                    }
                    else
                    {
                        this.SetWaitToReadStatus();
                    }
                });
                // Identifier of the previous tag: it is updated when a different id appears and
                // reset when no card is present, and nothing here reads it beyond that comparison.
                string? _tid = "";

                try
                {
                    string? tid = "";
                    while (!isCanceled)
                    {
                        var cardPresent = false;
                        // The HID device takes priority: while it is connected, the NFC reader is
                        // not scanned in that pass.
                        if (HIDDeviceHandler.Instance.IsDeviceConnected)
                        {
                            //Card is set;
                            tid = string.Empty;
                            cardPresent = true;
                            // The delegate is called synchronously and its status picks the next
                            // display state; _OptProgress is passed so the operation can push
                            // percentages to the UI.
                            var ret = optAsync(_OptProgress);
                            // & on two plain bools gives the same result as &&. A locked write
                            // shows the warning, fails the success check and then reaches the
                            // final break.
                            if (ret.status == OptStatusEnum.OPT_FUNCTIONLOCKED & _IsWriteMode)//writing locked.
                            {                              
                                Dispatcher.UIThread.Invoke(() =>
                                {
                                    SetWritingWarningStatus(ret.message);
                                });
                            }
                            else if (ret.status == OptStatusEnum.OPT_FAILURE)//Failure.
                            {
                                if (this._IsWriteMode)
                                {
                                    Dispatcher.UIThread.Invoke(() =>
                                    {
                                        SetWritingErrorStatus(ret.message);
                                    });
                                    break;
                                }
                                else
                                {
                                    Dispatcher.UIThread.Invoke(() =>
                                    {
                                        // With IsMP02Selected set, a failed read shows a fixed
                                        // hint instead of the delegate's message and ends the loop
                                        // without a retry.
                                        if (AppConfig.IsMP02Selected)
                                        {
                                            SetReadingErrorStatus("Please check USB mode or driver");

                                        }
                                        else
                                        {
                                            SetReadingErrorStatus(ret.message);
                                        }
                                    });
                                    if (AppConfig.IsMP02Selected) break;
                                    await Task.Delay(2000);

                                }
                                // Write failures have already left the loop, so this only returns
                                // a read to waiting outside local mode; in local mode the error
                                // text stays visible.
                                Dispatcher.UIThread.Invoke(() =>
                                {
                                    if (_IsWriteMode)
                                    {
                                        SetWaitToWriteStatus();
                                    }
                                    else if(!this._GlobalSetting.LocalMode)
                                    {
                                        SetWaitToReadStatus();
                                    }
                                });
                                // In local mode control falls through to the success check and
                                // then the break, so the failure is not retried.
                                if (!this._GlobalSetting.LocalMode) continue;
                            }
                            if (ret.status == OptStatusEnum.OPT_SUCCESS)
                            {
                                Dispatcher.UIThread.Invoke(() =>
                                {
                                    if (this._IsWriteMode)
                                    {
                                        SetWriteCompletedStatus();
                                    }
                                    else
                                    {
                                        SetReadCompletedStatus();
                                    }
                                });
                            }
                            // On the USB path the loop ends after one attempt, except that a failed
                            // read outside local mode is retried after the two-second pause.
                            break;
                        }
                        else if (!this._GlobalSetting.LocalMode)
                        {

                            cardPresent = false;
                            // Polls the current NFC reader. With no tag it waits one second and
                            // starts a new pass, where the cancel flag is checked again.
                            var tags = NativeReader.ScanTags(NFCDevice.Instance.CurrentReaderPtr);
                            if (tags.Count < 1)
                            {
                                await Task.Delay(1000);
                                continue;
                            }

                            // Only the first detected tag is used. A zero handle from GetTag
                            // leaves cardPresent false, so the pass ends with the one-second wait.
                            var t = NativeReader.GetTag(NFCDevice.Instance.CurrentReaderPtr, tags[0]);
                            if (t != IntPtr.Zero)
                            {
                                tid = tags[0];
                                cardPresent = true;
                            }
                        }
                      
                        //Auto Read
                        if (this._GlobalSetting.LocalMode | cardPresent)
                        {
                            if (tid != _tid)
                            {
                                _tid = tid;
                            }
                            // Shows 0% before the operation starts, because the text only changes
                            // again once the operation reports progress through _OptProgress.
                            Dispatcher.UIThread.Invoke(() =>
                            {
                                if (_IsWriteMode)
                                {
                                    SetWritingStatus(0);//For sure
                                }
                                else
                                {
                                    SetReadingStatus(0);//For sure
                                }
                            });
                            var ret = optAsync(_OptProgress);
                            if (ret.status == OptStatusEnum.OPT_FUNCTIONLOCKED & _IsWriteMode)//writing locked.
                            {
                                // IsWriting is cleared on the locked, failure and exception paths;
                                // the success path here does not touch it.
                                AppConfig.IsWriting = false;                                
                                Dispatcher.UIThread.Invoke(() =>
                                {
                                    SetWritingWarningStatus(ret.message);
                                });
                                break;
                            }
                            else if (ret.status == OptStatusEnum.OPT_FAILURE)//Failure.
                            {
                                AppConfig.IsWriting = false;

                                if (this._IsWriteMode)
                                {
                                    Dispatcher.UIThread.Invoke(() =>
                                    {
                                        SetWritingErrorStatus(ret.message);
                                    });
                                    break;
                                }
                                else
                                {
                                    Dispatcher.UIThread.Invoke(() =>
                                    {
                                        SetReadingErrorStatus(ret.message);
                                    });
                                    // After a failed read, the error stays on screen for two
                                    // seconds before the status returns to waiting. The pass then
                                    // runs the end-of-pass logic below, so the same tag may be
                                    // tried again.
                                    await Task.Delay(2000);
                                }
                                Dispatcher.UIThread.Invoke(() =>
                                {
                                    if (_IsWriteMode)
                                    {
                                        SetWaitToWriteStatus();
                                    }
                                    else if (!this._GlobalSetting.LocalMode)
                                    {
                                        SetWaitToReadStatus();
                                    }
                                });
                            }

                            if (ret.status == OptStatusEnum.OPT_SUCCESS)
                            {
                                Dispatcher.UIThread.Invoke(() =>
                                {
                                    if (this._IsWriteMode)
                                    {
                                        SetWriteCompletedStatus();
                                    }
                                    else
                                    {
                                        SetReadCompletedStatus();
                                    }
                                });
                                break;
                            }
                        }
                        else
                        {
                            _tid = "";
                        }
                        // Local mode makes a single attempt: setting the flag ends the loop at the
                        // check below. Otherwise the next scan comes one second later.
                        if (this._GlobalSetting.LocalMode)
                        {
                            isCanceled = true;
                        }
                        else
                        {
                            await Task.Delay(1000);
                        }
                        tid = null;
                        if (isCanceled) break;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception ends the worker for good: the loop is not restarted, so the
                    // window keeps its last status, and the message only goes to the console in
                    // red.
                    AppConfig.IsWriting = false;
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("Data Handler Exception " + ex.Message);
                    Console.ResetColor();
                }
            });
            // Closing only raises the flag; the task is neither awaited nor cancelled, so it
            // finishes its current step before it sees the flag.
            _Window.Closing += (s, e) =>
            {
                isCanceled = true;
            };
            // Opens a new IsLockedFunctionsView each time it executes, whatever HasFunctionLocked
            // holds.
            ShowLockedFunctionsCommand = ReactiveCommand.Create(() =>
            {
                IsLockedFunctionsView isLockedFunctionsView = new IsLockedFunctionsView();
                isLockedFunctionsView.Show();
            });
        }
        /// <summary>
        /// Stores only the window and the mode: no worker loop starts, _GlobalSetting stays null
        /// and ShowLockedFunctionsCommand is not created.
        /// </summary>
        public ReadWriteWindowViewModel(Window wnd, bool isWriteMode)
        {
            this._Window = wnd;
            this._IsWriteMode = isWriteMode;

        }
        /// <summary>
        /// Puts the bar back to 0 with the default colour; it is used before the first attempt and
        /// after a failure outside local mode.
        /// </summary>
        public void SetWaitToReadStatus()
        {
            this.ProgressValue = 0;
            this.ProgressTips = "Waiting to Read ...";
            this.ProgressContentColor = _DefaultColor;
            this.ProgressContentBackgroundColor = "";
        }
        public void SetWaitToWriteStatus()
        {
            this.ProgressValue = 0;
            this.ProgressTips = "Waiting to Write ...";
            this.ProgressContentColor = _DefaultColor;
            this.ProgressContentBackgroundColor = "";
        }
        /// <summary>
        /// Changes only the text and colours; ProgressValue is set separately by _OptProgress.
        /// </summary>
        public void SetReadingStatus(int value)
        {
            this.ProgressTips = $"Reading ... {value}%";
            this.ProgressContentColor = _WarnColor;
            this.ProgressContentBackgroundColor = _WarnBgColor;
        }
        public void SetWritingStatus(int value)
        {
            this.ProgressTips = $"Writing ... {value}%";
            this.ProgressContentColor = _WarnColor;
            this.ProgressContentBackgroundColor = _WarnBgColor;
        }
        /// <summary>
        /// A null message falls back to the fixed text, while an empty string is shown as it is.
        /// </summary>
        public void SetReadingErrorStatus(string msg)
        {
            this.ProgressTips = msg == null ? "Reading Error!" : msg;
            this.ProgressContentColor = _ErrorColor;
            this.ProgressContentBackgroundColor = _ErrorBgColor;
        }
        public void SetWritingErrorStatus(string msg)
        {
            this.ProgressTips = msg == null ? "Writing Error!" : msg;
            this.ProgressContentColor = _ErrorColor;
            this.ProgressContentBackgroundColor = _ErrorBgColor;
        }
        /// <summary>
        /// Besides setting the warning colours, this flags HasFunctionLocked, which stays true for
        /// the rest of this view model's life.
        /// </summary>
        public void SetWritingWarningStatus(string msg)
        {
            this.ProgressTips = msg == null ? "Writing warning!" : msg;
            this.ProgressContentColor = _WarnColor;
            this.ProgressContentBackgroundColor = _WarnBgColor;
            this.HasFunctionLocked = true;
        }
        public void SetReadCompletedStatus()
        {
            this.ProgressTips = "Read Completed!";
            this.ProgressContentColor = _SuccessColor;
            this.ProgressContentBackgroundColor = _SuccessBgColor;
        }

        public void SetWriteCompletedStatus()
        {
            this.ProgressTips = "Write Completed!";
            this.ProgressContentColor = _SuccessColor;
            this.ProgressContentBackgroundColor = _SuccessBgColor;
        }

        /// <summary>
        /// Progress callback handed to optAsync. Invoke blocks the calling thread until the UI
        /// thread applies the update, so the operation cannot run ahead of the display.
        /// ProgressValue is the report scaled by 4.8, so 25 gives 120 and 100 gives 480, while the
        /// text shows the raw percentage. It returns true in every case.
        /// </summary>
        private bool _OptProgress(int value)
        {
            Dispatcher.UIThread.Invoke(() =>
            {
                this.ProgressValue = 4.8 * value;
                if (this._IsWriteMode) this.SetWritingStatus(value);
                else
                    this.SetReadingStatus(value);
            });
            return true;
        }
    }


    /// <summary>
    /// A value type: reading an instance out of a collection gives a copy, so setting properties on
    /// that copy does not change the stored element.
    /// </summary>
    public struct ReaderInfoType
    {
        public string DeviceName { get; set; }
        public bool IsPresent { get; set; }
        public UInt32 DeviceID { get; set; }

        public Bitmap Icon { get; set; }
        public Bitmap CheckIcon { get; set; }
    }
}
