/*
 * Presents the floor lamp swarm setting as an editable function. Reading loads an on/off flag and
 * two range values from the tag through the mapping entry at MapAddress. Validate checks those
 * values, and Writing turns them into one parameter item that holds both the values to write and
 * their report lines. The three reactive properties are the state these steps share, so Validate
 * and Writing act on whatever Reading loaded or the user has since edited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI.Fody.Helpers;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Products;
using NORMEMEX.Common.Reader;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;
using NORMEMEX.Common.Constants;

namespace NORMEMEX.ViewModels.FloorLamp
{
    public partial class FloorLampSwarmViewModel: ViewModelBase, IFunction
    {
        #region Public Properties

        public FunctionNames FunctionName => FunctionNames.Swarm;

        public byte? Bit => 0;

        public string CheckAfterCompleting()
        {
            return string.Empty;
        }

        public string MapAddress { get; set; }

        [Reactive] public bool IsChecked { get; set; }

        [Reactive] public bool IsSupport { get; set; }

        [Reactive] public bool SwarmOnOff { get; set; }

        [Reactive] public long? SwarmRange50 { get; set; }

        [Reactive] public long? SwarmRange20 { get; set; }

        #endregion //Public Properties

        #region Public Methods

        /// <summary>
        /// Returns false and leaves the properties untouched when the reader returns no entries for
        /// MapAddress. Otherwise it copies the three named entries into the properties and returns
        /// true.
        /// </summary>
        public bool Reading(ReadingParameters item)
        {
            nint tag = item.Tag;
            ReaderModule reader = item.Reader;
            MemoryLayoutMapping mapping = item.Mapping;
            ProductFeatures productFeatures = item.ProductFeatures;
            List<JsonDataItemType> nfcParameters = reader.ReadDataByPropName(tag, mapping.NFCMappingInstancePtr, MapAddress);
            if (nfcParameters == null || nfcParameters.Count <= 0)
            {
                return false;
            }

            long swOnOff = nfcParameters.FirstOrDefault(p => p.name == "swarmOnOff").value;
            // Only a stored value of 1 counts as on; 0 or any other value reads as off.
            SwarmOnOff = swOnOff == 1;

            long swr50 = nfcParameters.FirstOrDefault(p => p.name == "swarmRange50").value;
            SwarmRange50 = swr50;

            long swr20 = nfcParameters.FirstOrDefault(p => p.name == "swarmRange20").value;
            SwarmRange20 = swr20;

            return true;
        }

        public ValidationMessage Validate()
        {
            ValidationMessage info = new ValidationMessage();
            // With swarm off the ranges are not checked at all, so null ranges pass.
            if (!SwarmOnOff)
            {
                info.IsValid = true;
                return info;
            }

            if (SwarmRange50 == null || SwarmRange20 == null)
            {
                info.IsValid = false;
                info.Messages = ["Swarm Range values cannot be null."];
                return info;
            }

            // Range 50 must be strictly smaller than Range 20: 30 and 50 pass, while 50 and 50
            // fail.
            if (SwarmRange50 >= SwarmRange20)
            {
                info.IsValid = false;
                info.Messages = ["Swarm Range 50 must be less than Swarm Range 20."];
                return info;
            }

            info.IsValid = true;
            return info;
        }

        public List<ParamItemType> Writing()
        {
            List<PropJsonType> writeNFCParameters = [];
            List<PropReportItemType> reportItems = [];

            writeNFCParameters.Add(new()
            {
                propName = "swarmOnOff",
                value = SwarmOnOff ? 1 : 0
            });
            writeNFCParameters.Add(new()
            {
                propName = "swarmRange50",
                value = SwarmRange50!.GetValueOrDefault()
            });
            writeNFCParameters.Add(new()
            {
                propName = "swarmRange20",
                value = SwarmRange20!.GetValueOrDefault()
            });

            reportItems.Add(new()
            {
                name = "Swarm On/Off",
                value = SwarmOnOff ? "On" : "Off",
            });
            reportItems.Add(new()
            {
                name = "Swarm Range 50",
                value = SwarmRange50.ToString(),
            });
            reportItems.Add(new()
            {
                name = "Swarm Range 20",
                value = SwarmRange20.ToString(),
            });

            // All three values and their report lines are packed into a single item under the
            // default section.
            return [Parameters.WritePropsToParamItem(MapAddress, "Swarm", SectionNames.SECTION_DEFAULT, writeNFCParameters, reportItems)];
        }
        #endregion //Public Methods
    }
}
