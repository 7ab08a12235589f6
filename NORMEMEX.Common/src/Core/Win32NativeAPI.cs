/*
 * Exposes user32 calls through P/Invoke and registers three named window messages once, when the
 * class's static fields are first used.
 */
using System;
using System.Runtime.InteropServices;

namespace NORMEMEX.Common.Core
{
    public class Win32NativeAPI
    {
        public const int HWND_BROADCAST = 0xffff;
        /// <summary>
        /// RegisterWindowMessage returns the same number for the same string in every process of
        /// the session, so windows in separate instances agree on these message ids.
        /// </summary>
        public static readonly int WM_SHOWME = RegisterWindowMessage("WM_NORMEMEX_SHOWME");
        public static readonly int WM_CLOSE_MAIN_WINDOW = RegisterWindowMessage("WM_NORMEMEX_CLOSE_MAIN_WINDOW");
        public static readonly int WM_DALI_MONITOR = RegisterWindowMessage("WM_NORMEMEX_DALI_MONITOR");

        [DllImport("user32")]
        public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        [DllImport("user32")]
        public static extern int RegisterWindowMessage(string message);
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int MessageBox(IntPtr hWnd, String lpText, String lpCaption, uint uType);

        private uint messageBoxType = 0x00000001;
        private uint messageBoxIcon = 0x00000030;
    }
}
