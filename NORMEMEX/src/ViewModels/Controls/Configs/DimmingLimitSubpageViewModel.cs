/*
 * Edits minimum and maximum dimming limits for one or two channels and checks that the maximum is
 * not below the minimum. Each channel view model holds two sliders, takes its range from UpdateEx,
 * and loads values from a parameter item in Update. It re-runs validation through the sliders'
 * check delegate and, in GetParams, writes enabled, min and max props with matching report lines.
 * The subpage forwards product, range and item updates to the right channel and returns channel 2
 * params once channel 2 data has arrived. When two channels are shown, it combines both channels'
 * validation.
 */
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Product.Items;
using NORMEMEX.Common.Products;
using NORMEMEX.ViewModels.Common;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.ViewModels.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Collections.Generic;

namespace NORMEMEX.ViewModels.Controls.Configs
{
    public class DimmingLimitChannelViewModel : ViewModelBase, IChannelViewModel, IValidation
    {
        [Reactive]
        public bool Enabled { get; set; }
        [Reactive]
        public SliderViewModel MinLevelLimitVM { get; set; }
        [Reactive]
        public SliderViewModel MaxLevelLimitVM { get; set; }
        [Reactive]
        public bool DisplayMaximiumDimmingLimit { get; set; }
        [Reactive]
        public bool ExceedRangeError { get; set; }
        /// <summary>
        /// Backing field for IsDimmingPercentageLimit; writing the field directly skips the change
        /// notification that the property raises.
        /// </summary>
        public bool _IsDimmingPercentageLimit = false;
        public bool IsDimmingPercentageLimit
        {
            get { return _IsDimmingPercentageLimit; }
            set
            {
                this.RaiseAndSetIfChanged(ref _IsDimmingPercentageLimit, value);
            }
        }
        [Reactive]
        public bool IsBluetoothProduct { get; set; }

