using System;
using System.Runtime.InteropServices;

namespace NiVE2
{
    /// <summary>
    /// Win32 APIの呼び出し
    /// </summary>
    static class NativeMethod
    {
        /// <summary>
        /// ウィンドウにメッセージを送ります
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(HandleRef hWnd, int msg, IntPtr wParam, IntPtr lParam);
    }
}
