/*
 * Compiles expressions and property scripts for a red 4×2 layer in a composition, and checks where
 * the layer's point (2, 1, 0) lands. The constructor turns on the global expression switch and the
 * layer's expression. Dispose turns the switch back off and clears the compiled assemblies,
 * deleting their folder only if the test made it. With no working expression the point lands at x
 * 4; in these tests it lands on the position's x, so a position of (15, 0, 0) gives 15.
 */
using System;
using System.Drawing;
using System.IO;
using NiVE2.CodeDom;
using NiVE2.CodeDom.Expression;
using NiVE2.CodeDom.PropertyScript;
using NiVE2.Core;
using NiVE2.Core.Input;
using NiVE2.Data;
using NiVE2.Drawing;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Property;
using NiVE2.Plugin.Utils;
using Xunit;

namespace NiVE2.Tests
{
    /// <summary>Expressions and property scripts compiled with the real CodeDom (Mono's mcs) into StartupPath/Assembly.</summary>
    [Collection("CodeDom")]
    public class ExpressionTests : IDisposable
    {
        private readonly string dir = AssemblyGenerator.GetAssemblyPath();
        private readonly bool existed;
        private readonly ILayerProperty layer;

        public ExpressionTests()
        {
            existed = Directory.Exists(dir);
            var project = new Project();
            var composition = TestProject.AddComposition(project, "Main").Composition;
            var red = new ColorImageInput(Color.Red, new Size(4, 2));
            red.Initialize();
            project.Input.AddInput(red);
            layer = composition.AddLayer(red, "赤");
            layer.EnableLayerExpression = true;
            // This switch is static, so Dispose resets it; the CodeDom collection keeps these
            // tests from running alongside the editor tests.
            Project.EnableExpression = true;
        }

        public void Dispose()
        {
            Project.EnableExpression = false;
            if (!Directory.Exists(dir)) return;
            AssemblyGenerator.DirectoryClear(dir);
            if (!existed) Directory.Delete(dir, true);
        }

        private static float X(ILayerProperty layer, double time)
        {
            return ((LayerProperty)layer).GetMatrix(time).Transform(new Vertex(2, 1, 0)).X;
        }

        /// <summary>
        /// The tests read Error and Exception right after this call, so loading with true leaves
        /// the expression either compiled or failed.
        /// </summary>
        private Expression Typed(string main, string method = "", string reference = "")
        {
            Expression e = layer.LayerMaterialExpression;
            e.LoadData(new ExpressionData(main, method, "", reference), true);
            return e;
        }

        [Fact]
        public void AnExpressionMovesTheLayerAtATimeAndGoesWithItsCopy()
        {
            Typed("SetProperty(new VertexProperty(\"位置\", new Vertex((float)(Time * 10), 0, 0)));");
            Assert.False(layer.LayerMaterialExpression.Error);
            // At 1.5 s the expression sets x to 15.
            Assert.Equal(15, X(layer, 1.5), 3);

            // Copying and pasting the layer carries the expression with it: 0.5 s gives 5, and
            // disabling the expression restores the default 4.
            var pasted = layer.CompositionProperty.PasteLayer(layer.CompositionProperty.CopyLayer(new[] { layer }))[0];
            Assert.Equal(5, X(pasted, 0.5), 3);
            pasted.EnableLayerExpression = false;
            Assert.Equal(4, X(pasted, 0.5), 3);
        }

        [Theory]
        [InlineData("System.Windows.Forms.MessageBox.Show(\"!\");", "", RefuseCause.UntrustedAssembly, "System.Windows.Forms.MessageBox")]
        [InlineData("", "class W : System.Windows.Forms.Form { }", RefuseCause.InconsistentInheritance, "System.Windows.Forms.Form")]
        public void CodeUsingATypeOfAnUntrustedAssemblyIsRefusedWithItsCause(string main, string method, RefuseCause cause, string type)
        {
            Expression e = Typed(main, method, "System.Windows.Forms.dll");
            var refused = Assert.IsType<TypeRefuseException>(e.Exception).Type;
            Assert.Equal(cause, refused.Cause);
            Assert.Equal(type, refused.Type.FullName);
            // Only the untrusted-assembly refusal names a method, the one holding the main code;
            // the inheritance refusal names none. Either way the layer keeps x 4.
            Assert.Equal(cause == RefuseCause.UntrustedAssembly ? "Main" : null, refused.Method?.Name);
            Assert.Equal(4, X(layer, 1), 3);
        }

        [Fact]
        public void CodeThatDoesNotCompileIsReportedWhereItFails()
        {
            Expression e = Typed("int a = 1;\r\n  b = 2;");
            Assert.True(e.Error);
            // The undeclared b is on the main code's second line, and the message reports that
            // line.
            Assert.Contains("MainCode(2,", Assert.IsType<CompileException>(e.Exception).Message);
        }

        [Fact]
        public void AnExpressionThatThrowsIsLeftOutUntilItIsCompiledAgain()
        {
            Expression e = Typed("if (Time > 1) SetProperty(new RadianProperty(\"位置\", 1)); else SetProperty(new VertexProperty(\"位置\", new Vertex(1, 0, 0)));");
            // At 0.5 s the else branch sets x to 1. At 2 s a RadianProperty is set on the
            // position; the resulting ArgumentException is kept wrapped, and the layer falls back
            // to 4.
            Assert.Equal(1, X(layer, 0.5), 3);
            Assert.Equal(4, X(layer, 2), 3);
            Assert.IsType<ArgumentException>(Assert.IsType<ExpressionException>(e.Exception).InnerException);
            // The failed expression stays out of use even at a time that worked before, until
            // Compile runs it again.
            Assert.Equal(4, X(layer, 0.5), 3);

            e.Compile();
            Assert.Equal(1, X(layer, 0.5), 3);
        }

        [Fact]
        public void APropertyScriptSetsTheValueAtATimeAndReportsItsErrors()
        {
            IPropertyManager position = Array.Find(layer.GetLayerMaterialManager(), m => m.PropertyName == "位置");
            position.SetScript("Value = new VertexProperty(Value.PropertyName, new Vertex((float)Time, 0, 0));");
            // At 2 s the script sets (2, 0, 0).
            Assert.Equal(new VertexProperty("位置", new Vertex(2, 0, 0)), position.GetProperty(2));

            position.SetScript("Value = null;");
            // A null Value falls back to the default position (4, 3, 0), and the cast failure is
            // recorded as the last error.
            Assert.Equal(new VertexProperty("位置", new Vertex(4, 3, 0)), position.GetProperty(2));
            Assert.IsType<InvalidCastException>(Assert.IsType<RuntimeException>(position.ScriptManager.LastError).InnerException);

            position.SetScript("\r\nValue = ;");
            position.ScriptManager.Compile();
            Assert.True(position.ScriptManager.Error);
            Assert.Equal(2, ((ScriptException)position.ScriptManager.LastError).Token.Line);
        }
    }
}
