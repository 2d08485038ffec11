/*
 * Holds a snippet's name, category and code text, each a string that starts empty rather than
 * null.
 */
namespace syreMex.Expression
{
    /// <summary>
    /// スニペットの要素を格納するクラスです
    /// </summary>
    public class SnippetElement
    {
        /// <summary>
        /// スニペット名
        /// </summary>
        public string SnippetName { get { return name; } set { name = value; } }

        /// <summary>
        /// スニペットのカテゴリ
        /// </summary>
        public string SnippetCategory { get { return category; } set { category = value; } }

        /// <summary>
        /// スニペット入力値
        /// </summary>
        public string SnippetCode { get { return code; } set { code = value; } }

        /// <summary>
        /// The setters store whatever they are given, so null can still be assigned after
        /// construction.
        /// </summary>
        private string name = "";
        private string category = "";
        private string code = "";
    }
}
