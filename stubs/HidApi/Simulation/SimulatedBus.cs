// Stand-in: the simulated USB bus behind the HidApi stand-in.
namespace HidApi.Simulation;

internal interface ISimulatedDevice
{
    DeviceInfo Info { get; }
    bool Plugged { get; }
    void Attach(Device handle);
    void Detach(Device handle);
    void OnOutputReport(byte[] report);
}

internal static class SimulatedBus
{
    public static readonly List<ISimulatedDevice> Devices = new() { Mp02Simulator.Current };
}
