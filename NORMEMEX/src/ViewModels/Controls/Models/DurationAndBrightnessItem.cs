/*
 * Holds a duration and brightness pair with titles and fixed ranges for an editor. Defaults are
 * 180 and 80. Clearing either value resets it to its minimum of 0, detouring through minimum + 1
 * when it already holds the minimum, so a change notification still fires and a bound view redraws
 * the value.
 */
using ReactiveUI;

namespace NORMEMEX.ViewModels.Controls.Models
{
    public class DurationAndBrightnessItem: ViewModelBase
    {
        private int? _Duration = 180;
        private int? _Brightness = 80;

        public int? Duration
        {
            get => _Duration;
            set
            {
                if (value.HasValue == false)
                {
                    if (_Duration == MinimumDuration)
                    {

                        this.RaiseAndSetIfChanged(ref _Duration, MinimumDuration + 1, nameof(Duration));
                    }

                    this.RaiseAndSetIfChanged(ref _Duration, MinimumDuration, nameof(Duration));
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _Duration, value, nameof(Duration));
                    return;
                }
            }
        }

        public int? Brightness
        {
            get => _Brightness;
            set
            {
                if (value.HasValue == false)
                {
                    if (_Brightness == MinimumBrightness)
                    {

                        this.RaiseAndSetIfChanged(ref _Brightness, (MinimumBrightness + 1), nameof(Brightness));
                    }

                    this.RaiseAndSetIfChanged(ref _Brightness, MinimumBrightness, nameof(Brightness));
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _Brightness, value, nameof(Brightness));
                    return;
                }
            }
        }

        public string TitleOfDuration { get; set; } = string.Empty;
        public string TitleOfBrightness { get; set; } = string.Empty;
        /// <summary>
        /// The four limits are read-only and set at construction. The setters above do not check
        /// values against them, so a Duration of 700 is stored as given.
        /// </summary>
        public int MinimumDuration { get; } = 0;
        public int MaximumDuration { get; } = 600;
        public int MinimumBrightness { get; } = 0;
        public int MaximumBrightness { get; } = 100;
    }
}
