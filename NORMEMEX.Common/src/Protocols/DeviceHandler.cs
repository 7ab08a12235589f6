/*
 * Lists attached HID devices with one fixed vendor and product ID through HidApi, and exchanges
 * raw reports with one of them. The shared instance from Instance scans once at construction.
 * ScanDevices rebuilds DeviceList in place. It raises CheckForUpdateEvent when asked to, and
 * DeviceChanged when the sequence of paths differs. CurrentDevice lazily opens the first listed
 * path, so SendData disposes any open handle, reopens it through that getter, writes, and then
 * polls for one reply; on failure it rescans.
 */
using NORMEMEX.Common.Utils;
using HidApi;
using static NORMEMEX.Common.Protocols.HIDCommand;

namespace NORMEMEX.Common.Protocols
{
    public class DeviceItem
    {
        public string SerialNumber { get; set; } = string.Empty;
        public ushort VendorId { get; set; }
        public ushort ProductId { get; set; }
        public string DevicePath { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
    }

    public class HIDDeviceHandler
    {
        /// <summary>
        /// Refilled in place by each scan; its first entry is the device that CurrentDevice opens.
        /// </summary>
        public List<DeviceItem> DeviceList { get; set; } = [];

        /// <summary>
        /// Holds the last match of the latest scan that found any device; ReConnectDevice reads it.
        /// </summary>
        public string CurrentDevicePath { get; set; } = string.Empty;

        private readonly ushort HID_VID = 0x28E9;
        private readonly ushort HID_PID = 0x128A;
        private readonly int HID_FRAME_MAX_LENGTH = 65;

        private readonly object _sendLock = new object();

        private HidApi.Device _currentDevice;
        public HidApi.Device CurrentDevice
        {
            get
            {
                // Opens the first listed path only when no handle is cached; an empty list yields
                // null even after the setter has run.
                if (_currentDevice == null)
                {
                    var device = DeviceList.FirstOrDefault();
                    if (device != null)
                    {
                        _currentDevice = new HidApi.Device(device.DevicePath);
                    }
                }

                if (DeviceList.Count == 0)
                {
                    _currentDevice = null;
                }
                return _currentDevice;
            }
            set
            {
                _currentDevice = value;
            }
        }

        public bool IsDeviceConnected => CurrentDevice != null;

        public event Action<string> LogEvent;
        public event Action CheckForUpdateEvent;
        public event Action NoDevicesConnectEvent;
        /// <summary>
        /// Raised by a scan whose list of matching device paths differs from the previous one.
        /// </summary>
        public event Action DeviceChanged;

        private static HIDDeviceHandler _instance;
        public static HIDDeviceHandler Instance => _instance ?? (_instance = new HIDDeviceHandler());

        private HIDDeviceHandler()
        {
            // No handler can be attached yet, so this first scan only fills DeviceList.
            ScanDevices();
        }

        private void ResetDevice()
        {
            try
            {
                _currentDevice?.Dispose();
                _currentDevice = null;
            }
            catch (Exception ex)
            {
            }
        }

        public void ScanDevices(bool updateCheck = true)
        {
            List<DeviceItem> devices = [];
            foreach (var item in Hid.Enumerate())
            {
                // Only devices whose enumerated IDs match are opened.
                if (item.VendorId != HID_VID || item.ProductId != HID_PID)
                {
                    continue;
                }
                // Each match is opened briefly to read its product name, serial number and path,
                // and is then disposed.
                using (Device device = item.ConnectToDevice())
                {
                    var pId = device.GetDeviceInfo().ProductId;
                    var vId = device.GetDeviceInfo().VendorId;

                    if (pId == HID_PID && vId == HID_VID)
                    {
                        DeviceItem deviceItem = new DeviceItem();
                        deviceItem.ProductId = pId;
                        deviceItem.VendorId = vId;
                        deviceItem.Name = device.GetProduct();
                        deviceItem.DevicePath = device.GetDeviceInfo().Path;
                        deviceItem.SerialNumber = device.GetSerialNumber();
                        // Overwritten for each match, so after the loop it holds the last match's
                        // path.
                        CurrentDevicePath = deviceItem.DevicePath;
                        devices.Add(deviceItem);
                    }
                }
            }
            // Drops the cached handle so that the next read of CurrentDevice opens the new first
            // entry.
            CurrentDevice = null;

            // Order matters: paths [A, B] followed by [B, A] count as a change.
            bool changed = !DeviceList.Select(x => x.DevicePath).SequenceEqual(devices.Select(x => x.DevicePath));
            DeviceList.Clear();
            DeviceList.AddRange([.. devices]);

            if (updateCheck)
            {
                CheckForUpdateEvent?.Invoke();
            }
            if (changed)
            {
                DeviceChanged?.Invoke();
            }
        }

        public bool SendData(byte[] data, Action<byte[]> callBack, int sleepTime = 200, bool isWrite = false)
        {
            ResetDevice();
            if (CurrentDevice == null || !IsDeviceConnected)
            {
                ScanDevices(false);
                callBack?.Invoke([]);
                return false;
            }

            try
            {
                // A leading 0x00 report ID precedes the payload, as hidapi expects for unnumbered
                // reports.
                List<byte> requestedData = [0x00];
                requestedData.AddRange(data);
                byte[] postData = requestedData.ToArray();

                CurrentDevice.Write(postData);

                // Reply budget in ms is 100 plus 25 for each whole 10 bytes; 64 bytes gives 100 +
                // 6 * 25 = 250.
                sleepTime = 100 + (data.Length / 10) * 25;
                byte[] resp = [];

                // Each try reads for up to 10 ms and deducts 10, so a budget of 250 allows 25
                // tries; the first non-empty frame ends the loop.
                for (int remaining = sleepTime, pollTimeout = 10; remaining > 0 && resp.Length == 0; remaining -= pollTimeout)
                {
                    resp = CurrentDevice.ReadTimeout(HID_FRAME_MAX_LENGTH, Math.Min(pollTimeout, remaining)).ToArray();
                    if (resp.Length > 0) break;
                    Thread.Sleep(pollTimeout);
                }

                // An empty array here means no reply arrived within the budget, yet true is still
                // returned.
                callBack?.Invoke(resp);

                return true;
            }
            catch (Exception ex)
            {
                // A failed write or read rescans without the update event and reports an empty
                // array.
                ScanDevices(false);
                callBack?.Invoke([]);
                return false;
            }
        }

        public async Task<bool> SendFragmentsData(byte[] data, CancellationToken ct)
        {
            if (CurrentDevice != null && IsDeviceConnected)
            {
                try
                {
                    List<byte> dataWithRequestedHeader = [0x00];
                    dataWithRequestedHeader.AddRange(data);
                    byte[] postData = dataWithRequestedHeader.ToArray();

                    // Only the write is sent. A token cancelled before the task starts raises an
                    // exception, which the catch turns into false.
                    await Task.Run(() => CurrentDevice.Write(postData), ct);

                    return true;
                }
                catch (Exception ex)
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// SendData resets handles first, so a later send still uses the first listed device.
        /// </summary>
        public void ReConnectDevice()
        {
            if (!string.IsNullOrEmpty(this.CurrentDevicePath))
            {
                this.CurrentDevice = new HidApi.Device(CurrentDevicePath);
            }
        }
    }
}
