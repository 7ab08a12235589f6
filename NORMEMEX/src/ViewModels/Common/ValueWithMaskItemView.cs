/*
 * View model for a titled integer input with Minimum, Maximum, a unit and an extended value shown
 * beside a mask checkbox. Each write to Value reports the resulting number through OnValueChange
 * and then recomputes ExtendValue.
 */
using System;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.Common
{
	public class ValueWithMaskItemView : ViewModelBase
	{
		public delegate int ConvertToExtendValueDelegate(int? value);

		public ConvertToExtendValueDelegate? ConvertToExtendValue;

		public delegate void ValueChangeDelegate(int value);

		public ValueChangeDelegate? OnValueChange;

		private int? _Value;

		[Reactive] public string Title { get; set; }

		[Reactive] public int Minimum { get; set; } = 0;

		[Reactive] public int Maximum { get; set; } = 0;

		[Reactive] public bool IsValid { get; set; } = true;

		[Reactive] public string Unit { get; set; }

		[Reactive] public bool IsExtended { get; set; } = false;

		[Reactive] public int? ExtendValue { get; set; } = 0x00;

		[Reactive] public bool IsMaskChecked { get; set; } = false;

		public int? Value
		{
			get => _Value;
			set
			{
				if (value == null)
				{
					// A null write resets Value to Minimum and always raises a change for Value.
					// OnValueChange receives Minimum.
					if (_Value == Minimum) this.RaiseAndSetIfChanged(ref _Value, Minimum + 1);
					_Value = Minimum;
					this.RaisePropertyChanged(nameof(Value));
					OnValueChange?.Invoke(Minimum);
				}
				else
				{
					// Any non-null write clears the error background and marks the input valid,
					// whether or not it lies inside Minimum and Maximum.
					ValueErrorBg = null;
					IsValid = true;
					this.RaiseAndSetIfChanged(ref _Value, value);

					OnValueChange?.Invoke(Convert.ToInt32(value));
				}
				// The converter receives the raw input, so a null write passes null rather than
				// Minimum. Without a converter, ExtendValue becomes null.
				ExtendValue = ConvertToExtendValue?.Invoke(value);
			}
		}

		[Reactive] public string? ValueErrorBg { get; set; } = null!;

		public ValueWithMaskItemView()
		{
			Title = "";
			Unit = "";
		}
	}
}
