/*
 * Represents one export job in the render queue. The constructor creates a throwaway instance of
 * the output plugin type only to read its default extension. Rendering creates a fresh instance
 * and opens the output file. It then renders FrameCount images from the composition at evenly
 * spaced times, writes each one, and records Complete or Error in State.
 */
using System;
using NiVE2.Drawing;
using NiVE2.Plugin.Interface;

namespace NiVE2.Core
{
    /// <summary>
    /// レンダーキューに入れた、出力プラグインで書き出すコンポジション
    /// </summary>
    class RenderQueueObject
    {
        private Type plugin;
        private ICompositionProperty composition;
        private string defaultExtension;
        /// <summary>
        /// Jobs start as Waiting; only Rendering or a caller changes this.
        /// </summary>
        private RenderQueueState state = RenderQueueState.Waiting;

        /// <summary>
        /// 書き出しを作成します
        /// </summary>
        /// <param name="plugin">出力プラグインの型</param>
        /// <param name="composition">書き出すコンポジション</param>
        public RenderQueueObject(Type plugin, ICompositionProperty composition)
        {
            this.plugin = plugin;
            this.composition = composition;
            // The instance is disposed as soon as the extension has been read.
            using (OutputBase output = (OutputBase)Activator.CreateInstance(plugin))
            {
                defaultExtension = output.DefaultExtension;
            }
            FileName = "";
        }

        /// <summary>
        /// 書き出すコンポジションを取得します
        /// </summary>
        public ICompositionProperty Composition
        {
            get { return composition; }
        }

        /// <summary>
        /// 出力プラグインの既定の拡張子を取得します
        /// </summary>
        public string DefaultExtension
        {
            get { return defaultExtension; }
        }

        /// <summary>
        /// 出力先のファイルを取得または設定します
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 最初のフレームの時間を取得または設定します
        /// </summary>
        public double StartTime { get; set; }

        /// <summary>
        /// 最後のフレームの時間を取得または設定します
        /// </summary>
        public double EndTime { get; set; }

        /// <summary>
        /// 書き出しの状態を取得または設定します
        /// </summary>
        public RenderQueueState State
        {
            get { return state; }
            set { state = value; }
        }

        /// <summary>
        /// 書き出すフレームの数を取得します
        /// </summary>
        public int FrameCount
        {
            // The frame count includes both ends, and adding 0.5 before Floor rounds to the
            // nearest frame. Example: start 0, end 2 at 30 fps gives Floor(60.5) + 1 = 61 frames.
            // If EndTime is before StartTime, the result is clamped to 0.
            get { return Math.Max((int)Math.Floor((EndTime - StartTime) * composition.FrameRate + 0.5) + 1, 0); }
        }

        /// <summary>
        /// 開始から終了までのフレームを描画して書き出します
        /// </summary>
        /// <returns>書き出せたかどうか (書き出しの状態は <see cref="RenderQueueState.Complete"/> か <see cref="RenderQueueState.Error"/> になります)</returns>
        public bool Rendering()
        {
            using (OutputBase output = (OutputBase)Activator.CreateInstance(plugin))
            {
                // If the file cannot be opened, no frames are rendered and the job is marked
                // Error.
                if (!output.Open(FileName, composition.Size, composition.FrameRate))
                {
                    state = RenderQueueState.Error;
                    return false;
                }
                int count = FrameCount;
                for (int i = 0; i < count; i++)
                {
                    // Frame i is taken at StartTime + i / FrameRate, and each image is disposed
                    // right after it is written.
                    using (NBitmap image = composition.RenderingImage(StartTime + i / composition.FrameRate))
                    {
                        output.WriteFrame(image);
                    }
                }
            }
            // Complete is set only after the plugin instance has been disposed.
            state = RenderQueueState.Complete;
            return true;
        }
    }
}
