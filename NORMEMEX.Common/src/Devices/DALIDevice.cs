/*
 * Wraps a native DALI master library behind a lazily created shared instance. The native
 * device-change callback refreshes the device list, publishes DaliConnectionStatus values as ints
 * and opens a newly plugged interface when none is connected. Opening a device registers
 * DataCallback, which copies each native reply into a managed array and publishes it through the
 * static _DataPublisher. SendData subscribes a per-call subscriber before sending, collects
 * replies carrying its frame index, and polls a completion flag for up to two seconds. Callers
 * select or auto-open a device before sending, since SendData uses the current handle.
 */
using NORMEMEX.Common.Core;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

namespace NORMEMEX.Common.Devices;

/// <summary>
/// One entry of the device list parsed from the native JSON; Open and DeviceChangeCallback match
/// entries by devicePath.
/// </summary>
public struct DALIDeviceBasicInfoType
{
    public String manufacturerName { get; set; }
    public String productName { get; set; }
    public long serialNumber { get; set; }
    public String devicePath { get; set; }
    public String identificationName { get; set; }
}
/// <summary>
/// Parsed device-list shape; UpdateDevices copies data only when count is positive and data is not
/// null.
/// </summary>
public struct DALIDeviceJsonInfoType
{
    public int count { get; set; }
    public List<DALIDeviceBasicInfoType> data {get;set;}
}

/// <summary>
/// When the native send fails, timeout and success are both false and frames is empty. When no
/// final frame comes within two seconds, timeout is true. When a final frame arrives, success is
/// true and frames holds every matching reply.
/// </summary>
public struct DALISendDataResponse
{
    public bool timeout { get; set; }
    public bool success { get; set; }
    public List<NORMEMEX.Common.Devices.DALI.DaliFrame.FramePackage> frames { get; set; }
}

/// <summary>
/// The values DALIDevice.DeviceStatePublisher publishes: interface plugged in (list reloaded),
/// unplugged, opened, closed or failed to open.
/// </summary>
public enum DaliConnectionStatus
{
    LOAD_DALI_DEVICE_COMPLETED = 1,
    DISCONNECTED = 2,
    OPENED = 3,
    CLOSED = 4
}

public class DALIDevice : IDevice
{
    private static DALIDevice? _Instance = null;
    private static Object lockObj = new Object();
    /// <summary>
    /// The single channel for all native replies; its instance also serves as the lock for
    /// subscribing, unsubscribing and publishing.
    /// </summary>
    private static Publisher<byte[]> _DataPublisher = new Publisher<byte[]>();
    public static Publisher<int> DeviceStatePublisher = new Publisher<int>();
    /// <summary>
    /// The first access runs the constructor, which initialises the native library and registers
    /// the change callback.
    /// </summary>
    public static DALIDevice Instance
    {
        get
        {
            lock (lockObj)
            {
                if (_Instance == null)
                {
                    _Instance = new DALIDevice();
                }
            }
            return _Instance;
        }
    }
    // properties
    public Boolean IsConnected { get; set; } = false;
    public List<DALIDeviceBasicInfoType> Devices { get; set; }
    /// <summary>
    /// Set by Open and zeroed by Close; IntPtr.Zero means no device is open, and SendData passes
    /// this handle straight to the native send.
    /// </summary>
    public IntPtr CurrentHandlePtr { get; set; }
    public string CurrentDevicePath { get; set; }
    public long CurrentSerialNumber { get; set; }
    public string CurrentProductName { get; set; }

    public string CurrentIdentName { get; set; }

    /// <summary>
    /// Set while a page read or write runs on the bus, so a second one is refused.
    /// </summary>
    public bool isBusy { get; set; }

    /// <summary>
    /// The progress window of the running read or write (a GUI window; null when none is open).
    /// </summary>
    public object? Opration_Wnd_WritingFloat { get; set; }

