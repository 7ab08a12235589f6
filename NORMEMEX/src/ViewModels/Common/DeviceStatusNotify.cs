/*
 * Declares a callback type that reports a status flag with a message.
 */
namespace NORMEMEX.ViewModels.Common
{
    public class DeviceStatusNotify
    {
        public delegate void Notify(bool status, string message);
    }
}
