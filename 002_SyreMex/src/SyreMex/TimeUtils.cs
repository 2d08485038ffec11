/*
 * Exposes the Windows QueryPerformanceCounter call, which writes the current high-resolution
 * counter value to an out parameter.
 */
using System.Runtime.InteropServices;

namespace syreMex
{
    static class TimeUtils
    {
        [DllImport("kernel32.dll")]
        public static extern void QueryPerformanceCounter(out long time);
    }
}