    // Constructors
    public DALIDevice()
    {
        this.Devices = new List<DALIDeviceBasicInfoType>();
        IsConnected = false;
        DALI.MasterHost.NativeIMaster.Init();
        DALI.MasterHost.NativeIMaster.RegisterDeviceChange(DeviceChangeCallback);
    }
    /// <summary>
    /// Static because it is handed to native code; it reaches state through Instance. On removal it
    /// refreshes the list, publishes 2 and closes only if the removed path is the open one. On
    /// arrival it refreshes the list, publishes 1, and opens the new path only when nothing is
    /// connected and the refreshed list contains it.
    /// </summary>
    private static void DeviceChangeCallback(IntPtr devicePath, int statusCode)
    {
        var STATUS = (NORMEMEX.Common.Devices.DALI.MasterHost.NativeIMaster.StatusCode)statusCode;
        var DevicePath = Marshal.PtrToStringAnsi(devicePath);
        Console.ForegroundColor = ConsoleColor.Red;
        Console.WriteLine("DeviceChangeCallback STATUS: {0}  ====  {1}", STATUS, Marshal.PtrToStringAnsi(devicePath));
        Console.ResetColor();
        if (STATUS == NORMEMEX.Common.Devices.DALI.MasterHost.NativeIMaster.StatusCode.DEVICE_REMOVAL)
        {
            Instance.UpdateDevices();
            DeviceStatePublisher.DataArrival(2); // remove
            if (Instance.CurrentDevicePath == DevicePath && Instance.IsConnected == true)
            {
                Instance.Close();
            }
        }

        if (STATUS == NORMEMEX.Common.Devices.DALI.MasterHost.NativeIMaster.StatusCode.DEVICE_ARRIVAL)
        {
            Instance.UpdateDevices();
            DeviceStatePublisher.DataArrival(1); // plugin
            if (!Instance.IsConnected && (Instance.Devices.Exists(x => x.devicePath == DevicePath)))
            {
                Instance.CurrentDevicePath = DevicePath;
                // Open already sets IsConnected and publishes 3 or 4; the assignment here repeats
                // its result.
                Instance.IsConnected = Instance.Open();
                if (Instance.IsConnected)
                {
                    Console.Write("Auto Connect to IXRENO iMaster(SN:{0}) ==> ", Instance.CurrentSerialNumber);
                    Console.ForegroundColor = ConsoleColor.Green;
                    Console.Write(true);
                    Console.ResetColor();
                }
                Console.WriteLine();
            }
        }
    }

    public void SubscribeDataEvent(Subscriber<byte[]> subscriber)
    {
        lock (_DataPublisher)
        {
            _DataPublisher.EventHappened += subscriber.OnEventHappened;
        }
    }

    // Unsubscribe
    public void UnsubscribeDataEvent(Subscriber<byte[]> subscriber)
    {
        lock (_DataPublisher)
        {
            _DataPublisher.EventHappened -= subscriber.OnEventHappened;
        }
    }

    /// <summary>
    /// Copies the native buffer into a managed array before publishing, so subscribers hold their
    /// own bytes; a zero length publishes an empty array, which SendData's subscriber ignores.
    /// </summary>
    private static void DataCallback(IntPtr deviceHandle, int statusCode, IntPtr data, int dataLen)
    {
        var cloneData = new byte[dataLen];
        if (dataLen > 0)
        {
            Marshal.Copy(data, cloneData, 0, dataLen);
        }
        lock (_DataPublisher)
        {
            _DataPublisher.DataArrival(cloneData);
        }
    }
    // Select Device
    public void SelectDevice(String devicePath)
    {
        CurrentDevicePath = devicePath;
    }
    // Update Devices
    public List<DALIDeviceBasicInfoType> UpdateDevices()
    {
        // The same Devices list is cleared and refilled and then returned, so callers that keep
        // the reference see later refreshes.
        string allDevicesJson = DALI.MasterHost.NativeIMaster.GetDeviceListJson();
        var response = DALIHostDevice.Parse(allDevicesJson);
        this.Devices.Clear();
        if (response.count > 0 && response.data != null)
        {
            Devices.AddRange(response.data);
        }
        return this.Devices;
    }

