/*
 * Reads and writes one on/off setting held on a tag. Reading fetches the entries stored at
 * MapAddress through the reader and mapping instance, then sets ALSOnOff from the "aslOnOff"
 * entry. Writing turns ALSOnOff back into that property plus a readable report line, both packed
 * into one parameter item. MapAddress must be set before either call.
 */
using NORMEMEX.Common;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Products;
using NORMEMEX.Common.Reader;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;
using ReactiveUI.Fody.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace NORMEMEX.ViewModels.FloorLamp
{
    public partial class FloorLampALSViewModel : ViewModelBase, IFunction
    {
        public FunctionNames FunctionName => FunctionNames.ALS;

        public byte? Bit => 0;

        public string CheckAfterCompleting()
        {
            return string.Empty;
        }

        public string MapAddress { get; set; }

        [Reactive]
        public bool IsChecked { get; set; }

        [Reactive]
        public bool IsSupport { get; set; }

        [Reactive]
        public bool ALSOnOff { get; set; }

        public bool Reading(ReadingParameters item)
        {
            nint tagPtr = item.Tag;
            var reader = item.Reader;
            var mapping = item.Mapping;
            var data = reader.ReadDataByPropName(tagPtr, mapping.NFCMappingInstancePtr, MapAddress);
            // A null or empty result reports failure and leaves ALSOnOff unchanged.
            if (data != null && data.Count > 0)
            {
                long type = data.FirstOrDefault(p => p.name == "aslOnOff").value;
                // Only a stored 1 means on, so 0 or 2 both read as off.
                ALSOnOff = type == 1;
                return true;
            }
            else
            {
                return false;
            }
        }

        public ValidationMessage Validate()
        {
            return new ValidationMessage
            {
                IsValid = true,
            };
        }

        public List<ParamItemType> Writing()
        {
            List<PropJsonType> propJsonTypes = new List<PropJsonType>();

            List<PropReportItemType> reportItems = [];

            // Writes 1 for on and 0 for off, matching the decoding in Reading.
            propJsonTypes.Add(new PropJsonType
            {
                propName = "aslOnOff",
                value = ALSOnOff ? 1 : 0
            });

            reportItems.Add(new PropReportItemType
            {
                name = "ALS On/Off",
                value = ALSOnOff ? "On" : "Off"
            });


            // Both lists go into a single item for MapAddress in the default section.
            ParamItemType[] paramItem =  [
            Parameters.WritePropsToParamItem(MapAddress, "Als", SectionNames.SECTION_DEFAULT, propJsonTypes, reportItems)
            ];
            return [.. paramItem];
        }
    }
}
