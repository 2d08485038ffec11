/*
 * Holds preferences and the position, size and state of the main window and four tool windows. It
 * saves them with the SOAP formatter to setting.xml next to the executable.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Soap;
using System.Windows.Forms;

namespace syreMex
{
	/// <summary>
	/// 環境設定とウインドウの配置です。実行ファイルの隣の setting.xml に保存します
	/// </summary>
	[Serializable]
	class SettingData
	{
		public bool Resist;
		public bool AlwaysRefresh;
		public bool ToolStyle;
		public bool WavePlayer;
		public bool MultiThread;

		public Point WindowLocation;
		public Size WindowSize;
		public FormWindowState WindowState;
		public Point ItemLocation;
		public Size ItemSize;
		public FormWindowState ItemState;
		public Point PreviewLocation;
		public Size PreviewSize;
		public FormWindowState PreviewState;
		public Point TimelineLocation;
		public Size TimelineSize;
		public FormWindowState TimelineState;
		public Point HistoryLocation;
		public Size HistorySize;
		public FormWindowState HistoryState;

		static string FilePath
		{
			get { return Path.Combine(Application.StartupPath, "setting.xml"); }
		}

		/// <summary>
		/// 保存した設定を読み込みます
		/// </summary>
		/// <returns>読み込めたかどうか (初めての起動では false)</returns>
		public bool Load()
		{
			try
			{
				SettingData data;
				using (FileStream f = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
				{
					data = (SettingData)new SoapFormatter().Deserialize(f);
				}
				// Deserializes into a separate object, then copies each public field onto this
				// instance by reflection, so code already holding this object sees the loaded
				// values.
				foreach (FieldInfo field in typeof(SettingData).GetFields()) field.SetValue(this, field.GetValue(data));
				return true;
			}
			catch (Exception)
			{
				// A missing or unreadable file fails before any field is copied, so the current
				// values stay and false is reported.
				return false;
			}
		}

		/// <summary>
		/// 設定を保存します
		/// </summary>
		public void Save()
		{
			// FileMode.Create replaces any existing file.
			using (FileStream f = new FileStream(FilePath, FileMode.Create))
			{
				new SoapFormatter().Serialize(f, this);
			}
		}
	}
}
