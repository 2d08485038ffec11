/*
 * Compiles C# source text into an assembly file on disk with CSharpCodeProvider and then creates
 * objects from that file. Compile builds the compiler options, runs the compilation and wraps the
 * CompilerResults, the source and the output path in an ExpressionAssembly. Callers then pass that
 * object to ErrorCheck or GetError and, when there are no errors, to GetObject, which loads the
 * file and instantiates a type. GenerateName supplies random identifiers, and GetAssemblyPath and
 * DirectoryClear manage the output folder.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Microsoft.CSharp;

namespace syreMex.Expression
{
    /// <summary>
    /// CodeDomの便利メソッドを提供するクラスです
    /// </summary>
    public class CodeDom
    {
        /// <summary>
        /// アセンブリのファイルパスを取得します
        /// </summary>
        /// <returns>アセンブリへのパス</returns>
        public static string GetAssemblyPath()
        {
            // Built from the executable's startup folder, so the result does not depend on the
            // current working directory.
            return Path.Combine(Application.StartupPath, "Assembly");
        }

        /// <summary>
        /// 指定したディレクトリに格納されているDLLファイルとPDBファイルをすべて削除します
        /// </summary>
        /// <param name="path">ディレクトリへのパス</param>
        public static void DirectoryClear(string path)
        {
            // Directory.GetFiles throws if the folder does not exist, so the caller must create it
            // first; the search does not recurse into subfolders.
            string[] files = Directory.GetFiles(path, "*.dll");
            for (int i = 0; i < files.Length; i++)
            {
                // Failures are swallowed per file, so a file that cannot be deleted, for example
                // one still held open, stays and the remaining files are still tried.
                try { File.Delete(files[i]); }
                catch { }
            }
            // Debug builds from Compile write a PDB beside the DLL, which is why PDB files are
            // removed too.
            files = Directory.GetFiles(path, "*.pdb");
            for (int i = 0; i < files.Length; i++)
            {
                try { File.Delete(files[i]); }
                catch { }
            }
        }

        /// <summary>
        /// CSharpで記述されたソースコードをコンパイルします
        /// </summary>
        /// <param name="source">ソースコード</param>
        /// <param name="path">アセンブリ出力先パス</param>
        /// <param name="reference">参照アセンブリパスの配列</param>
        /// <param name="release">Release最適化するかどうか</param>
        /// <returns>コンパイル結果と出力先のアセンブリパスを格納したExpressionAssemblyクラス</returns>
        public static ExpressionAssembly Compile(string source, string path, string[] reference, bool release)
        {
            CSharpCodeProvider provider = new CSharpCodeProvider();
            CompilerParameters parameters = new CompilerParameters();
            // The output path is set both as a /out switch and as OutputAssembly, and it is quoted
            // so a path with spaces stays one argument.
            parameters.CompilerOptions = "/out:\"" + path + "\"";
            parameters.OutputAssembly = path;
            // Release adds /optimize+ and omits debug information; otherwise a PDB is produced
            // beside the assembly.
            if (release)
            {
                parameters.IncludeDebugInformation = false;
                parameters.CompilerOptions += " /optimize+";
            }
            else
            {
                parameters.IncludeDebugInformation = true;
            }
            StringBuilder sb = new StringBuilder();
            // References are appended as raw /r: switches on CompilerOptions rather than through
            // ReferencedAssemblies; e.g. {"a.dll"} adds ' /r:"a.dll"'. A null array throws here.
            for (int i = 0; i < reference.Length; i++)
            {
                sb.Append(" /r:\"" + reference[i] + "\"");
            }
            parameters.CompilerOptions += sb.ToString();

            // The wrapper is returned even when compilation failed, so callers must check
            // ErrorCheck before calling GetObject.
            return new ExpressionAssembly(provider.CompileAssemblyFromSource(parameters, new string[] { source }), source, path);
        }

        /// <summary>
        /// Compile()で出力したアセンブリに存在する型のインスタンスを生成します
        /// </summary>
        /// <param name="cr">Compile()の返り値</param>
        /// <param name="typeName">型の名前</param>
        /// <returns>生成したインスタンス</returns>
        public static object GetObject(ExpressionAssembly cr, string typeName)
        {
            // LoadFile loads the compiled file by its path; typeName must be the full name
            // including the namespace.
            System.Reflection.Assembly asm = System.Reflection.Assembly.LoadFile(cr.AssemblyPath);
            Type type = asm.GetType(typeName);
            if (type == null)
                return null;
            // Activator.CreateInstance needs a public parameterless constructor; a missing type
            // gives null instead of an exception.
            return Activator.CreateInstance(type);
        }

        /// <summary>
        /// Compile()で返されたオブジェクトからコンパイル時にエラーが発生しているかどうかを確認します
        /// </summary>
        /// <param name="cr">Compile()の返り値</param>
        /// <returns>エラーの場合はTrue、エラーでない場合はFalseを返します</returns>
        public static bool ErrorCheck(ExpressionAssembly cr)
        {
            CompilerErrorCollection cec = cr.CompilerResult.Errors;
            if (cec == null || cec.Count <= 0)
                return false;

            // Warnings alone do not count: the result is true only when at least one entry is not
            // a warning.
            for (int i = 0; i < cec.Count; i++)
            {
                CompilerError ce = cec[i];
                if (!ce.IsWarning)
                   return true;
            }
            return false;
        }

        /// <summary>
        /// Compile()で返されたオブジェクトからエラー情報を抜き出します
        /// </summary>
        /// <param name="cr">Compile()の返り値</param>
        /// <returns>エラー情報</returns>
        public static string GetError(ExpressionAssembly cr)
        {
            CompilerErrorCollection cec = cr.CompilerResult.Errors;
            if (cec == null || cec.Count <= 0)
                return "";

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < cec.Count; i++)
            {
                CompilerError ce = cec[i];
                // Warnings are listed as well as errors, one line each, in the form
                // number:text(line,column).
                sb.AppendLine(ce.ErrorNumber + ":" + ce.ErrorText + "(" + ce.Line + "," + ce.Column + ")");
            }
            return sb.ToString();
        }

        /// <summary>
        /// ランダムなクラス名を生成します
        /// </summary>
        /// <returns>ランダムなクラス名</returns>
        public static string GenerateName()
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            RandomNumberGenerator r = new RNGCryptoServiceProvider();
            // The random bytes are reduced to MD5's 16-byte hash.
            byte[] data = new byte[32767];
            r.GetBytes(data);
            byte[] hash = md5.ComputeHash(data);

            StringBuilder sb = new StringBuilder();
            sb.Append("_");
            for (int i = 0; i < hash.Length; i++)
            {
                // Format "x" has no zero padding, so each byte gives one or two hex digits and the
                // name is 17 to 33 characters long; the leading underscore keeps it a valid
                // identifier even when the first hex digit is numeric.
                sb.Append(hash[i].ToString("x"));
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// コンパイル結果を格納したクラスです
    /// </summary>
    public class ExpressionAssembly
    {
        private CompilerResults cr;
        private string src = "";
        private string p = "";

        /// <summary>
        /// ExpressionAssemblyクラスを初期化します
        /// </summary>
        /// <param name="result">コンパイル結果</param>
        /// <param name="source">ソースコード</param>
        /// <param name="path">生成されたアセンブリの格納パス</param>
        public ExpressionAssembly(CompilerResults result, string source, string path)
        {
            cr = result;
            src = source;
            p = path;
        }

        /// <summary>
        /// コンパイル結果を取得します
        /// </summary>
        public CompilerResults CompilerResult { get { return cr; } }

        /// <summary>
        /// ソースコードを取得します
        /// </summary>
        public string Source { get { return src; } }

        /// <summary>
        /// 生成されたアセンブリの格納パスを取得します
        /// </summary>
        public string AssemblyPath { get { return p; } }
    }
}
