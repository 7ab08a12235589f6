// Stand-in for the HidApi.Net package (not served here): only the members NORMEMEX calls.
// Behind it stands a simulated MP02 USB programmer (see Simulation/), not real USB.
using HidApi.Simulation;

namespace HidApi;

public static class Hid
{
    /// <summary>Lists the simulated HID devices whose ids match (0 matches any).</summary>
    public static IEnumerable<DeviceInfo> Enumerate(ushort vendorId = 0, ushort productId = 0)
        => SimulatedBus.Devices
            .Where(d => d.Plugged && (vendorId == 0 || d.Info.VendorId == vendorId) && (productId == 0 || d.Info.ProductId == productId))
            .Select(d => d.Info)
            .ToList();
}

public record DeviceInfo(string Path, ushort VendorId, ushort ProductId, string SerialNumber, string ProductString)
{
    public Device ConnectToDevice() => new Device(Path);
}

public class HidException : Exception
{
    public HidException(string message) : base(message) { }
}

public sealed class Device : IDisposable
{
    private readonly ISimulatedDevice _device;
    private readonly Queue<byte[]> _reports = new();
    private bool _disposed;

    public Device(string path)
    {
        _device = SimulatedBus.Devices.FirstOrDefault(d => d.Plugged && d.Info.Path == path)
            ?? throw new HidException($"No HID device at {path}");
        _device.Attach(this);
    }

    internal void Deliver(byte[] report)
    {
        lock (_reports) _reports.Enqueue(report);
    }

    public DeviceInfo GetDeviceInfo() => _device.Info;
    public string GetProduct(int maxLength = 128) => _device.Info.ProductString;
    public string GetSerialNumber(int maxLength = 128) => _device.Info.SerialNumber;

    /// <summary>Sends one output report; byte 0 is the report id.</summary>
    public void Write(ReadOnlySpan<byte> data)
    {
        if (_disposed || !_device.Plugged) throw new HidException("Device is closed or unplugged");
        if (data.Length > 65) throw new HidException("Output report longer than 65 bytes");
        _device.OnOutputReport(data.Slice(1).ToArray());
    }

    /// <summary>Next input report (without report id), or empty after the timeout.</summary>
    public ReadOnlySpan<byte> ReadTimeout(int maxLength, int milliseconds)
    {
        if (_disposed || !_device.Plugged) throw new HidException("Device is closed or unplugged");
        var until = DateTime.UtcNow.AddMilliseconds(milliseconds);
        do
        {
            lock (_reports)
            {
                if (_reports.Count > 0)
                {
                    var r = _reports.Dequeue();
                    return r.Length > maxLength ? r.AsSpan(0, maxLength) : r;
                }
            }
            Thread.Sleep(1);
        } while (DateTime.UtcNow < until);
        return ReadOnlySpan<byte>.Empty;
    }

    public void Dispose()
    {
        if (_disposed) return;
        _disposed = true;
        _device.Detach(this);
    }
}
