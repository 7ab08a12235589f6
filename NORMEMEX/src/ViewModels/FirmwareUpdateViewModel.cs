/*
 * Downloads a firmware image, decides whether the connected device should be offered it, and
 * streams it to the device through the update protocol while exposing progress and state as
 * reactive properties. HasNewVersion decides whether an update is offered and sets Version and
 * CanUpdate. StartUpdate then parses Version, downloads the image and hands it to
 * StartFirmwareUpdate. StartFirmwareUpdate runs an init handshake, sends each 240-byte block as a
 * start command, 48-byte fragments through SendFragments and a push, and then commits the image.
 * The long-running methods share one cancellation source, which StopLoopTask cancels and replaces
 * under _ctsLock.
 */
using System;
using System.Diagnostics;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls;
using NORMEMEX.Configs;
using NORMEMEX.Common.Protocols;
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.Helpers;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels
{
    public class FirmwareUpdateViewModel : ViewModelBase
    {
        /// <summary>
        /// Guards reads and replacement of cts, so a method takes its token from a source that
        /// StopLoopTask is not swapping at the same moment.
        /// </summary>
        private readonly object _ctsLock = new object();

        // 升级包版本号
        [Reactive]
        public string Version { get; set; }
        // 是否可以进行升级
        [Reactive]
        public bool CanUpdate { get; set; }
        // 进度条最大值
        [Reactive]
        public int ProgressMaximum { get; set; }
        // 进度条值
        [Reactive]
        public int ProgressValue { get; set; }
        // 是否正在升级
        [Reactive]
        public bool IsUpdating { get; set; }
        // 是否正在下载升级包
        [Reactive]
        public bool IsDownloadingFile { get; set; }
        public ReactiveCommand<Unit, Unit> StartUpdateCommand { get; set; }
        public ReactiveCommand<Unit, Unit> IngoreUpdateCommand { get; set; }

        /// <summary>
        /// Shared cancellation source. Methods copy it under _ctsLock before reading its token, and
        /// StopLoopTask replaces it, so an operation already holding a token keeps the token of the
        /// source it started with.
        /// </summary>
        public CancellationTokenSource cts { get; set; }
        /// <summary>
        /// Window hosting this view model. StartUpdate hides it after a successful update; after a
        /// failed one, it stays visible only while the device is connected.
        /// </summary>
        public Window View { get; set; }

        public FirmwareUpdateViewModel()
        {
            cts = new CancellationTokenSource();
            StartUpdateCommand = ReactiveCommand.CreateFromTask(StartUpdate);
            IngoreUpdateCommand = ReactiveCommand.Create(IngoreUpdate);
        }
        
        public async Task StartUpdate()
        {
            if (HIDDeviceHandler.Instance.IsDeviceConnected)
            {
                // Version is copied once, so the whole update uses one value even if HasNewVersion
                // assigns a new one meanwhile.
                string version = this.Version;
                if (version is not null)
                {
                    try
                    {
                        // "1.2" splits into major 1 and minor 2, and any further parts are
                        // ignored. A version with no dot, a non-numeric part or a part above 255
                        // throws here, and the catch below shows the exception message instead of
                        // starting the download.
                        string[] versionParts = version.Split('.');
                        byte major = Convert.ToByte(versionParts[0]);
                        byte minor = Convert.ToByte(versionParts[1]);
                        // IsDownloadingFile is true only during the download; the catch clears it
                        // again if the download throws.
                        this.IsDownloadingFile = true;
                        byte[] data =
                            await HttpHelper.Instance
                                .DownloadAndParseHexAsync();
                        this.IsDownloadingFile = false;
                        // A null or empty image leaves nothing to flash, so the user gets an error
                        // and the update state is left as it was.
                        if (data is {Length: > 0})
                        {
                            this.IsUpdating = true;
                            // Block-start addresses begin at 0 and push addresses at 0x080FD000,
                            // and both are advanced by each block's offset.
                            bool result = await StartFirmwareUpdate(data, major, minor, 0x00000000, 0x080FD000);
                            if (result)
                            {
                                // The new major.minor is recorded only after the device accepted
                                // the commit; then the UI state is reset and the window hidden.
                                AppConfig.WriteAppVersion($"{major}.{minor}");
                                await MessageBoxManager.GetMessageBoxStandard("Success", "Updated successfully",
                                    ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Success,
                                    Avalonia.Controls.WindowStartupLocation.CenterScreen).ShowAsync();
                                this.IsUpdating = false;
                                this.CanUpdate = false;
                                this.View.IsVisible = false;
                            }
                            else
                            {
                                // On failure the progress bar is reset, and the update stays
                                // offered only while the device is still connected.
                                this.IsUpdating = false;
                                this.ProgressValue = 0;
                                this.CanUpdate = HIDDeviceHandler.Instance.IsDeviceConnected;
                                this.View.IsVisible = HIDDeviceHandler.Instance.IsDeviceConnected;
                            }
                        }
                        else
                        {
                            await MessageBoxManager.GetMessageBoxStandard("Error", "Cannot find firmware file in the service",
                                ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error,
                                Avalonia.Controls.WindowStartupLocation.CenterScreen).ShowAsync();
                        }
                    }
                    catch (Exception e)
                    {
                        this.IsDownloadingFile = false;
                        await MessageBoxManager.GetMessageBoxStandard("Error", e.Message,
                            ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error,
                            Avalonia.Controls.WindowStartupLocation.CenterScreen).ShowAsync();
                    }
                }
            }
            else
            {
                // Without a device nothing is attempted, and the update stays marked as available.
                this.CanUpdate = true;
                this.IsUpdating = false;
            }
        }

        /// <summary>
        /// Stores the offered version through the same call used after a successful update. Nothing
        /// is stored when no version was offered.
        /// </summary>
        public void IngoreUpdate()
        {
            string version = this.Version; 
            if(version is not null)
                AppConfig.WriteAppVersion(version);
        }

        /// <summary>
        /// Returns true when the update should be offered, setting Version and CanUpdate as a side
        /// effect. In firmware-update test mode it returns false without checking, and it returns
        /// false whenever an exception escapes the check.
        /// </summary>
        public async Task<bool> HasNewVersion()
        {
            if (AppConfig.IsTestFirmwareUpdate)
            {
                return false;
            }
            CancellationTokenSource currentCts;
            lock (_ctsLock) 
            {
                currentCts = cts;
            }
            CancellationToken token = currentCts.Token;
            // The check runs on a thread-pool thread. The token only keeps it from starting if
            // cancellation was already requested, because the body never checks the token.
            return await Task.Run(async () =>
            {
                try
                {
                    if (HIDDeviceHandler.Instance.IsDeviceConnected)
                    {
                        string serviceVersion = await HttpHelper.GetFirmwareVersionAsync();
                        if (serviceVersion is null || string.IsNullOrEmpty(serviceVersion))
                        {
                            await MessageBoxManager.GetMessageBoxStandard("Error", "Getting service version failed",
                                ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error,
                                Avalonia.Controls.WindowStartupLocation.CenterScreen).ShowAsync();
                            return false;
                        }

                        // An update is offered only when the service version differs both from the
                        // major.minor read from the device and from the stored ignored version.
                        // For example, device 1.2, service 1.3 and ignored 1.3 give no offer.
                        string localVersion = AppConfig.GetIngoredVersion();
                        var (firmwareMajor, firmwareMinor) = MP02UpdateProtocol.Instance.Init();
                        string firmwareVersion = $"{firmwareMajor}.{firmwareMinor}";

                        if (firmwareVersion != serviceVersion && serviceVersion != localVersion)
                        {
                            this.Version = serviceVersion;
                            this.CanUpdate = true;
                            return true;
                        }
                    }

                    // Reached when no device is connected or the versions did not call for an
                    // update. If the flag that StartFirmwareUpdate sets during its init handshake
                    // is still set, the update is offered anyway.
                    if (AppConfig.IsFirmwareUpdateInit)
                    {
                        this.CanUpdate = true;
                        return true;
                    }

                    this.CanUpdate = false;
                    return false;
                }
                catch (Exception _)
                {
                    return false;
                }
            }, token);
        }

        /// <summary>
        /// Runs the whole transfer and returns true only when the device accepts the final commit.
        /// Every failure shows its own message box and returns false, so the caller only has to
        /// reset state.
        /// </summary>
        private async Task<bool> StartFirmwareUpdate(byte[]firmwareData, byte targetMajor, byte targetMinor, uint startAddr, uint pushStartAddr)
        {
            try
            {
                this.ProgressValue = 0;
                // The block count rounds up. A 1000-byte image gives 1000 / 240 = 4 with 40 bytes
                // left over, so 5 blocks, the last one 40 bytes long at offset 960.
                ushort totalBlocks = (ushort)(firmwareData.Length / 240);
                if (firmwareData.Length % 240 != 0) totalBlocks++;
                this.ProgressMaximum = totalBlocks;

                // 获取取消令牌
                CancellationTokenSource currentCts;
                lock (_ctsLock) 
                {
                    currentCts = cts;
                }
                CancellationToken token = currentCts.Token;

                // 使用线程安全的方式发送命令
                bool initSuccess = await Task.Run(async () =>
                {
                    // Makes up to 20 init attempts, with a 1 s pause after each failure. The flag
                    // is set before every attempt and cleared on success or after the last
                    // failure; HasNewVersion treats a set flag as an update to offer.
                    for (int retry = 0; retry < 20; retry++)
                    {
                        bool success = false;
                        // The protocol reports its result through a callback, and a fresh
                        // TaskCompletionSource per attempt turns that callback into an awaitable
                        // result.
                        var tcs = new TaskCompletionSource<bool>();
                        AppConfig.IsFirmwareUpdateInit = true;
                        MP02UpdateProtocol.Instance.VendorFwUpdateInit(targetMajor, targetMinor, totalBlocks, result =>
                        {
                            tcs.SetResult(result);
                        });

                        success = await tcs.Task;
                        if (success)
                        {
                            AppConfig.IsFirmwareUpdateInit = false;
                            return true;
                        }
                        await Task.Delay(1000);
                        Debug.WriteLine($"VendorFwUpdateInit 重试第 {retry + 1} 次");
                    }
                    AppConfig.IsFirmwareUpdateInit = false;
                    return false;
                }, token);

                if (!initSuccess)
                {
                    await MessageBoxManager.GetMessageBoxStandard("Error", "Init firmware update failed, aborting process",
                        ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error,
                        Avalonia.Controls.WindowStartupLocation.CenterScreen).ShowAsync();
                    return false;
                }

                // Fixed 2 s pause between a successful init and the first block.
                await Task.Delay(2000);

                bool allSuccess = true;
                try
                {
                    for (ushort i = 0; i < totalBlocks; i++)
                    {
                        // For block 2 the offset is 480, so the push address is 0x080FD000 + 480 =
                        // 0x080FD1E0, and the size is the smaller of 240 and the bytes remaining.
                        uint offset = (uint)(i * 240);
                        int size = Math.Min(240, firmwareData.Length - (int)offset);
                        byte[] blockData = new byte[size];
                        Array.Copy(firmwareData, offset, blockData, 0, size);

                        // 检查取消
                        token.ThrowIfCancellationRequested();

                        // 发送块开始命令
                        bool startSuccess = await Task.Run(async () =>
                        {
                            // The block start is retried like init: up to 20 tries, 1 s apart.
                            for (int retry = 0; retry < 20; retry++)
                            {
                                bool success = false;
                                var tcs = new TaskCompletionSource<bool>();
                                MP02UpdateProtocol.Instance.VendorFwBlockStart(startAddr + offset, i, (ushort)size, result =>
                                {
                                    tcs.SetResult(result);
                                });

                                success = await tcs.Task;
                                if (success)
                                {
                                    return true;
                                }
                                await Task.Delay(1000);
                                Debug.WriteLine($"VendorFwBlockStart 重试第 {retry + 1} 次");
                            }
                            return false;
                        }, token);
                        if(!startSuccess)
                        {
                            allSuccess = false;
                            break;
                        }
                        
                        // 检查取消
                        token.ThrowIfCancellationRequested();

                        // 发送分片数据（异步方法）
                        bool fragmentSuccess = await SendFragments(blockData);
                        
                        // A failing start, fragment or push stops the loop, and the commit is then
                        // skipped.
                        if (!fragmentSuccess)
                        {
                            allSuccess = false;
                            break;
                        }

                        // 推送块命令
                        bool pushSuccess = await Task.Run(async () =>
                        {
                            var tcs = new TaskCompletionSource<bool>();
                            // The push is sent once, carrying the whole block, with no retry.
                            // TrySetResult keeps a second callback invocation from throwing.
                            MP02UpdateProtocol.Instance.VendorFwBlockPush(pushStartAddr + offset, i, (ushort)size, blockData, result =>
                            {
                                tcs.TrySetResult(result); // 使用 TrySetResult 避免重复设置
                            });
                            return await tcs.Task;
                        }, token);

                        
                        if(!pushSuccess)
                        {
                            allSuccess = false;
                            break;
                        }

                        // Progress counts completed blocks. A disconnect noticed after a push ends
                        // the update without a commit.
                        if (HIDDeviceHandler.Instance.IsDeviceConnected)
                        {
                            this.ProgressValue = i + 1;
                        }
                        else
                        {
                            await MessageBoxManager.GetMessageBoxStandard("Error", "Device disconnected during update",
                                ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error,
                                Avalonia.Controls.WindowStartupLocation.CenterScreen).ShowAsync();
                            return false;
                        }
                    }
                }
                catch (Exception e)
                {
                    await MessageBoxManager.GetMessageBoxStandard("Error", "Update aborted: Some blocks failed to transfer",
                        ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error,
                        Avalonia.Controls.WindowStartupLocation.CenterScreen).ShowAsync();
                    return false;
                }

                if (allSuccess)
                {
                    // The commit carries the version, block count and full image, and its callback
                    // result becomes the method's result. It runs without the cancellation token.
                    bool result = await Task.Run(() =>
                    {
                        var tcs = new TaskCompletionSource<bool>();
                        MP02UpdateProtocol.Instance.VendorFwUpdateCommit(targetMajor, targetMinor, totalBlocks, firmwareData, result =>
                        { 
                            tcs.SetResult(result);
                        });
                        return tcs.Task;
                    });
                    return result;
                }
                else
                {
                    await MessageBoxManager.GetMessageBoxStandard("Error", "Update aborted: Some blocks failed to transfer",
                        ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error,
                        Avalonia.Controls.WindowStartupLocation.CenterScreen).ShowAsync();
                    return false;
                }
            }
            catch (Exception e)
            {
                await MessageBoxManager.GetMessageBoxStandard("Error", e.Message,
                    ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error,
                    Avalonia.Controls.WindowStartupLocation.CenterScreen).ShowAsync();
                return false;
            }
        }
        
        /// <summary>
        /// Splits one block into 48-byte fragments: a 240-byte block gives 5 fragments of 48 bytes,
        /// and a 40-byte block gives one fragment of 40. Returns false on cancellation, disconnect,
        /// a rejected fragment or any exception, and true once every fragment has been accepted.
        /// </summary>
        private async Task<bool> SendFragments(byte[] blockData)
        {
            // 获取取消令牌
            CancellationTokenSource currentCts;
            lock (_ctsLock) 
            {
                currentCts = cts;
            }
            CancellationToken token = currentCts.Token;
            
            for (int i = 0; i < blockData.Length; i += 48)
            {
                try
                {
                    // 检查取消
                    token.ThrowIfCancellationRequested();
                    
                    int size = Math.Min(48, blockData.Length - i);
                    byte[] fragment = new byte[size];
                    Array.Copy(blockData, i, fragment, 0, size);

                    if (!HIDDeviceHandler.Instance.IsDeviceConnected)
                    {
                        return false;
                    }

                    // 使用异步操作
                    bool success = await MP02UpdateProtocol.Instance.VendorFwFragment(fragment, token);
                    if (!success) return false;
                }
                catch (Exception _)
                {
                    return false;
                }
            }
            
            return true;
        }

        /// <summary>
        /// Cancels whatever holds the current token, disposes the source and installs a new one, so
        /// later calls get an uncancelled token. Running operations keep their old token and stop
        /// at their next cancellation check.
        /// </summary>
        public void StopLoopTask()
        {
            lock (_ctsLock) 
            {
                if (cts is not null)
                {
                    // 取消当前正在执行的操作
                    if (!cts.IsCancellationRequested)
                    {
                        cts.Cancel(); // 请求取消
                    }

                    // 释放旧资源
                    cts.Dispose();
                }

                // 创建一个新的取消令牌源
                cts = new CancellationTokenSource();
            }
        }
    }
}
