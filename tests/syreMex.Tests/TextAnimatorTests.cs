/*
 * Tests text animation: how TrimText weights each character of a range under three cut types, and
 * the order in which TextAnimatorCollection applies its animators. The order is checked by
 * rendering two letters and counting coloured pixels on each side of the second letter's origin.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using syreMex.Animator;
using syreMex.Data;
using syreMex.Expression;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using Xunit;

namespace syreMex.Tests
{
    public class TextAnimatorTests
    {
        /// <summary>Sets a constant value on the animator's edit control, as a loaded key frame does.</summary>
        private static void Set(AnimatorTimeline animator, IEffectProperty value)
        {
            foreach (Control c in animator.EditControl.Controls)
            {
                IPropertyEditControl edit = c as IPropertyEditControl;
                if (edit != null && edit.PropertyName == value.PropertyName)
                    edit.SetKeyFrames(new KeyFrame[] { new KeyFrame(0, value) });
            }
        }

        /// <summary>
        /// The range runs from 0 to 50 of 100, the first half. Returns one weight per character in
        /// order, for the given cut type.
        /// </summary>
        private static float[] Weights(TextElement text, int type)
        {
            IEffectProperty[] range = { new SingleProperty("開始", 0f, 100f, 0f), new SingleProperty("終了", 50f, 100f, 0f) };
            List<float> w = new List<float>();
            foreach (KeyValuePair<CharacterElement, float> p in TextUtils.TrimText(text, range, false, 0, type)) w.Add(p.Value);
            return w.ToArray();
        }

        [Fact]
        public void TheRangeIsCutByCharactersLinesOrWidths()
        {
            using (Font font = new Font(FontFamily.GenericSansSerif, 20f))
            {
                TextElement text = new TextAnimatorCollection(null, null).ProcessingText("A\nBB", font, Color.Black, 0);
                // Cut by characters, the three characters A, B, B give 1 for the one fully inside
                // the first half, 0.5 for the one cut at the middle, and 0 for the last.
                Assert.Equal(new float[] { 1f, 0.5f, 0f }, Weights(text, 0), new FloatComparer());
                // Cut by lines, the first of the two lines is fully inside the range and the
                // second is outside.
                Assert.Equal(new float[] { 1f, 0f, 0f }, Weights(text, 1), new FloatComparer());
                TextElement narrow = new TextAnimatorCollection(null, null).ProcessingText("iW", font, Color.Black, 0);
                float[] w = Weights(narrow, 2);
                // Cut by width, the narrow i lies fully inside the first half of the total width,
                // while only part of the wide W does.
                Assert.Equal(1f, w[0]);
                Assert.InRange(w[1], 0.01f, 0.49f);
            }
        }

        [Fact]
        public void AnimatorsColourTheirRangeInPriorityOrder()
        {
            TextAnimatorCollection collection = new TextAnimatorCollection(null, null);
            collection.Add(new TransparentAnimator());
            collection.Add(new BrushColorAnimator());
            IExpressionItem[] animators = collection.GetAnimator();
            // Opacity 0 with the range starting at 50 makes the second half of the text
            // transparent.
            Set((AnimatorTimeline)animators[0], new SingleProperty("不透明度", 0f, 100f, 0f));
            Set((AnimatorTimeline)animators[0], new SingleProperty("開始", 50f, 100f, 0f));
            Set((AnimatorTimeline)animators[1], new ColorProperty("文字色", Color.Red));
            // Properties are evaluated at frame 0 before ProcessingText reads them.
            collection.PreLoadProperty(0);

            using (Font font = new Font(FontFamily.GenericSansSerif, 20f))
            {
                TextElement text = collection.ProcessingText("HH", font, Color.Black, 0);
                Bitmap image = TextUtils.RenderingImage(text, new Size(80, 40));
                // The second letter's origin splits the image: pixels left of it belong to the
                // first H.
                float split = text.Characters[1].Origin.X;
                int red = 0, other = 0;
                for (int y = 0; y < image.Height; y++)
                    for (int x = 0; x < image.Width; x++)
                    {
                        Color c = image.GetPixel(x, y);
                        if (c.A == 0) continue;
                        // Strongly red pixels left of the split are counted as red; any other
                        // visible pixel counts as other.
                        if (x < split && c.R > 200 && c.G < 60) red++;
                        else other++;
                    }
                // both H are coloured red, and the second is then made transparent: the colour animator (priority 5)
                // runs before the transparency animator (priority 7) though it was added after it
                Assert.True(red > 20);
                Assert.True(other < 10);
            }
        }

        private class FloatComparer : IEqualityComparer<float>
        {
            /// <summary>
            /// Compares within 1e-4, so rounding in the weight arithmetic doesn't fail the test.
            /// </summary>
            public bool Equals(float x, float y) { return System.Math.Abs(x - y) < 1e-4f; }
            /// <summary>
            /// A constant hash puts every value in the same bucket, so lookups fall back to Equals.
            /// </summary>
            public int GetHashCode(float f) { return 0; }
        }
    }
}
