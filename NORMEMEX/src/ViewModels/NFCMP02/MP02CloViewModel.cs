/*
 * Holds one CLO curve of sixteen time/percentage points plus a version and an enable flag, and
 * moves it between the UI and a device through the shared NFCProtocol.Instance singleton. Reading
 * fills the bindable properties from ReadCloData, Writing packs those same properties with fixed
 * reserved bytes into a CloResponse for WriteCloData, and CheckAfterCompleting reads the device
 * back to confirm the write. Validate sets a HasError flag on each point that breaks the curve
 * ordering, and its result depends only on those flags. The sixteen points are fixed instances
 * that are mutated in place, so bindings to them stay attached across reads.
 */
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using Avalonia.Collections;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.SkiaSharpView;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.NFCMP02;

/// <summary>
/// Implements IFunction so a host can treat it like other functions: identify it by FunctionName
/// and Bit, and call Validate, Writing, Reading and CheckAfterCompleting on it.
/// </summary>
public class MP02CloViewModel:ViewModelBase,IFunction
{
     /// <summary>
     /// A public field rather than a property, and Reading, Writing, Validate and
     /// CheckAfterCompleting never touch it, so its contents are independent of the sixteen
     /// TimeAndPercentage properties.
     /// </summary>
     public ObservableCollection<TimeAndPercentage> CLOItems = new ObservableCollection<TimeAndPercentage>();
    public FunctionNames FunctionName { get; } = FunctionNames.Clo;
    public byte? Bit { get; } = 0x02;
    
    private readonly CompositeDisposable _disposables = new CompositeDisposable();


    /// <summary>
    /// Properties marked [Reactive] have change notification woven in by ReactiveUI.Fody, so
    /// assigning them in Reading updates bound controls without explicit RaiseAndSetIfChanged
    /// calls.
    /// </summary>
    [Reactive]
    public bool IsChecked { get; set; } = false;

    [Reactive]
    public bool IsSupport { get; set; } = false;
    
    [Reactive]
    public ISeries[]? Series { get; set; }
    
    public Axis[] XAxes { get; set; }
    
    public Axis[]YAxes { get; set; }

    /// <summary>
    /// Never edited by Writing; it is read from the device in Reading and written back unchanged,
    /// and CheckAfterCompleting compares it with the value read back.
    /// </summary>
    [Reactive]
    public byte Version { get; set; } = 0;
    /// <summary>
    /// Stored on the device as a byte: Writing sends 1 for true and 0 for false, while Reading and
    /// CheckAfterCompleting treat only 1 as true, so a stored 2 reads as false.
    /// </summary>
    [Reactive]
    public bool Enable { get; set; } = false;
    /// <summary>
    /// Points 0 through 15 form the curve in index order; Validate compares each point with the one
    /// before it, and every point starts at Time 0 and Percentage 0.
    /// </summary>
    [Reactive]
    public TimeAndPercentage TimeAndPercentage0 { get; set; } = new TimeAndPercentage();
    [Reactive]
    public TimeAndPercentage TimeAndPercentage1 { get; set; } = new TimeAndPercentage();
    
    [Reactive]
    public bool T1HasError { get; set; } = false;
    [Reactive]
    public TimeAndPercentage TimeAndPercentage2 { get; set; } = new TimeAndPercentage();
    [Reactive]
    public TimeAndPercentage TimeAndPercentage3 { get; set; } = new TimeAndPercentage();
    [Reactive]
    public TimeAndPercentage TimeAndPercentage4 { get; set; } = new TimeAndPercentage();
    [Reactive]
    public TimeAndPercentage TimeAndPercentage5 { get; set; } = new TimeAndPercentage();
    [Reactive]
    public TimeAndPercentage TimeAndPercentage6 { get; set; } = new TimeAndPercentage();
    [Reactive]
    public TimeAndPercentage TimeAndPercentage7 { get; set; } = new TimeAndPercentage();
    [Reactive]
    public TimeAndPercentage TimeAndPercentage8 { get; set; } = new TimeAndPercentage();
    [Reactive]
    public TimeAndPercentage TimeAndPercentage9 { get; set; } = new TimeAndPercentage();
    [Reactive]
    public TimeAndPercentage TimeAndPercentage10 { get; set; } = new TimeAndPercentage();
    [Reactive]
    public TimeAndPercentage TimeAndPercentage11 { get; set; } = new TimeAndPercentage();
    [Reactive]
    public TimeAndPercentage TimeAndPercentage12 { get; set; } = new TimeAndPercentage();
    [Reactive]
    public TimeAndPercentage TimeAndPercentage13 { get; set; } = new TimeAndPercentage();
    [Reactive]
    public TimeAndPercentage TimeAndPercentage14 { get; set; } = new TimeAndPercentage();
    [Reactive]
    public TimeAndPercentage TimeAndPercentage15 { get; set; } = new TimeAndPercentage();
    

