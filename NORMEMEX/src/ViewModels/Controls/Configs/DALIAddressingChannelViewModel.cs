/*
 * Holds the DALI short address chosen for one of two channels and converts it to and from a
 * parameter item. The constructor fills the selectable list and sets the default choice. GetParams
 * writes that choice under this channel's prop name and section, and Update reads back only this
 * channel's prop. The isChannel2 flag, fixed at construction, decides which names and section
 * every call uses.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Mapping;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.ViewModels.Interfaces;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.Controls.Configs;

public class DALIAddressingChannelViewModel : ViewModelBase, IChannelViewModel, IValidation
{
    [Reactive] public ObservableCollection<DataItem> AddressList { get; set; }
    [Reactive] public DataItem DALIAddress { get; set; }
    private bool isChannel2;

    public DALIAddressingChannelViewModel(bool isChannel2, bool WithUnAddressItem = true)
    {
        this.isChannel2 = isChannel2;
        AddressList = new ObservableCollection<DataItem>();
        // Entries 0 to 63 are the selectable short addresses. WithUnAddressItem appends one more
        // entry, named UnAddress, with value 255.
        for (int i = 0; i < 64; i++)
        {
            AddressList.Add(new DataItem()
            {
                Name = i.ToString(),
                Value = i
            });
        }
        if (WithUnAddressItem == true)
        {
            AddressList.Add(new DataItem()
            {
                Name = "UnAddress",
                Value = 255
            });
        }

        // The default choice is the last entry: 255 when the UnAddress item was added, otherwise
        // 63.
        DALIAddress = AddressList.Last();
    }
    public ParamItemType GetParams()
    {
        ParamItemType item = new ParamItemType();
        List<PropJsonType> props = new List<PropJsonType>();
        List<PropReportItemType> reports = new List<PropReportItemType>();
        string section = isChannel2 ? SectionNames.SECTION_CHANNEL_02 : SectionNames.SECTION_CHANNEL_01;

        if (isChannel2 == false)
        {
            props.Add(new PropJsonType() { propName = "channel_01_short_address", value = DALIAddress.Value });
            reports.Add(new PropReportItemType() { name = "Channel 01 Short Address", value = $"{DALIAddress.Value}", section = section });
        }
        else
        {
            props.Add(new PropJsonType() { propName = "channel_02_short_address", value = DALIAddress.Value });
            reports.Add(new PropReportItemType() { name = "Channel 02 Short Address", value = $"{DALIAddress.Value}", section = section });
        }
        // Channels 03 and 04 are always written as 255, whatever this instance holds, and they get
        // no report rows.
        props.Add(new PropJsonType() { propName = "channel_03_short_address", value = 255 });
        props.Add(new PropJsonType() { propName = "channel_04_short_address", value = 255 });
        item = Parameters.WritePropsToParamItem(NFCDataNames.NFC_DATA_ADDR_FUNC_DALI_ADDRESSING_NAME, "DALI Addressing", section, props, reports);
        return item;
    }
    /// <summary>
    /// Props for the other channel and for channels 03 and 04 are skipped, so each instance only
    /// takes its own address.
    /// </summary>
    public void Update(ParamItemType item)
    {
        item.props.ForEach(it =>
        {
            if (it.name == "channel_01_short_address")
            {
                if (isChannel2 == false)
                {
                    // First throws InvalidOperationException when no entry matches. For example, a
                    // stored 255 on an instance built without the UnAddress item has nothing to
                    // match.
                    DALIAddress = AddressList.First(x => x.Value == it.value);
                }

            }
            if (it.name == "channel_02_short_address")
            {
                if (isChannel2)
                {
                    DALIAddress = AddressList.First(x => x.Value == it.value);
                }
            }
        });
    }
    /// <summary>
    /// Always reports valid.
    /// </summary>
    public ValidationMessage Validate()
    {
        return new ValidationMessage()
        {
            IsValid = true
        };
    }
}
