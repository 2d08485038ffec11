using System;

namespace NiVE2.CodeDom.PropertyScript
{
    /// <summary>
    /// プロパティスクリプトの中の位置
    /// </summary>
    public class Token
    {
        /// <summary>
        /// Set only in the constructor, so a Token never changes once made.
        /// </summary>
        private int line;
        private int column;

        /// <summary>
        /// 位置を作成します
        /// </summary>
        /// <param name="line">行 (1 から)</param>
        /// <param name="column">列 (1 から)</param>
        public Token(int line, int column)
        {
            // Kept as passed; keeping them 1-based is up to the caller.
            this.line = line;
            this.column = column;
        }

        /// <summary>
        /// 行 (1 から) を取得します
        /// </summary>
        public int Line
        {
            get { return line; }
        }

        /// <summary>
        /// 列 (1 から) を取得します
        /// </summary>
        public int Column
        {
            get { return column; }
        }
    }
}
