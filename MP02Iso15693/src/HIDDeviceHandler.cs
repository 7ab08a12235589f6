/*
 * Finds the reader among the attached HID devices and runs one write-then-read exchange with it.
 * ScanDevices opens each enumerated device and keeps those whose vendor and product ids match the
 * two id fields, then replaces DeviceList with them. When no device is held, CurrentDevice opens
 * the first listed path on demand. SendData drops the held device first, so each exchange reopens
 * that first entry. It then writes the frame behind a leading zero byte and polls for one reply
 * until its time limit ends. One shared instance is reached through Instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using HidApi;

namespace MP02Iso15693
{
    public class HIDDeviceHandler
    {
        // Device identification
        private readonly ushort HID_VID = 0x28E9; // 10473
        private readonly ushort HID_PID = 0x128A; // 4746

        private HidApi.Device? _currentDevice;
        private static HIDDeviceHandler? _instance;
        /// <summary>
        /// Upper bound on the number of bytes each ReadTimeout call in SendData asks for.
        /// </summary>
        private readonly int HID_FRAME_MAX_LENGTH = 65;
        private readonly object _sendLock = new object();
        public List<DeviceItem> DeviceList { get; set; } = new List<DeviceItem>();
        /// <summary>
        /// ScanDevices sets this to the path of the last matching device it finds, and
        /// ReConnectDevice reads it. A scan that finds nothing leaves the old value in place.
        /// </summary>
        public string CurrentDevicePath { get; set; } = string.Empty;

        public Device? CurrentDevice
        {
            get
            {
                // Opens the first listed path when no device is held. The check below then forces
                // null whenever DeviceList is empty, even if a device was assigned through the
                // setter.
                if (_currentDevice == null && DeviceList.FirstOrDefault() is not null)
                {
                    var deviceItem = DeviceList.FirstOrDefault();
                    if (deviceItem != null)
                    {
                        _currentDevice = new(deviceItem.DevicePath);
                    }
                }
                if (DeviceList.Count == 0)
                {
                    this._currentDevice = null;
                }
                return _currentDevice;
            }
            set
            {
                _currentDevice = value;
            }
        }

        /// <summary>
        /// Reading this runs the CurrentDevice getter, so it can open a device as a side effect.
        /// </summary>
        public bool IsDeviceConnected => CurrentDevice != null;

        /// <summary>
        /// The instance is created on first access and shared afterwards, and each MP02Sdk
        /// constructor takes this same object.
        /// </summary>
        public static HIDDeviceHandler Instance => _instance ??= new HIDDeviceHandler();

        /// <summary>
        /// Disposes and forgets the held handle, so the next CurrentDevice read opens the first
        /// DeviceList entry again.
        /// </summary>
        private void ResetDevice()
        {
            _currentDevice?.Dispose();
            _currentDevice = null;
        }
        public void ScanDevices(bool updateCheck = true)
        {
            var deviceList = new List<DeviceItem>();
            // Enumerates every HID device and opens each one to read its ids; any device that
            // fails to open is skipped.
            foreach (var enumerateDevice in Hid.Enumerate(0x0, 0x0))
            {
                // The using declaration closes each probe handle at the end of its iteration.
                // Matching devices are reopened later by path.
                using var device = TryConnect(enumerateDevice);
                if (device == null)
                {
                    continue;
                }
                // Ids come from the opened device rather than from the enumeration entry.
                var productId = device.GetDeviceInfo().ProductId;
                var vendorId = device.GetDeviceInfo().VendorId;
                if (productId == this.HID_PID && vendorId == HID_VID)
                {
                    var commandResult = new DeviceItem
                    {
                        ProductId = productId,
                        VendorId = vendorId,
                        Name = device.GetProduct(),
                        DevicePath = device.GetDeviceInfo().Path,
                        SerialNumber = device.GetSerialNumber()
                    };
                    // With several matching readers this keeps the last one's path, while
                    // CurrentDevice opens the first.
                    CurrentDevicePath = commandResult.DevicePath ?? string.Empty;
                    deviceList.Add(commandResult);
                }
            }

            // Clearing the held handle makes the next CurrentDevice read open the first entry of
            // the rebuilt list.
            this.CurrentDevice = null;
            // The existing list is refilled in place, so any reference to DeviceList held
            // elsewhere sees the new entries.
            DeviceList.Clear();
            DeviceList.AddRange(deviceList);
        }

        /// <summary>
        /// Turns any failure to open into null, so one unusable device does not stop the scan.
        /// </summary>
        private static Device? TryConnect(DeviceInfo info)
        {
            try
            {
                return info.ConnectToDevice();
            }
            catch (Exception)
            {
                return null;
            }
        }



        /// <summary>
        /// Returns false and passes the callback an empty array when no device is found or any step
        /// throws. Otherwise it returns true even when no reply arrived in time, and the callback
        /// then gets an empty array.
        /// </summary>
        public bool SendData(byte[] data, Action<byte[]> callBack, int sleepTime = 200, bool isWrite = false)
        {
            // Resetting first means every exchange reopens the device from DeviceList rather than
            // reusing a handle.
            ResetDevice();
            if (CurrentDevice == null || !IsDeviceConnected)
            {
                // The rescan refreshes DeviceList for later calls, but this call still reports
                // failure.
                this.ScanDevices(false);
                callBack?.Invoke([]);
                return false;
            }
            try
            {
                // The leading 0x00 is the HID report number hidapi expects, so an n-byte frame is
                // written as n + 1 bytes.
                var postData = new List<byte> { 0x00 };
                postData.AddRange(data);
                var postByte = postData.ToArray();
                CurrentDevice.Write(postByte);

                var result = Array.Empty<byte>();

                int waitSleep = sleepTime;
                var stopwatch = Stopwatch.StartNew();
                // Each ReadTimeout waits at most 10 ms. With the default 200 ms limit that gives
                // about twenty polls, and only the first non-empty read is kept.
                while (stopwatch.ElapsedMilliseconds < waitSleep)
                {
                    var readData = CurrentDevice.ReadTimeout(HID_FRAME_MAX_LENGTH, 10);
                    if (readData != null && readData.Length > 0)
                    {
                        result = readData.ToArray();
                        break;
                    }
                }
                stopwatch.Stop();
                callBack?.Invoke(result);
                return true;
            }
            catch (Exception)
            {
                // Any exception, including one from the write itself, triggers a rescan and a
                // false result.
                this.ScanDevices(false);
                callBack?.Invoke([]);
                return false;
            }
        }

        /// <summary>
        /// Writes without waiting for a reply. The token can only stop the write before it starts
        /// on the thread pool, and a cancellation surfaces as false through the catch.
        /// </summary>
        public async Task<bool> SendFragmentsData(byte[] data, CancellationToken ct)
        {
            if (CurrentDevice != null && IsDeviceConnected)
            {
                try
                {
                    var dataWithRequestedHeader = new List<byte> { 0x00 };
                    dataWithRequestedHeader.AddRange(data);
                    var postData = dataWithRequestedHeader.ToArray();
                    await Task.Run(() => CurrentDevice.Write(postData), ct);

                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Opens CurrentDevicePath directly, bypassing DeviceList. The next SendData resets this
        /// handle and opens the first DeviceList entry instead.
        /// </summary>
        public void ReConnectDevice()
        {
            if (!string.IsNullOrEmpty(CurrentDevicePath))
            {
                this.CurrentDevice = new HidApi.Device(CurrentDevicePath);
            }
        }
    }

    /// <summary>
    /// A snapshot of one matching device taken during ScanDevices. Its DevicePath is what
    /// CurrentDevice later opens.
    /// </summary>
    public class DeviceItem
    {
        public ushort VendorId { get; set; }
        public ushort ProductId { get; set; }
        public string? SerialNumber { get; set; } = string.Empty;
        public string? DevicePath { get; set; } = string.Empty;

        public string? Name { get; set; } = string.Empty;
    }
}
