/*
 * The entry point runs the main form and sends unhandled exceptions, from the UI thread and from
 * other threads, to Trouble. Trouble tries to save a backup of the project, shows the error and
 * ends the process with exit code 1.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace syreMex
{
	static class Program
	{
		/// <summary>
		/// Kept static so that the exception handlers can reach the form from Trouble.
		/// </summary>
		static Form1 form;

		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。プロジェクトファイル(*.nvp)がコマンドラインにあれば Form1 が読み込みます
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			// CatchException sends UI-thread exceptions to ThreadException instead of letting them
			// end the message loop.
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			Application.ThreadException += delegate(object sender, ThreadExceptionEventArgs e) { Trouble(e.Exception); };
			AppDomain.CurrentDomain.UnhandledException += delegate(object sender, UnhandledExceptionEventArgs e) { Trouble(e.ExceptionObject as Exception); };
			form = new Form1();
			Application.Run(form);
		}

		/// <summary>
		/// 予期しないエラーのとき、開いているプロジェクトを「… - backup.nvp」に保存して終了します
		/// </summary>
		static void Trouble(Exception exception)
		{
			string saved = "";
			try
			{
				form.SaveProjectForTrouble();
				saved = "\r\n\r\nプロジェクトのバックアップを保存しました。";
			}
			catch { }
			MessageBox.Show("予期しないエラーが発生したため終了します。" + saved + "\r\n\r\n" + exception, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
			// Environment.Exit ends the process even when it is called from a handler on a non-UI
			// thread.
			Environment.Exit(1);
		}
	}
}
