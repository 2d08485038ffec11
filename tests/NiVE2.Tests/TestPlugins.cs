using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using NiVE2.Core;
using NiVE2.Drawing;
using NiVE2.Plugin.Controls;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Property;
using NiVE2.Plugin.Utils;

namespace NiVE2.Tests
{
    // Plug-ins for the project tests: the tests copy this assembly into the plugins folder for Project.Initialize().

    public class TestRenderer : RendererBase
    {
        public static readonly List<ILayer[]> Calls = new List<ILayer[]>();

        public override string PluginName { get { return "テストレンダラ"; } }
        public override LayerSwitch GetSupport() { return new LayerSwitch(); }

        public override void Rendering(NBitmap image, IComposition composition, ILayer[] layers, double time, RendererSetting setting)
        {
            Calls.Add(layers);
            // 最も手前のレイヤーの画像を左上に写す
            if (layers.Length > 0)
            {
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
            for (int i = 0; i < data.Length; i += 4)
                data[i] = (byte)(data[i] + ((VertexProperty)property[0]).VertexValue.X);
            return image;
        }
    }

    [Obsolete]
    public class TestObsoleteOutput : OutputBase
    {
        public override string PluginName { get { return "古い出力"; } }
        public override string DefaultExtension { get { return ".old"; } }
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
        public override Size Size { get { return new Size(2, 2); } }
        public override double FrameRate { get { return 10; } }
        public override double Length { get { return 3; } }
        public override NBitmap GetFrame(double time) { return new NBitmap(2, 2); }
        public override byte[] GetAudio(double time, double length) { return null; }
        protected override bool Load(string fileName) { return File.Exists(fileName); }
    }
}
