/*
 * Hosts one tab per open composition, each holding a TimelinePanel, plus at most one render-queue
 * tab. Panel and render-queue events are raised again from this window, so callers subscribe here
 * once, while a panel's history requests go to OnHistoryRequest. Each method that opens, closes or
 * selects a tab raises TabSelected afterwards. The enabled state is remembered so panels created
 * later match it, and the open compositions can be saved as item codes and reopened.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NiVE2.Core;
using NiVE2.Data.UI;

namespace NiVE2
{
    /// <summary>
    /// タイムラインウィンドウ: 開いたコンポジションごとのタブ (<see cref="TimelinePanel"/>) とレンダーキューのタブ
    /// </summary>
    class TimelineWindow : MdiChildForm
    {
        private TabControl tabControl1;

        /// <summary>
        /// A non-null renderQueueTab means the render-queue tab exists; renderQueue is set with it
        /// and cleared with it in RemoveRenderQueueTab.
        /// </summary>
        private TabPage renderQueueTab;
        private RenderQueue renderQueue;
        /// <summary>
        /// Remembered so tabs opened while the window is disabled start disabled too.
        /// </summary>
        private bool controlEnabled = true;

        /// <summary>選択しているタブが変わったときに発生します</summary>
        public event EventHandler TabSelected;
        /// <summary>プロパティが編集中に変わったときに発生します</summary>
        public event EventHandler RealtimePropertyChange;
        /// <summary>選択しているレイヤーが変わったときに発生します</summary>
        public event EventHandler SelectLayerChange;
        /// <summary>レンダーキューがレンダリングを始めたときに発生します</summary>
        public event EventHandler StartRendering;
        /// <summary>レンダーキューのレンダリングが終わったときに発生します</summary>
        public event EventHandler EndRendering;
        /// <summary>レイヤーのプリコンポーズを要求するときに発生します</summary>
        public event EventHandler<HaveValueEventArgs<KeyValuePair<ILayerProperty[], ICompositionProperty>>> PrecomposeRequest;
        /// <summary>レイヤーのソースの入れ替えを要求するときに発生します</summary>
        public event EventHandler<HaveValueEventArgs<ILayerProperty[]>> ItemChangeRequest;

        public TimelineWindow()
        {
            InitializeComponent();
            Size = new Size(920, 270);
            Initialize();
        }

        private void InitializeComponent()
        {
            this.tabControl1 = new TabControl();
            this.SuspendLayout();
            this.tabControl1.Dock = DockStyle.Fill;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndexChanged += new EventHandler(this.tabControl1_SelectedIndexChanged);
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Name = "TimelineWindow";
            this.Text = "タイムライン";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 選択しているタブのコンポジション (レンダーキューのタブかタブがない場合は null) を取得します
        /// </summary>
        public ICompositionControl SelectComposition
        {
            get
            {
                // GetPanel gives null for the render-queue tab or when no tab is selected, so both
                // cases return null.
                TimelinePanel panel = GetPanel(tabControl1.SelectedTab);
                return panel == null ? null : panel.Collection;
            }
        }

        /// <summary>
        /// レンダーキューのタブを選択している場合はレンダーキューを取得します
        /// </summary>
        public RenderQueue SelectRenderQueue
        {
            // The null check keeps a tab control with no selection from matching an absent
            // render-queue tab.
            get { return renderQueueTab != null && tabControl1.SelectedTab == renderQueueTab ? renderQueue : null; }
        }

        /// <summary>
        /// レンダーキューのタブがあるかどうかを取得します
        /// </summary>
        public bool AddedRenderQueueTab
        {
            get { return renderQueueTab != null; }
        }

        private static TimelinePanel GetPanel(TabPage page)
        {
            // Only the first control on a page is checked; the 'as' cast yields null unless it is
            // a TimelinePanel.
            return page == null || page.Controls.Count == 0 ? null : page.Controls[0] as TimelinePanel;
        }

        private TabPage FindTab(ICompositionProperty composition)
        {
            // Compares compositions by reference and returns the first matching tab, or null if
            // none.
            foreach (TabPage page in tabControl1.TabPages)
            {
                TimelinePanel panel = GetPanel(page);
                if (panel != null && panel.Composition == composition)
                {
                    return page;
                }
            }
            return null;
        }

        /// <summary>
        /// タブを取り除きます
        /// </summary>
        /// <remarks>
        /// Mono では選択中のタブを取り除くと次に選ばれたタブの中身が表示されないため、先に隣のタブを選んでおきます。
        /// </remarks>
        private void RemoveTab(TabPage page)
        {
            int index = tabControl1.TabPages.IndexOf(page);
            // Selects a neighbour before removal: of three tabs, removing selected index 0 first
            // selects 1, and removing index 2 selects 1. With one tab, nothing is preselected.
            if (tabControl1.SelectedTab == page && tabControl1.TabPages.Count > 1)
            {
                tabControl1.SelectedIndex = index > 0 ? index - 1 : 1;
            }
            tabControl1.TabPages.Remove(page);
        }

        private void OnTabSelected()
        {
            if (TabSelected != null)
            {
                TabSelected(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// コンポジションのタブを開いて選択します (開いている場合は選択だけします)
        /// </summary>
        public void AddCompositionTab(ICompositionProperty composition)
        {
            // Reusing an existing tab keeps one tab per composition; either way the tab is
            // selected and TabSelected raised.
            TabPage page = FindTab(composition);
            if (page == null)
            {
                TimelinePanel panel = new TimelinePanel(composition);
                panel.Dock = DockStyle.Fill;
                // Takes the remembered state so a panel created while the window is disabled stays
                // disabled.
                panel.Enabled = controlEnabled;
                // Each handler reads this window's event when the panel raises it, so subscribers
                // added later still get it; the sender stays the panel.
                panel.RealtimePropertyChange += (sender, e) => { if (RealtimePropertyChange != null) RealtimePropertyChange(sender, e); };
                panel.SelectLayerChange += (sender, e) => { if (SelectLayerChange != null) SelectLayerChange(sender, e); };
                panel.PrecomposeRequest += (sender, e) => { if (PrecomposeRequest != null) PrecomposeRequest(sender, e); };
                panel.ItemChangeRequest += (sender, e) => { if (ItemChangeRequest != null) ItemChangeRequest(sender, e); };
                panel.HistoryRequest += (sender, e) => OnHistoryRequest(sender, e);
                // The title is the composition's name when opened; CompositionNameRefresh updates
                // it after a rename.
                page = new TabPage(composition.ItemName);
                page.Controls.Add(panel);
                tabControl1.TabPages.Add(page);
            }
            tabControl1.SelectedTab = page;
            OnTabSelected();
        }

        /// <summary>
        /// コンポジションのタブを閉じます
        /// </summary>
        public void RemoveCompositionTab(ICompositionProperty composition)
        {
            TabPage page = FindTab(composition);
            if (page != null)
            {
                // Removing before Dispose lets RemoveTab move the selection away first; nothing is
                // raised when the composition has no tab.
                RemoveTab(page);
                page.Dispose();
                OnTabSelected();
            }
        }

        /// <summary>
        /// すべてのタブを閉じます (レンダーキューは破棄しません)
        /// </summary>
        public void ClearTab()
        {
            // The render-queue tab goes first so its RenderQueue is detached and not disposed with
            // the other pages.
            RemoveRenderQueueTab();
            // Pages are copied out because Clear only removes them; each is then disposed with its
            // panel.
            TabPage[] pages = new TabPage[tabControl1.TabPages.Count];
            ((System.Collections.ICollection)tabControl1.TabPages).CopyTo(pages, 0);
            ActiveControl = tabControl1; // Mono: フォーカスのあるタブを取り除くと TabControl.OnEnter が消えたタブを読みに行くため、先にフォーカスを外す
            tabControl1.TabPages.Clear();
            foreach (TabPage page in pages)
            {
                page.Dispose();
            }
            OnTabSelected();
        }

        /// <summary>
        /// タブとレンダーキューに表示しているコンポジションの名前を更新します
        /// </summary>
        public void CompositionNameRefresh()
        {
            foreach (TabPage page in tabControl1.TabPages)
            {
                TimelinePanel panel = GetPanel(page);
                // Only titles that differ are reassigned.
                if (panel != null && page.Text != panel.Composition.ItemName)
                {
                    page.Text = panel.Composition.ItemName;
                }
            }
            if (renderQueue != null)
            {
                renderQueue.RefreshQueue();
            }
        }

        /// <summary>
        /// コンポジションのレイヤーの表示を作り直します
        /// </summary>
        public void RefreshCompositionControl(ICompositionProperty composition)
        {
            // FindTab returns null when the composition is not open, and GetPanel turns that into
            // null, so the call is ignored.
            TimelinePanel panel = GetPanel(FindTab(composition));
            if (panel != null)
            {
                panel.Collection.RefreshControl();
            }
        }

        /// <summary>
        /// レンダーキューのタブを開いて選択します (開いている場合は選択だけします)
        /// </summary>
        /// <param name="project">書き出すコンポジションのあるプロジェクト</param>
        /// <param name="queue">レンダーキュー</param>
        /// <param name="owner">レンダーキューのダイアログの親ウィンドウ (IntPtr.Zero の場合はそのまま)</param>
        public void AddRenderQueueTab(Project project, RenderQueue queue, IntPtr owner)
        {
            // The given queue is attached only the first time; later calls keep the attached queue
            // and just update its project and owner.
            if (renderQueueTab == null)
            {
                renderQueue = queue;
                renderQueue.Dock = DockStyle.Fill;
                renderQueue.StartRendering += renderQueue_StartRendering;
                renderQueue.EndRendering += renderQueue_EndRendering;
                renderQueueTab = new TabPage("レンダーキュー");
                renderQueueTab.Controls.Add(renderQueue);
                tabControl1.TabPages.Add(renderQueueTab);
            }
            // The project is set on every call, even when the tab already existed.
            renderQueue.Project = project;
            if (owner != IntPtr.Zero)
            {
                // A zero handle keeps the previous dialog owner.
                renderQueue.DialogOwner = Control.FromHandle(owner);
            }
            renderQueue.RefreshQueue();
            tabControl1.SelectedTab = renderQueueTab;
            OnTabSelected();
        }

        /// <summary>
        /// レンダーキューのタブを閉じます (レンダーキューは破棄しません)
        /// </summary>
        public void RemoveRenderQueueTab()
        {
            if (renderQueueTab != null)
            {
                TabPage page = renderQueueTab;
                // The field is cleared and the handlers removed first, so the queue no longer
                // raises this window's rendering events.
                renderQueueTab = null;
                renderQueue.StartRendering -= renderQueue_StartRendering;
                renderQueue.EndRendering -= renderQueue_EndRendering;
                // The queue is taken out before the page is disposed so it survives and can be
                // attached again later.
                page.Controls.Remove(renderQueue);
                renderQueue = null;
                RemoveTab(page);
                page.Dispose();
                OnTabSelected();
            }
        }

        /// <summary>
        /// レンダリングを中止します
        /// </summary>
        public void AbortRendering()
        {
            // Does nothing when no render queue is attached.
            if (renderQueue != null)
            {
                renderQueue.AbortRendering();
            }
        }

        public override void DisableControl()
        {
            SetControlEnabled(false);
        }

        public override void EnableControl()
        {
            SetControlEnabled(true);
        }

        private void SetControlEnabled(bool enabled)
        {
            // Stored first so panels created later by AddCompositionTab follow it.
            controlEnabled = enabled;
            foreach (TabPage page in tabControl1.TabPages)
            {
                TimelinePanel panel = GetPanel(page);
                if (panel != null)
                {
                    panel.Enabled = enabled;
                }
            }
        }

        /// <summary>
        /// プロジェクトと一緒に保存する、開いているタブを取得します
        /// </summary>
        public TimelineUIData SaveUIData()
        {
            // Codes are saved in tab order and the render-queue tab is skipped; Selected is -1
            // when no composition tab is selected.
            List<int> codes = new List<int>();
            foreach (TabPage page in tabControl1.TabPages)
            {
                TimelinePanel panel = GetPanel(page);
                if (panel != null)
                {
                    codes.Add(panel.Composition.ItemCode);
                }
            }
            TimelineUIData data = new TimelineUIData();
            data.Compositions = codes.ToArray();
            ICompositionControl selected = SelectComposition;
            data.Selected = selected == null ? -1 : selected.Composition.ItemCode;
            return data;
        }

        /// <summary>
        /// 保存されていたタブを開きます
        /// </summary>
        /// <param name="data">保存されていた状態 (<see cref="TimelineUIData"/>)</param>
        /// <param name="compositions">プロジェクトのコンポジション</param>
        public void LoadUIData(object data, ICompositionProperty[] compositions)
        {
            TimelineUIData ui = data as TimelineUIData;
            // Any other object, or a missing code list, is ignored and the current tabs are left
            // as they are.
            if (ui == null || ui.Compositions == null)
            {
                return;
            }
            ICompositionProperty selected = null;
            foreach (int code in ui.Compositions)
            {
                // Codes with no matching composition in the given array are skipped.
                ICompositionProperty composition = Array.Find(compositions, x => x.ItemCode == code);
                if (composition != null)
                {
                    AddCompositionTab(composition);
                    if (code == ui.Selected)
                    {
                        selected = composition;
                    }
                }
            }
            // Each AddCompositionTab selects its tab, so the last one opened ends up selected;
            // reselecting the saved one fixes that. For codes 3, 5 and 7 with Selected 5, three
            // tabs open and then 5 is selected.
            if (selected != null)
            {
                AddCompositionTab(selected);
            }
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnTabSelected();
        }

        private void renderQueue_StartRendering(object sender, EventArgs e)
        {
            if (StartRendering != null)
            {
                // Raised again with this window as the sender, unlike the forwarded panel events.
                StartRendering(this, e);
            }
        }

        private void renderQueue_EndRendering(object sender, EventArgs e)
        {
            if (EndRendering != null)
            {
                EndRendering(this, e);
            }
        }
    }
}
