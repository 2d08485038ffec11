using System;
using System.Drawing;
using NiVE2.Drawing;

namespace NiVE2.Plugin.Interface
{
    /// <summary>
    /// 入力プラグインの基本クラス
    /// </summary>
    /// <remarks>
    /// 1 つのファイルから 1 つ以上の素材 (番号 0 から <see cref="ChildCount"/> - 1) を読み込み、
    /// 素材ごとに情報・映像のフレーム・音声を渡します。
    /// </remarks>
    public abstract class InputBase : IDisposable
    {
        private string fileName = "";

        /// <summary>
        /// 対応するファイルの種類を取得します (ファイルを開くダイアログのフィルタの形式。ファイルを使わない入力では null)
        /// </summary>
        public abstract string CorrespondingType { get; }

        /// <summary>
        /// 読み込んだファイルの名前を取得します
        /// </summary>
        public string FileName
        {
            get { return fileName; }
        }

        /// <summary>
        /// ファイルを読み込みます
        /// </summary>
        /// <param name="fileName">ファイルの名前</param>
        /// <returns>読み込めたかどうか</returns>
        public bool LoadFile(string fileName)
        {
            if (!Load(fileName))
            {
                return false;
            }
            this.fileName = fileName;
            return true;
        }

        /// <summary>
        /// ファイルを読み込みます
        /// </summary>
        /// <param name="fileName">ファイルの名前</param>
        /// <returns>読み込めたかどうか</returns>
        protected abstract bool Load(string fileName);

        /// <summary>
        /// 読み込んだ素材の数を取得します
        /// </summary>
        public abstract int ChildCount { get; }

        /// <summary>
        /// 素材の名前を取得します
        /// </summary>
        /// <param name="childCode">素材の番号</param>
        public abstract string GetMediaName(int childCode);

        /// <summary>
        /// 素材が映像を持っているかどうかを取得します
        /// </summary>
        /// <param name="childCode">素材の番号</param>
        public abstract bool HaveVideo(int childCode);

        /// <summary>
        /// 素材が音声を持っているかどうかを取得します
        /// </summary>
        /// <param name="childCode">素材の番号</param>
        public abstract bool HaveAudio(int childCode);

        /// <summary>
        /// 素材が静止画かどうかを取得します
        /// </summary>
        /// <param name="childCode">素材の番号</param>
        public abstract bool IsImage(int childCode);

        /// <summary>
        /// 映像の大きさを取得します
        /// </summary>
        /// <param name="childCode">素材の番号</param>
        public abstract Size GetSize(int childCode);

        /// <summary>
        /// 映像のフレームレートを取得します
        /// </summary>
        /// <param name="childCode">素材の番号</param>
        public abstract double GetFrameRate(int childCode);

        /// <summary>
        /// 素材の長さ (秒) を取得します
        /// </summary>
        /// <param name="childCode">素材の番号</param>
        public abstract double GetLength(int childCode);

        /// <summary>
        /// 指定した時間のフレームを取得します
        /// </summary>
        /// <param name="childCode">素材の番号</param>
        /// <param name="time">時間 (秒)</param>
        public abstract NBitmap GetFrame(int childCode, double time);

        /// <summary>
        /// 指定した範囲の音声を取得します (形式は 44.1kHz 16bit ステレオの PCM)
        /// </summary>
        /// <param name="childCode">素材の番号</param>
        /// <param name="time">開始時間 (秒)</param>
        /// <param name="length">長さ (秒)</param>
        public abstract byte[] GetAudio(int childCode, double time, double length);

        /// <summary>
        /// 読み込んだファイルを閉じます
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
