using System;
using System.Collections.Generic;
using syreMex.Plugin.Utils;

namespace syreMex.Data {
	/// <summary>
	/// シャドウコピーのマテリアルの保存データ
	/// </summary>
	[Serializable]
	internal class ShadowCopyMaterialData : InputMaterialData {
		/// <summary>
		/// 保存する値を指定して初期化します
		/// </summary>
		/// <param name="enableExpression">エクスプレッションの有効・無効</param>
		/// <param name="expression">エクスプレッション</param>
		/// <param name="property">プロパティ名ごとのキーフレーム</param>
		public ShadowCopyMaterialData(bool enableExpression, ExpressionData expression, Dictionary<string, KeyFrame[]> property)
			: base(enableExpression, expression, property) {
		}
	}
}
