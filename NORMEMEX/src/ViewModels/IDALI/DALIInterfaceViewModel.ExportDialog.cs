/*
 * Builds and runs the dialog for exporting a DALI gear's configuration. ExportCommandAsync works
 * out which product entries the selected node stands for, probes the gear over the bus to decide
 * whether group and scene entries are offered, and fills the dialog's checkbox list. ExportConfig
 * then walks the checked entries and reads each function from the gear at the node's short
 * address, reporting progress through the view model's Tips text. ExportConfig is called both by
 * the dialog's Export command and after the dialog closes with true, and Save is enabled only
 * after a run in which no read failed.
 */
using Avalonia.Threading;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Kernel;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.SkiaSharpView;
using MsBox.Avalonia.Enums;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SkiaSharp;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Common.DMOs;
using NORMEMEX.Common.Product.Items;
using NORMEMEX.Helpers;
using NORMEMEX.ViewModels.Controls;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.Views.Controls;
using NORMEMEX.Views.IDALI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace NORMEMEX.ViewModels.IDALI;

public partial class DALIInterfaceViewModel : ViewModelBase, IInterfaceView
{
    #region 导出配置

    /// <summary>
    /// Reads the checked functions in list order and returns the result of the last read performed,
    /// stopping at the first read that returns false.
    /// </summary>
    private async Task<bool> ExportConfig(DALIExportConfigWindowViewModel vm, DALIExportConfigWindow wnd)
    {
        int shortAddr = SelectedNode.ShortAddress;
        // Save is disabled before any reading starts, so it stays off while the reads run and
        // after a failure; only the success branch turns it back on.
        vm.CanSave = false;
        bool rv = false;
        vm.TipsColor = "#999";
        // With nothing checked it returns false without sending anything to the gear, and CanSave
        // stays false.
        if (vm.DALIExportConfigItems.Count(x => x.IsChecked) == 0)
        {
            await UIHelper.ShowDialogAsyncInUI("Tips", "No DALI Configs were Selected!", wnd, MsBox.Avalonia.Enums.Icon.Success);
            return false;
        }

        // The same Value can appear several times, once per product entry with a different Name;
        // each checked copy triggers its own read, all at the same short address.
        foreach (var item in vm.DALIExportConfigItems)
        {
            if (!item.IsChecked) continue;
            // Value picks the read and matches the numbers assigned in ExportCommandAsync, e.g. 6
            // is Setting, 1 Group, 2 Scene. Each progress callback rewrites vm.Tips, so the dialog
            // shows the current function and its percentage.
            if (item.Value == 6)
            {
                rv = await _OnReadDALISetting((byte)shortAddr, true, progress => vm.Tips = $"Export DALI Setting.... {progress}%");
            }
            else if (item.Value == 1)
            {
                rv = await _OnReadGroup((byte)shortAddr, true, progress => vm.Tips = $"Export Groups.... {progress}%");
            }
            else if (item.Value == 2)
            {
                rv = await _OnReadScene((byte)shortAddr, true, (progress) => vm.Tips = $"Export Scenes.... {progress}%");
            }
            else if (item.Value == 3)
            {
                rv = await _OnReadDimmingCurve((byte)shortAddr, true, (progress) => vm.Tips = $"Export Dimming Curve.... {progress}%");
            }
            else if (item.Value == 4)
            {
                rv = await _OnReadColourRange((byte)shortAddr, true, (progress) => vm.Tips = $"Export Colour.... {progress}%");
            }
            else if (item.Value == 7)
            {
                rv = await _OnReadAOC((byte)shortAddr, (progress) => vm.Tips = $"Export AOC.... {progress}%");
            }
            else if (item.Value == 8)
            {
                rv = await _OnReadCLO((byte)shortAddr, (progress) => vm.Tips = $"Export CLO... {progress}%");
            }
            else if (item.Value == 9)
            {
                rv = await _OnReadDCEmergency((byte)shortAddr, (progress) => vm.Tips = $"Export DC Emergency.... {progress}%");
            }
            else if (item.Value == 10)
            {
                rv = await _OnReadCorridor((byte)shortAddr, (progress) => vm.Tips = $"Export Corridor.... {progress}%");
            }
            else if (item.Value == 11)
            {
                rv = await _OnReadIPS((byte)shortAddr, (progress) => vm.Tips = $"Export Integrated Power Supply... {progress}%");
            }
            else if (item.Value == 15)
            {
                rv = await _OnReadLTP((byte)shortAddr, (progress) => vm.Tips = $"Export Luminaire Temperature Protection... {progress}%");
            }
            else if (item.Value == 16)
            {
                rv = await _OnReadAMP((byte)shortAddr, (progress) => vm.Tips = $"Export AC Amplitude Dimming... {progress}%");
            }
            else if (item.Value == 17)
            {
                rv = await _OnReadEOL((byte)shortAddr, (progress) => vm.Tips = $"Export Luminaire End Of Life... {progress}%");
            }
            else if (item.Value == 18)
            {
                rv = await _OnReadNESM((byte)shortAddr, (progress) => vm.Tips = $"Export Night Energy Saving Mode... {progress}%");
            }
            // Entries after a failed read are not read at all.
            if (!rv) break;
        }

        // On failure the Tips text turns red and CanSave stays false; on success it turns green
        // and Save becomes available.
        if (!rv)
        {
            await UIHelper.ShowDialogAsyncInUI("Error", "Export DALI Config Failure!", wnd, MsBox.Avalonia.Enums.Icon.Error);
            vm.Tips = "Export DALI Config Failure!";
            vm.TipsColor = "#E84026";
        }
        else
        {
            vm.Tips = "Export DALI Config Completed!";
            vm.TipsColor = "#52C41A";
            vm.CanSave = true;
        }
        return rv;
    }

