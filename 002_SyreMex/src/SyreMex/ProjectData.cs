using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace syreMex
{
	/// <summary>
	/// プロジェクトファイル (*.nvp) の内容です。
	/// エフェクトのプロパティが Dictionary を持つので BinaryFormatter で保存します
	/// </summary>
	[Serializable]
	class ProjectData
	{
		/// <summary>
		/// プロジェクトの設定 (レンダラーの設定を含みます)
		/// </summary>
		public ProjectSetting ProjectSetting;
		/// <summary>
		/// アイテム
		/// </summary>
		public InputData[] Inputs;
		/// <summary>
		/// トラック
		/// </summary>
		public TimeLineData[] Timelines;

		/// <summary>
		/// ファイルに保存します
		/// </summary>
		public void Save(string path)
		{
			using (FileStream f = new FileStream(path, FileMode.Create))
			{
				new BinaryFormatter().Serialize(f, this);
			}
		}

		/// <summary>
		/// ファイルから読み込みます
		/// </summary>
		/// <returns>読み込めたかどうか</returns>
		public bool Load(string path)
		{
			try
			{
				ProjectData data;
				using (FileStream f = new FileStream(path, FileMode.Open, FileAccess.Read))
				{
					data = (ProjectData)new BinaryFormatter().Deserialize(f);
				}
				ProjectSetting = data.ProjectSetting;
				Inputs = data.Inputs;
				Timelines = data.Timelines;
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
