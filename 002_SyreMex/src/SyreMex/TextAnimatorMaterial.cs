/*
 * Wraps a text timeline item in an editing panel with four text settings (source text, font,
 * colour, anchor range) plus an embedded collection of text animators. Every timeline layout
 * setter writes the base value and then copies it to the collection, so both rows stay aligned.
 * Expression evaluation loads this item's properties, then the collection's, then runs the
 * collection. GetImage reads the evaluated values and passes them through the collection to render
 * a bitmap. Editing commands, clipboard work, save and load go to the collection, and save and
 * load add the base item's data.
 */
namespace syreMex
{
    using syreMex.Data;
    using syreMex.Expression;
    using syreMex.Plugin.Controls;
    using syreMex.Plugin.Interface;
    using syreMex.Plugin.Property;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Text;
    using System.Windows.Forms;

    /// <summary>
    /// Acts as both an input item and an expression item whose output is text, with the animator
    /// collection as a child edit control.
    /// </summary>
    internal class TextAnimatorMaterial : InputMaterial, IExpressionTextMaterial, IExpressionItem
    {
        private IContainer components;
        /// <summary>
        /// Created once in the constructor and never replaced, so every delegating member below
        /// assumes it is not null.
        /// </summary>
        private TextAnimatorCollection collection;

        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the base call handles the rest.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.DoubleBuffered = true;
            this.Name = "TextAnimatorMaterial";
            this.Size = new System.Drawing.Size(399, 17);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Edit controls are added in a fixed order, and each property is later looked up by the
        /// same string name used here.
        /// </summary>
        public TextAnimatorMaterial(IHost host, TimelineTrack parent)
            : base(host, parent, syreMex.History.HistoryType.TextMaterialData)
        {
            this.InitializeComponent();
            base.Text = "テキスト";
            IPropertyEditControl control = new StringEditControl("ソーステキスト");
            control.SetDefaultProperty(new StringProperty("ソーステキスト", ""));
            base.AddEditControl(control);
            control = new FontEditControl("フォント");
            // The temporary font is disposed as soon as it has been handed to the default
            // property.
            using (Font font = new Font("ＭＳ ゴシック", 9f, FontStyle.Regular, GraphicsUnit.Point, 0x80))
            {
                control.SetDefaultProperty(new FontProperty("フォント", font));
            }
            base.AddEditControl(control);
            control = new ColorEditControl("色");
            control.SetDefaultProperty(new ColorProperty("色", Color.Black));
            base.AddEditControl(control);
            control = new SelectableEditControl("アンカーポイントの範囲");
            // Index 0 makes the first of the three choices the default.
            control.SetDefaultProperty(new SelectableProperty("アンカーポイントの範囲", new string[] { "文字", "行", "全体" }, 0));
            base.AddEditControl(control);
            // The collection is added last, so it follows the four basic settings.
            this.collection = new TextAnimatorCollection(host, this);
            base.AddEditControl(this.collection);
        }

        public override string ItemName
        {
            get
            {
                return "TextAnimatorMaterial";
            }
        }

        public IExpressionItem[] GetAnimator()
        {
            return this.collection.GetAnimator();
        }

        public override int Length
        {
            get
            {
                return base.Length;
            }
            set
            {
                // The chained assignment sets the base first, then gives the collection the same
                // value; Position, CursorPoint and TimelineScale work the same way.
                this.collection.Length = base.Length = value;
            }
        }

        public override int Position
        {
            get
            {
                return base.Position;
            }
            set
            {
                this.collection.Position = base.Position = value;
            }
        }

        public override int CursorPoint
        {
            get
            {
                return base.CursorPoint;
            }
            set
            {
                this.collection.CursorPoint = base.CursorPoint = value;
            }
        }

        public override int SplitterDistance
        {
            get
            {
                return base.SplitterDistance;
            }
            set
            {
                base.SplitterDistance = value;
                // The collection starts after this item's label, so it gets the distance minus the
                // label width; for example 300 with a label width of 100 gives 200.
                this.collection.SplitterDistance = value - base.LabelWidth;
            }
        }

        public override int TimelineScale
        {
            get
            {
                return base.TimelineScale;
            }
            set
            {
                this.collection.TimelineScale = base.TimelineScale = value;
            }
        }

