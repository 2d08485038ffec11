/*
 * Holds a window's position, size and maximized or minimized state for saving. A field-based
 * formatter such as BinaryFormatter stores these private fields by name, so renaming them affects
 * data saved earlier.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NiVE2.Utils
{
    /// <summary>
    /// 保存するウィンドウの位置・大きさ・状態
    /// </summary>
    [Serializable]
    class WindowSetting
    {
        private Point location;
        private Size size;
        /// <summary>
        /// Starts as Normal; location and size start at (0, 0) until set.
        /// </summary>
        private FormWindowState windowState = FormWindowState.Normal;

        /// <summary>
        /// 位置
        /// </summary>
        public Point Location
        {
            get { return location; }
            set { location = value; }
        }

        /// <summary>
        /// 大きさ
        /// </summary>
        public Size Size
        {
            get { return size; }
            set { size = value; }
        }

        /// <summary>
        /// 最大化・最小化の状態
        /// </summary>
        public FormWindowState WindowState
        {
            get { return windowState; }
            set { windowState = value; }
        }
    }
}
