/*
 * Wraps a property edit control in a panel that takes over its position and size, and shows a
 * script edit control below it while the inner control is extended. The script control is created
 * on the first extend, hidden when the control collapses, and disposed when the use-script setting
 * changes. While it is visible, the panel's height is the inner control's height plus the script's
 * height. Rendering and mouse calls from the parent panel reach only a visible script control.
 * Refresh and history requests from the script are re-raised from this panel, and every height
 * change raises HeightChanged so the parent can lay out again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NiVE2.Plugin.Interface;

namespace NiVE2
{
    partial class PropertyEditControlExtendPanel : UserControl, IRenderableControl, ITurnChangeableControl, ICommonControl
    {
        /// <summary>
        /// Guard set while SizeChanged resizes the children, so that a size change raised during
        /// that work does not resize them again.
        /// </summary>
        private bool load;
        /// <summary>
        /// Renderer kept only so it can be passed to the script control when that control is
        /// created.
        /// </summary>
        private ScalableControlRenderer sc;

        private PropertyEditControlBase control;
        /// <summary>
        /// Null until the first extend, and null again after UseScriptChanged; the Designer's
        /// Dispose also disposes it.
        /// </summary>
        private PropertyScriptEditControl script;

        /// <summary>
        /// The panel takes the control's location and the control moves to the origin inside it.
        /// For example, a control at (0,40) sized 300x20 gives a panel at (0,40) sized 300x20 with
        /// the control at (0,0).
        /// </summary>
        public PropertyEditControlExtendPanel(PropertyEditControlBase propertyEditControl, ScalableControlRenderer scRender)
        {
            InitializeComponent();

            control = propertyEditControl;

            this.Location = control.Location;
            control.Location = new Point();

            this.Size = control.Size;
            this.Controls.Add(control);

            control.ExtendChanged += control_ExtendChanged;
            control.UseScriptChanged += control_UseScriptChanged;

            sc = scRender;
        }

        #region IRenderableControl メンバ

        /// <summary>
        /// True only while a visible script control reports that it is dragging.
        /// </summary>
        public bool Drag
        {
            get { return script != null && script.Visible && script.Drag; }
        }

        public int SplitterDistance
        {
            get
            {
                return control.SpliterDistance;
            }
            // Keeps the script control's splitter aligned with the inner control's splitter.
            set
            {
                control.SpliterDistance = value;
                if (script != null)
                {
                    script.SplitterDistance = value;
                }
            }
        }

        public bool ForceRendering
        {
            get { return false; }
        }

        public bool FireMouseEvent
        {
            get { return true; }
        }

        public event EventHandler<HaveValueEventArgs<Rectangle>> RefreshRequest;

        /// <summary>
        /// When there is no visible script control, nothing is drawn here.
        /// </summary>
        public void RenderControl(Graphics g, int y, RenderablePanel parent)
        {
            if (script != null && script.Visible)
            {
                script.RenderControl(g, y, parent);
            }
        }

        public void FireMouseDown(Point point, MouseButtons buttons, RenderablePanel parent)
        {
            if (script != null && script.Visible)
            {
                script.FireMouseDown(point, buttons, parent);
            }
        }

        public void FireMouseMove(Point point, MouseButtons buttons, RenderablePanel parent)
        {
            if (script != null && script.Visible)
            {
                script.FireMouseMove(point, buttons, parent);
            }
        }

        public void FireMouseUp(Point point, MouseButtons buttons, RenderablePanel parent)
        {
            if (script != null && script.Visible)
            {
                script.FireMouseUp(point, buttons, parent);
            }
        }

        public void FireMouseDoubleClick(Point point, MouseButtons buttons, RenderablePanel parent)
        {
            if (script != null && script.Visible)
            {
                script.FireMouseDoubleClick(point, buttons, parent);
            }
        }

        #endregion

        #region ITurnChangeableControl メンバ

        int ITurnChangeableControl.Height
        {
            get { return this.Height; }
        }

        int ITurnChangeableControl.Top
        {
            get { return this.Top; }
        }

        bool ITurnChangeableControl.Enabled
        {
            get { return this.Enabled; }
            set { this.Enabled = value; }
        }

        bool ITurnChangeableControl.Visible
        {
            get { return this.Visible; }
            set { this.Visible = value; }
        }

        /// <summary>
        /// Always reports 0, and assignments are ignored.
        /// </summary>
        public int Turn
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// The inner control's height alone, without the script area.
        /// </summary>
        public int RestoreHeight
        {
            get { return control.Height; }
        }
        #endregion

        #region ICommonControl メンバ

        public bool Selected
        {
            get { return control.Selected; }
            set { control.Selected = value; }
        }

        public event EventHandler TurnChanged;

        public event EventHandler HeightChanged;

        public event EventHandler<HistoryEventArgs> HistoryRequest;
        #endregion

        /// <summary>
        /// Draws a line along the bottom row from x 0 to the script's left edge, which covers the
        /// 19-pixel indent to the left of the script.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (script != null && script.Visible)
            {
                Graphics g = e.Graphics;
                g.DrawLine(SystemPens.ControlLightLight, 0, Height - 1,
                    script.Left, Height - 1);
            }
        }

        #region Event

        /// <summary>
        /// Re-raised with this panel as sender, so listeners see the panel rather than the script
        /// control.
        /// </summary>
        private void OnRefreshRequest(object sender, Rectangle r)
        {
            if (RefreshRequest != null)
            {
                RefreshRequest(this, new HaveValueEventArgs<Rectangle>(r));
            }
        }

        /// <summary>
        /// Unlike refresh requests, the original sender is passed through.
        /// </summary>
        private void OnHistoryRequest(object sender, HistoryEventArgs e)
        {
            if (HistoryRequest != null)
            {
                HistoryRequest(sender, e);
            }
        }

        private void OnHeightChanged(object sender)
        {
            if (HeightChanged != null)
            {
                HeightChanged(sender, EventArgs.Empty);
            }
        }
        #endregion

        /// <summary>
        /// The inner control follows the panel's width, and the script fills the width to the right
        /// of its indent. For example, a width of 15 with script.Left at 19 gives a script width of
        /// 0 because of the clamp.
        /// </summary>
        private void PropertyEditControlExtendPanel_SizeChanged(object sender, EventArgs e)
        {
            if (control != null && !load)
            {
                load = true;
                control.Width = Width;
                if (script != null)
                {
                    script.Width = Math.Max(Width - script.Left, 0);
                }
                load = false;
            }
        }

        /// <summary>
        /// With an inner control 20 high and a script 75 high, extending sets the panel height to
        /// 95 and collapsing sets it back to 20.
        /// </summary>
        private void control_ExtendChanged(object sender, EventArgs e)
        {
            if (control.Extend)
            {
                if (script == null)
                {
                    script = new PropertyScriptEditControl(control, sc);
                    // The script is placed directly below the inner control, indented 19 pixels.
                    script.Location = new Point(19, control.Height);
                    script.Size = new Size(Width - script.Left, 75);
                    script.SplitterDistance = control.SpliterDistance;
                    script.HeightChanged += script_HeightChanged;
                    script.HistoryRequest += script_HistoryRequest;
                    script.RefreshRequest += script_RefreshRequest;
                    this.Controls.Add(script);
                }

                script.Visible = true;
                this.Height = control.Height + script.Height;
            }
            else
            {
                if (script != null)
                {
                    script.Visible = false;
                }
                this.Height = control.Height;
            }

            OnHeightChanged(this);
        }

        /// <summary>
        /// The next extend builds a new script control. The panel height is not changed here.
        /// </summary>
        private void control_UseScriptChanged(object sender, EventArgs e)
        {
            if (script != null)
            {
                script.Dispose();
                script = null;
            }
        }

        /// <summary>
        /// Forwarded only when the sender implements IRenderableControl.
        /// </summary>
        void script_RefreshRequest(object sender, HaveValueEventArgs<Rectangle> e)
        {
            if (sender is IRenderableControl)
            {
                OnRefreshRequest(this, e.Value);
            }
        }

        void script_HistoryRequest(object sender, HistoryEventArgs e)
        {
            OnHistoryRequest(sender, e);
        }

        void script_HeightChanged(object sender, EventArgs e)
        {
            // While the script is hidden, the panel already matches the inner control's height, so
            // the script's height does not change it.
            if (script.Visible)
            {
                this.Height = control.Height + script.Height;
                OnHeightChanged(sender);
            }
        }
    }
}
