/*
 * Holds diagnostic time counters for one or two lamp channels and converts them between the device
 * parameter form and the hour values shown in the UI. Each channel view model reads eight
 * byte-sized props into two second counts in Update and exposes them as hours. In GetParams it
 * splits the stored second counts back into four bytes each and adds readable report lines. The
 * subpage owns one view model per channel, routes incoming items by the channel flag, and returns
 * channel 2 params only after a channel 2 item has arrived.
 */
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Utils;
using NORMEMEX.ViewModels.Controls.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;

namespace NORMEMEX.ViewModels.Controls.Configs
{
    /// <summary>
    /// The second counts are what gets written out as bytes; the hour properties are derived from
    /// them in Update and are used only for display and reports.
    /// </summary>
    public class DiagnosticsChannelViewModel : ViewModelBase, IChannelViewModel
    {
        [Reactive]
        public double SystemOnTime { get; set; }
        [Reactive]
        public double TotalLampOnTime { get; set; }
        private bool isChannel2;
        /// <summary>
        /// Both stay 0 until Update runs, so calling GetParams before any Update writes all-zero
        /// bytes.
        /// </summary>
        private long SystemOnTimeInSeconds = 0, TotalLampOnTimeInSeconds = 0;
        public DiagnosticsChannelViewModel(bool isChannel2)
        {
            this.isChannel2 = isChannel2;
        }
        public ParamItemType GetParams()
        {
            var item = new ParamItemType();
            List<PropJsonType> props = new List<PropJsonType>();
            List<PropReportItemType> reports = new List<PropReportItemType>();
            var section = isChannel2 ? SectionNames.SECTION_CHANNEL_02 : SectionNames.SECTION_CHANNEL_01;
            // The result is indexed 0 to 3 below, one prop per byte; the system counter is split
            // the same way.
            byte[] lampOTBs = CommonUtils.SpitInt32ToBytes(TotalLampOnTimeInSeconds);
            reports.Add(new PropReportItemType()
            {
                name = "Total Lamp On Time",
                value = $"{TotalLampOnTime}hrs",
                section = section,
            });
            byte[] sysOtBs = CommonUtils.SpitInt32ToBytes(SystemOnTimeInSeconds);
            reports.Add(new PropReportItemType()
            {
                name = "System On Time",
                value = $"{SystemOnTime}hrs",
                section = section,
            });
            props.Add(new PropJsonType() { propName = "lamp_on_time_0", value = lampOTBs[0] });
            props.Add(new PropJsonType() { propName = "lamp_on_time_1", value = lampOTBs[1] });
            props.Add(new PropJsonType() { propName = "lamp_on_time_2", value = lampOTBs[2] });
            props.Add(new PropJsonType() { propName = "lamp_on_time_3", value = lampOTBs[3] });
            props.Add(new PropJsonType() { propName = "system_on_time_0", value = sysOtBs[0] });
            props.Add(new PropJsonType() { propName = "system_on_time_1", value = sysOtBs[1] });
            props.Add(new PropJsonType() { propName = "system_on_time_2", value = sysOtBs[2] });
            props.Add(new PropJsonType() { propName = "system_on_time_3", value = sysOtBs[3] });
            // Only the function name passed differs between the channels, because the section
            // already carries the channel.
            if (isChannel2)
            {
                item = Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_DIAGNOSTICS_READ2_NAME, "Diagnostics", section, props, reports);
            }
            else
            {
                item = Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_DIAGNOSTICS_READ_NAME, "Diagnostics", section, props, reports);
            }
            // Both flags are cleared on every item, so diagnostics never come out enabled or
            // selectable, whatever WritePropsToParamItem set.
            item.enabled = false;
            item.selectable = false;
            return item;
        }

        public void Update(ParamItemType item)
        {
            // The arrays are new and zeroed on each call, so a byte whose prop is missing from the
            // item reads as 0, not as the previous value. If a name repeats, the last one seen
            // wins. Convert.ToByte throws when a value lies outside 0 to 255.
            byte[] lampOt = new byte[4], sysOt = new byte[4];
            item.props.ForEach(it =>
            {
                if (it.name == "lamp_on_time_0")
                {
                    lampOt[0] = Convert.ToByte(it.value);
                }
                else if (it.name == "lamp_on_time_1")
                {
                    lampOt[1] = Convert.ToByte(it.value);
                }
                else if (it.name == "lamp_on_time_2")
                {
                    lampOt[2] = Convert.ToByte(it.value);
                }
                else if (it.name == "lamp_on_time_3")
                {
                    lampOt[3] = Convert.ToByte(it.value);
                }
                else if (it.name == "system_on_time_0")
                {
                    sysOt[0] = Convert.ToByte(it.value);
                }
                else if (it.name == "system_on_time_1")
                {
                    sysOt[1] = Convert.ToByte(it.value);
                }
                else if (it.name == "system_on_time_2")
                {
                    sysOt[2] = Convert.ToByte(it.value);
                }
                else if (it.name == "system_on_time_3")
                {
                    sysOt[3] = Convert.ToByte(it.value);
                }
            });
            // Hours are seconds divided by 3600 in floating point, so 5400 seconds gives 1.5 and
            // 7200 gives 2.0. The second counts are kept for GetParams.
            SystemOnTimeInSeconds = CommonUtils.BytesToLong(sysOt, false);
            SystemOnTime = SystemOnTimeInSeconds / 3600.0;
            TotalLampOnTimeInSeconds = CommonUtils.BytesToLong(lampOt, false);
            TotalLampOnTime = TotalLampOnTimeInSeconds / 3600.0;
        }

    }
    public class DiagnosticsSubpageViewModel : ViewModelBase, ISubpageViewModel
    {
        [Reactive]
        public DiagnosticsChannelViewModel Channel01VM { get; set; }
        [Reactive]
        public DiagnosticsChannelViewModel Channel02VM { get; set; }
        [Reactive]
        public bool IsSupport { get; set; }
        [Reactive]
        public bool HasChannel2 { get; set; }
        [Reactive]
        public int TabIndex { get; set; }
        private bool _WithTwoChannel;
        public bool WithTwoChannel
        {
            get { return _WithTwoChannel; }
            // TabIndex is reset before the change is raised, so a view that drops to one channel
            // never points at the second tab.
            set
            {
                if (!value)
                {
                    TabIndex = 0;
                }
                this.RaiseAndSetIfChanged(ref _WithTwoChannel, value);
            }
        }
        public DiagnosticsSubpageViewModel()
        {
            IsSupport = true;
            HasChannel2 = false;
            TabIndex = 0;
            Channel01VM = new DiagnosticsChannelViewModel(false);
            Channel02VM = new DiagnosticsChannelViewModel(true);
        }
        /// <summary>
        /// HasChannel2 becomes true only in Update and is never cleared, so once channel 2 data
        /// arrives both items are returned from then on.
        /// </summary>
        public List<ParamItemType> GetParams()
        {
            if (HasChannel2)
            {
                return new List<ParamItemType>() { Channel01VM.GetParams(), Channel02VM.GetParams() };
            }
            else return new List<ParamItemType>() { Channel01VM.GetParams() };
        }

        public void Update(ParamItemType item, bool? isChannel2 = false)
        {
            // A null flag counts as false and sends the item to channel 1.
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
    }
}
