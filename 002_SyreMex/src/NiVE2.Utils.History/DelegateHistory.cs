/*
 * An undo entry that holds two delegates, each with its own argument array, and calls them
 * late-bound: Undo runs the first with undoArgs, and Redo runs the second with redoArgs.
 */
using System;
using NiVE2.Utils.Undo;

namespace NiVE2.Utils.History
{
    /// <summary>
    /// 元に戻す・やり直しでそれぞれのメソッドを引数付きで呼び出す履歴
    /// </summary>
    class DelegateHistory : IUndoData
    {
        private Delegate undo;
        private Delegate redo;
        private object[] undoArgs;
        private object[] redoArgs;

        /// <summary>
        /// 呼び出すメソッドと引数を指定して作成します
        /// </summary>
        public DelegateHistory(Delegate undo, Delegate redo, object[] undoArgs, object[] redoArgs)
        {
            this.undo = undo;
            this.redo = redo;
            this.undoArgs = undoArgs;
            this.redoArgs = redoArgs;
        }

        /// <summary>
        /// 元に戻す
        /// </summary>
        public void Undo()
        {
            // DynamicInvoke checks the argument count and types at run time and wraps an exception
            // thrown by the target in a TargetInvocationException.
            undo.DynamicInvoke(undoArgs);
        }

        /// <summary>
        /// やり直す
        /// </summary>
        public void Redo()
        {
            redo.DynamicInvoke(redoArgs);
        }
    }
}
