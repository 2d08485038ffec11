using System;
using syreMex.Plugin.Interface;

namespace syreMex.Plugin.Property {
	/// <summary>
	/// 回転(回転数と角度)のプロパティ
	/// </summary>
	[Serializable]
	public class RadianFProperty : IEffectProperty {
		private string name;
		private int rotate;
		private float angle;

		/// <summary>
		/// RadianFPropertyを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="rotate">回転数</param>
		/// <param name="angle">角度(度)</param>
		public RadianFProperty(string name, int rotate, float angle) {
			this.name = name;
			this.rotate = rotate;
			this.angle = angle;
		}

		/// <summary>
		/// プロパティ名を取得します
		/// </summary>
		public string PropertyName {
			get { return name; }
		}

		/// <summary>
		/// 回転数を取得します
		/// </summary>
		public int Rotate {
			get { return rotate; }
		}

		/// <summary>
		/// 角度(度)を取得します
		/// </summary>
		public float Angle {
			get { return angle; }
		}

		/// <summary>
		/// 回転数を含めた角度(度)を取得します
		/// </summary>
		public float TypeSafeValue {
			get { return rotate * 360f + angle; }
		}

		/// <summary>
		/// 回転数を含めた角度で次のキーフレームまで直線で補間します
		/// </summary>
		public IEffectProperty Interpolate(IEffectProperty next, double rate) {
			double from = TypeSafeValue;
			double total = from + (((RadianFProperty)next).TypeSafeValue - from) * rate;
			int r = (int)Math.Truncate(total / 360.0);
			return new RadianFProperty(name, r, (float)(total - r * 360.0));
		}
	}
}
