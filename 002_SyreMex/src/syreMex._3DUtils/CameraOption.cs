using System;

namespace syreMex._3DUtils {
	/// <summary>
	/// カメラの視野角とアスペクト比を表します
	/// </summary>
	[Serializable]
	public struct CameraOption {
		private double fov;
		private double aspect;

		/// <summary>
		/// 視野角とアスペクト比を指定してCameraOptionを初期化します
		/// </summary>
		/// <param name="fov">視野角(度)</param>
		/// <param name="aspect">アスペクト比</param>
		public CameraOption(double fov, double aspect) {
			this.fov = fov;
			this.aspect = aspect;
		}

		/// <summary>
		/// 視野角(度)を取得します
		/// </summary>
		public double Fov {
			get { return fov; }
		}

		/// <summary>
		/// アスペクト比を取得します
		/// </summary>
		public double Aspect {
			get { return aspect; }
		}
	}
}
