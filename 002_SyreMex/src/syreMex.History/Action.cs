namespace syreMex.History {
	/// <summary>引数が2つで戻り値のないメソッド</summary>
	public delegate void Action<T1, T2>(T1 arg1, T2 arg2);

	/// <summary>引数が4つで戻り値のないメソッド</summary>
	public delegate void Action<T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4);
}
