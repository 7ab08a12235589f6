/*
 * Provides the Avalonia application object that sets up the desktop app. Initialization builds the
 * main window from the static service provider, hooks its native window procedure and registers
 * device teardown for exit. Tray menu handlers and two custom window messages lead to
 * ShowMainWindow or to lifetime shutdown. Unhandled and unobserved task exceptions are written to
 * the console and shown in an error dialog on the UI thread. After startup, an async step checks
 * for an announced update and for today's holiday, fills the main view model and may show a popup.
 * A small JSON file keeps the mandatory-update popup to one showing per day for each version.
 */
using System.Runtime.InteropServices;
using System;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

using Microsoft.Extensions.DependencyInjection;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using NORMEMEX.Common.Core;
using NORMEMEX.ViewModels;
using NORMEMEX.Views;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;

using NORMEMEX.Common.Devices;
using NORMEMEX.Configs;
using NORMEMEX.Settings;
using NORMEMEX.Services;


using Avalonia.Media.Immutable;
using Splat;
using Avalonia.Threading;

using Avalonia.Platform;
using Avalonia.Input;
using System.Windows;


using NORMEMEX.Common.Programs;
using NORMEMEX.Views.IDALI;
using NORMEMEX.Helpers;
using NORMEMEX.Views.Popup;
using Avalonia.Markup.Xaml.Styling;


namespace NORMEMEX;

/// <summary>
/// <see href="https://docs.avaloniaui.net/docs/basics/user-interface/building-ui/app-instance-and-lifecycle">
/// Application instance and lifetime
/// </see>
/// </summary>
public class App : Application
{

    /// <summary>
    /// Largest gap between two tray clicks that still counts as a double click; it is compared with
    /// _clickTimer's elapsed milliseconds.
    /// </summary>
    private const long DoubleClickThresholdMs = 500;
    /// <summary>
    /// Started by a first tray click. Its running state and elapsed time decide whether the next
    /// click is a double click.
    /// </summary>
    private Stopwatch _clickTimer = new Stopwatch();

    /// <summary>
    /// JSON record written by SaveMandatoryUpdateInfo and read by HasShownMandatoryUpdateToday. A
    /// field missing from the file keeps its empty default instead of becoming null.
    /// </summary>
    private class UpdateSettingsData
    {
        /// <summary>
        /// Written as yyyy-MM-dd and read back with DateTime.TryParse.
        /// </summary>
        public string Date { get; set; } = "";
        public string Version { get; set; } = "";
    }
    
