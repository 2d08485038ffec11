using System;

namespace NiVE2.CodeDom.Expression
{
    /// <summary>
    /// エクスプレッションのコードを保存・コピーするときのデータ
    /// </summary>
    [Serializable]
    public class ExpressionData
    {
        /// <summary>
        /// [Serializable] stores these fields by name, so renaming any of them, useNamespase
        /// included, changes the saved and copied form.
        /// </summary>
        private string mainCode;
        private string method;
        private string useNamespase;
        private string referenceAssembly;

        /// <summary>
        /// データを作成します
        /// </summary>
        /// <param name="mainCode">メインのコード</param>
        /// <param name="method">メソッド・フィールドのコード</param>
        /// <param name="useNamespace">使う名前空間 (改行区切り)</param>
        /// <param name="referenceAssembly">参照するアセンブリ (改行区切り)</param>
        public ExpressionData(string mainCode, string method, string useNamespace, string referenceAssembly)
        {
            // Values are kept as passed, null included; the newline-separated lists are neither
            // split nor checked here.
            this.mainCode = mainCode;
            this.method = method;
            this.useNamespase = useNamespace;
            this.referenceAssembly = referenceAssembly;
        }

        /// <summary>
        /// メインのコードを取得します
        /// </summary>
        public string MainCode
        {
            // Fields are set only in the constructor, so the data never changes afterwards.
            get { return mainCode; }
        }

        /// <summary>
        /// メソッド・フィールドのコードを取得します
        /// </summary>
        public string Method
        {
            get { return method; }
        }

        /// <summary>
        /// 使う名前空間 (改行区切り) を取得します
        /// </summary>
        public string UseNamespace
        {
            get { return useNamespase; }
        }

        /// <summary>
        /// 参照するアセンブリ (改行区切り) を取得します
        /// </summary>
        public string ReferenceAssembly
        {
            get { return referenceAssembly; }
        }
    }
}