        public override int TimelineCode
        {
            get
            {
                return base.TimelineCode;
            }
            set
            {
                base.TimelineCode = value;
                this.collection.TimelineCode = value;
            }
        }

        /// <summary>
        /// Selection is reported only from the collection; the base value is not used.
        /// </summary>
        public override bool Selected
        {
            get
            {
                return this.collection.Selected;
            }
        }

        public Bitmap GetImage(Size size)
        {
            // The font and the other three values come from the evaluated property set, looked up
            // by name; the font is disposed once rendering returns.
            using (Font font = ((FontProperty) ExpressionUtils.GetProperty(this.expProp, "フォント")).TypeSafeValue)
            {
                return TextUtils.RenderingImage(this.collection.ProcessingText(((StringProperty) ExpressionUtils.GetProperty(this.expProp, "ソーステキスト")).TypeSafeValue, font, ((ColorProperty) ExpressionUtils.GetProperty(this.expProp, "色")).TypeSafeValue, ((SelectableProperty) ExpressionUtils.GetProperty(this.expProp, "アンカーポイントの範囲")).TypeSafeValue), size);
            }
        }

        public override void Expression(ITimeline[] track, int index)
        {
            bool flag = false;
            // Each pass after an ExpressionException shows the error and runs the loop again;
            // other exception types leave the method.
            while (!flag)
            {
                try
                {
                    this.PreLoadProperty(index);
                    this.collection.PreLoadProperty(index);
                    this.collection.Expression(track, index);
                    flag = true;
                }
                catch (ExpressionException exception)
                {
                    // The exception gets the parent track's code and name so the dialog can show
                    // which track failed.
                    exception.TrackCode = base.parentTrack.TimelineCode;
                    exception.TrackName = base.parentTrack.TimelineName;
                    MessageBox.Show("エクスプレッション評価中にエラーが発生しました。該当するエクスプレッションを除いて再評価します。\r\nエラー: " + exception.Exception.Message + "\r\nアイテム名: " + exception.ItemName + "\r\nアイテムコード: " + exception.ItemCode.ToString() + "\r\nトラック名: " + exception.TrackName + "\r\nトラックのアイテムコード" + exception.TrackCode.ToString(), "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            // The item's own expression runs only after the loop succeeds, and only when it is
            // enabled.
            if (base.EnableExpression)
            {
                base.Expression(track, index, false);
            }
        }

        public override void SynchronizeKeyFrame(int moved)
        {
            base.SynchronizeKeyFrame(moved);
            // The base keyframes move first, then the animators' keyframes move by the same
            // offset.
            this.collection.SynchronizeKeyFrame(moved);
        }

        public override void Add(object o)
        {
            // Objects that are not ITextAnimator are ignored silently.
            if (o is ITextAnimator)
            {
                ITextAnimator animator = (ITextAnimator) o;
                this.collection.Add(animator);
            }
        }

        public override void Deactivate()
        {
            this.collection.Deactivate();
        }

        public override void Delete()
        {
            this.collection.DeleteAnimator();
        }

        public override CopyData Cut()
        {
            return this.collection.CutAnimator();
        }

        public override CopyData Copy()
        {
            return this.collection.CopyAnimator();
        }

        public override void Paste(CopyData data)
        {
            // Data whose type implements ITextAnimator goes to the animator collection; any other
            // data uses the base paste.
            if (data.Interfase.GetInterface("ITextAnimator") != null)
            {
                this.collection.PasteAnimator(data);
            }
            else
            {
                base.Paste(data);
            }
        }

        public override void SelectAll()
        {
            this.collection.SelectAll();
        }

        public override InputMaterialData SaveMaterial()
        {
            InputMaterialData data = base.SaveMaterial();
            // The base fields are copied into a TextMaterialData, which adds the saved animators
            // so LoadMaterial can restore them.
            return new TextMaterialData(data.EnableExpression, data.Expression, data.Property, this.collection.SaveAnimator());
        }

        public override void LoadMaterial(InputMaterialData data)
        {
            base.LoadMaterial(data);
            this.SetLoad(true);
            // The cast requires data saved by SaveMaterial here; any other InputMaterialData type
            // throws InvalidCastException.
            TextMaterialData data2 = (TextMaterialData) data;
            this.collection.LoadAnimator(data2.Animator);
            this.SetLoad(false);
        }
    }
}
