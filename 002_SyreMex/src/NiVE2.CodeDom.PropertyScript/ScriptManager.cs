/*
 * Turns the script text from an IPropertyManager into a ScriptBase subclass and runs it to change
 * a property value. Execute compares the current script text with compiledScript and recompiles
 * when they differ. After a compile or run error it returns the input value unchanged until the
 * text changes or Compile is called again. compiledScript, instance, error and lastError are
 * shared state that Compile resets and Execute reads.
 */
using System;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Text;
using NiVE2.CodeDom.Expression;
using NiVE2.Plugin.Interface;

namespace NiVE2.CodeDom.PropertyScript
{
    /// <summary>
    /// プロパティのスクリプトをコンパイルし、ある時間のプロパティの値に適用します
    /// </summary>
    /// <remarks>
    /// スクリプトは <see cref="ScriptBase"/> から派生したクラスのメソッドの中身としてコンパイルされます。
    /// エラーが起きたときは <see cref="Error"/> になり、コンパイルし直すまで値を変えません。
    /// </remarks>
    public class ScriptManager
    {
        /// <summary>
        /// These namespaces are put in front of the wrapped script, so scripts can use their types
        /// without writing full names.
        /// </summary>
        private const string Usings = "using System; using System.Collections.Generic; using System.Drawing; using NiVE2.Drawing; " +
            "using NiVE2.Plugin.Interface; using NiVE2.Plugin.Property; using NiVE2.Plugin.Utils;";

        private IPropertyManager manager;
        private string compiledScript;
        private ScriptBase instance;
        private bool error;
        private Exception lastError;

        /// <summary>
        /// マネージャのスクリプトを扱うオブジェクトを作成します
        /// </summary>
        /// <param name="manager">プロパティのマネージャ</param>
        public ScriptManager(IPropertyManager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// コンパイルか実行でエラーが起きたかどうかを取得します
        /// </summary>
        public bool Error
        {
            get { return error; }
        }

        /// <summary>
        /// 最後に起きたエラーを取得します
        /// </summary>
        public Exception LastError
        {
            get { return lastError; }
        }

        /// <summary>
        /// マネージャのスクリプトをコンパイルし、エラーを消します
        /// </summary>
        public void Compile()
        {
            instance = null;
            error = false;
            lastError = null;
            // The text is stored even when it is empty, so Execute sees no change and does not
            // recompile on every call.
            compiledScript = manager.GetScript();
            // For an empty or whitespace-only script, instance stays null and Execute passes
            // values through.
            if (string.IsNullOrEmpty(compiledScript) || compiledScript.Trim().Length == 0)
            {
                return;
            }

            // Each compile gets a new class name, so classes from earlier compiles never collide.
            string name = AssemblyGenerator.GenerateName();
            StringBuilder source = new StringBuilder();
            source.AppendLine(Usings);
            source.AppendLine("public class " + name + " : NiVE2.CodeDom.PropertyScript.ScriptBase {");
            source.AppendLine("protected override void Main() {");
            source.AppendLine("#line 1 \"Script\"");
            source.AppendLine(compiledScript);
            source.AppendLine("#line default");
            source.AppendLine("} }");
            try
            {
                // The last reference is this assembly, which defines the ScriptBase that the
                // generated class derives from.
                Assembly assembly = AssemblyGenerator.Compile(source.ToString(),
                    new string[] { "System.dll", "System.Drawing.dll", typeof(ScriptManager).Assembly.Location });
                // When Project.SkipAssemblyCheck is set, CheckType is not called and any type can
                // be used.
                if (!Project.SkipAssemblyCheck)
                {
                    AssemblyGenerator.CheckType(assembly);
                }
                instance = (ScriptBase)AssemblyGenerator.GetObject(assembly, name);
            }
            catch (CompileException e)
            {
                error = true;
                // Only the first non-warning error is kept, as a ScriptException with a Token
                // built from its line and column.
                foreach (CompilerError c in e.Errors)
                {
                    if (!c.IsWarning)
                    {
                        lastError = new ScriptException(c.ErrorNumber + " " + c.ErrorText, new Token(c.Line, c.Column), e);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // Other failures, such as TypeRefuseException from CheckType, are stored as they
                // are.
                error = true;
                lastError = e;
            }
        }

        /// <summary>
        /// スクリプトを値に適用します (スクリプトが変わっていればコンパイルし直します)
        /// </summary>
        /// <param name="value">キーフレームから求めた値</param>
        /// <param name="time">時間</param>
        /// <returns>スクリプトが決めた値 (エラーのときとスクリプトがないときは value)</returns>
        public PropertyBase Execute(PropertyBase value, double time)
        {
            // The text comparison uses string equality, so an edited script is compiled again on
            // its next evaluation, and that also clears an earlier error.
            if (compiledScript != manager.GetScript())
            {
                Compile();
            }
            if (instance == null || error)
            {
                return value;
            }
            try
            {
                // The script works on value.Copy(), and value itself is what gets returned on
                // failure.
                PropertyBase result = instance.Execute(value.Copy(), time);
                // A script can set Value to null or to a different PropertyBase subclass, and
                // either case is rejected here.
                if (result == null || result.GetType() != value.GetType())
                {
                    throw new InvalidCastException("Value には " + value.GetType().Name + " を設定してください");
                }
                return result;
            }
            catch (Exception e)
            {
                // Setting error stops later calls from running the script until it is recompiled.
                error = true;
                lastError = new RuntimeException(e);
                return value;
            }
        }
    }
}
