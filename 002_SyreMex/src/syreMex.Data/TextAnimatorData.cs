using System;
using System.Collections.Generic;
using syreMex.Plugin.Utils;

namespace syreMex.Data {
	/// <summary>
	/// テキストアニメータの保存データ
	/// </summary>
	[Serializable]
	internal class TextAnimatorData {
		/// <summary>
		/// アニメータの型の名前
		/// </summary>
		public string AnimatorName;
		/// <summary>
		/// アニメータのコード
		/// </summary>
		public int AnimatorCode;
		/// <summary>
		/// プロパティ名ごとのキーフレーム
		/// </summary>
		public Dictionary<string, KeyFrame[]> Property;
		/// <summary>
		/// エクスプレッション
		/// </summary>
		public ExpressionData Expression;

		/// <summary>
		/// 保存する値を指定して初期化します
		/// </summary>
		public TextAnimatorData(string animatorName, int animatorCode, Dictionary<string, KeyFrame[]> property, ExpressionData expression) {
			AnimatorName = animatorName;
			AnimatorCode = animatorCode;
			Property = property;
			Expression = expression;
		}
	}
}
