/*
 * Edits one channel of memory bank 207 data: luminaire rated life, source rated starts, and a
 * control gear reference temperature that this object receives rather than creates. GetParams
 * turns the current values into raw JSON properties plus readable report lines, and
 * Update(ParamItemType) reads them back. The isChannel2 flag picks the property name suffix (0 or
 * 1) and the section. A masked field is written as an all-ones sentinel, and reading that sentinel
 * back sets the mask again. Update(Product) must run before GetParams, which reads the product's
 * identity.
 */
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Product.Items;
using NORMEMEX.Common.Products;
using NORMEMEX.ViewModels.Common;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.ViewModels.Interfaces;
using DynamicData.Binding;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Reactive;
using static NORMEMEX.Common.Config.Parameters;

namespace NORMEMEX.ViewModels.Controls.Configs;


public class MemoryBank207ChannelViewModel : ViewModelBase, IChannelViewModel, IValidation
{
    /// <summary>
    /// Set only by Update(Product); GetParams dereferences its IdentModel, so calling GetParams
    /// before Update(Product) fails.
    /// </summary>
    private Product NewProduct;

    /// <summary>
    /// False selects the "0" property names and SECTION_CHANNEL_01; true selects the "1" names and
    /// SECTION_CHANNEL_02.
    /// </summary>
    private bool isChannel2;

    [Reactive]
    public ValueWithMaskItemView RatedMedianUsefulLifeOfLuminaire
    {
        get;
        set;
    }

    /// <summary>
    /// Supplied by the constructor; the subpage passes one instance to both channels, so an edit
    /// made through either channel appears in both.
    /// </summary>
    [Reactive]
    public ValueWithMaskItemView InternalControlGearRefTemperature
    {
        get;
        set;
    }

    [Reactive]
    public ValueWithMaskItemView RatedMedianUsefulLifeSourceState
    {
        get;
        set;
    }

    /// <summary>
    /// Subtracts 60 from the stored value to get the extended value: 85 gives 25, and null is
    /// treated as 0, giving -60.
    /// </summary>
    public static int ConvertICGT(int? value)
    {
        return value.GetValueOrDefault() - 60;
    }

    /// <summary>
    /// Multiplies the stored value by 100: 20 gives 2000, and null gives 0.
    /// </summary>
    public static int ConvertRUST(int? value)
    {
        return value.GetValueOrDefault() * 100;
    }

    public MemoryBank207ChannelViewModel(bool isChannel2, ValueWithMaskItemView tempVM)
    {
        this.isChannel2 = isChannel2;

        this.InternalControlGearRefTemperature = tempVM;

        RatedMedianUsefulLifeOfLuminaire = new ValueWithMaskItemView();
        RatedMedianUsefulLifeOfLuminaire.Title = "Rated Median Useful Life of Luminaire [0,253]";
        RatedMedianUsefulLifeOfLuminaire.Unit = "Khrs";
        RatedMedianUsefulLifeOfLuminaire.Minimum = 0;
        // 0xFD is 253, matching the title's range; 255 is kept out of range because GetParams and
        // Update use it as the mask sentinel.
        RatedMedianUsefulLifeOfLuminaire.Maximum = 0xFD;
        RatedMedianUsefulLifeOfLuminaire.Value = 0;

        RatedMedianUsefulLifeSourceState = new ValueWithMaskItemView();
        RatedMedianUsefulLifeSourceState.Title = "Rated Median Useful Life Source State [0,65533]";
        RatedMedianUsefulLifeSourceState.Minimum = 0;
        // 0xFFFD is 65533; this 16-bit field uses 0xFFFF as its mask sentinel instead of 255.
        RatedMedianUsefulLifeSourceState.Maximum = 0xFFFD;
        RatedMedianUsefulLifeSourceState.Unit = "Starts";
        RatedMedianUsefulLifeSourceState.IsExtended = true;
        // ConvertRUST is attached as this field's conversion; the report shows ExtendValue, while
        // the JSON carries the raw Value.
        RatedMedianUsefulLifeSourceState.ConvertToExtendValue = (ValueWithMaskItemView.ConvertToExtendValueDelegate)ConvertRUST;
        RatedMedianUsefulLifeSourceState.Value = 0;
    }

    public void Update(Product product)
    {
        NewProduct = product;
    }

