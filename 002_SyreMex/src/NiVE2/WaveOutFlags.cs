/*
 * Interop types for Windows waveOut playback: WAVEHDR lays out the native wave header field by
 * field in declaration order, and WaveOutFlags holds the waveOutOpen flag values.
 */
using System;
using System.Runtime.InteropServices;

namespace NiVE2
{
    /// <summary>
    /// 音声再生で使用する構造体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct WAVEHDR
    {
        public IntPtr lpData;
        public uint dwBufferLength;
        public uint dwBytesRecorded;
        public IntPtr dwUser;
        public uint dwFlags;
        public uint dwLoops;
        public IntPtr lpNext;
        public uint reserved;
    }

    /// <summary>
    /// 音声再生で使用するフラグ
    /// </summary>
    [Flags]
    enum WaveOutFlags : uint
    {
        /// <summary>
        /// CALLBACK_FUNCTION shares the bits of WINDOW and THREAD, so compare callback values by
        /// equality, not HasFlag.
        /// </summary>
        CALLBACK_NULL = 0x00000,
        CALLBACK_WINDOW = 0x10000,
        CALLBACK_THREAD = 0x20000,
        CALLBACK_FUNCTION = 0x30000,
        CALLBACK_EVENT = 0x50000,
        WAVE_ALLOWSYNC = 0x0002,
        WAVE_FORMAT_DIRECT = 0x0008,
        WAVE_FORMAT_QUERY = 0x0001
    }
}
