/*
 * Connects an AutomationManager to a project holding a composition and a red image input, then
 * applies a chain of automation edits and records a layer summary after each one. Every edit must
 * raise exactly one history entry. The entries are then undone newest first, each returning the
 * summary to the one before it. They are then redone oldest first, bringing back each later
 * summary in turn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using NiVE2.CodeDom.Automation;
using NiVE2.Core;
using NiVE2.Core.Input;
using NiVE2.Drawing;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Property;
using NiVE2.Utils.History;
using Xunit;

namespace NiVE2.Tests
{
    // plugins フォルダを作り直すので、同じフォルダを使う ProjectTests と並行させない
    [Collection("plugins")]
    public class AutomationManagerTests : IDisposable
    {
        public AutomationManagerTests()
        {
            TestProject.InstallPlugins();
        }

        public void Dispose()
        {
            TestProject.RemovePlugins();
        }

        // レイヤーごとに「イン-アウト 位置のキーフレーム数 1秒の位置 エフェクト数」(並び順によらない)
        private static string State(ICompositionProperty composition)
        {
            var layers = new List<string>();
            foreach (ILayerProperty l in composition.GetLayerProperty())
            {
                IPropertyManager position = Array.Find(l.GetLayerMaterialManager(), x => x.PropertyName == "位置");
                // Records the position key count, the position value at 1 s and the effect count
                // for each layer; sorting the strings afterwards makes the summary independent of
                // layer order.
                layers.Add(l.InPoint + "-" + l.OutPoint + " keys:" + position.Count + " @1:(" + position.GetProperty(1.0) + ") effects:" + l.Count);
            }
            layers.Sort();
            return string.Join(" | ", layers.ToArray());
        }

        [Fact]
        public void EditsChangeTheModelAndTheirHistoryEntriesUndoAndRedoThem()
        {
            var project = new Project();
            var composition = TestProject.AddComposition(project, "comp");
            project.Input.AddInput(composition);
            var red = new ColorImageInput(Color.Red, new Size(4, 2));
            red.Initialize();
            project.Input.AddInput(red);

            // Form1 と同じようにつなぐ: 履歴は受け取って貯め、入力はアイテムウィンドウに残っている
            var manager = new AutomationManager();
            manager.Project = project;
            var history = new List<IHistory>();
            manager.HistoryRequest += (s, e) => history.Add(e.History);
            manager.InputRemoveCheck += (s, e) => e.Result = false;
            IAutomationManager m = manager;
            var states = new List<string> { State(composition.Composition) };

            ILayer layer = m.AddLayer(m.GetComposition()[0], red, "赤");
            states.Add(State(composition.Composition));
            m.ChangeMakeKeyFrame(layer, "位置", true);
            states.Add(State(composition.Composition));
            m.SetProperty(layer, new VertexProperty("位置", new Vertex(1, 2, 0)), 1.0);
            states.Add(State(composition.Composition));
            // Splits at 2.5 s. The layer spanned 0-4, so the final summary shows 0-2.5 and 2.5-4,
            // each keeping both position keys and the value (1, 2, 0) at 1 s.
            ILayer second = m.DivideLayer(layer, 2.5);
            states.Add(State(composition.Composition));
            // アウト点より後ろでは分けない
            Assert.Empty(m.DivideLayer(new ILayer[] { layer }, 3.0));
            // The refused split still counts as a step: there are nine summaries against eight
            // history entries, and this entry's undo and redo leave the layers unchanged.
            states.Add(State(composition.Composition));
            // 親を設定した時間は、最初の適用でもやり直しと同じ
            m.ChangeParent(second, layer, 1.0);
            Assert.Equal(1.0, ((ILayerProperty)second).ParentMatrixSetTime);
            states.Add(State(composition.Composition));
            IEffect effect = m.AddEffect(layer, typeof(TestEffect));
            states.Add(State(composition.Composition));
            // The copied effect goes onto the second layer, which gives each layer one effect.
            m.PasteEffect(second, m.CopyEffect(effect));
            states.Add(State(composition.Composition));

            Assert.Equal("0-2.5 keys:2 @1:(1, 2, 0) effects:1 | 2.5-4 keys:2 @1:(1, 2, 0) effects:1", states[states.Count - 1]);
            Assert.Equal(states.Count - 1, history.Count);
            // Undoing entry i must restore summary i, the state before that edit; redoing it must
            // give summary i + 1.
            for (int i = history.Count - 1; i >= 0; i--)
            {
                history[i].Undo();
                Assert.Equal(states[i], State(composition.Composition));
            }
            for (int i = 0; i < history.Count; i++)
            {
                history[i].Redo();
                Assert.Equal(states[i + 1], State(composition.Composition));
            }
        }
    }
}
