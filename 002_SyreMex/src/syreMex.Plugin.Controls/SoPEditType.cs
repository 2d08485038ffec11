namespace syreMex.Plugin.Controls {
	/// <summary>
	/// SizeFOrPointFEditControlで編集する値の種類
	/// </summary>
	public enum SoPEditType {
		/// <summary>整数の座標(X・Y)。PointPropertyを返します</summary>
		Point,
		/// <summary>実数の座標(X・Y)</summary>
		PointF,
		/// <summary>拡大率(幅・高さ、%)</summary>
		Size,
		/// <summary>位置(X・Y)</summary>
		LocationOnly,
		/// <summary>大きさ(幅・高さ)</summary>
		SizeOnly
	}
}