    /// <summary>
    /// One curve point whose setters raise change notification only when the value differs, so the
    /// UI sees edits, values loaded by Reading and error flags set by Validate.
    /// </summary>
    public class TimeAndPercentage:ReactiveObject
    {
        private byte _time;
        private byte _percentage;
        
        private bool _hasError;

        /// <summary>
        /// A byte, so 0 to 255; under Validate's strict ordering sixteen points need at least 15
        /// steps, so point 0's Time can be at most 240.
        /// </summary>
        public byte Time
        {
            get => _time;
            set => this.RaiseAndSetIfChanged(ref _time, value);
        }

        public byte Percentage
        {
            get => _percentage;
            set => this.RaiseAndSetIfChanged(ref _percentage, value);
        }
        
        /// <summary>
        /// Set and cleared only by Validate, and the sole input to the validity result Validate
        /// returns.
        /// </summary>
        public bool HasError
        {
            get => _hasError;
            set => this.RaiseAndSetIfChanged(ref _hasError, value);
        }

    }

    public string? MapAddress { get; set; }
    
    /// <summary>
    /// Builds the complete record from the current properties and writes it in one call, then
    /// returns an empty list, so callers receive no parameter items from this function.
    /// </summary>
    public List<ParamItemType>? Writing()
    {
        // The reserved bytes are fixed constants sent on every write whatever the device held
        // before; only Version, Enable and the sixteen Time and Percentage pairs come from this
        // object.
        var data = new CloResponse()
        {
            Version = Version,
            Reserved = 0xAA,
            Reserved2 = 0x55,
            Reserved3 = 0x00,
            Reserved4 = 0x2A,
            Reserved5 = 0x00,
            Reserved6 = 0x17,
            Reserved7 = 0xFF,
            Reserved8 = 0xFF,
            Reserved9 = 0xFF,
            Reserved10 = 0xFF,
            Reserved11 = 0xFF,
            Reserved12 = 0xFF,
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
            Percentage15 = TimeAndPercentage15.Percentage
        }; 
        // Nothing here calls Validate, so an out-of-order curve is written as it stands unless the
        // caller validated it first.
        NFCProtocol.Instance.WriteCloData(data);
        return new List<ParamItemType>();
    }
    
