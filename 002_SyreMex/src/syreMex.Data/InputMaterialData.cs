using System;
using System.Collections.Generic;
using syreMex.Plugin.Utils;

namespace syreMex.Data {
	/// <summary>
	/// 入力マテリアルの保存データ
	/// </summary>
	[Serializable]
	internal class InputMaterialData {
		/// <summary>
		/// エクスプレッションの有効・無効
		/// </summary>
		public bool EnableExpression;
		/// <summary>
		/// エクスプレッション
		/// </summary>
		public ExpressionData Expression;
		/// <summary>
		/// プロパティ名ごとのキーフレーム
		/// </summary>
		public Dictionary<string, KeyFrame[]> Property;

		/// <summary>
		/// 保存する値を指定して初期化します
		/// </summary>
		/// <param name="enableExpression">エクスプレッションの有効・無効</param>
		/// <param name="expression">エクスプレッション</param>
		/// <param name="property">プロパティ名ごとのキーフレーム</param>
		public InputMaterialData(bool enableExpression, ExpressionData expression, Dictionary<string, KeyFrame[]> property) {
			EnableExpression = enableExpression;
			Expression = expression;
			Property = property;
		}
	}
}
