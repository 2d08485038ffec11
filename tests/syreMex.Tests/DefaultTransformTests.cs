/*
 * Tests the DefaultTransform effect pixel by pixel on a 4x4 image that is red except for a blue
 * top-left pixel. Process initializes the effect for 4x4 image media and takes its default
 * properties. It then swaps in opacity, position, size, interpolation and flip values by matching
 * their Japanese property names, and runs ProcessingImage. The assertions check translation,
 * scaling, fading with a vertical flip, and the empty results from zero opacity or zero size.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using syreMex.Effect;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using Xunit;

namespace syreMex.Tests
{
    public class DefaultTransformTests
    {
        /// <summary>
        /// x + y is 0 only at (0, 0), so that is the single blue pixel marking the image's original
        /// top-left corner.
        /// </summary>
        private static Bitmap RedSquare()
        {
            Bitmap image = new Bitmap(4, 4);
            for (int y = 0; y < 4; y++)
                for (int x = 0; x < 4; x++)
                    image.SetPixel(x, y, x + y == 0 ? Color.Blue : Color.Red);
            return image;
        }

        /// <summary>Runs the effect on a 4x4 image whose top-left pixel is blue, the rest red.</summary>
        private static Bitmap Process(Bitmap image, float opacity, PointF location, SizeF size, bool flip)
        {
            DefaultTransform effect = new DefaultTransform();
            effect.Initialize(null, new MediaInfo(1, new Size(4, 4), MediaType.Image, 0));
            IEffectProperty[] p = effect.GetDefaultProperty();
            // Interpolation is chosen by the index of NearestNeighbor among the enum names, so
            // scaled pixels keep exact source colours instead of blends.
            string[] modes = Enum.GetNames(typeof(InterpolationMode));
            for (int i = 0; i < p.Length; i++)
            {
                // Properties are matched by name; one whose name is not listed keeps its default,
                // and a renamed property would silently stop being overridden.
                switch (p[i].PropertyName)
                {
                    case "不透明度": p[i] = new SingleProperty("不透明度", opacity, 100f, 0f); break;
                    case "位置": p[i] = new PointFProperty("位置", location, 1000f, -1000f, 1000f, -1000f); break;
                    case "サイズ": p[i] = new SizeFProperty("サイズ", size, 1000f, 0f, 1000f, 0f); break;
                    case "補間方法": p[i] = new SelectableProperty("補間方法", modes, Array.IndexOf(modes, "NearestNeighbor")); break;
                    case "上下反転": p[i] = new BooleanProperty("上下反転", flip); break;
                }
            }
            return effect.ProcessingImage(image, p);
        }

        [Fact]
        public void PositionMovesAndSizeScalesTheImage()
        {
            // With an offset of (2, 1), (1, 1) lies outside the drawn image, the blue corner lands
            // on (2, 1), and (3, 3) is still covered by red.
            Bitmap moved = Process(RedSquare(), 100f, new PointF(2, 1), new SizeF(4, 4), false);
            Assert.Equal(0, moved.GetPixel(1, 1).A);
            Assert.Equal(Color.Blue.ToArgb(), moved.GetPixel(2, 1).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), moved.GetPixel(3, 3).ToArgb());

            // A 2x2 size at the origin covers only columns and rows 0..1, so (2, 0) and (0, 2)
            // stay transparent.
            Bitmap shrunk = Process(RedSquare(), 100f, new PointF(), new SizeF(2, 2), false);
            Assert.Equal(255, shrunk.GetPixel(0, 0).A);
            Assert.Equal(0, shrunk.GetPixel(2, 0).A);
            Assert.Equal(0, shrunk.GetPixel(0, 2).A);
        }

        [Fact]
        public void OpacityFadesAndFlipTurnsTheImageUpsideDown()
        {
            // The flip moves the blue corner to the bottom row, and the x offset of 1 puts it at
            // (1, 3), leaving column 0 empty. An opacity of 40 gives alpha 255 * 0.4 = 102, and
            // the range allows for rounding.
            Bitmap faded = Process(RedSquare(), 40f, new PointF(1, 0), new SizeF(4, 4), true);
            Color c = faded.GetPixel(1, 3);
            // Masking with 0xFFFFFF compares only RGB, because alpha was faded.
            Assert.Equal(Color.Blue.ToArgb() & 0xFFFFFF, c.ToArgb() & 0xFFFFFF);
            Assert.InRange(c.A, 101, 103);
            Assert.Equal(0, faded.GetPixel(0, 3).A);
        }

        [Fact]
        public void NoOpacityOrNoSizeGiveATransparentImageOfTheMediaSize()
        {
            // Zero opacity and zero size must both still return a bitmap of the media size,
            // transparent where the image would have been.
            foreach (Bitmap result in new[] {
                Process(RedSquare(), 0f, new PointF(), new SizeF(4, 4), false),
                Process(RedSquare(), 100f, new PointF(), new SizeF(0, 0), false) })
            {
                Assert.Equal(new Size(4, 4), result.Size);
                Assert.Equal(0, result.GetPixel(2, 2).A);
            }
        }
    }
}
