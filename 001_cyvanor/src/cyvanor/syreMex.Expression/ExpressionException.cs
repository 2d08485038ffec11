using System;

namespace syreMex.Expression
{
    /// <summary>
    /// エクスプレッションの実行中に例外が発生したことを知らせるクラスです
    /// </summary>
    public class ExpressionException : Exception
    {
        /// <summary>
        /// エラー発生元エフェクトコード
        /// </summary>
        public int ItemCode { get { return code; } set { code = value; } }

        /// <summary>
        /// エラー発生元トラックコード
        /// </summary>
        public int TrackCode { get { return tcode; } set { tcode = value; } }

        /// <summary>
        /// エラー発生元エフェクト名
        /// </summary>
        public string ItemName { get { return name; } set { name = value; } }

        /// <summary>
        /// エラー発生元トラック名
        /// </summary>
        public string TrackName { get { return track; } set { track = value; } }

        /// <summary>
        /// 発生した例外オブジェクト
        /// </summary>
        public Exception Exception { get { return ex; } }

        /// <summary>
        /// ItemName and TrackName start as empty strings and both codes at 0 until set.
        /// </summary>
        private string name = "";

        private int code;

        private string track = "";

        private int tcode;

        private Exception ex;

        /// <summary>
        /// 初期化します
        /// </summary>
        /// <param name="e">発生した例外</param>
        public ExpressionException(Exception e)
        {
            // The cause is only stored here, not passed to the base class, so InnerException stays
            // null; read it through Exception.
            this.ex = e;
        }
    }
}