    /// <summary>
    /// The item argument is ignored; the whole CLO record is read through the singleton and true is
    /// returned as long as ReadCloData returns without throwing.
    /// </summary>
    public bool Reading(ReadingParameters item)
    {
        var data = NFCProtocol.Instance.ReadCloData();
        Version = data.Version;
        Enable = data.Enable == 1;
        // Each value is copied into the existing point objects instead of replacing them, so views
        // bound to TimeAndPercentage0 and the others keep their bindings.
        TimeAndPercentage0.Time = data.Time0;
        TimeAndPercentage1.Time = data.Time1;
        TimeAndPercentage2.Time = data.Time2;
        TimeAndPercentage3.Time = data.Time3;
        TimeAndPercentage4.Time = data.Time4;
        TimeAndPercentage5.Time = data.Time5;
        TimeAndPercentage6.Time = data.Time6;
        TimeAndPercentage7.Time = data.Time7;
        TimeAndPercentage8.Time = data.Time8;
        TimeAndPercentage9.Time = data.Time9;
        TimeAndPercentage10.Time = data.Time10;
        TimeAndPercentage11.Time = data.Time11;
        TimeAndPercentage12.Time = data.Time12;
        TimeAndPercentage13.Time = data.Time13;
        TimeAndPercentage14.Time = data.Time14;
        TimeAndPercentage15.Time = data.Time15;
        // Percentages are copied after all times; HasError flags are left untouched, so marks from
        // an earlier Validate remain until Validate runs again.
        TimeAndPercentage0.Percentage = data.Percentage0;
        TimeAndPercentage1.Percentage = data.Percentage1;
        TimeAndPercentage2.Percentage = data.Percentage2;
        TimeAndPercentage3.Percentage = data.Percentage3;
        TimeAndPercentage4.Percentage = data.Percentage4;
        TimeAndPercentage5.Percentage = data.Percentage5;
        TimeAndPercentage6.Percentage = data.Percentage6;
        TimeAndPercentage7.Percentage = data.Percentage7;
        TimeAndPercentage8.Percentage = data.Percentage8;
        TimeAndPercentage9.Percentage = data.Percentage9;
        TimeAndPercentage10.Percentage = data.Percentage10;
        TimeAndPercentage11.Percentage = data.Percentage11;
        TimeAndPercentage12.Percentage = data.Percentage12;
        TimeAndPercentage13.Percentage = data.Percentage13;
        TimeAndPercentage14.Percentage = data.Percentage14;
        TimeAndPercentage15.Percentage = data.Percentage15;
        
        return true;
    }
    /// <summary>
    /// Checks neighbouring pairs in order, 0 with 1 up to 14 with 15, requiring each later point to
    /// have a strictly greater Time and an equal or greater Percentage, and flags both points of a
    /// failing pair.
    /// </summary>
    public ValidationMessage Validate()
    {
        bool valid=true;
        // This text is put into Messages whatever the outcome, so callers must look at IsValid to
        // tell pass from fail.
        string error = "CLO Validate failed";

        // Example: point 0 at Time 10 and point 1 also at Time 10 fails because the time check is
        // strict (10 <= 10), so both points are flagged even when point 1's Percentage rises from
        // 20 to 30.
        if (this.TimeAndPercentage1.Time <= TimeAndPercentage0.Time ||
            TimeAndPercentage1.Percentage < TimeAndPercentage0.Percentage)
        {
            TimeAndPercentage1.HasError = true;
            TimeAndPercentage0.HasError = true;
            valid = false;
        }
        else
        {
            TimeAndPercentage1.HasError = false;
            TimeAndPercentage0.HasError = false;
            valid = true;
        }
        
        // Unlike the other pairs, this check sets the flags on failure but never clears them and
        // never assigns valid.
        if (this.TimeAndPercentage2.Time <= this.TimeAndPercentage1.Time ||
            this.TimeAndPercentage2.Percentage < this.TimeAndPercentage1.Percentage)
        {
            TimeAndPercentage1.HasError = true;
            TimeAndPercentage2.HasError = true;
        }
        
        // A pass here clears point 2's flag, so the order of these checks decides which flags
        // survive when a point belongs to two pairs.
        if (this.TimeAndPercentage3.Time <= this.TimeAndPercentage2.Time || 
            this.TimeAndPercentage3.Percentage < this.TimeAndPercentage2.Percentage)
        {
            TimeAndPercentage2.HasError = true;
            TimeAndPercentage3.HasError = true;
            valid = false;
        }
        else
        {
            TimeAndPercentage2.HasError = false;
            TimeAndPercentage3.HasError = false;
            valid = true;
        }
        
        if (this.TimeAndPercentage4.Time <= this.TimeAndPercentage3.Time||
            this.TimeAndPercentage4.Percentage < this.TimeAndPercentage3.Percentage)
        {
            TimeAndPercentage4.HasError = true;
            TimeAndPercentage3.HasError = true;
            valid = false;
        }
        else
        {
            TimeAndPercentage4.HasError = false;
            TimeAndPercentage3.HasError = false;
            valid = true;
        }
        
        if (this.TimeAndPercentage5.Time <= this.TimeAndPercentage4.Time||
            this.TimeAndPercentage5.Percentage < this.TimeAndPercentage4.Percentage)
        {
            TimeAndPercentage4.HasError = true;
            TimeAndPercentage5.HasError = true;
            valid = false;
        }
        else
        {
            TimeAndPercentage5.HasError = false;
            TimeAndPercentage4.HasError = false;
            valid = true;
        }
        
        if (this.TimeAndPercentage6.Time <= this.TimeAndPercentage5.Time||
            this.TimeAndPercentage6.Percentage < this.TimeAndPercentage5.Percentage)
        {
            TimeAndPercentage6.HasError = true;
            TimeAndPercentage5.HasError = true;
            valid = false;
        }
        else
        {
            TimeAndPercentage6.HasError = false;
            TimeAndPercentage5.HasError = false;
            valid = true;
        }
        
        if (this.TimeAndPercentage7.Time <= this.TimeAndPercentage6.Time||
            this.TimeAndPercentage7.Percentage < this.TimeAndPercentage6.Percentage)
        {
            TimeAndPercentage7.HasError = true;
            TimeAndPercentage6.HasError = true;
            valid = false;
        }
        else
        {
            TimeAndPercentage7.HasError = false;
            TimeAndPercentage6.HasError = false;
            valid = true;
        }
        
        if (this.TimeAndPercentage8.Time <= this.TimeAndPercentage7.Time||
            this.TimeAndPercentage8.Percentage < this.TimeAndPercentage7.Percentage)
        {
            TimeAndPercentage8.HasError = true;
            TimeAndPercentage7.HasError = true;
            valid = false;
        }
        else
        {
            TimeAndPercentage8.HasError = false;
            TimeAndPercentage7.HasError = false;
            valid = true;
        }
        
        if (this.TimeAndPercentage9.Time <= this.TimeAndPercentage8.Time||
            this.TimeAndPercentage9.Percentage < this.TimeAndPercentage8.Percentage)
        {
            TimeAndPercentage9.HasError = true;
            TimeAndPercentage8.HasError = true;
            valid = false;
        }
        else
        {
            TimeAndPercentage9.HasError = false;
            TimeAndPercentage8.HasError = false;
            valid = true;
        }
        
        if (this.TimeAndPercentage10.Time <= this.TimeAndPercentage9.Time ||
            this.TimeAndPercentage10.Percentage < this.TimeAndPercentage9.Percentage)
        {
            TimeAndPercentage10.HasError = true;
            TimeAndPercentage9.HasError = true;
            valid = false;
        }
        else
        {
            TimeAndPercentage10.HasError = false;
            TimeAndPercentage9.HasError = false;
            valid = true;
        }
        
        if (this.TimeAndPercentage11.Time <= this.TimeAndPercentage10.Time ||
            this.TimeAndPercentage11.Percentage < this.TimeAndPercentage10.Percentage)
        {
            TimeAndPercentage11.HasError = true;
            TimeAndPercentage10.HasError = true;
            valid = false;
        }
        else
        {
            TimeAndPercentage11.HasError = false;
            TimeAndPercentage10.HasError = false;
            valid = true;
        }
        
        if (this.TimeAndPercentage12.Time <= this.TimeAndPercentage11.Time ||
            this.TimeAndPercentage12.Percentage < this.TimeAndPercentage11.Percentage)
        {
            TimeAndPercentage12.HasError = true;
            TimeAndPercentage11.HasError = true;
            valid = false;
        }
        else
        {
            TimeAndPercentage12.HasError = false;
            TimeAndPercentage11.HasError = false;
            valid = true;
        }
        
        if (this.TimeAndPercentage13.Time <= this.TimeAndPercentage12.Time ||
            this.TimeAndPercentage13.Percentage < this.TimeAndPercentage12.Percentage)
        {
            TimeAndPercentage13.HasError = true;
            TimeAndPercentage12.HasError = true;
            valid = false;
        }
        else
        {
            TimeAndPercentage13.HasError = false;
            TimeAndPercentage12.HasError = false;
            valid = true;
        }
        
        if (this.TimeAndPercentage14.Time <= this.TimeAndPercentage13.Time ||
            this.TimeAndPercentage14.Percentage < this.TimeAndPercentage13.Percentage)
        {
            TimeAndPercentage14.HasError = true;
            TimeAndPercentage13.HasError = true;
            valid = false;
        }
        else
        {
            TimeAndPercentage14.HasError = false;
            TimeAndPercentage13.HasError = false;
            valid = true;
        }
        
        // With the default all-zero points every pair fails this strict time test, so a fresh
        // instance does not pass Validate until its times are filled in increasing order.
        if (this.TimeAndPercentage15.Time <= this.TimeAndPercentage14.Time||
            this.TimeAndPercentage15.Percentage < this.TimeAndPercentage14.Percentage)
        {
            TimeAndPercentage15.HasError = true;
            TimeAndPercentage14.HasError = true;
            valid = false;
        }
        else
        {
            TimeAndPercentage15.HasError = false;
            TimeAndPercentage14.HasError = false;
            valid = true;
        }

        // Replaces every earlier value of valid: the result is true only if no point is still
        // flagged after all the pair checks have run.
        valid = !new[] { TimeAndPercentage0, TimeAndPercentage1, TimeAndPercentage2, TimeAndPercentage3, TimeAndPercentage4, TimeAndPercentage5, TimeAndPercentage6, TimeAndPercentage7, TimeAndPercentage8, TimeAndPercentage9, TimeAndPercentage10, TimeAndPercentage11, TimeAndPercentage12, TimeAndPercentage13, TimeAndPercentage14, TimeAndPercentage15 }.Any(t => t.HasError);

        ValidationMessage validationMessage=new ValidationMessage();
        validationMessage.IsValid=valid;
        // Uses a C# collection expression to give Messages a single element, the error text set
        // above.
        validationMessage.Messages = [error];
        return validationMessage;
    }
    

