/*
 * Exchanges frames with a device over one serial port held by a lazily created shared instance.
 * The port's DataReceived handler appends incoming bytes to a static buffer under
 * DataBufferLocker. SendDataSingleFrameTimeout clears that buffer, writes a frame and polls the
 * buffer until a complete reply frame appears or its retries run out. Open must succeed with a
 * port name before any send, because sends return null while the port is closed. ExecuteHeartbeat
 * writes a fixed two-byte ping while the port is open.
 */
using NORMEMEX.Common.Core;
using System.Timers;
using System.IO.Ports;
using System.Text.Encodings.Web;

namespace NORMEMEX.Common.Devices;

public class COMDevice : IDevice
{
    private static object lockObj = new object();
    private static COMDevice instance;
    public static NORMEMEX.Common.Core.Publisher<int> DeviceStatePublisher = new Publisher<int>();
    public static DateTime _CurrentTime = new DateTime();
    public static System.Timers.Timer _HeartbeatTimer = new System.Timers.Timer();
    public static bool _IsOnline = false;
    public static object DataBufferLocker = new object();
    public static List<Byte> _ReceivedDataBuffer = new List<byte>();
    public static int BAUDRATE = 9600;

    /// <summary>
    /// Created on first access under lockObj, so concurrent first callers get the same object.
    /// </summary>
    public static COMDevice Instance
    {
        get
        {
            lock (lockObj)
            {
                if (instance == null)
                {
                    instance = new COMDevice();
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// Its signature fits the Timer Elapsed event, so it can be attached to _HeartbeatTimer; it
    /// does nothing while the port is closed.
    /// </summary>
    public void ExecuteHeartbeat(Object source, ElapsedEventArgs e)
    {
        if (sp.IsOpen)
        {
            sp.Write(new byte[] { 0x01, 0x01 }, 0, 2);
            Console.WriteLine("Ping ===> [0x01, 0x01]");
        }
    }

    public String SelectedCOM = string.Empty;
    private SerialPort sp;
    /// <summary>
    /// The receive handler is attached once here, so closing and reopening the port through Open
    /// keeps delivering bytes to the shared buffer.
    /// </summary>
    public COMDevice()
    {
        sp = new SerialPort();
        sp.ReadTimeout = 500;
        sp.WriteTimeout = 500;

        sp.DataReceived += _ReceivedHandler;
    }

    public async Task<byte[]> SendConnectSignalTimeout()
    {
        byte[] cmd = { 0x01, 0x03 };
        return null;
    }

    /// <summary>
    /// Returns null when data is shorter than two bytes or the port is closed; otherwise returns
    /// either the reply frame or null after every attempt has timed out.
    /// </summary>
    public async Task<byte[]> SendDataSingleFrameTimeout(byte[] data)
    {
        if (data.Length < 2)
        {
            return null;
        }

        var OpCode = data[1];

        if (sp.IsOpen)
        {
            List<byte> results = new List<byte>();
            bool isTimeOut = false;
            bool isSuccess = false;

            await Task.Run(() =>
            {
                // Up to five attempts of 200 ms each, polled every 5 ms, so a silent device costs
                // about one second before null comes back.
                var remainingTimes = 5;
                var TIME_OUT_INTERVAL = 200;
                var elapsed = 0;
                var INTERVAL = 5;
                do
                {
                    // Each attempt starts with an empty buffer and its own 200 ms window, so a
                    // late reply to an earlier frame is not taken as this one's.
                    lock (DataBufferLocker)
                    {
                        _ReceivedDataBuffer.Clear();
                    }
                    isTimeOut = false;
                    elapsed = 0;
                    sp.Write(data, 0, data.Length);

                    while (isTimeOut == false)
                    {
                        lock (DataBufferLocker)
                        {
                            // The buffer is snapshotted under the lock, so the handler can keep
                            // appending while the snapshot is checked.
                            var cloneData = (byte[])_ReceivedDataBuffer.ToArray().Clone();
                            if (cloneData.Length != 0)
                            {
                                var frameLen = cloneData[0];
                                // The first byte gives the frame length and the reply counts as
                                // complete when the byte count equals that value minus one; for
                                // example, a first byte of 6 completes at 5 bytes, and any other
                                // count keeps polling.
                                if (cloneData.Length == frameLen - 1)
                                {
                                    results.AddRange(cloneData);
                                    isSuccess = true;
                                    _ReceivedDataBuffer.Clear();
                                    break;
                                }
                            }
                        }

                        Thread.Sleep(INTERVAL);
                        elapsed += INTERVAL;
                        if (elapsed >= TIME_OUT_INTERVAL)
                        {
                            isTimeOut = true;
                            // Partial bytes from a timed-out attempt are discarded, so results
                            // only ever hold one complete frame.
                            results.Clear();
                        }
                    }

                    if (isSuccess == true)
                    {
                        break;
                    }
                    Console.WriteLine(remainingTimes);
                } while (--remainingTimes > 0);

            });
            // isTimeOut is false only after a success break, so a frame is returned exactly when
            // one was matched.
            return isTimeOut ?  null : results.ToArray();
        }
        return null;
    }

    public void Destroy()
    {
        if (sp.IsOpen)
        {
            sp.Close();
        }
        Console.WriteLine("[TODO] Destroy COM Interface");
    }

    private void _ReceivedHandler(object sender, SerialDataReceivedEventArgs e)
    {
        try
        {
            // The bytes waiting are taken as they came (read as text, bytes >= 0x80 would arrive as '?').
            var data = new byte[sp.BytesToRead];
            // Read can return fewer bytes than were counted, so the array is trimmed to what was
            // actually read.
            data = data[..sp.Read(data, 0, data.Length)];
            lock (DataBufferLocker)
            {
                _ReceivedDataBuffer.AddRange(data);
            }
        }
        catch (Exception ex)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine(ex.Message);
            Console.ResetColor();
        }
    }

    public List<String> GetPortNames()
    {
        var ret = SerialPort.GetPortNames();
        return ret.ToList();
    }

    /// <summary>
    /// Communication start
    /// </summary>
    /// <returns></returns>
    public bool Open(string portName)
    {
        // An open port is closed first because the port name cannot be changed while it is open;
        // any exception is printed and reported as false.
        try
        {
            if (sp.IsOpen)
            {
                sp.Close();
            }
            sp.PortName = portName;
            // BAUDRATE is read here, so changing it only affects the next Open.
            sp.BaudRate = BAUDRATE;
            sp.Open();
        }
        catch (Exception ex)
        {
            Console.WriteLine("Error: {0}", ex);
            return false;
        }
        return true;
    }
}
