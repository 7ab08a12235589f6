/*
 * Lets the user pick an Intel HEX firmware file and sends it to a two-wire device through a
 * connected MP02-USB adapter. UpgradeBtn_Click reads the file and derives device type, subtype and
 * firmware version from its name. It checks the product list, the adapter connection and the
 * adapter's firmware version, then calls StartFirmwareUpdate. That method calls the update
 * protocol in this order: one init, then for each 240-byte block a start, a series of fragments
 * from SendFragments and a push, and finally one commit. progressBar1 is shared between the two UI
 * methods, and AppConfig.IsFirmwareUpdateInit is raised only while an init attempt is running.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using NORMEMEX.Common.Protocols;
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.Configs;
using NORMEMEX.Helpers;
using NORMEMEX.ViewModels;
using NORMEMEX.ViewModels.TwoWire;
using Microsoft.Extensions.DependencyInjection;
using MsBox.Avalonia;
using System.Collections.Generic;
using System.Diagnostics;
using NORMEMEX.Common.Product;
using NORMEMEX.Common.Product.Items;

namespace NORMEMEX;

public partial class TwoWireInterfaceView : UserControl
{
    public TwoWireInterfaceView()
    {
        InitializeComponent();
        // GetService returns null when the view model is not registered, and then the type check
        // before the transfer skips the startup-page switch.
        this.DataContext = App.ServiceProvider.GetService<TwoWireInterfaceViewModel>();
    }

    /// <summary>
    /// Each validation failure below shows a message box and returns before anything is sent to the
    /// device, so the checks can be reordered without partial transfers.
    /// </summary>
    private async void UpgradeBtn_Click(object? sender, RoutedEventArgs e)
    {
        var topLevel = TopLevel.GetTopLevel(this);
        var storageProvider = topLevel!.StorageProvider;
        IReadOnlyList<IStorageFile> files = await storageProvider.OpenFilePickerAsync(new FilePickerOpenOptions()
        {
            Title = "Open Hex File",
            AllowMultiple = false,
            FileTypeFilter =
                [
                    new FilePickerFileType("Two-wire Upgrade")
                    {
                        Patterns = ["*.hex"]
                    }
                ],
        });
        if (files.Count >= 1)
        {
            await using var stream = await files[0].OpenReadAsync();
            using var streamReader = new StreamReader(stream);
            string fileContent = await streamReader.ReadToEndAsync();
            string fileName = files[0].Name;
            // Expected name shape is "type.subtype_vmajor.minor...", e.g. "12.3_v1.4.hex" splits
            // into ["12.3", "v1.4.hex"], giving typeInfo ["12", "3"] and versionInfo ["1", "4",
            // "hex"] after the leading 'v' is trimmed.
            string[] fileInfo = fileName.Split("_");
            if (fileInfo.Length < 2)
            {
                var box = MessageBoxManager
                    .GetMessageBoxStandard("Error", "Invalid file name!", MsBox.Avalonia.Enums.ButtonEnum.Ok,
                        MsBox.Avalonia.Enums.Icon.Error);
                await box.ShowAsync();
                return;
            }

            string[] typeInfo = fileInfo[0].Split('.');
            // The 'v' is trimmed before 'V', so "vV1.4" becomes "1.4" but "Vv1.4" keeps its 'v'
            // and later fails the integer parse.
            string[] versionInfo = fileInfo[1].TrimStart('v').TrimStart('V').Split('.');
            if (typeInfo.Length < 2)
            {
                var box = MessageBoxManager
                    .GetMessageBoxStandard("Error", "Invalid file name!", MsBox.Avalonia.Enums.ButtonEnum.Ok,
                        MsBox.Avalonia.Enums.Icon.Error);
                await box.ShowAsync();
                return;
            }

            if (versionInfo.Length < 2)
            {
                var box = MessageBoxManager
                    .GetMessageBoxStandard("Error", "Invalid file name!", MsBox.Avalonia.Enums.ButtonEnum.Ok,
                        MsBox.Avalonia.Enums.Icon.Error);
                await box.ShowAsync();
                return;
            }

            // Only the first two dot-separated parts are used, so "12.3.9_v1.4.hex" still resolves
            // to type 12, subtype 3.
            if (!int.TryParse(typeInfo[0], out int deviceType) || !int.TryParse(typeInfo[1], out int deviceSubtype))
            {
                var box = MessageBoxManager
                    .GetMessageBoxStandard("Error", "Invalid file name!", MsBox.Avalonia.Enums.ButtonEnum.Ok,
                        MsBox.Avalonia.Enums.Icon.Error);
                await box.ShowAsync();
                return;
            }

            ProductIdent? product = TwoWireProductList.GetProduct(deviceType, deviceSubtype);
            if (product == null)
            {
                var box = MessageBoxManager
                    .GetMessageBoxStandard("Error", "Unable to find product " + deviceType + "." + deviceSubtype,
                        MsBox.Avalonia.Enums.ButtonEnum.Ok,
                        MsBox.Avalonia.Enums.Icon.Error);
                await box.ShowAsync();
                return;
            }

            // The model name is shown as soon as the product is found, so it stays visible even
            // when the upgrade check below rejects the product.
            tbFwName.Text = "Firmware Name:  " + product.ProductModel;
            if (!product.CanUpgrade)
            {
                var box = MessageBoxManager
                    .GetMessageBoxStandard("Error", "Product does not support firmware upgrade", MsBox.Avalonia.Enums.ButtonEnum.Ok,
                        MsBox.Avalonia.Enums.Icon.Error);
                await box.ShowAsync();
                return;
            }

            // Intel HEX records each start with ':', so splitting on it and dropping empty strings
            // yields one record string per entry, line breaks still attached; an empty result from
            // ExtractPureCodeData is treated as a parse failure.
            List<string> ls = fileContent.Split(':').ToList().Where(x => !string.IsNullOrEmpty(x)).ToList();
            byte[] bts = HexHelper.ExtractPureCodeData(ls);
            if (bts.Length == 0)
            {
                var box = MessageBoxManager
                    .GetMessageBoxStandard("Error", "Failed to parse the driver upgrade file!", MsBox.Avalonia.Enums.ButtonEnum.Ok,
                        MsBox.Avalonia.Enums.Icon.Error);
                await box.ShowAsync();
                return;
            }

            if (!HIDDeviceHandler.Instance.IsDeviceConnected)
            {
                var box = MessageBoxManager
                    .GetMessageBoxStandard("Error", "MP02-USB Device not connected!", MsBox.Avalonia.Enums.ButtonEnum.Ok,
                        MsBox.Avalonia.Enums.Icon.Info);
                await box.ShowAsync();
                return;
            }


            // The adapter must report at least 3.8: 2.9 and 3.7 are rejected, 3.8 and 4.0 pass,
            // because the minor number is compared only when the majors are equal.
            const int targetMajor = 3;
            const int targetMinor = 8;
            bool isBefore38Version = false;
            IdentificationResponse identification = TwoWireProtocol.Instance.ReadIdentification();
            (byte firmwareMajor, byte firmwareMinor) = MP02UpdateProtocol.Instance.Init();
            if (firmwareMajor < targetMajor)
            {
                isBefore38Version = true;
            }
            else if (firmwareMajor == targetMajor)
            {
                isBefore38Version = firmwareMinor < targetMinor;
            }

            if (isBefore38Version)
            {
                var box = MessageBoxManager
                    .GetMessageBoxStandard("Error", $"Current MP02 version {firmwareMajor}.{firmwareMinor} cann't transfer data. \nPlease upgrade the MP02 first",
                        MsBox.Avalonia.Enums.ButtonEnum.Ok,
                        MsBox.Avalonia.Enums.Icon.Error);
                await box.ShowAsync();
                return;
            }

            // The version from the file name is checked only here, after the adapter has already
            // been queried, so a bad version name is reported after the connection checks.
            string mj = versionInfo[0];
            string mn = versionInfo[1];
            if (!int.TryParse(mj, out int major) || !int.TryParse(mn, out int minor))
            {
                var box = MessageBoxManager
                    .GetMessageBoxStandard("Error", "Invalid version name", MsBox.Avalonia.Enums.ButtonEnum.Ok,
                        MsBox.Avalonia.Enums.Icon.Error);
                await box.ShowAsync();
                return;
            }

            // The upper bound keeps both numbers within the range Convert.ToByte accepts in the
            // call below.
            if (major > 255 || minor > 255)
            {
                var box = MessageBoxManager
                    .GetMessageBoxStandard("Error", "Invalid version number", MsBox.Avalonia.Enums.ButtonEnum.Ok,
                        MsBox.Avalonia.Enums.Icon.Error);
                await box.ShowAsync();
                return;
            }

            var bus = this.DataContext;
            if (bus is TwoWireInterfaceViewModel vm)
            {
                if (!vm.ShowStartUpPage)
                {
                    vm.ShowStartUpPage = true;
                }
            }

            // Both address arguments use the same base; each block's address is this base plus its
            // byte offset.
            bool bo = await StartFirmwareUpdate(bts, Convert.ToByte(major), Convert.ToByte(minor), 0x08002000,
                0x08002000, Convert.ToByte(deviceType), Convert.ToByte(deviceSubtype));
            if (bo)
            {
                var box = MessageBoxManager
                    .GetMessageBoxStandard("Notice", $"{product.ProductModel} data transferred successfully.\nYou may now upgrade the driver via MP02's Driver Upgrade", MsBox.Avalonia.Enums.ButtonEnum.Ok,
                        MsBox.Avalonia.Enums.Icon.Success);
                await box.ShowAsync();
            }

            // Reached after every normal return from StartFirmwareUpdate, success or failure, so
            // the bar is always hidden and reset here.
            progressBar1.IsVisible = false;
            progressBar1.Value = 0;
        }
    }

    /// <summary>
    /// Returns true only when the final commit callback reports true; every failure path shows its
    /// own message and returns false.
    /// </summary>
    private async Task<bool> StartFirmwareUpdate(byte[] firmwareData, byte targetMajor, byte targetMinor,
        uint startAddr, uint pushStartAddr, byte type, byte subtype)
    {
        try
        {
            progressBar1.IsVisible = true;
            progressBar1.Value = 0;

            // Ceiling division into 240-byte blocks: 1000 bytes gives 4 full blocks plus 40 left,
            // so 5 blocks.
            ushort totalBlocks = (ushort)(firmwareData.Length / 240);
            if (firmwareData.Length % 240 != 0)
            {
                totalBlocks++;
            }

            progressBar1.Maximum = totalBlocks;

            // 273 blocks allow at most 65,520 bytes; Maximum is set before this check, so a
            // rejected file leaves the bar visible until the caller hides it.
            if (totalBlocks > 273)
            {
                await MessageBoxManager
                    .GetMessageBoxStandard("Error", "Firmware update file is too large", MsBox.Avalonia.Enums.ButtonEnum.Ok,
                        MsBox.Avalonia.Enums.Icon.Error)
                    .ShowAsync();
                return false;
            }

            // Up to three init attempts, waiting 1 s after each failure, including the last; the
            // callback is wrapped in a TaskCompletionSource so it can be awaited, and SetResult
            // throws if the same callback fires twice.
            bool initSuccess = await Task.Run(async () =>
            {
                for (int i = 0; i < 3; i++)
                {
                    var tcs = new TaskCompletionSource<bool>();
                    AppConfig.IsFirmwareUpdateInit = true;
                    TwoWireUpdateProtocol.Instance.VendorFwUpdateInit(targetMajor, targetMinor, totalBlocks, result =>
                    {
                        tcs.SetResult(result);
                    });

                    bool result = await tcs.Task;
                    if (result)
                    {
                        AppConfig.IsFirmwareUpdateInit = false;
                        return true;
                    }

                    await Task.Delay(1000);
                    Debug.WriteLine($"VendorFwUpdateInit 重试第 {i + 1} 次");
                }

                AppConfig.IsFirmwareUpdateInit = false;
                return false;
            });

            if (!initSuccess)
            {
                await MessageBoxManager.GetMessageBoxStandard("Error", "Please check that MP02 is in USB mode", MsBox.Avalonia.Enums.ButtonEnum.Ok,
                        MsBox.Avalonia.Enums.Icon.Error)
                    .ShowAsync();
                return false;
            }

            await Task.Delay(2000);

            bool allSuccess = true;
            try
            {
                for (ushort i = 0; i < totalBlocks; i++)
                {
                    // For a 1000-byte image, block 4 gets offset 960 and size Math.Min(240, 40) =
                    // 40, so only the final block can be short.
                    uint offset = i * 240u;
                    long size = Math.Min(240, firmwareData.Length - offset);
                    byte[] blockData = new byte[size];
                    Array.Copy(firmwareData, offset, blockData, 0, size);

                    // Block start is retried the same way as init, three attempts with 1 s pauses,
                    // using the block's address, index and length.
                    bool startSuccess = await Task.Run(async () =>
                    {
                        for (int j = 0; j < 3; j++)
                        {
                            var tcs = new TaskCompletionSource<bool>();
                            TwoWireUpdateProtocol.Instance.VendorFwBlockStart(startAddr + offset, i, (ushort)size, result =>
                            {
                                tcs.SetResult(result);
                            });
                            
                            bool result = await tcs.Task;
                            if (result)
                            {
                                return true;
                            }
                            await Task.Delay(1000);
                            Debug.WriteLine($"VendorFwBlockStart 重试第 {j + 1} 次");
                        }

                        return false;
                    });

                    if (!startSuccess)
                    {
                        allSuccess = false;
                        break;
                    }

                    // The block's bytes go out in fragments first and are then referenced by the
                    // push; unlike init and start, the push is tried only once.
                    bool fragmentSuccess = await SendFragments(blockData);
                    if (!fragmentSuccess)
                    {
                        allSuccess = false;
                        break;
                    }
                    
                    bool pushSuccess = await Task.Run(async () =>
                    {
                        var tcs = new TaskCompletionSource<bool>();
                        TwoWireUpdateProtocol.Instance.VendorFwBlockPush(pushStartAddr + offset, i, (ushort)size, blockData,
                            result =>
                            {
                                // TrySetResult ignores any later callback invocation instead of
                                // throwing.
                                tcs.TrySetResult(result);
                            });
                        return await tcs.Task;
                    });

                    if (!pushSuccess)
                    {
                        allSuccess = false;
                        break;
                    }

                    // The connection is checked after each pushed block; setting the value to i +
                    // 1 makes the bar reach Maximum exactly after the last block.
                    if (HIDDeviceHandler.Instance.IsDeviceConnected)
                    {
                        Dispatcher.UIThread.Invoke(() =>
                        {
                            progressBar1.Value = i + 1;
                        });
                    }
                    else
                    {
                        // A disconnect returns without the generic failure message and without
                        // committing.
                        await MessageBoxManager.GetMessageBoxStandard("Error", "Device disconnected during update", MsBox.Avalonia.Enums.ButtonEnum.Ok,
                                MsBox.Avalonia.Enums.Icon.Error)
                            .ShowAsync();
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown during block transfer ends up here and is reported with the
                // same text as an ordinary block failure.
                await MessageBoxManager
                    .GetMessageBoxStandard("Error", "Update aborted: Some blocks failed to transfer", MsBox.Avalonia.Enums.ButtonEnum.Ok,
                        MsBox.Avalonia.Enums.Icon.Error)
                    .ShowAsync();
                return false;
            }

            if (allSuccess)
            {
                // Commit sends the whole image with version, block count, type and subtype;
                // Task.Run unwraps the returned Task<bool>, so the callback's result becomes this
                // method's result.
                bool bo = await Task.Run(() =>
                {
                    var tcs = new TaskCompletionSource<bool>();
                    TwoWireUpdateProtocol.Instance.VendorFwUpdateCommit(targetMajor, targetMinor, totalBlocks, firmwareData, type,
                        subtype, result => { tcs.SetResult(result); });
                    return tcs.Task;
                });

                return bo; 
            }
            else
            {
                await MessageBoxManager
                    .GetMessageBoxStandard("Error", "Update aborted: Some blocks failed to transfer", MsBox.Avalonia.Enums.ButtonEnum.Ok,
                        MsBox.Avalonia.Enums.Icon.Error)
                    .ShowAsync();
                return false;
            }
        }
        catch (Exception ex)
        {
            // Catches failures outside the block loop, such as init or commit errors, and shows
            // the exception's own message.
            await MessageBoxManager
                .GetMessageBoxStandard("Error", ex.Message, MsBox.Avalonia.Enums.ButtonEnum.Ok,
                    MsBox.Avalonia.Enums.Icon.Error)
                .ShowAsync();
            return false;
        }
    }

    /// <summary>
    /// Splits a block into 48-byte fragments: a 240-byte block gives 5 fragments, a 40-byte block
    /// gives one of 40; a disconnect, a false result or an exception stops the remaining fragments
    /// and returns false.
    /// </summary>
    private async Task<bool> SendFragments(byte[] blockData)
    {
        for (int i = 0; i < blockData.Length; i += 48)
        {
            try
            {
                int size = Math.Min(48, blockData.Length - i);
                byte[] fragment = new byte[size];
                Array.Copy(blockData, i, fragment, 0, size);

                // The connection is rechecked before every fragment, so an unplugged adapter stops
                // the block within one fragment.
                if (!HIDDeviceHandler.Instance.IsDeviceConnected)
                {
                    return false;
                }

                bool success = await TwoWireUpdateProtocol.Instance.VendorFwFragment(fragment);
                if (!success) return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        return true;
    }
}
