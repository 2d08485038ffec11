/*
 * A serializable value holding a composition's name, pixel size, frame rate, length in seconds and
 * renderer type name, with member-wise copying and value equality.
 */
using System;
using System.Drawing;

namespace NiVE2.Core
{
    /// <summary>
    /// コンポジションの設定
    /// </summary>
    [Serializable]
    public class CompositionSetting : ICloneable
    {
        /// <summary>
        /// 設定を作成します
        /// </summary>
        public CompositionSetting()
        {
            // Name and Renderer start as empty strings, so GetHashCode, which calls
            // Name.GetHashCode, and the renderer name comparisons have a string to work with.
            Name = "";
            Renderer = "";
        }

        /// <summary>
        /// コンポジションの名前を取得または設定します
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 大きさを取得または設定します
        /// </summary>
        public Size Size { get; set; }

        /// <summary>
        /// フレームレートを取得または設定します
        /// </summary>
        public double FrameRate { get; set; }

        /// <summary>
        /// 長さ (秒) を取得または設定します
        /// </summary>
        public double Length { get; set; }

        /// <summary>
        /// レンダラプラグインの型の完全名を取得または設定します
        /// </summary>
        public string Renderer { get; set; }

        /// <summary>
        /// 同じ値を持つ設定を作成します
        /// </summary>
        public object Clone()
        {
            // A shallow copy is enough, because every property is a string, a Size struct or a
            // double, and none of these can be changed through the copy.
            return MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            CompositionSetting other = obj as CompositionSetting;
            return other != null && Name == other.Name && Size == other.Size &&
                FrameRate == other.FrameRate && Length == other.Length && Renderer == other.Renderer;
        }

        public override int GetHashCode()
        {
            // Renderer is left out of the hash. Settings that differ only in renderer simply share
            // a hash, and equal settings still hash alike.
            return Name.GetHashCode() ^ Size.GetHashCode() ^ FrameRate.GetHashCode() ^ Length.GetHashCode();
        }
    }
}
