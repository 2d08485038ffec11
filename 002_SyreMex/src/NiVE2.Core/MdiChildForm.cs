/*
 * Base form for work windows that live either inside the main window as MDI children or outside it
 * as owned windows. When the user closes one, it is hidden instead. The position and size of the
 * normal (not maximized or minimized) state are kept in fields. OnLocationChanged and
 * OnSizeChanged refresh those fields only while the window is Normal, so GetWindowSetting saves
 * the normal bounds even while the window is maximized. SetWindowSetting writes them back through
 * the WindowLocation and RestoreSize setters. While OutParentWindow is set, keys the form does not
 * handle go to the owning Form1 as menu shortcuts.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NiVE2.Utils;

namespace NiVE2.Core
{
    /// <summary>
    /// メインウィンドウの中 (MDI 子ウィンドウ) か外 (所有されたウィンドウ) に置く作業ウィンドウの基本クラス
    /// </summary>
    /// <remarks>
    /// ユーザーが閉じたときは破棄せずに隠します。最大化・最小化中も通常の状態の位置と大きさを覚えておきます。
    /// </remarks>
    class MdiChildForm : Form
    {
        /// <summary>
        /// Size of the Normal state. Changes to Size made while maximized or minimized are not
        /// recorded here.
        /// </summary>
        private Size restoreSize;
        private Point windowLocation;
        /// <summary>
        /// Size captured by Initialize. It stays empty until Initialize runs, and while it is empty
        /// ResetSize does nothing.
        /// </summary>
        private Size defaultSize;
        /// <summary>
        /// Chooses how SetWindowSetting checks a saved location: against the screens when true,
        /// against the parent's origin when false. Also turns on key forwarding in ProcessCmdKey.
        /// </summary>
        private bool outParentWindow;

        /// <summary>
        /// 履歴の追加を要求するときに発生します
        /// </summary>
        public event EventHandler<HistoryEventArgs> HistoryRequest;

        public MdiChildForm()
        {
            // Manual start position makes the form use the Location assigned through
            // WindowLocation instead of placing itself.
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
        }

        /// <summary>
        /// 通常の状態のときの大きさを取得または設定します
        /// </summary>
        public Size RestoreSize
        {
            get { return restoreSize; }
            set
            {
                restoreSize = value;
                // When the window is maximized or minimized, only the stored value changes; the
                // current bounds of the form are left alone.
                if (WindowState == FormWindowState.Normal)
                {
                    Size = value;
                }
            }
        }

        /// <summary>
        /// 通常の状態のときの位置を取得または設定します
        /// </summary>
        public Point WindowLocation
        {
            get { return windowLocation; }
            set
            {
                windowLocation = value;
                if (WindowState == FormWindowState.Normal)
                {
                    Location = value;
                }
            }
        }

        /// <summary>
        /// メインウィンドウの枠の外に出ているかどうかを取得または設定します
        /// </summary>
        /// <remarks>
        /// 外に出ているときは位置がスクリーン座標になり、メインウィンドウのショートカットキーを転送します。
        /// </remarks>
        public bool OutParentWindow
        {
            get { return outParentWindow; }
            set { outParentWindow = value; }
        }

        /// <summary>
        /// 現在の大きさを配置の初期化で戻す大きさとして覚えます
        /// </summary>
        protected void Initialize()
        {
            // Derived forms call this once their designer size is set, so that ResetSize and the
            // first saved setting have real values.
            defaultSize = Size;
            restoreSize = Size;
            windowLocation = Location;
        }

        /// <summary>
        /// 大きさを初期の大きさに戻します
        /// </summary>
        public void ResetSize()
        {
            if (!defaultSize.IsEmpty)
            {
                Size = defaultSize;
            }
        }

        /// <summary>
        /// 子コントロールの入力を無効にします
        /// </summary>
        public virtual void DisableControl()
        {
        }

        /// <summary>
        /// 子コントロールの入力を有効にします
        /// </summary>
        public virtual void EnableControl()
        {
        }

        /// <summary>
        /// 保存するウィンドウの位置・大きさ・状態を取得します
        /// </summary>
        public WindowSetting GetWindowSetting()
        {
            WindowSetting setting = new WindowSetting();
            setting.Location = windowLocation;
            setting.Size = restoreSize;
            setting.WindowState = WindowState;
            return setting;
        }

        /// <summary>
        /// 保存されていたウィンドウの位置・大きさ・状態を戻します
        /// </summary>
        /// <param name="setting">保存されていた設定 (null の場合は何もしません)</param>
        public void SetWindowSetting(WindowSetting setting)
        {
            if (setting == null)
            {
                return;
            }
            Point location = setting.Location;
            // Outside the parent the location is in screen coordinates. If no screen's working
            // area contains the top-left point, for example after a monitor was removed, the
            // window moves to the primary screen's working-area origin.
            if (outParentWindow)
            {
                if (!Array.Exists(Screen.AllScreens, x => x.WorkingArea.Contains(location)))
                {
                    location = Screen.PrimaryScreen.WorkingArea.Location;
                }
            }
            else
            {
                // Inside the parent, negative coordinates are clamped to zero; for example (-30,
                // 40) becomes (0, 40).
                location = new Point(Math.Max(location.X, 0), Math.Max(location.Y, 0));
            }
            // The setters below apply to the form only in the Normal state, so the state is
            // switched first and the saved state is put back afterwards.
            WindowState = FormWindowState.Normal;
            WindowLocation = location;
            RestoreSize = setting.Size;
            WindowState = setting.WindowState;
        }

        /// <summary>
        /// <see cref="HistoryRequest"/> イベントを発生させます
        /// </summary>
        protected void OnHistoryRequest(object sender, HistoryEventArgs e)
        {
            // Raises the event only when a handler is attached.
            if (HistoryRequest != null)
            {
                HistoryRequest(sender, e);
            }
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            // Keeps the saved position out of maximized or minimized moves.
            if (WindowState == FormWindowState.Normal)
            {
                windowLocation = Location;
            }
            // The NullReferenceException is swallowed only while the form is not an MDI child; in
            // any other case it still propagates.
            try
            {
                base.OnLocationChanged(e);
            }
            catch (NullReferenceException) when (!IsMdiChild)
            {
                // Mono: MdiParent を null にしても MDI の位置のイベントハンドラが残り、MdiParent がないため例外を投げる
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            if (WindowState == FormWindowState.Normal)
            {
                restoreSize = Size;
            }
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// メインウィンドウの外に出ているときは、処理されなかったキーをメインウィンドウのメニューのショートカットキーとして渡します
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // The form's own menus and controls get the key first; only keys they do not handle
            // are forwarded.
            if (base.ProcessCmdKey(ref msg, keyData))
            {
                return true;
            }
            Form1 main = Owner as Form1;
            // Returns false unless the window is outside the parent and its owner is a Form1.
            return outParentWindow && main != null && main.ProcessShortcutKey(ref msg);
        }

        /// <summary>
        /// Mono: Application.DoEvents (プレビューの再生中) はキーを ProcessCmdKey に通さないため、ここで通します
        /// </summary>
        protected override bool ProcessKeyPreview(ref Message m)
        {
            // Only messages whose Msg is 0x0100 are routed. The key code comes from WParam,
            // combined with the modifier keys currently held. If ProcessCmdKey handles the key,
            // the base preview is skipped.
            return (m.Msg == 0x0100 && ProcessCmdKey(ref m, (Keys)m.WParam.ToInt32() | ModifierKeys)) || base.ProcessKeyPreview(ref m);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only a close started by the user is cancelled and turned into Hide. Other close
            // reasons close the form normally.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }
    }
}
