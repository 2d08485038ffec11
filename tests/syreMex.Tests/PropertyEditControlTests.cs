/*
 * Drives the property edit controls on their own, with no timeline. It covers key frame
 * interpolation and sorting, the blending of points, rotations, booleans and colours, edits typed
 * into the embedded NumericUpDown together with their undo history, and a BinaryFormatter round
 * trip of key frame dictionaries. Every control gets SetDefaultProperty before key frames or edits
 * are applied.
 */
using System.Drawing;
using System.Windows.Forms;
using syreMex.History;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using syreMex._3DUtils;
using Xunit;

namespace syreMex.Tests
{
    public class PropertyEditControlTests
    {
        /// <summary>
        /// Counts NumericUpDown controls among the grandchildren of control, two levels down only,
        /// and returns the one at index or null if there are fewer. The &amp;&amp; means found is
        /// only incremented for NumericUpDown matches.
        /// </summary>
        private static NumericUpDown FindNumber(Control control, int index)
        {
            int found = 0;
            foreach (Control c in control.Controls)
            {
                foreach (Control e in c.Controls)
                {
                    if (e is NumericUpDown && found++ == index) return (NumericUpDown)e;
                }
            }
            return null;
        }

        [Fact]
        public void KeyFramesGiveTheInterpolatedValueBetweenThemAndTheEndValuesOutside()
        {
            using (SingleEditControl control = new SingleEditControl("不透明度"))
            {
                control.SetDefaultProperty(new SingleProperty("不透明度", 100f, 100f, 0f));
                // With only the default set, every frame reads the default value 100.
                Assert.Equal(100f, ((SingleProperty)control.GetProperty(50)).TypeSafeValue);

                // The key frames are given out of order on purpose: GetKeyFrames returns them
                // sorted as 10 then 30.
                control.SetKeyFrames(new[] {
                    new KeyFrame(30, new SingleProperty("不透明度", 0f, 100f, 0f)),
                    new KeyFrame(10, new SingleProperty("不透明度", 100f, 100f, 0f)) });

                Assert.Equal(100f, ((SingleProperty)control.GetProperty(0)).TypeSafeValue);
                // Before frame 10 the first value (100) holds and after frame 30 the last (0)
                // holds. Frame 15 is a quarter of the way from 10 to 30: 100 + (0 - 100) * 5/20 =
                // 75.
                Assert.Equal(75f, ((SingleProperty)control.GetProperty(15)).TypeSafeValue);
                Assert.Equal(0f, ((SingleProperty)control.GetProperty(40)).TypeSafeValue);
                Assert.Equal(new[] { 10, 30 }, System.Array.ConvertAll(control.GetKeyFrames(), k => k.Frame));
            }
        }

        [Fact]
        public void EachPropertyKindBlendsItselfBetweenKeyFrames()
        {
            using (SizeFOrPointFEditControl anchor = new SizeFOrPointFEditControl("アンカーポイント", SoPEditType.Point))
            using (RadianFEditControl radian = new RadianFEditControl("回転"))
            using (BooleanEditControl flag = new BooleanEditControl("補間"))
            {
                // 整数の座標は丸められ、GDIMaterial.GetAnchor のように PointProperty としても読める
                anchor.SetDefaultProperty(new PointFProperty("アンカーポイント", new PointF(), 1000, -1000, 1000, -1000));
                anchor.SetKeyFrames(new[] {
                    new KeyFrame(0, new PointFProperty("アンカーポイント", new PointF(0, 0), 1000, -1000, 1000, -1000)),
                    new KeyFrame(4, new PointFProperty("アンカーポイント", new PointF(10, 3), 1000, -1000, 1000, -1000)) });
                // At frame 1 of 0..4 the point is a quarter of (10,3), which is (2.5, 0.75); read
                // back as an integer PointProperty it is (2,1).
                Assert.Equal(new Point(2, 1), ((PointProperty)anchor.GetProperty(1)).TypeSafeValue);

                // 回転数をまたいで補間する
                radian.SetDefaultProperty(new RadianFProperty("回転", 0, 0f));
                // Counting Rotate as whole turns, 0 turns + 300 to 1 turn + 60 spans 300 to 420
                // degrees. Halfway, at frame 5, that is 360: one turn and an angle of 0.
                radian.SetKeyFrames(new[] { new KeyFrame(0, new RadianFProperty("回転", 0, 300f)), new KeyFrame(10, new RadianFProperty("回転", 1, 60f)) });
                RadianFProperty r = (RadianFProperty)radian.GetProperty(5);
                Assert.Equal(1, r.Rotate);
                Assert.Equal(0f, r.Angle, 3);

                // 真偽値は次のキーフレームまで保つ
                flag.SetDefaultProperty(new BooleanProperty("補間", true));
                flag.SetKeyFrames(new[] { new KeyFrame(0, new BooleanProperty("補間", false)), new KeyFrame(10, new BooleanProperty("補間", true)) });
                // A boolean does not blend: frame 9 still has the earlier false, and the later
                // value only applies from frame 10.
                Assert.False(((BooleanProperty)flag.GetProperty(9)).TypeSafeValue);
                Assert.True(((BooleanProperty)flag.GetProperty(10)).TypeSafeValue);
            }
        }

