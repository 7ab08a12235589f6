/*
 * Binds four cdecl entry points of libsc.dll and exposes each one through a same-named public
 * static passthrough. Connect returns a native handle that Query and Close take. Query passes each
 * row to a QueryDelegate callback and writes error text into the caller's StringBuilder.
 */
using HidApi;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace NORMEMEX.Common.SC
{
    public class NativeSC
    {

        /// <summary>
        /// SQLite callback
        /// </summary>
        /// <param name="row"></param>
        public delegate void QueryDelegate(IntPtr row); 

        [DllImport("libsc.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr version();


        [DllImport("libsc.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr connect(string content, string key);

        [DllImport("libsc.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int query(IntPtr pDB, string sql, QueryDelegate cb, StringBuilder outError);


        [DllImport("libsc.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void close(IntPtr pDB);

        public static string GetVersion() {

            // Decodes the returned native pointer as UTF-8; a zero pointer gives null.
            var ptr = version();
            return Marshal.PtrToStringUTF8(ptr);
        }

        public static IntPtr Connect(string content, string key) {
            return connect(content, key);
        }

        /// <summary>
        /// The StringBuilder's capacity bounds how much error text the native side can write.
        /// </summary>
        public static int Query(IntPtr pDB, string sql, QueryDelegate cb, StringBuilder outError)
        { 
            return query(pDB, sql, cb, outError);
        }


        public static void Close(IntPtr pDB) {
            close(pDB);
        }
    }
}
