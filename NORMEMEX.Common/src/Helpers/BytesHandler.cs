/*
 * Copies byte arrays into structs through unmanaged memory, and splits an int into its low and
 * high bytes, so 0x1234 gives 0x34 and 0x12.
 */
using System.Runtime.InteropServices;

namespace NORMEMEX.Common.Helpers;

public class BytesHandler
{
    public static T BytesToStruct<T>(byte[] bytes) where T : struct
    {
        int size = Marshal.SizeOf<T>();
        // Input shorter than the struct yields default(T), and bytes past the struct size are
        // ignored.
        if (bytes.Length < size)
            return default;

        IntPtr ptr = Marshal.AllocHGlobal(size);
        try
        {
            Marshal.Copy(bytes, 0, ptr, size);
            return Marshal.PtrToStructure<T>(ptr);
        }
        finally
        {
            Marshal.FreeHGlobal(ptr);
        }
    }

    public static byte GetByteLow(int value)
    {
        return (byte)((value) & 0xFF);
    }

    public static byte GetByteHigh(int value)
    {
        return (byte)((value >> 8) & 0xFF);
    }
}
