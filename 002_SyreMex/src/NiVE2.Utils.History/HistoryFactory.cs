using System;
using NiVE2.Utils.Undo;

namespace NiVE2.Utils.History
{
    /// <summary>
    /// デリゲートと引数から履歴を作成します
    /// </summary>
    static class HistoryFactory
    {
        /// <summary>
        /// 元に戻す・やり直しで同じメソッドを呼ぶ履歴を作成します
        /// </summary>
        /// <param name="action">呼び出すメソッド</param>
        /// <param name="undoArgs">元に戻すときの引数</param>
        /// <param name="redoArgs">やり直すときの引数</param>
        public static IUndoData MakeSingle(Delegate action, object[] undoArgs, object[] redoArgs)
        {
            return new DelegateHistory(action, action, undoArgs, redoArgs);
        }

        /// <summary>
        /// 元に戻す・やり直しで別のメソッドを呼ぶ履歴を作成します
        /// </summary>
        /// <param name="undo">元に戻すときに呼ぶメソッド</param>
        /// <param name="redo">やり直すときに呼ぶメソッド</param>
        /// <param name="undoArgs">元に戻すときの引数</param>
        /// <param name="redoArgs">やり直すときの引数</param>
        public static IUndoData MakeDual(Delegate undo, Delegate redo, object[] undoArgs, object[] redoArgs)
        {
            return new DelegateHistory(undo, redo, undoArgs, redoArgs);
        }
    }
}
