using System.Windows.Forms;

namespace NiVE2
{
    /// <summary>
    /// 作業ウィンドウ (Form1) の基本クラス: 作業用の子ウィンドウを入れる MDI 親ウィンドウ
    /// </summary>
    class BaseForm : Form
    {
        /// <summary>システムメニューのコマンド</summary>
        protected const int WM_SYSCOMMAND = 0x0112;
        /// <summary>最大化のコマンド</summary>
        protected const int SC_MAXIMIZE = 0xF030;
        /// <summary>最小化のコマンド</summary>
        protected const int SC_MINIMIZE = 0xF020;

        public BaseForm()
        {
            IsMdiContainer = true;
        }
    }
}
