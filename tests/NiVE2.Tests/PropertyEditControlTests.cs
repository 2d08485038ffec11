/*
 * Checks how a property edit control bound to a PropertyManager shows the value at the manager's
 * current time and writes typed text back. Edits go into DefaultProperty while there are no
 * keyframes, otherwise into a keyframe at the shown time, and not at all for non-numbers or
 * unchanged text. Nested StartLoad and EndLoad calls on the manager must reach the control's load
 * events only once.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using PropertyManager = NiVE2.Core.PropertyManager;
using NiVE2.Drawing;
using NiVE2.Plugin.Controls;
using NiVE2.Plugin.Property;
using NiVE2.Plugin.Utils;
using Xunit;

namespace NiVE2.Tests
{
    public class PropertyEditControlTests
    {
        private static TextBox Box(Control control, int index)
        {
            // The vertex control's text boxes are its child controls; box 0 edits X and box 1
            // edits Y, as the tests below show.
            return (TextBox)control.Controls[index];
        }

        // フォーカスが外れたときと同じように確定させる
        internal static void Type(TextBox box, string text)
        {
            box.Text = text;
            // OnLeave is protected, so it is called through reflection, and the box needs no real
            // focus.
            typeof(Control).GetMethod("OnLeave", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void ShowsTheValueAtTheTimeAndWritesEditsBack()
        {
            var property = new VertexProperty("位置", new Vertex(1, 2, 3));
            var manager = new PropertyManager(property);
            using (var control = new VertexPropertyEditControl(property))
            {
                int ended = 0;
                control.EndLoadProperty += (s, e) => ended++;
                // From here on, the manager drives what the control shows and receives the
                // control's edits.
                manager.AddControl(control);

                // キーフレームがなければ既定値を書き換える
                Type(Box(control, 0), "7");
                Assert.Equal(new VertexProperty("位置", new Vertex(7, 2, 3)), manager.DefaultProperty);
                // Committing one edit raises EndLoadProperty once.
                Assert.Equal(1, ended);

                // キーフレームがあれば表示中の時間にキーフレームを追加し、補間の種類は前のキーフレームから
                manager.Add(new KeyFrame(0, new VertexProperty("位置", new Vertex(0, 0, 0)), PropertyInterpolationType.Step));
                // This moves the shown time to 2; with a single Step key at time 0, the Y box
                // shows its held value 0.
                manager.ChangeProperty(2);
                Assert.Equal("0", Box(control, 1).Text);
                Type(Box(control, 1), "5");
                // The new key is at index 1 because it lies after the key at time 0.
                Assert.Equal(new VertexProperty("位置", new Vertex(0, 5, 0)), manager[1].Property);
                Assert.Equal(PropertyInterpolationType.Step, manager[1].Type);

                // 数値でなければ表示を戻して書き込まない
                Type(Box(control, 2), "abc");
                Assert.Equal("0", Box(control, 2).Text);
                Assert.Equal(2, manager.Count);
            }
        }

        [Fact]
        public void ABoxLeftUnchangedBetweenKeyFramesAddsNoKey()
        {
            // 1/3 は丸めて表示されるので、表示した文字列を読み直すと値が変わる
            var manager = new PropertyManager(new VertexProperty("位置", new Vertex(0, 0, 0)));
            // Linear keys from 0 to 1 over 3 seconds give 1/3 at time 1 in both managers.
            manager.Add(new KeyFrame(0, new VertexProperty("位置", new Vertex(0, 0, 0)), PropertyInterpolationType.Linear));
            manager.Add(new KeyFrame(3, new VertexProperty("位置", new Vertex(1, 0, 0)), PropertyInterpolationType.Linear));
            var angles = new PropertyManager(new RadianProperty("Z回転", 0));
            angles.Add(new KeyFrame(0, new RadianProperty("Z回転", 0), PropertyInterpolationType.Linear));
            angles.Add(new KeyFrame(3, new RadianProperty("Z回転", 1), PropertyInterpolationType.Linear));
            using (var control = new VertexPropertyEditControl((VertexProperty)manager.DefaultProperty))
            using (var radian = new RadianPropertyEditControl((RadianProperty)angles.DefaultProperty))
            {
                manager.AddControl(control);
                angles.AddControl(radian);
                manager.ChangeProperty(1);
                angles.ChangeProperty(1);

                // Re-committing the box's own rounded text differs from the exact 1/3, yet it must
                // add no key.
                Type(Box(control, 0), Box(control, 0).Text);
                Type(Box(radian, 0), Box(radian, 0).Text);
                Assert.Equal(2, manager.Count);
                Assert.Equal(2, angles.Count);

                // A real change at time 1 adds a key there, between the keys at 0 and 3, which
                // gives it index 1.
                Type(Box(control, 0), "0.5");
                Type(Box(radian, 0), "0.5");
                Assert.Equal(new VertexProperty("位置", new Vertex(0.5f, 0, 0)), manager[1].Property);
                Assert.Equal(new RadianProperty("Z回転", 0.5f), angles[1].Property);
            }
        }

        [Fact]
        public void NestedLoadsNotifyOnceAtTheEnd()
        {
            var property = new VertexProperty("位置", new Vertex(0, 0, 0));
            var manager = new PropertyManager(property);
            using (var control = new VertexPropertyEditControl(property))
            {
                int started = 0, ended = 0;
                control.StartLoadProperty += (s, e) => started++;
                control.EndLoadProperty += (s, e) => ended++;
                manager.AddControl(control);

                // The two StartLoad calls nest, so only the outer pair raises StartLoadProperty
                // and EndLoadProperty.
                manager.StartLoad();
                manager.StartLoad();
                manager.DefaultProperty = new VertexProperty("位置", new Vertex(9, 0, 0));
                manager.EndLoad();
                Assert.Equal(0, ended);
                manager.EndLoad();

                Assert.Equal(1, started);
                Assert.Equal(1, ended);
                // The box is refreshed with the value that was set during the load.
                Assert.Equal("9", Box(control, 0).Text);
            }
        }
    }
}
