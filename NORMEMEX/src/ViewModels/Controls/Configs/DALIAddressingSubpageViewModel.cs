/*
 * Wraps two DALI addressing channel view models and exposes them to the config page as a single
 * subpage. Update routes each incoming ParamItemType to channel 1 or channel 2. WithTwoChannel
 * decides whether channel 2 is included when GetParams collects parameters and when Validate
 * checks them. In single-channel mode, only channel 1 is read or checked.
 */
using NORMEMEX.Common.Config;
using NORMEMEX.ViewModels.Controls.Models;
using NORMEMEX.ViewModels.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Collections.Generic;
using System.Reactive.Linq;


namespace NORMEMEX.ViewModels.Controls.Configs
{
    public class DALIAddressingSubpageViewModel : ViewModelBase, ISubpageViewModel, IValidation
    {
        [Reactive]
        public DALIAddressingChannelViewModel Channel01VM { get; set; }

        [Reactive]
        public DALIAddressingChannelViewModel Channel02VM { get; set; }
        /// <summary>
        /// Backing field for WithTwoChannel, kept by hand so the setter can reset TabIndex before
        /// raising the change.
        /// </summary>
        bool _WithTwoChannel;

        [Reactive]
        public bool IsSupport { get; set; } = true;
        [Reactive]
        public bool ShowChannelTabs { get; set; } = true;

        [Reactive]
        public int TabIndex { get; set; } = 0;

        [Reactive]
        public bool HasChannel2 { get; set; } = false;
        public bool WithTwoChannel
        {
            get => _WithTwoChannel; set
            {
                if(!value)
                {
                    // Turning two-channel mode off moves TabIndex back to 0, the first tab.
                    TabIndex = 0;
                }
                this.RaiseAndSetIfChanged(ref _WithTwoChannel, value);
            }
        }
        public DALIAddressingSubpageViewModel(bool WithUnAddressItem =true)
        {
            ShowChannelTabs=true;
            // The first argument is false for channel 1 and true for channel 2; both channels get
            // the same WithUnAddressItem.
            Channel01VM = new DALIAddressingChannelViewModel(false, WithUnAddressItem);
            Channel02VM = new DALIAddressingChannelViewModel(true, WithUnAddressItem);
        }

        /// <summary>
        /// tacktime更新。BEAアドレス範囲取得。
        /// </summary>
        /// <param name="item"></param>
        /// <param name="isChannel2"></param>
        public void Update(ParamItemType item, bool? isChannel2 = false)
        {
            // Both null and false go to channel 1. HasChannel2 is only ever set to true in this
            // class and is never cleared.
            if (isChannel2 == true)
            {
                HasChannel2 = true;
                Channel02VM.Update(item);
            }
            else
            {
                Channel01VM.Update(item);
            }
        }

        public List<ParamItemType> GetParams()
        {
            if (WithTwoChannel)
            {
                // Channel 1's item always comes first, then channel 2's.
                return new List<ParamItemType>() { Channel01VM.GetParams(), Channel02VM.GetParams() };
            }
            else
                return new List<ParamItemType>() { Channel01VM.GetParams() };
        }

        /// <summary>
        /// オリジナルアドレス範囲が正しいかチェック
        /// </summary>
        /// <returns></returns>
        public ValidationMessage Validate()
        {
            if (WithTwoChannel)
            {
                // Messages are collected only from invalid channels that have a message list, and
                // the result is valid only if both channels are. For example, if channel 1 is
                // valid and channel 2 is not, the result holds channel 2's messages and IsValid is
                // false.
                var ret = new ValidationMessage();
                ret.Messages = new List<string>();
                var ch1 = Channel01VM.Validate();
                var ch2 = Channel02VM.Validate();
                if (!ch1.IsValid && ch1.Messages != null)
                {
                    ret.Messages.AddRange(ch1.Messages);
                }
                if (!ch2.IsValid && ch2.Messages != null)
                {
                    ret.Messages.AddRange(ch2.Messages);
                }
                ret.IsValid = ch1.IsValid && ch2.IsValid;
                return ret;
            }
            else
                return Channel01VM.Validate();
        }
    }
}
