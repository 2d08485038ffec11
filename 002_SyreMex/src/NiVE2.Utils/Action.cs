namespace NiVE2.Utils
{
    /// <summary>引数も戻り値もないメソッド</summary>
    delegate void Action();

    /// <summary>引数が2つで戻り値のないメソッド</summary>
    delegate void Action<T1, T2>(T1 arg1, T2 arg2);

    /// <summary>引数が3つで戻り値のないメソッド</summary>
    delegate void Action<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3);

    /// <summary>引数が4つで戻り値のないメソッド</summary>
    delegate void Action<T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4);

    /// <summary>引数が5つで戻り値のないメソッド</summary>
    delegate void Action<T1, T2, T3, T4, T5>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5);
}
