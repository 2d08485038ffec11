/*
 * Tests the drawing and camera math: ExGraphics placing an image through a Matrix3D transform and
 * blending with several modes, and Camera producing the same view matrix as Matrix4D.View. Source
 * and target bitmaps are built pixel by pixel with Filled, so every expected colour is known
 * exactly.
 */
using System.Drawing;
using syreMex._2DUtils;
using syreMex._3DUtils;
using Xunit;

namespace syreMex.Tests
{
    public class RenderMathTests
    {
        /// <summary>
        /// Sets each pixel one at a time, so fully transparent colours are stored as given.
        /// </summary>
        private static Bitmap Filled(int w, int h, Color c)
        {
            Bitmap b = new Bitmap(w, h);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    b.SetPixel(x, y, c);
            return b;
        }

        [Fact]
        public void ExGraphicsDrawsThroughTheTransformInAppendOrder()
        {
            Bitmap target = Filled(8, 8, Color.FromArgb(0, 0, 0, 0));
            ExGraphics g = new ExGraphics(target);
            // Interpolation is turned off so the checked pixels carry the image's exact colours
            // rather than blended edges.
            g.Interpolation = false;
            // The four steps apply in the order called: centre the image on its anchor, rotate,
            // stretch X by 2, then move to (4,4).
            Matrix3D m = new Matrix3D();
            m.Translate(-1, -1);   // anchor at the centre of the 2x2 image
            m.Rotate(90);
            m.Scale(2, 1);
            m.Translate(4, 4);
            g.Transform = m;
            Bitmap image = Filled(2, 2, Color.Red);
            image.SetPixel(0, 0, Color.Blue);
            g.DrawImage(image, new PointF());
            // Flush is called before reading target so the drawing has reached the bitmap.
            g.Flush();

            // (0,0)-(1,1) rotated a quarter turn clockwise lands right of centre, then X is doubled
            Assert.Equal(Color.Blue.ToArgb(), target.GetPixel(5, 3).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), target.GetPixel(2, 4).ToArgb());
            Assert.Equal(0, target.GetPixel(1, 4).A);
            Assert.Equal(0, target.GetPixel(4, 2).A);
        }

        [Fact]
        public void ExGraphicsBlendsWithTheChosenMode()
        {
            Bitmap target = Filled(2, 2, Color.FromArgb(255, 200, 100, 50));
            ExGraphics g = new ExGraphics(target);
            g.BlendMethod = 4; // 乗算
            g.DrawImageMT(Filled(2, 2, Color.FromArgb(255, 128, 255, 0)), new PointF());
            g.Flush();
            // Multiply scales each channel by the source over 255: 200*128/255 is about 100,
            // 100*255/255 is 100, and 50*0 is 0.
            Assert.Equal(Color.FromArgb(255, 100, 100, 0).ToArgb(), target.GetPixel(1, 1).ToArgb());

            g.BlendMethod = 0; // 通常: half transparent red over it
            g.DrawImage(Filled(2, 2, Color.FromArgb(128, 255, 0, 0)), new PointF());
            g.BlendMethod = 1; // 置換 takes the alpha too
            g.DrawImage(Filled(1, 1, Color.FromArgb(10, 1, 2, 3)), new PointF());
            g.Flush();
            // Half-transparent red over (100,100,0): R = 128 + 100*127/255 is about 178, G =
            // 100*127/255 is about 50, and B stays 0. Only pixel (0,0) was replaced.
            Assert.Equal(Color.FromArgb(255, 178, 50, 0).ToArgb(), target.GetPixel(1, 1).ToArgb());
            Assert.Equal(Color.FromArgb(10, 1, 2, 3).ToArgb(), target.GetPixel(0, 0).ToArgb());
        }

        [Fact]
        public void CameraViewMatchesTheRenderersDefaultAndFollowsMovesAndTurns()
        {
            // The reference view: eye at (0,0,2) looking at the origin with Y up.
            double[] def = Matrix4D.View(new Vertex(0, 0, 2), new Vertex(), new Vertex(0, 1, 0)).GetMatrix();
            Camera camera = new Camera(new Vertex(0, 0, 1), new Vertex(), new Vertex(0, 1, 0), 61.5, 1.0);
            // The camera starts at (0,0,1); after the two moves its combined view equals the
            // reference, as the equality below checks.
            camera.LocationTranslate(new Vertex(0, 0, 2));
            camera.LocationTranslate(new Vertex(0, 0, -1));
            double[] view = Matrix4D.Multiple(Matrix4D.View(camera.Location, camera.Target, camera.Up), camera.Matrix).GetMatrix();
            Assert.Equal(def, view);
            // Index 14 is the Z translation term that the final check also uses; -2 is the eye's
            // distance along Z, negated.
            Assert.Equal(-2.0, view[14]);

            camera.LookAround(new Vertex(0, 90, 0));   // turn to look along -X
            Assert.Equal(-2.0, camera.Target.X, 9);
            Assert.Equal(2.0, camera.Target.Z, 9);
            // The scale is folded into camera.Matrix, which is multiplied onto the view below.
            camera.Scale(new Vertex(0.5, 0.5, 0.5));
            double[] m = Matrix4D.Multiple(Matrix4D.View(camera.Location, camera.Target, camera.Up), camera.Matrix).GetMatrix();
            // the world point (-1, 0, 2) is scaled to (-0.5, 0, 1), which lies 0.5 in front of the eye
            Assert.Equal(-0.5, m[2] * -1 + m[6] * 0 + m[10] * 2 + m[14], 9);
        }
    }
}
