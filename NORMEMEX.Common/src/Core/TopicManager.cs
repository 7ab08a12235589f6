namespace NORMEMEX.Common.Core
{
    /// <summary>
    /// Names of the device-state topics subscribers are made for.
    /// </summary>
    public static class TopicManager
    {
        /// <summary>
        /// NFCDevice.DeviceStatePublisher: 0 reader connected, 2 disconnected.
        /// </summary>
        public const string NFC_CONTROLLER_STATE_TOPIC = "NFCControllerState";
    }
}
