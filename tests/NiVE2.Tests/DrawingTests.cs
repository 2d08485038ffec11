/*
 * Checks drawing helpers against hand-computed results. It covers matrix orbit and view transforms
 * applied in the order the layer collection uses them, and the preview panel's image position
 * compared with an equivalent GDI+ matrix. It also covers NBitmap byte layout and copying, 3D
 * frame edge colours, embedded resources and time-code text.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using NiVE2.Drawing;
using NiVE2.Utils;
using Xunit;

namespace NiVE2.Tests
{
    public class DrawingTests
    {
        /// <summary>
        /// Compares each component to three decimal places, which absorbs float rounding.
        /// </summary>
        private static void Near(float x, float y, float z, Vertex v)
        {
            Assert.Equal(x, v.X, 3);
            Assert.Equal(y, v.Y, 3);
            Assert.Equal(z, v.Z, 3);
        }

        [Fact]
        public void OrbitRotatesAroundTheLookAtPoint()
        {
            // LayerCollection.MoveCameraOrbit と同じ順の変換
            var lookAt = new Vertex(10, 0, 0);
            var m = new Matrix4D();
            m.Translate(-lookAt.X, -lookAt.Y, -lookAt.Z);
            m.Rotate(0, 90, 0, true);
            m.Translate(lookAt.X, lookAt.Y, lookAt.Z);

            // Relative to the look-at point, (0, 0, -5) turns a quarter to (-5, 0, 0), giving (5,
            // 0, 0); a point on the vertical axis through the look-at point stays where it is.
            Near(5, 0, 0, m.Transform(new Vertex(10, 0, -5)));
            Near(10, 3, 0, m.Transform(new Vertex(10, 3, 0)));
        }

        [Fact]
        public void ViewMatrixAndItsInverseMapCameraAndWorld()
        {
            var eye = new Vertex(0, 0, -100);
            var target = new Vertex(0, 0, 0);
            var view = Matrix4D.View(eye, target, new Vertex(0, 1, 0));

            Near(0, 0, 0, view.Transform(eye));
            // The eye maps to the origin, and the target maps 100 units ahead along +Z.
            Near(0, 0, 100, view.Transform(target));

            // LayerCollection.MoveLayer: 平行移動を外して逆行列にすると、画面の軸がワールドの向きになる
            var m = Matrix4D.View(new Vertex(5, 5, -5), new Vertex(5, 5, 0), new Vertex(0, 1, 0));
            m.Rotate(0, 0, 90, true);
            // Row 3 holds the translation; zeroing it leaves only rotation, so the inverse maps
            // screen directions to world directions.
            m.Translate(-m[3, 0], -m[3, 1], -m[3, 2]);
            Assert.Equal(0, m[3, 0], 3);
            m.Invert();
            // After the 90 turn about Z, screen X points to world -Y and screen Y points to world
            // +X.
            Near(0, -1, 0, m.Transform(new Vertex(1, 0, 0)));
            Near(1, 0, 0, m.Transform(new Vertex(0, 1, 0)));
        }

        [Fact]
        public void PreviewPositionMatchesWhereThePanelDrawsTheImage()
        {
            using (var panel = new PreviewPanel())
            {
                panel.Size = new Size(300, 200);
                panel.BitmapImage = new NBitmap(40, 30);
                panel.ImageScale = 2.5F;

                using (var gdi = new Matrix())
                {
                    // Centres the 40×30 image, scales it by 2.5 and moves it to the centre of the
                    // 300×200 panel, so the image origin lands at (-50 + 150, -37.5 + 100) = (100,
                    // 62.5).
                    gdi.Translate(-20, -15, MatrixOrder.Append);
                    gdi.Scale(2.5F, 2.5F, MatrixOrder.Append);
                    gdi.Translate(150, 100, MatrixOrder.Append);
                    var p = new[] { new PointF(0, 0) };
                    gdi.TransformPoints(p);

                    Assert.Equal(p[0].X, panel.PreviewPosition.X, 3);
                    Assert.Equal(p[0].Y, panel.PreviewPosition.Y, 3);
                }
            }
        }

        [Fact]
        public void BitmapKeepsBgraOrderAndCopiesAreIndependent()
        {
            var image = new NBitmap(3, 2);
            byte[] data = image.GetData();
            // Pixel (2, 1) in a 3-wide image starts at byte (1 × 3 + 2) × 4 = 20, and its bytes
            // are blue, green, red, alpha.
            int i = (1 * 3 + 2) * 4;
            data[i] = 10; data[i + 1] = 20; data[i + 2] = 30; data[i + 3] = 255;

            NBitmap copy = image.Copy();
            // This byte is changed after copying, so the copy must still show red 30.
            data[i + 2] = 99;

            using (Bitmap bmp = copy.ToBitmap())
            {
                Assert.Equal(Color.FromArgb(255, 30, 20, 10).ToArgb(), bmp.GetPixel(2, 1).ToArgb());
                // Untouched pixels are all zero, so their alpha is 0.
                Assert.Equal(0, bmp.GetPixel(0, 0).A);
            }
        }

        [Fact]
        public void SunkenAndRaisedFramesSwapShadowAndLight()
        {
            using (var bmp = new Bitmap(20, 20))
            using (var g = Graphics.FromImage(bmp))
            {
                // The two calls differ only in their flags: the first frame is dark on top and
                // light below, and the second is light on top and darkest at the right.
                ControlRender.Draw3DRect(g, 0, 0, 9, 9, true, false);
                ControlRender.Draw3DRect(g, 10, 10, 9, 9, false, true);

                Assert.Equal(SystemColors.ControlDark.ToArgb(), bmp.GetPixel(4, 0).ToArgb());
                Assert.Equal(SystemColors.ControlLightLight.ToArgb(), bmp.GetPixel(4, 9).ToArgb());
                Assert.Equal(SystemColors.ControlLightLight.ToArgb(), bmp.GetPixel(14, 10).ToArgb());
                Assert.Equal(SystemColors.ControlDarkDark.ToArgb(), bmp.GetPixel(19, 14).ToArgb());
            }
        }

        [Fact]
        public void ResourcesHelperLoadsTheEmbeddedImages()
        {
            // 静的コンストラクタが埋め込みリソース（NiVE2.Properties.Resources.resources）から画像を読み込む
            Assert.True(ResourcesHelper.Initialize());
            Assert.NotNull(ResourcesHelper.Error);
        }

        [Fact]
        public void TimeTextIsHoursMinutesSecondsFrames()
        {
            // 0.5 s at 30 fps is 15 frames, and 3661 s is 1 h 1 min 1 s. 30 frames at 29.97 fps
            // last just over a second and show as 1 s 0 frames.
            Assert.Equal("0:00:01:15", TimeUtils.GetTimeText(1.5, 30));
            Assert.Equal("1:01:01:00", TimeUtils.GetTimeText(3661, 30));
            Assert.Equal("0:00:01:00", TimeUtils.GetTimeText(30 / 29.97, 29.97));
        }
    }
}
