/*
 * Drives a test-firmware upgrade of a device connected over HID. It fetches the target version
 * string from a service, downloads and parses a test hex image, and streams it to the device
 * through MP02UpdateProtocol. StartUpgradeCommand runs RunUpgrade, which flags the upgrade in
 * AppConfig; StartUpgrade then checks the connection, loads the version if needed, validates it as
 * major.minor and calls StartFirmwareUpdate. That method runs an init handshake, sends each
 * 240-byte block as a start, 48-byte fragments and a push, and then commits. ProgressValue counts
 * finished blocks against ProgressMaximum, and all steps share one cancellation source guarded by
 * _ctsLock.
 */
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.Common.Protocols;
using NORMEMEX.Configs;
using NORMEMEX.Helpers;
using MsBox.Avalonia;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Reactive;
using System.Diagnostics;

namespace NORMEMEX.ViewModels.Settings
{
    public class MP02UpgradeViewModel : ViewModelBase
    {
        /// <summary>
        /// Computed once at construction from the current day and month around a fixed middle part,
        /// so the expected value does not change while this instance lives.
        /// </summary>
        private readonly string _password = $"{DateTime.Now.Day}PASSWORD_PLACEHOLDER{DateTime.Now.Month}";
        [Reactive]
        public string ServiceVersion { get; set; }
        [Reactive]
        public string InputPassword { get; set; }
        /// <summary>
        /// Compared on each read; this property raises no change notification of its own.
        /// </summary>
        public bool IsRightPassword
        {
            get { return InputPassword == _password; }
        }
        [Reactive]
        public bool IsUpgrading { get; set; }
        [Reactive]
        public int ProgressValue { get; set; }
        [Reactive]
        public int ProgressMaximum { get; set; }
        public ReactiveCommand<Unit, Unit> ConfirmPasswordCommand { get; set; }
        public ReactiveCommand<Unit, Unit> StartUpgradeCommand { get; set; }

        public MP02UpgradeViewModel()
        {
            cts = new System.Threading.CancellationTokenSource();
            ConfirmPasswordCommand = ReactiveCommand.CreateFromTask(ConfirmPassword);
            StartUpgradeCommand = ReactiveCommand.CreateFromTask(RunUpgrade);
        }

        //获取版本号
        public async Task GetVersion()
        {
            if (HIDDeviceHandler.Instance.IsDeviceConnected)
            {
                string version = await HttpHelper.GetFirmwareTestVersionAsync();
                if (version == null || string.IsNullOrEmpty(version))
                {
                    await MessageBoxManager.GetMessageBoxStandard("Error", "Getting service version failed", MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, Avalonia.Controls.WindowStartupLocation.CenterOwner).ShowAsync();
                }
                else
                {
                    this.ServiceVersion = version;
                }
            }
        }

        //确认密码
        private async Task ConfirmPassword()
        {
            // Only reports a wrong password in a message box; it sets no state.
            if (!IsRightPassword)
            {
                await MessageBoxManager.GetMessageBoxStandard("Error", "Incorrect password", MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, Avalonia.Controls.WindowStartupLocation.CenterOwner).ShowAsync();
            }
        }

        private async Task RunUpgrade()
        {
            // IsUpgrading is cleared and ProgressValue reset after StartUpgrade returns normally,
            // whether the upgrade succeeded or not.
            IsUpgrading = true;
            AppConfig.IsTestFirmwareUpdate = true;
            await StartUpgrade();
            IsUpgrading = false;
            ProgressValue = 0;
        }
        //开始升级
        private async Task StartUpgrade()
        {
            if (HIDDeviceHandler.Instance.IsDeviceConnected)
            {
                if (string.IsNullOrEmpty(ServiceVersion))
                {
                    await GetVersion();
                }
                // The version must be exactly two dot-separated parts that each fit a byte: "3.12"
                // gives major 3 and minor 12, while "3.12.1" or "300.1" is rejected, as is a null
                // version, which becomes a single empty part.
                var parts = (ServiceVersion ?? string.Empty).Split('.');
                if (parts.Length != 2 || !byte.TryParse(parts[0], out byte major) || !byte.TryParse(parts[1], out byte minor))
                {
                    await MessageBoxManager.GetMessageBoxStandard("Error", "Invalid version info", MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, Avalonia.Controls.WindowStartupLocation.CenterOwner).ShowAsync();
                    return;
                }
                // The image is downloaded only once the version has parsed; a null or empty result
                // ends with an error box.
                byte[] data = await HttpHelper.Instance.DownloadAndParseTestHexAsync();
                if (data != null && data.Length > 0)
                {
                    bool success = await StartFirmwareUpdate(data, major, minor);
                    // Only success is reported here; the error boxes for failed steps come from
                    // StartFirmwareUpdate, and a commit that returns false shows none.
                    if (success)
                    {
                        await MessageBoxManager.GetMessageBoxStandard("Success", "Updated successfully", MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Success, Avalonia.Controls.WindowStartupLocation.CenterOwner).ShowAsync();
                    }
                }
                else
                {
                    await MessageBoxManager.GetMessageBoxStandard("Error", "Cannot find firmware file in the service", MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, Avalonia.Controls.WindowStartupLocation.CenterOwner).ShowAsync();
                }
            }
            else
            {
                await MessageBoxManager.GetMessageBoxStandard("Notice", "Please check the MP02's connection state", MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Info, Avalonia.Controls.WindowStartupLocation.CenterOwner).ShowAsync();
            }
        }

