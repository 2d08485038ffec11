/*
 * Holds a list of RenderQueueObject entries and shows each one's composition, file, frame count
 * and state in a ListView. Render collects the waiting entries that still belong to the project
 * and totals their frames. It then renders them one by one on a background thread. Every UI change
 * from that thread is sent back to the UI thread with BeginInvoke. Finish ends a run only for the
 * thread that is currently recorded, so a stale or aborted run cannot reset a newer one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using NiVE2.Core;

namespace NiVE2
{
    /// <summary>
    /// レンダーキュー: 書き出しを待つコンポジションの一覧 (タイムラインウィンドウのタブに表示します)
    /// </summary>
    /// <remarks>
    /// 「レンダリング」で、待機中の書き出しを順に、別のスレッドでそれぞれの出力プラグインに書き出します。
    /// プロジェクトから削除されたコンポジションの書き出しはスキップします。
    /// </remarks>
    class RenderQueue : UserControl
    {
        private ListView listView1;
        private ProgressBar progressBar1;
        private Label label1;
        private Button button1;

        private List<RenderQueueObject> queue = new List<RenderQueueObject>();
        private Project project;
        /// <summary>
        /// Non-null exactly while a run is active. Rendering, Finish and Dispose all use this
        /// field.
        /// </summary>
        private Thread thread;
        /// <summary>
        /// Frames completed in the current run. It is changed only on the UI thread through
        /// BeginInvoke.
        /// </summary>
        private int renderedFrames;
        /// <summary>
        /// Entry being rendered now. RefreshQueue shows it as rendering, whatever its State says.
        /// </summary>
        private RenderQueueObject current;

        /// <summary>
        /// レンダリングを始めたときに発生します
        /// </summary>
        public event EventHandler StartRendering;

        /// <summary>
        /// レンダリングが終わった (または中止した) ときに発生します
        /// </summary>
        public event EventHandler EndRendering;

        public RenderQueue()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.listView1 = new ListView();
            this.progressBar1 = new ProgressBar();
            this.label1 = new Label();
            this.button1 = new Button();
            this.SuspendLayout();
            this.listView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.listView1.Columns.Add("コンポジション", 160);
            this.listView1.Columns.Add("出力ファイル", 320);
            this.listView1.Columns.Add("フレーム", 70);
            this.listView1.Columns.Add("状態", 90);
            this.listView1.FullRowSelect = true;
            this.listView1.HideSelection = false;
            this.listView1.Location = new Point(3, 3);
            this.listView1.Size = new Size(594, 160);
            this.listView1.View = View.Details;
            this.listView1.DoubleClick += new EventHandler(this.listView1_DoubleClick);
            this.progressBar1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.progressBar1.Location = new Point(3, 170);
            this.progressBar1.Size = new Size(410, 23);
            this.label1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.label1.Location = new Point(419, 175);
            this.label1.Size = new Size(90, 16);
            this.button1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button1.Location = new Point(515, 170);
            this.button1.Size = new Size(82, 23);
            this.button1.Text = "レンダリング";
            this.button1.Click += new EventHandler(this.button1_Click);
            this.Controls.AddRange(new Control[] { this.listView1, this.progressBar1, this.label1, this.button1 });
            this.Name = "RenderQueue";
            this.Size = new Size(600, 196);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 書き出しを取得します
        /// </summary>
        public RenderQueueObject this[int index]
        {
            get { return queue[index]; }
        }

        /// <summary>
        /// 書き出しの数を取得します
        /// </summary>
        public int Count
        {
            get { return queue.Count; }
        }

        /// <summary>
        /// 書き出すコンポジションのあるプロジェクトを取得または設定します
        /// </summary>
        public Project Project
        {
            get { return project; }
            set { project = value; }
        }

        /// <summary>
        /// 出力ファイルを選ぶダイアログの親ウィンドウを取得または設定します (null の場合はこのコントロール)
        /// </summary>
        public IWin32Window DialogOwner { get; set; }

        /// <summary>
        /// レンダリング中かどうかを取得します
        /// </summary>
        public bool Rendering
        {
            get { return thread != null; }
        }

        /// <summary>
        /// 書き出しを追加します
        /// </summary>
        public void Add(RenderQueueObject obj)
        {
            queue.Add(obj);
            RefreshQueue();
        }

        /// <summary>
        /// 選択している書き出しを削除します (レンダリング中は何もしません)
        /// </summary>
        public void DeleteRenderObject()
        {
            if (Rendering)
            {
                return;
            }
            // Removes selected rows from the highest index down, so the indices still to be
            // removed keep pointing at the same entries.
            for (int i = listView1.SelectedIndices.Count - 1; i >= 0; i--)
            {
                queue.RemoveAt(listView1.SelectedIndices[i]);
            }
            RefreshQueue();
        }

        /// <summary>
        /// 一覧の表示を更新します
        /// </summary>
        public void RefreshQueue()
        {
            listView1.BeginUpdate();
            listView1.Items.Clear();
            foreach (RenderQueueObject obj in queue)
            {
                // The current entry takes priority. After that, Waiting, Skip and Error have their
                // own labels, and any other state is shown as finished.
                string state = obj == current ? "レンダリング中" : obj.State == RenderQueueState.Waiting ? "待機" :
                    obj.State == RenderQueueState.Skip ? "スキップ" : obj.State == RenderQueueState.Error ? "エラー" : "完了";
                listView1.Items.Add(new ListViewItem(new string[] { obj.Composition.ItemName, obj.FileName, obj.FrameCount.ToString(), state }));
            }
            listView1.EndUpdate();
        }

        /// <summary>
        /// 待機中の書き出しのレンダリングを始めます
        /// </summary>
        public void Render()
        {
            if (Rendering)
            {
                return;
            }
            List<RenderQueueObject> waiting = new List<RenderQueueObject>();
            int frames = 0;
            foreach (RenderQueueObject obj in queue)
            {
                if (obj.State != RenderQueueState.Waiting)
                {
                    continue;
                }
                // Waiting entries whose composition is no longer in the project are marked Skip
                // and left out of the run. With no project set, nothing is skipped.
                if (project != null && Array.IndexOf(project.GetComposition(), obj.Composition) < 0)
                {
                    obj.State = RenderQueueState.Skip;
                    continue;
                }
                waiting.Add(obj);
                frames += obj.FrameCount;
            }
            RefreshQueue();
            // If nothing is left to render, the list is refreshed but no thread starts and
            // StartRendering is not raised.
            if (waiting.Count == 0)
            {
                return;
            }
            renderedFrames = 0;
            // A maximum of at least 1 keeps the progress bar valid when every waiting entry has
            // zero frames. The label still shows the real total.
            progressBar1.Maximum = Math.Max(frames, 1);
            progressBar1.Value = 0;
            label1.Text = "0 / " + frames.ToString();
            button1.Enabled = false;
            if (StartRendering != null)
            {
                StartRendering(this, EventArgs.Empty);
            }
            // Background thread, so it does not keep the process alive. The field is set before
            // Start, so Rendering is already true when the thread begins.
            Thread t = new Thread(() => RenderAll(waiting));
            t.IsBackground = true;
            thread = t;
            t.Start();
        }

        /// <summary>
        /// レンダリングを中止します (書き出し中のものは待機に戻ります)
        /// </summary>
        public void AbortRendering()
        {
            Thread t = thread;
            if (t != null)
            {
                t.Abort();
                t.Join();
                // Calls Finish directly because an aborted thread never queues its own Finish.
                Finish(t);
            }
        }

        private void RenderAll(List<RenderQueueObject> waiting)
        {
            // Captured so that the final Finish can check that this run is still the current one.
            Thread t = Thread.CurrentThread;
            foreach (RenderQueueObject obj in waiting)
            {
                // Local copy captured by the lambdas below, so each queued UI update sees its own
                // entry.
                RenderQueueObject o = obj;
                BeginInvoke(new MethodInvoker(() => { current = o; RefreshQueue(); }));
                try
                {
                    o.Rendering();
                }
                catch (ThreadAbortException)
                {
                    // An abort ends the whole run instead of being recorded as an error on the
                    // entry.
                    throw;
                }
                catch (Exception)
                {
                    o.State = RenderQueueState.Error;
                }
                BeginInvoke(new MethodInvoker(() =>
                {
                    renderedFrames += o.FrameCount;
                    // Clamped so that progress never exceeds the maximum, which can be 1 while the
                    // real total is 0.
                    progressBar1.Value = Math.Min(renderedFrames, progressBar1.Maximum);
                    label1.Text = renderedFrames.ToString() + " / " + progressBar1.Maximum.ToString();
                }));
            }
            BeginInvoke(new MethodInvoker(() => Finish(t)));
        }

        private void Finish(Thread t)
        {
            // Does nothing when thread has already been cleared or replaced, for example when a
            // queued Finish runs after AbortRendering or Dispose.
            if (thread != t)
            {
                return;
            }
            thread = null;
            current = null;
            button1.Enabled = true;
            RefreshQueue();
            if (EndRendering != null)
            {
                EndRendering(this, EventArgs.Empty);
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Render();
        }

        private void listView1_DoubleClick(object sender, EventArgs e)
        {
            if (Rendering || listView1.SelectedIndices.Count == 0)
            {
                return;
            }
            RenderQueueObject obj = queue[listView1.SelectedIndices[0]];
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.FileName = obj.FileName;
                // The filter's description and pattern are both "*" followed by the entry's
                // default extension.
                dialog.Filter = "*" + obj.DefaultExtension + "|*" + obj.DefaultExtension;
                if (dialog.ShowDialog(DialogOwner ?? this) == DialogResult.OK)
                {
                    obj.FileName = dialog.FileName;
                    // Choosing a new file puts the entry back to Waiting, so finished, failed or
                    // skipped entries render again on the next run.
                    obj.State = RenderQueueState.Waiting;
                    RefreshQueue();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && thread != null)
            {
                Thread t = thread;
                // The field is cleared before the abort, so a Finish that is still queued will not
                // touch a control that is being disposed.
                thread = null;
                t.Abort();
                t.Join();
            }
            base.Dispose(disposing);
        }
    }
}
