/*
 * Derived controls follow this call path. The manager side calls AttachManager, then brackets each
 * change with OnStartLoadProperty and OnEndLoadProperty, and OnEndLoadProperty redraws the value
 * at the stored time. ChangeProperty moves the stored time and redisplays. Both GetProperty and
 * SetProperty use that same time, so an edit lands on the time being shown. OnEndLoadProperty uses
 * manager without a null check, so AttachManager must come first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NiVE2.Plugin.Utils;

namespace NiVE2.Plugin.Interface
{
    /// <summary>
    /// プロパティの編集コントロールの基本クラス
    /// </summary>
    /// <remarks>
    /// 左側 (<see cref="SpliterDistance"/> まで) に展開ボタンとラベルを描き、右側に派生クラスの編集部品を置きます。
    /// 表示する値は登録先のマネージャ (<see cref="Manager"/>) から現在の時間の値を読み、
    /// 編集した値は <see cref="SetProperty"/> でマネージャへ書き込みます。
    /// </remarks>
    public abstract class PropertyEditControlBase : UserControl
    {
        private string propertyName;
        private string labelName;
        private IPropertyManager manager;
        /// <summary>
        /// time is 0 until ChangeProperty is called. Reads and writes both use it.
        /// </summary>
        private double time;
        /// <summary>
        /// split is the x position in pixels of the boundary between label and editor, 150 by
        /// default.
        /// </summary>
        private int split = 150;
        /// <summary>
        /// extend is toggled only by a left click in the leftmost 17 px.
        /// </summary>
        private bool extend;
        private bool selected;
        /// <summary>
        /// editing is true only while SetProperty runs and is exposed through Editing.
        /// </summary>
        private bool editing;
        /// <summary>
        /// With NoWrap and LineLimit the label stays on one line and is cut at a character boundary
        /// at the split. The format is released in Dispose.
        /// </summary>
        private StringFormat format;

        /// <summary>
        /// 編集コントロールを作成します
        /// </summary>
        /// <param name="propertyName">編集するプロパティの名前</param>
        protected PropertyEditControlBase(string propertyName)
        {
            this.propertyName = propertyName;
            this.labelName = propertyName;
            this.format = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.LineLimit);
            this.format.Trimming = StringTrimming.Character;
            // Double buffering keeps the frequent Invalidate calls from flickering.
            this.DoubleBuffered = true;
            // The default row size is 300 × 21 px; OnPaint centers the arrow vertically using
            // Height.
            this.Size = new Size(300, 21);
        }

        #region プロパティ

        /// <summary>
        /// 編集するプロパティの名前を取得します
        /// </summary>
        public string PropertyName
        {
            get { return propertyName; }
        }

        /// <summary>
        /// 表示するラベルを取得または設定します
        /// </summary>
        public string LabelName
        {
            get { return labelName; }
            set
            {
                labelName = value;
                // The control repaints so the new label is drawn.
                Invalidate();
            }
        }

        /// <summary>
        /// 登録先のマネージャを取得します
        /// </summary>
        public IPropertyManager Manager
        {
            get { return manager; }
        }

        /// <summary>
        /// ラベルと編集部品の境目の位置を取得または設定します
        /// </summary>
        public int SpliterDistance
        {
            get { return split; }
            set
            {
                split = value;
                // PerformLayout lets derived OnLayout overrides move their editors to the new
                // split, and Invalidate redraws the label area.
                PerformLayout();
                Invalidate();
            }
        }

        /// <summary>
        /// 展開されているかどうかを取得します
        /// </summary>
        public bool Extend
        {
            get { return extend; }
        }

        /// <summary>
        /// 選択されているかどうかを取得または設定します
        /// </summary>
        public bool Selected
        {
            get { return selected; }
            set
            {
                // The control repaints only when the value actually changes.
                if (selected != value)
                {
                    selected = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// この編集コントロールで編集した値を書き込んでいる最中か (<see cref="SetProperty"/> の間) を取得します
        /// </summary>
        internal bool Editing
        {
            get { return editing; }
        }

        #endregion

        #region イベント

        /// <summary>
        /// マネージャでプロパティの変更が始まったときに発生します
        /// </summary>
        public event EventHandler StartLoadProperty;

        /// <summary>
        /// マネージャでプロパティの変更が終わったときに発生します
        /// </summary>
        public event EventHandler EndLoadProperty;

        /// <summary>
        /// 展開ボタンで <see cref="Extend"/> が変わったときに発生します
        /// </summary>
        public event EventHandler ExtendChanged;

        /// <summary>
        /// 使用するマネージャ (プロパティスクリプト) が変わったときに発生します
        /// </summary>
        public event EventHandler UseScriptChanged;

        #endregion

        #region メソッド

        /// <summary>
        /// 編集するプロパティの型を取得します
        /// </summary>
        public abstract Type UseProperetyType();

        /// <summary>
        /// 指定した時間のプロパティを表示します (編集した値もこの時間に書き込まれます)
        /// </summary>
        /// <param name="time">時間</param>
        public void ChangeProperty(double time)
        {
            this.time = time;
            // Without a manager only the time is stored. AttachManager later shows the value at
            // this stored time.
            if (manager != null)
            {
                ShowProperty(manager.GetProperty(time));
            }
        }

        /// <summary>
        /// プロパティの値を編集部品に表示します
        /// </summary>
        /// <param name="property">表示するプロパティ</param>
        protected abstract void ShowProperty(PropertyBase property);

        /// <summary>
        /// 表示している時間のプロパティを取得します
        /// </summary>
        protected PropertyBase GetProperty()
        {
            // GetProperty returns null before AttachManager, which is why derived Commit methods
            // check for null.
            return manager == null ? null : manager.GetProperty(time);
        }

        /// <summary>
        /// 編集した値をマネージャに書き込みます
        /// </summary>
        /// <remarks>
        /// キーフレームがあれば表示している時間のキーフレームを置き換えるか追加し、なければ既定値を置き換えます。
        /// </remarks>
        /// <param name="property">新しい値</param>
        protected void SetProperty(PropertyBase property)
        {
            if (manager == null)
            {
                return;
            }

            // editing is true from before StartLoad until after EndLoad, so Editing reads true for
            // any code the manager runs during those calls.
            editing = true;
            manager.StartLoad();
            // With no keyframes the value goes to DefaultProperty, which makes it the value at
            // every time.
            if (manager.Count > 0)
            {
                int index = manager.IndexOf(time);
                if (index > -1)
                {
                    // An existing keyframe at exactly this time is replaced, and its interpolation
                    // type is kept.
                    manager[index] = new KeyFrame(time, property, manager[index].Type);
                }
                else
                {
                    // FindLast returns the last keyframe, in the manager's order, whose time is
                    // earlier than the displayed time.
                    KeyFrame below = manager.FindLast(x => x.Time < time);
                    // A new keyframe takes the earlier keyframe's interpolation type. If there is
                    // no earlier keyframe, it uses Linear when supported, then UserDefined,
                    // otherwise None. A property supporting both Linear and UserDefined gets
                    // Linear.
                    PropertyInterpolationType type = PropertyInterpolationType.None;
                    if (below != null)
                    {
                        type = below.Type;
                    }
                    else if ((property.SupportInterpolationType & PropertyInterpolationType.Linear) == PropertyInterpolationType.Linear)
                    {
                        type = PropertyInterpolationType.Linear;
                    }
                    else if ((property.SupportInterpolationType & PropertyInterpolationType.UserDefined) == PropertyInterpolationType.UserDefined)
                    {
                        type = PropertyInterpolationType.UserDefined;
                    }
                    manager.Add(new KeyFrame(time, property, type));
                }
            }
            else
            {
                manager.DefaultProperty = property;
            }
            manager.EndLoad();
            editing = false;
        }

        /// <summary>
        /// マネージャに登録されたときに呼ばれます
        /// </summary>
        internal void AttachManager(IPropertyManager propertyManager)
        {
            manager = propertyManager;
            // The value at the stored time is shown as soon as the manager is attached, before
            // UseScriptChanged is raised.
            ShowProperty(manager.GetProperty(time));
            if (UseScriptChanged != null)
            {
                UseScriptChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// マネージャで変更が始まったときに呼ばれます
        /// </summary>
        internal void OnStartLoadProperty()
        {
            if (StartLoadProperty != null)
            {
                StartLoadProperty(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// マネージャで変更が終わったときに呼ばれます
        /// </summary>
        internal void OnEndLoadProperty()
        {
            // This redraw runs after every manager change, including this control's own
            // SetProperty, so the display shows the value as the manager stored it.
            ShowProperty(manager.GetProperty(time));
            if (EndLoadProperty != null)
            {
                EndLoadProperty(this, EventArgs.Empty);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // The arrow is 9 px tall and centered vertically. With Height 21 its top is at 6.
            int arrowTop = (Height - 9) / 2;

            if (selected)
            {
                // Only the label area, left of the split, is highlighted when selected.
                g.FillRectangle(SystemBrushes.ControlDark, 0, 0, split, Height);
            }

            // 展開ボタン
            Point[] arrow;
            if (extend)
            {
                // When extended the arrow points down; when collapsed it points right.
                arrow = new Point[] { new Point(4, arrowTop + 2), new Point(12, arrowTop + 2), new Point(8, arrowTop + 7) };
            }
            else
            {
                arrow = new Point[] { new Point(6, arrowTop), new Point(11, arrowTop + 4), new Point(6, arrowTop + 8) };
            }
            g.FillPolygon(SystemBrushes.ControlText, arrow);

            // The label starts at x 17, past the arrow, and ends at the split. Its width is
            // clamped to 0 when the split is under 17.
            g.DrawString(labelName, Font, SystemBrushes.ControlText, new RectangleF(17, 4, Math.Max(split - 17, 0), Height - 4), format);
            // The light line on the bottom pixel row separates this row from the next.
            g.DrawLine(SystemPens.ControlLightLight, 0, Height - 1, Width, Height - 1);

            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The leftmost 17 px act as the expand button, matching where the label starts.
            if (e.Button == MouseButtons.Left && e.X < 17)
            {
                extend = !extend;
                Invalidate();
                if (ExtendChanged != null)
                {
                    ExtendChanged(this, EventArgs.Empty);
                }
            }
            // The base is called for every click, so MouseDown handlers still run.
            base.OnMouseDown(e);
        }

        protected override void Dispose(bool disposing)
        {
            // The StringFormat is disposed only when disposing is true. Setting format to null
            // prevents it from being disposed twice.
            if (disposing && format != null)
            {
                format.Dispose();
                format = null;
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
