/*
 * Holds resolution ratio constants and the screen's DPI scale against 96 DPI, measured once, plus
 * a thin SendMessage wrapper.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace NiVE2
{
    /// <summary>
    /// 画面の倍率・解像度の比率などの共通の値と処理
    /// </summary>
    static class GeneralUtils
    {
        /// <summary>フル画質の解像度の比率</summary>
        public const double FullResolution = 1.0;
        /// <summary>1/2画質の解像度の比率</summary>
        public const double HalfResolution = 1.0 / 2.0;
        /// <summary>1/3画質の解像度の比率</summary>
        public const double ThirdResolution = 1.0 / 3.0;
        /// <summary>1/4画質の解像度の比率</summary>
        public const double QuarterResolution = 1.0 / 4.0;
        /// <summary>1/8画質の解像度の比率</summary>
        public const double OctetResolution = 1.0 / 8.0;

        /// <summary>
        /// Set only by the static constructor, before any member of the class is first used.
        /// </summary>
        private static double dpiXRate;
        private static double dpiYRate;

        static GeneralUtils()
        {
            // A Graphics for hwnd zero reads the screen; using disposes it once the DPI is read.
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                // 120 DPI gives 120 / 96 = 1.25, and 96 DPI gives 1.0. A later DPI change is not
                // reflected.
                dpiXRate = g.DpiX / 96.0;
                dpiYRate = g.DpiY / 96.0;
            }
        }

        /// <summary>
        /// 画面の横方向のDPIの、96DPIに対する比率
        /// </summary>
        public static double DpiXRate
        {
            get { return dpiXRate; }
        }

        /// <summary>
        /// 画面の縦方向のDPIの、96DPIに対する比率
        /// </summary>
        public static double DpiYRate
        {
            get { return dpiYRate; }
        }

        /// <summary>
        /// ウィンドウにメッセージを送ります
        /// </summary>
        /// <param name="hWnd">送り先のウィンドウ</param>
        /// <param name="msg">メッセージ</param>
        /// <param name="wParam">1つ目のパラメータ</param>
        /// <param name="lParam">2つ目のパラメータ</param>
        public static void SendMessage(HandleRef hWnd, int msg, int wParam, int lParam)
        {
            // Widens both int parameters into IntPtr for the native call and ignores its result.
            NativeMethod.SendMessage(hWnd, msg, new IntPtr(wParam), new IntPtr(lParam));
        }
    }
}
