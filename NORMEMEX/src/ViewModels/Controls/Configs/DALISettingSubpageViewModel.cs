/*
 * Presents DALI settings as one subpage split across two DALIChannelViewModel instances, one per
 * channel. A product passed to Update is handed to both channels, and incoming parameter items are
 * routed to channel 1 or channel 2. GetParams and Validate gather results from channel 1 alone or
 * from both channels, depending on WithTwoChannel. Channel 2's view model always exists;
 * HasChannel2 only becomes true once a channel-2 parameter item arrives.
 */
using System.Collections.Generic;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Helpers;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Products;
using NORMEMEX.ViewModels.Common;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.ViewModels.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.Controls.Configs;

public class DALISettingSubpageViewModel : ViewModelBase, ISubpageViewModel, IValidation
{
    private Product? NewProduct;
    private bool _WithTwoChannel;

    [Reactive]
    public bool IsSupport { get; set; }

    [Reactive]
    public bool ShowChannelTabs { get; set; }

    [Reactive]
    public bool HasChannel2 { get; set; }

    [Reactive]
    public int TabIndex { get; set; }

    public bool WithTwoChannel
    {
        get => _WithTwoChannel;
        // Clearing the flag resets TabIndex to 0 before the change is raised, so the selected tab
        // falls back to channel 1 instead of staying on a channel-2 tab.
        set
        {
            if (value == false)
            {
                TabIndex = 0;
            }
            this.RaiseAndSetIfChanged(ref _WithTwoChannel, value);
        }
    }

    [Reactive]
    public DALIChannelViewModel Channel01VM { get; set; }

    [Reactive]
    public DALIChannelViewModel Channel02VM { get; set; }

    public DALISettingSubpageViewModel()
    {
        IsSupport = true;
        ShowChannelTabs = true;
        HasChannel2 = false;
        TabIndex = 0;

        Channel01VM = new DALIChannelViewModel(false);
        Channel02VM = new DALIChannelViewModel(true);
    }

    public void Update(Product product)
    {
        NewProduct = product;
        // The product is assigned straight to each channel's NewProduct property instead of being
        // passed through a channel Update call.
        Channel01VM.NewProduct = product;
        Channel02VM.NewProduct = product;

    }

    public List<ParamItemType> GetParams()
    {
        if (WithTwoChannel)
        {
            return new List<ParamItemType>
            {
                Channel01VM.GetParams(),
                Channel02VM.GetParams()
            };
        }
        else return new List<ParamItemType>
        {
            Channel01VM.GetParams()
        };
    }


    public void Update(ParamItemType item, bool? isChannel2 = false)
    {
        // A null isChannel2 counts as false, so the item goes to channel 1; a channel-2 item also
        // sets HasChannel2, which nothing here sets back to false.
        if (isChannel2 ?? false)
        {
            HasChannel2 = true;
            Channel02VM.Update(item);
        }
        else
        {
            Channel01VM.Update(item);
        }
    }

    public ValidationMessage Validate()
    {
        ValidationMessage message = new();
        message.Messages = new List<string>();
        // With two channels the result is valid only if both are, with channel 1's messages listed
        // before channel 2's; otherwise channel 1's result is returned unchanged.
        if (WithTwoChannel)
        {
            var msg1 = Channel01VM.Validate();
            var msg2 = Channel02VM.Validate();
            message.IsValid = msg1.IsValid && msg2.IsValid;
            message.Messages.AddRange(msg1.Messages);
            message.Messages.AddRange(msg2.Messages);
            return message;
        }
        else return Channel01VM.Validate();
    }
}
