namespace NiVE2.Utils
{
    /// <summary>引数がなく値を返すメソッド</summary>
    delegate TResult Func<TResult>();
}
