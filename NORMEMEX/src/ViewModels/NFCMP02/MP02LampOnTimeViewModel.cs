/*
 * Reads a four-byte lamp-on time in seconds over the two-wire protocol, shows it as hours floored
 * to one decimal, writes edited hours back as seconds, and reads again to confirm the write.
 * Reading must run before Writing or CheckAfterCompleting, since both use the response object it
 * stores in _data. Writing overwrites that object's four time bytes, so the later check compares
 * them against a fresh read.
 */
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.Common.Utils;
using NORMEMEX.Common.Config;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels.Interfaces;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.NFCMP02;

public class MP02LampOnTimeViewModel : ViewModelBase, IFunction
{
    /// <summary>
    /// Exact seconds from the last read, kept so an unchanged hours value can be written back
    /// without losing the part cut off by rounding.
    /// </summary>
    private long LampOnTimeInSeconds;
    private LampOnTimeResponse _data;

    public FunctionNames FunctionName => FunctionNames.LampOnTime;
    public byte? Bit => 0b00000100;

    [Reactive]
    public double? LampOnTimeInHours { get; set; }

    [Reactive]
    public bool IsChecked { get; set; }

    [Reactive] public bool IsSupport { get; set; } = false;
    public string MapAddress { get; set; } = string.Empty;

    public List<ParamItemType> Writing()
    {
        // A null hours value counts as one hour, giving 3600 seconds.
        var lampOnTimeInSeconds = LampOnTimeInHours.GetValueOrDefault(1) * 60 * 60;
        // An hours value left as read keeps the exact seconds that were read.
        if (LampOnTimeInHours == Math.Floor(LampOnTimeInSeconds / 3600.00 * 10.00) / 10.00)
            lampOnTimeInSeconds = LampOnTimeInSeconds;
        var array = CommonUtils.SpitInt32ToBytes(Convert.ToInt32(lampOnTimeInSeconds));

        _data!.set_lamp_on_time_0 = array[0];

        _data!.set_lamp_on_time_1 = array[1];

        _data!.set_lamp_on_time_2 = array[2];

        _data!.set_lamp_on_time_3 = array[3];

        TwoWireProtocol.Instance.WriteLampOnTime(_data);

        return new List<ParamItemType>();
    }

    public bool Reading(ReadingParameters item)
    {
        _data = TwoWireProtocol.Instance.ReadLampOnTime();

        var arr = new byte[]
        {
            _data!.set_lamp_on_time_0,
            _data!.set_lamp_on_time_1,
            _data!.set_lamp_on_time_2,
            _data!.set_lamp_on_time_3
        };

        LampOnTimeInSeconds = CommonUtils.BytesToLong(arr!, false);
        var lampOnTimeInMinutes = LampOnTimeInSeconds / 3600.00;

        // Floors to tenths: 5000 s is 1.388... h, times 10 is 13.88, floored to 13, giving 1.3 h.
        LampOnTimeInHours = Math.Floor(lampOnTimeInMinutes * 10.00) / 10.00;
        
        return true;
    }

    public ValidationMessage Validate()
    {
        return new ValidationMessage() { IsValid = true };
    }

    public string CheckAfterCompleting()
    {
        var temparr = new byte[]
        {
            _data!.set_lamp_on_time_0,
            _data!.set_lamp_on_time_1,
            _data!.set_lamp_on_time_2,
            _data!.set_lamp_on_time_3
        };
        // Bytes left in _data by Writing, that is, the value that was sent.
        var writtenTime = CommonUtils.BytesToLong(temparr!, false);
        var data = TwoWireProtocol.Instance.ReadLampOnTime();
        var arr = new byte[]
        {
            data!.set_lamp_on_time_0,
            data!.set_lamp_on_time_1,
            data!.set_lamp_on_time_2,
            data!.set_lamp_on_time_3
        };
        var readLampOnTime = CommonUtils.BytesToLong(arr!, false);
        if (writtenTime != readLampOnTime)
        {
            return "Error in writing the Lamp/Life Time";
        }

        return string.Empty;
    }

    public MP02LampOnTimeViewModel()
    {
        IsChecked = true;
    }
}
