/*
 * Common contract for device wrappers that release their connection through Destroy.
 */
namespace NORMEMEX.Common.Devices;

public interface IDevice
{
    public void Destroy();
}
