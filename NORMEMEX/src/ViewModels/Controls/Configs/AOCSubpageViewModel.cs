/*
 * Holds a product's AOC current settings for editing. SetProduct reads the device type and subtype
 * to choose which options and limits apply. Update loads values from a parameter item, and
 * GetParams writes the current value back as one parameter item with report rows. Validate checks
 * the range the product allows. ShowAOCOptions, set by SetProduct, decides whether Update takes
 * the maximum from the item, and OptionIndex and MaxCurrent keep each other in step in both
 * directions.
 */
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Product.Items;
using NORMEMEX.Common.Protocols;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.ViewModels.Interfaces;

using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Config = NORMEMEX.Common.Config;
using Mapping = NORMEMEX.Common.Mapping;

namespace NORMEMEX.ViewModels.Controls.Configs;

public class AOCSubpageViewModel : ViewModelBase, ISubpageViewModel, IValidation
{
    private NORMEMEX.Common.Products.Product ident;
    private int _MinCurrent;
    private int _OptionIndex;
    private int _MaxCurrent;
    private int? _AOCCurrentValue;
    private int? _AOCChannel1Value;
    private bool _SupportAOC;

    public int MinCurrent
    {
        get => _MinCurrent;
        set => this.RaiseAndSetIfChanged(ref _MinCurrent, value);
    }

    [Reactive]
    public bool ShowAOCOptions { get; set; }

    public int OptionIndex
    {
        get => _OptionIndex;
        set
        {
            // Only products with AOC options map the option to a maximum: index 1 gives 1050 and
            // index 0 gives 770. Any other index, or a product without options, leaves MaxCurrent
            // unchanged, and Update maps these two values back to the same indices.
            if (ShowAOCOptions)
            {
                switch (value)
                {
                    case 1:
                        MaxCurrent = 1050;
                        break;
                    case 0:
                        MaxCurrent = 770;
                        break;
                }
            }

            this.RaiseAndSetIfChanged(ref _OptionIndex, value);
        }
    }

    public int MaxCurrent
    {
        get => _MaxCurrent;
        set => this.RaiseAndSetIfChanged(ref _MaxCurrent, value);
    }

    public int? AOCCurrentValue
    {
        get => _AOCCurrentValue;
        set
        {
            // A cleared input falls back to MinCurrent. When the stored value already equals
            // MinCurrent, it is first moved to MinCurrent + 1. RaiseAndSetIfChanged only notifies
            // on a change, so this makes it fire twice and a bound control shows the minimum again
            // instead of staying empty.
            if (value == null)
            {
                if (_AOCCurrentValue == _MinCurrent)
                {
                    this.RaiseAndSetIfChanged(ref _AOCCurrentValue, (_MinCurrent + 1));
                }

                this.RaiseAndSetIfChanged(ref _AOCCurrentValue, _MinCurrent);
            }
            else
            {
                this.RaiseAndSetIfChanged(ref _AOCCurrentValue, value);
            }
        }
    }

    public int? AOCChannel1Value
    {
        get => _AOCChannel1Value;
        set
        {
            // Same fallback as AOCCurrentValue, read through the MinCurrent property rather than
            // its field.
            if (value == null)
            {
                if (_AOCChannel1Value == MinCurrent)
                {
                    this.RaiseAndSetIfChanged(ref _AOCChannel1Value, (MinCurrent + 1));
                }

                this.RaiseAndSetIfChanged(ref _AOCChannel1Value, (MinCurrent));
            }
            else
            {
                this.RaiseAndSetIfChanged(ref _AOCChannel1Value, value);
            }
        }
    }

    public bool IsSupport
    {
        get => _SupportAOC;
        set => this.RaiseAndSetIfChanged(ref _SupportAOC, value);
    }

    [Reactive]
    public bool WithTwoChannels { get; set; }

    public bool IsTwoWire { get; set; }

    public AOCSubpageViewModel(bool isTwoWire)
    {
        IsTwoWire = isTwoWire;
    }

    [Reactive]
    public bool Only700mA { get; set; }

    public bool _850mALimit { get; set; }

