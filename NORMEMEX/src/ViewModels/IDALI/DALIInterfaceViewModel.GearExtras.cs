/*
 * Adds three device operations to the DALI interface view model, each driving the bus through
 * DALIManager. The unlock routine reads the product and DTR values, writes two fixed unlock bytes
 * plus the device's own DTR2 byte, then enables device type 8 and sends 0xF2 to the short address,
 * reporting the outcome with a toast. The AOC routine turns the AOC subpage parameters into DTR
 * bytes and stores them with the same enable-then-0xF2 sequence. The current reader selects each
 * of two channels through DTR1 and DTR0, queries it with 0xA0, and publishes both values as a
 * table through the shared productList.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls;
using NORMEMEX.Helpers;
using SkiaSharp;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Annotations;
using OxyPlot.Avalonia;
using ReactiveUI;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Product;
using OxyPlot.Series;
using NORMEMEX.Common.Config;
using Avalonia.Data.Converters;
using NORMEMEX.Common.Product.Items;
using System.Runtime.Intrinsics.Arm;
using System.Buffers.Binary;
using DynamicData;
using System.Reactive.Linq;

namespace NORMEMEX.ViewModels.IDALI
{
    /// <summary>
    ///  通用DALI界面
    /// </summary>
    public partial class DALIInterfaceViewModel : ViewModelBase, IInterfaceView
    {
        /// <summary>
        /// Toast instance for the success message; its message object comes from
        /// ToastHelper.toast_success just before it is shown.
        /// </summary>
        private readonly ToastHelper.Toast toast_success = new();
        /// <summary>
        /// Toast instance for the failure message, filled from ToastHelper.toast_err in the same
        /// way.
        /// </summary>
        private readonly ToastHelper.Toast toast_err = new();


        /// <summary>
        /// 异步写入DT8亮度解锁设备
        /// </summary>
        protected async void WriteDT8SL()
        {
            // The whole sequence runs on a pool thread, and the method returns before the write
            // finishes, so the caller cannot await the result.
            await Task.Run(async () =>
            {
                // The product supplies the short address that the final 0xF2 command is sent to.
                var product = await ReadProduct();
                Thread.Sleep(20);
                byte[]? dt0bytes = await ReadDTRs(1);
                Thread.Sleep(20);
                byte[]? dt1bytes = await ReadDTRs(2);
                await Task.Delay(TimeSpan.FromMilliseconds(5));
                byte[]? dt2bytes = await ReadDTRs(3);
                // If any of the three DTR reads returns null, the method stops before anything is
                // written and no toast is shown.
                if (null == dt0bytes)
                {
                    return;
                }
                if (null == dt1bytes)
                {
                    return;
                }
                if (null == dt2bytes)
                {
                    return;
                }
                byte shortAddr = (byte)product.ShortAddress;
                
                const byte unlock_dt8_code_h = 0xE1;
                const byte unlock_dt8_code_l = 0xB0;

                // 写入dtr0/dtr1/dtr2并保存, 返回成功或失败
                Func<byte, byte, byte, Task<bool>> writeDT8 = async (dtr0Value, dtr1Value, dtr2Value) =>
                {
                    DALISendDataResponse dtr1 = await DALIManager.Send102DTR1Cmd(dtr1Value);
                    bool dtr1Ret = dtr1.success;

                    DALISendDataResponse dtr0 = await DALIManager.Send102DTR0Cmd(dtr0Value);
                    bool dtr0Ret = dtr0.success;

                    DALISendDataResponse dtr2 = await DALIManager.Send102DTR2Cmd(dtr2Value);
                    bool dtr2Ret = dtr2.success;
                    DALISendDataResponse enable = await DALIManager.SendEnableDeviceType(8);
                    bool enableDT8Ret = enable.success;
                    bool storeRet = await DALIManager.SendDataWithoutAnswer(shortAddr, 0xF2, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.ONE_TIME);

                    // The & operator joins all five flags, so the result is true only if every
                    // step reported success; a single failed send turns it false.
                    return dtr1Ret & dtr0Ret & dtr2Ret & enableDT8Ret & storeRet;
                };

                // DTR0 gets 0xE1, DTR1 gets 0xB0, and DTR2 keeps the first byte read back from the
                // device, so its existing value is written back unchanged.
                bool ret = await writeDT8(unlock_dt8_code_h, unlock_dt8_code_l, dt2bytes[0]);
                if (ret)
                {
                    ToastHelper.toast_success.Text = "Unlock successfully!";
                    toast_success.Message = ToastHelper.toast_success;
                    toast_success.ShowWithProgress();
                }
                else
                {
                    ToastHelper.toast_err.Text = "Unlock failure!";
                    toast_err.Message = ToastHelper.toast_err;
                    toast_err.ShowWithProgress();
                }
            });
        }
        /// <summary>
        /// 异步写入AOC量保存设备
        /// </summary>
        /// <param name="shortAddr"></param>
        protected async Task WriteAOCSelfSave(byte shortAddr)
        {
            // The AOC subpage supplies both the unit count and the list of named parameter values.
            var gearConfig = DALIAOCSubpageViewModel;
            var jsonLists = gearConfig?.GetParams()[0].props;
            if(gearConfig == null)
            {
                return;
            }
            //dt0
            byte[] aocData = [0,0,0,0,0,0,0];
            // 划分6及6以下和6以上
            if (gearConfig.GearUnit <= 1)
            {
                jsonLists.ForEach(x =>
                {
                    if (x.name == "aoc_cold_white")
                    {
                        aocData[0] = (byte)((x.value >> 8) & 0x00ff);
                        aocData[1] = (byte)(x.value & 0X00FF);
                    }
                });
            }else
            {
                
                jsonLists.ForEach(x =>
                {
                    if (x.name == "aoc_cold_white")
                    {
                        aocData[0] = (byte)((x.value >> 8) & 0x00ff);
                        aocData[1] = (byte)(x.value & 0X00FF);
                    }
                    if (x.name == "aoc_warm_white")
                    {
                        aocData[2] = (byte)((x.value >> 8) & 0x00ff);
                        aocData[3] = (byte)(x.value & 0X00FF);
                    }
                    if(x.name == "dt8_operation_mode")
                    {
                        // Only the low 8 bits of the operation mode value are kept.
                        aocData[6] = (byte)x.value;
                    }
                });
                
            }
            
            // DTR0 and DTR1 carry the cold white bytes in every case.
            await DALIManager.Send102DTR0Cmd(aocData[0]);
            await DALIManager.Send102DTR1Cmd(aocData[1]);

            // Only multi-unit gear also gets DTR2 and registers 4 to 7, so single-unit gear never
            // receives the warm white or mode bytes.
            if (gearConfig.GearUnit > 1)
            {
                await DALIManager.Send102DTR2Cmd(aocData[2]);
                await DALIManager.Send102DTR(shortAddr, aocData[3], DaliCommand.DeviceTypeCommands.Data_Transfer_Register4);
                await DALIManager.Send102DTR(shortAddr, aocData[4], DaliCommand.DeviceTypeCommands.Data_Transfer_Register5);
                await DALIManager.Send102DTR(shortAddr, aocData[5], DaliCommand.DeviceTypeCommands.Data_Transfer_Register6);
                await DALIManager.Send102DTR(shortAddr, aocData[6], DaliCommand.DeviceTypeCommands.Data_Transfer_Register7);
            }
            // Device type 8 is enabled right before the store command, the same order the unlock
            // routine uses.
            await DALIManager.SendEnableDeviceType(8);
            await DALIManager.SendDataWithoutAnswer(shortAddr, 0xF2, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.ONE_TIME);
        }

        /// <summary>
        /// 通用设置界面异步读操作 7.13.6.9
        /// </summary>
        protected async Task GetMultiDT6_Currents()
        {
            // Stays 0 when the addressing page has no channel_01_short_address entry, and the
            // queries then go to short address 0.
            int _shortAddr = 0;

            var jsonLists = DALIAddressingSubpageViewModel.GetParams()[0].props;
            jsonLists.ForEach(x =>
            {
                if (x.name == "channel_01_short_address")
                {
                    _shortAddr = (int)x.value;
                }
            });

            // 进度提示
            SetReadingBusyTips(20);

            // 设置为dt8变温模式
            DALISendDataResponse dt8Current = await DALIManager.SendSetDT8Current(2);
            
            Thread.Sleep(5);
            SetReadingBusyTips(30);
            // 设置dtr1为电流通道1
            DALISendDataResponse dtr1 = await DALIManager.Send102DTR1Cmd(0xA2);
            Thread.Sleep(5);
            SetReadingBusyTips(40);
            // 切换dtr1通道
            DALISendDataResponse dtr0 = await DALIManager.Send102DTR0Cmd(0x00);
            Thread.Sleep(20);
            SetReadingBusyTips(50);
            // 获取dtr1通道1值
            DaliResponse1 dtr1Channel1Resp = await DALIManager.Send100DataByte(_shortAddr, 0xA0, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.ONE_TIME);

            Thread.Sleep(20);
            SetReadingBusyTips(60);
            // 设置dtr1为电流通道2
            DALISendDataResponse _dtr1 = await DALIManager.Send102DTR1Cmd(0xD2);
            Thread.Sleep(5);
            SetReadingBusyTips(70);
            // 切换dtr1通道
            DALISendDataResponse _dtr0 = await DALIManager.Send102DTR0Cmd(0x00);
            Thread.Sleep(20);
            SetReadingBusyTips(80);
            // 获取dtr1通道2值
            DaliResponse1 dtr1Channel2Resp = await DALIManager.Send100DataByte(_shortAddr, 0xA0, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.ONE_TIME);

            //退出变温模式
            DALISendDataResponse _dt8Current = await DALIManager.SendSetDT8Current(3);
            Thread.Sleep(20);



            SetReadingBusyTips();
            byte channel1 = 0;
            byte channel2 = 0;

            // The reply is a hex string, and only its first byte is used; for example "7F" gives
            // channel1 = 0x7F. A failed or empty reply leaves the value at 0.
            if (dtr1Channel1Resp.success && !string.IsNullOrEmpty(dtr1Channel1Resp.receiveData))
            {
                byte[] reveice = Convert.FromHexString(dtr1Channel1Resp.receiveData);
                if (reveice != null)
                {
                    channel1 = reveice[0];
                }
            }

            if (dtr1Channel2Resp.success && !string.IsNullOrEmpty(dtr1Channel2Resp.receiveData))
            {
                byte[] reveice = Convert.FromHexString(dtr1Channel2Resp.receiveData);
                if (reveice != null)
                {
                    channel2 = reveice[0];
                }
            }
            // DTR index 0 marks channel 1 and index 1 marks channel 2, and both rows share the
            // same short address.
            MultiDT6CurrentsProduct channel1Item = new()
            {
                deviceShortAddr = (byte)_shortAddr,
                dtrIndex = 0,
                currents = channel1
            };
            MultiDT6CurrentsProduct channel2Item = new()
            {
                deviceShortAddr = (byte)_shortAddr,
                dtrIndex = 1,
                currents = channel2
            };

            // productList is reused between calls, so clearing it first keeps exactly the two new
            // rows.
            productList.Clear();

            productList.Add(channel1Item);
            productList.Add(channel2Item);

            // The same list instance is removed before it is added again, so it appears in the
            // collection only once.
            DALIMultiGearProductLists.Remove(productList);
            DALIMultiGearProductLists.Add(productList);

            // A new table model is built from the refreshed list and assigned to
            // MultiDT6CurrentsTable.
            TableSheetModel table_model = new(productList);
            MultiDT6CurrentsTable = table_model;
        }
    }
}
