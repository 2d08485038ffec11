/*
 * Declares a marker interface with a public concrete class, an abstract class, a class without a
 * parameterless constructor and an internal class. The test assembly is copied as plugin.dll into
 * a new temp folder, and PluginSearch must return only the public concrete class. Searching a
 * missing folder must create it and find nothing.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace syreMex.Tests
{
    public interface ISearchTarget { }

    public class FoundPlugin : ISearchTarget { }

    public abstract class AbstractPlugin : ISearchTarget { }

    public class PluginWithArgument : ISearchTarget
    {
        public PluginWithArgument(int value) { }
    }

    internal class HiddenPlugin : ISearchTarget { }

    public class PluginSearchTests
    {
        [Fact]
        public void SearchFindsPublicCreatableClassesOfTheInterfaceInTheFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "syreMexPlugins" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Copying this test assembly means the search sees exactly the classes declared above.
            File.Copy(typeof(FoundPlugin).Assembly.Location, Path.Combine(dir, "plugin.dll"));

            Type[] found = PluginSearch.Search(dir, typeof(ISearchTarget));

            Assert.Equal(new[] { "FoundPlugin" }, found.Select(t => t.Name).ToArray());
            // The assembly is looked up by file name without the .dll extension.
            Assert.NotNull(PluginSearch.SearchAssembly(dir, "plugin"));
        }

        [Fact]
        public void SearchCreatesAMissingFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "syreMexPlugins" + Guid.NewGuid().ToString("N"));

            Assert.Empty(PluginSearch.Search(dir, typeof(ISearchTarget)));
            Assert.True(Directory.Exists(dir));
        }
    }
}
