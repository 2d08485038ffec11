using System;

namespace NiVE2.Utils.History
{
    /// <summary>
    /// 元に戻す・やり直しが可能な履歴
    /// </summary>
    interface IHistory
    {
        /// <summary>
        /// 元に戻す
        /// </summary>
        void Undo();

        /// <summary>
        /// やり直す
        /// </summary>
        void Redo();
    }
}