    /// <summary>
    /// Closes the open handle before unregistering the change callback and tearing down the native
    /// library.
    /// </summary>
    public void Destroy()
    {
        this.Close();
        DALI.MasterHost.NativeIMaster.UnregisterDeviceChange();
        DALI.MasterHost.NativeIMaster.Destroy();
    }

    /// <summary>
    /// The subscriber is attached before the native send so a reply arriving immediately is not
    /// missed. It copies every reply whose frame index matches the sent package. The responses are
    /// parsed into frames only once a final status arrives. Replies for other frame indexes are
    /// ignored, so concurrent sessions do not steal each other's frames.
    /// </summary>
    public async Task<DALISendDataResponse> SendData(byte[] data, NORMEMEX.Common.Devices.DALI.DaliCommand.CommandRepeatOptions repeatOptions = NORMEMEX.Common.Devices.DALI.DaliCommand.CommandRepeatOptions.ONE_TIME)
    {
        DALISendDataResponse response = new DALISendDataResponse();
        var sentPackage = NORMEMEX.Common.Devices.DALI.DaliFrame.GetActionCommandFrame(repeatOptions, data);
        List<byte[]> dataList = new List<byte[]>();

        bool completed = false;

        var SessionSubscriber = new Subscriber<byte[]>();
        SessionSubscriber.SetAction((a) =>
        {
            if (a.Length == 0) return;

            // Byte 8 holds the frame index and byte 1 the status code, so non-empty replies must
            // be at least nine bytes long.
            int currentFrameIndex = a[8];
            int StatusCode = a[1];
            if (currentFrameIndex == sentPackage.FrameIndex)
            {
                var CloneBytes = (byte[])a.Clone();
                dataList.Add(CloneBytes);

                // Intermediate (echo) frames are collected until a final one arrives. Only a
                // no-answer, frame-error or answer frame ends the session, and all of them mark
                // success, frame error included.
                if (StatusCode == (byte)NORMEMEX.Common.Devices.DALI.DaliFrame.FramePayloadType.RESPONSE_BITS_NO_ANSWER ||
                 StatusCode == (byte)NORMEMEX.Common.Devices.DALI.DaliFrame.FramePayloadType.RESPONSE_BITS_FRAME_ERROR ||
                 StatusCode == (byte)NORMEMEX.Common.Devices.DALI.DaliFrame.FramePayloadType.RESPONSE_BITS_ANSWER)
                {
                    lock (_DataPublisher)
                    {
                        _DataPublisher.EventHappened -= SessionSubscriber.OnEventHappened;
                    }
                    List<NORMEMEX.Common.Devices.DALI.DaliFrame.FramePackage> frames = new List<NORMEMEX.Common.Devices.DALI.DaliFrame.FramePackage>();
                    dataList.ForEach(bytes =>
                    {
                        frames.Add(NORMEMEX.Common.Devices.DALI.DaliFrame.GetResponseCommandFrame(bytes));
                    });
                    response.timeout = false;
                    response.success = true;
                    response.frames = frames;
                    completed = true;
                }
            }
        });

        // 上位机系统, 将预下次电压的ReceiveSingleFrameTimeout修改之后, 接收任意帧
        // 所以改为回调模式
        lock (_DataPublisher)
        {
            _DataPublisher.EventHappened += SessionSubscriber.OnEventHappened;
        }

        /* Wait for the response ================> */
        var retSend = DALI.MasterHost.NativeIMaster.SendData(this.CurrentHandlePtr, sentPackage.FullBytes.ToArray());
        // If the native send fails, the call detaches the subscriber and returns at once without
        // timeout.
        if (retSend != DALI.MasterHost.NativeIMaster.StatusCode.OK)
        {
            lock (_DataPublisher)
            {
                _DataPublisher.EventHappened -= SessionSubscriber.OnEventHappened;
            }
            response.timeout = false;
            response.success = false;
            response.frames = new List<DALI.DaliFrame.FramePackage>();
            return response;
        }

        /* 阻塞 ================> 实际会在subscriber里面执行response赋值操作 */
        TimeSpan waitTimeSpan = new TimeSpan(0, 0, 2);
        while (waitTimeSpan.TotalMilliseconds > 0)
        {
            if(completed)
            {
                break;
            }
            await Task.Delay(10);
            waitTimeSpan = waitTimeSpan - TimeSpan.FromMilliseconds(10);
        }

        /* Time Out */
        if (!completed)
        {
            lock (_DataPublisher)
            {
                _DataPublisher.EventHappened -= SessionSubscriber.OnEventHappened;
            }
            response.timeout = true;
            response.success = false;
            response.frames = new List<DALI.DaliFrame.FramePackage>();
        }
        return response;
    }

