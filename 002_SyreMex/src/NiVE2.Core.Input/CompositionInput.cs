/*
 * Presents a composition as an item with video and audio by passing every media query and render
 * call to the ICompositionProperty given at construction. The composition's ItemCode, formatted
 * with the invariant culture, serves as FileName.
 */
using System;
using System.Drawing;
using System.Globalization;
using NiVE2.Drawing;

namespace NiVE2.Core.Input
{
    /// <summary>
    /// アイテムとして使うコンポジション
    /// </summary>
    /// <remarks>
    /// コンポジションの識別番号を <see cref="FileName"/> にして識別します。
    /// </remarks>
    class CompositionInput : InputChild
    {
        private ICompositionProperty composition;

        /// <summary>
        /// コンポジションの素材を作成します
        /// </summary>
        /// <param name="composition">コンポジション</param>
        public CompositionInput(ICompositionProperty composition)
        {
            this.composition = composition;
        }

        /// <summary>
        /// コンポジションを取得します
        /// </summary>
        public ICompositionProperty Composition
        {
            get { return composition; }
        }

        public override string PluginName
        {
            get { return "コンポジション"; }
        }

        public override string CorrespondingType
        {
            get { return null; }
        }

        public override string FileName
        {
            // The invariant culture keeps the code free of locale formatting.
            get { return composition.ItemCode.ToString(CultureInfo.InvariantCulture); }
        }

        public override string MediaName
        {
            get { return composition.ItemName; }
        }

        public override bool HaveVideo
        {
            // Video is always reported, while audio depends on what the composition reports from
            // CheckAudio.
            get { return true; }
        }

        public override bool HaveAudio
        {
            get { return composition.CheckAudio(); }
        }

        public override bool IsImage
        {
            get { return false; }
        }

        public override Size Size
        {
            get { return composition.Size; }
        }

        public override double FrameRate
        {
            get { return composition.FrameRate; }
        }

        public override double Length
        {
            get { return composition.Length; }
        }

        public override NBitmap GetFrame(double time)
        {
            // Each frame and audio request is rendered by the composition at the time asked for.
            return composition.RenderingImage(time);
        }

        public override byte[] GetAudio(double time, double length)
        {
            return composition.RenderingAudio(time, length);
        }

        /// <summary>
        /// It returns false because the composition can only be given through the constructor and
        /// cannot be restored from a name.
        /// </summary>
        protected override bool Load(string fileName)
        {
            return false;
        }
    }
}
