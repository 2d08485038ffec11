/*
 * Holds a project's settings, items and tracks, and saves or loads them as raw BinaryFormatter
 * output with no header or version. Load deserializes through DataBinder, which only admits
 * whitelisted framework types, this assembly's types and types from assemblies under the plugins
 * folder. It copies the three fields only once the whole file has been read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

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
				// No binder is used when saving; the whitelist only applies in Load.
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
					// A refused type, a corrupt file or a root that isn't ProjectData (which fails
					// the cast) all throw and end in false, leaving this instance's fields
					// unchanged.
					data = (ProjectData)new BinaryFormatter { Binder = new DataBinder() }.Deserialize(f);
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

		/// <summary>
		/// 復元する型を、syreMex とプラグインの型と、それらのデータが持つ型に限ります
		/// </summary>
		private class DataBinder : SerializationBinder
		{
			/// <summary>
			/// Plugin assemblies are recognised by their file location starting with this path
			/// under the application's startup folder.
			/// </summary>
			private static readonly string PluginDirectory = Path.Combine(Application.StartupPath, "plugins");
			private static readonly Type[] FrameworkTypes = {
				typeof(string), typeof(Type), Type.GetType("System.UnitySerializationHolder"),
				typeof(List<>), typeof(Dictionary<,>), typeof(KeyValuePair<,>), EqualityComparer<string>.Default.GetType().GetGenericTypeDefinition(),
				typeof(Color), typeof(Point), typeof(PointF), typeof(Size), typeof(SizeF) };

			public override Type BindToType(string assemblyName, string typeName)
			{
				Type type = Type.GetType(typeName + ", " + assemblyName);
				if (type == null || !IsAllowed(type))
				{
					throw new SerializationException("復元できない型です: " + typeName);
				}
				return type;
			}

			private static bool IsAllowed(Type type)
			{
				if (type.IsArray)
				{
					return IsAllowed(type.GetElementType());
				}
				if (type.IsConstructedGenericType)
				{
					return IsAllowed(type.GetGenericTypeDefinition()) && Array.TrueForAll(type.GetGenericArguments(), IsAllowed);
				}
				// Unlike DataController's binder, this one also admits PointF and SizeF, and it
				// identifies plugin assemblies by where their file lies instead of through a
				// project lookup.
				return type.IsPrimitive || type.IsEnum || Array.IndexOf(FrameworkTypes, type) >= 0
					|| type.Assembly == typeof(ProjectData).Assembly || type.Assembly.Location.StartsWith(PluginDirectory);
			}
		}
	}
}
