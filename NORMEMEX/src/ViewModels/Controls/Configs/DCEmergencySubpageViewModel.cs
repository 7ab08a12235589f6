/*
 * Edits DC emergency settings for one or two output channels and converts them to and from
 * parameter items. DCEmergencyChannelViewModel keeps one channel's enable flag, emergency level,
 * optional colour temperature and two lock flags. Its GetParams turns these into properties plus
 * report rows, and Update(ParamItemType) reads them back by property name.
 * DCEmergencySubpageViewModel owns a channel-1 and a channel-2 instance, forwards the product to
 * both, routes incoming items by channel, and returns one item or two. Each channel writes under
 * its own data name, chosen by the isChannel2 flag fixed at construction.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;

using NORMEMEX.ViewModels.Common;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.ViewModels.Interfaces;
using NORMEMEX.Common.Products;
using NORMEMEX.Common.Product.Items;

namespace NORMEMEX.ViewModels.Controls.Configs;

public class DCEmergencyChannelViewModel : ViewModelBase, IChannelViewModel, IValidation
{
    private bool _DisplayDCLightLevelAndParamLocked = true;
    private bool isChannel2;
    private Product? NewProduct;

    /// <summary>
    /// Setting this also recomputes ShowOptions: it is false for a Bluetooth product whatever the
    /// value, and otherwise equals the value. ShowOptions is not recomputed when IsBluetoothProduct
    /// changes later.
    /// </summary>
    public bool DisplayDCLightLevelAndParamLocked
    {
        get => _DisplayDCLightLevelAndParamLocked;
        set
        {
            if (IsBluetoothProduct)
            {
                ShowOptions = false;
            }
            else
            {
                ShowOptions = value;
            }
            this.RaiseAndSetIfChanged(ref _DisplayDCLightLevelAndParamLocked, value);
        }
    }

    [Reactive]
    public SliderViewModel EmergencyLevelVM { get; set; }


    [Reactive]
    public SliderViewModel EmergencyColorTemperatureVM { get; set; }

    [Reactive]
    public bool IsSupportEmergencyColorTemperature { get; set; }

    [Reactive]
    public bool Enabled { get; set; }

    [Reactive]
    public bool EnableDCLightLevelLocked { get; set; }

    [Reactive]
    public bool EnableDCLigtParameterLocked { get; set; }

    /// <summary>
    /// The isChannel2 flag given here fixes the report section and the data name that GetParams
    /// uses for the life of the instance.
    /// </summary>
    public DCEmergencyChannelViewModel(bool isChannel2)
    {
        ShowOptions = true;
        IsBluetoothProduct = false;
        this.isChannel2 = isChannel2;
        EmergencyLevelVM = new SliderViewModel(min: 1, initValue: 1, max: 100);
        EmergencyLevelVM.Unit = "%";

        EmergencyColorTemperatureVM = new SliderViewModel(2700, 1500, 6666);
        EmergencyColorTemperatureVM.Unit = "K";
        // The extend mask lets the user pick a mask state instead of a temperature; GetParams
        // writes that state as 65535.
        EmergencyColorTemperatureVM.WithExtendMask = true;

    }

    [Reactive]
    public bool ShowOptions { get; set; }


    [Reactive]
    public bool IsBluetoothProduct { get; set; }

    public void Update(Product product)
    {
        NewProduct = product;
        // Bluetooth is decided from the product's device type and subtype. This only sets
        // IsBluetoothProduct; ShowOptions follows on the next DisplayDCLightLevelAndParamLocked
        // assignment.
        var isBluetooth = BLEProductList.IsBLEProduct(product.IdentModel.DeviceType, product.IdentModel.DeviceSubType);
        IsBluetoothProduct = isBluetooth;
    }

    /// <summary>
    /// Properties and report rows are built side by side, and each report row carries the channel
    /// section so that rows from the two channels can be told apart.
    /// </summary>
    public ParamItemType GetParams()
    {
        ParamItemType item = new();
        var items = new List<PropJsonType>();
        var reports = new List<PropReportItemType>();
        var section = isChannel2 ? SectionNames.SECTION_CHANNEL_02 : SectionNames.SECTION_CHANNEL_01;

        items.Add(new PropJsonType
        {
            propName = "emergency_enable",
            value = Enabled ? 1 : 0
        });
        reports.Add(new PropReportItemType { name = "Enabled", value = Enabled.ToString(), section = section });

        // A null slider value falls back to the slider's minimum, 1 here, so the property always
        // gets a number; the report row uses the raw value.
        items.Add(new PropJsonType { propName = "emergency_level",
            value = EmergencyLevelVM.Value ?? EmergencyLevelVM.Min });
        reports.Add(new PropReportItemType { name = "Level", value = $"{EmergencyLevelVM.Value}%", section = section });

        // When colour temperature is unsupported, 65535 is still written but no report row is
        // added. When it is supported, a selected mask writes 65535 and reports MASK; otherwise a
        // value of 3000 writes 3000 and reports 3000K.
        if (IsSupportEmergencyColorTemperature)
        {
            items.Add(new PropJsonType
            {
                propName = "emergency_color_temperature",
                value = EmergencyColorTemperatureVM.ExtendMaskSelected ? 65535 : EmergencyColorTemperatureVM.Value ?? EmergencyColorTemperatureVM.Min
            });
            reports.Add(new PropReportItemType
            {
                name = "Color Temperature",
                value = EmergencyColorTemperatureVM.ExtendMaskSelected ? "MASK" : $"{EmergencyColorTemperatureVM.Value}K",
                section = section
            });
        }
        else
        {
            items.Add(new PropJsonType { propName = "emergency_color_temperature", value = 65535 });
        }


        items.Add(new PropJsonType
        {
            propName = "dc_light_level_locked",
            value = EnableDCLightLevelLocked ? 1 : 0,
        });
        reports.Add(new PropReportItemType { name = "DC Light Level Locked", value=EnableDCLightLevelLocked.ToString(), section = section });

        items.Add(new PropJsonType { propName = "dali_parameter_locked", value = EnableDCLigtParameterLocked ? 1 : 0 });
        reports.Add(new PropReportItemType { name = "DALI Parameter Locked", value = EnableDCLigtParameterLocked.ToString(), section = section });

        // Channel 2 goes under the SET2 data name and channel 1 under SET, both with the same
        // title and the section chosen above.
        if (isChannel2)
        {
            item = Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_DIAGNOSTICS_SET2_NAME, "DC Emergency", section, items, reports);
        }
        else
        {
            item = Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_DIAGNOSTICS_SET_NAME, "DC Emergency", section, items, reports);
        }
        return item;
    }

    public void Update(ParamItemType item)
    {
        // Props are matched by name. Unknown names are ignored, and props missing from the item
        // leave the current values as they are.
        item.props.ForEach(it =>
        {
            if (it.name == "emergency_level")
            {
                EmergencyLevelVM.Value = (int)it.value;
            }
            else if (it.name == "emergency_enable")
            {
                // Only a value of exactly 1 means true; 0 or any other number gives false.
                Enabled = it.value == 1 ? true : false;
            }
            else if (it.name == "dc_light_level_locked")
            {
                EnableDCLightLevelLocked = it.value == 1 ? true : false;
            }
            else if (it.name == "dali_parameter_locked")
            {
                EnableDCLigtParameterLocked = it.value == 1 ? true : false;
            }
            else if (it.name == "emergency_color_temperature")
            {
                // Both 0 and 65535 select the mask and leave the slider value untouched. For
                // example, 4000 clears the mask and sets the slider to 4000.
                if (it.value == 0 || it.value == 65535)
                {
                    EmergencyColorTemperatureVM.ExtendMaskSelected = true;
                }
                else
                {
                    EmergencyColorTemperatureVM.ExtendMaskSelected = false;
                    EmergencyColorTemperatureVM.Value = Convert.ToInt32(it.value);
                }
            }
        });
    }

    /// <summary>
    /// Channel settings always validate as valid with an empty message list.
    /// </summary>
    public ValidationMessage Validate()
    {
        return new ValidationMessage
        {
             IsValid = true,
             Messages = new()
        };
    }
}

/// <summary>
/// Holds both channel view models; the channel-2 instance exists even when only one channel is in
/// use.
/// </summary>
public class DCEmergencySubpageViewModel : ViewModelBase, ISubpageViewModel, IValidation
{
    private Product? NewProduct;
    private bool _WithTwoChannel;

    [Reactive]
    public bool IsSupport { get; set; }

    [Reactive]
    public int TabIndex { get; set; }

    [Reactive]
    public bool ShowChannelTabs { get; set; }

    [Reactive]
    public bool HasChannel2 { get; set; }

    /// <summary>
    /// Clearing this resets TabIndex to 0 first, so the view returns to the channel-1 tab.
    /// </summary>
    public bool WithTwoChannel
    {
        get => _WithTwoChannel;
        set
        {
            if (value == false)
            {
                TabIndex = 0;
            }
            this.RaiseAndSetIfChanged(ref _WithTwoChannel, value);
        }
    }
    [Reactive]
    public DCEmergencyChannelViewModel Channel01VM { get; set; }

    [Reactive]
    public DCEmergencyChannelViewModel Channel02VM { get; set; }

    public DCEmergencySubpageViewModel()
    {
        IsSupport = true;
        TabIndex = 0;
        ShowChannelTabs = true;
        HasChannel2 = false;

        Channel01VM = new DCEmergencyChannelViewModel(false);
        Channel02VM = new DCEmergencyChannelViewModel(true);
    }

    public List<ParamItemType> GetParams()
    {
        // Output size follows HasChannel2, which turns true once a channel-2 item has been loaded.
        // The result is either channel 1 alone or channel 1 followed by channel 2.
        if (HasChannel2)
        {
            return new List<ParamItemType>
            {
                Channel01VM.GetParams(),
                Channel02VM.GetParams()
            };
        }
        else return new List<ParamItemType> { Channel01VM.GetParams() };
    }

    public void Update(Product product)
    {
        NewProduct = product;
        Channel01VM.Update(product);
        Channel02VM.Update(product);
    }


    public void Update(ParamItemType item, bool? isChannel2 = false)
    {
        // A null isChannel2 counts as channel 1. A channel-2 item switches HasChannel2 on, and
        // nothing here switches it back off.
        if(isChannel2 ?? false)
        {
            HasChannel2 = true;
            Channel02VM.Update(item);
        }
        else
        {
            Channel01VM.Update(item);
        }
    }

    public ValidationMessage Validate()
    {
        ValidationMessage message = new();
        message.Messages = new List<string>();
        // Validation follows WithTwoChannel instead of HasChannel2. When it is set, both results
        // are merged with channel 1's messages first, and the result is valid only if both are;
        // otherwise channel 1's result is returned.
        if (WithTwoChannel)
        {
            var msg1 = Channel01VM.Validate();
            var msg2 = Channel02VM.Validate();
            message.Messages.AddRange(msg1.Messages);
            message.Messages.AddRange(msg2.Messages);
            message.IsValid = msg1.IsValid && msg2.IsValid;
            return message;
        }
        else return Channel01VM.Validate();
    }
}
