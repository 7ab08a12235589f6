/*
 * Holds one channel's lamp-on time and lifetime in hours for display, and converts them to and
 * from the byte props of a parameter item. The normal variant carries the lamp time as four
 * set_lamp_on_time bytes, written to a diagnostics address chosen by channel. The CM9D3A01 variant
 * keeps two flagged areas: Update reads the valid area with the larger count, and GetParams then
 * writes the other area. Both methods branch on VariantVersion, so SetVariantVersion has to come
 * first. Without an Update first, the variant writes area 1. The lifetime is only read; GetParams
 * never writes it back.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Utils;
using NORMEMEX.ViewModels.Controls.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.Controls.Configs;

public class LampOnTimeChannelViewModel : ViewModelBase, IChannelViewModel
{
    /// <summary>
    /// A value of 1 selects the two-area layout; any other value, including the default 0, takes
    /// the normal branch.
    /// </summary>
    public static readonly int VARIANT_VERSION_FOR_CM9D3A01 = 1;
    public static readonly int VARIANT_VERSION_FOR_NORMAL = 0;

    /// <summary>
    /// Selects the report section in both variants, and the write address in the normal variant.
    /// </summary>
    private readonly bool isChannel2;

    public LampOnTimeChannelViewModel(bool isChannel2)
    {
        VariantVersion = VARIANT_VERSION_FOR_NORMAL;
        WRITE_LAMPTIME_A = false;
        CURRENT_USE_LIFETIME_A = false;
        this.ShowLifetime = false;
        this.isChannel2 = isChannel2;
    }

    private int VariantVersion;

    /// <summary>
    /// Chooses the area that GetParams writes: true writes area 0, false writes area 1, and null
    /// (no valid area found) also writes area 0.
    /// </summary>
    private bool? WRITE_LAMPTIME_A;

    /// <summary>
    /// True when Update read the lifetime from area 0, false for area 1, null when neither area is
    /// flagged valid.
    /// </summary>
    private bool? CURRENT_USE_LIFETIME_A;

    /// <summary>
    /// The source of the four bytes in GetParams; the hours setter keeps it equal to hours times
    /// 3600.
    /// </summary>
    private long LampOnTimeInSeconds;

    private double? _LampOnTimeInHours;

    private long LifeTimeInSeconds;

    private double? _LifeTimeInInHours;

    [Reactive] public bool ShowLifetime { get; set; }

    public double? LampOnTimeInHours
    {
        get => _LampOnTimeInHours;
        // Null is treated as 0. RaiseAndSetIfChanged only notifies when the value differs, so if
        // the field is already 0 it is first set to 0.1 and then to 0, which gives two change
        // notifications and makes a cleared binding show 0 again.
        set
        {
            if (value == null)
            {
                value = 0;
                if (_LampOnTimeInHours == 0)
                {
                    this.RaiseAndSetIfChanged(ref _LampOnTimeInHours, 0.1);
                }
                this.RaiseAndSetIfChanged(ref _LampOnTimeInHours, 0);
            }
            else
            {
                this.RaiseAndSetIfChanged(ref _LampOnTimeInHours, value);
            }
            // For example, 1.5 hours gives 5400 seconds. Fractions of a second are rounded by
            // Convert.ToInt64.
            LampOnTimeInSeconds = Convert.ToInt64(value * 3600);
        }
    }

    public double? LifeTimeInInHours
    {
        get => _LifeTimeInInHours;
        // Same null handling and hours-to-seconds sync as LampOnTimeInHours.
        set
        {
            if (value == null)
            {
                value = 0;
                if (_LifeTimeInInHours == 0)
                {
                    this.RaiseAndSetIfChanged(ref _LifeTimeInInHours, 0.1);
                }
                this.RaiseAndSetIfChanged(ref _LifeTimeInInHours, 0);
            }
            else
            {
                this.RaiseAndSetIfChanged(ref _LifeTimeInInHours, value);
            }
            LifeTimeInSeconds = Convert.ToInt64(value * 3600);
        }
    }

    /// <summary>
    /// Only stores the value; nothing is re-read or recomputed until the next Update or GetParams.
    /// </summary>
    public void SetVariantVersion(int variantVersion)
    {
        VariantVersion = variantVersion;
    }

    public ParamItemType GetParams()
    {
        var item = new ParamItemType();
        var props = new List<PropJsonType>();
        var props_report = new List<PropReportItemType>();
        var section = isChannel2 ? SectionNames.SECTION_CHANNEL_02 : SectionNames.SECTION_CHANNEL_01;
        // Update splits the item back into the same four byte indexes and rejoins them with
        // BytesToLong(…, false).
        var _lamptimeInSeconds = CommonUtils.SpitInt32ToBytes(LampOnTimeInSeconds);
        if (VariantVersion == VARIANT_VERSION_FOR_CM9D3A01)
        {
            // Null is handled like true, so when no area was valid the time goes to area 0.
            if (WRITE_LAMPTIME_A == true || WRITE_LAMPTIME_A == null)
            {
                // Writes 0xaa for the area being written and 0xff for the other. Update accepts
                // only 0xaa as valid, so a later read finds just this area.
                props.Add(new PropJsonType
                {
                    propName = "lamp_on_time_area_0_flag",
                    value = 0xaa
                });
                props.Add(new PropJsonType
                {
                    propName = "lamp_on_time_area_1_flag",
                    value = 0xff
                });
                props.Add(new PropJsonType
                {
                    propName = "lamp_on_time_area_0_0",
                    value = _lamptimeInSeconds[0]
                });
                props.Add(new PropJsonType
                {
                    propName = "lamp_on_time_area_0_1",
                    value = _lamptimeInSeconds[1]
                });
                props.Add(new PropJsonType
                {
                    propName = "lamp_on_time_area_0_2",
                    value = _lamptimeInSeconds[2]
                });
                props.Add(new PropJsonType
                {
                    propName = "lamp_on_time_area_0_3",
                    value = _lamptimeInSeconds[3]
                });
            }
            else
            {
                // Mirror of the branch above: marks area 1 valid and puts the bytes there.
                props.Add(new PropJsonType
                {
                    propName = "lamp_on_time_area_0_flag",
                    value = 0xff
                });
                props.Add(new PropJsonType
                {
                    propName = "lamp_on_time_area_1_flag",
                    value = 0xaa
                });
                props.Add(new PropJsonType
                {
                    propName = "lamp_on_time_area_1_0",
                    value = _lamptimeInSeconds[0]
                });
                props.Add(new PropJsonType
                {
                    propName = "lamp_on_time_area_1_1",
                    value = _lamptimeInSeconds[1]
                });
                props.Add(new PropJsonType
                {
                    propName = "lamp_on_time_area_1_2",
                    value = _lamptimeInSeconds[2]
                });
                props.Add(new PropJsonType
                {
                    propName = "lamp_on_time_area_1_3",
                    value = _lamptimeInSeconds[3]
                });
            }

            props_report.Add(new PropReportItemType
            {
                name = "Lamp On Time",
                value = $"{LampOnTimeInHours}hrs",
                section = section
            });

            // This variant uses one address for both channels; only the section differs.
            item = Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_DIAGNOSTICS_SET_VARIANT_01_NAME,
                "Lamp On Time", section, props, props_report);
        }
        else
        {
            props.Add(new PropJsonType
            {
                propName = "set_lamp_on_time_0",
                value = _lamptimeInSeconds[0]
            });
            props.Add(new PropJsonType
            {
                propName = "set_lamp_on_time_1",
                value = _lamptimeInSeconds[1]
            });
            props.Add(new PropJsonType
            {
                propName = "set_lamp_on_time_2",
                value = _lamptimeInSeconds[2]
            });
            props.Add(new PropJsonType
            {
                propName = "set_lamp_on_time_3",
                value = _lamptimeInSeconds[3]
            });
            props_report.Add(new PropReportItemType
            {
                name = "Lamp On Time",
                value = $"{LampOnTimeInHours}hrs",
                section = section
            });
            // In the normal variant, the channel picks the address as well as the section.
            if (isChannel2)
            {
                item = Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_DIAGNOSTICS_SET2_NAME,
                    "Lamp On Time", section, props, props_report);
            }
            else
            {
                item = Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_DIAGNOSTICS_SET_NAME,
                    "Lamp On Time", section, props, props_report);
            }
        }
        return item;
    }

    public void Update(ParamItemType item)
    {
        // These stay all zero when the matching props are absent, which gives 0 hours.
        byte[] lamptimeInSeconds = new byte[4];
        byte[] lifetimeInSeconds = new byte[4];
        if (VariantVersion == VARIANT_VERSION_FOR_CM9D3A01)
        {
            // The lifetime is shown only for this variant.
            this.ShowLifetime = true;
            byte lampTimeFlag0 = 0;
            byte lampTimeFlag1 = 0;
            byte lifetimeFlag0 = 0;
            byte lifetimeFlag1 = 0;
            byte[] _lamptimeInSecondsA = new byte[4];
            byte[] _lamptimeInSecondsB = new byte[4];
            byte[] _lifetimeInSecondsA = new byte[4];
            byte[] _lifetimeInSecondsB = new byte[4];
            // Collects every flag and byte of both areas before deciding, so the order of props in
            // the item does not matter.
            item.props.ForEach(it =>
            {
                if (it.name == "lamp_on_time_area_0_flag")
                {
                    lampTimeFlag0 = Convert.ToByte(it.value);
                }
                else if (it.name == "lamp_on_time_area_1_flag")
                {
                    lampTimeFlag1 = Convert.ToByte(it.value);
                }
                else if (it.name == "lifetime_area_0_flag")
                {
                    lifetimeFlag0 = Convert.ToByte(it.value);
                }
                else if (it.name == "lifetime_area_1_flag")
                {
                    lifetimeFlag1 = Convert.ToByte(it.value);
                }
                else if (it.name == "lamp_on_time_area_0_0")
                {
                    _lamptimeInSecondsA[0] = Convert.ToByte(it.value);
                }
                else if (it.name == "lamp_on_time_area_0_1")
                {
                    _lamptimeInSecondsA[1] = Convert.ToByte(it.value);
                }
                else if (it.name == "lamp_on_time_area_0_2")
                {
                    _lamptimeInSecondsA[2] = Convert.ToByte(it.value);
                }
                else if (it.name == "lamp_on_time_area_0_3")
                {
                    _lamptimeInSecondsA[3] = Convert.ToByte(it.value);
                }
                else if (it.name == "lamp_on_time_area_1_0")
                {
                    _lamptimeInSecondsB[0] = Convert.ToByte(it.value);
                }
                else if (it.name == "lamp_on_time_area_1_1")
                {
                    _lamptimeInSecondsB[1] = Convert.ToByte(it.value);
                }
                else if (it.name == "lamp_on_time_area_1_2")
                {
                    _lamptimeInSecondsB[2] = Convert.ToByte(it.value);
                }
                else if (it.name == "lamp_on_time_area_1_3")
                {
                    _lamptimeInSecondsB[3] = Convert.ToByte(it.value);
                }
                else if (it.name == "lifetime_area_0_0")
                {
                    _lifetimeInSecondsA[0] = Convert.ToByte(it.value);
                }
                else if (it.name == "lifetime_area_0_1")
                {
                    _lifetimeInSecondsA[1] = Convert.ToByte(it.value);
                }
                else if (it.name == "lifetime_area_0_2")
                {
                    _lifetimeInSecondsA[2] = Convert.ToByte(it.value);
                }
                else if (it.name == "lifetime_area_0_3")
                {
                    _lifetimeInSecondsA[3] = Convert.ToByte(it.value);
                }
                else if (it.name == "lifetime_area_1_0")
                {
                    _lifetimeInSecondsB[0] = Convert.ToByte(it.value);
                }
                else if (it.name == "lifetime_area_1_1")
                {
                    _lifetimeInSecondsB[1] = Convert.ToByte(it.value);
                }
                else if (it.name == "lifetime_area_1_2")
                {
                    _lifetimeInSecondsB[2] = Convert.ToByte(it.value);
                }
                else if (it.name == "lifetime_area_1_3")
                {
                    _lifetimeInSecondsB[3] = Convert.ToByte(it.value);
                }
            });

            // When both areas are valid, the larger count is read and the other area becomes the
            // next write target. For example, A = 7200 and B = 3600 reads A and sets
            // WRITE_LAMPTIME_A to false, so area 1 is written next. When A and B are equal, both
            // tests are true: A is read and A is written.
            if (lampTimeFlag0 == 0xaa && lampTimeFlag1 == 0xaa)
            {
                var _timeA = CommonUtils.BytesToLong(_lamptimeInSecondsA, false);
                var _timeB = CommonUtils.BytesToLong(_lamptimeInSecondsB, false);
                var _max = Math.Max(_timeA, _timeB);
                WRITE_LAMPTIME_A = _max == _timeB;
                lamptimeInSeconds = _max == _timeA ? _lamptimeInSecondsA : _lamptimeInSecondsB;
            }
            else if (lampTimeFlag0 == 0xaa)
            {
                lamptimeInSeconds = _lamptimeInSecondsA;
                WRITE_LAMPTIME_A = false;
            }
            else if (lampTimeFlag1 == 0xaa)
            {
                lamptimeInSeconds = _lamptimeInSecondsB;
                WRITE_LAMPTIME_A = true;
            }
            else
            {
                // No valid area leaves the lamp bytes at zero, and null makes GetParams write area
                // 0.
                WRITE_LAMPTIME_A = null;
            }

            // Same choice as for the lamp time, but the flag records the area that was read (true
            // means area 0), which is the opposite sense of WRITE_LAMPTIME_A.
            if (lifetimeFlag0 == 0xaa && lifetimeFlag1 == 0xaa)
            {
                var _timeA = CommonUtils.BytesToLong(_lifetimeInSecondsA, false);
                var _timeB = CommonUtils.BytesToLong(_lifetimeInSecondsB, false);
                var _max = Math.Max(_timeA, _timeB);
                CURRENT_USE_LIFETIME_A = _max == _timeA;
                lifetimeInSeconds = _max == _timeA ? _lifetimeInSecondsA : _lifetimeInSecondsB;
            }
            else if (lifetimeFlag0 == 0xaa)
            {
                lifetimeInSeconds = _lifetimeInSecondsA;
                CURRENT_USE_LIFETIME_A = true;
            }
            else if (lifetimeFlag1 == 0xaa)
            {
                lifetimeInSeconds = _lifetimeInSecondsB;
                CURRENT_USE_LIFETIME_A = false;
            }
            else
            {
                CURRENT_USE_LIFETIME_A = null;
            }
        }
        else 
        {
            // The normal layout takes the lifetime from the set_driver_lifetime bytes, and it is
            // hidden from display.
            this.ShowLifetime = false;
            item.props.ForEach(it =>
            {
                if (it.name == "set_lamp_on_time_0")
                {
                    lamptimeInSeconds[0] = Convert.ToByte(it.value);
                }
                else if (it.name == "set_lamp_on_time_1")
                {
                    lamptimeInSeconds[1] = Convert.ToByte(it.value);
                }
                else if (it.name == "set_lamp_on_time_2")
                {
                    lamptimeInSeconds[2] = Convert.ToByte(it.value);
                }
                else if (it.name == "set_lamp_on_time_3")
                {
                    lamptimeInSeconds[3] = Convert.ToByte(it.value);
                }
                else if (it.name == "set_driver_lifetime_0")
                {
                    lifetimeInSeconds[0] = Convert.ToByte(it.value);
                }
                else if (it.name == "set_driver_lifetime_1")
                {
                    lifetimeInSeconds[1] = Convert.ToByte(it.value);
                }
                else if (it.name == "set_driver_lifetime_2")
                {
                    lifetimeInSeconds[2] = Convert.ToByte(it.value);
                }
                else if (it.name == "set_driver_lifetime_3")
                {
                    lifetimeInSeconds[3] = Convert.ToByte(it.value);
                }
            });
        }


        // Hours are rounded to two decimals through a string: 5000 seconds gives 1.3888…, which
        // becomes 1.39. Setting LampOnTimeInHours then recomputes LampOnTimeInSeconds as 1.39 ×
        // 3600 = 5004, and that is the value GetParams writes.
        LampOnTimeInSeconds = CommonUtils.BytesToLong(lamptimeInSeconds, false);
        LampOnTimeInHours = double.Parse((LampOnTimeInSeconds / 3600.0).ToString("0.00"));
        LifeTimeInSeconds = CommonUtils.BytesToLong(lifetimeInSeconds, false);
        LifeTimeInInHours = double.Parse((LifeTimeInSeconds / 3600.0).ToString("0.00"));
    }
}
