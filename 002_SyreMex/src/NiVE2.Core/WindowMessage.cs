namespace NiVE2.Core
{
    /// <summary>
    /// Win32のウィンドウメッセージ
    /// </summary>
    static class WindowMessage
    {
        /// <summary>
        /// ウィンドウメッセージの識別子
        /// </summary>
        public enum WM
        {
            /// <summary>マウスホイールの回転</summary>
            MOUSEWHEEL = 0x020A
        }
    }
}
