/*
 * Formats seconds as hours:minutes:seconds:frames at a given frame rate, and reads the Stopwatch
 * timestamp.
 */
using System;
using System.Diagnostics;

namespace NiVE2.Utils
{
    /// <summary>
    /// 時間に関する処理
    /// </summary>
    static class TimeUtils
    {
        /// <summary>
        /// 時間を「時:分:秒:フレーム」の文字列にします
        /// </summary>
        /// <param name="time">時間（秒）</param>
        /// <param name="frameRate">1秒あたりのフレーム数</param>
        public static string GetTimeText(double time, double frameRate)
        {
            // Converts to a whole frame number; with 1.5 s at 29.97 fps, 44.955 rounds to 45.
            // To-even rounding only matters at exactly .5.
            int frame = (int)Math.Round(time * frameRate, MidpointRounding.ToEven);
            // 45 / 29.97 = 1.5015, floored to second 1.
            int second = (int)Math.Floor(frame / frameRate);
            // The second begins at frame ceil(1 × 29.97) = 30, so the frame within it is 45 − 30 =
            // 15, giving "0:00:01:15".
            int frameInSecond = frame - (int)Math.Ceiling(second * frameRate);

            return string.Format("{0}:{1:00}:{2:00}:{3:00}", second / 3600, second / 60 % 60, second % 60, frameInSecond);
        }

        /// <summary>
        /// 高分解能タイマーの現在値を取得します（単位は1 / Stopwatch.Frequency秒）
        /// </summary>
        /// <param name="time">現在値</param>
        public static void QueryPerformanceCounter(out long time)
        {
            // Divide by Stopwatch.Frequency to turn a difference of two readings into seconds.
            time = Stopwatch.GetTimestamp();
        }
    }
}
