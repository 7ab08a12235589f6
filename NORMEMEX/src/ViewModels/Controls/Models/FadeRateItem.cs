/*
 * Supplies the fixed choices for a fade rate selector. GetList builds a list of fifteen items,
 * values 1 to 15, each labelled with its number and a rate in steps per second.
 */
using ReactiveUI.Fody.Helpers;
using System.Collections.Generic;

namespace NORMEMEX.ViewModels.Controls.Models
{
    public class FadeRateItem: ViewModelBase
    {
        [Reactive] public int Value { get; set; }
        [Reactive] public string? Name { get; set; }

        public FadeRateItem()
        {
            Name = string.Empty;
        }

        public static List<FadeRateItem> GetList()
        {
            // A new list with new items is made on every call, so changes to one list's items
            // don't reach another's.
            List<FadeRateItem> List = new();
            // Rates fall as values rise, each label's rate being about 1.41 times the next one's,
            // e.g. 358 / 253 ≈ 1.41 and 4.0 / 2.8 ≈ 1.43.
            List.Add(new FadeRateItem() { Value = 1, Name = "1(358 Steps/s)" });
            List.Add(new FadeRateItem() { Value = 2, Name = "2(253 Steps/s)" });
            List.Add(new FadeRateItem() { Value = 3, Name = "3(179 Steps/s)" });
            List.Add(new FadeRateItem() { Value = 4, Name = "4(127 Steps/s)" });
            List.Add(new FadeRateItem() { Value = 5, Name = "5(89 Steps/s)" });
            List.Add(new FadeRateItem() { Value = 6, Name = "6(63 Steps/s)" });
            List.Add(new FadeRateItem() { Value = 7, Name = "7(45 Steps/s)" });
            List.Add(new FadeRateItem() { Value = 8, Name = "8(32 Steps/s)" });
            List.Add(new FadeRateItem() { Value = 9, Name = "9(22 Steps/s)" });
            List.Add(new FadeRateItem() { Value = 10, Name = "10(16 Steps/s)" });
            List.Add(new FadeRateItem() { Value = 11, Name = "11(11.2 Steps/s)" });
            List.Add(new FadeRateItem() { Value = 12, Name = "12(7.9 Steps/s)" });
            List.Add(new FadeRateItem() { Value = 13, Name = "13(5.6 Steps/s)" });
            List.Add(new FadeRateItem() { Value = 14, Name = "14(4.0 Steps/s)" });
            List.Add(new FadeRateItem() { Value = 15, Name = "15(2.8 Steps/s)" });
            return List;
        }
    }
}