    /// <summary>
    /// App DI collection
    /// </summary>
    public static MyServiceProvider ServiceProvider { get; private set; } = new MyServiceProvider();
    public static NFCMP02ServiceProvider NFCMP02ServiceProvider { get; private set; } = new NFCMP02ServiceProvider();
    public static FloorLampServiceProvider FloorLampServiceProvider { get; private set; } = new FloorLampServiceProvider();
    /// <summary>
    /// Init
    /// </summary>
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);

        // Reports exceptions from any thread that nothing else caught; the handler only logs and
        // shows them.
        AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
    }

    private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        // ExceptionObject is typed as object, so a thrown value that is not an Exception is
        // ignored here.
        if (e.ExceptionObject is Exception ex)
        {
            HandleException(ex, "非 UI 线程异常");
        }
    }

    private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
    {
        HandleException(e.Exception, "未观察到的 Task 异常");
        e.SetObserved(); // 防止程序崩溃
    }

    private void HandleException(Exception ex, string exceptionType)
    {
        // 生成日志信息
        string errorLog = $"【{DateTime.Now:yyyy-MM-dd HH:mm:ss}】{exceptionType}：\n{ex.Message}\n堆栈跟踪：{ex.StackTrace}";
        // The log entry holds a timestamp, the category label passed in, the message and the stack
        // trace; the dialog below shows only the message.
        Console.WriteLine(errorLog);
        // Posted to the UI thread because this can run off it during a crash path; the dialog is
        // started there and left to run.
        Dispatcher.UIThread.Post(() =>
        {
            var dialogMessage = MessageBoxManager.GetMessageBoxStandard(
                "Error", ex.Message, ButtonEnum.Ok, Icon.Error, WindowStartupLocation.CenterScreen);
            _ = dialogMessage.ShowAsync();
        });
    }



    /// <summary>
    /// 主窗体的引用
    /// </summary>
    public static NORMEMEX.Views.MainWindow MainWindowInstance = null;

    #region NOTIFY ITEMS开源改版（使用SVG图片或WPF图标代替PNG）


    /// <summary>
    /// 显示主窗体菜单项点击事件处理
    /// </summary>
    /// <param name="sender">事件源</param>
    /// <param name="e">参数</param>
    public void OnShowMainWindowClicked(object sender, EventArgs e)
    {
        ShowMainWindow();         
    }

    public void OnShowDALIMonitor(object sender, System.EventArgs e)
    {
        // Reuses the monitor window held by the resolved view model, so later clicks show that
        // same window again.
        var viewmodel=App.ServiceProvider.GetService<MainWindowViewModel>();
        var monitorWindow = viewmodel.DALIMonitorWindow;
        // Topmost is set before Show and Activate and cleared after, which brings the window to
        // the front once without keeping it above other windows.
        monitorWindow.Topmost = true;
        monitorWindow.Show();
        monitorWindow.Activate();
        monitorWindow.Topmost = false; 
    }


    /// <summary>
    /// 退出程序菜单项点击事件处理
    /// </summary>
    /// <param name="sender">事件源</param>
    /// <param name="e">事件消息</param>
    public void OnExitApp(object sender, EventArgs e)
    {
        // Shutdown is only reachable with a classic desktop lifetime; under any other lifetime
        // this handler does nothing.
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime)
        {
            lifetime.Shutdown();
        }                
    }


    /// <summary>
    /// 关于菜单项点击事件处理
    /// </summary>
    /// <param name="sender">事件源</param>
    /// <param name="e">事件消息</param>
    public void OnAbout(object sender, EventArgs e)
    {
        // Becomes 0 when there is no main window or no platform handle, and then no About box is
        // shown.
        var hwnd = MainWindowInstance?.TryGetPlatformHandle()?.Handle??0; 

        if (hwnd != 0)
            Win32NativeAPI.MessageBox(hwnd, $"{AppConfig.APP_Name} v{AppConfig.APP_VERSION}", "About", 0x00000000);
    }

    /// <summary>
    /// 托盘图标左单击事件方法
    /// </summary>
    /// <param name="sender">事件源</param>
    /// <param name="e">参数</param>
    public void OnTrayIconClicked(object sender, EventArgs e)
    {
        // Example: a click at 0 ms starts the timer. A click at 300 ms is under 500, so it is a
        // double click and the timer is reset. A click at 700 ms would restart the timer and count
        // as a new single click. A click after a double click finds the timer stopped and is
        // always a single click.
        if (_clickTimer.IsRunning && _clickTimer.ElapsedMilliseconds < DoubleClickThresholdMs)
        {
            // 第二次点击在阈值内
            _clickTimer.Stop();
            _clickTimer.Reset();
            HandleTrayIconDoubleClick(sender);
        }
        else
        {
            // 第一次点击或超出阈值
            _clickTimer.Restart();
            HandleTrayIconSingleClick();
        }
    }

    /// <summary>
    /// 单击托盘图标方法
    /// </summary>
    private void HandleTrayIconSingleClick()
    {
    }

    /// <summary>
    /// 双击托盘图标方法
    /// </summary>
    /// <param name="sender">事件源</param>
    private void HandleTrayIconDoubleClick(object sender)
    {
        ShowMainWindow();
    }




    /// <summary>
    /// 显示主窗体方法
    /// </summary>
    private void ShowMainWindow()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime)
        {
            // If the lifetime has no main window, the instance created at startup is set back
            // before it is shown.
            if (lifetime.MainWindow == null)
            {
                lifetime.MainWindow = MainWindowInstance;
            }
            // Same Topmost toggle as the monitor window: the window comes to the front once but is
            // not pinned there.
            lifetime.MainWindow.Topmost = true;
            lifetime.MainWindow.Show();
            lifetime.MainWindow.Activate();
            lifetime.MainWindow.Topmost = false; 
        }
    }


    /// <summary>
    /// 窗口消息处理，添加自定义消息置顶主窗口
    /// </summary>
    /// <param name="hwnd">句柄</param>
    /// <param name="msgUint">窗体消息</param>
    /// <param name="wParam">参数1</param>
    /// <param name="lParam">参数2</param>
    /// <param name="handled">是否已处理</param>
    /// <returns>PTR</returns>
    private IntPtr WndProc(IntPtr hwnd, uint msgUint, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        // 如果接收到自定义消息，将主窗口置顶
        if (msgUint == Win32NativeAPI.WM_SHOWME)
        {
            ShowMainWindow();
        }
        else if (msgUint == Win32NativeAPI.WM_CLOSE_MAIN_WINDOW)
        {
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime)
            {
                lifetime.Shutdown();
            }
        }

        // Always returns zero and never sets handled, so these messages are not marked as
        // consumed.
        return IntPtr.Zero;
    }

    #endregion

    /// <summary>
    /// 框架初始化完成事件处理方法
    /// </summary>
    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {

            // The window's DataContext is the MainWindowViewModel resolved from the shared
            // provider when the window is created.
            MainWindowInstance = new MainWindow
                {
                    DataContext = App.ServiceProvider.GetService<MainWindowViewModel>(),
                };

            // Sends this window's native messages to WndProc, which is how WM_SHOWME and
            // WM_CLOSE_MAIN_WINDOW are received.
            Win32Properties.AddWndProcHookCallback(MainWindowInstance, WndProc);

            desktop.MainWindow = MainWindowInstance;

            // On exit, the NFC, DALI and COM device singletons are destroyed first, then the
            // memory layout mapping held by ProgramInitializer.
            desktop.Exit += (_, _) =>
            {
                NFCDevice.Instance.Destroy();
                DALIDevice.Instance.Destroy();
                COMDevice.Instance.Destroy();

                App.ServiceProvider.GetService<ProgramInitializer>().MemLayoutMappingInstance.Destroy();
            };
            // The task is not awaited, so startup goes on and the window opens while the check
            // runs; the method's own catch absorbs its errors.
            InitializeAndShowUpdatePopupAsync();
        }

        base.OnFrameworkInitializationCompleted();
    }

    private async Task InitializeAndShowUpdatePopupAsync()
    {
        try
        {
            // 等待主窗口渲染完成（确保 ViewModel 已挂载）
            await Task.Delay(500);

            string currentVersion = GetCurrentAppVersion();
            var announcement = await AnnouncementService.Instance.FetchAnnouncementAsync(currentVersion);
            var holiday = NORMEMEX.Services.HolidayService.Instance.CheckTodayHoliday();

            // An update needs a non-null announcement with HasUpdate set, and a LatestVersion that
            // IsNewVersionAvailable judges newer than the current version.
            bool hasUpdate = (announcement != null && announcement.HasUpdate && AnnouncementService.Instance.IsNewVersionAvailable(currentVersion, announcement.LatestVersion));

            // ====== 核心赋值步骤：将数据塞给底部按钮区绑定的 ViewModel ======
            if (hasUpdate && announcement != null)
            {
                var vm =  ServiceProvider.GetService<MainWindowViewModel>();
                // The bottom button area shows the news from these properties; the holiday values
                // are copied too, so one area carries both.
                if (vm != null)
                {
                    vm.HasNews = true;
                    vm.IsMandatoryUpdate = announcement.IsMandatory;
                    vm.LatestVersion = announcement.LatestVersion;
                    vm.UpdateContent = announcement.UpdateContent;
                    vm.HolidayGreeting = holiday?.Greeting; // 同步节日文案
                    vm.CurrentVersion = currentVersion;
                    vm.HolidayImagePath = holiday?.Name;
                    vm.NewsTitle = announcement.Title;

                    // 如果是强制更新且没更新过，我们依然用带交互的“模态弹窗”卡死用户的操作（这也是强制更新的标准行为）
                    if (announcement.IsMandatory)
                    {
                        // The modal popup is skipped if the local record shows this same version
                        // was already shown today.
                        if (!HasShownMandatoryUpdateToday(announcement.LatestVersion))
                        {
                            var popup = new UpdatePopupWindow(
                                currentVersion,
                                announcement.LatestVersion,
                                announcement.UpdateContent,
                                holiday?.Name,
                                holiday?.Greeting,
                                announcement.Title
                            );
                            // ShowDialog waits until the popup closes, so the record is saved only
                            // after the user dismisses it; an error on the way lands in the silent
                            // catch and nothing is saved.
                            await popup.ShowDialog(MainWindowInstance);
                            SaveMandatoryUpdateInfo(announcement.LatestVersion);
                        }
                    }
                    // 如果是普通更新，无需弹窗，由底部按钮区提示
                }
            }
            // 兜底情况：连版本更新都没有，但是今天是节假日 -> 弹出节日弹窗
            else if (holiday != null && !hasUpdate)
            {
                // The holiday-only popup passes the current version as both versions, with empty
                // content and no title.
                var popup = new UpdatePopupWindow(
                    currentVersion,
                    currentVersion,
                    "",
                    holiday.Name,
                    holiday.Greeting,
                    null
                );
                await popup.ShowDialog(MainWindowInstance);
            }
        }
        catch
        {
            // 静默失败便于程序直接启动
        }
    }

    /// <summary>
    /// 获取当前版本方法
    /// </summary>
    private string GetCurrentAppVersion()
    {
        try
        {
            return ApplicationInfo.GetCustomizeInfo().AppVersion;
        }
        catch { }
        return "1.0.0.0";
    }

    /// <summary>
    /// 获取记录文件存放路径的方法
    /// </summary>
    private string GetUpdateSettingsPath()
    {
        // 存在用户数据目录下
        string folder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "IXRENO", "IXRENO Toolbox"
        );
        // Creates the folder, including missing parents, before any read or write so the file path
        // is valid.
        if (!Directory.Exists(folder))
            Directory.CreateDirectory(folder);

        return Path.Combine(folder, "update_settings.json");
    }

    /// <summary>
    /// 判断当日是否已显示过该版本的强制更新弹窗
    /// </summary>
    private bool HasShownMandatoryUpdateToday(string serverVersion)
    {
        string filePath = GetUpdateSettingsPath();
        // No record file means the popup has never been shown.
        if (!File.Exists(filePath)) return false;

        try
        {
            string json = File.ReadAllText(filePath);
            var data = JsonSerializer.Deserialize<UpdateSettingsData>(json);
            // Example: a stored Date equal to today with Version 2.1.0, against a server version
            // of 2.1.0, returns true. A different version or an earlier day returns false, so the
            // popup shows again.
            if (data != null && DateTime.TryParse(data.Date, out DateTime lastDate))
            {
                // 今天日期匹配 且 记录的版本和当前版本一致
                if (lastDate.Date == DateTime.Today && data.Version == serverVersion)
                {
                    return true;
                }
            }
        }
        catch { }
        // A failed read or parse also counts as not shown, so a damaged file makes the popup show
        // again.
        return false;
    }

    /// <summary>
    /// 将强制更新信息记录到本地
    /// </summary>
    private void SaveMandatoryUpdateInfo(string version)
    {
        // Overwrites the file with one record, so only the last version and day are kept.
        var data = new UpdateSettingsData
        {
            Date = DateTime.Today.ToString("yyyy-MM-dd"),
            Version = version
        };
        string json = JsonSerializer.Serialize(data);
        File.WriteAllText(GetUpdateSettingsPath(), json);
    }

}
