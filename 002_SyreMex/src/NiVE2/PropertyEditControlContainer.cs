/*
 * Shows one property's edit control with a timeline row beneath it that draws the property's key
 * frames as diamonds and turns mouse input on that row into key frame selection, dragging, adding
 * and removing. The owning RenderablePanel calls RenderControl and the Fire* methods with
 * coordinates relative to this row's top. Points below the edit control's height are shifted up
 * and passed to the extension panel. Key frame edits go through the property manager inside
 * StartLoad/EndLoad pairs, and each finished edit is raised as a HistoryRequest whose undo and
 * redo both replay SetKeyFrame, MoveKeyFrame or RestoreProperty with swapped arguments. Drags
 * change the manager on every move but record history only once, on mouse up.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NiVE2.Core;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Utils;
using NiVE2.Utils;
using NiVE2.Utils.History;

namespace NiVE2
{
    /// <summary>
    /// プロパティの編集コントロール1つと、そのキーフレームをタイムラインに描画する行をまとめるコントロール
    /// </summary>
    /// <remarks>
    /// 左側には編集コントロール (とプロパティスクリプト) を置き、タイムライン側 (<see cref="RenderablePanel"/>) には
    /// キーフレームをひし形で描画します。キーフレームはクリックで選択、ドラッグで時間を移動、
    /// ダブルクリックで追加 (キーフレームの上なら削除) できます。編集した値とキーフレームの操作は履歴に積みます。
    /// </remarks>
    class PropertyEditControlContainer : UserControl, IRenderableControl, ITurnChangeableControl, ICommonControl
    {
        /// <summary>
        /// Horizontal pixel offset where time zero of the scrolled timeline starts. TimeToX adds it
        /// and XToTime subtracts it.
        /// </summary>
        private const int TimelineLeft = 8;
        /// <summary>
        /// Half-width of a key frame diamond in pixels. It is also the hit tolerance in FindKey and
        /// the off-screen margin in RenderControl.
        /// </summary>
        private const int KeySize = 5;

        private PropertyEditControlBase control;
        private PropertyEditControlExtendPanel panel;
        private ScalableControlRenderer su;
        private ILayerProperty layer;
        private PropertyEditControlCollection owner;
        /// <summary>
        /// Drawing order used by RenderablePanel. It is raised through TurnChanged only when it
        /// changes.
        /// </summary>
        private int turn;
        /// <summary>
        /// Requested visibility, kept by SetVisibleCore so that it stays correct while a parent is
        /// hidden.
        /// </summary>
        private bool shown = true;
        /// <summary>
        /// Snapshot of manager, default property and key frame array taken when the user starts
        /// editing. It stays null unless control.Editing was true at StartLoadProperty.
        /// </summary>
        private object[] beforeEdit;

        /// <summary>
        /// Key frame drawn in gold. It is cleared when that key is removed, when a property is
        /// restored, or when the container is deselected.
        /// </summary>
        private KeyFrame selectedKey;
        /// <summary>
        /// Non-null only between a left mouse down on a key and the following mouse up. While it is
        /// set, mouse moves and ups are not passed to the panel.
        /// </summary>
        private KeyFrame dragKey;
        /// <summary>
        /// Time the dragged key had at mouse down. It is the fixed origin for every move and the
        /// undo target for the history entry.
        /// </summary>
        private double dragOldTime;
        private int dragX;

        public PropertyEditControlContainer(PropertyEditControlBase propertyEditControl, ScalableControlRenderer scRender, ILayerProperty parentLayer, PropertyEditControlCollection owner)
        {
            this.control = propertyEditControl;
            this.su = scRender;
            this.layer = parentLayer;
            this.owner = owner;
            this.DoubleBuffered = true;

            panel = new PropertyEditControlExtendPanel(propertyEditControl, scRender);
            panel.Location = new Point(0, 0);
            this.Size = panel.Size;
            this.Controls.Add(panel);
            // The container's height follows the panel, so owners are told through HeightChanged
            // whenever the panel resizes.
            panel.HeightChanged += (sender, e) => { Height = panel.Height; OnHeightChanged(); };
            panel.HistoryRequest += (sender, e) => OnHistoryRequest(e);
            // The panel is drawn below the edit control's row, so its repaint rectangles are moved
            // down by control.Height into this container's coordinates.
            panel.RefreshRequest += (sender, e) => OnRefreshRequest(new Rectangle(e.Value.X, e.Value.Y + control.Height, e.Value.Width, e.Value.Height));
            control.StartLoadProperty += control_StartLoadProperty;
            control.EndLoadProperty += control_EndLoadProperty;
            // Clicking the edit control selects this container without selecting a key frame.
            control.MouseDown += (sender, e) => owner.SelectContainer(this, null);
        }

        #region プロパティ

        /// <summary>
        /// 編集するプロパティの名前
        /// </summary>
        public string PropertyName
        {
            get { return control.PropertyName; }
        }

        /// <summary>
        /// 編集コントロール
        /// </summary>
        public PropertyEditControlBase PropertyEditControl
        {
            get { return control; }
        }

        /// <summary>
        /// 選択しているキーフレーム
        /// </summary>
        public KeyFrame SelectedKeyFrame
        {
            get { return selectedKey; }
        }

        /// <summary>
        /// 表示するように設定されているか (親が表示される前でも設定どおりの値を返す)
        /// </summary>
        public bool Shown
        {
            get { return shown; }
        }

        public int SplitterDistance
        {
            get { return panel.SplitterDistance; }
            set { panel.SplitterDistance = value; }
        }

        public int Turn
        {
            get { return turn; }
            set
            {
                if (turn != value)
                {
                    turn = value;
                    if (TurnChanged != null)
                    {
                        TurnChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public int RestoreHeight
        {
            // Height of the edit control row alone, without the extension panel.
            get { return control.Height; }
        }

        public bool Selected
        {
            get { return control.Selected; }
            // Deselecting also drops the selected key and repaints the key frame row. A width of
            // -1 makes RenderablePanel widen the rectangle to its full width.
            set
            {
                control.Selected = value;
                if (!value && selectedKey != null)
                {
                    selectedKey = null;
                    OnRefreshRequest(new Rectangle(0, 0, -1, control.Height));
                }
            }
        }

        public bool ForceRendering
        {
            // False lets RenderablePanel skip this container when it lies outside the clip
            // rectangle.
            get { return false; }
        }

        public bool FireMouseEvent
        {
            get { return true; }
        }

        int ITurnChangeableControl.Height
        {
            get { return Height; }
        }

        int ITurnChangeableControl.Top
        {
            get { return Top; }
        }

        bool ITurnChangeableControl.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        bool ITurnChangeableControl.Visible
        {
            get { return Visible; }
            set { Visible = value; }
        }

        #endregion

        #region イベント

        public event EventHandler TurnChanged;
        public event EventHandler HeightChanged;
        public event EventHandler<HistoryEventArgs> HistoryRequest;
        public event EventHandler<HaveValueEventArgs<Rectangle>> RefreshRequest;

        /// <summary>
        /// 値が編集されたときに発生するイベント
        /// </summary>
        public event EventHandler PropertyChanged;

        #endregion

        #region 時間と座標

        /// <summary>
        /// キーフレームの時間 (レイヤーの位置からの時間) をタイムラインの横座標にする
        /// </summary>
        public int TimeToX(double time)
        {
            // Adds the layer position to make the key time absolute, divides by su.FramePerSecond
            // to get a frame count, scales by su.FramePerPixel and subtracts the scroll position.
            // Example: layer.Position 1, time 2, FramePerSecond 0.5, FramePerPixel 4, su.Position
            // 0 gives 3 / 0.5 = 6 frames, then 24 px, and 8 + 24 = 32.
            return (int)Math.Round(TimelineLeft + (layer.Position + time) / su.FramePerSecond * su.FramePerPixel - su.Position);
        }

        /// <summary>
        /// タイムラインの横座標をフレーム単位に丸めたキーフレームの時間にする
        /// </summary>
        public double XToTime(int x)
        {
            // Inverse of TimeToX, snapped to a whole frame. With the same numbers, x = 33 gives
            // (33 - 8) / 4 = 6.25, which rounds to frame 6 and so to time 6 * 0.5 - 1 = 2.
            double frame = Math.Round((x - TimelineLeft + su.Position) / su.FramePerPixel);
            // Rounds to ReferenceData.MinimumTimeDigit digits so that later equality checks
            // against key times are not upset by floating-point noise.
            return Math.Round(frame * su.FramePerSecond - layer.Position, ReferenceData.MinimumTimeDigit, MidpointRounding.ToEven);
        }

        private KeyFrame FindKey(int x)
        {
            if (control.Manager == null)
            {
                return null;
            }
            // Returns a key whose diamond centre is within KeySize pixels of x. Without a manager
            // there are no key frames, so nothing can be hit.
            return control.Manager.Find(k => Math.Abs(TimeToX(k.Time) - x) <= KeySize);
        }

        #endregion

        #region 描画とマウス

        public void RenderControl(Graphics g, int y, RenderablePanel parent)
        {
            if (control.Manager != null)
            {
                // Diamonds are centred vertically in the edit control's row, not in the whole
                // container, whose lower part belongs to the panel.
                int center = y + control.Height / 2;
                foreach (KeyFrame key in control.Manager.GetKeyFrames())
                {
                    int x = TimeToX(key.Time);
                    // Keys whose diamonds would lie completely outside the panel are not drawn.
                    // The KeySize margin keeps half-visible diamonds at the edges.
                    if (x < -KeySize || x > parent.Width + KeySize)
                    {
                        continue;
                    }
                    Point[] diamond = new Point[] {
                        new Point(x, center - KeySize), new Point(x + KeySize, center),
                        new Point(x, center + KeySize), new Point(x - KeySize, center) };
                    // A selected key is always gold. Otherwise the colour shows the interpolation
                    // type: Linear, UserDefined, or any other type.
                    Brush brush = key == selectedKey ? Brushes.Gold :
                        key.Type == PropertyInterpolationType.Linear ? SystemBrushes.ControlDark :
                        key.Type == PropertyInterpolationType.UserDefined ? Brushes.SteelBlue : SystemBrushes.ControlDarkDark;
                    g.FillPolygon(brush, diamond);
                    g.DrawPolygon(Pens.Black, diamond);
                }
            }
            // Separator line along the bottom of the key frame row, drawn before the panel content
            // that starts just below it.
            g.DrawLine(SystemPens.ControlLightLight, 0, y + control.Height - 1, parent.Width, y + control.Height - 1);
            panel.RenderControl(g, y + control.Height, parent);
        }

        public void FireMouseDown(Point point, MouseButtons buttons, RenderablePanel parent)
        {
            if (point.Y >= control.Height)
            {
                panel.FireMouseDown(new Point(point.X, point.Y - control.Height), buttons, parent);
                return;
            }
            KeyFrame key = FindKey(point.X);
            // Only a left click on an existing key starts a drag. The position and time are
            // remembered so that moves are measured from the starting point.
            if (buttons == MouseButtons.Left && key != null)
            {
                dragKey = key;
                dragOldTime = key.Time;
                dragX = point.X;
            }
            // A click on empty timeline sets selectedKey to null, so clicking elsewhere deselects
            // the key.
            if (key != selectedKey)
            {
                selectedKey = key;
                OnRefreshRequest(new Rectangle(0, 0, -1, control.Height));
            }
            owner.SelectContainer(this, key);
        }

        public void FireMouseMove(Point point, MouseButtons buttons, RenderablePanel parent)
        {
            if (dragKey == null)
            {
                if (point.Y >= control.Height)
                {
                    panel.FireMouseMove(new Point(point.X, point.Y - control.Height), buttons, parent);
                }
                return;
            }
            // The new time is computed from the key's original X plus the total mouse offset, not
            // from the previous move, so rounding does not build up. The result is snapped to a
            // frame by XToTime.
            double time = XToTime(TimeToX(dragOldTime) + point.X - dragX);
            IPropertyManager manager = control.Manager;
            // Moves only when the snapped time changed and no other key already occupies it, so
            // two keys never share a time. The manager is non-null here because a drag only starts
            // on a key that FindKey found.
            if (time != dragKey.Time && manager.IndexOf(time) < 0)
            {
                manager.StartLoad();
                manager.Remove(dragKey);
                // The key is replaced by a new KeyFrame at the new time with the same property and
                // type. selectedKey follows the new instance so the highlight stays on it.
                dragKey = new KeyFrame(time, dragKey.Property, dragKey.Type);
                selectedKey = dragKey;
                manager.Add(dragKey);
                manager.EndLoad();
                OnRefreshRequest(new Rectangle(0, 0, -1, control.Height));
                OnPropertyChanged();
            }
        }

        public void FireMouseUp(Point point, MouseButtons buttons, RenderablePanel parent)
        {
            if (dragKey == null)
            {
                if (point.Y >= control.Height)
                {
                    panel.FireMouseUp(new Point(point.X, point.Y - control.Height), buttons, parent);
                }
                return;
            }
            // A drag that ends where it began adds no history. Otherwise one entry records the
            // whole drag, and MoveKeyFrame finds the key by time because instances are replaced
            // during the drag.
            if (dragKey.Time != dragOldTime)
            {
                OnHistoryRequest(new HistoryEventArgs(HistoryFactory.MakeSingle(
                    new NiVE2.Utils.Action<IPropertyManager, double, double>(MoveKeyFrame),
                    new object[] { control.Manager, dragKey.Time, dragOldTime },
                    new object[] { control.Manager, dragOldTime, dragKey.Time }), HistoryMessage.ChangeProperty));
            }
            // Ending the drag here lets later mouse moves go to the panel again.
            dragKey = null;
        }

        public void FireMouseDoubleClick(Point point, MouseButtons buttons, RenderablePanel parent)
        {
            if (point.Y >= control.Height)
            {
                panel.FireMouseDoubleClick(new Point(point.X, point.Y - control.Height), buttons, parent);
                return;
            }
            // Double-clicks with other buttons, or without a manager, are ignored.
            if (buttons != MouseButtons.Left || control.Manager == null)
            {
                return;
            }
            KeyFrame key = FindKey(point.X);
            // Double-clicking a diamond removes it. Double-clicking empty space adds a key at the
            // frame-snapped time under the cursor.
            if (key != null)
            {
                RemoveKeyFrame(key);
            }
            else
            {
                AddKeyFrame(XToTime(point.X));
            }
        }

        #endregion

        #region キーフレームの操作

        /// <summary>
        /// 指定した時間に、その時間の値でキーフレームを追加する
        /// </summary>
        /// <param name="time">レイヤーの位置からの時間</param>
        public void AddKeyFrame(double time)
        {
            IPropertyManager manager = control.Manager;
            // Does nothing if a key already exists at this exact time, so duplicates are never
            // added.
            if (manager.IndexOf(time) > -1)
            {
                return;
            }
            // The new key takes the property value the manager returns for that time, so adding a
            // key keeps the current value.
            PropertyBase property = manager.GetProperty(time);
            KeyFrame below = manager.FindLast(x => x.Time < time);
            // Uses the type of the nearest earlier key. With no earlier key it chooses Linear when
            // the property's SupportInterpolationType flags include Linear, and Step otherwise.
            PropertyInterpolationType type = below != null ? below.Type :
                (property.SupportInterpolationType & PropertyInterpolationType.Linear) == PropertyInterpolationType.Linear ?
                PropertyInterpolationType.Linear : PropertyInterpolationType.Step;
            KeyFrame key = new KeyFrame(time, property, type);
            SetKeyFrame(manager, null, key);
            // Undo calls SetKeyFrame(manager, key, null) to remove the key again, and redo calls
            // SetKeyFrame(manager, null, key).
            OnHistoryRequest(new HistoryEventArgs(HistoryFactory.MakeSingle(
                new NiVE2.Utils.Action<IPropertyManager, KeyFrame, KeyFrame>(SetKeyFrame),
                new object[] { manager, key, null }, new object[] { manager, null, key }), HistoryMessage.AddKeyFrame));
        }

        /// <summary>
        /// キーフレームを削除する
        /// </summary>
        public void RemoveKeyFrame(KeyFrame key)
        {
            IPropertyManager manager = control.Manager;
            // The history entry swaps the arguments: undo adds the key back and redo removes it
            // again.
            SetKeyFrame(manager, key, null);
            OnHistoryRequest(new HistoryEventArgs(HistoryFactory.MakeSingle(
                new NiVE2.Utils.Action<IPropertyManager, KeyFrame, KeyFrame>(SetKeyFrame),
                new object[] { manager, null, key }, new object[] { manager, key, null }), HistoryMessage.RemoveKeyFrame));
        }

        /// <summary>
        /// Shared by add, remove, move and their history replays. Either argument may be null, and
        /// both changes happen inside one StartLoad/EndLoad pair.
        /// </summary>
        private void SetKeyFrame(IPropertyManager manager, KeyFrame remove, KeyFrame add)
        {
            manager.StartLoad();
            if (remove != null)
            {
                manager.Remove(remove);
                if (remove == selectedKey)
                {
                    selectedKey = null;
                }
            }
            if (add != null)
            {
                manager.Add(add);
            }
            manager.EndLoad();
            OnRefreshRequest(new Rectangle(0, 0, -1, control.Height));
            OnPropertyChanged();
        }

        private void MoveKeyFrame(IPropertyManager manager, double from, double to)
        {
            // Looks the key up by time, not by instance, so replays still work after drags or
            // undos have replaced the KeyFrame object. If no key is at 'from', nothing happens.
            int index = manager.IndexOf(from);
            if (index > -1)
            {
                KeyFrame key = manager[index];
                SetKeyFrame(manager, key, new KeyFrame(to, key.Property, key.Type));
            }
        }

        /// <summary>
        /// 編集前の値を履歴のために覚えておく (同じプロパティのほかのコンテナや履歴の復元による変更では覚えない)
        /// </summary>
        private void control_StartLoadProperty(object sender, EventArgs e)
        {
            if (control.Editing && control.Manager != null)
            {
                // Stores references to the current default property and key frame array.
                // control_EndLoadProperty compares these by reference to decide whether anything
                // changed.
                beforeEdit = new object[] { control.Manager, control.Manager.DefaultProperty, control.Manager.GetKeyFrames() };
            }
        }

        /// <summary>
        /// 編集コントロールで値が変わったら履歴に積む
        /// </summary>
        private void control_EndLoadProperty(object sender, EventArgs e)
        {
            if (beforeEdit != null)
            {
                IPropertyManager manager = control.Manager;
                object[] after = new object[] { manager, manager.DefaultProperty, manager.GetKeyFrames() };
                // A change is detected only when the default property object or any key frame
                // instance differs. An edit that leaves every reference the same adds no history
                // entry.
                if (!ReferenceEquals(beforeEdit[1], after[1]) || !KeyFramesEqual((KeyFrame[])beforeEdit[2], (KeyFrame[])after[2]))
                {
                    OnHistoryRequest(new HistoryEventArgs(HistoryFactory.MakeSingle(
                        new NiVE2.Utils.Action<IPropertyManager, PropertyBase, KeyFrame[]>(RestoreProperty), beforeEdit, after),
                        HistoryMessage.ChangeProperty));
                }
                // The snapshot is cleared whether or not history was added, so the next edit needs
                // a fresh StartLoadProperty.
                beforeEdit = null;
            }
            // Repaints and raises PropertyChanged after every load, including loads that took no
            // snapshot.
            OnRefreshRequest(new Rectangle(0, 0, -1, control.Height));
            OnPropertyChanged();
        }

        /// <summary>
        /// Arrays are equal only when they have the same length and hold the same instances in the
        /// same order.
        /// </summary>
        private static bool KeyFramesEqual(KeyFrame[] x, KeyFrame[] y)
        {
            if (x.Length != y.Length)
            {
                return false;
            }
            for (int i = 0; i < x.Length; i++)
            {
                if (!ReferenceEquals(x[i], y[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Undo and redo target for edit-control changes. It restores the default property and the
        /// whole key frame array, then clears the selection because the old selected instance may
        /// no longer exist.
        /// </summary>
        private void RestoreProperty(IPropertyManager manager, PropertyBase defaultProperty, KeyFrame[] keyFrames)
        {
            manager.StartLoad();
            manager.DefaultProperty = defaultProperty;
            manager.SetKeyFrames(keyFrames);
            manager.EndLoad();
            selectedKey = null;
            OnRefreshRequest(new Rectangle(0, 0, -1, control.Height));
            OnPropertyChanged();
        }

        #endregion

        private void OnHeightChanged()
        {
            if (HeightChanged != null)
            {
                HeightChanged(this, EventArgs.Empty);
            }
        }

        private void OnHistoryRequest(HistoryEventArgs e)
        {
            if (HistoryRequest != null)
            {
                HistoryRequest(this, e);
            }
        }

        private void OnRefreshRequest(Rectangle rect)
        {
            if (RefreshRequest != null)
            {
                RefreshRequest(this, new HaveValueEventArgs<Rectangle>(rect));
            }
        }

        private void OnPropertyChanged()
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, EventArgs.Empty);
            }
        }

        protected override void SetVisibleCore(bool value)
        {
            // shown keeps the requested value even when the control is not actually visible.
            // HeightChanged is raised only on a real change so that owners can lay out again.
            bool changed = shown != value;
            shown = value;
            base.SetVisibleCore(value);
            if (changed)
            {
                OnHeightChanged();
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // panel is null until the constructor has created it, so size changes before that are
            // ignored. After that the panel always matches the container's width.
            if (panel != null)
            {
                panel.Width = Width;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribes from the edit control so that its load events no longer reach this
                // disposed container.
                control.StartLoadProperty -= control_StartLoadProperty;
                control.EndLoadProperty -= control_EndLoadProperty;
            }
            base.Dispose(disposing);
        }
    }
}