    public void SetProduct(NORMEMEX.Common.Products.Product prod)
    {
        ident = prod;

        // ShowAOCOptions turns on the option list, the variant data name in GetParams and reading
        // the maximum in Update.
        var show = CM9D3A01ProductList.IsCM9D3A01Product(ident.IdentModel.DeviceType, ident.IdentModel.DeviceSubType);
        ShowAOCOptions = show;

        var sub = prod.IdentModel.DeviceSubType;
        var type = prod.IdentModel.DeviceType;

        // Device type 0x02 with subtype 0x4d limits the current to 300–750 in Validate, and
        // subtype 0x4f limits it to 300–850. Since the subtypes differ, SetProduct never sets both
        // flags.
        if ((prod.IdentModel.DeviceType == 0x02) && (prod.IdentModel.DeviceSubType == 0x4d))   // 0x02,0x4d
        {
            Only700mA = true;
        }
        else
        {
            Only700mA = false;
        }

        if ((prod.IdentModel.DeviceType == 0x02) && (prod.IdentModel.DeviceSubType == 0x4f))   // 0x02,0x4f
        {
            _850mALimit = true;
        }
        else
        {
            _850mALimit = false;
        }
    }

    public void Update(Config.ParamItemType item, bool? isChannel2 = false)
    {
        // Starts from the current values so that a property missing from the item keeps what the
        // page already shows. Convert.ToInt32 turns a null current into 0 here.
        var max = Convert.ToInt32(MaxCurrent);
        var channel0 = Convert.ToInt32(AOCCurrentValue);
        var channel1 = Convert.ToInt32(AOCChannel1Value);

        item.props.ForEach(a =>
        {
            if (a.name == "aoc_current")
            {
                channel0 = (int)a.value;
            }
            else if (a.name == "channel_02_aoc")
            {
                channel1 = (int)a.value;
            }
            else if (a.name == "maximum_aoc_current")
            {
                if (ShowAOCOptions)
                {
                    max = (int)a.value;
                }
            }
        });

        MaxCurrent = max;

        // Example: an item with maximum_aoc_current 1050 on a product with options gives
        // MaxCurrent 1050 and OptionIndex 1, whose setter writes the same 1050 back. Any other
        // maximum leaves OptionIndex as it was.
        if (ShowAOCOptions)
        {
            switch (MaxCurrent)
            {
                case 1050:
                    OptionIndex = 1;
                    break;

                case 770:
                    OptionIndex = 0;
                    break;
            }
        }

        // A non-null value, so the setter stores it directly with no fallback to MinCurrent.
        AOCCurrentValue = channel0;
    }

    public List<Config.ParamItemType> GetParams()
    {
        var props = new List<Mapping.PropJsonType>
        {
            new()
            {
             // Only the first channel's current is written, and the constructor argument fixes its
             // interface type.
             propName = "aoc_current",
             value = Convert.ToInt32(AOCCurrentValue),
             InterfaceType = IsTwoWire ? HIDCommand.InterfaceType.TwoWire : HIDCommand.InterfaceType.NFC,
            }
        };

        var reportItems = new List<Config.PropReportItemType>
        {
         new()
         {
          name = "AOC",
          value = $"{Convert.ToInt32(AOCCurrentValue)}mA"
         },
         new()
         {
          name = "Minimum AOC",
          value = $"{Convert.ToInt32(MinCurrent)}mA"
         },
         new()
         {
          name = "Maximum AOC",
          value = $"{Convert.ToInt32(MaxCurrent)}mA"
         },
        };

        // Products with AOC options are written under the variant data name.
        var dataName = ShowAOCOptions ? NFCDataNames.NFC_DATA_ADDR_FUNC_AOC_VARIANT_01_NAME : NFCDataNames.NFC_DATA_ADDR_FUNC_AOC_NAME;

        return
        [
            Config.Parameters.WritePropsToParamItem(dataName.ToString(), "AOC", SectionNames.SECTION_DEFAULT, props, reportItems)
        ];
    }

    public NORMEMEX.ViewModels.Interfaces.ValidationMessage Validate()
    {
        // A null AOCCurrentValue makes both lifted comparisons false, so it passes each range
        // check. With neither flag set, every value is valid.
        if (Only700mA)
        {
            if (AOCCurrentValue > 750 || AOCCurrentValue < 300)
            {
                return new NORMEMEX.ViewModels.Interfaces.ValidationMessage
                {
                    IsValid = false,
                        Messages = [
                        "Aoc Current must between 300 and 750 for this product."
                        ]
                };
            }
        }

        if (_850mALimit)
        {
            if (AOCCurrentValue > 850 || AOCCurrentValue < 300)
            {
                return new NORMEMEX.ViewModels.Interfaces.ValidationMessage
                {
                    IsValid = false,
                        Messages = [
                        "Aoc Current must between 300 and 850 for this product."
                        ]
                };
            }
        }

        return new NORMEMEX.ViewModels.Interfaces.ValidationMessage
        {
            IsValid = true
        };
    }
}
