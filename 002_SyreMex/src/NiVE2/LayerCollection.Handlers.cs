/*
 * Backs a timeline view of one composition. The ICompositionControl members pass resolution, frame
 * cursor, length and rendering straight to composition and su, and send clipboard and edit
 * commands to the layer operations. The control handlers keep the two panels scrolled together and
 * turn layer-control events into point moves, repaints and history entries. Most menu handlers
 * follow one order: read the old value, apply the new one, and only if it differs raise
 * OnHistoryRequest with a setter and its before and after arguments. Undo and redo then replay the
 * change through that same setter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NiVE2.Core;
using NiVE2.Drawing;
using NiVE2.Utils;
using NiVE2.Utils.History;

namespace NiVE2
{
    /// <summary>
    /// LayerCollection のうち、デザイナとコンストラクタがつなぐイベントハンドラと、タイムラインに表示するコンポジションとしての操作(ICompositionControl)
    /// </summary>
    internal partial class LayerCollection : ICompositionControl
    {
        #region ICompositionControl メンバ

        public double ResolutionRate
        {
            get { return composition.ResolutionRate; }
            set { composition.ResolutionRate = value; }
        }

        public double FrameCursor
        {
            get { return su.FrameCursor; }
            set { su.FrameCursor = value; }
        }

        public double FrameRate
        {
            get { return composition.FrameRate; }
        }

        public double Length
        {
            get { return composition.Length; }
        }

        /// <summary>
        /// Subscriptions are handed straight to su's event, so no handler list is kept on this
        /// object.
        /// </summary>
        public event EventHandler FrameCursorChanged
        {
            add { su.FrameCursorChanged += value; }
            remove { su.FrameCursorChanged -= value; }
        }

        public void SetFrameCursorFromPreview(double time)
        {
            su.SetFrameCursorFromPreview(time);
        }

        public void FireFrameCursorChanged()
        {
            su.FireFrameCursorChanged();
        }

        public CopyData Copy()
        {
            return CopyLayer();
        }

        public CopyData Cut()
        {
            return CutLayer();
        }

        /// <summary>
        /// Only layer and effect data are pasted; any other ObjectType is ignored without notice.
        /// </summary>
        public void Paste(CopyData data)
        {
            if (data.Type == ObjectType.Layer)
                PasteLayer(data);
            else if (data.Type == ObjectType.Effect)
                PasteEffect(data);
        }

        public void Delete()
        {
            DeleteLayer();
        }

        public void Clone()
        {
            CloneLayer();
        }

        public void Divide()
        {
            DivideLayer();
        }

        public bool CheckAudio()
        {
            return composition.CheckAudio();
        }

        public NBitmap RenderingImage(double time)
        {
            return composition.RenderingImage(time);
        }

        public byte[] RenderingAudio(double time, double length)
        {
            return composition.RenderingAudio(time, length);
        }

        #endregion

        #region コントロールのイベント

        private void LayerCollection_VisibleChanged(object sender, EventArgs e)
        {
            //非表示の間に変わった大きさに合わせる
            if (Visible)
            {
                // While hidden the panels may have been resized without their scroll range being
                // updated, so both are refreshed as soon as the control becomes visible.
                RefreshScrollBarValue();
                renderablePanel1.Refresh();
            }
        }

        private void LayerPanel_SizeChanged(object sender, EventArgs e)
        {
            // The timeline panel fills what is left after split, the scroll bar and one spare
            // pixel; for example, Width 800, split 300 and a 17-pixel bar give 482.
            renderablePanel1.Width = Width - split - vScrollBar1.Width - 1;
            RefreshScrollBarValue();
        }

        private void vScrollBar1_ValueChanged(object sender, EventArgs e)
        {
            // Both panels take the negated scroll value, so the rows scroll together; for example,
            // a value of 40 draws both with content shifted 40 pixels up.
            turnChangeablePanel1.YPosition = -vScrollBar1.Value;
            renderablePanel1.YPosition = -vScrollBar1.Value;
            renderablePanel1.Refresh();
        }

        private void renderablePanel1_PrePaint(object sender, PaintEventArgs e)
        {
            //コンポジションの終わりより後ろを暗くする
            if (composition != null)
            {
                // Converts the composition end into a panel x coordinate; for example, padding 10,
                // MaxFrame 300, FramePerPixel 2 and Position 100 give 10 + 600 - 100 = 510, so on
                // a 700-wide panel the strip from 510, 190 wide, is darkened.
                int end = timelineLeftPadding + (int)(su.MaxFrame * su.FramePerPixel) - su.Position;
                if (end < renderablePanel1.Width)
                    e.Graphics.FillRectangle(SystemBrushes.ControlDark, end, 0, renderablePanel1.Width - end, renderablePanel1.Height);
            }
        }

        private void turnChangeablePanel1_MouseDown(object sender, MouseEventArgs e)
        {
            //レイヤーのない所をクリックしたら選択を外す
            if (e.Button == MouseButtons.Left)
            {
                RemoveSelectAll();
                if (last != null)
                    last.ResetSelect();
            }
        }

        private void turnChangeablePanel1_SelectChanged(object sender, EventArgs e)
        {
            OnSelectLayerChange();
            renderablePanel1.Refresh();
        }

        private void layer_MoveInPoint(object sender, HaveValueEventArgs<double> e)
        {
            MovePoint((LayerControl)sender, e.Value, true);
        }

        private void layer_MoveOutPoint(object sender, HaveValueEventArgs<double> e)
        {
            MovePoint((LayerControl)sender, e.Value, false);
        }

        private void layer_RefreshRequest(object sender, HaveValueEventArgs<Rectangle> e)
        {
            Rectangle rect = e.Value;
            // A negative width means repaint the whole row, so it is widened to the full panel
            // width.
            if (rect.Width < 0)
                rect.Width = renderablePanel1.Width;
            // The sender gives a rectangle in its own coordinates, and adding its Top moves it
            // into the shared panel's coordinates.
            rect.Y += ((Control)sender).Top;
            renderablePanel1.Invalidate(rect);
            // Update after Invalidate paints the region at once instead of waiting for the next
            // paint message.
            renderablePanel1.Update();
        }

        private void layer_HistoryRequest(object sender, HistoryEventArgs e)
        {
            OnHistoryRequest(sender, e);
        }

        #endregion

        #region コンポジションのメニュー

        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            double rate = composition.ResolutionRate;
            // The doubles are compared exactly, so a rate equal to none of the five constants
            // leaves every item unchecked.
            画質FToolStripMenuItem.Checked = rate == GeneralUtils.FullResolution;
            画質HToolStripMenuItem.Checked = rate == GeneralUtils.HalfResolution;
            画質TToolStripMenuItem.Checked = rate == GeneralUtils.ThirdResolution;
            画質QToolStripMenuItem.Checked = rate == GeneralUtils.QuarterResolution;
            画質OToolStripMenuItem.Checked = rate == GeneralUtils.OctetResolution;
        }

        /// <summary>
        /// Shared by all five resolution items, which are told apart by sender; clicking the rate
        /// already in use changes nothing, and the check below then records no history.
        /// </summary>
        private void 画質RToolStripMenuItem_Click(object sender, EventArgs e)
        {
            double oRate = composition.ResolutionRate;
            if (sender == 画質FToolStripMenuItem)
                composition.ResolutionRate = GeneralUtils.FullResolution;
            else if (sender == 画質HToolStripMenuItem)
                composition.ResolutionRate = GeneralUtils.HalfResolution;
            else if (sender == 画質TToolStripMenuItem)
                composition.ResolutionRate = GeneralUtils.ThirdResolution;
            else if (sender == 画質QToolStripMenuItem)
                composition.ResolutionRate = GeneralUtils.QuarterResolution;
            else if (sender == 画質OToolStripMenuItem)
                composition.ResolutionRate = GeneralUtils.OctetResolution;

            if (composition.ResolutionRate != oRate)
            {
                // The history lambda takes the composition as an argument, so undo and redo apply
                // oRate or the new rate to that composition.
                OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(
                    new Utils.Action<ICompositionProperty, double>((c, rate) => c.ResolutionRate = rate),
                    new object[] { composition, oRate }, new object[] { composition, composition.ResolutionRate }), HistoryMessage.ChangeResolutionRate));
            }
        }

        private void コンポジションの設定CToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog edits a clone, so a cancelled dialog leaves the original setting
            // untouched, and oSetting stays usable as the undo value.
            CompositionSetting oSetting = composition.Setting;
            using (CompositionSettingWindow window = new CompositionSettingWindow())
            {
                window.Setting = (CompositionSetting)oSetting.Clone();
                // Equals keeps an OK with no real change out of the history.
                if (window.ShowDialog() == DialogResult.OK && !oSetting.Equals(window.Setting))
                {
                    composition.Setting = window.Setting;
                    OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(
                        new Utils.Action<ICompositionProperty, CompositionSetting>((c, s) => c.Setting = s),
                        new object[] { composition, oSetting }, new object[] { composition, window.Setting }), HistoryMessage.ChangeCompositionSetting));
                }
            }
        }

        private void カメラCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddCamera();
        }

        private void テキストTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddText();
        }

        private void シェイプSToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddShape();
        }

        private void NullオブジェクトNToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddNullObject();
        }

        private void ライトLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddLight();
        }

        #endregion

        #region レイヤーのメニュー

        private void menu_Opening(object sender, CancelEventArgs e)
        {
            // The layer menu acts only on a LayerControl; opened anywhere else it is cancelled.
            lastShowMenuControl = menu.SourceControl as LayerControl;
            if (lastShowMenuControl == null)
            {
                e.Cancel = true;
                return;
            }
            //メニューは選択中のレイヤーに働くので、開いたレイヤーが選択されていなければそれだけを選択する
            if (!lastShowMenuControl.Selected)
            {
                turnChangeablePanel1.SelectChange(lastShowMenuControl, false, false);
                last.SelectLayer(lastShowMenuControl);
            }
            ((ToolStripMenuItem)menu.Items[menu.Items.Count - 1]).Checked = lastShowMenuControl.EnableLayerExpression;
        }

        private void effectMenu_Click(object sender, EventArgs e)
        {
            // Each effect item carries the effect Type in its Tag.
            AddEffect((Type)((ToolStripItem)sender).Tag);
        }

        private void 切り取りTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A null result means there was nothing to cut, and the clipboard is then left as it
            // was.
            CopyData data = CutLayer();
            if (data != null)
                Clipboard.SetData(DataFormats.Serializable, data);
        }

        private void コピーCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CopyData data = CopyLayer();
            if (data != null)
                Clipboard.SetData(DataFormats.Serializable, data);
        }

        private void 貼り付けPToolStripMenuItem_Click(object sender, EventArgs e)
        {
            IDataObject obj = Clipboard.GetDataObject();
            // Clipboard content that is missing or is not CopyData under the Serializable format
            // is ignored.
            CopyData data = obj != null ? obj.GetData(DataFormats.Serializable) as CopyData : null;
            if (data != null)
                Paste(data);
        }

        private void 削除EToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DeleteLayer();
        }

        private void 複製DToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CloneLayer();
        }

        private void 分割SToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DivideLayer();
        }

        private void アイテムの入れ替えIToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ILayerProperty[] layers = GetSelectedLayer();
            if (layers.Length > 0)
                OnItemChangeRequest(this, new HaveValueEventArgs<ILayerProperty[]>(layers));
        }

        private void エフェクトプリセットの読み込みLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = "NiVE2 エフェクトプリセット(*.nvep)|*.nvep";
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    // The chosen preset file is loaded into each selected layer in turn.
                    foreach (LayerControl lc in turnChangeablePanel1.GetSelected<LayerControl>())
                        lc.LoadEffectPreset(ofd.FileName);
                }
            }
        }

        private void 上に移動UToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MoveTurn(-1);
        }

        private void 下に移動DToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MoveTurn(1);
        }

        private void デュレーションの変更FToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ILayerProperty[] layers = GetSelectedLayer();
            if (layers.Length == 0)
                return;

            using (Form form = new Form())
            {
                Label label = new Label { Text = "デュレーション(秒)(&D):", AutoSize = true, Location = new Point(12, 15) };
                // The dialog is built in code and takes its first values from the first selected
                // layer only, but on OK they are applied to every selected layer.
                NumericUpDown time = new NumericUpDown { DecimalPlaces = 3, Maximum = 1000000, Location = new Point(130, 12), Width = 110 };
                // The lower limit is one frame rounded to milliseconds; at 30 fps, 1/30 = 0.0333…
                // gives 0.033.
                time.Minimum = (decimal)Math.Round(1.0 / composition.FrameRate, 3, MidpointRounding.AwayFromZero);
                // A duration below one frame is raised to the limit; at 30 fps, 0.01 is shown as
                // 0.033.
                time.Value = Math.Max(time.Minimum, (decimal)Math.Round(layers[0].Duration, 3));
                CheckBox reverse = new CheckBox { Text = "逆再生(&R)", AutoSize = true, Location = new Point(130, 42), Checked = layers[0].EnableReverse };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(84, 72) };
                Button cancel = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel, Location = new Point(165, 72) };
                form.Text = "デュレーションの変更";
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.MaximizeBox = form.MinimizeBox = form.ShowInTaskbar = false;
                form.StartPosition = FormStartPosition.CenterParent;
                form.ClientSize = new Size(252, 106);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                form.Controls.AddRange(new Control[] { label, time, reverse, ok, cancel });

                if (form.ShowDialog(this) == DialogResult.OK)
                    ChangeDuration(layers, (double)time.Value, reverse.Checked);
            }
        }

        /// <summary>
        /// Rename works only on the layer the menu was opened on, not on the whole selection.
        /// </summary>
        private void レイヤーのリネームNToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (lastShowMenuControl == null)
                return;

            ILayerProperty layer = lastShowMenuControl.Layer;
            using (NameWindow nameWindow = new NameWindow("レイヤーのリネーム", "レイヤーの名前"))
            {
                nameWindow.NameText = layer.ItemName;
                nameWindow.BaseText = layer.BaseItemName;
                if (nameWindow.ShowDialog() == DialogResult.OK && nameWindow.NameText != layer.ItemName)
                {
                    // The old name is read before SetLayerName overwrites it, and the history
                    // stores the ItemCode so that undo looks the layer up again by code.
                    string old = layer.ItemName;
                    SetLayerName(layer.ItemCode, nameWindow.NameText);
                    OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(new Utils.Action<int, string>(SetLayerName),
                        new object[] { layer.ItemCode, old }, new object[] { layer.ItemCode, nameWindow.NameText }), HistoryMessage.ChangeLayerName));
                }
            }
        }

        private void プリコンポーズPToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ILayerProperty[] layers = GetSelectedLayer();
            if (layers.Length > 0)
                OnPrecomposeRequest(new HaveValueEventArgs<KeyValuePair<ILayerProperty[], ICompositionProperty>>(
                    new KeyValuePair<ILayerProperty[], ICompositionProperty>(layers, composition)));
        }

        private void エクスプレッションを使用するXToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (lastShowMenuControl == null)
                return;

            // The new state is the opposite of the clicked layer's state, and every selected layer
            // is driven to it; for example, with the clicked layer A off and B on, en is true and
            // only A is recorded, so undo turns A off and leaves B on.
            bool en = !lastShowMenuControl.EnableLayerExpression;
            List<int> changed = new List<int>();
            foreach (LayerControl lc in turnChangeablePanel1.GetSelected<LayerControl>())
            {
                if (lc.EnableLayerExpression != en)
                    changed.Add(lc.Layer.ItemCode);
            }
            if (changed.Count > 0)
            {
                SetLayerExpression(changed.ToArray(), en);
                OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(new Utils.Action<int[], bool>(SetLayerExpression),
                    new object[] { changed.ToArray(), !en }, new object[] { changed.ToArray(), en }), HistoryMessage.ChangeEnableExpression));
            }
        }

        #endregion

        #region ハンドラの処理

        private ILayerProperty[] GetSelectedLayer()
        {
            // Order follows whatever GetSelected returns; an empty selection gives an empty array.
            return Array.ConvertAll(turnChangeablePanel1.GetSelected<LayerControl>(), x => x.Layer);
        }

        /// <summary>
        /// 選択中のレイヤーのインポイントまたはアウトポイントをフレーム単位で動かします
        /// </summary>
        private void MovePoint(LayerControl control, double value, bool inPoint)
        {
            // Dragging a selected layer's point moves the points of all selected layers; dragging
            // an unselected one moves only that layer.
            ILayerProperty[] layers = control.Selected ? GetSelectedLayer() : new ILayerProperty[] { control.Layer };
            List<KeyValuePair<ILayerProperty, double>> before = new List<KeyValuePair<ILayerProperty, double>>();
            List<KeyValuePair<ILayerProperty, double>> after = new List<KeyValuePair<ILayerProperty, double>>();
            for (int i = 0; i < layers.Length; i++)
            {
                double old = inPoint ? layers[i].InPoint : layers[i].OutPoint;
                // Snaps the target time to the step su.FramePerSecond and then to MinimumTimeDigit
                // decimals; for example, with a step of 0.04, old 1.0 and value 0.05, 1.05 / 0.04
                // = 26.25 rounds to 26, giving 1.04.
                double time = Math.Round(Math.Round((old + value) / su.FramePerSecond) * su.FramePerSecond, ReferenceData.MinimumTimeDigit, MidpointRounding.ToEven);
                if (inPoint)
                    layers[i].InPoint = time;
                else
                    layers[i].OutPoint = time;
                // The property is read back after assignment, so the history holds the value the
                // layer kept, and layers whose value did not change are left out.
                double now = inPoint ? layers[i].InPoint : layers[i].OutPoint;
                if (now != old)
                {
                    before.Add(new KeyValuePair<ILayerProperty, double>(layers[i], old));
                    after.Add(new KeyValuePair<ILayerProperty, double>(layers[i], now));
                }
            }

            if (before.Count > 0)
            {
                // Shared by undo and redo: it writes the recorded values back and then refreshes
                // the collection that GetCollection returns for this composition, if any.
                System.Action<KeyValuePair<ILayerProperty, double>[]> set = delegate(KeyValuePair<ILayerProperty, double>[] v)
                {
                    for (int i = 0; i < v.Length; i++)
                    {
                        if (inPoint)
                            v[i].Key.InPoint = v[i].Value;
                        else
                            v[i].Key.OutPoint = v[i].Value;
                    }
                    LayerCollection collection = GetCollection(composition.ItemCode);
                    if (collection != null)
                        collection.RenderablePanel.Refresh();
                };
                OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(set,
                    new object[] { before.ToArray() }, new object[] { after.ToArray() }), inPoint ? HistoryMessage.MoveInPoint : HistoryMessage.MoveOutPoint));
            }
            // Repaints even when no point moved.
            renderablePanel1.Refresh();
        }

        /// <summary>
        /// 選択中のレイヤーを上(-1)または下(1)へ1つ動かします
        /// </summary>
        private void MoveTurn(int d)
        {
            LayerControl[] select = turnChangeablePanel1.GetSelected<LayerControl>();
            //動かす側の端から順に動かす
            Array.Sort(select, (x, y) => -d * x.Turn.CompareTo(y.Turn));
            // Only that edge layer is checked against the limits; for example, with turns 0 and 2
            // selected and d = -1, 0 - 1 < 0 rejects the whole move.
            if (select.Length == 0 || select[0].Turn + d < 0 || select[0].Turn + d >= composition.Count)
                return;

            // The whole order is saved before and after the move, so undo and redo restore every
            // layer's turn through SetTurn.
            Dictionary<ILayerProperty, int> before = GetTurn();
            for (int i = 0; i < select.Length; i++)
                composition.TurnChange(select[i].Layer, select[i].Layer.Turn + d);
            RefreshControl();

            OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(new System.Action<Dictionary<ILayerProperty, int>>(SetTurn),
                new object[] { before }, new object[] { GetTurn() }), HistoryMessage.ChangeLayerTurn));
        }

        private Dictionary<ILayerProperty, int> GetTurn()
        {
            Dictionary<ILayerProperty, int> turn = new Dictionary<ILayerProperty, int>();
            foreach (ILayerProperty layer in composition.GetLayerProperty())
                turn.Add(layer, layer.Turn);
            return turn;
        }

        /// <summary>
        /// The dictionary must hold every layer the composition now returns, or the indexer throws;
        /// the layers are re-sorted after the turns are set.
        /// </summary>
        private void SetTurn(Dictionary<ILayerProperty, int> turn)
        {
            foreach (ILayerProperty layer in composition.GetLayerProperty())
                layer.Turn = turn[layer];
            composition.SortLayer();
            RefreshCollection(composition.ItemCode);
        }

        /// <summary>
        /// レイヤーのデュレーションと逆再生を変更します
        /// </summary>
        private void ChangeDuration(ILayerProperty[] layers, double duration, bool reverse)
        {
            List<object[]> before = new List<object[]>();
            for (int i = 0; i < layers.Length; i++)
            {
                if (layers[i].Duration != duration || layers[i].EnableReverse != reverse)
                {
                    // In and out points are saved as well, so undo can put them back along with
                    // Duration and EnableReverse. Layers that already match are skipped, and if
                    // all match nothing is refreshed or recorded.
                    before.Add(new object[] { layers[i], layers[i].Duration, layers[i].InPoint, layers[i].OutPoint, layers[i].EnableReverse });
                    layers[i].Duration = duration;
                    layers[i].EnableReverse = reverse;
                }
            }
            if (before.Count == 0)
                return;
            renderablePanel1.Refresh();

            // Undo restores the saved duration, then the out point, the in point and the reverse
            // flag for each layer that was changed.
            System.Action<object[][]> undo = delegate(object[][] v)
            {
                for (int i = 0; i < v.Length; i++)
                {
                    ILayerProperty l = (ILayerProperty)v[i][0];
                    l.Duration = (double)v[i][1];
                    l.OutPoint = (double)v[i][3];
                    l.InPoint = (double)v[i][2];
                    l.EnableReverse = (bool)v[i][4];
                }
                RefreshCollection(composition.ItemCode);
            };
            // Redo sets only duration and reverse again, on the same recorded layers.
            Utils.Action<object[][], double, bool> redo = delegate(object[][] v, double d, bool r)
            {
                for (int i = 0; i < v.Length; i++)
                {
                    ((ILayerProperty)v[i][0]).Duration = d;
                    ((ILayerProperty)v[i][0]).EnableReverse = r;
                }
                RefreshCollection(composition.ItemCode);
            };
            OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(undo, redo,
                new object[] { before.ToArray() }, new object[] { before.ToArray(), duration, reverse }), HistoryMessage.ChangeDuration));
        }

        /// <summary>
        /// Names the layer found by code, then repaints its control and the timeline in the
        /// collection GetCollection returns, if there is one.
        /// </summary>
        private void SetLayerName(int code, string name)
        {
            composition.FindLayer(code).ItemName = name;
            LayerCollection collection = GetCollection(composition.ItemCode);
            if (collection != null)
            {
                collection.FindLayer(code).Invalidate();
                collection.RenderablePanel.Refresh();
            }
        }

        /// <summary>
        /// Goes through the layer controls when the collection exists, otherwise straight to the
        /// composition's layer properties.
        /// </summary>
        private void SetLayerExpression(int[] code, bool en)
        {
            LayerCollection collection = GetCollection(composition.ItemCode);
            for (int i = 0; i < code.Length; i++)
            {
                if (collection != null)
                    collection.FindLayer(code[i]).EnableLayerExpression = en;
                else
                    composition.FindLayer(code[i]).EnableLayerExpression = en;
            }
        }

        #endregion
    }
}
