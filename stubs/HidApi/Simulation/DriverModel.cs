// Stand-in: the lighting driver on the simulated MP02's two-wire port.
using System.Diagnostics;

namespace HidApi.Simulation;

/// <summary>
/// Request [flags, 42 read | 43 write, param, data]. A write keeps its data per parameter and is
/// acked with [00, param]; a read answers [00, param, data] so the data sits at report offset 6.
/// Parameters 01, 05, 07, 27, 32 are read-only and computed; 15 keeps the current last written;
/// 17 and 2F start with the factory CLO curve and 0-10 V setting. A committed firmware image for this driver's type and
/// subtype gives it the image's version.
/// </summary>
internal sealed class DriverModel
{
    // Two-wire product type 6 / family 1 (600-1200 mA), driver firmware 1.2 (reported major first);
    // MP02_SIM_DRIVER ("type.subtype", e.g. 6.43) where the program starts gives another type and subtype.
    private readonly byte DeviceType = 6, DeviceFamily = 1;
    private byte _firmwareMajor = 1, _firmwareMinor = 2;
    private const int MinAoc = 600, MaxAoc = 1200;
    // CLO: version 0, reserved, off, 16 points of (hour i, 100 %). 0-10 V: linear curve, 9.00 V / 1.50 V,
    // minimum output 1.0 %, dim to off, lamp on 0.90 V / off 0.70 V.
    private readonly Dictionary<byte, byte[]> _registers = new()
    {
        [0x17] = [0, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0, .. Enumerable.Range(0, 16).SelectMany(i => new byte[] { (byte)i, 100 })],
        [0x2F] = [1, 0x03, 0x84, 0x00, 0x96, 0x00, 0x0A, 1, 0x00, 0x5A, 0x00, 0x46]
    };
    private byte _aocHigh = 700 >> 8, _aocLow = 700 & 0xFF;
    private readonly Stopwatch _running = Stopwatch.StartNew();
    private readonly uint _systemOnSeconds = 36000, _lampOnSeconds = 32400;
    private readonly byte _tempDriver = 45, _tempLamp = 40, _highestTemp = 68;
    private readonly byte _overTempCount = 0, _openCount = 0, _shortCount = 0;

    public DriverModel()
    {
        if (Environment.GetEnvironmentVariable("MP02_SIM_DRIVER")?.Split('.') is [var type, var subtype])
            (DeviceType, DeviceFamily) = (byte.Parse(type), byte.Parse(subtype));
    }

    public byte[]? Handle(byte[] body)
    {
        if (body.Length < 3) return null;
        byte op = body[1], param = body[2];
        var data = body.AsSpan(3);
        if (op == 0x42 && data.IsEmpty) return [0x00, param, .. Read(param)];
        if (op != 0x43) return null;
        switch (param)
        {
            case 0x01 or 0x05 or 0x07 or 0x27 or 0x32: break;
            case 0x15 when data.Length >= 2: (_aocHigh, _aocLow) = (data[0], data[1]); break;
            // These writes repeat the 6 header bytes of the read reply in front of the data.
            case 0x23 when data.Length >= 6: _registers[0x85] = data[6..].ToArray(); break;
            case 0x44 or 0x62 when data.Length >= 6:
            case 0x2F when data.Length == 18: _registers[param] = data[6..].ToArray(); break;
            default: _registers[param] = data.ToArray(); break;
        }
        return [0x00, param];
    }

    private byte[] Read(byte param)
    {
        uint on = (uint)_running.Elapsed.TotalSeconds;
        return param switch
        {
            0x01 => [DeviceType, DeviceFamily, _firmwareMajor, _firmwareMinor],
            0x05 => [MaxAoc >> 8, MaxAoc & 0xFF, MinAoc >> 8, MinAoc & 0xFF],
            0x07 => [1, 1, 1, 1, 1, 1],
            0x15 => [_aocHigh, _aocLow, MaxAoc >> 8, MaxAoc & 0xFF],
            0x27 => [1, .. BigEndian(_systemOnSeconds + on), .. BigEndian(_lampOnSeconds + on), _tempDriver, _tempLamp],
            0x32 => [1, _highestTemp, _overTempCount, _openCount, _shortCount],
            _ => _registers.GetValueOrDefault(param, [])
        };
    }

    public void Flash(byte type, byte subtype, byte major, byte minor)
    {
        if ((type, subtype) == (DeviceType, DeviceFamily)) (_firmwareMajor, _firmwareMinor) = (major, minor);
    }

    private static byte[] BigEndian(uint v) => [(byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v];
}
