using System;
using System.Drawing;
using NiVE2.Drawing;
using NiVE2.Plugin.Interface;

namespace NiVE2.Core
{
    /// <summary>
    /// 入力から取り出した 1 つの素材 (アイテムとしてレイヤーに置けるもの)
    /// </summary>
    /// <remarks>
    /// 素材は読み込み元の入力 (<see cref="Parent"/>) と、その中の番号 (<see cref="ChildCode"/>) で識別されます。
    /// 素材自身も入力なので、カラーイメージやコンポジションのように自分だけを素材とする入力はこのクラスから派生します。
    /// 時間はすべて素材の先頭からの秒数です。
    /// </remarks>
    public abstract class InputChild : InputBase
    {
        private InputBase parent;
        private int childCode;

        /// <summary>
        /// 自分自身を読み込み元とする素材を作成します
        /// </summary>
        protected InputChild()
            : this(null, 0)
        {
        }

        /// <summary>
        /// 素材を作成します
        /// </summary>
        /// <param name="parent">読み込み元の入力 (null の場合は自分自身)</param>
        /// <param name="childCode">読み込み元の中の番号</param>
        protected InputChild(InputBase parent, int childCode)
        {
            this.parent = parent ?? this;
            this.childCode = childCode;
        }

        /// <summary>
        /// 読み込み元の入力を取得します
        /// </summary>
        public InputBase Parent
        {
            get { return parent; }
        }

        /// <summary>
        /// 読み込み元の中の番号を取得します
        /// </summary>
        public int ChildCode
        {
            get { return childCode; }
        }

        /// <summary>
        /// 素材の名前を取得します
        /// </summary>
        public abstract string MediaName { get; }

        /// <summary>
        /// 映像を持っているかどうかを取得します
        /// </summary>
        public abstract bool HaveVideo { get; }

        /// <summary>
        /// 音声を持っているかどうかを取得します
        /// </summary>
        public abstract bool HaveAudio { get; }

        /// <summary>
        /// 静止画かどうかを取得します
        /// </summary>
        public abstract bool IsImage { get; }

        /// <summary>
        /// 映像の大きさを取得します
        /// </summary>
        public abstract Size Size { get; }

        /// <summary>
        /// 映像のフレームレートを取得します
        /// </summary>
        public abstract double FrameRate { get; }

        /// <summary>
        /// 素材の長さ (秒) を取得します (静止画は 0)
        /// </summary>
        public abstract double Length { get; }

        /// <summary>
        /// 指定した時間のフレームを取得します
        /// </summary>
        /// <remarks>
        /// 返した画像は呼び出し側が書き換えるので、毎回新しい画像を返します。映像がない場合は null を返します。
        /// </remarks>
        /// <param name="time">時間</param>
        public abstract NBitmap GetFrame(double time);

        /// <summary>
        /// 指定した範囲の音声を取得します (形式は 44.1kHz 16bit ステレオの PCM、音声がない場合は null)
        /// </summary>
        /// <param name="time">開始時間</param>
        /// <param name="length">長さ</param>
        public abstract byte[] GetAudio(double time, double length);

        /// <summary>
        /// 自分自身だけを素材として返します
        /// </summary>
        public override InputChild[] GetChildInput()
        {
            return new InputChild[] { this };
        }
    }
}
