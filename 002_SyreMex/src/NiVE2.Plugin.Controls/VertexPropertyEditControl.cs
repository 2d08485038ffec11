/*
 * Edits a VertexProperty in three text boxes for X, Y and Z, placed in a row to the right of the
 * label. Type hides the Z box for 2D editing. Enter and Leave both route the box that raised them
 * to Commit. Commit finds the component from the box's position in the array and overwrites only
 * that component. It takes the other two components from the manager's current value, not from the
 * other boxes, and then writes through SetProperty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NiVE2.Drawing;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Property;

namespace NiVE2.Plugin.Controls
{
    /// <summary>
    /// <see cref="VertexProperty"/> の編集コントロール
    /// </summary>
    /// <remarks>
    /// X, Y (3D のときは Z も) をテキストボックスで編集し、Enter キーかフォーカスが外れたときに確定します。
    /// </remarks>
    public class VertexPropertyEditControl : PropertyEditControlBase
    {
        private const int BoxWidth = 60;
        private const int BoxSpace = 4;

        /// <summary>
        /// The default is 3D, so all three boxes are visible until Type is set.
        /// </summary>
        private VertexPropertyEditControlType type = VertexPropertyEditControlType._3D;
        private TextBox[] boxes;

        /// <summary>
        /// 編集コントロールを作成します
        /// </summary>
        /// <param name="property">編集するプロパティ</param>
        public VertexPropertyEditControl(VertexProperty property)
            : base(property.PropertyName)
        {
            boxes = new TextBox[3];
            for (int i = 0; i < boxes.Length; i++)
            {
                boxes[i] = new TextBox();
                boxes[i].Width = BoxWidth;
                boxes[i].KeyDown += box_KeyDown;
                boxes[i].Leave += box_Leave;
            }
            Controls.AddRange(boxes);
            ShowProperty(property);
        }

        /// <summary>
        /// 編集する成分を取得または設定します
        /// </summary>
        public VertexPropertyEditControlType Type
        {
            get { return type; }
            set
            {
                type = value;
                // Only the Z box is hidden. Its component is still carried over unchanged whenever
                // X or Y is committed.
                boxes[2].Visible = value == VertexPropertyEditControlType._3D;
                // PerformLayout re-runs OnLayout. The box positions themselves do not depend on
                // Type.
                PerformLayout();
            }
        }

        public override Type UseProperetyType()
        {
            return typeof(VertexProperty);
        }

        protected override void ShowProperty(PropertyBase property)
        {
            Vertex v = ((VertexProperty)property).VertexValue;
            boxes[0].Text = v.X.ToString();
            boxes[1].Text = v.Y.ToString();
            // The Z text is filled in even when the box is hidden in 2D mode.
            boxes[2].Text = v.Z.ToString();
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // boxes is null while the base constructor triggers layout.
            if (boxes != null)
            {
                for (int i = 0; i < boxes.Length; i++)
                {
                    // Boxes are spaced 64 px apart starting after the split. With a split of 150,
                    // the boxes start at x = 154, 218 and 282.
                    boxes[i].Location = new Point(SpliterDistance + BoxSpace + i * (BoxWidth + BoxSpace), (Height - boxes[i].Height) / 2);
                }
            }
        }

        /// <summary>
        /// テキストボックスの値を確定します
        /// </summary>
        private void Commit(TextBox box)
        {
            VertexProperty property = (VertexProperty)GetProperty();
            if (property == null)
            {
                // No manager is attached, so the edit is dropped.
                return;
            }

            float value;
            if (!float.TryParse(box.Text, out value))
            {
                // ShowProperty rewrites all three boxes, which also discards uncommitted text in
                // the other two.
                ShowProperty(property);
                return;
            }

            Vertex v = property.VertexValue;
            float[] xyz = new float[] { v.X, v.Y, v.Z };
            // index is 0, 1 or 2, because the handlers are attached only to these boxes.
            int index = Array.IndexOf(boxes, box);
            // 表示は桁を丸めるので、値ではなく表示した文字列と比べる (書き換えていなければ確定しない)
            if (box.Text != xyz[index].ToString())
            {
                xyz[index] = value;
                // A new Vertex is built because its fields cannot be set from outside. property is
                // the value read at the displayed time and is then written back.
                property.VertexValue = new Vertex(xyz[0], xyz[1], xyz[2]);
                SetProperty(property);
            }
        }

        private void box_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                Commit((TextBox)sender);
                // Enter is consumed so the text box does not process the key any further.
                e.SuppressKeyPress = true;
            }
        }

        private void box_Leave(object sender, EventArgs e)
        {
            Commit((TextBox)sender);
        }
    }
}
