// Stand-in: a simulated MP02 USB programmer (HID VID 0x28E9 / PID 0x128A), not real hardware.
namespace HidApi.Simulation;

/// <summary>
/// Answers the four MP02 frame families (AA 15 reader, AA 55 01 own firmware, AA 55 02 driver
/// parameters, AA 55 03 bee). Frames are checked by length and CRC-16; a bad one gets no reply.
/// Replies are 64-byte input reports copied to every open handle. Tests reach it through Current.
/// </summary>
public sealed class Mp02Simulator : ISimulatedDevice
{
    public static Mp02Simulator Current { get; } = new();

    private readonly List<Device> _handles = new();
    private Iso15693Tag _tag = new();
    private DriverModel _driver = new();
    private Mp02Firmware _firmware;
    private bool _tagPresent = true;

    private Mp02Simulator() => _firmware = new(_driver);

    DeviceInfo ISimulatedDevice.Info { get; } = new("sim://hid/mp02-0", 0x28E9, 0x128A, "SIM00001", "MP02-USB");

    /// <summary>False: the programmer is unplugged (not listed, open handles fail).</summary>
    public bool Plugged { get; set; } = true;

    /// <summary>False: no tag lies on the antennas. Taking the tag away resets its RF state.</summary>
    public bool TagPresent
    {
        get => _tagPresent;
        set { lock (this) { _tagPresent = value; if (!value) _tag.FieldLost(); } }
    }

    /// <summary>Antenna the tag lies on: null = answers on both, 0x01 = front, other = top.</summary>
    public byte? TagAntenna { get; set; }

    public int Beeps { get; private set; }

    /// <summary>Line noise: this many of the next firmware fragments arrive with their first byte damaged.</summary>
    public int CorruptFragments { get; set; }

    /// <summary>Back to a fresh programmer, driver and tag.</summary>
    public void Reset()
    {
        lock (this)
        {
            (_tag, _driver) = (new(), new());
            _firmware = new(_driver);
            (Plugged, _tagPresent, TagAntenna, Beeps, CorruptFragments) = (true, true, null, 0, 0);
        }
    }

    void ISimulatedDevice.Attach(Device handle) { lock (_handles) _handles.Add(handle); }
    void ISimulatedDevice.Detach(Device handle) { lock (_handles) _handles.Remove(handle); }

    void ISimulatedDevice.OnOutputReport(byte[] r)
    {
        byte[]? reply = null;
        lock (this)
        {
            if (r.Length < 6 || r[0] != 0xAA) return;
            int len = r[3];
            if (len < 2 || 6 + len > r.Length || Crc.Crc16(r.AsSpan(4, len)) != (r[4 + len] | r[5 + len] << 8)) return;
            var body = r.AsSpan(4, len).ToArray();
            if (r[1] == 0x55 && r[2] == 0x01 && body is [_, 25, _, ..] && CorruptFragments > 0)
            {
                body[2] ^= 0xFF;
                CorruptFragments--;
            }
            if (r[1] == 0x15)
                reply = Frame(0x15, r[2], InField(r[2]) ? _tag.Handle(body) : Iso15693Tag.NoAnswer);
            else if (r[1] == 0x55 && r[2] == 0x01 && _firmware.Handle(body) is { } fw)
                reply = Frame(0x55, 0x01, fw);
            else if (r[1] == 0x55 && r[2] == 0x02 && _driver.Handle(body) is { } drv)
                reply = Frame(0x55, 0x02, drv);
            else if (r[1] == 0x55 && r[2] == 0x03 && body is [_, 0xB6, 0x6B])
            {
                Beeps++;
                reply = Frame(0x55, 0x03, [0x00, 0xB6]);
            }
        }
        if (reply == null) return;
        lock (_handles)
            foreach (var h in _handles) h.Deliver((byte[])reply.Clone());
    }

    private bool InField(byte antenna) =>
        _tagPresent && (TagAntenna is not { } at || (at == 0x01) == (antenna == 0x01));

    /// <summary>AA b1 b2 L payload CRClo CRChi, zero-padded to a 64-byte input report.</summary>
    private static byte[] Frame(byte b1, byte b2, byte[] payload)
    {
        var f = new byte[64];
        (f[0], f[1], f[2], f[3]) = ((byte)0xAA, b1, b2, (byte)payload.Length);
        payload.CopyTo(f, 4);
        var crc = Crc.Crc16(payload);
        (f[4 + payload.Length], f[5 + payload.Length]) = ((byte)crc, (byte)(crc >> 8));
        return f;
    }
}
