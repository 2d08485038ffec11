/*
 * A 2D transform element holding six edit controls: blend mode, anchor, position, scale, rotation
 * and interpolation. SetExpressionProperty stores their evaluated values in expProp, and
 * IsInterpolation, GetBlendMethod and AppendTranslate read only expProp, so it must be called
 * before them. AppendTranslate applies anchor, rotation, scale and position to a matrix, then
 * passes the matrix up through the parent track's material until a depth limit. SaveElement and
 * LoadElement move the six controls' keyframes to and from an Ex2DMaterialElementData.
 * PreLoadProperty collects each control's property at a given index.
 */
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using syreMex.Plugin;
using syreMex.Plugin.Property;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using syreMex._2DUtils;
using syreMex.Expression;
using syreMex.Data;

namespace syreMex
{
    class Ex2DMaterialElement : CompositionMaterialElementBase, IPropertyEditControl, IExtendEvent, IScalingTimeline, ISynchronizeKeyFrame
    {
        private IContainer components;

        private SelectableEditControl blend;
        private SizeFOrPointFEditControl anchor;
        private SizeFOrPointFEditControl point;
        private SizeFOrPointFEditControl size;
        private RadianFEditControl radian;
        private BooleanEditControl interpolation;

        /// <summary>
        /// Holds properties in blend, anchor, position, scale, rotation, interpolation order; stays
        /// null until SetExpressionProperty assigns it.
        /// </summary>
        private IEffectProperty[] expProp;

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 12F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;

            this.Name = "Ex2DMaterialElement";

            this.ResumeLayout( false );
        }

        /// <summary>
        /// Anchor and position default to the media centre by integer division, e.g. 1920x1080
        /// gives (960, 540) and a width of 1279 gives 639.
        /// </summary>
        public Ex2DMaterialElement(Size mediaSize)
        {
            InitializeComponent();

            blend = new SelectableEditControl("ブレンドモード");
            anchor = new SizeFOrPointFEditControl("アンカーポイント", SoPEditType.Point);
            point = new SizeFOrPointFEditControl("位置", SoPEditType.Point);
            size = new SizeFOrPointFEditControl("スケール", SoPEditType.Size);
            radian = new RadianFEditControl("回転");
            interpolation = new BooleanEditControl("補間");

            // The blend property starts at index 0 of this list, so the first name is the default.
            string[] blendMethodNames = {
                    "通常", "置換", "加算", "減算", "乗算", "スクリーン", "オーバーレイ", "ハードライト",
                    "ソフトライト", "ビビッドライト", "リニアライト", "ピンライト", "覆い焼き(カラー)", "覆い焼き(リニア)",
                    "焼き込み(カラー)", "焼き込み(リニア)", "比較(暗)", "比較(明)", "差の絶対値", "除外", "色相", "彩度", "カラー", "明度"};
            this.blend.SetDefaultProperty(new SelectableProperty("ブレンドモード", blendMethodNames, 0));
            this.anchor.SetDefaultProperty(new PointFProperty("アンカーポイント", new PointF(mediaSize.Width / 2, mediaSize.Height / 2),
                                int.MaxValue, int.MinValue, int.MaxValue, int.MinValue));
            this.point.SetDefaultProperty(new PointFProperty("位置", new PointF(mediaSize.Width / 2, mediaSize.Height / 2),
                                int.MaxValue, int.MinValue, int.MaxValue, int.MinValue));
            // Scale is in percent, 100 by 100 with each axis limited to ±10000; AppendTranslate
            // divides by 100, so 150 becomes a factor of 1.5.
            this.size.SetDefaultProperty(new SizeFProperty("スケール", new SizeF(100, 100), 10000f, -10000f, 10000f, -10000f));
            this.radian.SetDefaultProperty(new RadianFProperty("回転", 0, 0f));
            this.interpolation.SetDefaultProperty(new BooleanProperty("補間", true));

            // Each control goes through the base AddControl, which also gives it the shared
            // context menu.
            this.AddControl(this.blend);
            this.AddControl(this.anchor);
            this.AddControl(this.point);
            this.AddControl(this.size);
            this.AddControl(this.radian);
            this.AddControl(this.interpolation);

            this.PropertyName = "イメージ";
        }

        #region IExtendableControl Members

        /// <summary>
        /// このメソッドは未実装です。
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public IEffectProperty GetProperty(int index)
        {
            return null;
        }


        /// <summary>
        /// このメンバは未実装です。
        /// </summary>
        /// <param name="property"></param>
        public void SetDefaultProperty(IEffectProperty property)
        {
        }

        #endregion

        #region IExtendEvent Members

        public KeyFrame[] GetKeyFrames()
        {
            return null;
        }
        public void SetKeyFrames(KeyFrame[] frames)
        {
        }

        #endregion

        public bool IsInterpolation()
        {
            // Casts the property found under the interpolation name to BooleanProperty; the cast
            // throws if that entry is a different property type.
            return ((BooleanProperty)ExpressionUtils.GetProperty(expProp, "補間")).TypeSafeValue;
        }

        public int GetBlendMethod()
        {
            return ((SelectableProperty)ExpressionUtils.GetProperty(expProp, "ブレンドモード")).TypeSafeValue;
        }


