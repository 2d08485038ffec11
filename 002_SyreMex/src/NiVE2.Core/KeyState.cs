/*
 * Reports whether Shift, Ctrl or Alt is held at the time of each call, read fresh from the Windows
 * Forms modifier state.
 */
using System.Windows.Forms;

namespace NiVE2.Core
{
    /// <summary>
    /// 修飾キーの押下状態
    /// </summary>
    static class KeyState
    {
        /// <summary>
        /// Shiftキーが押されているかどうか
        /// </summary>
        public static bool DownShift()
        {
            // Masking out one flag means other held modifiers don't matter: Shift+Ctrl still
            // counts as Shift.
            return (Control.ModifierKeys & Keys.Shift) == Keys.Shift;
        }

        /// <summary>
        /// Ctrlキーが押されているかどうか
        /// </summary>
        public static bool DownCtrl()
        {
            return (Control.ModifierKeys & Keys.Control) == Keys.Control;
        }

        /// <summary>
        /// Altキーが押されているかどうか
        /// </summary>
        public static bool DownAlt()
        {
            return (Control.ModifierKeys & Keys.Alt) == Keys.Alt;
        }
    }
}
