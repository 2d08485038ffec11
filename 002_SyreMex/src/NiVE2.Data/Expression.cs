/*
 * Compiles user expression code and runs it against layer or effect properties. The four code
 * strings (main code, members, namespaces, assemblies) are set first. Compile then wraps them into
 * a generated class derived from ExpressionBase, compiles it and keeps one instance. Execute
 * passes each time's properties through that instance. Any failure, whether in compiling or
 * evaluating, sets Error and freezes the expression to pass-through until Compile runs again.
 * SaveData and LoadData round-trip only the four strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using NiVE2.CodeDom;
using NiVE2.CodeDom.Expression;
using NiVE2.Core;
using NiVE2.Plugin.Interface;

namespace NiVE2.Data
{
    /// <summary>
    /// レイヤー・エフェクトのプロパティにかけるエクスプレッション
    /// </summary>
    /// <remarks>
    /// コードは <see cref="ExpressionBase"/> から派生したクラスとしてコンパイルされ、ある時間のプロパティを書き換えます。
    /// コンパイルできなかったときや評価中に例外が起きたときは <see cref="Error"/> になり、コンパイルし直すまでプロパティを変えません。
    /// </remarks>
    class Expression
    {
        /// <summary>
        /// 常に使う名前空間 (改行区切り)
        /// </summary>
        public static readonly string BaseUseNamespace = string.Join("\r\n", new string[] {
            "System", "System.Collections.Generic", "System.Drawing", "NiVE2.Drawing",
            "NiVE2.Plugin.Interface", "NiVE2.Plugin.Property", "NiVE2.Plugin.Utils", "NiVE2.CodeDom.Expression" });

        /// <summary>
        /// 常に参照するアセンブリ (改行区切り)
        /// </summary>
        public static readonly string BaseReferenceAssembly = string.Join("\r\n", new string[] {
            "System.dll", "System.Drawing.dll", Path.GetFileName(typeof(Expression).Assembly.Location) });

        /// <summary>
        /// The code strings start empty, so a new expression has no code and Compile returns
        /// without building anything.
        /// </summary>
        private string mainCode = "";
        private string method = "";
        private string useNamespace = "";
        private string referenceAssembly = "";

        /// <summary>
        /// A null instance means nothing is compiled, and Execute returns its input unchanged.
        /// </summary>
        private ExpressionBase instance;
        /// <summary>
        /// Error and exception are set together, by a failed Compile or a throwing Execute, and
        /// only Compile clears them.
        /// </summary>
        private bool error;
        private Exception exception;

        /// <summary>
        /// 評価したプロパティを知らせます
        /// </summary>
        public event EventHandler<PropertyMonitorEventArgs> RefreshPropertyMonitor;

        /// <summary>
        /// メインのコードを取得または設定します
        /// </summary>
        public string MainCode
        {
            get { return mainCode; }
            set { mainCode = value; }
        }

        /// <summary>
        /// メソッド・フィールドのコードを取得または設定します
        /// </summary>
        public string Method
        {
            get { return method; }
            set { method = value; }
        }

        /// <summary>
        /// 使う名前空間 (using なし、改行区切り) を取得または設定します
        /// </summary>
        public string UseNamespace
        {
            get { return useNamespace; }
            set { useNamespace = value; }
        }

        /// <summary>
        /// 参照するアセンブリ (改行区切り) を取得または設定します
        /// </summary>
        public string ReferenceAssembly
        {
            get { return referenceAssembly; }
            set { referenceAssembly = value; }
        }

        /// <summary>
        /// コンパイルか評価でエラーが起きたかどうかを取得します
        /// </summary>
        public bool Error
        {
            get { return error; }
        }

        /// <summary>
        /// 起きたエラー (<see cref="CompileException"/>・<see cref="TypeRefuseException"/>・<see cref="ExpressionException"/>) を取得します
        /// </summary>
        public Exception Exception
        {
            get { return exception; }
        }

        /// <summary>
        /// コードをコンパイルし、エラーを消します
        /// </summary>
        public void Compile()
        {
            // The reset comes first so an old instance or error never outlives a recompile; with
            // empty code the instance stays null.
            instance = null;
            error = false;
            exception = null;
            // If both the main code and the member code are blank or whitespace, nothing is
            // compiled and Error stays false.
            if (mainCode.Trim().Length == 0 && method.Trim().Length == 0)
            {
                return;
            }

            // The generated name serves both as the class name in the source and as the key for
            // GetObject to find the type afterwards.
            string name = AssemblyGenerator.GenerateName();
            StringBuilder source = new StringBuilder();
            // The base namespaces and user namespaces are joined and then split by Lines; for
            // example, "System.Linq\r\n\r\n" adds one "using System.Linq;" after the eight base
            // ones, and duplicates are kept.
            foreach (string line in Lines(BaseUseNamespace + "\n" + useNamespace))
            {
                source.AppendLine("using " + line + ";");
            }
            source.AppendLine("public class " + name + " : NiVE2.CodeDom.Expression.ExpressionBase {");
            source.AppendLine("protected override void Main() {");
            // The #line directives make compiler errors report positions counted from 1 inside
            // "MainCode" or "Method" instead of the whole generated source.
            source.AppendLine("#line 1 \"MainCode\"");
            source.AppendLine(mainCode);
            source.AppendLine("#line default");
            source.AppendLine("}");
            // The member code goes into the class body after Main closes, so it can declare
            // methods and fields; the final brace closes the class.
            source.AppendLine("#line 1 \"Method\"");
            source.AppendLine(method);
            source.AppendLine("#line default");
            source.AppendLine("}");

            List<string> references = new List<string>();
            foreach (string line in Lines(BaseReferenceAssembly + "\n" + referenceAssembly))
            {
                // The entry equal to this assembly's file name is swapped for its full location;
                // every other reference is passed as written.
                references.Add(line == Path.GetFileName(typeof(Expression).Assembly.Location) ? typeof(Expression).Assembly.Location : line);
            }

            try
            {
                Assembly assembly = AssemblyGenerator.Compile(source.ToString(), references.ToArray());
                if (!NiVE2.Project.SkipAssemblyCheck)
                {
                    AssemblyGenerator.CheckType(assembly);
                }
                // A failure in compiling, type checking or the cast lands in the catch, leaving
                // instance null and Error true.
                instance = (ExpressionBase)AssemblyGenerator.GetObject(assembly, name);
            }
            catch (Exception e)
            {
                error = true;
                exception = e;
            }
        }

        /// <summary>
        /// プロパティにエクスプレッションを適用します (エラーのときとコードがないときはそのまま返します)
        /// </summary>
        /// <param name="property">この時間のプロパティ</param>
        /// <param name="time">レイヤーの位置からの時間</param>
        /// <returns>適用後のプロパティ</returns>
        public PropertyBase[] Execute(PropertyBase[] property, double time)
        {
            if (instance == null || error)
            {
                return property;
            }
            try
            {
                // The array returned by the instance replaces the input; if it throws, the caller
                // gets the original array back.
                property = instance.Execute(property, time);
            }
            catch (Exception e)
            {
                error = true;
                // The exception is wrapped, and from then on every call returns its input until
                // Compile runs.
                exception = new ExpressionException(e);
                return property;
            }
            // The event fires only after a successful evaluation and carries the evaluated
            // properties.
            if (RefreshPropertyMonitor != null)
            {
                RefreshPropertyMonitor(this, new PropertyMonitorEventArgs(property));
            }
            return property;
        }

        /// <summary>
        /// 保存データを作成します
        /// </summary>
        public ExpressionData SaveData()
        {
            // Only the four code strings are saved; the compiled instance and error state are
            // rebuilt on load.
            return new ExpressionData(mainCode, method, useNamespace, referenceAssembly);
        }

        /// <summary>
        /// 保存データからコードを読み込みます
        /// </summary>
        /// <param name="data">保存データ</param>
        /// <param name="compile">読み込んだあとにコンパイルするかどうか</param>
        public void LoadData(ExpressionData data, bool compile)
        {
            mainCode = data.MainCode;
            method = data.Method;
            useNamespace = data.UseNamespace;
            referenceAssembly = data.ReferenceAssembly;
            // When compile is false, the strings change but the previous instance and error state
            // remain until Compile is called.
            if (compile)
            {
                Compile();
            }
        }

        /// <summary>
        /// 改行区切りの空でない行を取得します
        /// </summary>
        private static string[] Lines(string text)
        {
            List<string> lines = new List<string>();
            // The text is split on both '\r' and '\n' with empty entries removed, so "\r\n" yields
            // no blank item; whitespace-only lines are dropped by the Trim check.
            foreach (string line in text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (line.Trim().Length > 0)
                {
                    lines.Add(line.Trim());
                }
            }
            return lines.ToArray();
        }
    }
}