        public System.Threading.CancellationTokenSource cts { get; set; }
        private readonly object _ctsLock = new object();
        /// <summary>
        /// Returns true only if init, every block and the final commit all report success. Block i
        /// is started at startAddr + i * 240 and pushed at pushStartAddr + i * 240, with its index
        /// and length passed along.
        /// </summary>
        private async Task<bool> StartFirmwareUpdate(byte[] firmwareData, byte targetMajor, byte targetMinor, uint startAddr = 0x000000, uint pushStartAddr = 0x08003800)
        {
            try
            {
                ProgressValue = 0;
                // The block count rounds up: 1000 bytes give 1000 / 240 = 4 full blocks plus a
                // 40-byte remainder, so totalblock is 5.
                ushort totalblock = (ushort)(firmwareData.Length / 240);
                if(firmwareData.Length % 240>0) totalblock++;
                ProgressMaximum = totalblock;
                System.Threading.CancellationTokenSource currentCts;
                // The source is read under _ctsLock once, so every step of this run observes the
                // same token.
                lock (_ctsLock)
                {
                    currentCts = cts;
                }
                var token = currentCts.Token;
                // The token only stops Task.Run from starting if it is already cancelled; the
                // retry loop inside does not check it.
                bool initSuccess = await Task.Run(async () =>
                {
                    for (int i = 0; i < 5; i++)
                    {
                        var tcs = new TaskCompletionSource<bool>();

                        // IsFirmwareUpdateInit stays true for the whole attempt and is cleared
                        // both on success and after the fifth failure.
                        AppConfig.IsFirmwareUpdateInit = true;
                        MP02UpdateProtocol.Instance.VendorFwUpdateInit(targetMajor, targetMinor, totalblock, result => tcs.SetResult(result));

                        // Each attempt waits for the protocol callback to complete tcs before
                        // deciding, then pauses one second before retrying.
                        bool result = await tcs.Task;

                        if (result) {

                            AppConfig.IsFirmwareUpdateInit = false;
                            return true;
                        }   // break early on success

                        await Task.Delay(1000);
                        System.Diagnostics.Debug.WriteLine($"VendorFwUpdateInit 重试第 {i + 1} 次");
                    }
                    AppConfig.IsFirmwareUpdateInit = false;
                    return false; // all retries failed
                }, token);
                if(initSuccess ==false)
                {
                    await MessageBoxManager.GetMessageBoxStandard("Error", "Init firmware update failed, aborting process", MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, Avalonia.Controls.WindowStartupLocation.CenterOwner).ShowAsync();
                    return false;
                }
                // A fixed two-second wait separates a successful init from the first block.
                await Task.Delay(2000);
                bool allSuccess = true;

                try
                {
                    for (ushort i = 0; i < totalblock; i++)
                    {
                        // In the 1000-byte example, block 4 starts at offset 960 and its size is
                        // Math.Min(240, 40) = 40.
                        uint offset = (uint)(i * 240);
                        long size = Math.Min(240, firmwareData.Length - offset);

                        byte[] blockData = new byte[size];
                        Array.Copy(firmwareData, (long)offset, blockData, 0, size);
                        // A cancellation here throws OperationCanceledException, which the catch
                        // below turns into the generic transfer-failure message.
                        token.ThrowIfCancellationRequested();
                        bool startSuccess = await Task.Run(async () =>
                        {
                            // Block start gets up to ten attempts one second apart; if all ten
                            // fail, the loop stops and the commit is skipped.
                            for (int j = 0; j < 10; j++)
                            {
                                var tcs = new TaskCompletionSource<bool>();
        
                                MP02UpdateProtocol.Instance.VendorFwBlockStart(startAddr + offset, i, (ushort)size, result => tcs.SetResult(result));
        
                                bool result = await tcs.Task;

                                if(result)
                                    return true; 
        
                                await Task.Delay(1000);
                                System.Diagnostics.Debug.WriteLine($"VendorFwBlockStart 重试第 {j + 1} 次");
                            }
                            return false; // 全部重试失败
                        }, token);
                        if (startSuccess==false)
                        {
                            allSuccess = false;
                            break;
                        }

                        token.ThrowIfCancellationRequested();

                        // A full 240-byte block goes out as five 48-byte fragments; a 40-byte last
                        // block goes as one.
                        bool fragmentSuccess = await SendFragments( blockData);
                        if (fragmentSuccess==false)
                        {
                            allSuccess = false;
                            break;
                        }

                        bool pushSuccess = await Task.Run(async () =>
                        {
                            var tcs = new TaskCompletionSource<bool>();
                            // The push also passes the whole block, and TrySetResult ignores any
                            // callback after the first.
                            MP02UpdateProtocol.Instance.VendorFwBlockPush(pushStartAddr + offset, i, (ushort)size, blockData, (result) =>
                            {
                                tcs.TrySetResult(result); 
                            });

                            return await tcs.Task;
                        }, token);
                        if (!pushSuccess)
                        {
                            allSuccess = false;
                            break;
                        }

                        // Progress advances only while the device is still connected after the
                        // push; a disconnect returns false with its own message and no commit.
                        if (HIDDeviceHandler.Instance.IsDeviceConnected)
                        {
                            ProgressValue = i + 1;
                        }
                        else
                        {
                            await MessageBoxManager.GetMessageBoxStandard("Error", "Device disconnected during update", MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, Avalonia.Controls.WindowStartupLocation.CenterOwner).ShowAsync();
                            return false;
                        }
                    }
                }
                catch (Exception) 
                {
                    await MessageBoxManager.GetMessageBoxStandard("Error", "Update aborted: Some blocks failed to transfer", MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, Avalonia.Controls.WindowStartupLocation.CenterOwner).ShowAsync();
                    return false;
                }
                if (allSuccess)
                {
                    // Task.Run unwraps the returned tcs.Task, so success is the commit callback's
                    // result, which this method returns as it is.
                    bool success = await Task.Run(() =>
                    {
                        var tcs = new TaskCompletionSource<bool>();
                        MP02UpdateProtocol.Instance.VendorFwUpdateCommit(targetMajor, targetMinor, totalblock, firmwareData, (result) =>
                        {
                            tcs.TrySetResult(result);  
                        });

                        return tcs.Task;
                    });
                    return success;
                }
                else
                {
                    await MessageBoxManager.GetMessageBoxStandard("Error", "Update aborted: Some blocks failed to transfer", MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, Avalonia.Controls.WindowStartupLocation.CenterOwner).ShowAsync();
                    return false;
                }
            }
            catch (Exception ex)
            {
                await MessageBoxManager.GetMessageBoxStandard("Error", ex.Message, MsBox.Avalonia.Enums.ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, Avalonia.Controls.WindowStartupLocation.CenterOwner).ShowAsync();
                return false;
            }
        }

        /// <summary>
        /// Splits a block into 48-byte fragments and sends them in order, checking the shared token
        /// and the connection before each one. Any exception, a disconnect or a fragment reported
        /// as failed returns false, and the remaining fragments are not sent. A 240-byte block goes
        /// out at offsets 0, 48, 96, 144 and 192.
        /// </summary>
        private async Task<bool> SendFragments(byte[] blockData)
        {
            System.Threading.CancellationTokenSource currentCts;
            lock (_ctsLock)
            {
                currentCts = cts;
            }
            var token = currentCts.Token;
            for (int i = 0; i < blockData.Length; i += 48)
            {
                try
                {
                    token.ThrowIfCancellationRequested();

                    int size = Math.Min(48, blockData.Length - i);
                    byte[] fragment = new byte[size];
                    Array.Copy(blockData, i, fragment, 0, size);

                    if (!HIDDeviceHandler.Instance.IsDeviceConnected)
                    {
                        return false;
                    }
                 
                    bool success = await MP02UpdateProtocol.Instance.VendorFwFragment(fragment,token);
                    if (!success) return false;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
