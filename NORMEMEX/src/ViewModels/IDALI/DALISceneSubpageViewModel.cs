/*
 * Builds sixteen DALI scene editors in two lists of eight. Each scene has an intensity slider, a
 * colour temperature slider, mask callbacks and three commands. Opening a scene's dialog takes a
 * snapshot of it, and closing without confirming restores that snapshot. Confirm stores the scene
 * on the selected node's short address inside quiescent mode, and Activate sends a recall for it.
 * SetSelectedNode and SetWindow must be called before any command runs, because the commands use
 * the node and the owner window.
 */
using Avalonia.Controls;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Common.Utils;
using NORMEMEX.Views.IDALI;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace NORMEMEX.ViewModels.IDALI;

public class DALISceneSubpageViewModel : ViewModelBase, Controls.Models.ISubpageViewModel
{
    public ObservableCollection<SceneSettingViewModel> Scene_0_To_7_Models { get; set; } = [];
    public ObservableCollection<SceneSettingViewModel> Scene_8_To_15_Models { get; set; } = [];
    private Window OwnerWindow { get; set; }
    private DeviceNode SelectedNode { get; set; }

    public void SetSelectedNode(DeviceNode node)
    {
        this.SelectedNode = node;
    }

    public void SetWindow(Window window)
    {
        this.OwnerWindow = window;
    }

