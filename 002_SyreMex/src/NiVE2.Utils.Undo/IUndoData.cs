using NiVE2.Utils.History;

namespace NiVE2.Utils.Undo
{
    /// <summary>
    /// 元に戻す・やり直しのためのデータ（HistoryFactoryが作成する履歴）
    /// </summary>
    interface IUndoData : IHistory
    {
    }
}
