/*
 * Backs the DALI quick-test subpage: it holds the brightness and colour-temperature state bound to
 * the view and turns button presses into DALI commands for the selected node, or into
 * broadcast-mode sends when no single short address is selected. SetSelectedNode reads dim curve,
 * actual level and colour temperature back from one device inside a quiescent-mode bracket and
 * writes them into the properties. The other commands send one-shot gear commands through
 * DeviceNode, or direct level and colour commands through DALIManager. Several setters assign a
 * value in two steps so that bound controls always get a change notification. SetWindow should be
 * called before any command that opens a dialog, because dialogs are owned by that window.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Threading;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Common.Utils;
using NORMEMEX.ViewModels.Common;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.Views.IDALI;
using DynamicData;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SkiaSharp;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using static NORMEMEX.Common.Devices.DALI.DaliCommand;

namespace NORMEMEX.ViewModels.IDALI
{
    public class DALIQuickTestSubpageViewModel : ViewModelBase
    {
        [Reactive] public bool EnableAllFunctions { get; set; } = false;
        [Reactive] public bool IsBroadcastMode { get; set; } = false;
        public int DimCurve
        {
            get
            {
                return _DimCurve;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _DimCurve, value);

                // Changing the curve re-derives Brightness from the unchanged DALI level. The
                // detour through 0 makes RaiseAndSetIfChanged see a real change so bound views
                // refresh; for example, level 200 goes 200, 0, 200. If the level is already 0,
                // both assignments leave that property unchanged, but Brightness is still
                // recomputed.
                int origValue = BrightnessDALIValue;
                BrightnessDALIValue = 0;
                BrightnessDALIValue = origValue;
            }
        }
        [Reactive] public bool ShowColorTemperature { get; set; } = true;
        [Reactive] public SliderViewModel ColorTemperatureVM { get; set; }
        [Reactive] public string ColorTemperatureText { get; set; } = "";
        public ReactiveCommand<Unit, Unit> ResetShortAddressCommand { get; set; }
        public ReactiveCommand<Unit, Unit> OFFCommand { get; set; }
        public ReactiveCommand<Unit, Unit> MaximumLevelCommand { get; set; }
        public ReactiveCommand<Unit, Unit> MinimumLevelCommand { get; set; }
        public ReactiveCommand<Unit, Unit> BrightenCommand { get; set; }
        public ReactiveCommand<Unit, Unit> DimCommand { get; set; }
        public ReactiveCommand<string, Unit> RecallSceneCommand { get; set; }
        public ReactiveCommand<Unit, Unit> SendBrightnessCommand { get; set; }
        public ReactiveCommand<Unit, Unit> SendColorTemperatureCommand { get; set; }
        public ObservableCollection<DataItem> QuickColorTemperatureList { get; set; }
        /// <summary>
        /// Invoked by the ColorTemperatureMask setter with the new value on every assignment, even
        /// when the value equals the current one, and before the change notification is raised.
        /// </summary>
        public System.Action<bool> ColorTemperatureMaskCb { get; set; }
        public bool ColorTemperatureMask
        {
            get { return _ColorTemperatureMask; }
            set
            {
                ColorTemperatureMaskCb?.Invoke(value);
                this.RaiseAndSetIfChanged(ref _ColorTemperatureMask, value);
            }
        }
        [Reactive] public int MinColorTemperature { get; set; }
        [Reactive] public int MaxColorTemperature { get; set; }
        public int? ColorTemperatureValue
        {
            get { return _ColorTemperatureValue; }
            set
            {
                // Null snaps the value to MinColorTemperature. If it is already there, it is first
                // bumped to Min+1, so the second assignment still raises a notification; with Min
                // 1500 the value goes 1501 and then 1500.
                if (value == null)
                {
                    if (_ColorTemperatureValue == MinColorTemperature)
                    {
                        this.RaiseAndSetIfChanged(ref _ColorTemperatureValue, MinColorTemperature + 1);
                    }
                    this.RaiseAndSetIfChanged(ref _ColorTemperatureValue, MinColorTemperature);
                    return;
                }
                // Round-trips the kelvin value through mirek with integer truncation, so the shown
                // value is one that SendColorTemperatureCommandExecute can reproduce after its own
                // conversion.
                int showValue = (int)ColorUtil.MirekToColorTemperature((int)ColorUtil.ColorTemperatureToMirek(value.GetValueOrDefault(MinColorTemperature)));
                // Passing through MinColorTemperature forces a notification even when showValue
                // equals the stored value. The only exception is when both equal Min.
                this.RaiseAndSetIfChanged(ref _ColorTemperatureValue, MinColorTemperature);
                this.RaiseAndSetIfChanged(ref _ColorTemperatureValue, showValue);
            }
        }
        [Reactive] public bool ShowBrightness { get; set; } = true;
        public int BrightnessDALIValue
        {
            get { return _BrightnessDALIValue; }
            set
            {
                // Brightness is computed before the level is stored and uses the current DimCurve,
                // so the curve must be set first. SetSelectedNode reads the dim curve before the
                // actual level for this reason. The percentage is rounded to two decimals.
                Brightness = Math.Round(DataUtils.CalculateLevelPercentage(value, DimCurve), 2);
                this.RaiseAndSetIfChanged(ref _BrightnessDALIValue, value);
            }
        }
        public double Brightness
        {
            get { return _Brightness; }
            set
            {
                this.RaiseAndSetIfChanged(ref _Brightness, value);
            }
        }

        /// <summary>
        /// Sixteen buttons, 0 to 15, built in the constructor; each one passes its text as the
        /// scene number to RecalSceneButtonCallback.
        /// </summary>
        public ObservableCollection<SimpleButtonItem> SceneButtons { get; set; }

        private int _DimCurve = 0;
        private bool _ColorTemperatureMask = false;
        private int? _ColorTemperatureValue = null;
        private int _BrightnessDALIValue = 0;
        private double _Brightness = 0;

        /// <summary>
        /// Owner of the error and address dialogs; it stays unset until SetWindow is called.
        /// </summary>
        private Avalonia.Controls.Window _MainWindow { get; set; }
        /// <summary>
        /// Null, or a node whose ShortAddress is -1, means commands are sent without a single short
        /// address.
        /// </summary>
        private DeviceNode SelectedNode { get; set; }

        /// <summary>
        /// Starts in broadcast mode with no node. The colour range is the 1500-6666 K fallback the
        /// interface page uses until a device's tunable-white limits are read.
        /// </summary>
        public DALIQuickTestSubpageViewModel()
        {
            MinColorTemperature = 1500;
            MaxColorTemperature = 6666;
            ResetShortAddressCommand = ReactiveCommand.CreateFromTask(ResetShortAddressCommandExecute);
            OFFCommand = ReactiveCommand.CreateFromTask(OFFCommandExecute);
            MaximumLevelCommand = ReactiveCommand.CreateFromTask(MaximumLevelCommandExecute);
            MinimumLevelCommand = ReactiveCommand.CreateFromTask(MinimumLevelCommandExecute);
            BrightenCommand = ReactiveCommand.CreateFromTask(BrightenCommandExecute);
            DimCommand = ReactiveCommand.CreateFromTask(DimCommandExecute);
            RecallSceneCommand = ReactiveCommand.CreateFromTask<string>(RecallSceneCommandExecute);
            SendBrightnessCommand = ReactiveCommand.CreateFromTask(SendBrightnessCommandExecute);
            SendColorTemperatureCommand = ReactiveCommand.CreateFromTask(SendColorTemperatureCommandExecute);

            // One shared command serves every scene button; the string parameter it receives is
            // parsed as the scene number.
            var recallScene = ReactiveCommand.CreateFromTask<string>(RecalSceneButtonCallback);
            SceneButtons = new ObservableCollection<SimpleButtonItem>(Enumerable.Range(0, 16)
                .Select(i => new SimpleButtonItem { Text = $"{i}", Index = i, Action = recallScene }));
            // Preset buttons carry kelvin values; the shared command converts each one to mirek
            // only when it is sent.
            var sendPreset = ReactiveCommand.CreateFromTask<int>(SendQuickColorTemperature);
            QuickColorTemperatureList = new ObservableCollection<DataItem>(new[] { 2700, 3000, 3500, 4000, 5000, 6500 }
                .Select(k => new DataItem { Name = $"{k}K", Value = k, ActiveCommand = sendPreset }));

            // With a null node, SetSelectedNode takes the broadcast branch, which has no awaits,
            // so it finishes synchronously before the constructor returns.
            _ = SetSelectedNode(null);
        }

        public void SetWindow(Avalonia.Controls.Window window)
        {
            _MainWindow = window;
        }

        /// <summary>
        /// Only stores the node. It sends no query and changes neither IsBroadcastMode nor the
        /// shown values, which keep whatever the previous selection left.
        /// </summary>
        public void SetSelectedNodeSync(DeviceNode node)
        {
            SelectedNode = node;
        }

        /// <summary>
        /// Stores the node, then refreshes the displayed state: it reads the device for a
        /// short-addressed node, or resets to broadcast defaults otherwise.
        /// </summary>
        public async Task SetSelectedNode(DeviceNode node)
        {
            SelectedNode = node;

            // A group node, whose ShortAddress is -1, also takes the broadcast branch here, so
            // IsBroadcastMode becomes true for it.
            if (SelectedNode != null && SelectedNode.ShortAddress != -1)
            {
                IsBroadcastMode = false;

                ShowColorTemperature = SelectedNode.DevType.TypeID == DaliDevType.DevTypeEnumeration.COLOUR;
                ShowBrightness = true;

                // All queries below run between the start and stop quiescent-mode commands.
                await DALIManager.SendStartQuiescentModeCmd();

                // Dim Curve
                await DALIManager.SendEnableDeviceType(6);
                byte? dimCurve = await DALIManager.SendDataWithAnswer(Convert.ToByte(SelectedNode.ShortAddress), Convert.ToByte(0xEE), DaliAddressType.SHORT_ADDRESS);
                // A missing answer leaves the previous value in place rather than clearing it.
                if (dimCurve != null)
                {
                    DimCurve = (int)dimCurve;
                }

                // Actual Level
                byte? actualLevel = await DALIManager.SendDataWithAnswer(Convert.ToByte(SelectedNode.ShortAddress), Convert.ToByte(0xA0), DaliAddressType.SHORT_ADDRESS);
                if (actualLevel != null)
                {
                    BrightnessDALIValue = (int)actualLevel;
                }

                // Get Color
                await DALIManager.Send102DTR0Cmd(2);
                await DALIManager.SendEnableDeviceType(8);

                byte? colorH = await DALIManager.SendDataWithAnswer(Convert.ToByte(SelectedNode.ShortAddress), Convert.ToByte(0xfa), DaliAddressType.SHORT_ADDRESS);
                byte? colorL = await DALIManager.SendDataWithAnswer(Convert.ToByte(SelectedNode.ShortAddress), Convert.ToByte(0x98), DaliAddressType.SHORT_ADDRESS);
                if (colorH != null && colorL != null)
                {
                    // The two answers form a 16-bit mirek value with the high byte first; for
                    // example, 0x01 and 0x36 give 0x0136, which is 310.
                    int actualLevelCTMirek = (int)colorH << 8 | (int)colorL;
                    // A reading of 0xffff raises the mask and leaves ColorTemperatureValue as it
                    // was. Any other reading clears the mask and converts the mirek value to
                    // kelvin.
                    if (actualLevelCTMirek == 0xffff)
                    {
                        ColorTemperatureMask = true;
                    }
                    else
                    {
                        ColorTemperatureMask = false;
                        ColorTemperatureValue = (int)ColorUtil.MirekToColorTemperature((int)actualLevelCTMirek);
                    }
                }

                await DALIManager.SendStopQuiescentModeCmd();
            }
            else
            {
                // Broadcast defaults: both panels are shown, level 254, and the top of the
                // fallback colour range after the same mirek rounding the setter applies.
                IsBroadcastMode = true;

                ShowBrightness = true;
                ShowColorTemperature = true;

                ColorTemperatureValue = (int)ColorUtil.MirekToColorTemperature((int)ColorUtil.ColorTemperatureToMirek(6666));
                BrightnessDALIValue = 254;
            }
        }

        /// <summary>
        /// Marshals onto the UI thread, because command handlers may complete elsewhere, and shows
        /// a modal error owned by _MainWindow.
        /// </summary>
        private Task SendDataFailureAsync()
        {
            return Dispatcher.UIThread.InvokeAsync(async () =>
            {
                var box = MessageBoxManager
                .GetMessageBoxStandard("Error",
                "Send data failure",
                    ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error, WindowStartupLocation.CenterScreen);
                return await box.ShowWindowDialogAsync(_MainWindow);
            });
        }

        private async Task SendColorTemperatureCommandExecute()
        {
            // 0xFF is used as the address whenever there is no single short address; the same
            // fallback appears in the brightness and preset senders.
            byte shortAddr = 0xFF;
            if (SelectedNode != null && SelectedNode.ShortAddress != -1)
            {
                shortAddr = (byte)SelectedNode.ShortAddress;
            }

            await DALIManager.SendStartQuiescentModeCmd();
            // A null colour temperature is sent as MinColorTemperature. Unlike the one-shot
            // commands, this path shows no failure dialog.
            await DALIManager.SendSetColorTemeratureCmd(shortAddr, (int)ColorUtil.ColorTemperatureToMirek(ColorTemperatureValue.GetValueOrDefault(MinColorTemperature)));
            await DALIManager.SendStopQuiescentModeCmd();
        }

        private async Task SendBrightnessCommandExecute()
        {
            byte shortAddr = 0xFF;
            if (SelectedNode != null && SelectedNode.ShortAddress != -1)
            {
                shortAddr = (byte)SelectedNode.ShortAddress;
            }

            // The slider's raw DALI level, not the percentage, is cast to a byte and sent.
            await DALIManager.SendStartQuiescentModeCmd();
            bool ret = await DALIManager.SendDirectArcPowerCmd(shortAddr, (byte)BrightnessDALIValue);
            await DALIManager.SendStopQuiescentModeCmd();
        }

        private async Task OFFCommandExecute()
        {
            // The node, possibly null, is handed to DeviceNode, which picks the addressing. If the
            // response is unsuccessful, the shared error dialog is shown.
            DALISendDataResponse resp = await DeviceNode.SenOneTimeCommandByNode(SelectedNode,
                Convert.ToByte(DaliGearCommands.OFF));

            if (!resp.success)
            {
                await SendDataFailureAsync();
            }
        }

        private async Task ResetShortAddressCommandExecute()
        {
            DALICheckAddressWindowsViewModel vm = new DALICheckAddressWindowsViewModel();
            var main = new DALICheckAddressWindows
            {
                DataContext = vm
            };

            // Builds the dialog title from the target. For example, short address 5 gives "A (5)",
            // group 2 gives "G (2)", and no node gives "Broadcast".
            string targetDevices = "Broadcast";
            if (SelectedNode != null)
            {
                if (SelectedNode.ShortAddress != -1)
                {
                    targetDevices = $"A ({SelectedNode.ShortAddress})";
                }
                else if (SelectedNode.GroupID != -1)
                {
                    targetDevices = $"G ({SelectedNode.GroupID})";
                }
            }
            vm.Title = targetDevices;
            vm.CurrentNode = SelectedNode;

            vm.SetWindow(main);
            // Awaits the modal dialog, so the command stays busy until the address window is
            // closed.
            await main.ShowDialog(_MainWindow);
        }

        private async Task MinimumLevelCommandExecute()
        {
            DALISendDataResponse resp = await DeviceNode.SenOneTimeCommandByNode(SelectedNode,
                Convert.ToByte(DaliGearCommands.RECALL_MIN_LEVEL));

            if (!resp.success)
            {
                await SendDataFailureAsync();
            }
        }

        private async Task MaximumLevelCommandExecute()
        {
            DALISendDataResponse resp = await DeviceNode.SenOneTimeCommandByNode(SelectedNode,
                Convert.ToByte(DaliGearCommands.RECALL_MAX_LEVEL));

            if (!resp.success)
            {
                await SendDataFailureAsync();
            }
        }

        private async Task BrightenCommandExecute()
        {
            DALISendDataResponse resp = await DeviceNode.SenOneTimeCommandByNode(SelectedNode,
                Convert.ToByte(DaliGearCommands.UP));

            if (!resp.success)
            {
                await SendDataFailureAsync();
            }
        }

        private async Task DimCommandExecute()
        {
            DALISendDataResponse resp = await DeviceNode.SenOneTimeCommandByNode(SelectedNode,
                Convert.ToByte(DaliGearCommands.DOWN));

            if (!resp.success)
            {
                await SendDataFailureAsync();
            }
        }

        private async Task RecallSceneCommandExecute(string param)
        {
            // Scene n maps to command byte 0x10 + n; for example, "3" becomes 0x13, which is 19. A
            // non-numeric parameter makes Convert.ToInt32 throw a FormatException.
            int sceneCmd = 0x10 + Convert.ToInt32(param);
            DALISendDataResponse resp = await DeviceNode.SenOneTimeCommandByNode(SelectedNode,
                Convert.ToByte(sceneCmd));

            if (!resp.success)
            {
                await SendDataFailureAsync();
            }
        }

        private async Task SendQuickColorTemperature(int value)
        {
            byte shortAddr = 0xFF;
            if (SelectedNode != null && SelectedNode.ShortAddress != -1)
            {
                shortAddr = (byte)SelectedNode.ShortAddress;
            }

            await DALIManager.SendStartQuiescentModeCmd();
            // Sends the preset kelvin value as mirek directly; ColorTemperatureValue is not
            // updated, so the slider keeps its old position.
            await DALIManager.SendSetColorTemeratureCmd(shortAddr, (int)ColorUtil.ColorTemperatureToMirek(value));
            await DALIManager.SendStopQuiescentModeCmd();
        }

        private async Task RecalSceneButtonCallback(string param)
        {
            // Same scene mapping as RecallSceneCommandExecute; this one is wired to the
            // SceneButtons built in the constructor.
            int sceneCmd = 0x10 + Convert.ToInt32(param);
            DALISendDataResponse resp = await DeviceNode.SenOneTimeCommandByNode(SelectedNode,
                Convert.ToByte(sceneCmd));

            if (!resp.success)
            {
                await SendDataFailureAsync();
            }
        }

    }
}
