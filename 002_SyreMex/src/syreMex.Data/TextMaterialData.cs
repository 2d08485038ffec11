/*
 * Save data for a text material: the input-material fields set by the base constructor plus the
 * animator save data array, stored as given.
 */
using System;
using System.Collections.Generic;
using syreMex.Plugin.Utils;

namespace syreMex.Data {
	/// <summary>
	/// テキストマテリアルの保存データ
	/// </summary>
	[Serializable]
	internal class TextMaterialData : InputMaterialData {
		/// <summary>
		/// アニメータ
		/// </summary>
		public TextAnimatorData[] Animator;

		/// <summary>
		/// 保存する値を指定して初期化します
		/// </summary>
		public TextMaterialData(bool enableExpression, ExpressionData expression, Dictionary<string, KeyFrame[]> property, TextAnimatorData[] animator)
			: base(enableExpression, expression, property) {
			Animator = animator;
		}
	}
}
