using System;
using System.Drawing;
using syreMex.Plugin.Interface;

namespace syreMex.Plugin.Property {
	/// <summary>
	/// 大きさ(SizeF)のプロパティ
	/// </summary>
	[Serializable]
	public class SizeFProperty : IEffectProperty {
		private string name;
		private SizeF value;
		private float maxWidth;
		private float minWidth;
		private float maxHeight;
		private float minHeight;

		/// <summary>
		/// SizeFPropertyを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="value">値</param>
		/// <param name="maxWidth">幅の最大値</param>
		/// <param name="minWidth">幅の最小値</param>
		/// <param name="maxHeight">高さの最大値</param>
		/// <param name="minHeight">高さの最小値</param>
		public SizeFProperty(string name, SizeF value, float maxWidth, float minWidth, float maxHeight, float minHeight) {
			this.name = name;
			this.value = value;
			this.maxWidth = maxWidth;
			this.minWidth = minWidth;
			this.maxHeight = maxHeight;
			this.minHeight = minHeight;
		}

		/// <summary>
		/// プロパティ名を取得します
		/// </summary>
		public string PropertyName {
			get { return name; }
		}

		/// <summary>
		/// 値を取得します
		/// </summary>
		public SizeF TypeSafeValue {
			get { return value; }
		}

		/// <summary>
		/// 幅の最大値を取得します
		/// </summary>
		public float MaxWidth {
			get { return maxWidth; }
		}

		/// <summary>
		/// 幅の最小値を取得します
		/// </summary>
		public float MinWidth {
			get { return minWidth; }
		}

		/// <summary>
		/// 高さの最大値を取得します
		/// </summary>
		public float MaxHeight {
			get { return maxHeight; }
		}

		/// <summary>
		/// 高さの最小値を取得します
		/// </summary>
		public float MinHeight {
			get { return minHeight; }
		}

		/// <summary>
		/// 次のキーフレームの大きさまで直線で補間します
		/// </summary>
		public IEffectProperty Interpolate(IEffectProperty next, double rate) {
			SizeF to = ((SizeFProperty)next).value;
			return new SizeFProperty(name, new SizeF((float)(value.Width + (to.Width - value.Width) * rate), (float)(value.Height + (to.Height - value.Height) * rate)),
				maxWidth, minWidth, maxHeight, minHeight);
		}
	}
}