    /// <summary>
    /// Verifies a write by reading the record back and comparing it field by field with the current
    /// properties; an empty string means everything matched, and any mismatch returns the error
    /// text.
    /// </summary>
    public string CheckAfterCompleting()
    {
        // This is a second device read after Writing, so it compares with what the device now
        // holds rather than with the record that was sent.
        var data = NFCProtocol.Instance.ReadCloData();
        var error = "Error in writing the CLO";
        #region 逐个比較
        // The chain stops at the first difference, in the order Version, Enable, then the sixteen
        // times, then the sixteen percentages; the reserved bytes are not compared.
        if (Version != data.Version)
        {
            // The same text is returned for every mismatch, so the caller cannot tell which field
            // differed.
            return error;
        }
        else if (Enable != (data.Enable==1))
        {
            return error;
        }
        else if(TimeAndPercentage0.Time != data.Time0)
        {
            return error;
        }
        else if(TimeAndPercentage1.Time != data.Time1)
        {
            return error;
        }
        else if(TimeAndPercentage2.Time != data.Time2)
        {
            return error;
        }
        else if(TimeAndPercentage3.Time != data.Time3)
        {
            return error;
        }
        else if(TimeAndPercentage4.Time != data.Time4)
        {
            return error;
        }
        else if(TimeAndPercentage5.Time != data.Time5)
        {
            return error;
        }
        else if(TimeAndPercentage6.Time != data.Time6)
        {
            return error;
        }
        else if(TimeAndPercentage7.Time != data.Time7)
        {
            return error;
        }
        else if(TimeAndPercentage8.Time != data.Time8)
        {
            return error;
        }
        else if(TimeAndPercentage9.Time != data.Time9)
        {
            return error;
        }
        else if(TimeAndPercentage10.Time != data.Time10)
        {
            return error;
        }
        else if(TimeAndPercentage11.Time != data.Time11)
        {
            return error;
        }
        else if(TimeAndPercentage12.Time != data.Time12)
        {
            return error;
        }
        else if(TimeAndPercentage13.Time != data.Time13)
        {
            return error;
        }
        else if(TimeAndPercentage14.Time != data.Time14)
        {
            return error;
        }
        else if(TimeAndPercentage15.Time != data.Time15)
        {
            return error;
        }
        else if(TimeAndPercentage0.Percentage != data.Percentage0)
        {
            return error;
        }
        else if(TimeAndPercentage1.Percentage != data.Percentage1)
        {
            return error;
        }
        else if(TimeAndPercentage2.Percentage != data.Percentage2)
        {
            return error;
        }
        else if(TimeAndPercentage3.Percentage != data.Percentage3)
        {
            return error;
        }
        else if(TimeAndPercentage4.Percentage != data.Percentage4)
        {
            return error;
        }
        else if(TimeAndPercentage5.Percentage != data.Percentage5)
        {
            return error;
        }
        else if(TimeAndPercentage6.Percentage != data.Percentage6)
        {
            return error;
        }
        else if(TimeAndPercentage7.Percentage != data.Percentage7)
        {
            return error;
        }
        else if(TimeAndPercentage8.Percentage != data.Percentage8)
        {
            return error;
        }
        else if(TimeAndPercentage9.Percentage != data.Percentage9)
        {
            return error;
        }
        else if(TimeAndPercentage10.Percentage != data.Percentage10)
        {
            return error;
        }
        else if(TimeAndPercentage11.Percentage != data.Percentage11)
        {
            return error;
        }
        else if(TimeAndPercentage12.Percentage != data.Percentage12)
        {
            return error;
        }
        else if(TimeAndPercentage13.Percentage != data.Percentage13)
        {
            return error;
        }
        else if(TimeAndPercentage14.Percentage != data.Percentage14)
        {
            return error;
        }
        else if(TimeAndPercentage15.Percentage != data.Percentage15)
        {
            return error;
        }
        else return string.Empty;
        #endregion
    }
}
