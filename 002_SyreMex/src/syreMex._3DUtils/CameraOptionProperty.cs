/*
 * Holds a named field-of-view and aspect-ratio pair as an effect property, and blends two such
 * pairs linearly between keyframes.
 */
using System;
using syreMex.Plugin.Interface;

namespace syreMex._3DUtils {
	/// <summary>
	/// カメラの視野角とアスペクト比のプロパティ
	/// </summary>
	[Serializable]
	public class CameraOptionProperty : IEffectProperty {
		private string name;
		private double fov;
		private double aspect;

		/// <summary>
		/// CameraOptionPropertyを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="fov">視野角(度)</param>
		/// <param name="aspect">アスペクト比</param>
		public CameraOptionProperty(string name, double fov, double aspect) {
			this.name = name;
			this.fov = fov;
			this.aspect = aspect;
		}

		/// <summary>
		/// プロパティ名を取得します
		/// </summary>
		public string PropertyName {
			get { return name; }
		}

		/// <summary>
		/// 視野角とアスペクト比を取得します
		/// </summary>
		public CameraOption TypeSafeValue {
			get { return new CameraOption(fov, aspect); }
		}

		/// <summary>
		/// 次のキーフレームまで視野角とアスペクト比を直線で補間します
		/// </summary>
		public IEffectProperty Interpolate(IEffectProperty next, double rate) {
			// The cast throws InvalidCastException if next is not a CameraOptionProperty; the
			// result keeps this instance's name, not the name of next.
			CameraOptionProperty to = (CameraOptionProperty)next;
			// Each value moves from this one toward next by rate: fov 30 to 60 at rate 0.5 gives
			// 30 + (60 − 30) × 0.5 = 45. Rate is not clamped, so values outside 0..1 extrapolate.
			return new CameraOptionProperty(name, fov + (to.fov - fov) * rate, aspect + (to.aspect - aspect) * rate);
		}
	}
}
