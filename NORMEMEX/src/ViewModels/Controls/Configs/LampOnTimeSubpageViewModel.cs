/*
 * Collects lamp-on-time settings from two per-channel view models, Channel01VM built with false
 * and Channel02VM with true, and passes loaded items and the variant version on to them. An item
 * loaded for channel 2 switches HasChannel2 on. From then on GetParams returns both channels'
 * items, channel 1 first; until then it returns only channel 1's item.
 */
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Constants;
using NORMEMEX.ViewModels.Controls.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Collections.Generic;

namespace NORMEMEX.ViewModels.Controls.Configs
{
    public class LampOnTimeSubpageViewModel : ViewModelBase, ISubpageViewModel
    {
        [Reactive]
        public int TabIndex { get; set; } = 0;
        [Reactive]
        public bool HasChannel2 { get; set; } = false;

        private bool _WithTwoChannel;
        public bool WithTwoChannel
        {
            get { return _WithTwoChannel; }
            set
            {
                // Turning two-channel mode off resets TabIndex to 0 before the change is raised,
                // so the selection goes back to the first tab.
                if (!value) TabIndex = 0;
                this.RaiseAndSetIfChanged(ref _WithTwoChannel, value);
            }
        }
        [Reactive]
        public bool IsSupport { get; set; } = true;

        [Reactive]
        public LampOnTimeChannelViewModel Channel01VM { get; set; }
        [Reactive]
        public LampOnTimeChannelViewModel Channel02VM { get; set; }

        public LampOnTimeSubpageViewModel()
        {
            TabIndex = 0;
            HasChannel2 = false;
            IsSupport = true;
            Channel01VM = new LampOnTimeChannelViewModel(false);
            Channel02VM = new LampOnTimeChannelViewModel(true);
        }
        public List<ParamItemType> GetParams()
        {
            if (HasChannel2) 
                return [Channel01VM.GetParams(), Channel02VM.GetParams()];
            else
                return [Channel01VM.GetParams()];
        }
        public void SetVariantVersion(int variantVersion)
        {
            Channel01VM.SetVariantVersion(variantVersion);
            Channel02VM.SetVariantVersion(variantVersion);
        }
        public void Update(ParamItemType item, bool? isChannel2 = false)
        {
            // Only an explicit true goes to channel 2; false and null both update channel 1.
            // HasChannel2 is set here and nothing in this class clears it.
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
    }
}
