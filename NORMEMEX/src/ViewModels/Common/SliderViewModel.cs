/*
 * Reactive model for a bounded integer slider with labels, a unit and an extend-mask flag. Each
 * write to Value may be rewritten by ValueConvert before it is stored, and CheckDelegate is then
 * called with the whole model. Constructors store the delegates before assigning initValue, so
 * that value is converted and checked, while the earlier reset to 0 is not.
 */
using System;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.Common
{
	public class SliderViewModel : ReactiveObject, ICloneable
	{
		[Reactive] public string Name { get; set; }

		public CheckValueDelegate? CheckDelegate { get; set; }

		public ValueConvertor? ValueConvert { get; set; }

		[Reactive] public int Min { get; set; }

		[Reactive] public string MinExt { get; set; }

		[Reactive] public int Max { get; set; }

		[Reactive] public string MaxExt { get; set; }

		private int? _Value;

		public int? Value
		{
			get => _Value;
			set
			{
				if (value == null)
				{
					// RaiseAndSetIfChanged only notifies on a real change, so a Value already at
					// Min is nudged to Min + 1 first; a null write then still raises notifications
					// and the bound slider redraws at Min.
					if (_Value == Min) this.RaiseAndSetIfChanged(ref _Value, Min + 1);
					this.RaiseAndSetIfChanged(ref _Value, Min);
				}
				else
				{
					int? v = value;
					if (ValueConvert != null)
					{
						v = ValueConvert(value.Value);
						// Passing through Min first makes storing v raise even when it equals the
						// old value: with Min 0, old 50, and input 55 converted to 50, the value
						// goes 50→0→50 with two notifications.
						this.RaiseAndSetIfChanged(ref _Value, Min);
					}
					this.RaiseAndSetIfChanged(ref _Value, v);
				}
				CheckDelegate?.Invoke(this);
			}
		}

		[Reactive] public string ValueExt { get; set; }

		[Reactive] public string Unit { get; set; }

		/// <summary>
		/// 是否有扩展掩码
		/// </summary>
		[Reactive] public bool WithExtendMask { get; set; } = false;

		[Reactive] public bool ExtendMaskSelected { get; set; } = false;

		public SliderViewModel()
		{
			MinExt = string.Empty;
			MaxExt = string.Empty;
			Value = 0;
			ValueExt = string.Empty;
			Min = 0;
			Max = 100;
			Value = 0;
			Name = "";
			Unit = "";
		}

		public SliderViewModel(int initValue, int min, int max)
		{
			MinExt = string.Empty;
			MaxExt = string.Empty;
			Value = 0;
			ValueExt = string.Empty;
			Min = min;
			Max = max;
			Value = initValue;
			Name = "";
			Unit = "";
		}

		public SliderViewModel(int initValue, int min, int max, CheckValueDelegate checkValueDelegate)
		{
			MinExt = string.Empty;
			MaxExt = string.Empty;
			Value = 0;
			ValueExt = string.Empty;
			CheckDelegate = checkValueDelegate;
			Min = min;
			Max = max;
			Value = initValue;
			Name = "";
			Unit = "";
		}

		public SliderViewModel(int initValue, int min, int max, ValueConvertor convertor)
		{
			MinExt = string.Empty;
			MaxExt = string.Empty;
			Value = 0;
			ValueExt = string.Empty;
			ValueConvert = convertor;
			Min = min;
			Max = max;
			Value = initValue;
			Name = "";
			Unit = "";
		}

		public SliderViewModel(int initValue, int min, int max, CheckValueDelegate checkValueDelegate, ValueConvertor convertor)
		{
			MinExt = string.Empty;
			MaxExt = string.Empty;
			Value = 0;
			ValueExt = string.Empty;
			ValueConvert = convertor;
			CheckDelegate = checkValueDelegate;
			Min = min;
			Max = max;
			Value = initValue;
			Name = "";
			Unit = "";
		}

		public object Clone()
		{
			// The copy starts from the default constructor and takes Min and Max before Value.
			// Value is set before the delegates, so it is neither converted nor checked again. The
			// Ext labels and mask flags are not copied.
			SliderViewModel s = new()
			{
				Name = Name,
				Unit = Unit,
				Min = Min,
				Max = Max,
				Value = Value,
				ValueConvert = ValueConvert,
				CheckDelegate = CheckDelegate
			};
			return s;
		}
	}
}
