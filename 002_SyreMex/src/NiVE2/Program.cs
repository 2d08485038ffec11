/*
 * Starts the app with one main window and sends unhandled exceptions from the UI thread and from
 * other threads to one handler, which tries to save the project, reports the error and exits with
 * code 1.
 */
using System;
using System.Windows.Forms;

namespace NiVE2
{
    /// <summary>
    /// NiVE2 の開始
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The crash handler uses this to reach the open window; it stays null until the window is
        /// built, so an early failure skips the save.
        /// </summary>
        private static Form1 form;

        /// <summary>
        /// 作業ウィンドウを開きます。処理されなかった例外では、プロジェクトを「-backup」の付いたファイルに保存して終了します。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.ThreadException += (sender, e) => Trouble(e.Exception);
            // ExceptionObject need not be an Exception; then null is passed and the message shows
            // no detail.
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => Trouble(e.ExceptionObject as Exception);
            form = new Form1();
            Application.Run(form);
        }

        private static void Trouble(Exception exception)
        {
            Console.Error.WriteLine(exception);
            string saved = null;
            // A failure while saving is swallowed so the message and exit still happen.
            try
            {
                if (form != null)
                {
                    saved = form.SaveProjectForTrouble();
                }
            }
            catch
            {
            }
            MessageBox.Show("エラーが発生したため終了します。\r\n" + (exception == null ? "" : exception.Message) +
                (saved == null ? "" : "\r\nプロジェクトを " + saved + " に保存しました。"), "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            Environment.Exit(1);
        }
    }
}
