/*
 * Carries the whole CompilerErrorCollection from a failed compile, while the exception message
 * lists only the real errors. Callers such as ScriptManager read Errors to pick a single error and
 * its position.
 */
using System;
using System.CodeDom.Compiler;
using System.Text;

namespace NiVE2.CodeDom.Expression
{
    /// <summary>
    /// コードのコンパイルエラー
    /// </summary>
    public class CompileException : Exception
    {
        private CompilerErrorCollection errors;

        /// <summary>
        /// 例外を作成します
        /// </summary>
        /// <param name="errors">コンパイラのエラーと警告</param>
        public CompileException(CompilerErrorCollection errors)
            : base(GetMessage(errors))
        {
            this.errors = errors;
        }

        /// <summary>
        /// コンパイラのエラーと警告を取得します
        /// </summary>
        internal CompilerErrorCollection Errors
        {
            get { return errors; }
        }

        /// <summary>
        /// エラーを「場所(行,列): 番号 内容」の形で一行ずつ並べます
        /// </summary>
        private static string GetMessage(CompilerErrorCollection errors)
        {
            StringBuilder sb = new StringBuilder();
            foreach (CompilerError e in errors)
            {
                // Warnings are left out of the message, but Errors still holds them.
                if (!e.IsWarning)
                {
                    // Each line looks like "Script(3,5): CS1002 ; expected", using the file name,
                    // line and column that the compiler reported.
                    sb.AppendLine(e.FileName + "(" + e.Line + "," + e.Column + "): " + e.ErrorNumber + " " + e.ErrorText);
                }
            }
            return sb.ToString();
        }
    }
}