        /// <summary>
        /// 呼び出し時に内部のプロパティを参照し、射影行列を回転、拡大します。
        /// </summary>
        /// <param name="m">射影行列</param>
        /// <param name="depth">最大呼出し深度</param>
        /// <param name="now">現在呼出し深度</param>
        public void AppendTranslate(Matrix3D m, int depth, int now, TimelineTrack parent)
        {
            // depth caps how many levels of parents get applied, e.g. depth 2 applies this element
            // at now 0, one parent at now 1, and stops there.
            if (now >= depth)
                return;

            float radian = ((RadianFProperty)ExpressionUtils.GetProperty(expProp, "回転")).Angle;
            PointF point = ((PointFProperty)ExpressionUtils.GetProperty(expProp, "位置")).TypeSafeValue;
            PointF anc = ((PointFProperty)ExpressionUtils.GetProperty(expProp, "アンカーポイント")).TypeSafeValue;
            SizeF size = ((SizeFProperty)ExpressionUtils.GetProperty(expProp, "スケール")).TypeSafeValue;
            // A scale axis strictly between -1e-10 and 1e-10, such as 0, becomes 1e-10 so no axis
            // collapses to zero; negative values beyond that range pass through unchanged.
            if (-1e-10 < size.Width && size.Width < 1e-10)
                size.Width = 1e-10f;
            if (-1e-10 < size.Height && size.Height < 1e-10)
                size.Height = 1e-10f;

            // Steps run in a fixed order: shift so the anchor sits at the origin, rotate, scale by
            // percent/100, then move to the position.
            m.Translate(-anc.X, -anc.Y);
            m.Rotate(radian);
            m.Scale(size.Width / 100, size.Height / 100);
            m.Translate(point.X, point.Y);

            // Incrementing now before recursing makes each parent count one level deeper toward
            // depth.
            now++;

            // The parent is followed only when a track exists and its timeline is enabled. Audio
            // materials add no transform. Any material that is neither Ex2DMaterial nor
            // Ex2DCompositionMaterial is cast to GDICameraMaterial, and that cast throws for any
            // other type.
            if (parent != null && parent.EnableTimeline)
            {
                MaterialTimeline mt = parent.GetMaterial();
                if (!(mt is AudioMaterial))
                {
                    if (mt is Ex2DMaterial)
                    {
                        Ex2DMaterial nextRoot = (Ex2DMaterial)mt;
                        nextRoot.AppendTranslate(m, depth, now);
                    }
                    else if (mt is Ex2DCompositionMaterial)
                    {
                        Ex2DCompositionMaterial nextRoot = (Ex2DCompositionMaterial)mt;
                        nextRoot.AppendTranslate(m, depth, now);
                    }
                    else
                    {
                        GDICameraMaterial nextRoot = (GDICameraMaterial)mt;
                        nextRoot.AppendTranslate(m, depth, now);
                    }
                }
            }

        }


        #region ISynchronizeKeyFrame メンバ


        /// <summary>
        /// Copies the keyframes of all six controls into a new data object.
        /// </summary>
        public Ex2DMaterialElementData SaveElement()
        {
            Ex2DMaterialElementData data = new Ex2DMaterialElementData();
            data.Blend = this.blend.GetKeyFrames();
            data.Anchor = this.anchor.GetKeyFrames();
            data.Point = this.point.GetKeyFrames();
            data.Size = this.size.GetKeyFrames();
            data.Radian = this.radian.GetKeyFrames();
            data.Interpolation = this.interpolation.GetKeyFrames();

            return data;
        }

        /// <summary>
        /// Restores the six controls' keyframes from the matching fields that SaveElement fills;
        /// data must not be null.
        /// </summary>
        public void LoadElement(Ex2DMaterialElementData data)
        {
            this.blend.SetKeyFrames(data.Blend);
            this.anchor.SetKeyFrames(data.Anchor);
            this.point.SetKeyFrames(data.Point);
            this.size.SetKeyFrames(data.Size);
            this.radian.SetKeyFrames(data.Radian);
            this.interpolation.SetKeyFrames(data.Interpolation);
        }

        #endregion

        public IEffectProperty[] PreLoadProperty(int index)
        {
            // Returns properties in the same order SetExpressionProperty builds expProp.
            return new IEffectProperty[] {
                this.blend.GetProperty(index),
                this.anchor.GetProperty(index),
                this.point.GetProperty(index),
                this.size.GetProperty(index),
                this.radian.GetProperty(index),
                this.interpolation.GetProperty(index)
            };
        }

        /// <summary>
        /// Lookup is by property name, so the order of the input array does not affect the order
        /// stored in expProp.
        /// </summary>
        public void SetExpressionProperty(IEffectProperty[] property)
        {
            List<IEffectProperty> prop = new List<IEffectProperty>();
            prop.Add(ExpressionUtils.GetProperty(property, "ブレンドモード"));
            prop.Add(ExpressionUtils.GetProperty(property, "アンカーポイント"));
            prop.Add(ExpressionUtils.GetProperty(property, "位置"));
            prop.Add(ExpressionUtils.GetProperty(property, "スケール"));
            prop.Add(ExpressionUtils.GetProperty(property, "回転"));
            prop.Add(ExpressionUtils.GetProperty(property, "補間"));
            this.expProp = prop.ToArray();
        }
    }
}
