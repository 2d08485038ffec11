/*
 * Supplies plug-in classes for the project and timeline tests, plus TestProject, which copies the
 * test assembly into the plugins folder under the application base directory and calls
 * Project.Initialize so the classes below are registered. TestRenderer records every layer list it
 * receives in a static list and copies the front layer's pixels into the frame, and TestEffect
 * changes the first byte of every pixel by its amount. The remaining classes provide an addable
 * property set, an obsolete output and a file input whose loading only needs the file to exist.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using NiVE2.Core;
using NiVE2.Core.Input;
using NiVE2.Drawing;
using NiVE2.Plugin.Controls;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Property;
using NiVE2.Plugin.Utils;

namespace NiVE2.Tests
{
    // Plug-ins for the project tests: the tests copy this assembly into the plugins folder for Project.Initialize().

    internal static class TestProject
    {
        internal static readonly string PluginDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins");

        /// <summary>Puts this assembly into the plugins folder beside the test host and registers its plug-ins, as the program does at start-up.</summary>
        internal static void InstallPlugins()
        {
            Directory.CreateDirectory(PluginDirectory);
            // Overwriting lets each test install again over a copy left by an earlier test.
            File.Copy(typeof(TestProject).Assembly.Location, Path.Combine(PluginDirectory, "TestPlugins.dll"), true);
            Project.Initialize();
        }

        internal static void RemovePlugins()
        {
            // The folder may already be gone, because one project test deletes it itself.
            if (Directory.Exists(PluginDirectory))
                Directory.Delete(PluginDirectory, true);
        }

        /// <summary>An 8x6, 10 fps, 4 second composition drawn by <see cref="TestRenderer"/>.</summary>
        internal static CompositionSetting Setting(string name)
        {
            return new CompositionSetting { Name = name, Size = new Size(8, 6), FrameRate = 10, Length = 4, Renderer = typeof(TestRenderer).FullName };
        }

        /// <summary>
        /// Creates the composition through the project with TestRenderer and the named setting, and
        /// returns its input.
        /// </summary>
        internal static CompositionInput AddComposition(Project project, string name)
        {
            return (CompositionInput)project.AddComposition(typeof(TestRenderer), Setting(name));
        }
    }

    public class TestRenderer : RendererBase
    {
        /// <summary>
        /// This list is static and is not cleared in this class, so it collects calls from every
        /// render in the process; tests clear it before use.
        /// </summary>
        public static readonly List<ILayer[]> Calls = new List<ILayer[]>();

        public override string PluginName { get { return "テストレンダラ"; } }
        public override LayerSwitch GetSupport() { return new LayerSwitch(); }

        public override void Rendering(NBitmap image, IComposition composition, ILayer[] layers, double time, RendererSetting setting)
        {
            // The array the caller passed is stored as is, in the back-to-front order that the
            // project test checks.
            Calls.Add(layers);
            // 最も手前のレイヤーの画像を左上に写す
            if (layers.Length > 0)
            {
                // The front layer's image is disposed after its bytes are copied, and only as many
                // bytes as the smaller buffer holds are copied.
                using (var top = layers[layers.Length - 1].GetImage(time))
                    Buffer.BlockCopy(top.GetData(), 0, image.GetData(), 0, Math.Min(top.GetData().Length, image.GetData().Length));
            }
        }
    }

    public class TestEffect : EffectBase
    {
        public override string PluginName { get { return "テスト"; } }
        public override string Category { get { return "テスト分類"; } }
        public override PropertyBase[] GetDefaultProperty() { return new PropertyBase[] { new VertexProperty("量", new Vertex(0, 0, 0)) }; }
        public override PropertyEditControlBase[] GetControl() { return new PropertyEditControlBase[] { new VertexPropertyEditControl(new VertexProperty("量", new Vertex(0, 0, 0))) }; }

        public override NBitmap ProcessingImage(NBitmap image, PropertyBase[] property)
        {
            var data = image.GetData();
            // Steps of 4 bytes touch only the first byte of each pixel, which the render test
            // reads as blue.
            for (int i = 0; i < data.Length; i += 4)
                data[i] = (byte)(data[i] + ((VertexProperty)property[0]).VertexValue.X);
            // The image is changed in place and then returned.
            return image;
        }
    }

    // 追加できるプロパティ: 位置を 1 つ持つ「点」のセットを並べる
    public class TestAddableEffect : EffectBase
    {
        /// <summary>
        /// Static; it holds the property list of the last processed image.
        /// </summary>
        public static PropertyBase[] Points;

        public override string PluginName { get { return "点の並び"; } }
        public override string Category { get { return "テスト分類"; } }
        public override PropertyBase[] GetDefaultProperty() { return new PropertyBase[] { new TestPoints() }; }
        public override PropertyEditControlBase[] GetControl() { return new PropertyEditControlBase[] { new AddablePropertyEditControl(new TestPoints()) }; }

        public override NBitmap ProcessingImage(NBitmap image, PropertyBase[] property)
        {
            Points = ((AddablePropertyBase)property[0]).Properties;
            return image;
        }
    }

    [Serializable]
    public class TestPoints : AddablePropertyBase
    {
        public TestPoints() : base("点") { }
        public override Type[] PropertyTypes { get { return new[] { typeof(TestPoint) }; } }
        public override string[] PropertyPreset { get { return new[] { "横", "縦" }; } }
        /// <summary>
        /// Ignores the requested type and always makes a point at the origin.
        /// </summary>
        public override PropertySetBase CreateProperty(Type type) { return new TestPoint(new Vertex(0, 0, 0)); }
        public override PropertySetBase[] GetPropertyPreset(string name)
        {
            // Each preset gives two points, the origin and a point 10 away: along x for 横, and
            // along y for any other name.
            return new[] { new TestPoint(new Vertex(0, 0, 0)), name == "横" ? new TestPoint(new Vertex(10, 0, 0)) : new TestPoint(new Vertex(0, 10, 0)) };
        }
        public override PropertyInterpolationType SupportInterpolationType { get { return PropertyInterpolationType.None; } }
        public override PropertyBase Copy() { return new TestPoints(); }
        /// <summary>
        /// Any two TestPoints are equal and share the hash code 0, which keeps Equals and
        /// GetHashCode consistent.
        /// </summary>
        public override bool Equals(object obj) { return obj is TestPoints; }
        public override int GetHashCode() { return 0; }
    }

    [Serializable]
    public class TestPoint : PropertySetBase
    {
        private readonly PropertyBase[] properties;

        /// <summary>
        /// Holds one vertex property named 位置, which is read back through Position.
        /// </summary>
        public TestPoint(Vertex position) : base("点") { properties = new PropertyBase[] { new VertexProperty("位置", position) }; }
        public Vertex Position { get { return ((VertexProperty)properties[0]).VertexValue; } }
        public override PropertyBase[] Properties { get { return properties; } }
        public override PropertyEditControlBase[] GetControl() { return new PropertyEditControlBase[] { new VertexPropertyEditControl((VertexProperty)properties[0]) }; }
        public override PropertyInterpolationType SupportInterpolationType { get { return PropertyInterpolationType.None; } }
        public override PropertyBase Copy() { return new TestPoint(Position); }
        /// <summary>
        /// Equality and the hash code both follow that single property.
        /// </summary>
        public override bool Equals(object obj) { return obj is TestPoint && properties[0].Equals(((TestPoint)obj).properties[0]); }
        public override int GetHashCode() { return properties[0].GetHashCode(); }
    }

    /// <summary>
    /// Because of Obsolete, Project.Initialize also lists this output in ObsoletePlugin, as the
    /// project test checks.
    /// </summary>
    [Obsolete]
    public class TestObsoleteOutput : OutputBase
    {
        public override string PluginName { get { return "古い出力"; } }
        public override string DefaultExtension { get { return ".old"; } }
        /// <summary>
        /// Opening always fails, so nothing can be written through this output.
        /// </summary>
        public override bool Open(string fileName, Size size, double frameRate) { return false; }
        public override void WriteFrame(NBitmap image) { }
    }

    public class TestFileInput : InputChild
    {
        public override string PluginName { get { return "テスト入力"; } }
        public override string CorrespondingType { get { return "*.txt|*.txt"; } }
        public override string MediaName { get { return Path.GetFileName(FileName); } }
        public override bool HaveVideo { get { return true; } }
        public override bool HaveAudio { get { return false; } }
        public override bool IsImage { get { return false; } }
        /// <summary>
        /// Reports a 2x2 video of 3 seconds at 10 fps without audio, whatever the file holds.
        /// </summary>
        public override Size Size { get { return new Size(2, 2); } }
        public override double FrameRate { get { return 10; } }
        public override double Length { get { return 3; } }
        public override NBitmap GetFrame(double time) { return new NBitmap(2, 2); }
        public override byte[] GetAudio(double time, double length) { return null; }
        /// <summary>
        /// Loading succeeds only when the file exists; the missing-file test relies on this to turn
        /// deleted files into unknown inputs.
        /// </summary>
        protected override bool Load(string fileName) { return File.Exists(fileName); }
    }
}