        private bool isChannel2;
        private Product NewProduct;
        public DimmingLimitChannelViewModel(bool isChannel2)
        {
            // Both sliders start on 0 to 254 with value 3 until UpdateEx or Update changes them.
            // The range check runs only while DisplayMaximiumDimmingLimit is true.
            DisplayMaximiumDimmingLimit = true;
            IsBluetoothProduct = false;
            this.isChannel2 = isChannel2;
            MinLevelLimitVM = new SliderViewModel();
            MinLevelLimitVM.Min = 0;
            MinLevelLimitVM.Max = 254;
            MinLevelLimitVM.Value = 3;
            // Given to both sliders, so whenever a slider calls back, Validate runs again and
            // recomputes ExceedRangeError for the view.
            MinLevelLimitVM.CheckDelegate = CheckValues;
            MaxLevelLimitVM = new SliderViewModel();
            MaxLevelLimitVM.Min = 0;
            MaxLevelLimitVM.Max = 254;
            MaxLevelLimitVM.Value = 3;
            MaxLevelLimitVM.CheckDelegate = CheckValues;
        }
        public void Update(Product product)
        {
            NewProduct = product;
            // Only the Bluetooth flag is derived from the product here, from its device type and
            // subtype.
            bool value = BLEProductList.IsBLEProduct(product.IdentModel.DeviceType, product.IdentModel.DeviceSubType);
            IsBluetoothProduct = value;
        }
        private void CheckValues(SliderViewModel model)
        {
            Validate();
        }
        public ParamItemType GetParams()
        {
            var item = new ParamItemType();
            List<PropJsonType> props = new List<PropJsonType>();
            List<PropReportItemType> reports = new List<PropReportItemType>();
            var section = isChannel2 ? SectionNames.SECTION_CHANNEL_02 : SectionNames.SECTION_CHANNEL_01;
            // Enabled is sent as 1 or 0, matching the comparison with 1 in Update.
            props.Add(new PropJsonType() { propName = "enabled", value = Enabled ? 1 : 0 });
            reports.Add(new PropReportItemType()
            {
                name = "Enabled",
                value = Enabled.ToString(),
                section = section,
            });
            // A null slider value falls back to the slider minimum in the prop, but the report
            // interpolates the null as an empty string. With Value null and Min 0, the prop is 0
            // and the report value is blank.
            props.Add(new PropJsonType() { propName = "min_dim_percentage", value = MinLevelLimitVM.Value ?? MinLevelLimitVM.Min });
            reports.Add(new PropReportItemType()
            {
                name = "Minimum Dimming Percentage",
                value = $"{MinLevelLimitVM.Value}",
                section = section,
            });
            props.Add(new PropJsonType() { propName = "max_dim_percentage", value = MaxLevelLimitVM.Value ?? MaxLevelLimitVM.Min });
            reports.Add(new PropReportItemType()
            {
                name = "Maximum Dimming Percentage",
                value = $"{MaxLevelLimitVM.Value}",
                section = section,
            });
            if (isChannel2)
            {
                item = Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_DIMMING_PERCENTAGE_LIMIT2_NAME, "Dimming Limit", section, props, reports);

            }
            else
            {
                item = Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_DIMMING_PERCENTAGE_LIMIT_NAME, "Dimming Limit", section, props, reports);

            }
            return item;
        }
        /// <summary>
        /// Both sliders get the same bounds; this method changes only Min and Max, not the current
        /// values.
        /// </summary>
        public void UpdateEx(int min, int max)
        {
            MinLevelLimitVM.Min = min;
            MinLevelLimitVM.Max = max;
            MaxLevelLimitVM.Min = min;
            MaxLevelLimitVM.Max = max;
        }
        public void Update(ParamItemType item)
        {
            // Props missing from the item leave the current values in place, and any enabled value
            // other than 1 means disabled.
            item.props.ForEach(it =>
            {
                if (it.name == "enabled")
                {
                    Enabled = it.value == 1;
                }
                if (it.name == "min_dim_percentage")
                {
                    MinLevelLimitVM.Value = (int)it.value;
                }
                if (it.name == "max_dim_percentage")
                {
                    MaxLevelLimitVM.Value = (int)it.value;
                }
            });
        }
        public ValidationMessage Validate()
        {
            ValidationMessage message = new ValidationMessage();
            message.Messages = new List<string>();
            bool isValid = true;
            // When the maximum limit is hidden, ExceedRangeError keeps its last value and the
            // result is always valid.
            if (DisplayMaximiumDimmingLimit)
            {
                // An error needs both values to be present: min 100 with max 50 flags it, while
                // equal values or a null on either side pass.
                ExceedRangeError = (MaxLevelLimitVM.Value < MinLevelLimitVM.Value) && (MaxLevelLimitVM.Value.HasValue && MinLevelLimitVM.Value.HasValue);
                if (ExceedRangeError)
                {
                    message.Messages.Add(string.Format($"[Dimming Limit] Error: Maximum Level less than Minimum Level."));
                }
                isValid &= !ExceedRangeError;
            }
            message.IsValid = isValid;
            return message;
        }
    }
    public class DimmingLimitSubpageViewModel : ViewModelBase, ISubpageViewModel, IValidation
    {
        private bool _WithTwoChannel;
        /// <summary>
        /// Switching to one channel resets TabIndex before the change is raised, so the tabs never
        /// stay on channel 2.
        /// </summary>
        public bool WithTwoChannel
        {
            get { return _WithTwoChannel; }
            set
            {
                if (!value)
                {
                    TabIndex = 0;
                }
                this.RaiseAndSetIfChanged(ref _WithTwoChannel, value);
            }
        }
        [Reactive]
        public DimmingLimitChannelViewModel Channel01VM { get; set; }
        [Reactive]
        public DimmingLimitChannelViewModel Channel02VM { get; set; }
        [Reactive]
        public bool HasChannel2 { get; set; }
        [Reactive]
        public int TabIndex { get; set; }
        [Reactive]
        public bool IsSupport { get; set; }
        private Product NewProduct;
        public DimmingLimitSubpageViewModel()
        {
            HasChannel2 = false;
            TabIndex = 0;
            IsSupport = true;
            Channel01VM = new DimmingLimitChannelViewModel(false);
            Channel02VM = new DimmingLimitChannelViewModel(true);
        }
        /// <summary>
        /// Both channels get the same product, so their Bluetooth flags always agree.
        /// </summary>
        public void Update(Product product)
        {
            NewProduct = product;
            Channel01VM.Update(product);
            Channel02VM.Update(product);
        }
        /// <summary>
        /// The range bounds go to channel 1 unless isChannel2 is set.
        /// </summary>
        public void UpdateEx(int min, int max, bool isChannel2 = false)
        {
            if (isChannel2)
            {
                Channel02VM.UpdateEx(min, max);
            }
            else
            {
                Channel01VM.UpdateEx(min, max);
            }
        }
        public void Update(ParamItemType item, bool? isChannel2 = false)
        {
            // A null flag is treated as false. A channel 2 item also sets HasChannel2, so later
            // GetParams calls include channel 2.
            if (isChannel2.GetValueOrDefault())
            {
                HasChannel2 = true;
                Channel02VM.Update(item);
            }
            else
            {
                Channel01VM.Update(item);
            }
        }
        /// <summary>
        /// This is driven by HasChannel2, which only ever becomes true, not by WithTwoChannel.
        /// </summary>
        public List<ParamItemType> GetParams()
        {
            if (HasChannel2)
            {
                return new List<ParamItemType>() { Channel01VM.GetParams(), Channel02VM.GetParams() };
            }
            else return new List<ParamItemType>() { Channel01VM.GetParams() };
        }

        public ValidationMessage Validate()
        {
            ValidationMessage validationMessage = new ValidationMessage();
            validationMessage.Messages = new List<string>();
            // Validation follows WithTwoChannel rather than HasChannel2. With two channels,
            // channel 1's messages come before channel 2's and the page is valid only if both
            // channels are; otherwise channel 1's result is returned unchanged.
            if (WithTwoChannel)
            {
                var msg01 = Channel01VM.Validate();
                var msg02 = Channel02VM.Validate();
                validationMessage.Messages.AddRange(msg01.Messages);
                validationMessage.Messages.AddRange(msg02.Messages);
                validationMessage.IsValid = msg01.IsValid && msg02.IsValid;
                return validationMessage;
            }
            return Channel01VM.Validate();
        }
    }
}