    public DALISceneSubpageViewModel()
    {
        // Creates one scene from a string index. The closures capture that scene, so each slider,
        // mask callback and command acts only on its own scene.
        Func<string, SceneSettingViewModel> initScene = index =>
        {
            var scene = new SceneSettingViewModel
            {
                Name = $"Scene {index}",
                Index = index,
            };

            // Formats the raw level as a percentage with two decimals, using the scene's dimming
            // curve, and shows it as both the slider unit and the scene text. Returns the value as
            // an int, with null becoming 0.
            var IntensitySliderTrigger = (int? value) =>
            {
                string unit = $"{DataUtils.CalculateLevelPercentage(Convert.ToInt32(value), scene.DimmingCurve):0.00}%";
                scene.IntensityValueModel.Unit = unit;
                scene.IntensityText = unit;
                return Convert.ToInt32(value);
            };

            var ColorTemperatureTrigger = (int? value) =>
            {
                scene.ColorTemperatureText = $"{value}K";
                return Convert.ToInt32(value);
            };

            // A scene stays checked unless everything it can set is masked. That means intensity
            // alone, or intensity and colour temperature together when the scene has colour
            // temperature.
            var CheckItemValid = new Action<SceneSettingViewModel>(sceneObj =>
            {
                if (sceneObj.WithColorTemperature)
                    sceneObj.IsChecked = !(sceneObj.IntensityMask && sceneObj.ColorTemperatureMask);
                else
                    sceneObj.IsChecked = !sceneObj.IntensityMask;
            });

            // The range labels use dimming curve 0, while the live label uses the scene's own
            // curve.
            scene.IntensityValueModel = new Common.SliderViewModel
            {
                Min = 85,
                MinExt = DataUtils.CalculateLevelPercentage(85, 0).ToString("0.00"),
                Max = 254,
                MaxExt = DataUtils.CalculateLevelPercentage(254, 0).ToString("0.00"),
                ValueConvert = new Common.ValueConvertor(x => IntensitySliderTrigger(x))
            };

            scene.IntensityMaskCb = (isMask) =>
            {
                if (isMask) scene.IntensityText = "MASK";
                else
                    IntensitySliderTrigger(scene.IntensityValueModel.Value);
            };

            // Runs once so the texts are filled before the slider is first moved.
            IntensitySliderTrigger(scene.IntensityValueModel.Value);

            scene.ColorTemperatureValueModel = new Common.SliderViewModel
            {
                Min = 2700,
                Max = 6500,
                Unit = "K",
                ValueConvert = new Common.ValueConvertor(x => ColorTemperatureTrigger(x))
            };

            scene.ColorTemperatureMaskCb = (isMask) =>
            {
                if (isMask) scene.ColorTemperatureText = "MASK";
                else
                    ColorTemperatureTrigger(scene.ColorTemperatureValueModel.Value);
            };

            ColorTemperatureTrigger(scene.ColorTemperatureValueModel.Value);

            scene.OpenSettingCommand = ReactiveUI.ReactiveCommand.CreateFromTask<string>(async param =>
            {
                var settingWindow = new SceneSettingWindow();
                settingWindow.DataContext = scene;
                scene.SelfWindow = settingWindow;

                // Closing without Confirm leaves Reconfirm false, so mask, text and, when
                // unmasked, the slider value are restored from the snapshot taken below. This
                // drops cancelled edits.
                settingWindow.Closing += (_, _) =>
                {
                    if (!scene.Reconfirm)
                    {
                        scene.IntensityMask = scene.PreviousObj.IntensityMask;
                        scene.IntensityText = scene.PreviousObj.IntensityText;
                        if (!scene.PreviousObj.IntensityMask)
                            scene.IntensityValueModel.Value = scene.PreviousObj.IntensityValueModel.Value;

                        scene.ColorTemperatureMask = scene.PreviousObj.ColorTemperatureMask;
                        scene.ColorTemperatureText = scene.PreviousObj.ColorTemperatureText;
                        if (!scene.PreviousObj.ColorTemperatureMask)
                            scene.ColorTemperatureValueModel.Value = scene.PreviousObj.ColorTemperatureValueModel.Value;
                    }

                    CheckItemValid(scene);

                    // Cleared so the next opening of the dialog starts unconfirmed.
                    scene.Reconfirm = false;
                };

                // The snapshot is taken before the modal dialog opens, and the Closing handler
                // restores from it.
                scene.PreviousObj = (SceneSettingViewModel)scene.Clone();
                await settingWindow.ShowDialog(OwnerWindow);
            });

            scene.ActivateCommand = ReactiveUI.ReactiveCommand.CreateFromTask<string>(async index =>
            {
                // Picks the list by numeric index, then finds the scene by its string Index; First
                // throws if nothing matches. The recall command is 0x10 plus the index, so scene 3
                // gives 0x13.
                var sceneObj = (int.Parse(index) > 7 ? this.Scene_8_To_15_Models : this.Scene_0_To_7_Models).Where(x => x.Index == index).First();
                int RecallSceneBaseAddr = 0x10;
                await DALIManager.SendDataWithoutAnswer((byte)SelectedNode.ShortAddress, (byte)(RecallSceneBaseAddr + int.Parse(sceneObj.Index)), DaliAddressType.SHORT_ADDRESS);
            });

            scene.ConfirmCommand = ReactiveUI.ReactiveCommand.CreateFromTask<string>(async index =>
            {
                var settingType = 8;  // DALI(DT8 Color Control)
                var setSceneBaseAddr = 0x40;

                scene.ConfirmButtonText = "Saving...";

                SceneSettingViewModel sceneObj = (int.Parse(index) > 7 ? this.Scene_8_To_15_Models : this.Scene_0_To_7_Models).Where(x => x.Index == index).First();
                // Set before sending, so the Closing handler triggered at the end keeps the edited
                // values.
                scene.Reconfirm = true;

                var success = false;

                await DALIManager.SendStartQuiescentModeCmd();
                if (sceneObj.WithColorTemperature)
                {
                    int c_light_dtr0 = 0xFF;
                    int nc_light_dtr0 = 0xFF;

                    // A masked colour temperature leaves both bytes at 0xFF. Otherwise the mirek
                    // value is split into a high byte for DTR1 and a low byte for DTR0, so 370
                    // (0x0172) gives 0x01 and 0x72.
                    if (!sceneObj.ColorTemperatureMask)
                    {
                        var mirek = ColorUtil.ColorTemperatureToMirek(sceneObj.ColorTemperatureValueModel.Value ?? 0xFFFF);      // 冷暖色温范围：2.7K-6.5K，mirek档位：153-370
                        c_light_dtr0 = (mirek >> 8) & 0xFF;
                        nc_light_dtr0 = mirek & 0xFF;
                    }

                    var s1 = (await DALIManager.Send102DTR1Cmd((byte)c_light_dtr0)).success;
                    var s2 = (await DALIManager.Send102DTR0Cmd((byte)nc_light_dtr0)).success;
                    // Device type 8 is enabled right before the extended command is sent. 0x01 |
                    // 0xE6 evaluates to 0xE7.
                    var s3 = (await DALIManager.SendEnableDeviceType((byte)settingType)).success;
                    var s4 = await DALIManager.SendDataWithoutAnswer((byte)SelectedNode.ShortAddress, (byte)(0x01 | 0xE6), DaliAddressType.SHORT_ADDRESS);

                    success = s1 && s2 && s3 && s4;
                }

                // A masked intensity or a null slider value puts 0xFF in DTR0. The store command
                // is 0x40 plus the index and is sent with repeat, so scene 9 gives 0x49.
                var s5 = (await DALIManager.Send102DTR0Cmd((byte)(sceneObj.IntensityMask ? 0xFF : sceneObj.IntensityValueModel.Value ?? 0xFF))).success;
                var s6 = await DALIManager.SendDataWithoutAnswer((byte)SelectedNode.ShortAddress, (byte)(setSceneBaseAddr + int.Parse(sceneObj.Index)), DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.REPEAT);
                success = s5 && s6;
                await DALIManager.SendStopQuiescentModeCmd();

                scene.ConfirmButtonText = "OK";

                // Closing runs the Closing handler. With Reconfirm set, it only rechecks validity
                // and clears the flag.
                sceneObj.SelfWindow.Close();
            });

            return scene;
        };

        // Indexes 0–7 and 8–15 go into separate lists, and both commands rely on this split when
        // looking up a scene.
        for (int i = 0; i < 8; i++)
            Scene_0_To_7_Models.Add(initScene(i.ToString()));

        for (int i = 8; i < 16; i++)
            Scene_8_To_15_Models.Add(initScene(i.ToString()));
    }

    public List<ParamItemType> GetParams()
    {
        return [new ParamItemType()];
    }

    public void Update(ParamItemType item, bool? isChannel2)
    {
    }
}
