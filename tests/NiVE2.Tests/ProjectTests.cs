/*
 * Exercises the project model end to end with test plugins installed: plugin discovery, saving and
 * reloading through DataController, relinking missing media, layer parenting and ordering,
 * rendering, and the cases the serializer refuses. Each instance gets its own temp folder and
 * installs the plugins in its constructor, and Dispose removes both. The plugins collection keeps
 * these tests from running in parallel with others in that collection. Helpers register new inputs
 * with the project before layers use them, and read layer positions by transforming the origin
 * through a layer's matrix.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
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
    [Collection("plugins")]
    public class ProjectTests : IDisposable
    {
        /// <summary>
        /// A fresh folder for each test instance, so saved files and moved media from different
        /// tests never collide.
        /// </summary>
        private readonly string work = Path.Combine(Path.GetTempPath(), "nive2-" + Guid.NewGuid().ToString("N"));

        public ProjectTests()
        {
            Directory.CreateDirectory(work);
            TestProject.InstallPlugins();
        }

        public void Dispose()
        {
            TestProject.RemovePlugins();
            Directory.Delete(work, true);
        }

        private static CompositionInput AddComposition(Project project, string name)
        {
            var input = TestProject.AddComposition(project, name);
            project.Input.AddInput(input);
            return input;
        }

        private static ColorImageInput AddColor(Project project, Color color)
        {
            // A 4×2 solid image, initialized before it is registered with the project.
            var input = new ColorImageInput(color, new Size(4, 2));
            input.Initialize();
            project.Input.AddInput(input);
            return input;
        }

        private static IPropertyManager Manager(ILayerProperty layer, string name)
        {
            // Null when the layer has no manager with that name.
            return Array.Find(layer.GetLayerMaterialManager(), m => m.PropertyName == name);
        }

        private static void AssertOrigin(float x, float y, ILayerProperty layer, double time)
        {
            // Maps the layer's local origin into composition space at the given time; coordinates
            // are compared to three decimal places to absorb float rounding.
            var v = ((LayerProperty)layer).GetMatrix(time).Transform(new Vertex(0, 0, 0));
            Assert.Equal(x, v.X, 3);
            Assert.Equal(y, v.Y, 3);
        }

        [Fact]
        public void InitializeRegistersThePluginClassesOfTheDllsInThePluginsFolder()
        {
            // An unreadable DLL in the folder must be skipped without stopping Initialize from
            // registering the real plugins.
            File.WriteAllText(Path.Combine(TestProject.PluginDirectory, "broken.dll"), "not an assembly");
            Project.Initialize();

            Assert.Equal("テストレンダラ", Project.RendererInfo[typeof(TestRenderer).FullName].PluginName);
            Assert.Equal("テスト分類", Project.EffectInfo[typeof(TestEffect).FullName].Category);
            Assert.True(Project.InputPlugin.ContainsKey(typeof(TestFileInput).FullName));
            Assert.Equal("古い出力", Project.OutputInfo[typeof(TestObsoleteOutput).FullName].PluginName);
            // Only the obsolete output plugin is listed as obsolete, not the regular effect.
            Assert.True(Project.ObsoletePlugin.ContainsKey(typeof(TestObsoleteOutput).FullName));
            Assert.False(Project.ObsoletePlugin.ContainsKey(typeof(TestEffect).FullName));
            Assert.NotNull(Project.FindAssembly(typeof(TestEffect).Assembly.GetName()));

            // With the folder gone, a second Initialize must leave the registries empty, so it
            // rebuilds them instead of adding to them.
            Directory.Delete(TestProject.PluginDirectory, true);
            Project.Initialize();
            Assert.Equal(0, Project.EffectPlugin.Count + Project.RendererPlugin.Count + Project.InputPlugin.Count);
        }

        [Fact]
        public void ASavedProjectLoadsBackWithItsCompositionsLayersKeyFramesAndEffects()
        {
            var project = new Project();
            var red = AddColor(project, Color.Red);
            var inner = AddComposition(project, "Inner");
            var main = AddComposition(project, "Main").Composition;
            inner.Composition.AddNullObject();
            var image = main.AddLayer(red, "赤");
            image.ItemName = "背景";
            image.InPoint = 0.5;
            image.EnableAudio = false;
            // Linear keys at time 0 (1,2) and time 1 (5,6); after the reload, time 0.5 must
            // interpolate to (3,4).
            Manager(image, "位置").Add(new KeyFrame(0, new VertexProperty("位置", new Vertex(1, 2, 0)), PropertyInterpolationType.Linear));
            Manager(image, "位置").Add(new KeyFrame(1, new VertexProperty("位置", new Vertex(5, 6, 0)), PropertyInterpolationType.Linear));
            var effect = image.AddEffect(typeof(TestEffect));
            effect.ItemName = "明るく";
            effect.EnableEffect = false;
            effect.GetPropertyManager()[0].DefaultProperty = new VertexProperty("量", new Vertex(7, 0, 0));
            var nested = main.AddLayer(inner, "Inner");
            // The parent link and its set time of 0.25 must both survive the save.
            nested.Parent = image;
            nested.SetParentSetTime(0.25);

            var file = Path.Combine(work, "test.nvp2");
            // The work folder is passed as the project folder both here and to LoadData, so file
            // references resolve unchanged.
            DataController.SaveData(project.SaveData(work), file);
            Assert.Equal(DataController.NewestProjectDataVersion, DataController.GetDataVersion(file));
            var loaded = new Project();
            loaded.LoadData(DataController.LoadData(file), work);

            var compositions = loaded.GetComposition();
            Assert.Equal(new[] { "Inner", "Main" }, Array.ConvertAll(compositions, c => c.ItemName));
            Assert.Equal(TestProject.Setting("Main"), compositions[1].Setting);
            // Three inputs: the red color and the two composition inputs.
            Assert.Equal(3, loaded.Input.GetAllInputChild().Length);
            // The null object added to Inner comes back as a layer of the Empty special type.
            Assert.Equal(SpecialItemType.Empty, compositions[0].GetLayerProperty()[0].SpecialItemType);

            var layers = compositions[1].GetLayerProperty();
            // Layers are listed front first, so the nested layer, which was added later, comes
            // before the image.
            Assert.Equal(new[] { "Inner", "背景" }, Array.ConvertAll(layers, l => l.ItemName));
            // The nested layer's input must point at the reloaded Inner composition itself, not at
            // a copy.
            Assert.Same(compositions[0], ((CompositionInput)layers[0].Input).Composition);
            Assert.Same(layers[1], layers[0].Parent);
            Assert.Equal(0.25, layers[0].ParentMatrixSetTime);
            Assert.Equal(red.FileName, layers[1].Input.FileName);
            Assert.Equal(0.5, layers[1].InPoint);
            Assert.False(layers[1].EnableAudio);
            Assert.Equal(new VertexProperty("位置", new Vertex(3, 4, 0)), Manager(layers[1], "位置").GetProperty(0.5));

            var effects = layers[1].GetEffectProperty();
            Assert.Single(effects);
            Assert.Equal("テスト", effects[0].EffectBase.PluginName);
            Assert.Equal("明るく", effects[0].ItemName);
            Assert.False(effects[0].EnableEffect);
            Assert.Equal(new VertexProperty("量", new Vertex(7, 0, 0)), effects[0].GetPropertyManager()[0].DefaultProperty);
        }

        [Fact]
        public void MissingFilesAreFoundBesideTheProjectOrAskedForElseTheyBecomeUnknownInputs()
        {
            // Files a and b sit in the work folder and c in a media folder under the project
            // folder. Afterwards the project folder is moved to "copied", a is moved elsewhere and
            // b is deleted.
            var media = Path.Combine(work, "project", "media");
            Directory.CreateDirectory(media);
            string[] files = { Path.Combine(work, "a.txt"), Path.Combine(work, "b.txt"), Path.Combine(media, "c.txt") };
            var project = new Project();
            var main = AddComposition(project, "Main").Composition;
            foreach (var f in files)
            {
                File.WriteAllText(f, "");
                // Layers come back front first, so after this loop layers[0] is c, layers[1] is b
                // and layers[2] is a.
                main.AddLayer(project.Input.AddInput(f, typeof(TestFileInput))[0], Path.GetFileName(f));
            }
            var data = project.SaveData(Path.Combine(work, "project"));

            var moved = Path.Combine(work, "moved.txt");
            File.Move(files[0], moved);
            File.Delete(files[1]);
            Directory.Move(Path.Combine(work, "project"), Path.Combine(work, "copied"));
            var asked = new List<string>();
            var loaded = new Project();
            // Records each file the loader couldn't find and supplies a new path only for a.
            loaded.RequestFindFile += (s, e) =>
            {
                asked.Add(e.FileName);
                if (e.FileName == "a.txt")
                    e.FindFile = moved;
            };
            loaded.LoadData(data, Path.Combine(work, "copied"));

            asked.Sort();
            // c is never asked for, because it is found at the same place relative to the moved
            // project folder. Sorting keeps the check independent of the order of the questions.
            Assert.Equal(new[] { "a.txt", "b.txt" }, asked);
            var layers = loaded.GetComposition()[0].GetLayerProperty();
            Assert.Equal(Path.Combine(work, "copied", "media", "c.txt"), layers[0].Input.FileName);
            Assert.Equal(moved, layers[2].Input.FileName);
            // b had no answer, so it becomes an UnknownFileInput that keeps its plugin type name
            // and still reports video.
            var unknown = Assert.IsType<UnknownFileInput>(layers[1].Input);
            Assert.Equal(typeof(TestFileInput).FullName, unknown.PluginTypeName);
            Assert.True(unknown.HaveVideo);

            // アイテムウインドウが保存した識別情報で聞き直しても同じ素材が返る
            var saved = new InputData { FileName = files[1], PluginName = typeof(TestFileInput).FullName };
            // The old path of b returns the placeholder, and the old path of a returns the
            // relinked input.
            Assert.Same(unknown, loaded.GetInput(saved, 0, true, false, false));
            saved.FileName = files[0];
            Assert.Same(layers[2].Input, loaded.GetInput(saved, 0, true, false, false));
        }

        [Fact]
        public void ParentingKeepsTheChildInPlaceAtTheSetTimeAndRefusesLoops()
        {
            var project = new Project();
            var composition = AddComposition(project, "Main").Composition;
            var red = AddColor(project, Color.Red);
            var parent = composition.AddLayer(red, "親");
            var child = composition.AddLayer(red, "子");
            // The parent moves linearly from (0,0) at time 0 to (20,10) at time 2, so it is at
            // (10,5) at time 1, and it is rotated by 90.
            Manager(parent, "位置").Add(new KeyFrame(0, new VertexProperty("位置", new Vertex(0, 0, 0)), PropertyInterpolationType.Linear));
            Manager(parent, "位置").Add(new KeyFrame(2, new VertexProperty("位置", new Vertex(20, 10, 0)), PropertyInterpolationType.Linear));
            Manager(parent, "Z回転").DefaultProperty = new RadianProperty("Z回転", 90);
            // Before parenting, the child's origin is at (2,2) at time 1.
            AssertOrigin(2, 2, child, 1);

            child.Parent = parent;
            child.SetParentSetTime(1);

            // Parented at time 1, the child stays where it was then. By time 2 the parent has
            // moved a further (10,5), which carries the child from (2,2) to (12,7).
            AssertOrigin(2, 2, child, 1);
            AssertOrigin(12, 7, child, 2);
            Assert.False(child.CheckParent(parent));
            Assert.False(parent.CheckParent(parent));
            Assert.True(parent.CheckParent(child));
            Assert.Same(child, Assert.Single(parent.GetChildren()));

            // Removing the parent layer clears the child's link.
            composition.RemoveLayer(parent);
            Assert.Null(child.Parent);
        }

        [Fact]
        public void LayersAreOrderedFrontFirstPastedCopiesKeepTheirParentsAndACompositionCannotNestItself()
        {
            var project = new Project();
            var outer = AddComposition(project, "Outer");
            var inner = AddComposition(project, "Inner");
            var red = AddColor(project, Color.Red);
            var back = outer.Composition.AddLayer(red, "奥");
            var nested = outer.Composition.AddLayer(inner, "Inner");
            var front = outer.Composition.AddLayer(red, "手前");
            front.Parent = back;

            // Outer already contains Inner, so nesting Outer inside Inner would form a cycle; that
            // and nesting Outer inside itself both return null.
            Assert.Null(inner.Composition.AddLayer(outer, "Outer"));
            Assert.Null(outer.Composition.AddLayer(outer, "Outer"));
            // Added as back, nested, front, the list reads front first.
            Assert.Equal(new[] { front, nested, back }, outer.Composition.GetLayerProperty());

            // TurnChange moves back to index 0, the front of the list.
            outer.Composition.TurnChange(back, 0);
            Assert.Equal(new[] { back, front, nested }, outer.Composition.GetLayerProperty());
            outer.Composition.RemoveLayer(front);
            outer.Composition.AddLayer(front);
            // Removing front and adding it back returns it to the place it had before.
            Assert.Equal(new[] { back, front, nested }, outer.Composition.GetLayerProperty());

            // 親子をまとめて複製すると複製どうし、子だけなら元の親につながる
            var pair = outer.Composition.CopyLayer(new[] { back, front });
            // Raising each copied Turn by 3 checks that pasting keeps the copies' Turn values,
            // which are 3 and 4.
            foreach (var d in pair)
                d.Turn += 3;
            var copies = outer.Composition.PasteLayer(pair);
            Assert.Same(copies[0], copies[1].Parent);
            Assert.Equal(new[] { 3, 4 }, Array.ConvertAll(copies, l => l.Turn));
            // When only the child is copied, the copy stays linked to the original back layer and
            // gets a new ItemCode.
            var single = outer.Composition.PasteLayer(outer.Composition.CopyLayer(new[] { front }));
            Assert.Same(back, single[0].Parent);
            Assert.NotEqual(front.ItemCode, single[0].ItemCode);
        }

        [Fact]
        public void RenderingPassesVisibleLayersBackToFrontWithEffectsAndScalesUpAReducedResolution()
        {
            var project = new Project();
            var composition = AddComposition(project, "Main").Composition;
            var hidden = composition.AddLayer(AddColor(project, Color.Lime), "非表示");
            var late = composition.AddLayer(AddColor(project, Color.Blue), "後");
            var back = composition.AddLayer(AddColor(project, Color.White), "奥");
            var front = composition.AddLayer(AddColor(project, Color.FromArgb(255, 200, 0, 10)), "手前");
            // hidden has video disabled and late starts at 3, so at time 1 only back and front
            // reach the renderer, back first.
            hidden.EnableVideo = false;
            late.Position = 3;
            front.AddEffect(typeof(TestEffect)).GetPropertyManager()[0].DefaultProperty = new VertexProperty("量", new Vertex(5, 0, 0));
            // Renders at half resolution, yet the image is still 8 pixels wide, so the result is
            // scaled back up.
            composition.ResolutionRate = 0.5;
            TestRenderer.Calls.Clear();

            using (var image = composition.RenderingImage(1))
            {
                Assert.Equal(new ILayer[] { (ILayer)back, (ILayer)front }, TestRenderer.Calls[0]);
                Assert.Equal(8, image.Width);
                var data = image.GetData();
                // First pixel in B, G, R, A order: the front color (200,0,10), but with blue at 15
                // instead of 10 after TestEffect with amount 5.
                Assert.Equal(new byte[] { 15, 0, 200, 255 }, new[] { data[0], data[1], data[2], data[3] });
                // The next pixel's blue matches, as it should when one reduced pixel is scaled up
                // to cover two.
                Assert.Equal(data[0], data[4]);
                // The final byte, the last pixel's alpha, is 0, so that pixel is transparent.
                Assert.Equal(0, data[data.Length - 1]);
            }
        }

        [Fact]
        public void SerializedArraysOfANewerVersionOrOfTypesNoProjectHoldsAndFilesThatAreNoProjectAreRefused()
        {
            // Tagged one version past the newest, so the array is refused before it is
            // deserialized.
            var bytes = DataController.SerializeArray(new object[] { "x" }, DataController.NewestProjectDataVersion + 1);
            Assert.Null(DataController.DeserializeArray(bytes));
            Assert.Equal(new object[] { "x" }, DataController.DeserializeArray(DataController.SerializeArray(new object[] { "x" }, 1)));
            // The binder doesn't allow StringBuilder, so the array comes back as null.
            Assert.Null(DataController.DeserializeArray(DataController.SerializeArray(new object[] { new System.Text.StringBuilder("x") }, 1)));

            var file = Path.Combine(work, "other.nvp2");
            // Three bytes are shorter than the 8-byte header, so both the version query and
            // LoadData refuse the file.
            File.WriteAllText(file, "NVP");
            Assert.Equal(-1, DataController.GetDataVersion(file));
            Assert.Null(DataController.LoadData(file));
        }
    }
}
