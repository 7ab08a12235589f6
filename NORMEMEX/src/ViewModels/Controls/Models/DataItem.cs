/*
 * A named integer item that can carry a validity flag, a command and a callback. Every set of
 * Value calls the callback with the item, even when the number is unchanged.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Reactive;

namespace NORMEMEX.ViewModels.Controls.Models
{
    public class DataItem : ViewModelBase
    {
        private int _Value;
        [Reactive] public string Name { get; set; }
        public int Value
        {
            get => _Value;
            set
            {
                this.RaiseAndSetIfChanged(ref _Value, value);
                // Runs after the field is updated, so the callback already sees the new Value.
                CallbacK?.Invoke(this);
            }
        }
        [Reactive] public bool? IsValid { get; set; } = null;
        [Reactive] public ReactiveCommand<int, Unit>? ActiveCommand { get; set; } = null;
        [Reactive] public UpdateCallbacK? CallbacK {  get; set; } = null;

        public DataItem()
        {
            Name = "";
        }

        public delegate void UpdateCallbacK(DataItem item);
    }
}
