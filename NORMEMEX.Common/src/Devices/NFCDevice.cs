/*
 * Wraps a native USB NFC reader as a lazily created singleton that tracks the attached readers,
 * the selected device ID and the connection state. The constructor creates the reader handle and
 * registers a hot-plug callback. On arrival the callback rescans and, if nothing is connected,
 * opens the first reader. On removal it closes the connection if the selected reader is gone. Open
 * and Close publish state codes 0 and 2 to subscribers.
 */
using NORMEMEX.Common.Core;
using NORMEMEX.Common.Protocols;
using NORMEMEX.Common.Reader;
using System.Runtime.InteropServices;

namespace NORMEMEX.Common.Devices
{
	public class NFCDevice : IDevice
	{
		private static NFCDevice instance = null;
		private static object lockObj = new object();
		/// <summary>
		/// Creation is locked so concurrent first access builds one instance, and with it one
		/// callback registration.
		/// </summary>
		public static NFCDevice Instance { get { lock (lockObj) { if (instance == null) instance = new NFCDevice(); } return instance; } }
		public uint CurrentDeviceID { get; set; }
		public List<NativeReader.DeviceInfoType> NFCDeviceList { get; set; }
		public IntPtr CurrentReaderPtr { get; set; }

		/// <summary>
		/// Static callback, so it reaches state through Instance.
		/// </summary>
		private static void DeviceChangeCallback(IntPtr devicePath, int eventCode)
		{
			HIDDeviceHandler.Instance.ScanDevices(true);

			string str_devicePath = Marshal.PtrToStringAnsi(devicePath) ?? string.Empty;
			Console.WriteLine("Event: {0}", eventCode);

			if (eventCode == (int)NativeReader.EventCode.DEVICE_ARRIVAL)
			{
				Instance.UpdateDevices();
				if (!Instance.IsConnected)
				{
					if (Instance.NFCDeviceList.Count > 0)
					{
						Instance.SelectDevice(Instance.NFCDeviceList.First().DeviceID);
						Instance.Open();
					}
				}
			}
			else if (eventCode == (int)NativeReader.EventCode.DEVICE_REMOVAL)
			{
				Instance.UpdateDevices();
				if (Instance.IsConnected)
				{
					// Closes only when the connected ID is missing from the rescanned list.
					int idx = Instance.NFCDeviceList.FindIndex(x => x.DeviceID == Instance.CurrentDeviceID);
					if (idx == -1)
						Instance.Close();
				}
			}
		}
		public List<NativeReader.DeviceInfoType> UpdateDevices()
		{
			NFCDeviceList = NativeReader.GetDeviceList();
			return NFCDeviceList;
		}
		public void SelectDevice(uint deviceID)
		{
			CurrentDeviceID = deviceID;
		}
		public bool IsConnected { get; set; } = false;
		public string CurrentDeviceName { get; set; } = string.Empty;
		public NFCDevice()
		{
			CurrentReaderPtr = NativeReader.Init(NativeReader.HwPortType.USB_PORT);
			NFCDeviceList = new List<NativeReader.DeviceInfoType>();
			NativeReader.RegisterDeviceEvents(DeviceChangeCallback);
		}

		public static Publisher<int> DeviceStatePublisher = new Publisher<int>();
		public bool Open() 
		{
			bool ret = NativeReader.Connect(CurrentReaderPtr, CurrentDeviceID) == NativeReader.ConnectStatusCode.CONNECTED;
			IsConnected = ret;
			if (ret)
			{
				CurrentDeviceName = NFCDeviceList.Find(x => x.DeviceID == CurrentDeviceID).DeviceName;
				DeviceStatePublisher.DataArrival(0);
			}
			return ret;
		}
		public void Close() 
		{
			NativeReader.Disconnect(CurrentReaderPtr);
			IsConnected = false;
			DeviceStatePublisher.DataArrival(2);
		}
		/// <summary>
		/// Unlike Close, publishes no state and also unregisters events and destroys the native
		/// handle held in CurrentReaderPtr.
		/// </summary>
		public void Destroy()
		{
			NativeReader.Disconnect(CurrentReaderPtr);
			NativeReader.UnregisterDeviceEvents();
			NativeReader.Destroy(CurrentReaderPtr);
		}
	}
}
