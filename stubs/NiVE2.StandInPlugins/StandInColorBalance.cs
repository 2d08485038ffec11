// Stand-in: a plain effect plug-in for NiVE2 that scales the red, green and blue channels by percentages.
using System;
using NiVE2.Drawing;
using NiVE2.Plugin.Controls;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Property;

namespace NiVE2.StandInPlugins
{
    /// <summary>
    /// 赤・緑・青の強さを変えるエフェクト
    /// </summary>
    /// <remarks>
    /// プロパティ「ゲイン」の X・Y・Z が赤・緑・青の倍率 (%) です。
    /// </remarks>
    public class StandInColorBalance : EffectBase
    {
        private const string Gain = "ゲイン";

        public override string PluginName
        {
            get { return "カラーバランス"; }
        }

        public override string Category
        {
            get { return "色調補正"; }
        }

        public override PropertyBase[] GetDefaultProperty()
        {
            return new PropertyBase[] { new VertexProperty(Gain, new Vertex(100, 100, 100)) };
        }

        public override PropertyEditControlBase[] GetControl()
        {
            return new PropertyEditControlBase[] { new VertexPropertyEditControl(new VertexProperty(Gain, new Vertex(100, 100, 100))) };
        }

        public override NBitmap ProcessingImage(NBitmap image, PropertyBase[] property)
        {
            Vertex gain = ((VertexProperty)property[0]).VertexValue;
            float[] rate = { gain.Z / 100F, gain.Y / 100F, gain.X / 100F };
            byte[] data = image.GetData();
            for (int i = 0; i < data.Length; i += 4)
            {
                for (int k = 0; k < 3; k++)
                {
                    data[i + k] = (byte)Math.Max(Math.Min(Math.Round(data[i + k] * rate[k]), 255), 0);
                }
            }
            return image;
        }
    }
}
