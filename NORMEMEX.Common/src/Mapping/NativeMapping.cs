/*
 * Wraps the native libmapping library through cdecl P/Invoke. NewInstance returns a handle that
 * the caller passes to each ByInstance method and must release with DestroyByInstance; nothing
 * here frees it. Output comes back through caller-allocated buffers of fixed size. Each wrapper
 * trims its buffer to the length the native side writes into outDataLen.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;

namespace NORMEMEX.Common.Mapping
{
    public class NativeMapping
    {
        [DllImport("libmapping.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr newInstance();

        [DllImport("libmapping.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr getVersion();

        [DllImport("libmapping.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void destroyByInstance(IntPtr pInst);

        [DllImport("libmapping.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int activateByInstance(IntPtr pInst, int ptr);

        /// <summary>
        /// Strings go to the library as ANSI, which is the default DllImport character set.
        /// </summary>
        [DllImport("libmapping.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int loadAddressMapFileByInstance(IntPtr pInst, string content);

        [DllImport("libmapping.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void getJsonValuesFromDataByNameByInstance(IntPtr pInst, string name, [MarshalAs(UnmanagedType.LPArray)] byte[] data, int dataLen, StringBuilder outData, ref int outDataLen);

        [DllImport("libmapping.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void updateValuesFromOldDataByNameByInstance(IntPtr pInst, string name, string propRawJson, [MarshalAs(UnmanagedType.LPArray)] byte[] oldData, int oldDataLen, bool fillPaddingBytes, bool fillReserveBytes, [MarshalAs(UnmanagedType.LPArray)] byte[] outData, ref int outDataLen);

        [DllImport("libmapping.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void getNFCProductPropertiesJsonByNameByInstance(IntPtr pInst, string name, StringBuilder outData, ref int outDataLen);

        [DllImport("libmapping.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint getCalcCRC16Result([MarshalAs(UnmanagedType.LPArray)] byte[] data, int dataLen);

        [DllImport("libmapping.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void getBLECmdByInstance(IntPtr pInst, [MarshalAs(UnmanagedType.LPArray)] byte[] data, int dataLen, [MarshalAs(UnmanagedType.LPArray)] byte[] outData, ref int outDataLen);

        public static IntPtr NewInstance()
        {
            return newInstance();
        }

        public static string GetVersion()
        {
            // Marshal.PtrToStringAnsi returns null for a zero pointer, and that becomes
            // "version-null". The native string is not freed here.
            return Marshal.PtrToStringAnsi(getVersion()) ?? "version-null";
        }

        public static void DestroyByInstance(IntPtr pInst)
        {
            destroyByInstance(pInst);
        }

        public static bool ActivateByInstance(IntPtr pInst, int ptr)
        {
            // Any native result other than -1 counts as success.
            return activateByInstance(pInst, ptr) != -1;
        }

        public static int LoadAddressMapFileByInstance(IntPtr pInst, string content)
        {
            return loadAddressMapFileByInstance(pInst, content);
        }

        public static string GetJsonValuesFromDataByNameByInstance(IntPtr pInst, string name, byte[] data)
        {
            // The native side can fill up to 8192 characters. Substring throws
            // ArgumentOutOfRangeException if the reported length exceeds the builder's length.
            StringBuilder outData = new StringBuilder(8192);
            int outDataLen = 0;
            getJsonValuesFromDataByNameByInstance(pInst, name, data, data.Length, outData, ref outDataLen);
            return outData.ToString().Substring(0, outDataLen);
        }

        /// <summary>
        /// Sends oldData together with the JSON property values for block name, and returns the
        /// rewritten bytes. The two flags pass straight through to the library.
        /// </summary>
        public static byte[] UpdateValuesFromOldDataByNameByInstance(IntPtr pInst, string name, string propRawJson, byte[] oldData, bool fillPaddingBytes, bool fillReserveBytes)
        {
            // Results are capped at this 1024-byte buffer. Take clamps outDataLen to the buffer
            // length, so a larger reported length does not throw.
            byte[] buffer = new byte[1024];
            int outDataLen = 0;
            updateValuesFromOldDataByNameByInstance(pInst, name, propRawJson, oldData, oldData.Length, fillPaddingBytes, fillReserveBytes, buffer, ref outDataLen);
            return buffer.Skip(0).Take(outDataLen).ToArray();
        }

        public static string GetNFCProductPropertiesJsonByNameByInstance(IntPtr pInst, string name)
        {
            // Uses a smaller 1024-character buffer for the product properties JSON, which is
            // trimmed the same way as in GetJsonValuesFromDataByNameByInstance.
            StringBuilder outData = new StringBuilder(1024);
            int outDataLen = 0;
            getNFCProductPropertiesJsonByNameByInstance(pInst, name, outData, ref outDataLen);
            return outData.ToString().Substring(0, outDataLen);
        }

        public static uint GetCalcCRC16Result(byte[] data)
        {
            // Needs no instance handle, and the CRC is computed over the whole array.
            return getCalcCRC16Result(data, data.Length);
        }

        public static byte[] GetBLECmdByInstance(IntPtr pInst, byte[] data)
        {
            // Command bytes are limited to 512, and an outDataLen of 0 yields an empty array.
            byte[] outData = new byte[512];
            int outDataLen = 0;
            getBLECmdByInstance(pInst, data, data.Length, outData, ref outDataLen);
            return outData.Take(outDataLen).ToArray();
        }
    }
}
