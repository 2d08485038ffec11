using System;
using System.Drawing;
using NiVE2.Drawing;

namespace NiVE2.Plugin.Interface
{
    /// <summary>
    /// 出力プラグインの基本クラス
    /// </summary>
    /// <remarks>
    /// レンダーキューが <see cref="Open"/>、フレームごとの <see cref="WriteFrame"/>、<see cref="Dispose"/> の順に呼びます。
    /// </remarks>
    public abstract class OutputBase : IDisposable
    {
        /// <summary>
        /// プラグインの名前を取得します
        /// </summary>
        public abstract string PluginName { get; }

        /// <summary>
        /// 出力するファイルの既定の拡張子を取得します (例: ".png")
        /// </summary>
        public abstract string DefaultExtension { get; }

        /// <summary>
        /// 出力を始めます
        /// </summary>
        /// <param name="fileName">出力先のファイル</param>
        /// <param name="size">フレームの大きさ</param>
        /// <param name="frameRate">フレームレート</param>
        /// <returns>出力を始められたかどうか</returns>
        public abstract bool Open(string fileName, Size size, double frameRate);

        /// <summary>
        /// 次のフレームを書き出します
        /// </summary>
        /// <param name="image">フレームの画像</param>
        public abstract void WriteFrame(NBitmap image);

        /// <summary>
        /// 出力を終えます
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
