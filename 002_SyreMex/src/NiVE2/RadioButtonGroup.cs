/*
 * Keeps a set of IRadioButton instances where checking one unchecks the others. Select sets
 * ChangeChecked to false on every other checked button. Buttons leave the group on their own when
 * they are disposed.
 */
using System;
using System.Collections.Generic;

namespace NiVE2
{
    /// <summary>
    /// 同時に1つだけ選択できるラジオボタンのまとまり
    /// </summary>
    class RadioButtonGroup
    {
        private List<IRadioButton> buttons = new List<IRadioButton>();

        /// <summary>
        /// ボタンをまとまりに加える
        /// </summary>
        public void Add(IRadioButton button)
        {
            // A button that is already in the group is ignored. A button that is already checked
            // when it is added unchecks the others.
            if (!buttons.Contains(button))
            {
                buttons.Add(button);
                button.Disposed += button_Disposed;
                if (button.Checked)
                {
                    Select(button);
                }
            }
        }

        /// <summary>
        /// ボタンをまとまりから外す
        /// </summary>
        public void Remove(IRadioButton button)
        {
            if (buttons.Remove(button))
            {
                button.Disposed -= button_Disposed;
            }
        }

        /// <summary>
        /// 指定したボタンを選択し、ほかのボタンの選択を外す
        /// </summary>
        public void Select(IRadioButton button)
        {
            // Loops over a copy so the list can change while buttons are being unchecked. The
            // given button is not checked by this method.
            foreach (IRadioButton b in buttons.ToArray())
            {
                if (b != button && b.Checked)
                {
                    b.ChangeChecked = false;
                }
            }
        }

        private void button_Disposed(object sender, EventArgs e)
        {
            Remove((IRadioButton)sender);
        }
    }
}
