// Stand-in: a plain 2D renderer plug-in for NiVE2 (no published NiVE2 renderer is in the tree).
// It draws each layer's frame with its transform (the X/Y part of the layer matrix) over the composition frame.
using System;
using System.Drawing;
using System.Windows.Forms;
using NiVE2.Core;
using NiVE2.Drawing;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Utils;

namespace NiVE2.StandInPlugins
{
    /// <summary>
    /// レイヤーを 2D で重ねるレンダラ
    /// </summary>
    /// <remarks>
    /// レイヤーの変換行列の X・Y 成分で画像を写し、アルファで合成します。高画質のレイヤーはバイリニア、それ以外は最近傍で読みます。
    /// </remarks>
    public class StandInRenderer : RendererBase
    {
        public override string PluginName
        {
            get { return "2Dレンダラ"; }
        }

        public override LayerSwitch GetSupport()
        {
            LayerSwitch support = new LayerSwitch();
            support.HighRenderingQuality = true;
            return support;
        }

        public override RendererSetting CreateSetting()
        {
            return new StandInRendererSetting();
        }

        public override bool ShowSettingWindow(RendererSetting setting)
        {
            StandInRendererSetting s = (StandInRendererSetting)setting;
            using (ColorDialog dialog = new ColorDialog())
            {
                dialog.Color = s.BackgroundColor;
                if (dialog.ShowDialog() != DialogResult.OK || dialog.Color == s.BackgroundColor)
                {
                    return false;
                }
                s.BackgroundColor = dialog.Color;
                return true;
            }
        }

        public override void Rendering(NBitmap image, IComposition composition, ILayer[] layers, double time, RendererSetting setting)
        {
            byte[] dst = image.GetData();
            Color back = setting == null ? Color.Transparent : ((StandInRendererSetting)setting).BackgroundColor;
            for (int i = 0; i < dst.Length; i += 4)
            {
                dst[i] = back.B;
                dst[i + 1] = back.G;
                dst[i + 2] = back.R;
                dst[i + 3] = back.A;
            }

            float scale = (float)image.Width / composition.Size.Width;
            foreach (ILayer layer in layers)
            {
                using (NBitmap source = layer.GetImage(time))
                {
                    if (source != null)
                    {
                        DrawLayer(image, source, layer.GetMatrix(time), scale, layer.EnableHighRenderingQuality);
                    }
                }
            }
        }

        /// <summary>
        /// 変換した画像を描画先に重ねます
        /// </summary>
        private static void DrawLayer(NBitmap image, NBitmap source, Matrix4D matrix, float scale, bool bilinear)
        {
            // 画像の座標 (u, v) → 描画先の座標 (x, y) = scale * (u * a + v * c + e, u * b + v * d + f)
            float a = matrix[0, 0] * scale, b = matrix[0, 1] * scale;
            float c = matrix[1, 0] * scale, d = matrix[1, 1] * scale;
            float e = matrix[3, 0] * scale, f = matrix[3, 1] * scale;
            float det = a * d - b * c;
            if (det == 0)
            {
                return;
            }

            // 描画先で画像が写る範囲
            float[] xs = { e, a * source.Width + e, c * source.Height + e, a * source.Width + c * source.Height + e };
            float[] ys = { f, b * source.Width + f, d * source.Height + f, b * source.Width + d * source.Height + f };
            int left = Math.Max((int)Math.Floor(Math.Min(Math.Min(xs[0], xs[1]), Math.Min(xs[2], xs[3]))), 0);
            int right = Math.Min((int)Math.Ceiling(Math.Max(Math.Max(xs[0], xs[1]), Math.Max(xs[2], xs[3]))), image.Width);
            int top = Math.Max((int)Math.Floor(Math.Min(Math.Min(ys[0], ys[1]), Math.Min(ys[2], ys[3]))), 0);
            int bottom = Math.Min((int)Math.Ceiling(Math.Max(Math.Max(ys[0], ys[1]), Math.Max(ys[2], ys[3]))), image.Height);

            byte[] dst = image.GetData();
            byte[] src = source.GetData();
            float[] color = new float[4];
            for (int y = top; y < bottom; y++)
            {
                for (int x = left; x < right; x++)
                {
                    // 画素の中心を画像の座標に戻す
                    float px = x + 0.5F - e, py = y + 0.5F - f;
                    float u = (px * d - py * c) / det;
                    float v = (py * a - px * b) / det;
                    if (u < 0 || v < 0 || u >= source.Width || v >= source.Height)
                    {
                        continue;
                    }
                    if (bilinear)
                    {
                        Bilinear(source, src, u - 0.5F, v - 0.5F, color);
                    }
                    else
                    {
                        int p = ((int)v * source.Width + (int)u) * 4;
                        for (int k = 0; k < 4; k++)
                        {
                            color[k] = src[p + k];
                        }
                    }
                    Blend(dst, (y * image.Width + x) * 4, color);
                }
            }
        }

        /// <summary>
        /// 周りの 4 画素からアルファで重み付けした色を読みます
        /// </summary>
        private static void Bilinear(NBitmap source, byte[] src, float u, float v, float[] color)
        {
            int x0 = (int)Math.Floor(u), y0 = (int)Math.Floor(v);
            float fx = u - x0, fy = v - y0;
            float alpha = 0;
            float[] sum = new float[3];
            for (int j = 0; j < 2; j++)
            {
                for (int i = 0; i < 2; i++)
                {
                    int sx = Math.Max(Math.Min(x0 + i, source.Width - 1), 0);
                    int sy = Math.Max(Math.Min(y0 + j, source.Height - 1), 0);
                    float w = (i == 0 ? 1 - fx : fx) * (j == 0 ? 1 - fy : fy);
                    int p = (sy * source.Width + sx) * 4;
                    float wa = w * src[p + 3];
                    for (int k = 0; k < 3; k++)
                    {
                        sum[k] += src[p + k] * wa;
                    }
                    alpha += wa;
                }
            }
            for (int k = 0; k < 3; k++)
            {
                color[k] = alpha > 0 ? sum[k] / alpha : 0;
            }
            color[3] = alpha;
        }

        /// <summary>
        /// 色 (B, G, R, A) を描画先の画素の上に重ねます
        /// </summary>
        private static void Blend(byte[] dst, int p, float[] color)
        {
            float sa = color[3] / 255F;
            if (sa <= 0)
            {
                return;
            }
            float da = dst[p + 3] / 255F * (1 - sa);
            float a = sa + da;
            for (int k = 0; k < 3; k++)
            {
                dst[p + k] = (byte)Math.Round((color[k] * sa + dst[p + k] * da) / a);
            }
            dst[p + 3] = (byte)Math.Round(a * 255);
        }
    }
}
