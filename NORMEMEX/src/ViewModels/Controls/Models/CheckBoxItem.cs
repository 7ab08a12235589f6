/*
 * Bindable check box entry with a display name, an integer and a string value, and disabled and
 * checked flags, each raising change notifications through ReactiveUI. Clone returns a new item
 * built through the constructor and copies the name, both values and the checked state.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;

namespace NORMEMEX.ViewModels.Controls.Models
{
    public class CheckBoxItem : ReactiveObject,ICloneable
    {
        [Reactive]
        public string? Name { get; set; }

        [Reactive]
        public int Value { get; set; }

        [Reactive]
        public string? StringValue { get; set; }

        [Reactive]
        public bool Disabled { get; set; }

        [Reactive]
        public bool IsChecked { get; set; }

        public object Clone()
        {
            return new CheckBoxItem { IsChecked = IsChecked, Name = Name, StringValue = StringValue, Value = Value };
        }
        public CheckBoxItem()
        {
            Name = string.Empty;
            StringValue = string.Empty;
            Disabled = false;
        }
    }
}
