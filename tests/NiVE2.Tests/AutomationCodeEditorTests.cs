/*
 * Drives AutomationCodeEditor the way a user would: it sets the main and method code, shows the
 * form, clicks button1, and then checks either the compiled automation or the error the editor
 * shows. The tests share the assembly output directory, so they run in the CodeDom collection.
 * Each instance clears that directory afterwards and deletes it if it didn't exist before.
 */
using System;
using System.IO;
using System.Windows.Forms;
using NiVE2.CodeDom;
using NiVE2.CodeDom.Automation;
using Xunit;

namespace NiVE2.Tests
{
    /// <summary>The automation editor compiles its code into AutomationCode's template (Mono's mcs) for Form1 to run.</summary>
    [Collection("CodeDom")]
    public class AutomationCodeEditorTests : IDisposable
    {
        private readonly string dir = AssemblyGenerator.GetAssemblyPath();
        private readonly bool existed;

        public AutomationCodeEditorTests()
        {
            // Recorded so that Dispose only deletes the directory if a test created it.
            existed = Directory.Exists(dir);
        }

        public void Dispose()
        {
            if (!Directory.Exists(dir)) return;
            AssemblyGenerator.DirectoryClear(dir);
            if (!existed) Directory.Delete(dir, true);
        }

        private static AutomationCodeEditor Run(string main, string method)
        {
            var editor = new AutomationCodeEditor();
            editor.SetCode(new AutomationCode { MainCode = main, MethodCode = method });
            // Shown first, since PerformClick does nothing on a button that can't be selected, and
            // a button on a hidden form can't be.
            editor.Show();
            ((Button)editor.Controls["button1"]).PerformClick();
            return editor;
        }

        [Fact]
        public void CompilesTheCodeIntoAnAutomationThatRunsItsMainCodeWithinItsTimeLimit()
        {
            // The main code throws with the method code's return value as its message, so the
            // assertion proves both parts were compiled together and run.
            using (var editor = Run("throw new ArgumentException(Text());", "string Text() { return \"ran\"; }"))
            {
                Assert.Equal(DialogResult.OK, editor.DialogResult);
                var automation = (IAutomation)AssemblyGenerator.GetObject(editor.Assembly, editor.AssemblyName);
                Assert.Equal("ran", Assert.Throws<ArgumentException>(() => automation.Execute(null)).Message);
            }
            // code running past its time limit (here shortened through the template's timer) is stopped
            using (var editor = Run("timer.Interval = 50; for (DateTime end = DateTime.Now.AddSeconds(5); DateTime.Now < end; ) { }", ""))
            {
                var automation = (IAutomation)AssemblyGenerator.GetObject(editor.Assembly, editor.AssemblyName);
                Assert.Throws<CodeTimeoutException>(() => automation.Execute(null));
            }
        }

        [Fact]
        public void StaysOpenWithTheCauseWhenTheCodeUsesAnUntrustedAssembly()
        {
            using (var editor = Run("System.Windows.Forms.Application.DoEvents();", ""))
            {
                // Compilation is refused: the dialog doesn't close with OK, no assembly is kept,
                // and the reason appears in the error box.
                Assert.NotEqual(DialogResult.OK, editor.DialogResult);
                Assert.Null(editor.Assembly);
                Assert.Contains("信頼済みでない", editor.Controls["errorBox"].Text);
            }
        }
    }
}
