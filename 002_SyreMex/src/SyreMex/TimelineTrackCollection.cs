/*
 * Holds a project's stack of timeline tracks as a WinForms control, draws the frame ruler above
 * them, and routes mouse, key and scroll input to the tracks. Tracks live in the tracks list,
 * where each track's index must equal its Turn value. Adding, pasting, cutting, removing,
 * reordering or swapping media changes that list, rebuilds the panel with TrackReLayout, refreshes
 * each track's parent list and raises HistoryRequest with undo and redo actions built by
 * HistoryFactory. The selection is keyed by Turn, so RefreshSelect rebuilds it whenever Turn
 * values shift. GetImage and GetAudio build one frame by preloading properties, evaluating
 * expressions, applying them, and then rendering images or mixing 16-bit stereo audio.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Windows.Forms;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Interface;
using syreMex.History;
using syreMex.Expression;
using syreMex.Dialog;

namespace syreMex
{
    //Historyはタイムラインに追加・削除・移動
    //Undo場合も
    class TimelineTrackCollection : UserControl
    {
        #region 構築用

        /// <summary>
        /// Selected tracks, keyed by the Turn each had when it was added. The keys are not updated
        /// when a Turn changes, so RefreshSelect clears the list and re-adds every entry under its
        /// current Turn. The move code reads entries by position with GetValue and IndexOfValue.
        /// </summary>
        IndexSortedList<int, TimelineTrack> selected;
        /// <summary>
        /// Display order of the tracks. AddTimeline, RemoveTimeline and ChangeTimeline index this
        /// list by Turn, so every change to a Turn value is followed by a sort on Turn or by an
        /// explicit insert or remove that keeps index and Turn equal.
        /// </summary>
        List<TimelineTrack> tracks = new List<TimelineTrack>();
        /// <summary>
        /// Renderer kind last chosen by SetRenderer. It is passed to every new TimelineTrack and
        /// stamped into CopyData, and Paste skips data copied under a different kind.
        /// </summary>
        SelectedRenderer renderType;
        /// <summary>
        /// Stays null until SetRenderer runs. GetImage and RendererSetting check for null, but
        /// GetRendererSetting, SetRendererSetting and RenderSizeChange call it directly, so they
        /// need SetRenderer to have run first.
        /// </summary>
        IRenderer render;

        IHost host;

        /// <summary>
        /// Timeline length in frames. CursorPosition and ChangeFrameNoImage accept only values from
        /// 0 to max - 1.
        /// </summary>
        int max;
        /// <summary>
        /// Frames per ruler cell. Scroll bar values count cells, so a frame is a cell times scale:
        /// with scale 5, scroll value 20 means frame 100.
        /// </summary>
        int scale = 1;
        /// <summary>
        /// Cursor frame. It is pushed to every track as CursorPoint and drawn on the ruler as a
        /// translucent cell.
        /// </summary>
        int cursorPosition = 0;

        /// <summary>
        /// Y coordinate, in the track's own space, where a track drag began. The drag distance from
        /// it divided by the track height gives the number of rows to move.
        /// </summary>
        int clickPoint;
        /// <summary>
        /// True from a MouseDown on a track until its MouseUp; track_MouseMove reorders tracks only
        /// while it is set.
        /// </summary>
        bool move;
        /// <summary>
        /// True while the left button is held on the ruler, so that mouse moves drag the cursor and
        /// auto-scroll.
        /// </summary>
        bool click;
        /// <summary>
        /// Ctrl state mirrored to every track; track_Enter passes it to SetSelected so a Ctrl click
        /// toggles membership instead of replacing the selection.
        /// </summary>
        bool ctrl;
        /// <summary>
        /// Set once a drag or menu move has reordered tracks. Before MouseUp records history it is
        /// reset and re-derived by comparing Turns with the snapshot in turn.
        /// </summary>
        bool changed;
        /// <summary>
        /// Snapshot of each track's Turn taken before a move starts. It is keyed by track reference
        /// and becomes the undo side of the Timeline_TrackMove history entry.
        /// </summary>
        Dictionary<TimelineTrack, int> turn = new Dictionary<TimelineTrack, int>();

        /// <summary>
        /// When true, tracks whose Shy flag is set are left out of the panel and the selection, and
        /// drag, height and layout code skips over them.
        /// </summary>
        bool shy = false;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer container when disposing is true, then lets the base control
        /// dispose its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナ生成コード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// このメソッドの内容をコード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.hScrollBar1 = new System.Windows.Forms.HScrollBar();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.カーソルの位置まで移動MToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1 = new System.Windows.Forms.Panel();
            this.scaleBar1 = new syreMex.ScaleBar();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // hScrollBar1
            // 
            this.hScrollBar1.Location = new System.Drawing.Point(147, 100);
            this.hScrollBar1.Maximum = 1008;
            this.hScrollBar1.Name = "hScrollBar1";
            this.hScrollBar1.Size = new System.Drawing.Size(495, 17);
            this.hScrollBar1.TabIndex = 0;
            this.hScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar1_Scroll);
            // 
            // splitContainer1
            // 
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.label2);
            this.splitContainer1.Panel1.Controls.Add(this.label3);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.label1);
            this.splitContainer1.Size = new System.Drawing.Size(642, 20);
            this.splitContainer1.SplitterDistance = 241;
            this.splitContainer1.TabIndex = 2;
            this.splitContainer1.KeyUp += new System.Windows.Forms.KeyEventHandler(this._KeyUp);
            this.splitContainer1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer1_SplitterMoved);
            this.splitContainer1.KeyDown += new System.Windows.Forms.KeyEventHandler(this._KeyDown);
            // 
            // label2
            // 
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(221, 16);
            this.label2.TabIndex = 0;
            this.label2.Text = "アイテム名";
            // 
            // label3
            // 
            this.label3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label3.Dock = System.Windows.Forms.DockStyle.Right;
            this.label3.Image = global::syreMex.Properties.Resources.sh3;
            this.label3.Location = new System.Drawing.Point(221, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(16, 16);
            this.label3.TabIndex = 1;
            this.label3.Click += new System.EventHandler(this.label3_Click);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.White;
            this.label1.ContextMenuStrip = this.contextMenuStrip1;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(393, 16);
            this.label1.TabIndex = 0;
            this.label1.Paint += new System.Windows.Forms.PaintEventHandler(this.label1_Paint);
            this.label1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.label1_MouseMove);
            this.label1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.label1_MouseDown);
            this.label1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.label1_MouseUp);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.カーソルの位置まで移動MToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(203, 26);
            // 
            // カーソルの位置まで移動MToolStripMenuItem
            // 
            this.カーソルの位置まで移動MToolStripMenuItem.Name = "カーソルの位置まで移動MToolStripMenuItem";
            this.カーソルの位置まで移動MToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.カーソルの位置まで移動MToolStripMenuItem.Text = "カーソルの位置まで移動(&M)";
            this.カーソルの位置まで移動MToolStripMenuItem.Click += new System.EventHandler(this.カーソルの位置まで移動MToolStripMenuItem_Click);
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.Location = new System.Drawing.Point(0, 20);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(642, 80);
            this.panel1.TabIndex = 3;
            this.panel1.ClientSizeChanged += new System.EventHandler(this.panel1_ClientSizeChanged);
            // 
            // scaleBar1
            // 
            this.scaleBar1.Location = new System.Drawing.Point(0, 100);
            this.scaleBar1.Name = "scaleBar1";
            this.scaleBar1.ReduceScale = 1;
            this.scaleBar1.Size = new System.Drawing.Size(147, 17);
            this.scaleBar1.TabIndex = 4;
            this.scaleBar1.KeyUp += new System.Windows.Forms.KeyEventHandler(this._KeyUp);
            this.scaleBar1.ScaleChange += new System.EventHandler(this.scaleBar1_ScaleChange);
            this.scaleBar1.KeyDown += new System.Windows.Forms.KeyEventHandler(this._KeyDown);
            // 
            // TimelineTrackCollection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.hScrollBar1);
            this.Controls.Add(this.scaleBar1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.splitContainer1);
            this.DoubleBuffered = true;
            this.Name = "TimelineTrackCollection";
            this.Size = new System.Drawing.Size(642, 117);
            this.ClientSizeChanged += new System.EventHandler(this.TimelineTrackCollection_ClientSizeChanged);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Its Value and Maximum count ruler cells, not frames; Position multiplies by scale to
        /// turn cells into frames.
        /// </summary>
        private System.Windows.Forms.HScrollBar hScrollBar1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// The ruler strip. label1_Paint draws it, and its mouse handlers move the cursor.
        /// </summary>
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem カーソルの位置まで移動MToolStripMenuItem;
        /// <summary>
        /// Zoom control. Its ScaleChange event sets TimelineScale from ReduceScale.
        /// </summary>
        private ScaleBar scaleBar1;
        /// <summary>
        /// Button that toggles shy mode; label3_Click swaps its icon.
        /// </summary>
        private System.Windows.Forms.Label label3;

        #endregion

        #region 初期化

        /// <summary>
        /// InitializeComponent must run first so that hScrollBar1 exists before its maximum is
        /// read.
        /// </summary>
        public TimelineTrackCollection()
        {
            this.InitializeComponent();
            // Derives max from the designer maximum: 1008 - 8 gives 1000, and the MaxLength setter
            // then writes 1000 / 1 + 8 = 1008 back. No tracks exist yet, so nothing is pushed to
            // them.
            this.SetMaximumProperty();
            this.selected = new IndexSortedList<int, TimelineTrack>();
            // The list can ask for a refresh; that rebuilds it with RefreshSelect so its keys
            // match the current Turns.
            this.selected.RequestRefresh += new EventHandler(selected_RequestRefresh);
        }

        #endregion

        #region イベント

        #region HistoryRequest

        /// <summary>
        /// Raised with undo and redo entries from HistoryFactory. Requests from tracks and from the
        /// renderer are forwarded through it with their own sender.
        /// </summary>
        public event EventHandler<HistoryEventArgs> HistoryRequest;

        #endregion

        /// <summary>
        /// タイムライン上のカーソルが移動したときに呼び出されます。
        /// </summary>
        public event EventHandler<FrameChangeEventArgs> ChangeFrame;

        /// <summary>
        /// RAMチェックボタンのRAMが必要なフレームデータにチェックを入れます。
        /// </summary>
        public event EventHandler<CheckRamEventArgs> CheckRamRequest;

        /// <summary>
        /// メディアの入れ替えや追加時に呼び出されます。
        /// </summary>
        public event EventHandler<MediaChangeEventArgs> MediaChange;

        /// <summary>
        /// スケールが変更されたときに呼び出されます。
        /// </summary>
        public event EventHandler ScaleChanged;

        /// <summary>
        /// トラックが追加・削除されたときに呼び出されます。
        /// </summary>
        public event EventHandler TimelineAddOrRemove;

        /// <summary>
        /// Raised by AddItem, AddTimeline, RemoveTimeline and ChangeTimeline. LoadTimelines and
        /// ClearTimeline change the track list without raising it.
        /// </summary>
        void OnTimelineAddOrRemove(EventArgs e)
        {
            if (this.TimelineAddOrRemove != null)
                this.TimelineAddOrRemove(this, e);
        }

        #endregion

        #region プロパティー

        /// <summary>
        /// タイムラインの最大値です。
        /// 実際のスクロールバーのものとは違います。
        /// </summary>
        public int MaxLength
        {
            get
            {
                return max;
            }
            set
            {
                // The scroll bar gets one cell for every scale frames plus 8. For example, max
                // 1000 at scale 4 gives a Maximum of 258. Every track also receives the new frame
                // length.
                max = value;
                hScrollBar1.Maximum = value / scale + 8;
                for (int i = 0; i < tracks.Count; i++)
                {
                    tracks[i].Maximum = value;
                }
                label1.Refresh();
            }
        }

        /// <summary>
        /// スケールです。
        /// </summary>
        public int TimelineScale
        {
            get
            {
                return scale;
            }
            set
            {
                // Recomputes the scroll bar range for the new cell width before Position is set,
                // then gives every track the new scale.
                scale = value;
                hScrollBar1.Maximum = max / value + 8;
                for (int i = 0; i < this.tracks.Count; i++)
                {
                    tracks[i].TimelineScale = value;
                }
                label1.Refresh();
                // Scrolls the view so the cursor frame sits at the left edge in the new cell
                // units. For example, cursor 120 and scale 5 give scroll value 24.
                this.Position = cursorPosition;
            }
        }

        /// <summary>
        /// ウィンドウの表示場所を指すインデックスです。
        /// </summary>
        public int Position
        {
            get
            {
                // Frame at the left edge of the view, always a multiple of scale.
                return hScrollBar1.Value * scale;
            }
            set
            {
                // The integer division truncates, so with scale 5 a value of 103 becomes cell 20
                // and the tracks receive 100. The scroll bar rejects a cell outside its range, so
                // callers such as label1_MouseMove and track_OverMouse clamp the value first.
                hScrollBar1.Value = value / scale;
                for (int i = 0; i < tracks.Count; i++)
                {
                    tracks[i].Position = hScrollBar1.Value * scale;
                }
                label1.Refresh();
            }
        }

        /// <summary>
        /// カーソルの現在地を指すインデックスです。
        /// </summary>
        public int CursorPosition
        {
            get
            {
                return cursorPosition;
            }
            set
            {
                // A value outside 0..max-1 is ignored with no event. Otherwise every track gets
                // the new cursor point, the ruler repaints, and ChangeFrame is raised so listeners
                // can render the frame.
                if (value > -1 && max > value)
                {
                    cursorPosition = value;
                    for (int i = 0; i < tracks.Count; i++)
                    {
                        tracks[i].CursorPoint = value;
                    }
                    label1.Refresh();
                    OnFrameChange(value);
                }
            }
        }

        /// <summary>
        /// タイムラインにアイテムが選択されているかどうかを取得します。
        /// </summary>
        public bool Selected
        {
            get
            {
                return selected.Count > 0;
            }
        }

        /// <summary>
        /// Ctrlボタンが押されているかどうかを取得・設定します。
        /// </summary>
        public bool DownCtrl
        {
            get
            {
                return ctrl;
            }
            set
            {
                // Pushed to every track so that each one applies the same Ctrl behaviour.
                ctrl = value;
                for (var i = 0; i < this.tracks.Count; i++)
                {
                    this.tracks[i].DownCtrl = value;
                }
            }
        }
        /// <summary>
        /// ホストを取得・設定します。
        /// </summary>
        public IHost IHost
        {
            get
            {
                return host;
            }
            set
            {
                this.host = value;
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// カーソルの移動して、トラックの値を変更しますが、プレビューは更新しません。
        /// エクスプレッションのデータ作成に使用します。
        /// </summary>
        /// <param name="index">移動先のインデックス値</param>
        public void ChangeFrameNoImage(int index)
        {
            // Same range check and track update as the CursorPosition setter but without raising
            // ChangeFrame, so no preview render is triggered while expression data is built.
            if (index > -1 && max > index)
            {
                cursorPosition = index;
                for (int i = 0; i < tracks.Count; i++)
                {
                    tracks[i].CursorPoint = index;
                }
                label1.Refresh();
            }
        }

        /// <summary>
        /// ダイアログを表示し、レンダラーを設定します。
        /// </summary>
        public void RendererSetting()
        {
            // Shows the renderer's own settings dialog; without a renderer an error box is shown
            // instead.
            if (render != null)
            {
                render.Setting();
            }
            else
            {
                MessageBox.Show("レンダラが設定されていません。プロジェクトがまだ開かれていない可能性があります。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// 現在のレンダラから、その設定データを取得します。
        /// </summary>
        /// <returns>設定データ</returns>
        public object GetRendererSetting()
        {
            // Throws if SetRenderer has not run, because render is read directly.
            return render.GetSetting();
        }

        /// <summary>
        /// 現在のレンダラに、その設定データを与えます。
        /// </summary>
        /// <param name="setting">設定データ</param>
        public void SetRendererSetting(object setting)
        {
            render.SetSetting(setting);
        }

        /// <summary>
        /// カメラ以外のタイムラインを返します。
        /// </summary>
        public ITimeline[] GetTimeline()
        {
            // Excludes any track whose type has the Camera flag, even if other flags are also set.
            List<ITimeline> array = new List<ITimeline>();
            for (int i = 0; i < tracks.Count; i++)
            {
                if ((tracks[i].Info.Type & MediaType.Camera) != MediaType.Camera)
                {
                    array.Add(tracks[i]);
                }
            }
            return array.ToArray();
        }

        /// <summary>
        /// タイムラインのレンダラーを変更します。
        /// </summary>
        /// <param name="type">レンダラー</param>
        public void SetRenderer(SelectedRenderer type)
        {
            // Needs host to be set. Each case sizes the new renderer to the project size, falls
            // back to 1x1 (64x64 for OpenGL) when the width or height is not positive, forwards
            // its history requests, and records the kind. An unknown value leaves render and
            // renderType unchanged.
            switch (type)
            {
                case SelectedRenderer.GDI:
                    if (host.ProjectSize.Width > 0 && host.ProjectSize.Height > 0)
                        render = new GDIRenderer(host.ProjectSize);
                    else
                        render = new GDIRenderer(new System.Drawing.Size(1, 1));
                    render.HistoryRequest += new EventHandler<HistoryEventArgs>(render_HistoryRequest);
                    renderType = type;
                    break;
                case SelectedRenderer.Ex2D:
                    if (host.ProjectSize.Width > 0 && host.ProjectSize.Height > 0)
                        render = new Ex2DRenderer(host.ProjectSize, host);
                    else
                        render = new Ex2DRenderer(new System.Drawing.Size(1,1), host);
                    render.HistoryRequest += new EventHandler<HistoryEventArgs>(render_HistoryRequest);
                    renderType = type;
                    break;
                case SelectedRenderer.OpenGL:
                    if (host.ProjectSize.Width > 0 && host.ProjectSize.Height > 0)
                        render = new OpenGLRenderer(host.ProjectSize);
                    else
                        render = new OpenGLRenderer( new System.Drawing.Size(64, 64));
                    render.HistoryRequest += new EventHandler<HistoryEventArgs>(render_HistoryRequest);
                    renderType = type;
                    break;
            }
        }

        /// <summary>
        /// 選択されているアイテムを削除します。
        /// </summary>
        public void Delete()
        {
            // When exactly one track is selected and one of its effects is selected, only that
            // effect is deleted inside the track. Otherwise every selected track is removed as one
            // history entry.
            if (selected.Count == 1 && selected.GetValue(0).EffectSelected)
            {
                selected.GetValue(0).Delete();
            }
            else
            {
                TimelineTrack[] array = new TimelineTrack[selected.Count];
                // The values are copied out first, because RemoveTimeline calls RefreshSelect,
                // which rebuilds selected during the removal loop.
                selected.Values.CopyTo(array, 0);
                this.Remove(array);
                selected.Clear();
            }
        }

        /// <summary>
        /// 切り取りをします。選択されていた部分は削除されます。
        /// </summary>
        /// <returns>切り取られたデータ</returns>
        public CopyData Cut()
        {
            // The effect-only case works as in Delete. For whole tracks, Copy runs before removal
            // so the returned data reflects the tracks as they stood.
            if (selected.Count == 1 && selected.GetValue(0).EffectSelected)
            {
                return selected.GetValue(0).Cut();
            }
            else
            {
                CopyData data = this.Copy();
                TimelineTrack[] array = new TimelineTrack[selected.Count];
                selected.Values.CopyTo(array, 0);
                for (int i = 0; i < array.Length; i++)
                {
                    // RemoveTimeline is called directly rather than through Remove, so the cut is
                    // recorded once as Timeline_TrackCut. Each removal may still raise its own
                    // Timeline_ParentRemove entry.
                    RemoveTimeline(array[i]);
                }
                // Undo re-adds the tracks in reverse order, because each removed track keeps the
                // Turn it had at its own removal. Tracks A(0), B(1), C(2) with A and C cut:
                // removing A shifts C to 1, and C is then removed at 1. Undo inserts C at 1 to
                // give [B, C], then A at 0 to give [A, B, C].
                Action<TimelineTrack[]> h1 = (tracks) =>
                {
                    this.SuspendLayout();
                    for (int i = tracks.Length - 1; i > -1; i--)
                    {
                        AddTimeline(tracks[i]);
                    }
                    this.ResumeLayout();
                };
                // Redo removes the tracks in the original forward order, so each stored Turn again
                // matches the list at the moment of its removal.
                Action<TimelineTrack[]> h2 = (tracks) =>
                {
                    this.SuspendLayout();
                    for (int i = 0; i < tracks.Length; i++)
                    {
                        RemoveTimeline(tracks[i]);
                    }
                    this.ResumeLayout();
                };
                OnHistoryRequest(this, HistoryFactory.MakeDual(h1, h2, new object[] { array }, new object[] { array }, HistoryType.Timeline_TrackCut));
                return data;
            }
        }

        /// <summary>
        /// 選択されたい部分をコピーします。
        /// </summary>
        /// <returns>コピーされたデータ</returns>
        public CopyData Copy()
        {
            // Saves each selected track in selection order and records the renderer kind, so that
            // Paste can reject data from another renderer.
            if (selected.Count == 1 && selected.GetValue(0).EffectSelected)
            {
                return selected.GetValue(0).Copy();
            }
            else
            {
                CopyData data = new CopyData();
                TimeLineData[] dataArray = new TimeLineData[selected.Count];
                for (int i = 0; i < selected.Count; i++)
                {
                    dataArray[i] = selected.GetValue(i).SaveTimeline();
                }
                data.SerializedData = dataArray;
                data.Renderer = renderType;
                return data;
            }
        }

        /// <summary>
        /// コピーされたものを貼り付けます。
        /// </summary>
        public void Paste(CopyData data, Type[] effectPlugins, IMediaInput[] inputs)
        {
            // Effect data, whose Interfase implements IEffect, is pasted into every selected
            // track. Any other non-null Interfase does nothing.
            if (data.Interfase != null)
            {
                if (data.Interfase.GetInterface("IEffect") != null)
                {
                    for (int i = 0; i < selected.Count; i++)
                    {
                        selected.GetValue(i).Paste(data);
                    }
                    return;
                }
                return;
            }
            TimeLineData[] dataArray = (TimeLineData[])data.SerializedData;
            IMediaInput input = null;
            List<TimelineTrack> dataList = new List<TimelineTrack>();
            for (int i = 0; i < dataArray.Length; i++)
            {
                input = null;
                // A saved track is matched to loaded media by exact file name and plugin type
                // name. Entries with no match, or copied under another renderer, are skipped
                // without a message.
                for (int j = 0; j < inputs.Length; j++)
                {
                    if (dataArray[i].Filename.Equals(inputs[j].FileName)
                        && dataArray[i].PluginName.Equals(inputs[j].GetType().FullName))
                    {
                        input = inputs[j];
                        break;
                    }
                }
                if (input != null && data.Renderer == renderType)
                {
                    // Draws random codes until one differs from every existing track's code.
                    // Tracks pasted earlier in this call are already in tracks through
                    // AddTimeline, so they are checked as well.
                    Random r = new Random();
                    bool b = true;
                    int timelineCode = 0;
                    while (b)
                    {
                        b = false;
                        timelineCode = r.Next();
                        for (int j = 0; j < this.tracks.Count; j++)
                        {
                            if (this.tracks[j].TimelineCode == timelineCode)
                            {
                                b = true;
                                break;
                            }
                        }
                    }
                    TimelineTrack track = new TimelineTrack(dataArray[i].TimelineName, timelineCode, input, host, this.tracks,renderType);
                    track.LoadTimeline(dataArray[i], effectPlugins, host);
                    // The fresh code is set again after LoadTimeline, so the pasted copy keeps a
                    // code distinct from the source track whatever loading assigns.
                    track.TimelineCode = timelineCode;
                    track.LoadMaterial(dataArray[i].Material);
                    // Context menu, events and view state are attached before insertion.
                    // AddTimeline inserts the track at its Turn and shifts the tracks below it.
                    AddTimeline(ProcessingTrack(track));
                    dataList.Add(track);
                }
            }
            // Undo removes the pasted tracks in reverse order and redo re-adds them forward. The
            // entry is recorded even when nothing matched, in which case the array is empty.
            Action<TimelineTrack[]> h1 = (tracks) =>
            {
                this.SuspendLayout();
                for (int i = tracks.Length - 1; i > -1; i--)
                {
                    this.RemoveTimeline(tracks[i]);
                }
                this.ResumeLayout();
            };
            Action<TimelineTrack[]> h2 = (tracks) =>
            {
                this.SuspendLayout();
                for (int i = 0; i < tracks.Length; i++)
                {
                    this.AddTimeline(tracks[i]);
                }
                this.ResumeLayout();
            };
            OnHistoryRequest(this, HistoryFactory.MakeDual(h1, h2, new object[] { dataList.ToArray() }, new object[] { dataList.ToArray() }, HistoryType.Timeline_TrackPaste));
        }

        /// <summary>
        /// オーディオトラックがあるかどうかをチェックします。
        /// </summary>
        public bool CheckAudioTrack()
        {
            // A flag test, so a track whose type includes Audio together with other flags also
            // counts.
            for (int i = 0; i < tracks.Count; i++)
            {
                if ((tracks[i].Info.Type & MediaType.Audio) == MediaType.Audio)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 下にトラックを追加し、挿入します。
        /// </summary>
        /// <param name="input">追加するメディア</param>
        public void AddItem(IMediaInput input)
        {
            // Same unique-code draw as in Paste: a new code is drawn until no existing track has
            // it.
            Random r = new Random();
            bool b = true;
            int timelineCode = 0;
            while (b)
            {
                b = false;
                timelineCode = r.Next();
                for (int i = 0; i < this.tracks.Count; i++)
                {
                    if (this.tracks[i].TimelineCode == timelineCode)
                    {
                        b = true;
                        break;
                    }
                }
            }
            TimelineTrack track = new TimelineTrack(System.IO.Path.GetFileNameWithoutExtension(input.FileName), timelineCode, input, this.host, this.tracks, renderType);
            if (this.tracks.Count > 0)
            {
                // The new track goes directly below the last track, and its Turn is set to the
                // current count so it is appended at the end.
                track.Location = new System.Drawing.Point(0, this.tracks[this.tracks.Count - 1].Top + this.tracks[this.tracks.Count - 1].Height);
            }
            else
            {
                track.Location = new System.Drawing.Point(0, 0);
            }
            track.Turn = this.tracks.Count;
            track = ProcessingTrack(track);
            // The track is added to the panel and list here rather than through AddTimeline, so
            // the width, parent lists, selection and event are all handled in this method.
            this.panel1.Controls.Add(track);
            this.tracks.Add(track);
            // Gives every track the panel's client width, and refreshes each parent list so every
            // list includes the new track.
            for (int i = 0; i < this.tracks.Count; i++)
            {
                this.tracks[i].Width = panel1.ClientSize.Width;
                this.tracks[i].RefreshParentList();
            }
            track.RefreshParentList();
            // Neither add nor select is set and the new track is not yet selected, so it becomes
            // the only selected track.
            SetSelected(track, false, false);
            OnTimelineAddOrRemove(EventArgs.Empty);
            // Undo removes the track and redo re-inserts it at its Turn, which RemoveTimeline
            // leaves unchanged on the removed track.
            Action<TimelineTrack> h1 = (t) =>
            {
                this.SuspendLayout();
                RemoveTimeline(t);
                this.ResumeLayout();
            };
            Action<TimelineTrack> h2 = (t) =>
            {
                this.SuspendLayout();
                AddTimeline(t);
                this.ResumeLayout();
            };
            OnHistoryRequest(this, HistoryFactory.MakeDual(h1, h2, new object[] { track }, new object[] { track }, HistoryType.Timeline_AddTimeline));
        }

        public void TrackReLayout()
        {
            // Rebuilds the panel from scratch in list order. A hidden shy track still gets the
            // current point but does not advance it, so it is neither shown nor allowed to leave a
            // gap.
            panel1.Controls.Clear();
            System.Drawing.Point p = new System.Drawing.Point(0, 0);
            for (int i = 0; i < tracks.Count; i++)
            {
                tracks[i].Location = p;
                if (!shy || !tracks[i].Shy)
                {
                    panel1.Controls.Add(tracks[i]);
                    p = new System.Drawing.Point(0, p.Y + tracks[i].Height);
                }
            }
            this.ReLayout();
        }

        /// <summary>
        /// アンドゥやリドゥの履歴を取得・使用します。
        /// </summary>
        /// <param name="unredo">アンドゥかリドゥか</param>
        /// <returns>アンドゥのデータを格納して返します。</returns>
        public IHistory[] ChangeProject(Boolean unredo)
        {
            // With unredo false, each track's result is collected and returned in track order.
            // With unredo true, the results are dropped and an empty array is returned. Both paths
            // then resize the renderer to the project size.
            if (!unredo)
            {
                IHistory[] hist = new IHistory[tracks.Count];
                for (int i = 0; i < tracks.Count; i++)
                {
                    hist[i] = tracks[i].ChangeProject(unredo);
                }
                RenderSizeChange();
                return hist;
            }
            else
            {
                for (int i = 0; i < tracks.Count; i++)
                {
                    tracks[i].ChangeProject(unredo);
                }
                RenderSizeChange();
                return new IHistory[0];
            }
        }

        /// <summary>
        /// レンダーサイズを変更します。
        /// </summary>
        public void RenderSizeChange()
        {
            // A project size with a non-positive width or height is ignored, so the renderer keeps
            // its previous size.
            if (host.ProjectSize.Width > 0 && host.ProjectSize.Height > 0)
                render.SetProjectSize(host.ProjectSize);
        }

        /// <summary>
        /// 指定されたトラックを削除します。
        /// </summary>
        public void Remove(TimelineTrack[] track)
        {
            // Removes the tracks in array order and records one entry whose undo re-adds them in
            // reverse, as in Cut. The caller's array itself is stored in the history entry.
            for (int i = 0; i < track.Length; i++)
            {
                RemoveTimeline(track[i]);
            }
            Action<TimelineTrack[]> h1 = (t) =>
            {
                this.SuspendLayout();
                for (int i = t.Length - 1; i > -1; i--)
                {
                    this.AddTimeline(t[i]);
                }
                this.ResumeLayout();
            };
            Action<TimelineTrack[]> h2 = (t) =>
            {
                this.SuspendLayout();
                for (int i = 0; i < t.Length; i++)
                {
                    RemoveTimeline(t[i]);
                }
                this.ResumeLayout();
            };
            OnHistoryRequest(this, HistoryFactory.MakeDual(h1, h2, new object[] { track }, new object[] { track }, HistoryType.Timeline_RemoveTimeline));
        }

        /// <summary>
        /// 指定されたメディアを使用している、すべてのトラックを削除します。
        /// </summary>
        public void RemoveAllItem(IMediaInput input)
        {
            List<TimelineTrack> removedList = new List<TimelineTrack>();
            for (int i = 0; i < this.tracks.Count; i++)
            {
                if (this.tracks[i].Input == input)
                {
                    removedList.Add(this.tracks[i]);
                    // RemoveTimeline shrinks the list, so i is stepped back to test the track that
                    // has moved into index i. With tracks [X, Y, Z] where X and Y use the input,
                    // both are removed and Z is still checked.
                    this.RemoveTimeline(this.tracks[i]);
                    i--;
                }
            }
            if (removedList.Count > 0)
            {
                // History is recorded only when at least one track was removed. Undo re-adds in
                // reverse removal order so the stored Turns line up.
                Action<List<TimelineTrack>> h1 = (tracks) =>
                {
                    this.SuspendLayout();
                    for (int i = tracks.Count- 1; i > -1; i--)
                    {
                        AddTimeline(tracks[i]);
                    }
                    this.ResumeLayout();
                };
                Action<List<TimelineTrack>> h2 = (tracks) =>
                {
                    this.SuspendLayout();
                    for (int i = 0; i < tracks.Count; i++)
                    {
                        RemoveTimeline(tracks[i]);
                    }
                    this.ResumeLayout();
                };
                OnHistoryRequest(this, HistoryFactory.MakeDual(h1, h2, new object[] { removedList }, new object[] { removedList }, HistoryType.Timeline_RemoveAllTimeline));
            }
        }

        /// <summary>
        /// すべてのトラックを削除・開放します。
        /// </summary>
        public void ClearTimeline()
        {
            // Empties the selection and the panel before disposing the tracks. Nothing is recorded
            // in history. render keeps pointing at the disposed renderer, so SetRenderer must run
            // again before rendering.
            selected.Clear();
            this.panel1.Controls.Clear();
            for (int i = 0; i < this.tracks.Count; i++)
            {
                this.tracks[i].Dispose();
            }
            this.tracks.Clear();
            if (render != null)
                render.Dispose();
        }

        /// <summary>
        /// 選択されたアイテムにエフェクトを追加します。
        /// </summary>
        /// <param name="effect">追加するエフェクト</param>
        /// <param name="addItem">エフェクトが対応していない場合に「対応していません」メッセージを表示しないかどうか</param>
        public void AddEffect(Type effect, bool addItem = false)
        {
            // A new effect instance is created for each selected track and added only if its
            // CorrespondingType shares a flag with the track's media type. Otherwise, unless
            // addItem is true, an error box is shown and that instance is disposed; one box
            // appears for each such track.
            for (int i = 0; i < this.selected.Count; i++)
            {
                IEffect ie = (IEffect)Activator.CreateInstance(effect);
                TimelineTrack track = this.selected.GetValue(i);
                if ((ie.CorrespondingType & track.Info.Type) != 0)
                    track.AddEffect(ie);
                else if (!addItem)
                {
                    MessageBox.Show("このエフェクトはこの形式のメディアに対応していません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ie.Dispose();
                }
            }
        }

        /// <summary>
        /// タイムラインを再レイアウトします。
        /// </summary>
        public void ReLayout()
        {
            for (int i = 0; i < this.tracks.Count; i++)
            {
                // Keeps every track as wide as the panel's client area; it runs when the panel is
                // resized and after each rebuild.
                this.tracks[i].Width = this.panel1.ClientSize.Width;
            }
        }

        /// <summary>
        /// カーソルの位置を指定して画像を取得します。
        /// </summary>
        /// <param name="index">取得場所のフレームのインデックス</param>
        public System.Drawing.Bitmap GetImage(int index, bool changePos)
        {
            // Needs a positive project size and a renderer; otherwise a 1x1 image from PluginUtils
            // is returned. When changePos is true, the cursor and tracks move to index without
            // raising ChangeFrame.
            if (host.ProjectSize.Height > 0 && host.ProjectSize.Width > 0 && render != null)
            {
                if (changePos)
                {
                    cursorPosition = index;
                    for (int i = 0; i < tracks.Count; i++)
                    {
                        tracks[i].CursorPoint = cursorPosition;
                    }
                    label1.Refresh();
                }
                render.ClearImage();

                bool exprError = false;
                // Repeats full passes of preloading and evaluation until one pass has no
                // ExpressionException. Each failure shows the item and track details and restarts
                // from preloading, so the loop ends only when Expression stops throwing.
                while (!exprError)
                {
                    for (int i = 0; i < this.tracks.Count; i++)
                    {
                        this.tracks[i].PreLoadProperty(index);
                    }
                    bool evalError = false;
                    for (int i = 0; i < this.tracks.Count; i++)
                    {
                        try
                        {
                            this.tracks[i].Expression(this.tracks.ToArray(), index);
                        }
                        catch (ExpressionException ex)
                        {
                            System.Windows.Forms.MessageBox.Show("エクスプレッション評価中にエラーが発生しました。該当するエクスプレッションをのぞいて再評価します。"
                            + "\r\nエラー: " + ex.Exception.Message
                            + "\r\nアイテム名: " + ex.ItemName
                            + "\r\nアイテムコード: " + ex.ItemCode.ToString()
                            + "\r\nトラック名: " + ex.TrackName
                            + "\r\nトラックのアイテムコード" + ex.TrackCode.ToString(), "エラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                            evalError = true;
                            break;
                        }
                    }
                    exprError = !evalError;
                }
                // Values are applied only after every track's expressions have been evaluated
                // against the same preloaded state, so the result does not depend on track order.
                for (int i = 0; i < this.tracks.Count; i++)
                {
                    this.tracks[i].SetExpressionProperty();
                }
                TimelineTrack track = null;
                // Walks from the last track to Turn 0, so the tracks at the top of the list reach
                // the renderer last.
                for (int i = tracks.Count - 1; i > -1; i--)
                {
                    track = tracks[i];
                    if (track.EnableTimeline)
                    {
                        // Audio tracks and tracks that fail CheckIndex are skipped. Non-camera
                        // images are rendered with their material. A track whose type is exactly
                        // Camera sets the camera. A type that mixes Camera with other flags does
                        // neither.
                        if ((track.Info.Type & MediaType.Audio) != MediaType.Audio)
                        {
                            if (track.CheckIndex())
                            {
                                if ((track.Info.Type & MediaType.Camera) != MediaType.Camera)
                                {
                                    AnchorImage img = track.GetProcessedImage(index);
                                    render.RenderingImage(img, track.GetMaterial(),index);
                                }
                                else if (track.Info.Type == MediaType.Camera)
                                {
                                    render.SetCamera(track.GetMaterial());
                                }
                            }
                        }
                    }
                }
                return render.GetImage();
            }
            else
            {
                return PluginUtils.NullImage(1, 1);
            }
        }

        /// <summary>
        /// カーソルの位置を指定してオーディオを取得します。
        /// </summary>
        public byte[] GetAudio(int index, bool changePos)
        {
            // changePos is not used here, and ExpressionException is not caught, so an expression
            // error propagates to the caller.
            List<byte[]> list = new List<byte[]>();
            List<float> leftList = new List<float>();
            List<float> rightList = new List<float>();
            //プロパティーのプリロード
            for (int i = 0; i < this.tracks.Count; i++)
            {
                this.tracks[i].PreLoadProperty(index);
            }
            for (int i = 0; i < this.tracks.Count; i++)
            {
                this.tracks[i].Expression(this.tracks.ToArray(), index);
            }
            for (int i = 0; i < this.tracks.Count; i++)
            {
                this.tracks[i].SetExpressionProperty();
            }
            //GetAudio
            for (int i = 0; i < this.tracks.Count; i++)
            {
                // Collects each enabled audio track's buffer and its two gains from its
                // AudioMaterial, in list order. In the loops below, even sample indexes are
                // multiplied by the value stored in rightList and odd ones by the value in
                // leftList.
                if (tracks[i].EnableTimeline)
                {
                    if ((tracks[i].Info.Type & MediaType.Audio) == MediaType.Audio)
                    {
                        list.Add(tracks[i].GetProcessedAudio());
                        leftList.Add(((AudioMaterial)tracks[i].GetMaterial()).GetRightGain());
                        rightList.Add(((AudioMaterial)tracks[i].GetMaterial()).GetLeftGain());
                    }
                }
            }
            //加算
            if (list.Count > 0)
            {
                if (list.Count > 1)
                {
                    // The buffers hold 16-bit interleaved stereo, so a buffer of n bytes holds n /
                    // 2 samples. The mix length comes from the first buffer; samples beyond it are
                    // dropped, a shorter buffer leaves the rest unchanged, and null buffers are
                    // skipped.
                    float[] mixed = new float[list[0].Length / 2];
                    for (int j = 0; j < list.Count; j++)
                    {
                        if (list[j] != null)
                        {
                            short[] samples = new short[list[j].Length / 2];
                            Buffer.BlockCopy(list[j], 0, samples, 0, list[j].Length);
                            float l = leftList[j];
                            float r = rightList[j];
                            for (int i = 0; i < mixed.Length && i < samples.Length; i += 2)
                            {
                                mixed[i] += samples[i] * r;
                                mixed[i + 1] += samples[i + 1] * l;
                            }
                        }
                    }
                    //最大振幅探索
                    float maxRange = 0.0f;
                    float minRange = 0.0f;
                    for (int i = 0; i < mixed.Length; i++)
                    {
                        if (maxRange < mixed[i])
                        {
                            maxRange = mixed[i];
                        }
                        else if (minRange > mixed[i])
                        {
                            minRange = mixed[i];
                        }
                    }
                    //ビット幅調整
                    float gain = 0.0f;
                    // Gain is 1 while the mix fits in a short. Otherwise the mix is divided by the
                    // peak that overflows more. Max 40000 and min -10000 give gain 40000 / 32767,
                    // so 40000 maps to 32767. Min -50000 against max 30000 gives gain -50000 /
                    // -32768, so -50000 maps to -32768.
                    if (maxRange <= 32767 && minRange >= -32768)
                    {
                        gain = 1;
                    }
                    else if (maxRange >= Math.Abs(minRange))
                    {
                        gain = maxRange / 32767;
                    }
                    else
                    {
                        gain = minRange / -32768;
                    }
                    //byteの生成
                    short[] result = new short[mixed.Length];
                    for (int i = 0; i < mixed.Length; i++)
                    {
                        // The cast truncates toward zero after dividing by the gain.
                        result[i] = (short)(mixed[i] / gain);
                    }
                    byte[] bytes = new byte[result.Length * 2];
                    Buffer.BlockCopy(result, 0, bytes, 0, bytes.Length);
                    return bytes;
                }
                else
                {
                    // With a single track, the gains are applied in place with no normalisation,
                    // and the array returned by GetProcessedAudio is itself overwritten and
                    // returned.
                    short[] samples = new short[list[0].Length / 2];
                    Buffer.BlockCopy(list[0], 0, samples, 0, list[0].Length);
                    float left = leftList[0];
                    float right = rightList[0];
                    for (int i = 0; i < samples.Length; i += 2)
                    {
                        samples[i] = (short)(samples[i] * right);
                        samples[i + 1] = (short)(samples[i + 1] * left);
                    }
                    Buffer.BlockCopy(samples, 0, list[0], 0, list[0].Length);
                    return list[0];
                }
            }
            else
            {
                // With no audio track, silence of one frame's length is returned: bytes per second
                // divided by the frame rate, rounded half to even. At 176400 bytes per second and
                // 30 fps that is 5880 bytes.
                double d = ((ReferenceData.WaveFormat.nAvgBytesPerSec / host.ProjectFrameRate));
                return new byte[(int)Math.Round((index + 1) * d - (index * d), 0, MidpointRounding.ToEven)];
            }
        }

        /// <summary>
        /// すべてのトラックの情報を取得します。
        /// </summary>
        /// <returns>情報が含まれた配列</returns>
        public TimeLineData[] SaveTimelines()
        {
            // Saves the tracks in list order, which is Turn order, so LoadTimelines can sort on
            // the saved Turn values.
            List<TimeLineData> array = new List<TimeLineData>();
            for (int i = 0; i < tracks.Count; i++)
            {
                array.Add(tracks[i].SaveTimeline());
            }
            return array.ToArray();
        }

        /// <summary>
        /// 情報を元にトラックを作成します。プロジェクトファイル読み込み用です。
        /// </summary>
        /// <param name="timelines">情報が含まれた配列</param>
        /// <param name="inputs">メディアプラグインの配列</param>
        /// <param name="effectPlugins">エフェクトプラグインの型の配列</param>
        /// <param name="host">ホスト</param>
        public void LoadTimelines(TimeLineData[] timelines, IMediaInput[] inputs, Type[] effectPlugins, IHost host, string basePath)
        {
            // Sorts the saved entries by Turn so the tracks are rebuilt top to bottom.
            List<TimeLineData> datas = new List<TimeLineData>(timelines);
            datas.Sort((x, y) =>
            {
                return x.Turn - y.Turn;
            });
            for (int i = 0; i < datas.Count; i++)
            {
                bool find = false;
                for (int j = 0; j < inputs.Length; j++)
                {
                    bool match = false;
                    if (datas[i].Filename.Equals(inputs[j].FileName) && datas[i].PluginName.Equals(inputs[j].GetType().FullName))
                    {
                        match = true;
                    }
                    else
                    {
                        // When the stored path does not match, it is rebased: made relative to
                        // basePath and re-applied under the current project path. For example,
                        // C:\old\media\a.avi with base C:\old and project C:\new becomes
                        // C:\new\media\a.avi. The trailing backslash makes Uri treat each path as
                        // a folder. Any exception counts as no match.
                        try
                        {
                            var u1 = new Uri(host.ProjectPath.TrimEnd('\\') + "\\");
                            var u2 = new Uri(basePath.TrimEnd('\\') + "\\");
                            var u3 = u2.MakeRelativeUri(new Uri(datas[i].Filename));
                            var u4 = new Uri(u1, Uri.UnescapeDataString(u3.ToString()).Replace('/', '\\'));
                            var s = u4.LocalPath;
                            if (s.Equals(inputs[j].FileName) && datas[i].PluginName.Equals(inputs[j].GetType().FullName))
                            {
                                match = true;
                            }
                        }
                        catch { }
                    }
                    if(match)
                    {
                        // Keeps the saved name and code. The track is placed below the last one
                        // and given Turn = count, and is not added to the panel until every entry
                        // has been loaded.
                        TimelineTrack track = new TimelineTrack(datas[i].TimelineName, datas[i].TimelineCode, inputs[j], host, this.tracks, renderType);
                        if (this.tracks.Count > 0)
                        {
                            track.Location = new System.Drawing.Point(0, this.tracks[this.tracks.Count - 1].Top + this.tracks[this.tracks.Count - 1].Height);
                        }
                        else
                        {
                            track.Location = new System.Drawing.Point(0, 0);
                        }
                        track.Turn = this.tracks.Count;
                        track = ProcessingTrack(track);
                        track.LoadTimeline(datas[i], effectPlugins, host);
                        if (datas[i].Material != null)
                        {
                            track.LoadMaterial(datas[i].Material);
                        }
                        this.tracks.Add(track);
                        find = true;
                        break;
                    }
                }
                if (!find)
                {
                    // An entry with no matching media is dropped. Every saved Turn above it is
                    // lowered by one so the remaining Turns stay contiguous: with Turns 0, 1 and
                    // 2, if 1 is missing then 2 becomes 1. i is stepped back so the entry that
                    // moved into slot i is processed.
                    int t = datas[i].Turn;
                    datas.RemoveAt(i);
                    for (int j = 0; j < datas.Count; j++)
                    {
                        TimeLineData jdata = datas[j];
                        if (jdata.Turn > t)
                        {
                            jdata.Turn = jdata.Turn - 1;
                        }
                        datas[j] = jdata;
                    }
                    i--;
                }
            }
            // Sorts the tracks by Turn and renumbers them 0..n-1, so each list index equals its
            // Turn.
            tracks.Sort((x, y) =>
            {
                return x.Turn - y.Turn;
            });
            for (int i = 0; i < tracks.Count; i++)
            {
                tracks[i].Turn = i;
            }
            // Each remaining entry produced exactly one track, so datas and tracks have the same
            // length here. An entry's saved Turn selects which track receives the parent stored in
            // its material, after that track's parent list has been refreshed.
            for (int i = 0; i < tracks.Count; i++)
            {
                tracks[i].RefreshParentList();
                if (datas[i].Material != null)
                {
                    tracks[datas[i].Turn].LoadParent(datas[i].Material.Parent);
                }
            }
            // All tracks are shown at once. No history is recorded, no TimelineAddOrRemove is
            // raised, and the selection is not changed.
            this.panel1.Controls.AddRange(this.tracks.ToArray());
            ReLayout();
        }
        #endregion

        #region プロシージャ

        /// <summary>
        /// select true, or a plain click on an unselected track, makes that track the only
        /// selection. add true toggles the track. A plain click on an already selected track
        /// changes nothing, so a multi-selection survives for a group drag.
        /// </summary>
        void SetSelected(TimelineTrack track, bool add, bool select)
        {
            if ((!add && !selected.ContainsValue(track)) || select)
            {
                for (int i = 0; i < selected.Count; i++)
                {
                    TimelineTrack t = selected.GetValue(i);
                    if (!t.Equals(track))
                        t.Selected = false;
                }
                selected.Clear();
                track.Selected = true;
                selected.Add(track.Turn, track);
            }
            else if (add)
            {
                if (selected.ContainsValue(track))
                {
                    track.Selected = false;
                    selected.Remove(track.Turn);
                }
                else
                {
                    track.Selected = true;
                    selected.Add(track.Turn, track);
                }
            }
        }

        TimelineTrack ProcessingTrack(TimelineTrack track)
        {
            // Gives the track its context menu and event wiring. Only non-camera tracks get the
            // media swap item.
            System.Windows.Forms.ToolStripMenuItem item1 = new ToolStripMenuItem("上に移動(&U)");
            System.Windows.Forms.ToolStripMenuItem item2 = new ToolStripMenuItem("下に移動(&D)");
            System.Windows.Forms.ToolStripMenuItem item3 = new ToolStripMenuItem("トラックの削除(&R)");
            System.Windows.Forms.ToolStripMenuItem item4 = new ToolStripMenuItem("トラックのリネーム(&N)");
            System.Windows.Forms.ToolStripMenuItem item5 = new ToolStripMenuItem("アイテムコードをコピー(&I)");
            item1.Click += new EventHandler(上に移動_Click);
            item2.Click += new EventHandler(下に移動_Click);
            item3.Click += new EventHandler(トラックの削除_Click);
            item4.Click += new EventHandler(リネーム_Click);
            track.ContextMenuStrip = new ContextMenuStrip();
            item5.Click += new EventHandler(アイテムコード_Click);
            if ((track.Info.Type & MediaType.Camera) != MediaType.Camera)
            {
                System.Windows.Forms.ToolStripMenuItem item6 = new ToolStripMenuItem("アイテムの入れ替え(&C)");
                item6.Click += new EventHandler(入れ替え_Click);
                track.ContextMenuStrip.Items.AddRange(new ToolStripItem[] { 
                item1, 
                item2, 
                new ToolStripSeparator(),
                item3, 
                item4, 
                item5,
                new ToolStripSeparator(),
                item6});
            }
            else
            {
                track.ContextMenuStrip.Items.AddRange(new ToolStripItem[] { 
                item1, 
                item2, 
                new ToolStripSeparator(),
                item3, 
                item4, 
                item5});
            }
            track.Enter += new EventHandler(track_Enter);
            track.MouseDown += new MouseEventHandler(track_MouseDown);
            track.MouseMove += new MouseEventHandler(track_MouseMove);
            track.MouseUp += new MouseEventHandler(track_MouseUp);
            track.KeyDown += new KeyEventHandler(track_KeyDown);
            track.KeyUp += new KeyEventHandler(track_KeyUp);
            track.OverMouse += new EventHandler<OverMouseEventArgs>(track_OverMouse);
            track.HistoryRequest += new EventHandler<HistoryEventArgs>(track_HistoryRequest);
            track.TrackHeightChanged += new EventHandler(track_TrackHeightChanged);
            track.RefreshParentRequest += new EventHandler(track_RefreshParentRequest);
            track.TimelineEnableChanged += new EventHandler(track_TimelineEnableChanged);
            track.ShyChanged += new EventHandler(track_ShyChanged);
            // Copies the current length, scroll position, cursor, splitter width and scale into
            // the track so it matches the tracks already shown.
            track.Maximum = max;
            track.Position = this.hScrollBar1.Value * scale;
            track.CursorPoint = cursorPosition;
            track.SplitterDistance = splitContainer1.SplitterDistance;
            track.TimelineScale = scale;
            return track;
        }

        void SetMaximumProperty()
        {
            // Sets max from the designer's scroll maximum minus 8, the inverse of the MaxLength
            // setter at scale 1.
            this.MaxLength = hScrollBar1.Maximum - 8;
        }

        void AddTimeline(TimelineTrack track)
        {
            // Inserts at the track's Turn, which must be between 0 and Count. With tracks at Turns
            // 0 to 2 and a track with Turn 1, the tracks at 1 and 2 become 2 and 3 and the new one
            // lands at 1.
            for (int i = track.Turn; i < tracks.Count; i++)
            {
                tracks[i].Turn = tracks[i].Turn + 1;
            }
            tracks.Insert(track.Turn, track);
            track.TimelineScale = scale;
            // TrackReLayout rebuilds the panel, so the inserted track is shown without a separate
            // add. The parent lists are then refreshed and the selection is re-keyed to the new
            // Turns.
            TrackReLayout();
            for (int i = 0; i < tracks.Count; i++)
            {
                tracks[i].RefreshParentList();
            }
            RefreshSelect();
            OnTimelineAddOrRemove(EventArgs.Empty);
        }

        void RemoveTimeline(TimelineTrack track)
        {
            panel1.Controls.Remove(track);
            // Removes by Turn and shifts later tracks up by one. The removed track keeps its own
            // Turn, so AddTimeline can put it back in the same place.
            tracks.RemoveAt(track.Turn);
            for (int i = track.Turn; i < tracks.Count; i++)
            {
                tracks[i].Turn = tracks[i].Turn - 1;
            }
            TrackReLayout();
            List<IHistory> hist = new List<IHistory>();
            for (int i = 0; i < tracks.Count; i++)
            {
                // Any remaining track may return a history entry from DeleteCheck for its link to
                // the removed track. All such entries are bundled into one Timeline_ParentRemove
                // entry, whose undo and redo replay them; this is separate from the caller's own
                // entry.
                IHistory ihist = tracks[i].DeleteCheck(track);
                if (ihist != null)
                {
                    hist.Add(ihist);
                }
                tracks[i].RefreshParentList();
            }
            if (hist.Count > 0)
            {
                Action<IHistory[]> h1 = (histories) =>
                {
                    for (int j = 0; j < histories.Length; j++)
                    {
                        histories[j].Undo();
                    }
                };
                Action<IHistory[]> h2 = (histories) =>
                {
                    for (int j = 0; j < histories.Length; j++)
                    {
                        histories[j].Redo();
                    }
                };
                OnHistoryRequest(this, HistoryFactory.MakeDual(h1, h2, new object[] { hist.ToArray() }, new object[] { hist.ToArray() }, HistoryType.Timeline_ParentRemove));
            }
            RefreshSelect();
            OnTimelineAddOrRemove(EventArgs.Empty);
        }

        void ChangeTimeline(TimelineTrack oldTrack, TimelineTrack newTrack)
        {
            // Replaces oldTrack with newTrack at newTrack's Turn. The media swap passes its two
            // arguments in reverse order for undo, so the same method swaps the tracks back.
            panel1.Controls.Remove(oldTrack);
            tracks.RemoveAt(oldTrack.Turn);
            tracks.Insert(newTrack.Turn, newTrack);
            panel1.Controls.Add(newTrack);
            TrackReLayout();
            for (int i = 0; i < tracks.Count; i++)
            {
                tracks[i].RefreshParentList();
            }
            RefreshSelect();
            OnTimelineAddOrRemove(EventArgs.Empty);
        }

        bool TurnUp(TimelineTrack track)
        {
            // Swaps the track with the one above it, moving both by the other's height without a
            // full relayout. At Turn 0 it returns false and nothing changes. No history is
            // recorded.
            if (track.Turn > 0)
            {
                TimelineTrack upTrack = tracks[track.Turn - 1];
                upTrack.Turn++;
                upTrack.Top = upTrack.Top + track.Height;
                track.Turn--;
                track.Top = track.Top - upTrack.Height;
                tracks[track.Turn] = track;
                tracks[upTrack.Turn] = upTrack;
                for (int i = 0; i < tracks.Count; i++)
                {
                    tracks[i].RefreshParentList();
                }
                RefreshSelect();
                return true;
            }
            return false;
        }

        bool TurnDown(TimelineTrack track)
        {
            // Mirror of TurnUp: swaps with the track below it, and on the last track it returns
            // false.
            if (track.Turn < tracks.Count - 1)
            {
                TimelineTrack downTrack = tracks[track.Turn + 1];
                downTrack.Turn--;
                downTrack.Top = downTrack.Top - track.Height;
                track.Turn++;
                track.Top = track.Top + downTrack.Height;
                tracks[track.Turn] = track;
                tracks[downTrack.Turn] = downTrack;
                for (int i = 0; i < tracks.Count; i++)
                {
                    tracks[i].RefreshParentList();
                }
                RefreshSelect();
                return true;
            }
            return false;
        }

        bool TurnChangeNoReLayout(TimelineTrack track, int t)
        {
            // Moves the track to Turn t and shifts the tracks in between by one. With Turns 0 to
            // 4, moving the track at 3 to 1 turns 1 and 2 into 2 and 3. Only Turns and list order
            // change; the caller handles relayout and parent lists. Returns false when the track
            // is already at t.
            if (track.Turn != t)
            {
                if (track.Turn - t > 0)
                {
                    for (int j = t; j < track.Turn; j++)
                    {
                        tracks[j].Turn++;
                    }
                }
                else
                {
                    for (int j = track.Turn + 1; j <= t; j++)
                    {
                        tracks[j].Turn--;
                    }
                }
                track.Turn = t;
                tracks.Sort((x, y) =>
                {
                    return x.Turn - y.Turn;
                });
                return true;
            }
            return false;
        }

        void RefreshSelect()
        {
            // Rebuilds the selection under current Turns. Tracks that have left the list, or are
            // hidden by shy mode, are dropped and have their Selected flag cleared.
            TimelineTrack[] s = new TimelineTrack[selected.Count];
            this.selected.Values.CopyTo(s, 0);
            this.selected.Clear();
            for (int i = 0; i < s.Length; i++)
            {
                if (tracks.Contains(s[i]))
                {
                    if (!shy || !s[i].Shy)
                    {
                        this.selected.Add(s[i].Turn, s[i]);
                    }
                    else
                    {
                        s[i].Selected = false;
                    }
                }
                else
                {
                    s[i].Selected = false;
                }
            }
        }

        void OnHistoryRequest(object sender, HistoryEventArgs e)
        {
            // Passes the original sender along, so history forwarded from a track or renderer
            // keeps its source.
            if (this.HistoryRequest != null)
                this.HistoryRequest(sender, e);
        }

        void OnFrameChange(int index)
        {
            // Always passes true as the second argument, unlike ChangeFrameNoImage, which raises
            // nothing.
            if (this.ChangeFrame != null)
                this.ChangeFrame(this, new FrameChangeEventArgs(index, true));
        }

        void OnCheckRamRequest(CheckRamEventArgs e)
        {
            // Called once per visible ruler cell during painting. The handler sets Check to have
            // the cell's bottom edge marked.
            if (this.CheckRamRequest != null)
                this.CheckRamRequest(this, e);
        }

        void OnMediaChange(MediaChangeEventArgs e)
        {
            // The handler fills in Path, Input and Effects; 入れ替え_Click treats an empty Path as
            // cancelled.
            if (this.MediaChange != null)
                this.MediaChange(this, e);
        }

        void OnScaleChanged(EventArgs e)
        {
            if (this.ScaleChanged != null)
                this.ScaleChanged(this, e);
        }

        #endregion

        #region イベントのオーバーライド

        /// <summary>
        /// キーが押されているときに発生します。
        /// </summary>
        void _KeyDown(object sender, KeyEventArgs e)
        {
            // Key events from child controls are re-raised as this control's own KeyDown, so the
            // owner sees keys wherever focus is.
            this.OnKeyDown(e);
        }

        /// <summary>
        /// キーが押されて離されたときに発生します。
        /// </summary>
        void _KeyUp(object sender, KeyEventArgs e)
        {
            this.OnKeyUp(e);
        }

        #endregion

        #region イベント

        void TimelineTrackCollection_ClientSizeChanged(object sender, EventArgs e)
        {
            // Pins the scale bar and scroll bar to the bottom edge, lets the scroll bar take the
            // remaining width, and fits the track panel between the header and the scroll bar.
            System.Drawing.Size s = this.ClientSize;

            scaleBar1.Top = s.Height - scaleBar1.Height;
            hScrollBar1.Top = s.Height - hScrollBar1.Height;
            hScrollBar1.Width = s.Width - hScrollBar1.Left;

            panel1.Height = hScrollBar1.Top - panel1.Top;
            panel1.Width = s.Width;
        }

        void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // Keeps the name column at least 100 pixels wide and gives every track the same
            // splitter distance so their columns line up with the header.
            if (splitContainer1.SplitterDistance < 100)
            {
                splitContainer1.SplitterDistance = 100;
            }
            for (int i = 0; i < tracks.Count; i++)
            {
                tracks[i].SplitterDistance = splitContainer1.SplitterDistance;
            }
        }

        void panel1_ClientSizeChanged(object sender, EventArgs e)
        {
            ReLayout();
        }

        void hScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {
            // Re-applying Position pushes the scrolled value to every track and repaints the
            // ruler.
            this.Position = this.hScrollBar1.Value * scale;
        }

        void label1_Paint(object sender, PaintEventArgs e)
        {
            System.Drawing.Graphics g = e.Graphics;
            // Number of the last cell: max / scale + 1, plus one more when frames are left over.
            // For example, max 1000 at scale 3 gives 334 + 1 = 335.
            int m = max/ scale + 1;
            if (max % scale > 0)
                m++;
            // Each cell is 10 pixels wide and j counts cells starting one past the scroll value.
            // Every fifth cell is shaded and labelled with its frame number j * scale, and each
            // cell's tick marks are drawn and its RAM state queried with j - 1.
            for (int i = 0, j = hScrollBar1.Value + 1; i < label1.Width && j <= m; i += 10, j++)
            {
                if (j % 5 <= 0)
                {
                    g.FillRectangle(System.Drawing.Brushes.LightGray, new System.Drawing.Rectangle(i, 0, 11, label1.Height));
                    g.DrawString((j * scale).ToString(), label1.Font, System.Drawing.Brushes.Black, new System.Drawing.PointF((float)i, (float)3));
                }
                g.DrawLine(System.Drawing.Pens.Black, i, 0, i, 2);
                g.DrawLine(System.Drawing.Pens.Black, i, label1.Height - 2, i, label1.Height);

                CheckRamEventArgs ce = new CheckRamEventArgs(j - 1);
                OnCheckRamRequest(ce);
                if (ce.Check)
                    g.FillRectangle(System.Drawing.Brushes.Lime, new System.Drawing.Rectangle(i, label1.Height - 2, 11, label1.Height));
            }
            // Converts the cursor frame to pixels: (cursor / scale - scroll value) * 10. Cursor
            // 250, scale 5 and scroll 40 give 100 pixels; anything off the strip is not drawn.
            int CursorLocation = cursorPosition / scale - hScrollBar1.Value;
            CursorLocation *= 10;
            if (CursorLocation >= 0 && CursorLocation <= label1.Width)
            {
                System.Drawing.Brush newBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(127, 255, 64, 127));
                g.FillRectangle(newBrush, CursorLocation, 0, 11, label1.Height);
                newBrush.Dispose();
            }
        }

        void label1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // Converts a pixel to a frame: (X / 10 + scroll value) * scale. X 37 at scroll 40
                // and scale 5 gives frame 215. The CursorPosition setter ignores frames outside
                // the timeline.
                this.CursorPosition = (e.X / 10 + this.hScrollBar1.Value) * scale;
                this.click = true;
            }
        }

        void label1_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.click)
            {
                // Within 10 pixels of the right edge the view scrolls 10 cells right, clamped to
                // Maximum - 9 cells. Near the left edge it scrolls 10 cells left, clamped to 0.
                // The cursor then follows the mouse.
                if (this.label1.Width - e.X < 10)
                {
                    if (hScrollBar1.Value + 10 <= this.hScrollBar1.Maximum - 9)
                        this.Position += 10 * scale;
                    else
                        this.Position = (this.hScrollBar1.Maximum - 9) * scale;
                }
                else if (e.X < 10)
                {
                    if (this.hScrollBar1.Value - 10 < 0)
                        this.Position = 0;
                    else
                        this.Position -= 10 * scale;
                }
                this.CursorPosition = (e.X / 10 + this.hScrollBar1.Value) * scale;
            }
        }

        void label1_MouseUp(object sender, MouseEventArgs e)
        {
            this.click = false;
        }

        private void label3_Click(object sender, EventArgs e)
        {
            // Toggles hiding of shy tracks, swaps the icon, tells every track, rebuilds the panel
            // and drops hidden tracks from the selection.
            shy = !shy;

            if (shy)
                label3.Image = Properties.Resources.sh4;
            else
                label3.Image = Properties.Resources.sh3;

            for (int i = 0; i < this.tracks.Count; i++)
            {
                this.tracks[i].ShyOn = shy;
            }
            TrackReLayout();
            RefreshSelect();
        }

        void scaleBar1_ScaleChange(object sender, EventArgs e)
        {
            // Setting TimelineScale also rescales the scroll bar and scrolls to the cursor before
            // listeners are told.
            this.TimelineScale = scaleBar1.ReduceScale;
            OnScaleChanged(e);
        }

        #region レンダラー

        void render_HistoryRequest(object sender, HistoryEventArgs e)
        {
            OnHistoryRequest(sender, e);
        }

        #endregion

        #region IndexSortedList

        void selected_RequestRefresh(object sender, EventArgs e)
        {
            RefreshSelect();
        }

        #endregion

        #region トラック

        void track_Enter(object sender, EventArgs e)
        {
            // When shy mode is on, a hidden track cannot become selected. A SelectEnterEventArgs
            // forces a single selection; otherwise the Ctrl state decides between replacing and
            // toggling.
            TimelineTrack track = (TimelineTrack)sender;

            if (!shy || !track.Shy)
            {
                if (e is SelectEnterEventArgs)
                {
                    SetSelected(track, false, true);
                }
                else
                {
                    SetSelected(track, this.ctrl, false);
                }
            }
        }

        void track_MouseDown(object sender, MouseEventArgs e)
        {
            // Begins a possible drag and snapshots every track's Turn, so MouseUp can tell whether
            // anything moved and record the old order.
            this.move = true;
            this.changed = false;
            this.clickPoint = e.Y;
            turn.Clear();
            for (int i = 0; i < tracks.Count; i++)
            {
                turn.Add(tracks[i], tracks[i].Turn);
            }
        }

        void track_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.move)
            {
                TimelineTrack track = (TimelineTrack)sender;
                // Rows moved, truncated toward zero, so the drag steps only after a full track
                // height: with height 40, a drag of 95 pixels gives 2. Only a selected track can
                // be dragged, since n is its position in the selection.
                int t = (e.Y - this.clickPoint) / track.RestoreHeight;
                int n = selected.IndexOfValue(track);
                int i = track.Turn;
                if (t > 0 && n > -1)
                {
                    // Room check for moving down. The dragged track plus the n selected after it
                    // must stay above the last row: with 5 tracks, 2 selected and the first of
                    // them at Turn 2, 2 + 2 - 0 = 4 < 5, so a move is possible.
                    if (i + selected.Count - n < tracks.Count)
                    {
                        int m = 0;
                        // In shy mode, m counts the hidden tracks directly below; starting the
                        // step loop at -m adds m steps so those tracks are jumped over.
                        if (shy)
                        {
                            for (; track.Turn + 1 + m < tracks.Count; )
                            {
                                if (tracks[track.Turn + 1 + m].Shy)
                                    m++;
                                else
                                    break;
                            }
                        }
                        for (int g = -m; g < t; g++)
                        {
                            if (i + selected.Count - n < tracks.Count)
                            {
                                // Each step packs the selected tracks after n directly below the
                                // dragged track's next slot. Those currently above their target
                                // move first, furthest target first, then those below, so each
                                // move does not disturb a later one. The dragged track then swaps
                                // with its lower neighbour.
                                List<KeyValuePair<TimelineTrack, int>> greaterList = new List<KeyValuePair<TimelineTrack, int>>();
                                List<KeyValuePair<TimelineTrack, int>> lessList = new List<KeyValuePair<TimelineTrack, int>>();
                                for (int j = n + 1; j < selected.Count; j++)
                                {
                                    TimelineTrack t1 = selected.GetValue(j);
                                    int t2 = track.Turn + j + 1 - n;
                                    if (t1.Turn > t2)
                                    {
                                        greaterList.Add(new KeyValuePair<TimelineTrack, int>(t1, t2));
                                    }
                                    else if (t1.Turn < t2)
                                    {
                                        lessList.Add(new KeyValuePair<TimelineTrack, int>(t1, t2));
                                    }
                                }
                                lessList.Sort((x, y) =>
                                {
                                    return y.Value - x.Value;
                                });
                                for (int j = 0; j < lessList.Count; j++)
                                {
                                    KeyValuePair<TimelineTrack, int> k = lessList[j];
                                    TurnChangeNoReLayout(k.Key, k.Value);
                                }
                                for (int j = 0; j < greaterList.Count; j++)
                                {
                                    KeyValuePair<TimelineTrack, int> k = greaterList[j];
                                    TurnChangeNoReLayout(k.Key, k.Value);
                                }
                                tracks[track.Turn + 1].Turn--;
                                track.Turn++;
                                tracks.Sort((x, y) =>
                                {
                                    return x.Turn - y.Turn;
                                });
                            }
                            // The selected tracks before n are packed directly above the dragged
                            // track, in the rows Turn - 1, Turn - 2, and so on.
                            for (int j = n - 1; j > -1; j--)
                            {
                                TurnChangeNoReLayout(selected.GetValue(j), track.Turn + j - n);
                            }
                            i = track.Turn;
                        }
                        // The panel and parent lists are rebuilt once per mouse move, after all
                        // steps, rather than after each swap.
                        TrackReLayout();
                        for (int j = 0; j < tracks.Count; j++)
                        {
                            tracks[j].RefreshParentList();
                        }
                        this.changed = true;
                    }
                }
                else if (t < 0 && i > n)
                {
                    // Moving up needs i > n, meaning there are more rows above the dragged track
                    // than selected tracks before it. c counts hidden shy tracks directly above,
                    // and the loop from c down to t adds those steps.
                    int c = 0;
                    if (shy)
                    {
                        for (; track.Turn - c > 0; )
                        {
                            if (tracks[track.Turn - 1 - c].Shy)
                                c++;
                            else
                                break;
                        }
                    }
                    for (int j = c; j > t; j--)
                    {
                        if (i > n)
                        {
                            // Mirror of the downward step: the selected tracks before n are packed
                            // above the dragged track's new slot, those below their target first,
                            // nearest target first, then the dragged track swaps with its upper
                            // neighbour.
                            List<KeyValuePair<TimelineTrack, int>> greaterList = new List<KeyValuePair<TimelineTrack, int>>();
                            List<KeyValuePair<TimelineTrack, int>> lessList = new List<KeyValuePair<TimelineTrack, int>>();
                            for (int k = n - 1; k > -1; k--)
                            {
                                TimelineTrack t1 = selected.GetValue(k);
                                int t2 = track.Turn - n + k - 1;
                                if (t1.Turn > t2)
                                {
                                    greaterList.Add(new KeyValuePair<TimelineTrack, int>(t1, t2));
                                }
                                else if (t1.Turn < t2)
                                {
                                    lessList.Add(new KeyValuePair<TimelineTrack, int>(t1, t2));
                                }
                            }
                            greaterList.Sort((x, y) =>
                            {
                                return x.Value - y.Value;
                            });
                            for (int k = 0; k < lessList.Count; k++)
                            {
                                KeyValuePair<TimelineTrack, int> m = lessList[k];
                                TurnChangeNoReLayout(m.Key, m.Value);
                            }
                            for (int k = 0; k < greaterList.Count; k++)
                            {
                                KeyValuePair<TimelineTrack, int> m = greaterList[k];
                                TurnChangeNoReLayout(m.Key, m.Value);
                            }
                            tracks[track.Turn - 1].Turn++;
                            track.Turn--;
                            tracks.Sort((x, y) =>
                            {
                                return x.Turn - y.Turn;
                            });
                        }
                        // The selected tracks after n are then packed directly below the dragged
                        // track.
                        for (int k = n + 1; k < selected.Count; k++)
                        {
                            TurnChangeNoReLayout(selected.GetValue(k), track.Turn + k - n);
                        }
                        i = track.Turn;
                    }
                    TrackReLayout();
                    for (int j = 0; j < tracks.Count; j++)
                    {
                        tracks[j].RefreshParentList();
                    }
                    this.changed = true;
                }
            }
        }

        void track_MouseUp(object sender, MouseEventArgs e)
        {
            this.move = false;
            // A drag can return tracks to where they started, so history is recorded only if some
            // Turn differs from the snapshot.
            if (changed)
            {
                this.changed = false;
                for (int i = 0; i < tracks.Count; i++)
                {
                    if (turn[tracks[i]] != tracks[i].Turn)
                    {
                        changed = true;
                        break;
                    }
                }
                if (changed)
                {
                    // Maps each track to its old and new Turn. The same action serves both
                    // directions: undo applies the old Turns, redo the new ones, then sorts,
                    // relays out and refreshes parents and the selection.
                    Dictionary<TimelineTrack, KeyValuePair<int, int>> dic = new Dictionary<TimelineTrack, KeyValuePair<int, int>>();
                    for (int i = 0; i < tracks.Count; i++)
                    {
                        TimelineTrack t = tracks[i];
                        dic.Add(t, new KeyValuePair<int, int>(turn[t], t.Turn));
                    }
                    syreMex.History.Action<Dictionary<TimelineTrack, KeyValuePair<int, int>>, bool> h = (list, undo) =>
                    {
                        if (undo)
                        {
                            for (int i = 0; i < tracks.Count; i++)
                            {
                                tracks[i].Turn = list[tracks[i]].Key;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < tracks.Count; i++)
                            {
                                tracks[i].Turn = list[tracks[i]].Value;
                            }
                        }
                        tracks.Sort((x, y) =>
                        {
                            return x.Turn - y.Turn;
                        });
                        TrackReLayout();
                        for (int i = 0; i < this.tracks.Count; i++)
                        {
                            this.tracks[i].RefreshParentList();
                        }
                        RefreshSelect();
                    };
                    OnHistoryRequest(this, HistoryFactory.MakeSingle(h, new object[] { dic, true }, new object[] { dic, false }, HistoryType.Timeline_TrackMove));
                    RefreshSelect();
                }
            }
        }

        void track_KeyUp(object sender, KeyEventArgs e)
        {
            this.OnKeyUp(e);
        }

        void track_KeyDown(object sender, KeyEventArgs e)
        {
            this.OnKeyDown(e);
        }

        void track_OverMouse(object sender, OverMouseEventArgs e)
        {
            // e.Range is in cells. The new scroll value is clamped between 0 and Maximum - 9 cells
            // before it is converted back to frames.
            int range = hScrollBar1.Value + e.Range;
            if (range > hScrollBar1.Maximum - 9)
            {
                Position = (hScrollBar1.Maximum - 9) * scale;
            }
            else if (range < 0)
            {
                Position = 0;
            }
            else
            {
                Position += e.Range * scale;
            }
            label1.Refresh();
        }

        void track_HistoryRequest(object sender, HistoryEventArgs e)
        {
            OnHistoryRequest(sender, e);
        }

        void track_TrackHeightChanged(object sender, EventArgs e)
        {
            if (sender is TimelineTrack)
            {
                TimelineTrack track = (TimelineTrack)sender;
                // Re-stacks every visible track below the resized one; i advances only to visible
                // tracks, so hidden shy tracks do not leave gaps.
                int i = track.Turn;
                for (int j = i + 1; j < tracks.Count; j++)
                {
                    if(!shy || !tracks[j].Shy)
                    {
                        tracks[j].Top = tracks[i].Top + tracks[i].Height;
                        i = j;
                    }
                }
            }
        }

        void track_RefreshParentRequest(object sender, EventArgs e)
        {
            // A track asked for the parent lists to be rebuilt, and every track is refreshed so
            // they all agree.
            for (int i = 0; i < tracks.Count; i++)
            {
                tracks[i].RefreshParentList();
            }
        }

        void track_TimelineEnableChanged(object sender, EventArgs e)
        {
            TimelineTrack track = (TimelineTrack)sender;
            // With several tracks selected, the sender's new state is copied to all of them and
            // one entry is recorded. The sender has already toggled, so it is appended with the
            // opposite value as its old state; being applied last on undo, that entry corrects the
            // value recorded for it inside the selection.
            if (this.selected.Count > 1)
            {
                List<TimelineTrack> list = new List<TimelineTrack>(this.selected.Values);
                List<bool> valList = new List<bool>();
                for (int i = 0; i < list.Count; i++)
                {
                    valList.Add(list[i].EnableTimeline);
                    list[i].EnableTimeline = track.EnableTimeline;
                }
                list.Add(track);
                valList.Add(!track.EnableTimeline);
                syreMex.History.Action<TimelineTrack[], bool[]> h = (ts, undo) =>
                {
                    for (int i = 0; i < ts.Length; i++)
                    {
                        ts[i].EnableTimeline = undo[i];
                    }
                };
                syreMex.History.Action<TimelineTrack[], bool> h2 = (ts, redo) =>
                {
                    for (int i = 0; i < ts.Length; i++)
                    {
                        ts[i].EnableTimeline = redo;
                    }
                };
                OnHistoryRequest(this, HistoryFactory.MakeDual(h, h2, new object[] { list.ToArray(), valList.ToArray() }, new object[] { list.ToArray(), track.EnableTimeline }, HistoryType.Timeline_TrackEnabled));
            }
            else
            {
                // With one or no other selection, only the sender's toggle is recorded, with undo
                // restoring the opposite state.
                syreMex.History.Action<TimelineTrack, bool> h = (ts, en) =>
                {
                    ts.EnableTimeline = en;
                };
                OnHistoryRequest(this, HistoryFactory.MakeSingle(h, new object[] { track, !track.EnableTimeline }, new object[] { track, track.EnableTimeline }, HistoryType.Timeline_TrackEnabled));
            }
        }

        void track_ShyChanged(object sender, EventArgs e)
        {
            TimelineTrack track = (TimelineTrack)sender;
            // Copies the sender's Shy flag to every selected track; no history is recorded. The
            // panel is rebuilt only when shy mode is hiding tracks.
            if (this.selected.Count > 1)
            {
                List<TimelineTrack> list = new List<TimelineTrack>(this.selected.Values);
                for (int i = 0; i < list.Count; i++)
                {
                    list[i].Shy = track.Shy;
                }
            }
            if (this.shy)
            {
                this.TrackReLayout();
                this.RefreshSelect();
            }
        }

        void リネーム_Click(object sender, EventArgs e)
        {
            // The track comes from the context menu's source control. A rename is not recorded in
            // history.
            TimelineTrack track = (TimelineTrack)((ContextMenuStrip)(((ToolStripMenuItem)sender).Owner)).SourceControl;
            TimelineRenameWindow rw = new TimelineRenameWindow();
            rw.TimelineName = track.TimelineName;
            if (rw.ShowDialog() == DialogResult.OK)
            {
                track.TimelineName = rw.TimelineName;
            }
        }

        void トラックの削除_Click(object sender, EventArgs e)
        {
            // Removes every selected track as one history entry, whichever track the menu was
            // opened on.
            if (selected.Count > 0)
            {
                TimelineTrack[] array = new TimelineTrack[selected.Count];
                selected.Values.CopyTo(array, 0);
                Remove(array);
                selected.Clear();
            }
        }

        void アイテムコード_Click(object sender, EventArgs e)
        {
            // Copies the track's code to the clipboard as decimal text.
            Clipboard.SetText(((TimelineTrack)((ContextMenuStrip)(((ToolStripMenuItem)sender).Owner)).SourceControl).TimelineCode.ToString());
        }

        void 下に移動_Click(object sender, EventArgs e)
        {
            // Acts only when the clicked track is in the selection. It takes one downward step
            // with the same packing as the drag code, using the turn snapshot and the changed
            // flag.
            if (selected.Count > 0)
            {
                TimelineTrack track = (TimelineTrack)((ContextMenuStrip)(((ToolStripMenuItem)sender).Owner)).SourceControl;
                if (selected.ContainsValue(track))
                {
                    int n = selected.IndexOfValue(track);
                    if (n > -1)
                    {
                        int i = track.Turn;
                        turn.Clear();
                        for (int j = 0; j < tracks.Count; j++)
                        {
                            turn.Add(tracks[j], tracks[j].Turn);
                        }
                        if (i + selected.Count - n < tracks.Count)
                        {
                            List<KeyValuePair<TimelineTrack, int>> greaterList = new List<KeyValuePair<TimelineTrack, int>>();
                            List<KeyValuePair<TimelineTrack, int>> lessList = new List<KeyValuePair<TimelineTrack, int>>();
                            for (int j = n + 1; j < selected.Count; j++)
                            {
                                TimelineTrack t1 = selected.GetValue(j);
                                int t2 = track.Turn + j + 1 - n;
                                if (t1.Turn > t2)
                                {
                                    greaterList.Add(new KeyValuePair<TimelineTrack, int>(t1, t2));
                                }
                                else if (t1.Turn < t2)
                                {
                                    lessList.Add(new KeyValuePair<TimelineTrack, int>(t1, t2));
                                }
                            }
                            lessList.Sort((x, y) =>
                            {
                                return y.Value - x.Value;
                            });
                            for (int j = 0; j < lessList.Count; j++)
                            {
                                KeyValuePair<TimelineTrack, int> k = lessList[j];
                                TurnChangeNoReLayout(k.Key, k.Value);
                            }
                            for (int j = 0; j < greaterList.Count; j++)
                            {
                                KeyValuePair<TimelineTrack, int> k = greaterList[j];
                                TurnChangeNoReLayout(k.Key, k.Value);
                            }
                            tracks[track.Turn + 1].Turn--;
                            track.Turn++;
                            tracks.Sort((x, y) =>
                            {
                                return x.Turn - y.Turn;
                            });
                            this.changed = true;
                        }
                        for (int j = n - 1; j > -1; j--)
                        {
                            // Packing the earlier-selected tracks can also count as a change even
                            // when the step itself had no room.
                            changed |= TurnChangeNoReLayout(selected.GetValue(j), track.Turn + j - n);
                        }
                        if (changed)
                        {
                            TrackReLayout();
                            for (int j = 0; j < tracks.Count; j++)
                            {
                                tracks[j].RefreshParentList();
                            }
                            // History is built the same way as at drag MouseUp, from the snapshot
                            // and the current Turns.
                            Dictionary<TimelineTrack, KeyValuePair<int, int>> dic = new Dictionary<TimelineTrack, KeyValuePair<int, int>>();
                            for (int j = 0; j < tracks.Count; j++)
                            {
                                TimelineTrack t = tracks[j];
                                dic.Add(t, new KeyValuePair<int, int>(turn[t], t.Turn));
                            }
                            syreMex.History.Action<Dictionary<TimelineTrack, KeyValuePair<int, int>>, bool> h = (list, undo) =>
                            {
                                //redo == false
                                if (undo)
                                {
                                    for (int m = 0; m < tracks.Count; m++)
                                    {
                                        tracks[m].Turn = list[tracks[m]].Key;
                                    }
                                }
                                else
                                {
                                    for (int m = 0; m < tracks.Count; m++)
                                    {
                                        tracks[m].Turn = list[tracks[m]].Value;
                                    }
                                }
                                tracks.Sort((x, y) =>
                                {
                                    return x.Turn - y.Turn;
                                });
                                TrackReLayout();
                                for (int m = 0; m < this.tracks.Count; m++)
                                {
                                    this.tracks[m].RefreshParentList();
                                }
                                RefreshSelect();
                            };
                            OnHistoryRequest(this, HistoryFactory.MakeSingle(h, new object[] { dic, true }, new object[] { dic, false }, HistoryType.Timeline_TrackMove));
                            RefreshSelect();
                        }
                    }
                }
            }
        }

        void 上に移動_Click(object sender, EventArgs e)
        {
            // Mirror of 下に移動_Click: one upward step when there is room above, then packs the
            // later-selected tracks below it.
            if (selected.Count > 0)
            {
                TimelineTrack track = (TimelineTrack)((ContextMenuStrip)(((ToolStripMenuItem)sender).Owner)).SourceControl;
                if (selected.ContainsValue(track))
                {
                    int n = selected.IndexOfValue(track);
                    if (n > -1)
                    {
                        int i = track.Turn;
                        turn.Clear();
                        for (int j = 0; j < tracks.Count; j++)
                        {
                            turn.Add(tracks[j], tracks[j].Turn);
                        }
                        if (i > n)
                        {
                            List<KeyValuePair<TimelineTrack, int>> greaterList = new List<KeyValuePair<TimelineTrack, int>>();
                            List<KeyValuePair<TimelineTrack, int>> lessList = new List<KeyValuePair<TimelineTrack, int>>();
                            for (int j = n - 1; j > -1; j--)
                            {
                                TimelineTrack t1 = selected.GetValue(j);
                                int t2 = track.Turn - n + j - 1;
                                if (t1.Turn > t2)
                                {
                                    greaterList.Add(new KeyValuePair<TimelineTrack, int>(t1, t2));
                                }
                                else if (t1.Turn < t2)
                                {
                                    lessList.Add(new KeyValuePair<TimelineTrack, int>(t1, t2));
                                }
                            }
                            greaterList.Sort((x, y) =>
                            {
                                return x.Value - y.Value;
                            });
                            for (int j = 0; j < lessList.Count; j++)
                            {
                                KeyValuePair<TimelineTrack, int> k = lessList[j];
                                TurnChangeNoReLayout(k.Key, k.Value);
                            }
                            for (int j = 0; j < greaterList.Count; j++)
                            {
                                KeyValuePair<TimelineTrack, int> k = greaterList[j];
                                TurnChangeNoReLayout(k.Key, k.Value);
                            }
                            tracks[track.Turn - 1].Turn++;
                            track.Turn--;
                            tracks.Sort((x, y) =>
                            {
                                return x.Turn - y.Turn;
                            });
                            this.changed = true;
                        }
                        for (int j = n + 1; j < selected.Count; j++)
                        {
                            changed |= TurnChangeNoReLayout(selected.GetValue(j), track.Turn + j - n);
                        }
                        if (changed)
                        {
                            TrackReLayout();
                            for (int j = 0; j < tracks.Count; j++)
                            {
                                tracks[j].RefreshParentList();
                            }
                            Dictionary<TimelineTrack, KeyValuePair<int, int>> dic = new Dictionary<TimelineTrack, KeyValuePair<int, int>>();
                            for (int j = 0; j < tracks.Count; j++)
                            {
                                TimelineTrack t = tracks[j];
                                dic.Add(t, new KeyValuePair<int, int>(turn[t], t.Turn));
                            }
                            syreMex.History.Action<Dictionary<TimelineTrack, KeyValuePair<int, int>>, bool> h = (list, undo) =>
                            {
                                //redo == false
                                if (undo)
                                {
                                    for (int m = 0; m < tracks.Count; m++)
                                    {
                                        tracks[m].Turn = list[tracks[m]].Key;
                                    }
                                }
                                else
                                {
                                    for (int m = 0; m < tracks.Count; m++)
                                    {
                                        tracks[m].Turn = list[tracks[m]].Value;
                                    }
                                }
                                tracks.Sort((x, y) =>
                                {
                                    return x.Turn - y.Turn;
                                });
                                TrackReLayout();
                                for (int m = 0; m < this.tracks.Count; m++)
                                {
                                    this.tracks[m].RefreshParentList();
                                }
                                RefreshSelect();
                            };
                            OnHistoryRequest(this, HistoryFactory.MakeSingle(h, new object[] { dic, true }, new object[] { dic, false }, HistoryType.Timeline_TrackMove));
                            RefreshSelect();
                        }
                    }
                }
            }
        }

        void 入れ替え_Click(object sender, EventArgs e)
        {
            // Asks the owner for replacement media through MediaChange. An empty Path means
            // cancelled, and choosing the same input shows an error.
            TimelineTrack track = (TimelineTrack)((ContextMenuStrip)(((ToolStripMenuItem)sender).Owner)).SourceControl;
            MediaChangeEventArgs me = new MediaChangeEventArgs(track.Info.Type);
            OnMediaChange(me);
            if (!string.IsNullOrEmpty(me.Path))
            {
                if (track.Input != me.Input)
                {
                    TimeLineData img = track.SaveTimeline();
                    // The name follows the new file only if it still equals the old file's name,
                    // so a user-set name is kept.
                    if (track.TimelineName.Equals(System.IO.Path.GetFileNameWithoutExtension(img.Filename)))
                    {
                        img.TimelineName = System.IO.Path.GetFileNameWithoutExtension(me.Path);
                    }
                    img.Filename = me.Path;
                    // The new track reuses the saved code, effects state and material, then
                    // replaces the old one at the same Turn. Undo and redo call ChangeTimeline
                    // with the two tracks in swapped order.
                    TimelineTrack newTrack = new TimelineTrack(img.TimelineName, img.TimelineCode, me.Input, host, tracks, renderType);
                    newTrack.LoadTimeline(img, me.Effects, host);
                    newTrack.LoadMaterial(img.Material);
                    ChangeTimeline(track, ProcessingTrack(newTrack));
                    syreMex.History.Action<TimelineTrack, TimelineTrack> h2 = new syreMex.History.Action<TimelineTrack, TimelineTrack>(ChangeTimeline);
                    OnHistoryRequest(this, HistoryFactory.MakeSingle(h2, new object[] { newTrack, track }, new object[] { track, newTrack }, HistoryType.Timeline_ChangeMedia));
                }
                else
                {
                    MessageBox.Show("元のタイムラインと同じものです", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        #endregion

        /// <summary>
        /// カーソルの位置まで移動
        /// </summary>
        void カーソルの位置まで移動MToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Scrolls so the cursor cell is at the left edge of the view.
            this.Position = this.cursorPosition;
        }

        #endregion
    }
}