    /// <summary>
    /// Builds two parallel lists, raw JSON properties and report lines, then hands both to
    /// WritePropsToParamItem under the memory bank 207 name, a group name and this channel's
    /// section.
    /// </summary>
    public ParamItemType GetParams()
    {
        ParamItemType result = new ParamItemType();
        List<PropJsonType> list = new List<PropJsonType>();
        List<PropReportItemType> list2 = new List<PropReportItemType>();

        var sectionName = isChannel2 ? SectionNames.SECTION_CHANNEL_02 : SectionNames.SECTION_CHANNEL_01;
        if (isChannel2)
        {
            // A masked or null value becomes 255; an unmasked 50 is written as 50 and reported as
            // "50Khrs".
            list.Add(new PropJsonType
            {
                propName = "rated_median_useful_life_of_luminaire1",
                value = RatedMedianUsefulLifeOfLuminaire.IsMaskChecked ? 255 : (RatedMedianUsefulLifeOfLuminaire.Value ?? 255)
            });

            list2.Add(new PropReportItemType
            {
                name = "Rated Median Useful Life Of Luminaire",
                section = sectionName,
                value = $"{(RatedMedianUsefulLifeOfLuminaire.IsMaskChecked ? "MASK" : $"{RatedMedianUsefulLifeOfLuminaire.Value}" + "Khrs")}"
            });

        }
        else
        {
            list.Add(new PropJsonType
            {
                propName = "rated_median_useful_life_of_luminaire0",
                value = RatedMedianUsefulLifeOfLuminaire.IsMaskChecked ? 255 : (RatedMedianUsefulLifeOfLuminaire.Value ?? 255)
            });

            list2.Add(new PropReportItemType
            {
                name = "Rated Median Useful Life Of Luminaire",
                section = sectionName,
                value = $"{(RatedMedianUsefulLifeOfLuminaire.IsMaskChecked ? "MASK" : $"{RatedMedianUsefulLifeOfLuminaire.Value}" + "Khrs")}"
            });
        }

        // The temperature is written under both the "1" and the "0" name with the same value,
        // whichever channel this is, and only one report line is added.
        list.Add(new PropJsonType
        {
            propName = "internal_control_gear_reference_temperature1",
            value = InternalControlGearRefTemperature.IsMaskChecked ? 255 : (InternalControlGearRefTemperature.Value ?? 255)
        });

        list.Add(new PropJsonType
        {
            propName = "internal_control_gear_reference_temperature0",
            value = InternalControlGearRefTemperature.IsMaskChecked ? 255 : (InternalControlGearRefTemperature.Value ?? 255)
        });

        // The report uses the raw Value, not ExtendValue, so a stored 85 appears as "85℃".
        list2.Add(new PropReportItemType
        {
            name = "Internal Control Gear Reference Temperature",
            section = sectionName,
            value = $"{(InternalControlGearRefTemperature.IsMaskChecked ? "MASK" : $"{InternalControlGearRefTemperature.Value}" + "℃")}"
        });

        if (isChannel2)
        {
            // Masked or null gives 0xFFFF; an unmasked 20 is written as 20 but reported as
            // "2000Starts", via ExtendValue.
            list.Add(new PropJsonType
            {
                propName = "rated_median_useful_life_of_source_starts1",
                value = RatedMedianUsefulLifeSourceState.IsMaskChecked ? 0xFFFF : (RatedMedianUsefulLifeSourceState.Value ?? 0xFFFF)
            });

            list2.Add(new PropReportItemType
            {
                name = "Rated Median Useful Life Of Source Starts",
                section = sectionName,
                value = $"{(RatedMedianUsefulLifeSourceState.IsMaskChecked ? "MASK" : $"{RatedMedianUsefulLifeSourceState.ExtendValue}" + "Starts")}"
            });
        }
        else
        {
            // On channel 1 the report shows ExtendValue, which is the stored value times 100.
            // Channel 2 reports the same converted value.
            list.Add(new PropJsonType
            {
                propName = "rated_median_useful_life_of_source_starts0",
                value = RatedMedianUsefulLifeSourceState.IsMaskChecked ? 0xFFFF : (RatedMedianUsefulLifeSourceState.Value ?? 0xFFFF)
            });
            list2.Add(new PropReportItemType
            {
                name = "Rated Median Useful Life Of Source Starts",
                section = sectionName,
                value = $"{(RatedMedianUsefulLifeSourceState.IsMaskChecked ? "MASK" : $"{RatedMedianUsefulLifeSourceState.ExtendValue}" + "Starts")}"
            });
        }

        // The group label depends on whether the product's device type and subtype appear in
        // BLEProductList; this read needs NewProduct to be set.
        string groupName = BLEProductList.IsBLEProduct(DriverType: NewProduct.IdentModel.DeviceType,
                DriverSubtype: NewProduct.IdentModel.DeviceSubType) ?
            "Luminaire Maintenance" : "Memory Bank 207";
        result = Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_MEMORY_BANK_207_NAME, groupName, sectionName, list, list2);
        return result;
    }

    /// <summary>
    /// Walks every property in the item. Luminaire and source-starts entries are applied only when
    /// their suffix matches this channel; temperature entries are always applied. A sentinel value
    /// sets the mask and leaves Value as it was; any other value clears the mask and stores it.
    /// </summary>
    public void Update(ParamItemType item)
    {
        item.props.ForEach(delegate (PropItemType it)
        {
            if (it.name == "rated_median_useful_life_of_luminaire0")
            {
                if (!isChannel2)
                {
                    if (it.value == 0xFF)
                    {
                        RatedMedianUsefulLifeOfLuminaire.IsMaskChecked = true;
                    }
                    else
                    {
                        RatedMedianUsefulLifeOfLuminaire.IsMaskChecked = false;
                        RatedMedianUsefulLifeOfLuminaire.Value = Convert.ToInt32(it.value!);
                    }
                }
            }
            else if (it.name == "rated_median_useful_life_of_luminaire1")
            {
                if (isChannel2)
                {
                    if (it.value == 0xFF)
                    {
                        RatedMedianUsefulLifeOfLuminaire.IsMaskChecked = true;
                    }
                    else
                    {
                        RatedMedianUsefulLifeOfLuminaire.IsMaskChecked = false;
                        RatedMedianUsefulLifeOfLuminaire.Value = Convert.ToInt32(it.value!);
                    }
                }
            }
            else if (it.name == "internal_control_gear_reference_temperature0" || it.name == "internal_control_gear_reference_temperature1")
            {
                if (it.value == 0xFF)
                {
                    InternalControlGearRefTemperature.IsMaskChecked = true;
                }
                else
                {
                    InternalControlGearRefTemperature.IsMaskChecked = false;
                    InternalControlGearRefTemperature.Value = Convert.ToInt32(it.value!);
                    // Here ExtendValue is set directly as well; 85 gives 25.
                    InternalControlGearRefTemperature.ExtendValue = ConvertICGT((int?)it.value);

                }
            }
            else if (it.name == "rated_median_useful_life_of_source_starts0")
            {
                if (!isChannel2)
                {
                    if (it.value == 0xFFFF)
                    {
                        RatedMedianUsefulLifeSourceState.IsMaskChecked = true;
                    }
                    else
                    {
                        RatedMedianUsefulLifeSourceState.IsMaskChecked = false;
                        RatedMedianUsefulLifeSourceState.Value = Convert.ToInt32(it.value!);
                        // A read value of 20 stores Value 20 and ExtendValue 2000.
                        RatedMedianUsefulLifeSourceState.ExtendValue = ConvertRUST((int?)it.value);
                    }
                }
            }
            else if (it.name == "rated_median_useful_life_of_source_starts1")
            {
                if (isChannel2)
                {
                    if (it.value == 0xFFFF)
                    {
                        RatedMedianUsefulLifeSourceState.IsMaskChecked = true;
                    }
                    else
                    {
                        RatedMedianUsefulLifeSourceState.IsMaskChecked = false;
                        RatedMedianUsefulLifeSourceState.Value = Convert.ToInt32(it.value!);
                        RatedMedianUsefulLifeSourceState.ExtendValue = ConvertRUST((int?)it.value);
                    }
                }
            }
        });
    }

    /// <summary>
    /// Always reports valid with an empty message list; no range check is done here.
    /// </summary>
    public ValidationMessage Validate()
    {
        return new ValidationMessage
        {
            IsValid = true,
            Messages = new List<string>()
        };
    }
}
