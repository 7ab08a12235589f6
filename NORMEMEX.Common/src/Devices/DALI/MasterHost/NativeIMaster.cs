/*
 * Wraps the native libimaster.dll through cdecl P/Invoke, turning its int results into StatusCode
 * values and its caller-allocated character buffers into .NET strings. A device is opened by path
 * to obtain a handle, which SendData, GetDeviceSerialNumber and CloseDevice then take. Incoming
 * data and device plug or unplug events reach managed code through the DataCallback and
 * DeviceChangeCallback delegates.
 */
using System;
using System.Runtime.InteropServices;

namespace NORMEMEX.Common.Devices.DALI.MasterHost
{
    public class NativeIMaster
    {
        // 状态码枚举（对应 C 头文件）
        public enum StatusCode
        {
            /// <summary>
            /// A native return outside -1 to 4 still casts without error but matches no named
            /// member.
            /// </summary>
            ERROR = -1,
            OK = 0,
            DEVICE_ARRIVAL = 1,
            DEVICE_REMOVAL = 2,
            DEVICE_CONNECTED = 3,
            DEVICE_DISCONNECTED = 4
        }

        // 数据回调委托
        public delegate void DataCallback(IntPtr device_handle, int statusCode, IntPtr data, int dataLen);

        [DllImport("libimaster.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr get_version();

        [DllImport("libimaster.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int init();

        [DllImport("libimaster.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int get_default_device(System.Text.StringBuilder device_path);

        [DllImport("libimaster.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int get_device_list(System.Text.StringBuilder outData);

        /// <summary>
        /// The marshalled callback holds no managed reference, so the caller must keep the
        /// DataCallback delegate referenced for as long as the device is open, or the garbage
        /// collector may free it while native code still calls it.
        /// </summary>
        [DllImport("libimaster.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr open_device(String device_path, DataCallback cb);

        [DllImport("libimaster.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void get_device_serial_number(IntPtr dev_handle, System.Text.StringBuilder serial_number);

        [DllImport("libimaster.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int close_device(IntPtr device_handle);

        [DllImport("libimaster.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int send_data(IntPtr device_handle,
            [MarshalAs(UnmanagedType.LPArray)] byte[] inData,
            int inDataLen);

        /// <summary>
        /// The same lifetime rule applies here: the DeviceChangeCallback must stay referenced until
        /// UnregisterDeviceChange is called.
        /// </summary>
        [DllImport("libimaster.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void register_device_change(DeviceChangeCallback callback);

        [DllImport("libimaster.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void unregister_device_change();

        [DllImport("libimaster.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void destroy();

        public static string GetVersion()
        {
            // PtrToStringAnsi copies the native null-terminated string and gives null for a zero
            // pointer, which becomes an empty string.
            return Marshal.PtrToStringAnsi(get_version()) ?? string.Empty;
        }

        public static StatusCode Init()
        {
            return (StatusCode)init();
        }

        public static string GetDefaultDevice()
        {
            // The native side writes into a 256-character buffer; only the resulting text is
            // returned, not the cast status.
            var sb = new System.Text.StringBuilder(256);
            StatusCode result = (StatusCode)get_default_device(sb);
            return sb.ToString();
        }

        public static string GetDeviceListJson()
        {
            var sb = new System.Text.StringBuilder(1024);
            StatusCode result = (StatusCode)get_device_list(sb);
            return sb.ToString();
        }

        public static IntPtr OpenDevice(string device_path, DataCallback cb)
        {
            return open_device(device_path, cb);
        }

        public static String GetDeviceSerialNumber(IntPtr dev_handle)
        {
            // The serial number is read back from a 64-character buffer.
            var sb = new System.Text.StringBuilder(64);
            get_device_serial_number(dev_handle, sb);
            return sb.ToString();
        }

        public static StatusCode CloseDevice(IntPtr device_handle)
        {
            return (StatusCode)close_device(device_handle);
        }

        public static StatusCode SendData(IntPtr device_handle, byte[] data)
        {
            // The length is taken from the array, so a null array throws before the native call.
            return (StatusCode)send_data(device_handle, data, data.Length);
        }

        public static void RegisterDeviceChange(DeviceChangeCallback callback)
        {
            register_device_change(callback);
        }

        public static void UnregisterDeviceChange()
        {
            unregister_device_change();
        }

        public static void Destroy()
        {
            destroy();
        }

        /// <summary>
        /// The device path arrives as a raw pointer, so the handler must marshal it to a string
        /// itself.
        /// </summary>
        public delegate void DeviceChangeCallback(IntPtr devicePath, int statusCode);

    }
}
