using System;

namespace syreMex
{
	/// <summary>
	/// プロパティに表示するテキストを提供します。
	/// </summary>
	class PropertyText
	{
		bool pb;
		string n = "";
		string p = "";
		string t = "";
		string pt = "";
		/// <summary>
		/// 新しいPropertyText構造体を初期化します。
		/// </summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="type">プロパティを定義しているクラス</param>
		/// <param name="property">PropertyGridに渡されるプロパティの情報をするプロパティ</param>
		/// <param name="propType">プロパティの値の基になるクラス</param>
		public PropertyText(string name, Type type, string property, Type propType)
		{
			// Only name and property may be null; a null type or propType throws here.
			n = name;
			p = property;
			// Only names and the public flag are kept, taken once at construction.
			t = type.Name;
			pb = type.IsPublic;
			pt = propType.Name;
		}
		/// <summary>
		/// PropertyGridに渡されるプロパティの情報をするプロパティ名を取得します。
		/// </summary>
		public string Property
		{
			get
			{
				return p;
			}
		}
		/// <summary>
		/// プロパティ名を取得します。
		/// </summary>
		public string PropertyName
		{
			get
			{
				return n;
			}
		}
		/// <summary>
		/// プロパティを定義しているクラスの名前を取得します。
		/// </summary>
		public string TypeName
		{
			get
			{
				return t;
			}
		}
		/// <summary>
		/// プロパティの値の基になるクラスの名前を取得します。
		/// </summary>
		public string PropertyValueType
		{
			get
			{
				return pt;
			}
		}
		/// <summary>
		/// プロパティを定義しているクラスが公開されているか判断します。
		/// </summary>
		public bool IsPublic
		{
			get
			{
				return pb;
			}
		}
		/// <summary>
		/// プロパティ名を返す。プロパティ名が空の場合は既定の文字列を返す。
		/// </summary>
		/// <returns>プロパティ名</returns>
		public override string ToString()
		{
			// A null or empty name falls back to object.ToString, the full name of this class.
			if (!string.IsNullOrEmpty(n))
			{
				return n;
			}
			return base.ToString();
		}
	}
}
