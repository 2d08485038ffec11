/*
 * Builds a composition with a red input, opens a timeline panel on it, and collects every history
 * entry the panel raises. Timeline edits are checked against a summary of layer order and control
 * count. Their entries are then undone and redone step by step. A second test checks that the
 * entries still act on the composition once the panel is disposed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using NiVE2.Core;
using NiVE2.Core.Input;
using NiVE2.Utils.History;
using Xunit;

namespace NiVE2.Tests
{
    [Collection("plugins")]
    public class LayerCollectionTests : IDisposable
    {
        private readonly List<IHistory> history = new List<IHistory>();
        private readonly ICompositionProperty composition;
        private readonly ColorImageInput red;
        private readonly TimelinePanel panel;

        public LayerCollectionTests()
        {
            TestProject.InstallPlugins();

            var project = new Project();
            composition = TestProject.AddComposition(project, "comp").Composition;
            red = new ColorImageInput(Color.Red, new Size(4, 2));
            red.Initialize();
            project.Input.AddInput(red);

            // TimelineWindow のタブと同じく、コンポジションのタイムラインがレイヤーの一覧を持つ
            panel = new TimelinePanel(composition);
            panel.HistoryRequest += (s, e) => history.Add(e.History);
        }

        public void Dispose()
        {
            panel.Dispose();
            TestProject.RemovePlugins();
        }

        // 並び順のレイヤーの番号と、一覧に並んだレイヤーのコントロールの数 (どのレイヤーにもコントロールがある)
        private string State()
        {
            // Lists the layer codes in composition order, each looked up through its control.
            var codes = composition.GetLayerProperty().Select(l => panel.Collection.FindLayer(l.ItemCode).Layer.ItemCode.ToString()).ToArray();
            var list = panel.Collection.Controls.OfType<TurnChangeablePanel>().Single();
            // Single throws unless the panel holds exactly one TurnChangeablePanel list.
            return string.Join(",", codes) + " controls:" + list.Controls.Count;
        }

        [Fact]
        public void LayersAddedCutCopiedAndPastedInTheTimelineAreUndoneAndRedoneThroughItsHistory()
        {
            ICompositionControl timeline = panel.Collection;
            var states = new List<string> { State() };

            timeline.AddLayer(red, "赤");
            ILayerProperty added = composition.GetLayerProperty()[0];
            states.Add(State());
            // Pasting a copy of the selected layer makes two layers.
            timeline.Paste(timeline.Copy());
            states.Add(State());
            // 追加したレイヤーは選択されたままなので、切り取られるのはそれ
            CopyData cut = timeline.Cut();
            states.Add(State());
            timeline.Paste(cut);
            states.Add(State());

            Assert.Equal(2, composition.Count);
            // Both remaining layers came from pastes, so the first added layer is gone even though
            // two layers remain.
            Assert.DoesNotContain(added, composition.GetLayerProperty());
            Assert.Equal(states.Count - 1, history.Count);
            // Undoing entry i restores summary i, and redoing it gives summary i + 1.
            for (int i = history.Count - 1; i >= 0; i--)
            {
                history[i].Undo();
                Assert.Equal(states[i], State());
            }
            for (int i = 0; i < history.Count; i++)
            {
                history[i].Redo();
                Assert.Equal(states[i + 1], State());
            }
        }

        [Fact]
        public void TheHistoryStillChangesTheCompositionAfterItsTimelineIsClosed()
        {
            panel.Collection.AddLayer(red, "赤");
            panel.Dispose();
            // Closing the panel removes its collection from the lookup, yet the entry recorded by
            // AddLayer still removes the layer and restores it.
            Assert.Null(LayerCollection.GetCollection(composition.ItemCode));

            history[0].Undo();
            Assert.Equal(0, composition.Count);
            history[0].Redo();
            Assert.Equal(1, composition.Count);
        }
    }
}
