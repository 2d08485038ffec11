/*
 * Compiles expressions through ExpressionEditControl and applies them to DefaultTransform
 * properties held by Item, which stands in for an effect row. Render builds a new effect with
 * default properties on each call, evaluates the loaded expression at a frame index with no
 * timelines, and renders a red 4x4 image with the result. The constructor records whether the
 * assembly directory already existed. Dispose clears that directory and deletes it only if the
 * tests created it.
 */
using System;
using System.Drawing;
using System.IO;
using syreMex.Effect;
using syreMex.Expression;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using Xunit;

namespace syreMex.Tests
{
    /// <summary>Expressions compiled with the real CodeDom (Mono's mcs) into StartupPath\Assembly.</summary>
    [Collection("CodeDom")]
    public class ExpressionTests : IDisposable
    {
        /// <summary>An effect's properties as the expression sees them (like an effect row of a track).</summary>
        private class Item : IExpressionItem
        {
            public IEffectProperty[] Props;
            public string ItemName { get { return "トランスフォーム"; } }
            public int ItemCode { get { return 7; } }
            public int Turn { get { return 0; } }
            public IEffectProperty[] Properties { get { return Props; } }
        }

        /// <summary>
        /// CodeDom.GetAssemblyPath gives the folder where compiled expression assemblies are
        /// written, which Dispose cleans up.
        /// </summary>
        private readonly string dir = CodeDom.GetAssemblyPath();
        private readonly bool existed;

        public ExpressionTests()
        {
            // Recorded before anything compiles, so Dispose removes only a directory these tests
            // made.
            existed = Directory.Exists(dir);
        }

        public void Dispose()
        {
            if (!Directory.Exists(dir)) return;
            CodeDom.DirectoryClear(dir);
            if (!existed) Directory.Delete(dir, true);
        }

        /// <summary>Evaluates the expression at the frame and renders a red 4x4 image with the transform effect.</summary>
        private static Bitmap Render(ExpressionEditControl control, int index)
        {
            DefaultTransform effect = new DefaultTransform();
            effect.Initialize(null, new MediaInfo(1, new Size(4, 4), MediaType.Image, 0));
            Item item = new Item();
            item.Props = effect.GetDefaultProperty();
            // The expression can replace entries of item.Props, and the effect then reads them
            // back through item.Properties.
            control.Expression(new ITimeline[0], item, index);
            Bitmap image = new Bitmap(4, 4);
            // Clearing to red makes every pixel opaque, so alpha 0 in the output can only come
            // from the transform.
            using (Graphics g = Graphics.FromImage(image)) g.Clear(Color.Red);
            return effect.ProcessingImage(image, item.Properties);
        }

        [Fact]
        public void AnExpressionMovesTheFrameAndAFailingOneIsDroppedUntilTheCodeChanges()
        {
            ExpressionEditControl control = new ExpressionEditControl(null);
            // The main code sets the position's x to Step(Property.Index), and the helper code
            // makes Step throw for a negative index.
            control.LoadExpression(new ExpressionData(
                "ExpressionUtils.SetProperty(Property.ThisProperty, new PointFProperty(\"位置\", new PointF(Step(Property.Index), 0), 100f, -100f, 100f, -100f));",
                "float Step(int i) { if (i < 0) throw new ArgumentException(\"負\"); return i; }", "", ""));
            // At index 2 the image moves to x 2, so (1, 1) is uncovered (alpha 0) and (2, 1) is
            // covered (alpha 255).
            Bitmap moved = Render(control, 2);
            Assert.Equal(0, moved.GetPixel(1, 1).A);
            Assert.Equal(255, moved.GetPixel(2, 1).A);

            // At index -1, Step throws; the ArgumentException reaches the caller wrapped in an
            // ExpressionException.
            ExpressionException e = Assert.Throws<ExpressionException>(() => Render(control, -1));
            Assert.IsType<ArgumentException>(e.Exception);
            // After the failure the same control no longer moves the image at index 2, so (1, 1)
            // stays opaque at the default position.
            Assert.Equal(255, Render(control, 2).GetPixel(1, 1).A);

            // 始点と終点が同じフレームなら、その値は終点の値
            Assert.Equal(5f, ExpressionUtils.Ease(2, 1f, 2, 5f, 2, 2.0));
        }

        [Fact]
        public void CodeThatDoesNotCompileLeavesTheFrameAlone()
        {
            ExpressionEditControl control = new ExpressionEditControl(null);
            // This code does not compile, so the properties keep their defaults and (1, 1) stays
            // opaque.
            control.LoadExpression(new ExpressionData("Property.ThisProperty[0] = 1;", "", "", ""));
            Assert.Equal(255, Render(control, 2).GetPixel(1, 1).A);
        }
    }
}
