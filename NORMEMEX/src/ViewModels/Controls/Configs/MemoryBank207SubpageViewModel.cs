/*
 * Groups two memory bank 207 channel editors into one subpage. The subpage owns the reference
 * temperature field and shares it with both channels. WithTwoChannel decides whether channel 2
 * takes part in GetParams and Validate. Both Update overloads forward to both channels, which each
 * keep only the data that belongs to them.
 */
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.Common.Mapping;
using NORMEMEX.Common.Product.Items;
using NORMEMEX.Common.Products;
using NORMEMEX.ViewModels.Common;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.ViewModels.Interfaces;
using DynamicData.Binding;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Collections.Generic;
using System.Reactive;
using static NORMEMEX.Common.Config.Parameters;

namespace NORMEMEX.ViewModels.Controls.Configs;

public class MemoryBank207SubpageViewModel : ViewModelBase, ISubpageViewModel, IValidation
{
    private Product NewProduct;

    /// <summary>
    /// Backing field for WithTwoChannel, which has custom setter logic.
    /// </summary>
    private bool _WithTwoChannel;
    [Reactive]
    public bool IsSupport
    {
        get;
        set;
    }

    [Reactive]
    public bool ShowTwoChannelTabs
    {
        get;
        set;
    }

    [Reactive]
    public bool HasChannel2
    {
        get;
        set;
    }

    [Reactive]
    public int TabIndex
    {
        get;
        set;
    }

    /// <summary>
    /// Turning this off resets TabIndex to 0 before raising the change, which moves the selected
    /// tab back to the first one.
    /// </summary>
    public bool WithTwoChannel
    {
        get
        {
            return _WithTwoChannel;
        }
        set
        {
            if (!value)
            {
                TabIndex = 0;
            }

            this.RaiseAndSetIfChanged(ref _WithTwoChannel, value, "WithTwoChannel");
        }
    }

    [Reactive]
    public MemoryBank207ChannelViewModel Channel01VM
    {
        get;
        set;
    }

    [Reactive]
    public MemoryBank207ChannelViewModel Channel02VM
    {
        get;
        set;
    }

    [Reactive]
    public ValueWithMaskItemView InternalControlGearRefTemperature
    {
        get;
        set;
    }

    public MemoryBank207SubpageViewModel()
    {
        IsSupport = true;
        ShowTwoChannelTabs = true;
        HasChannel2 = false;
        TabIndex = 0;
        // Created once here and passed to both channel view models, so the two channels always
        // show the same temperature.
        InternalControlGearRefTemperature = new ValueWithMaskItemView();
        InternalControlGearRefTemperature.Title = "Internal Control Gear Reference Temperature [0,253]";
        InternalControlGearRefTemperature.Minimum = 0;
        InternalControlGearRefTemperature.IsExtended = true;
        InternalControlGearRefTemperature.Unit = "℃";
        InternalControlGearRefTemperature.Maximum = 0xFD;
        // The extended value is the stored value minus 60; for example, 85 shows as 25.
        InternalControlGearRefTemperature.ConvertToExtendValue = (ValueWithMaskItemView.ConvertToExtendValueDelegate)MemoryBank207ChannelViewModel.ConvertICGT;
        InternalControlGearRefTemperature.Value = 0;

        Channel01VM = new MemoryBank207ChannelViewModel(false, InternalControlGearRefTemperature);
        Channel02VM = new MemoryBank207ChannelViewModel(true, InternalControlGearRefTemperature);

    }

    /// <summary>
    /// Returns channel 1 first, then channel 2 only when WithTwoChannel is set; otherwise it
    /// returns a single-item list.
    /// </summary>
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

        return new List<ParamItemType>
        {
            Channel01VM.GetParams()
        };
    }

    /// <summary>
    /// Both channels need the product because their GetParams reads its identity to choose a group
    /// name.
    /// </summary>
    public void Update(Product product)
    {
        NewProduct = product;

        Channel01VM.Update(product);

        Channel02VM.Update(product);
    }

    /// <summary>
    /// The same item goes to both channels; each ignores the other channel's suffixed names. Any
    /// call sets HasChannel2 to true.
    /// </summary>
    public void Update(ParamItemType item, bool? isChannel2 = false)
    {
        HasChannel2 = true;

        Channel01VM.Update(item);

        Channel02VM.Update(item);
    }

    /// <summary>
    /// With two channels, the messages are merged and the result is valid only if both channels
    /// are; otherwise channel 1's result is returned as is.
    /// </summary>
    public ValidationMessage Validate()
    {
        ValidationMessage validationMessage = new ValidationMessage();
        validationMessage.Messages = new List<string>();

        if (WithTwoChannel)
        {
            var cVm = Channel01VM.Validate();
            var ceVm = Channel02VM.Validate();

            validationMessage.Messages.AddRange(cVm.Messages);
            validationMessage.Messages.AddRange(ceVm.Messages);
            validationMessage.IsValid = cVm.IsValid && ceVm.IsValid;
            return validationMessage;
        }

        return Channel01VM.Validate();

    }

}
