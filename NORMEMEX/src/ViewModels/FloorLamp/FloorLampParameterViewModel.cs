/*
 * Edits a floor-lamp parameter block stored on an NFC tag at MapAddress. Reading pulls named
 * values from the tag into reactive properties, Validate checks them, and Writing turns them back
 * into tag values plus human-readable report entries. MapAddress must be set before Reading or
 * Writing, since both use it to locate the block. The two private switch properties only feed the
 * report side of Writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Products;
using ReactiveUI.Fody.Helpers;
using static NORMEMEX.Common.Config.Parameters;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;

namespace NORMEMEX.ViewModels.FloorLamp;

public class FloorLampParameterViewModel : ViewModelBase, IFunction
{
    public FunctionNames FunctionName => FunctionNames.FloorLampParameters;
    public string MapAddress { get; set; }
    /// <summary>
    /// Fixed at 0; unlike MapAddress it has no setter.
    /// </summary>
    public byte? Bit => 0;

    [Reactive] public bool IsChecked { get; set; }
    [Reactive] public bool IsSupport { get; set; }

    [Reactive] public long? FloorLampWorkMode { get; set; }

    /// <summary>
    /// Report label for the work mode: codes 0 to 2 map to a sensor combination, and any other code
    /// or null gives null, which Writing passes straight into the report.
    /// </summary>
    private string workMode => FloorLampWorkMode switch
    {
        0 => "Swarm + Casambi",
        1 => "Swarm + 普通传感器",
        2 => "Swarm + PIR",
        _ => null
    };

    [Reactive] public long? KeyNumber { get; set; }
    [Reactive] public long? PowerOnFadeTime { get; set; }
    [Reactive] public long? PowerOffFadeTime { get; set; }
    [Reactive] public long? DimFadeTime { get; set; }

    [Reactive] public long? DimCurve { get; set; }

    /// <summary>
    /// Not nullable, so it starts at 0 and is written as it stands; Validate never checks it.
    /// </summary>
    [Reactive] public long PowerUpStatus { get; set; } = 0;

    /// <summary>
    /// Report label for the dim curve; unlike workMode, an unknown or null code gives an empty
    /// string rather than null.
    /// </summary>
    private string dimCurveName => DimCurve switch
    {
        0 => "log",
        1 => "linear",
        _ => string.Empty
    };

    /// <summary>
    /// Has no checks, so the returned message is always empty.
    /// </summary>
    public string CheckAfterCompleting()
    {
        var errorMessage = string.Empty;
        return errorMessage;
    }

    public bool Reading(ReadingParameters item)
    {
        var hNfc = item.Tag;
        var reader = item.Reader;
        var mapping = item.Mapping;
        var productFeatures = item.ProductFeatures;
        // Asks the reader for the named values stored at MapAddress within the tag's mapping; a
        // null or empty result makes Reading return false and leaves every property unchanged.
        var scanResult = reader.ReadDataByPropName(hNfc, mapping.NFCMappingInstancePtr, MapAddress);
        if (scanResult == null || scanResult.Count <= 0) return false;

        // Each value is picked by its exact lower-camel name, and these names match the ones
        // Writing sends back to the tag.
        var floorLampWorkMode = scanResult.FirstOrDefault(x => x.name == "floorLampWorkMode").value;
        FloorLampWorkMode = floorLampWorkMode;

        var keyNumber = scanResult.FirstOrDefault(x => x.name == "keyNumber").value;
        KeyNumber = keyNumber;

        var powerOnFadeTime = scanResult.FirstOrDefault(x => x.name == "powerOnFadeTime").value;
        PowerOnFadeTime = powerOnFadeTime;

        var powerOffFadeTime = scanResult.FirstOrDefault(x => x.name == "powerOffFadeTime").value;
        PowerOffFadeTime = powerOffFadeTime;

        var dimFadeTime = scanResult.FirstOrDefault(x => x.name == "dimFadeTime").value;
        DimFadeTime = dimFadeTime;

        var dimCurve = scanResult.FirstOrDefault(x => x.name == "dimCurve").value;
        DimCurve = dimCurve;

        var powerUpStatus = scanResult.FirstOrDefault(x => x.name == "powerUpStatus").value;
        PowerUpStatus = powerUpStatus;

        return true;
    }

    public ValidationMessage Validate()
    {
        var result = new ValidationMessage { IsValid = true, Messages = new List<string>() };

        // Checks run in order and stop at the first failure, so at most one message is added. A
        // null work mode does not match < 0 and passes. KeyNumber must be exactly 0 or 1, so null
        // or 2 fails with "KeyNumber is required.". The fade times and DimCurve only need to be
        // non-null.
        return FloorLampWorkMode switch
        {
            < 0 => InvalidResult(result, "FloorLampWorkMode"),
            _ when KeyNumber is not (0 or 1) => InvalidResult(result, "KeyNumber"),
            _ => PowerOnFadeTime switch
            {
                null => InvalidResult(result, "PowerOnFadeTime"),
                _ => PowerOffFadeTime switch
                {
                    null => InvalidResult(result, "PowerOffFadeTime"),
                    _ => DimFadeTime switch
                    {
                        null => InvalidResult(result, "DimFadeTime"),
                        _ => DimCurve switch
                        {
                            null => InvalidResult(result, "DimCurve"),
                            _ => result
                        }
                    }
                }
            }
        };

        // Marks the shared result invalid, appends the message and returns the same instance.
        ValidationMessage InvalidResult(ValidationMessage vm, string name)
        {
            vm.IsValid = false;
            vm.Messages.Add($"{name} is required.");
            return vm;
        }
    }

    public List<ParamItemType> Writing()
    {
        var prosToNfc = new List<PropJsonType>();
        var props = new List<PropReportItemType>();

        // Null values fall back to 0, except the two power fade times, which fall back to 5; for
        // example, a null PowerOnFadeTime writes 5 to the tag while its report entry is an empty
        // string.
        prosToNfc.Add(new PropJsonType { propName = "floorLampWorkMode", value = FloorLampWorkMode ?? default });
        prosToNfc.Add(new PropJsonType { propName = "keyNumber", value = KeyNumber ?? default });
        prosToNfc.Add(new PropJsonType { propName = "powerOnFadeTime", value = PowerOnFadeTime ?? 5 });
        prosToNfc.Add(new PropJsonType { propName = "powerOffFadeTime", value = PowerOffFadeTime ?? 5 });
        prosToNfc.Add(new PropJsonType { propName = "dimFadeTime", value = DimFadeTime ?? default });
        prosToNfc.Add(new PropJsonType { propName = "dimCurve", value = DimCurve ?? default });
        prosToNfc.Add(new PropJsonType { propName = "powerUpStatus", value = PowerUpStatus });

        props.Add(new PropReportItemType { name = "FloorLampWorkMode", value = workMode });
        props.Add(new PropReportItemType { name = "KeyNumber", value = KeyNumber.ToString() });
        props.Add(new PropReportItemType { name = "PowerOnFadeTime", value = PowerOnFadeTime.ToString() });
        props.Add(new PropReportItemType { name = "PowerOffFadeTime", value = PowerOffFadeTime.ToString() });
        props.Add(new PropReportItemType { name = "DimFadeTime", value = DimFadeTime.ToString() });
        props.Add(new PropReportItemType { name = "DimCurve", value = dimCurveName });
        // Only 1 reads as On; 0 or any other value is reported as Off.
        props.Add(new PropReportItemType { name = "PowerUpStatus", value = PowerUpStatus == 1 ? "On" : "Off" });

        // Both lists go into a single parameter item for MapAddress under the "Parameter" label in
        // the default section.
        List<ParamItemType> nfcParams = [WritePropsToParamItem(MapAddress, "Parameter", SectionNames.SECTION_DEFAULT, prosToNfc, props)];

        return nfcParams;
    }
}
