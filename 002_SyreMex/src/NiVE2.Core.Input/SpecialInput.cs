/*
 * Stands in for the source of text, shape, camera, light and null-object layers, which have no
 * media. It carries only a SpecialItemType, reports no video, audio or size, and cannot be loaded
 * from a name.
 */
using System;
using System.Drawing;
using NiVE2.Drawing;

namespace NiVE2.Core.Input
{
    /// <summary>
    /// 素材を持たない特殊なレイヤー (テキスト・シェイプ・カメラ・ライト・Null オブジェクト) の素材
    /// </summary>
    /// <remarks>
    /// 映像も音声も持たず、レイヤーの種類だけを表します。
    /// </remarks>
    class SpecialInput : InputChild
    {
        private SpecialItemType type;

        /// <summary>
        /// 特殊なレイヤーの素材を作成します
        /// </summary>
        /// <param name="type">レイヤーの種類</param>
        public SpecialInput(SpecialItemType type)
        {
            this.type = type;
        }

        /// <summary>
        /// レイヤーの種類を取得します
        /// </summary>
        public SpecialItemType Type
        {
            get { return type; }
        }

        public override string PluginName
        {
            // The plugin name is the same display name as the media name.
            get { return MediaName; }
        }

        public override string CorrespondingType
        {
            get { return null; }
        }

        public override string MediaName
        {
            get
            {
                switch (type)
                {
                    case SpecialItemType.Text: return "テキスト";
                    case SpecialItemType.Shape: return "シェイプ";
                    case SpecialItemType.Camera: return "カメラ";
                    case SpecialItemType.Light: return "ライト";
                    // Any type without its own case, including the null object, shows as
                    // "Nullオブジェクト".
                    default: return "Nullオブジェクト";
                }
            }
        }

        public override bool HaveVideo
        {
            get { return false; }
        }

        public override bool HaveAudio
        {
            get { return false; }
        }

        public override bool IsImage
        {
            get { return false; }
        }

        public override Size Size
        {
            // With no media, the size is empty and frames and audio are null.
            get { return Size.Empty; }
        }

        public override double FrameRate
        {
            get { return 0; }
        }

        public override double Length
        {
            get { return 0; }
        }

        public override NBitmap GetFrame(double time)
        {
            return null;
        }

        public override byte[] GetAudio(double time, double length)
        {
            return null;
        }

        protected override bool Load(string fileName)
        {
            // Instances are made only through the constructor, so loading from a name always
            // fails.
            return false;
        }
    }
}
