using System;
using System.Collections.Generic;
using syreMex.Plugin.Utils;

namespace syreMex{
	/// <summary>
	/// エフェクトの保存データ
	/// </summary>
	[Serializable]
	internal struct EffectData{
		/// <summary>
		/// エフェクト名
		/// </summary>
		public string EffectName;
		/// <summary>
		/// 有効・無効
		/// </summary>
		public bool Enable;
		/// <summary>
		/// プロパティ名ごとのキーフレーム
		/// </summary>
		public Dictionary<string,KeyFrame[]> Propertys;
		/// <summary>
		/// 順番
		/// </summary>
		public int Turn;
		/// <summary>
		/// エフェクトコード
		/// </summary>
		public int EffectCode;
		/// <summary>
		/// エクスプレッション
		/// </summary>
		public ExpressionData Expression;
		/// <summary>
		/// エクスプレッションの有効・無効
		/// </summary>
		public bool EnableExpression;
	}
}
