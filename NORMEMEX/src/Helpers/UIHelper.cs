/*
 * Shows a standard message box from any thread by posting the work to the Avalonia UI thread. The
 * box is centered on screen and shown modally over wnd. After it closes, the callback receives the
 * clicked button, still on the UI thread, and the returned task tracks that work.
 */
using System;
using Avalonia.Controls;
using Avalonia.Threading;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using System.Threading.Tasks;

namespace NORMEMEX.Helpers
{
    public class UIHelper
    {
        /// <summary>
        /// 异步弹出消息框（支持主窗口子线程调用）
        /// </summary>
        public static Task ShowDialogAsyncInUI(string title, string message, Window wnd,
                                Icon icon = Icon.None, ButtonEnum button = ButtonEnum.Ok,
                                Action<ButtonResult>? callback = null)
        {
            return Dispatcher.UIThread.InvokeAsync(async () =>
            {
                // 创建屏幕居中的消息框
                var dialog = MessageBoxManager.GetMessageBoxStandard(
                    title: title,
                    text: message,
                    @enum: button,
                    icon: icon,
                    windowStartupLocation: WindowStartupLocation.CenterScreen 
                );

                // 以模态方式显示在指定窗口上
                var result = await dialog.ShowWindowDialogAsync(wnd);

                // 执行回调
                callback?.Invoke(result);
            });
        }
    }
}