    /// <summary>
    /// Puts 0xFF as the address byte in front of the command byte and sends the frame once.
    /// </summary>
    public async Task<DALISendDataResponse> SendBroadcast(byte cmd)
    {
        byte[] cmdData = { (byte)0xFF, cmd };
        var result = await SendData(cmdData, NORMEMEX.Common.Devices.DALI.DaliCommand.CommandRepeatOptions.ONE_TIME);
        return result;
    }
    /// <summary>
    /// Same as the byte overload, with the command enum value cast to its byte.
    /// </summary>
    public async Task<DALISendDataResponse> SendBroadcast(NORMEMEX.Common.Devices.DALI.DaliGearCommands command)
    {
        byte[] cmdData = { (byte)0xFF, (byte)command };
        var result = await SendData(cmdData, NORMEMEX.Common.Devices.DALI.DaliCommand.CommandRepeatOptions.ONE_TIME);
        return result;
    }
    
    /// <summary>
    /// Opens CurrentDevicePath, which is set by SelectDevice or the arrival callback, and registers
    /// DataCallback so replies reach _DataPublisher. On success, the serial number and names are
    /// looked up by path; if the path is missing from Devices, Find returns a default entry, giving
    /// serial 0 and null names. Publishes 3 on success and 4 on failure.
    /// </summary>
    public bool Open()
    {
        DALIDevice.Instance.CurrentHandlePtr = DALI.MasterHost.NativeIMaster.OpenDevice(this.CurrentDevicePath, DataCallback);
        IsConnected = (CurrentHandlePtr != IntPtr.Zero);
        if (IsConnected)
        {
            /* Set SerialNumber and DevicePath */
            DALIDevice.Instance.CurrentSerialNumber = DALIDevice.Instance.Devices.Find(x => x.devicePath == CurrentDevicePath).serialNumber;
            DALIDevice.Instance.CurrentProductName = DALIDevice.Instance.Devices.Find(x => x.devicePath == CurrentDevicePath).productName;
            DALIDevice.Instance.CurrentIdentName = DALIDevice.Instance.Devices.Find(x => x.devicePath == CurrentDevicePath).identificationName;
        }

        lock (DeviceStatePublisher)
        {
            DeviceStatePublisher.DataArrival(IsConnected ? 3 : 4);
        }
        return IsConnected;
    }

    // Close
    public void Close()
    {
        DALI.MasterHost.NativeIMaster.CloseDevice(this.CurrentHandlePtr);
        CurrentDevicePath = null;
        CurrentSerialNumber = 0;
        this.CurrentHandlePtr = IntPtr.Zero;
        IsConnected = false;
        lock (DeviceStatePublisher)
        {
            DeviceStatePublisher.DataArrival(4);
        }
    }
}
