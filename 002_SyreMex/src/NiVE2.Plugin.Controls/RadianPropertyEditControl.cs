/*
 * Shows a RadianProperty's Angle as text in a single box to the right of the label. The value is
 * written back through the base class on Enter or when focus leaves. Commit reads the current
 * value from the manager. If the text doesn't parse, Commit restores the display. Otherwise it
 * writes only when the text differs from how the current angle is formatted.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Property;

namespace NiVE2.Plugin.Controls
{
    /// <summary>
    /// <see cref="RadianProperty"/> の編集コントロール
    /// </summary>
    /// <remarks>
    /// 角度 (度) をテキストボックスで編集し、Enter キーかフォーカスが外れたときに確定します。
    /// </remarks>
    public class RadianPropertyEditControl : PropertyEditControlBase
    {
        private TextBox box;

        /// <summary>
        /// 編集コントロールを作成します
        /// </summary>
        /// <param name="property">編集するプロパティ</param>
        public RadianPropertyEditControl(RadianProperty property)
            : base(property.PropertyName)
        {
            box = new TextBox();
            box.Width = 60;
            box.KeyDown += (sender, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    Commit();
                    // Enter is consumed here, so the text box does not process the key any
                    // further.
                    e.SuppressKeyPress = true;
                }
            };
            box.Leave += (sender, e) => Commit();
            Controls.Add(box);
            // The box must already exist at this point, because ShowProperty writes into it.
            ShowProperty(property);
        }

        public override Type UseProperetyType()
        {
            return typeof(RadianProperty);
        }

        protected override void ShowProperty(PropertyBase property)
        {
            box.Text = ((RadianProperty)property).Angle.ToString();
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // OnLayout can run while the base constructor sets Size, which happens before box is
            // assigned.
            if (box != null)
            {
                // The box sits 4 px past the split and is centered vertically. With Height 21 and
                // a box 20 px tall, its top is at 0.
                box.Location = new Point(SpliterDistance + 4, (Height - box.Height) / 2);
            }
        }

        /// <summary>
        /// テキストボックスの値を確定します
        /// </summary>
        private void Commit()
        {
            RadianProperty property = (RadianProperty)GetProperty();
            float value;
            if (property == null)
            {
                // No manager is attached yet, so there is nothing to read or write.
                return;
            }
            if (!float.TryParse(box.Text, out value))
            {
                // Unparsable text is replaced with the current angle.
                ShowProperty(property);
            }
            else if (box.Text != property.Angle.ToString())
            {
                // This branch runs only when the text differs from the current angle's ToString.
                // Leaving the box without changing it therefore never adds or replaces a keyframe.
                property.Angle = value;
                SetProperty(property);
            }
        }
    }
}
