/*
 * A selectable entry for a page, with a name, a page enum and an unlocked flag. Setting IsChecked
 * also sets the font: DemiBold with "#0A59F7" when checked, Normal with "#333" otherwise. The
 * constructor starts with the unchecked look.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.Controls.Models
{
    public class OEMItem : ViewModelBase
    {
        private bool _IsChecked;

        [Reactive] public string Name { get; set; }
        [Reactive] public FuncPageNameEnums PageNameEnum { get; set; }
        [Reactive] public bool Unlocked { get; set; }
        public bool IsChecked
        {
            get => _IsChecked;
            set
            {
                FontWeight = (value == true) ? "DemiBold" : "Normal";
                FontColor = (value == true) ? "#0A59F7" : "#333";
                this.RaiseAndSetIfChanged(ref _IsChecked, value);
            }
        }
        [Reactive] public string FontWeight { get; set; }
        [Reactive] public string FontColor { get; set; }

        public OEMItem()
        {
            Name = string.Empty;
            Unlocked = false;
            _IsChecked = false;
            FontWeight = "Normal";
            FontColor = "#333";
        }
    }
}
