/*
 * Builds a project with three compositions, opens their tabs in a TimelineWindow, closes one and
 * reselects the first, then saves the tab state. The saved state goes through a DataController
 * serialize/deserialize round trip at the newest UI data version. It is then loaded into a fresh
 * window, which must show the same selected composition and tab order.
 */
using NiVE2.Core;
using NiVE2.Core.Input;
using NiVE2.Data;
using NiVE2.Data.UI;
using Xunit;

namespace NiVE2.Tests
{
    [Collection("plugins")]
    public class TimelineWindowTests
    {
        private static ICompositionProperty Add(Project project, string name)
        {
            return TestProject.AddComposition(project, name).Composition;
        }

        [Fact]
        public void ASavedProjectReopensItsCompositionTabsWithTheSelectedOne()
        {
            var project = new Project();
            var a = Add(project, "a");
            var b = Add(project, "b");
            var c = Add(project, "c");
            var ui = new UIData();
            using (var timeline = new TimelineWindow())
            {
                timeline.AddCompositionTab(a);
                timeline.AddCompositionTab(b);
                timeline.AddCompositionTab(c);
                timeline.RemoveCompositionTab(c);
                // Opening a composition that already has a tab reselects that tab and does not add
                // a second one, so the expected saved list below is just a then b.
                timeline.AddCompositionTab(a);
                ui.Composition = timeline.SaveUIData();
            }
            var loaded = (UIData)DataController.Deserialize(DataController.Serialize(ui, DataController.NewestUIDataVersion));
            using (var timeline = new TimelineWindow())
            {
                // The project's compositions are passed in so that the saved item codes can be
                // matched back to composition objects.
                timeline.LoadUIData(loaded.Composition, project.GetComposition());
                Assert.Same(a, timeline.SelectComposition.Composition);
                Assert.Equal(new[] { a.ItemCode, b.ItemCode }, timeline.SaveUIData().Compositions);
            }
            project.Dispose();
        }
    }
}
