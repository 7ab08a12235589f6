/*
 * Edits a CLO table of sixteen time/percentage byte pairs, plus a version byte and an enable flag,
 * and moves it to and from a device through TwoWireProtocol.Instance. Reading copies the device's
 * values into the sixteen TimeAndPercentage objects in place. Validate checks that time rises
 * strictly and percentage never falls from one point to the next, and flags the points that break
 * this. Writing packs the values with fixed reserved bytes and sends them. CheckAfterCompleting
 * reads the device again and compares every field against the current properties. The constructor
 * creates the point objects once, and all four methods share them without replacing them.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using Avalonia.Threading;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;
using SkiaSharp;
using System.Collections.ObjectModel;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.SkiaSharpView;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.TwoWire;

/// <summary>
/// Implements IFunction so it can be driven as one of several device functions. Every exchange with
/// the device goes through the TwoWireProtocol.Instance singleton, not through an instance held by
/// this class.
/// </summary>
public class CloViewModel : ViewModelBase, IFunction
{
    public ObservableCollection<TimeAndPercentage> CLOItems;

    /// <summary>
    /// Identifies this function as the CLO entry among the FunctionNames values.
    /// </summary>
    public FunctionNames FunctionName => FunctionNames.Clo;
    public string MapAddress { get; set; }
    public byte? Bit => 0x02;

    [Reactive] public bool IsChecked { get; set; }
    [Reactive] public bool IsSupport { get; set; }

    [Reactive] public ISeries[] Series { get; set; }
    public Axis[] XAxes { get; set; }
    public Axis[] YAxes { get; set; }


    /// <summary>
    /// Read from the device by Reading and sent back unchanged by Writing unless the user edits it,
    /// so a round trip keeps the device's version byte.
    /// </summary>
    [Reactive] public byte Version { get; set; }
    /// <summary>
    /// Maps to the device's Enable byte. Reading treats only the value 1 as true, so a stored 2
    /// reads as false. Writing sends 1 or 0. While false, Validate accepts any point values.
    /// </summary>
    [Reactive] public bool Enable { get; set; }


    /// <summary>
    /// The sixteen points are separate properties rather than a collection, so Writing, Reading and
    /// CheckAfterCompleting each touch them one by one. Adding or removing a point means editing
    /// all of those methods and the pairwise checks in Validate.
    /// </summary>
    [Reactive] public TimeAndPercentage TimeAndPercentage0 { get; set; }
    [Reactive] public TimeAndPercentage TimeAndPercentage1 { get; set; }
    [Reactive] public bool T1HasError { get; set; }
    [Reactive] public TimeAndPercentage TimeAndPercentage2 { get; set; }
    [Reactive] public TimeAndPercentage TimeAndPercentage3 { get; set; }
    [Reactive] public TimeAndPercentage TimeAndPercentage4 { get; set; }
    [Reactive] public TimeAndPercentage TimeAndPercentage5 { get; set; }
    [Reactive] public TimeAndPercentage TimeAndPercentage6 { get; set; }
    [Reactive] public TimeAndPercentage TimeAndPercentage7 { get; set; }
    [Reactive] public TimeAndPercentage TimeAndPercentage8 { get; set; }
    [Reactive] public TimeAndPercentage TimeAndPercentage9 { get; set; }
    [Reactive] public TimeAndPercentage TimeAndPercentage10 { get; set; }
    [Reactive] public TimeAndPercentage TimeAndPercentage11 { get; set; }
    [Reactive] public TimeAndPercentage TimeAndPercentage12 { get; set; }
    [Reactive] public TimeAndPercentage TimeAndPercentage13 { get; set; }
    [Reactive] public TimeAndPercentage TimeAndPercentage14 { get; set; }
    [Reactive] public TimeAndPercentage TimeAndPercentage15 { get; set; }


    /// <summary>
    /// A single editable point holding a time byte (0–255), a percentage byte (0–255) and an error
    /// flag for the view. Each setter uses RaiseAndSetIfChanged, which notifies bindings only when
    /// the value actually changes. Because of this, in-place updates from Reading and Validate
    /// reach the UI without replacing the object.
    /// </summary>
    public class TimeAndPercentage : ReactiveObject
    {
        private byte _time;
        private byte _percentage;
        private bool _hasError;

        public byte Time
        {
            get { return _time; }
            set { this.RaiseAndSetIfChanged(ref _time, value); }
        }

        public byte Percentage
        {
            get { return _percentage; }
            set { this.RaiseAndSetIfChanged(ref _percentage, value); }
        }

        /// <summary>
        /// Set only by CloViewModel.Validate, in pairs, when a point and its neighbour break the
        /// ordering rule. A point keeps its flag until a later Validate run passes the pair that
        /// contains it.
        /// </summary>
        public bool HasError
        {
            get => _hasError;
            set { this.RaiseAndSetIfChanged(ref _hasError, value); }
        }
    }


    private readonly CompositeDisposable _disposables = new CompositeDisposable();

    /// <summary>
    /// Creates all sixteen points with Time, Percentage and HasError at their defaults (0, 0,
    /// false), so every other method can dereference them without null checks. With Enable true and
    /// these defaults, Validate fails at the first pair because Time1 (0) is not greater than Time0
    /// (0).
    /// </summary>
    public CloViewModel()
    {
        TimeAndPercentage0 = new TimeAndPercentage();
        TimeAndPercentage1 = new TimeAndPercentage();
        TimeAndPercentage2 = new TimeAndPercentage();
        TimeAndPercentage3 = new TimeAndPercentage();
        TimeAndPercentage4 = new TimeAndPercentage();
        TimeAndPercentage5 = new TimeAndPercentage();
        TimeAndPercentage6 = new TimeAndPercentage();
        TimeAndPercentage7 = new TimeAndPercentage();
        TimeAndPercentage8 = new TimeAndPercentage();
        TimeAndPercentage9 = new TimeAndPercentage();
        TimeAndPercentage10 = new TimeAndPercentage();
        TimeAndPercentage11 = new TimeAndPercentage();
        TimeAndPercentage12 = new TimeAndPercentage();
        TimeAndPercentage13 = new TimeAndPercentage();
        TimeAndPercentage14 = new TimeAndPercentage();
        TimeAndPercentage15 = new TimeAndPercentage();
    }


    #region 读取参数后的相应函数

    /// <summary>
    /// Sends the current values to the device in one CloResponse. It does not call Validate itself,
    /// so the caller must do so first if invalid tables should not be written. The return value is
    /// always a new empty list.
    /// </summary>
    public List<ParamItemType> Writing()
    {
        // The reserved fields are filled with fixed constants every time, not with anything
        // Reading received, so these bytes on the device are overwritten with the same values on
        // each write. Convert.ToByte turns Enable into 1 or 0.
        CloResponse parameters = new CloResponse()
        {
            Version = Version,
            Reserved = 0xAA,
            Reserved2 = 0x55,
            Reserved3 = 0x00,
            Reserved4 = 0x2A,
            Reserved5 = 0x00,
            Reserved6 = 0x17,
            Reserved7 = 0xff,
            Reserved8 = 0xff,
            Reserved9 = 0xff,
            Reserved10 = 0xff,
            Reserved11 = 0xff,
            Reserved12 = 0xff,


            Enable = Convert.ToByte(Enable),
            Time0 = TimeAndPercentage0.Time,
            Time1 = TimeAndPercentage1.Time,
            Time2 = TimeAndPercentage2.Time,
            Time3 = TimeAndPercentage3.Time,
            Time4 = TimeAndPercentage4.Time,
            Time5 = TimeAndPercentage5.Time,
            Time6 = TimeAndPercentage6.Time,
            Time7 = TimeAndPercentage7.Time,
            Time8 = TimeAndPercentage8.Time,
            Time9 = TimeAndPercentage9.Time,
            Time10 = TimeAndPercentage10.Time,
            Time11 = TimeAndPercentage11.Time,
            Time12 = TimeAndPercentage12.Time,
            Time13 = TimeAndPercentage13.Time,
            Time14 = TimeAndPercentage14.Time,
            Time15 = TimeAndPercentage15.Time,

            Percentage0 = TimeAndPercentage0.Percentage,
            Percentage1 = TimeAndPercentage1.Percentage,
            Percentage2 = TimeAndPercentage2.Percentage,
            Percentage3 = TimeAndPercentage3.Percentage,
            Percentage4 = TimeAndPercentage4.Percentage,
            Percentage5 = TimeAndPercentage5.Percentage,
            Percentage6 = TimeAndPercentage6.Percentage,
            Percentage7 = TimeAndPercentage7.Percentage,
            Percentage8 = TimeAndPercentage8.Percentage,
            Percentage9 = TimeAndPercentage9.Percentage,
            Percentage10 = TimeAndPercentage10.Percentage,
            Percentage11 = TimeAndPercentage11.Percentage,
            Percentage12 = TimeAndPercentage12.Percentage,
            Percentage13 = TimeAndPercentage13.Percentage,
            Percentage14 = TimeAndPercentage14.Percentage,
            Percentage15 = TimeAndPercentage15.Percentage,
        };

        // Exceptions from the protocol call are not caught here and propagate to the caller.
        TwoWireProtocol.Instance.WriteCloData(parameters);

        return [];
    }

    /// <summary>
    /// Loads the device's CLO data into this view model. The item argument is not consulted. The
    /// method returns true once the copy finishes, and any exception from ReadCloData propagates
    /// instead of producing false.
    /// </summary>
    public bool Reading(ReadingParameters item)
    {
        var obdarioClo = TwoWireProtocol.Instance.ReadCloData();

        // Version and Enable are reactive properties, so assigning them here notifies bound views.
        Version = obdarioClo.Version;
        Enable = obdarioClo.Enable == 1;

        // Mutates the existing point objects instead of assigning new ones, so views bound to a
        // TimeAndPercentageN instance keep the same object and see each change through its own
        // notifications.
        TimeAndPercentage0.Time = obdarioClo.Time0;
        TimeAndPercentage1.Time = obdarioClo.Time1;
        TimeAndPercentage2.Time = obdarioClo.Time2;
        TimeAndPercentage3.Time = obdarioClo.Time3;
        TimeAndPercentage4.Time = obdarioClo.Time4;
        TimeAndPercentage5.Time = obdarioClo.Time5;
        TimeAndPercentage6.Time = obdarioClo.Time6;
        TimeAndPercentage7.Time = obdarioClo.Time7;
        TimeAndPercentage8.Time = obdarioClo.Time8;
        TimeAndPercentage9.Time = obdarioClo.Time9;
        TimeAndPercentage10.Time = obdarioClo.Time10;
        TimeAndPercentage11.Time = obdarioClo.Time11;
        TimeAndPercentage12.Time = obdarioClo.Time12;
        TimeAndPercentage13.Time = obdarioClo.Time13;
        TimeAndPercentage14.Time = obdarioClo.Time14;
        TimeAndPercentage15.Time = obdarioClo.Time15;

        TimeAndPercentage0.Percentage = obdarioClo.Percentage0;
        TimeAndPercentage1.Percentage = obdarioClo.Percentage1;
        TimeAndPercentage2.Percentage = obdarioClo.Percentage2;
        TimeAndPercentage3.Percentage = obdarioClo.Percentage3;
        TimeAndPercentage4.Percentage = obdarioClo.Percentage4;
        TimeAndPercentage5.Percentage = obdarioClo.Percentage5;
        TimeAndPercentage6.Percentage = obdarioClo.Percentage6;
        TimeAndPercentage7.Percentage = obdarioClo.Percentage7;
        TimeAndPercentage8.Percentage = obdarioClo.Percentage8;
        TimeAndPercentage9.Percentage = obdarioClo.Percentage9;
        TimeAndPercentage10.Percentage = obdarioClo.Percentage10;
        TimeAndPercentage11.Percentage = obdarioClo.Percentage11;
        TimeAndPercentage12.Percentage = obdarioClo.Percentage12;
        TimeAndPercentage13.Percentage = obdarioClo.Percentage13;
        TimeAndPercentage14.Percentage = obdarioClo.Percentage14;
        TimeAndPercentage15.Percentage = obdarioClo.Percentage15;


        return true;
    }

    /// <summary>
    /// Checks the consecutive pairs (0,1), (1,2), … (14,15) in order and stops at the first failing
    /// pair. A pair fails when the later Time is not strictly greater, or the later Percentage is
    /// smaller. Equal percentages pass. Example: times 10, 20, 20 pass pair (0,1), then fail pair
    /// (1,2) because 20 &lt;= 20, so points 1 and 2 are flagged. Since Time15 is at most 255 and
    /// times rise by at least 1 per step, a valid enabled table needs Time0 &lt;= 240.
    /// </summary>
    public ValidationMessage Validate()
    {
        var isValid = true;
        string message = "CLO Validate failed";
        // Reused as the failure result: each failing branch sets IsValid to false on this object
        // and returns it with the single "CLO Validate failed" message.
        var defaultValidationMessage = new ValidationMessage { IsValid = isValid, Messages = new List<string>() { message } };


        // A disabled table passes with no messages and leaves every HasError flag as it was, so
        // flags from an earlier enabled run stay visible.
        if (!Enable)
        {
            return new ValidationMessage
            {
                IsValid = true,
                Messages = new List<string>() { }
            };
        }

        // Byte comparisons promote to int, so no wrap-around occurs. On failure both points of the
        // pair are flagged. Pairs after this one are not checked, and their flags keep their
        // previous values.
        if (TimeAndPercentage1.Time <= TimeAndPercentage0.Time ||
            TimeAndPercentage1.Percentage < TimeAndPercentage0.Percentage)
        {
            TimeAndPercentage1.HasError = true;
            TimeAndPercentage0.HasError = true;
            defaultValidationMessage.IsValid = false;
            return defaultValidationMessage;
        }

        // Clearing right after each passing pair matters because each point belongs to two pairs.
        // Point 1 is cleared here, then set again if pair (1,2) fails next, so a point ends up
        // flagged only when a pair it belongs to fails.
        TimeAndPercentage1.HasError = false;
        TimeAndPercentage0.HasError = false;

        if (TimeAndPercentage2.Time <= TimeAndPercentage1.Time ||
            TimeAndPercentage2.Percentage < TimeAndPercentage1.Percentage)
        {
            TimeAndPercentage1.HasError = true;
            TimeAndPercentage2.HasError = true;

            defaultValidationMessage.IsValid = false;
            return defaultValidationMessage;
        }

        TimeAndPercentage1.HasError = false;
        TimeAndPercentage2.HasError = false;

        if (TimeAndPercentage3.Time <= TimeAndPercentage2.Time ||
            TimeAndPercentage3.Percentage < TimeAndPercentage2.Percentage)
        {
            TimeAndPercentage2.HasError = true;
            TimeAndPercentage3.HasError = true;

            defaultValidationMessage.IsValid = false;
            return defaultValidationMessage;
        }

        TimeAndPercentage2.HasError = false;
        TimeAndPercentage3.HasError = false;

        if (TimeAndPercentage4.Time <= TimeAndPercentage3.Time ||
            TimeAndPercentage4.Percentage < TimeAndPercentage3.Percentage)
        {
            TimeAndPercentage4.HasError = true;
            TimeAndPercentage3.HasError = true;

            defaultValidationMessage.IsValid = false;
            return defaultValidationMessage;
        }

        TimeAndPercentage4.HasError = false;
        TimeAndPercentage3.HasError = false;


        if (TimeAndPercentage5.Time <= TimeAndPercentage4.Time ||
            TimeAndPercentage5.Percentage < TimeAndPercentage4.Percentage)
        {
            TimeAndPercentage4.HasError = true;
            TimeAndPercentage5.HasError = true;

            defaultValidationMessage.IsValid = false;
            return defaultValidationMessage;
        }

        TimeAndPercentage5.HasError = false;
        TimeAndPercentage4.HasError = false;


        if (TimeAndPercentage6.Time <= TimeAndPercentage5.Time ||
            TimeAndPercentage6.Percentage < TimeAndPercentage5.Percentage)
        {
            TimeAndPercentage6.HasError = true;
            TimeAndPercentage5.HasError = true;

            defaultValidationMessage.IsValid = false;
            return defaultValidationMessage;
        }

        TimeAndPercentage6.HasError = false;
        TimeAndPercentage5.HasError = false;


        if (TimeAndPercentage7.Time <= TimeAndPercentage6.Time ||
            TimeAndPercentage7.Percentage < TimeAndPercentage6.Percentage)
        {
            TimeAndPercentage7.HasError = true;
            TimeAndPercentage6.HasError = true;

            defaultValidationMessage.IsValid = false;
            return defaultValidationMessage;
        }

        TimeAndPercentage7.HasError = false;
        TimeAndPercentage6.HasError = false;


        if (TimeAndPercentage8.Time <= TimeAndPercentage7.Time ||
            TimeAndPercentage8.Percentage < TimeAndPercentage7.Percentage)
        {
            TimeAndPercentage8.HasError = true;
            TimeAndPercentage7.HasError = true;

            defaultValidationMessage.IsValid = false;
            return defaultValidationMessage;
        }

        TimeAndPercentage8.HasError = false;
        TimeAndPercentage7.HasError = false;


        if (TimeAndPercentage9.Time <= TimeAndPercentage8.Time ||
            TimeAndPercentage9.Percentage < TimeAndPercentage8.Percentage)
        {
            TimeAndPercentage9.HasError = true;
            TimeAndPercentage8.HasError = true;

            defaultValidationMessage.IsValid = false;
            return defaultValidationMessage;
        }

        TimeAndPercentage9.HasError = false;
        TimeAndPercentage8.HasError = false;


        if (TimeAndPercentage10.Time <= TimeAndPercentage9.Time ||
            TimeAndPercentage10.Percentage < TimeAndPercentage9.Percentage)
        {
            TimeAndPercentage10.HasError = true;
            TimeAndPercentage9.HasError = true;

            defaultValidationMessage.IsValid = false;
            return defaultValidationMessage;
        }

        TimeAndPercentage10.HasError = false;
        TimeAndPercentage9.HasError = false;


        if (TimeAndPercentage11.Time <= TimeAndPercentage10.Time ||
            TimeAndPercentage11.Percentage < TimeAndPercentage10.Percentage)
        {
            TimeAndPercentage11.HasError = true;
            TimeAndPercentage10.HasError = true;

            defaultValidationMessage.IsValid = false;
            return defaultValidationMessage;
        }

        TimeAndPercentage11.HasError = false;
        TimeAndPercentage10.HasError = false;

        if (TimeAndPercentage12.Time <= TimeAndPercentage11.Time ||
            TimeAndPercentage12.Percentage < TimeAndPercentage11.Percentage)
        {
            TimeAndPercentage12.HasError = true;
            TimeAndPercentage11.HasError = true;

            defaultValidationMessage.IsValid = false;
            return defaultValidationMessage;
        }

        TimeAndPercentage12.HasError = false;
        TimeAndPercentage11.HasError = false;


        if (TimeAndPercentage13.Time <= TimeAndPercentage12.Time ||
            TimeAndPercentage13.Percentage < TimeAndPercentage12.Percentage)
        {
            TimeAndPercentage13.HasError = true;
            TimeAndPercentage12.HasError = true;

            defaultValidationMessage.IsValid = false;
            return defaultValidationMessage;
        }

        TimeAndPercentage13.HasError = false;
        TimeAndPercentage12.HasError = false;


        if (TimeAndPercentage14.Time <= TimeAndPercentage13.Time ||
            TimeAndPercentage14.Percentage < TimeAndPercentage13.Percentage)
        {
            TimeAndPercentage14.HasError = true;
            TimeAndPercentage13.HasError = true;

            defaultValidationMessage.IsValid = false;
            return defaultValidationMessage;
        }

        TimeAndPercentage14.HasError = false;
        TimeAndPercentage13.HasError = false;

        // Last pair. Reaching this check means pairs (0,1) through (13,14) all passed and their
        // flags are cleared.
        if (TimeAndPercentage15.Time <= TimeAndPercentage14.Time ||
            TimeAndPercentage15.Percentage < TimeAndPercentage14.Percentage)
        {
            TimeAndPercentage15.HasError = true;
            TimeAndPercentage14.HasError = true;

            defaultValidationMessage.IsValid = false;
            return defaultValidationMessage;
        }

        // Once this pair passes, all sixteen HasError flags have been set to false.
        TimeAndPercentage15.HasError = false;
        TimeAndPercentage14.HasError = false;

        // Success result. IsValid comes from isValid, which is never changed from true.
        return new ValidationMessage() { IsValid = isValid, Messages = new List<string> { message } };
    }


    /// <summary>
    /// Verifies a write by reading the device again and comparing each field with the current
    /// properties. It returns the error text on the first mismatch and an empty string when
    /// everything matches. Because the comparison is with the live properties, any edit made after
    /// Writing will also show up as a mismatch.
    /// </summary>
    public string CheckAfterCompleting()
    {
        // This is a separate device read from the one in Reading, so it reflects what the device
        // holds now.
        var obdarioClo = TwoWireProtocol.Instance.ReadCloData();
        string message = "Error in writing the CLO";
        if (Version != obdarioClo.Version)
        {
            return message;
        }

        // Uses the same mapping as Reading, where only the byte 1 counts as enabled. Writing sends
        // 1 for true, so a correct write of true compares equal.
        if (Enable != (obdarioClo.Enable == 1))
        {
            return message;
        }


        // All times are checked before any percentage, but every mismatch returns the same
        // message, so the result does not say which field differed.
        if (TimeAndPercentage0.Time != obdarioClo.Time0)
        {
            return message;
        }

        if (TimeAndPercentage1.Time != obdarioClo.Time1)
        {
            return message;
        }

        if (TimeAndPercentage2.Time != obdarioClo.Time2)
        {
            return message;
        }

        if (TimeAndPercentage3.Time != obdarioClo.Time3)
        {
            return message;
        }

        if (TimeAndPercentage4.Time != obdarioClo.Time4)
        {
            return message;
        }

        if (TimeAndPercentage5.Time != obdarioClo.Time5)
        {
            return message;
        }

        if (TimeAndPercentage6.Time != obdarioClo.Time6)
        {
            return message;
        }

        if (TimeAndPercentage7.Time != obdarioClo.Time7)
        {
            return message;
        }

        if (TimeAndPercentage8.Time != obdarioClo.Time8)
        {
            return message;
        }

        if (TimeAndPercentage9.Time != obdarioClo.Time9)
        {
            return message;
        }

        if (TimeAndPercentage10.Time != obdarioClo.Time10)
        {
            return message;
        }

        if (TimeAndPercentage11.Time != obdarioClo.Time11)
        {
            return message;
        }

        if (TimeAndPercentage12.Time != obdarioClo.Time12)
        {
            return message;
        }

        if (TimeAndPercentage13.Time != obdarioClo.Time13)
        {
            return message;
        }

        if (TimeAndPercentage14.Time != obdarioClo.Time14)
        {
            return message;
        }

        if (TimeAndPercentage15.Time != obdarioClo.Time15)
        {
            return message;
        }


        // Reserved bytes are not compared, so only Version, Enable and the sixteen time/percentage
        // pairs decide the outcome.
        if (TimeAndPercentage0.Percentage != obdarioClo.Percentage0)
        {
            return message;
        }

        if (TimeAndPercentage1.Percentage != obdarioClo.Percentage1)
        {
            return message;
        }

        if (TimeAndPercentage2.Percentage != obdarioClo.Percentage2)
        {
            return message;
        }

        if (TimeAndPercentage3.Percentage != obdarioClo.Percentage3)
        {
            return message;
        }

        if (TimeAndPercentage4.Percentage != obdarioClo.Percentage4)
        {
            return message;
        }

        if (TimeAndPercentage5.Percentage != obdarioClo.Percentage5)
        {
            return message;
        }

        if (TimeAndPercentage6.Percentage != obdarioClo.Percentage6)
        {
            return message;
        }

        if (TimeAndPercentage7.Percentage != obdarioClo.Percentage7)
        {
            return message;
        }

        if (TimeAndPercentage8.Percentage != obdarioClo.Percentage8)
        {
            return message;
        }

        if (TimeAndPercentage9.Percentage != obdarioClo.Percentage9)
        {
            return message;
        }

        if (TimeAndPercentage10.Percentage != obdarioClo.Percentage10)
        {
            return message;
        }

        if (TimeAndPercentage11.Percentage != obdarioClo.Percentage11)
        {
            return message;
        }

        if (TimeAndPercentage12.Percentage != obdarioClo.Percentage12)
        {
            return message;
        }

        if (TimeAndPercentage13.Percentage != obdarioClo.Percentage13)
        {
            return message;
        }

        if (TimeAndPercentage14.Percentage != obdarioClo.Percentage14)
        {
            return message;
        }

        if (TimeAndPercentage15.Percentage != obdarioClo.Percentage15)
        {
            return message;
        }

        // An empty string signals that the device matches every compared field.
        return string.Empty;
    }

    #endregion
}