        [Fact]
        public void EditingAtTheCursorSetsTheConstantOrAKeyFrameAndTheHistoryUndoesIt()
        {
            using (SingleEditControl control = new SingleEditControl("ボリューム:右"))
            {
                HistoryEventArgs request = null;
                // Keeps the last history request so the test can undo and redo the edits made
                // through the control.
                control.HistoryRequest += (s, e) => request = e;
                control.SetDefaultProperty(new SingleProperty("ボリューム:右", 100f, 100f, 0f));
                NumericUpDown number = FindNumber(control, 0);

                // キーフレームがないときは一定の値を変える
                number.Value = 40;
                Assert.Equal(40f, ((SingleProperty)control.GetProperty(99)).TypeSafeValue);
                // The constant counts as one key frame, so the edit replaces it rather than adding
                // a second one.
                Assert.Single(control.GetKeyFrames());
                request.History.Undo();
                Assert.Equal(100f, ((SingleProperty)control.GetProperty(99)).TypeSafeValue);

                // キーフレームがあるときはカーソル位置にキーフレームを追加する
                control.SetKeyFrames(new[] {
                    new KeyFrame(0, new SingleProperty("ボリューム:右", 0f, 100f, 0f)),
                    new KeyFrame(20, new SingleProperty("ボリューム:右", 100f, 100f, 0f)) });
                control.CursorPoint = 10;
                // Moving the cursor to frame 10, halfway between 0 and 100, shows the interpolated
                // 50 in the number box.
                Assert.Equal(50m, number.Value);
                // With key frames present the edit inserts a third key frame at frame 10. Frame 15
                // then lies halfway between 80 at frame 10 and 100 at frame 20, giving 90.
                number.Value = 80;
                Assert.Equal(3, control.GetKeyFrames().Length);
                Assert.Equal(90f, ((SingleProperty)control.GetProperty(15)).TypeSafeValue);
                Assert.Equal(HistoryType.ExpressionItemType, request.History.Type);

                request.History.Undo();
                Assert.Equal(2, control.GetKeyFrames().Length);
                // Undo removes the inserted key frame, and the number box goes back to the
                // interpolated 50.
                Assert.Equal(50m, number.Value);
                request.History.Redo();
                Assert.Equal(80f, ((SingleProperty)control.GetProperty(10)).TypeSafeValue);
            }
        }

        [Fact]
        public void SavedKeyFramesSurviveSerializationLikeEffectData()
        {
            // EffectData は Dictionary<string, KeyFrame[]> として保存・コピーされる
            System.Collections.Generic.Dictionary<string, KeyFrame[]> saved = new System.Collections.Generic.Dictionary<string, KeyFrame[]>();
            using (FontEditControl font = new FontEditControl("フォント"))
            using (Font f = new Font(FontFamily.GenericSansSerif, 12f, FontStyle.Bold))
            {
                font.SetDefaultProperty(new FontProperty("フォント", f));
                // A font control with only its default still returns a key frame array, which is
                // what gets stored.
                saved.Add("フォント", font.GetKeyFrames());
            }
            saved.Add("色", new[] { new KeyFrame(0, new ColorProperty("色", Color.Red)), new KeyFrame(10, new ColorProperty("色", Color.Blue)) });
            saved.Add("位置", new[] { new KeyFrame(0, new VertexProperty("位置", new Vertex(1, 2, 3), new Vertex(9, 9, 9), new Vertex())) });

            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // Serializing and deserializing the whole dictionary yields a separate copy, as a save
            // followed by a load would.
            formatter.Serialize(stream, saved);
            stream.Position = 0;
            var copy = (System.Collections.Generic.Dictionary<string, KeyFrame[]>)formatter.Deserialize(stream);

            using (Font f = ((FontProperty)copy["フォント"][0].Property).TypeSafeValue)
            {
                Assert.Equal(12f, f.Size);
                Assert.True(f.Bold);
            }
            using (ColorEditControl color = new ColorEditControl("色"))
            {
                color.SetDefaultProperty(new ColorProperty("色", Color.Black));
                color.SetKeyFrames(copy["色"]);
                // Red (255,0,0) to blue (0,0,255) over frames 0..10: at frame 5 each channel is
                // halfway, and 127.5 becomes 128.
                Assert.Equal(Color.FromArgb(255, 128, 0, 128).ToArgb(), ((ColorProperty)color.GetProperty(5)).TypeSafeValue.ToArgb());
            }
            Assert.Equal(2.0, ((VertexProperty)copy["位置"][0].Property).TypeSafeValue.Y);
        }
    }
}