    #endregion

    #region 导出数据

    /// <summary>
    /// Collects the candidate product entries, fills the checkbox list from their feature flags and
    /// from live bus probes, then shows the export dialog modally and finishes the export if the
    /// dialog closes with true.
    /// </summary>
    private async Task ExportCommandAsync()
    {
        var vm = new DALIExportConfigWindowViewModel();
        int shortAddr = SelectedNode.ShortAddress;
        var dbUserContext = _ProductFeatures.DALIFeatures;

        // The feature entry whose model equals the model name shown on the basic info page
        // supplies driver type and subtype for the range lookup and is the fallback product.
        var obj = new
        {
            productName = DALIBasicInfoSubpageViewModel.ModelName,
            product = dbUserContext.data.FirstOrDefault(x => x.product_model == DALIBasicInfoSubpageViewModel.ModelName)
        };
       
        // The firmware is checked as one version against the range. For example, firmware 2.5 is
        // inside a range of 1.0 to 3.3.
        var products = MultiDT6CurrentsProductList.GetList()
            .Where(x => x.DriverType == obj.product.driver_type && x.DriverSubtype == obj.product.driver_subtype && 
            (DALIBasicInfoSubpageViewModel.FirmwareVersionMajor > x.StartFwMajorVersion ||
             (DALIBasicInfoSubpageViewModel.FirmwareVersionMajor == x.StartFwMajorVersion && DALIBasicInfoSubpageViewModel.FirmwareVersionMinor >= x.StartFwMinorVersion)) && 
            (DALIBasicInfoSubpageViewModel.FirmwareVersionMajor < x.EndFwMajorVersion ||
             (DALIBasicInfoSubpageViewModel.FirmwareVersionMajor == x.EndFwMajorVersion && DALIBasicInfoSubpageViewModel.FirmwareVersionMinor <= x.EndFwMinorVersion)))
            .SelectMany(x => dbUserContext.data
            .Where(p => p.product_model == x.ProductName))
            .ToList();
        // Each matching range entry expands to every feature entry named by its ProductName, so
        // one device can yield several products. When no entry matches, the device's own feature
        // entry is the only product.
        if (products.Count == 0)
            products.Add(obj.product);
        foreach (var pro in products)
        {
            // A product without extensions adds no checkboxes at all.
            if (pro.extensions == null) continue;
            // Setting, Dimming and Colour are offered for every product with extensions; the other
            // entries depend on flags or probes.
            vm.DALIExportConfigItems.Add(new CheckBoxItem { StringValue = "Setting", Value = 6, Name = pro.product_model, IsChecked = true });

            // Gear that is not tunable white always gets a Group entry; tunable white gear gets
            // one only when the probe below finds an accepted reply.
            if (!pro.extensions.support_tunable_white)
            {
                vm.DALIExportConfigItems.Add(new CheckBoxItem { Value = 1, StringValue = "Group", Name = pro.product_model, IsChecked = true });
            }
            else
            {
                // 扫描群组是否存在
                bool groupExists = false;
                // Tries j from 0 to 15 with a 500 ms timeout each and stops at the first accepted
                // reply, so a gear that never answers costs up to 16 timeouts, about 8 s.
                for (int j = 0; j < 16; j++)
                {
                    var groupAddr = SendAndReceive((byte)shortAddr, new byte[] { 0xBB, 0x01, 0xB4, (byte)j }, timeoutMs: 500);
                    byte[] data = groupAddr.Item2;

                    // A reply is accepted when it has at least 3 bytes, its first byte is the
                    // short address with the low bit set (address 4 gives 5), and its second byte
                    // is j with the top bit set (j = 3 gives 0x83), a space character or 0xFF.
                    if (data.Length >= 3 && data[0] == ((byte)shortAddr | 0x01) &&
                        (data[1] == (j | 0x80) || data[1] == ' ' || data[1] == 0xFF))
                    {
                        groupExists = true;
                    }
                    if (groupExists) break;
                }
                if (groupExists)
                    vm.DALIExportConfigItems.Add(new CheckBoxItem { Value = 1, StringValue = "Group", Name = pro.product_model, IsChecked = true });
            }

            // 扫描场景是否存在
            List<byte> allQueryCommands = new List<byte>();
            // Each scene flag adds one query byte, so countScene is the number of flags that are
            // set.
            if (pro.extensions.Scene01) allQueryCommands.Add(0xC5);
            if (pro.extensions.Scene23) allQueryCommands.Add(0xC7);
            if (pro.extensions.Scene45) allQueryCommands.Add(0xC9);
            if (pro.extensions.Scene67) allQueryCommands.Add(0xCB);
            if (pro.extensions.Scene89) allQueryCommands.Add(0xCD);
            if (pro.extensions.ScenePQ) allQueryCommands.Add(0xCF);
            if (pro.extensions.ScenePQ23) allQueryCommands.Add(0xD1);
            if (pro.extensions.Caesar) allQueryCommands.Add(0xD7);
            int countScene = allQueryCommands.Count;
            int existScene = 0;
            // fireCmd is declared outside the loop and starts as 16 zeros. It keeps its contents
            // across query commands, so an iteration in which neither attempt gets a valid reply
            // reuses the previous bytes.
            byte[] fireCmd = new byte[16];
            if (countScene > 0)
            {
                // Each query command costs up to six exchanges with an 800 ms timeout each, or
                // eight when the retry runs.
                foreach (var queryCmd in allQueryCommands)
                {
                    // 执行查询场景数据命令
                    var response1 = SendAndReceive((byte)shortAddr, new byte[] { 0xBB, 0x01, queryCmd, 0x00 }, timeoutMs: 800);

                    // 执行启动场景命令
                    var response4 = SendAndReceive((byte)shortAddr, new byte[] { 0xA4, 0x01, 0x10, 0x00 }, timeoutMs: 800);

                    // A valid reply has at least 17 bytes and starts with 0x00; its bytes 1 to 16
                    // are copied into fireCmd.
                    var response5 = SendAndReceive((byte)shortAddr, new byte[] { 0xA4, 0x01, 0x13, 0x00 }, timeoutMs: 800);

                    if (response5.Item2.Length >= 17 && response5.Item2[0] == 0x00)
                    {
                        Array.Copy(response5.Item2, 1, fireCmd, 0, 16);
                    }
                    else
                    {
                        // The retry sends 0x11 in place of 0x10 and then reads again with 0x13.
                        response4 = SendAndReceive((byte)shortAddr, new byte[] { 0xA4, 0x01, 0x11, 0x00 }, timeoutMs: 800);
                        response5 = SendAndReceive((byte)shortAddr, new byte[] { 0xA4, 0x01, 0x13, 0x00 }, timeoutMs: 800);
                        if (response5.Item2.Length >= 17 && response5.Item2[0] == 0x00)
                        {
                            Array.Copy(response5.Item2, 1, fireCmd, 0, 16);
                        }
                    }
                    // The first three bytes of fireCmd are sent as a command, with 0x00 as the
                    // fourth byte.
                    var response6 = SendAndReceive((byte)shortAddr, new byte[] { fireCmd[0], fireCmd[1], fireCmd[2], 0x00 }, timeoutMs: 800);
                    var response7 = SendAndReceive((byte)shortAddr, new byte[] { 0xA4, 0x01, (byte)queryCmd, 0x00 }, timeoutMs: 800);
                    // A query counts as present when the reply has at least 4 bytes and the fourth
                    // is 0x80. One passing query out of, say, 8 is enough for the Scene entry to
                    // be offered.
                    if (response7.Item2.Length >= 4 && response7.Item2[3] == 0x80) existScene++;
                }
                if (existScene > 0)
                    vm.DALIExportConfigItems.Add(new CheckBoxItem { Value = 2, StringValue = "Scene", Name = pro.product_model, IsChecked = true });
            }

            // Dimming and Colour are added for every product, whatever its flags.
            vm.DALIExportConfigItems.Add(new CheckBoxItem { Value = 3, StringValue = "Dimming", Name = pro.product_model, IsChecked = true });
            vm.DALIExportConfigItems.Add(new CheckBoxItem { Value = 4, StringValue = "Colour", Name = pro.product_model, IsChecked = true });
            if (pro.extensions.support_aoc)
            {
                vm.DALIExportConfigItems.Add(new CheckBoxItem { Value = 7, StringValue = "AOC", Name = pro.product_model, IsChecked = true });
            }
            if (pro.extensions.support_clo)
            {
                vm.DALIExportConfigItems.Add(new CheckBoxItem { Value = 8, StringValue = "CLO", Name = pro.product_model, IsChecked = true });
            }
            if (pro.extensions.support_dc_emergency)
            {
                vm.DALIExportConfigItems.Add(new CheckBoxItem { Value = 9, StringValue = "DCE", Name = pro.product_model, IsChecked = true });
            }
            if (pro.extensions.support_corridor)
            {
                vm.DALIExportConfigItems.Add(new CheckBoxItem { Value = 10, StringValue = "Corridor", Name = pro.product_model, IsChecked = true });
            }
            if (pro.extensions.support_integrated_dali_power)
            {
                vm.DALIExportConfigItems.Add(new CheckBoxItem { Value = 11, StringValue = "IPS", Name = pro.product_model, IsChecked = true });
            }
            // NESM (18) is added before LTP (15), so the list order differs from the numeric
            // order, and ExportConfig reads in list order.
            if (pro.extensions.support_night_energy_saving_mode)
            {
                vm.DALIExportConfigItems.Add(new CheckBoxItem { Value = 18, StringValue = "NESM", Name = pro.product_model, IsChecked = true });
            }
            if (pro.extensions.support_luminaire_temperature)
            {
                vm.DALIExportConfigItems.Add(new CheckBoxItem { Value = 15, StringValue = "LTP", Name = pro.product_model, IsChecked = true });
            }
            if (pro.extensions.support_ac_amplitude_dimming)
            {
                vm.DALIExportConfigItems.Add(new CheckBoxItem { Value = 16, StringValue = "AMP", Name = pro.product_model,  IsChecked = true });
            }
            if (pro.extensions.support_end_of_life)
            {
                vm.DALIExportConfigItems.Add(new CheckBoxItem { Value = 17, StringValue = "EOL", Name = pro.product_model, IsChecked = true });
            }
        }

        // It is awaited before the window is built, so its work completes before the dialog
        // appears.
        await DALICommandConfigs();

        var wnd = new DALIExportConfigWindow();
        vm.GTIN = DALIBasicInfoSubpageViewModel.GTIN;
        vm.ModelName = DALIBasicInfoSubpageViewModel.ModelName;
        // Export reads the checked functions from the gear; Save then writes them as an .edc file.
        vm.ExportCommand = ReactiveCommand.CreateFromTask(async () => { await ExportConfig(vm, wnd); });
        // Save gets the same view model and window that the export reads report to.
        vm.SaveCommand = ReactiveCommand.CreateFromTask(() => OnExportConfigCommandClicked(vm, wnd));
        wnd.DataContext = vm;
        wnd.Width = 600;
        wnd.Height = 600;
        // The dialog is modal over the main window; a false result returns without any further
        // reads.
        var rv = await wnd.ShowDialog<bool>(_MainWindow);
        if (!rv) return;

        // After the dialog closes with true, the checked reads run again against the same view
        // model. On failure ExportConfig has already shown its error dialog, so this method
        // returns without a message.
        bool rv3 = await ExportConfig(vm, wnd);
        if (!rv3) return;

        // The displayed path is whatever Config/pathadst.txt holds, relative to the working
        // directory; File.ReadAllText throws if that file is missing.
        await UIHelper.ShowDialogAsyncInUI("Export DALI Config Completed!",
            $"Save Completed, file was saved at '{File.ReadAllText("Config/pathadst.txt")}'", _MainWindow, Icon.Success);
    }

    #endregion
}
