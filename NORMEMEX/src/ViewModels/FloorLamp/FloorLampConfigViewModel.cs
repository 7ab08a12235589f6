/*
 * Drives reading, writing, validating, exporting and importing a floor-lamp configuration over
 * NFC. It works through an ordered list of six function groups, and only groups that are both
 * checked and supported take part. Read and Write use the first tag found by the current reader;
 * in local mode no tag is required. After a Read, the device subtype turns three sensor groups off
 * or on, and every later operation follows that change. A block of four fixed check bytes is
 * written after all groups and added last to exports, separately from the group list.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Microsoft.Extensions.DependencyInjection;
using ReactiveUI.Fody.Helpers;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;
using NORMEMEX.Common;
using NORMEMEX.Common.Reader;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Helpers;
using System.Linq;
using System;
using Avalonia;
using static NORMEMEX.Common.Products.BaseProductModel;
using NORMEMEX.Common.Products;
using NORMEMEX.Common.Programs;
using NORMEMEX.Common.Product;
using NORMEMEX.Common.DMOs;
using NORMEMEX.Settings;

namespace NORMEMEX.ViewModels.FloorLamp
{
    /// <summary>
    /// Fixed function that adds four constant check bytes. Its reading, validation and
    /// after-completion check always succeed without touching any data. It is not in the group
    /// list, so Write and ExportConfig handle it themselves.
    /// </summary>
    public  class FloorLampDirtyBytes : IFunction
    {
        public FunctionNames FunctionName => FunctionNames.DirtyBytes;

        public bool IsChecked { get; set; }  = true;
        public bool IsSupport { get; set; }  = true;
        public string MapAddress { get; set; }  = NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_CHECK_NAME;

        /// <summary>
        /// Always 0, because the getter casts a constant.
        /// </summary>
        public byte? Bit => (byte)0;
        public string CheckAfterCompleting()
        {
            return string.Empty;
        }

        public bool Reading(ReadingParameters item)
        {
            return true;
        }

        public ValidationMessage Validate()
        {
            return new ValidationMessage
            {
                IsValid = true
            };
        }
        
        /// <summary>
        /// Always returns a one-element list and never null, built from four constant properties in
        /// the default section.
        /// </summary>
        public  List<ParamItemType>? Writing()
        {
            List<PropJsonType> props = [
            new PropJsonType{propName = "dirty_bytes_check_byte_01", value = 0xAA},
            new PropJsonType{propName = "dirty_bytes_check_byte_02", value = 0x55},
            new PropJsonType{propName = "dirty_bytes_check_byte_03", value = 0x5A},
            new PropJsonType{propName = "dirty_bytes_check_byte_04", value = 0xA5},
            ];
            return [Parameters.WritePropsToParamItem("FloorLampDirtyBytesCheck", "DirtyBytesCheck", SectionNames.SECTION_DEFAULT, props, [])];
        }
    }
    /// <summary>
    /// Coordinates the floor-lamp group view models, which are injected through the constructor,
    /// and exposes the operations the screen runs on them.
    /// </summary>
    public class FloorLampConfigViewModel : ViewModelBase
    {
        /// <summary>
        /// The order of this list is the order groups are read, written, validated and exported;
        /// each loop stops at the first failure.
        /// </summary>
        List<IFunction> _functions;
        [Reactive] public int SelectedIndex { get; set; }= 0;
        [Reactive] public FloorLampALSViewModel ALSViewModel { get; set; }
        [Reactive] public FloorLampAocViewModel AocViewModel { get; set; }
        [Reactive] public FloorLampParameterViewModel ParameterViewModel { get; set; }
        [Reactive] public FloorLampPIRSensorViewModel PIRViewModel { get; set; }
        [Reactive] public FloorLampProductInfoViewModel ProductInfoViewModel { get; set; }
        [Reactive] public FloorLampSwarmViewModel SwarmViewModel { get; set; }
        public FloorLampDirtyBytes DirtyBytesViewModel { get; set; }

        /// <summary>
        /// These services are looked up from App.ServiceProvider on every access, not cached, so
        /// each use gets whatever the container returns at that moment.
        /// </summary>
        ProgramInitializer _programInitializer => App.ServiceProvider.GetService<ProgramInitializer>();
        private ProductFeatures _ProductFeatures => _programInitializer.ProductFeatures;
        private MemoryLayoutMapping _ProductMappings => _programInitializer.MemLayoutMappingInstance;
        private ReaderModule _ReaderModule => App.ServiceProvider.GetService<ReaderModule>();
        GlobalSetting _global => App.ServiceProvider.GetService<GlobalSetting>();

        public FloorLampConfigViewModel(FloorLampProductInfoViewModel productInfoViewModel, FloorLampParameterViewModel parameterViewModel,
            FloorLampAocViewModel aocViewModel, FloorLampALSViewModel alsViewModel, FloorLampPIRSensorViewModel pirViewModel,
            FloorLampSwarmViewModel swarmViewModel, FloorLampDirtyBytes dirtyBytesViewModel)
        {
            ProductInfoViewModel = productInfoViewModel;
            ParameterViewModel = parameterViewModel;
            AocViewModel = aocViewModel;
            ALSViewModel = alsViewModel;
            PIRViewModel = pirViewModel;
            SwarmViewModel = swarmViewModel;
            DirtyBytesViewModel = dirtyBytesViewModel;
            // Each group's block in the floor-lamp memory map (product information has its own default).
            ParameterViewModel.MapAddress = NFCDataNames.NFC_DATA_FLOOR_LAMP_PARAMETER;
            AocViewModel.MapAddress = NFCDataNames.NFC_DATA_FLOOR_LAMP_AOC;
            ALSViewModel.MapAddress = NFCDataNames.NFC_DATA_FLOOR_LAMP_ALS;
            PIRViewModel.MapAddress = NFCDataNames.NFC_DATA_FLOOR_LAMP_PIR;
            SwarmViewModel.MapAddress = NFCDataNames.NFC_DATA_FLOOR_LAMP_SWARM;
            // Product information first: Read sets the sensor groups' support from its subtype.
            _functions = [ProductInfoViewModel, ParameterViewModel, AocViewModel, ALSViewModel, PIRViewModel, SwarmViewModel];
            // Every group starts as supported, so the first Read tries each checked group before
            // the subtype is known.
            foreach (var fc in _functions)
            {
                fc.IsSupport = true;
            }
        }

        public OptStatus Read()
        {
            // In local mode the scan still runs, but its result is ignored and the tag pointer
            // stays IntPtr.Zero.
            nint tagPtr = IntPtr.Zero;
            List<string> tagNames = NativeReader.ScanTags(NFCDevice.Instance.CurrentReaderPtr);
            if (!_global.LocalMode)
            {
                if (tagNames.Count == 0)
                {
                    return new OptStatus{status = OptStatusEnum.OPT_FAILURE
                        , message = "Read failed: no tag found."};
                }
                // Only the first scanned tag is used; with two tags present, the second is
                // ignored.
                tagPtr = NativeReader.GetTag(NFCDevice.Instance.CurrentReaderPtr, tagNames[0]);
            }
            var item = new ReadingParameters { Tag = tagPtr
                , Reader =_ReaderModule
                , Mapping = _ProductMappings
                , ProductFeatures = _ProductFeatures
            };

            // A failing group ends the Read at once, and groups read earlier keep the values they
            // loaded.
            foreach (var fc in _functions)
            {
                if(fc.IsChecked && fc.IsSupport)
                {
                    bool res = fc.Reading(item);
                    if(!res)
                    {
                        return new OptStatus{status = OptStatusEnum.OPT_FAILURE
                            , message = $"Read {fc.FunctionName} failed."};
                    }
                }
            }
            // The support flags are set only after the loop, so they apply from the next Read,
            // Write, Validate, count or export. This check sees the subtype read in this same pass
            // because product information comes first in the list.
            if(ProductInfoViewModel.DeviceSubType == (int)FloorLampProductModels.GreenReserved)
            {
                ALSViewModel.IsSupport = false;
                PIRViewModel.IsSupport = false;
                SwarmViewModel.IsSupport = false;
            }
            else
            {
                ALSViewModel.IsSupport = true;
                PIRViewModel.IsSupport = true;
                SwarmViewModel.IsSupport = true;
            }
            return new OptStatus{status = OptStatusEnum.OPT_SUCCESS};
        }
        public OptStatus Write()
        {
            nint tagPtr = IntPtr.Zero;
            List<string> tagNames = NativeReader.ScanTags(NFCDevice.Instance.CurrentReaderPtr);
            if (!_global.LocalMode)
            {
                if (tagNames.Count == 0)
                {
                    return new OptStatus{status = OptStatusEnum.OPT_FAILURE
                        , message = "write failed: no tag found."};
                }
                tagPtr = NativeReader.GetTag(NFCDevice.Instance.CurrentReaderPtr, tagNames[0]);
            }
            // Each selected group's items become write properties and go to that group's
            // MapAddress. A null result or a failed write stops the run, and anything already
            // written stays on the tag.
            foreach (var fc in _functions)
            {
                if(fc.IsChecked && fc.IsSupport)
                {
                    var pits = fc.Writing();
                    if(pits == null)
                    {
                        return new OptStatus{status =OptStatusEnum.OPT_FAILURE
                            , message = $"write {fc.FunctionName} failed."};
                        
                    }
                    else
                    {
                        foreach(var pit in pits)
                        {
                            var props = Parameters.ParamItemToWriteProps(pit);
                            bool res = _ReaderModule.WriteDataByPropName(tagPtr, _ProductMappings.NFCMappingInstancePtr
                                , fc.MapAddress, props);
                            if(res == false)
                            {
                                return new OptStatus{status = OptStatusEnum.OPT_FAILURE
                                , message = $"write {fc.FunctionName} failed."};
                            }
                        }
                    }
                }
            }
            // The check bytes are written on every successful pass, regardless of selection, and
            // only after all groups have succeeded.
            List<ParamItemType> dirtyItems = DirtyBytesViewModel.Writing();
            if(dirtyItems == null)
            {
                return new OptStatus{status = OptStatusEnum.OPT_FAILURE
                        , message = $"write {DirtyBytesViewModel.FunctionName} failed."};
            }
            else
            {
                foreach(var pit in dirtyItems)
                {
                    var props = Parameters.ParamItemToWriteProps(pit);
                    bool res = _ReaderModule.WriteDataByPropName(tagPtr, _ProductMappings.NFCMappingInstancePtr
                        , DirtyBytesViewModel.MapAddress, props);
                    if(res == false)
                    {
                        return new OptStatus{status = OptStatusEnum.OPT_FAILURE
                            , message = "write dirty bytes failed."};
                    }
                }
            }
            return new OptStatus{status = OptStatusEnum.OPT_SUCCESS};
        }
        /// <summary>
        /// Counts checked and supported groups only, without the check bytes. For example, after
        /// reading a GreenReserved device with all six checked, the result is 3.
        /// </summary>
        public int SelectedCount()
        {
            return _functions.Count(fc => fc.IsChecked && fc.IsSupport);
        }
        /// <summary>
        /// Returns at the first invalid group, so the result holds only that group's messages,
        /// joined by newlines.
        /// </summary>
        public ValidationMessage Validate()
        {
            ValidationMessage message = new ValidationMessage
            {
                Messages = [],
                IsValid = true
            };
            foreach(var fc in _functions)
            {
                if(fc.IsChecked && fc.IsSupport)
                {
                    var checkMessage = fc.Validate();
                    if(!checkMessage.IsValid)
                    {
                        message.IsValid = false;
                        message.Messages.Add($"Validation failed for {fc.FunctionName}: {string.Join(Environment.NewLine, checkMessage.Messages)}");
                        return message;
                    }
                }
            }
            return message;
        }
        public String ExportConfig()
        {
            ParametersType param = new ParametersType();
            param.type = Parameters.ConfigTypeName.FLOORLAMP_NAME;
            // Find may give null; the model then interpolates as empty, giving a version like
            // "[]-[NAME]-[time]", and the report value falls back to "/".
            var modelOpt =  _ProductFeatures.Find<FloorlampExtensionsDMO>(ProductInfoViewModel.DeviceType, ProductInfoViewModel.DeviceSubType);
            var model = modelOpt?.product_model;
            param.version =  $"[{model}]"+$"-[{Parameters.ConfigTypeName.FLOORLAMP_NAME.ToUpper()}]-"+ "[" + DateTime.Now.ToString("MM/dd/yyyy HH:mm") + "]";
            param.capacity = _ProductMappings.FLMapping.capacity;
            param.parameters = [];
            var deviceRecord = new ParamItemType();
            deviceRecord.alias = "Product Identification";
            deviceRecord.section = SectionNames.SECTION_DEFAULT;
            // The identification record cannot be selected or enabled, so it is informational
            // only.
            deviceRecord.selectable = false;
            deviceRecord.enabled = false;
            deviceRecord.reports.Add(new PropReportItemType
            {
                name = "Product Model Name",
                value = model ?? "/"
            });
            param.parameters.Add(deviceRecord);
            foreach(var fc in _functions)
            {
                if(fc.IsSupport && fc.IsChecked)
                {
                    // Unlike Write, a group that returns null is skipped here without failing the
                    // export.
                    var res = fc.Writing();
                    if(res != null)
                    {
                        foreach(var x in res)
                        {
                            param.parameters.Add(x);
                        }
                    }
                }
            }

            // This record uses the common check-bytes map name and its own alias, not
            // DirtyBytesViewModel.Writing, but it carries the same four values. It is always
            // appended last.
            ParamItemType dirtyRecord = Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_COMMON_DIRTY_BYTES_CHECK_NAME, "Check Dirty Bytes"
            , SectionNames.SECTION_DEFAULT, _WriteDirtyBytesCheck(), []);
            dirtyRecord.selectable = false;
            param.parameters.Add(dirtyRecord);
            return ParametersTypeJsonHelper.ToJsonString(param);
        }
        /// <summary>
        /// The values must match FloorLampDirtyBytes.Writing; changing only one makes exported
        /// files differ from what Write puts on a tag.
        /// </summary>
        private List<PropJsonType> _WriteDirtyBytesCheck()
        {
            List<PropJsonType> props = [
                new PropJsonType
                {
                    propName = "dirty_bytes_check_byte_01",
                    value = 0xAA
                },
                new PropJsonType
                {
                    propName = "dirty_bytes_check_byte_02",
                    value = 0x55
                },
                new PropJsonType
                {
                    propName = "dirty_bytes_check_byte_03",
                    value = 0x5A
                },
                new PropJsonType
                {
                    propName = "dirty_bytes_check_byte_04",
                    value = 0xA5
                }
            ];
            return props;
        }
        /// <summary>
        /// Builds binaries from the configuration against the floor-lamp memory map and replaces
        /// the reader module's local bins with them. It changes no view model values and always
        /// returns true.
        /// </summary>
        public bool ImportConfig(Parameters config)
        {
            var memMap = _ProductMappings.FLMapping;
            var bins = GenBinHelper.GenBinFromConfig(_ProductMappings.NFCMappingInstancePtr, memMap, config.ParametersObj);
            _ReaderModule.LocalBins.Clear();
            _ReaderModule.LocalBins.AddRange(bins);
            return true;
        }
        /// <summary>
        /// Copies the product information as it stands, so it reflects the last successful Read or
        /// whatever the fields hold now.
        /// </summary>
        public BasicInfo GetBasicInfo()
        {
            return new BasicInfo
            {
                DeviceFamily = ProductInfoViewModel.DeviceFamily,
                ProductModel = ProductInfoViewModel.ProductModel,
                DeviceTypeName = ProductInfoViewModel.DeviceTypeName,
                FirmwareVersion = ProductInfoViewModel.FirmwareVersion,
                DeviceType = ProductInfoViewModel.DeviceType,
                DeviceSubtype = ProductInfoViewModel.DeviceSubType,
                MinCurrent = ProductInfoViewModel.MinCurrent,
                MaxCurrent = ProductInfoViewModel.MaxCurrent,
            };
        }
        /// <summary>
        /// Only supported groups change; unsupported ones keep their checked state, so they count
        /// again if a later Read supports them.
        /// </summary>
        public  void UpdateSelectedAll(bool bo)
        {
            foreach(var fc in _functions)
            {
                if(fc.IsSupport)
                {
                    if(fc.FunctionName != FunctionNames.DirtyBytes)
                        fc.IsChecked = bo;
                }
            }
        }
    }
}
