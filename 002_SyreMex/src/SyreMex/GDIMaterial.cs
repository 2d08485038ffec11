/*
 * A timeline material for GDI media that keeps four keyframed transform values: anchor, position,
 * scale and rotation. Saving and loading carry their keyframes in GDIMaterialData alongside the
 * base data. For a frame, PreLoadProperty hands out the four properties at an index and
 * SetExpressionProperty stores an evaluated set. AppendTranslate, which must come after
 * SetExpressionProperty, turns that stored set into matrix steps and then walks up the parent
 * chain.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using syreMex.Expression;
using syreMex.Plugin.Property;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Controls;
using syreMex.Data;

namespace syreMex
{
	/// <summary>
	/// GDIメディアのマテリアル
	/// </summary>
	class GDIMaterial : MaterialTimeline
	{
		private System.ComponentModel.IContainer components;
		SizeFOrPointFEditControl point;
		SizeFOrPointFEditControl size;
		SizeFOrPointFEditControl anchor;
		RadianFEditControl radian;
		IEffectProperty[] expProp;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) components.Dispose();
			base.Dispose(disposing);
		}
		#region コンポーネント デザイナで生成されたコード
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// GDIMaterial
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "GDIMaterial";
			this.ResumeLayout(false);

		}
		#endregion

		public GDIMaterial(Size mediaSize, List<TimelineTrack> parents, IHost host)
			: base(host)
		{
			InitializeComponent();

			anchor = new SizeFOrPointFEditControl("アンカーポイント", SoPEditType.Point);
			point = new SizeFOrPointFEditControl("位置", SoPEditType.Point);
			size = new SizeFOrPointFEditControl("スケール", SoPEditType.Size);
			radian = new RadianFEditControl("回転");

			// Anchor and position both default to the media centre, computed with integer
			// division; a 640x480 medium gives (320,240). Scale defaults to 100 per axis, meaning
			// 100%, and is kept between 1e-10 and 1000.
			anchor.SetDefaultProperty(new PointFProperty("アンカーポイント", new PointF(mediaSize.Width / 2, mediaSize.Height / 2), int.MaxValue, -int.MaxValue, int.MaxValue, -int.MaxValue));
			point.SetDefaultProperty(new PointFProperty("位置", new PointF(mediaSize.Width / 2, mediaSize.Height / 2), int.MaxValue, -int.MaxValue, int.MaxValue, -int.MaxValue));
			size.SetDefaultProperty(new SizeFProperty("スケール", new SizeF(100, 100), 1000f, 1e-10f, 1000f, 1e-10f));
			radian.SetDefaultProperty(new RadianFProperty("回転", 0, 0f));

			AddEditControl(anchor);
			AddEditControl(point);
			AddEditControl(size);
			AddEditControl(radian);

			parentTracks = parents;
		}

		public Point GetAnchor(int index)
		{
			return ((PointProperty)anchor.GetProperty(index)).TypeSafeValue;
		}

		public void AppendTranslate(Matrix m, int depth, int now)
		{
			// The depth argument caps how many levels of the parent chain add their transform; now
			// counts the levels already applied.
			if (now < depth)
			{
				float r = (ExpressionUtils.GetProperty(expProp, "回転") as RadianFProperty).Angle;
				PointF p = (ExpressionUtils.GetProperty(expProp, "位置") as PointFProperty).TypeSafeValue;
				PointF ap = (ExpressionUtils.GetProperty(expProp, "アンカーポイント") as PointFProperty).TypeSafeValue;
				SizeF s = (ExpressionUtils.GetProperty(expProp, "スケール") as SizeFProperty).TypeSafeValue;
				// Appended steps run in this order: move the anchor to the origin, rotate, scale
				// by percent/100, then move to the position. With anchor and position both
				// (320,240) and scale 100, the point (320,240) maps to itself.
				m.Translate(-ap.X, -ap.Y, MatrixOrder.Append);
				m.Rotate(r, MatrixOrder.Append);
				m.Scale(s.Width / 100, s.Height / 100, MatrixOrder.Append);
				m.Translate(p.X, p.Y, MatrixOrder.Append);
				now++;
				if (parent != null && parent.EnableTimeline)
				{
					MaterialTimeline m2 = parent.GetMaterial();
					// An audio parent ends the chain; any parent that is neither audio nor GDI is
					// cast to a camera material.
					if (m2 is AudioMaterial) return;
					else if (m2 is GDIMaterial)
						(m2 as GDIMaterial).AppendTranslate(m, depth, now);
					else
						(m2 as GDICameraMaterial).AppendTranslate(m, depth, now);
				}
			}
		}

		public override MaterialData SaveMaterial()
		{
			return new GDIMaterialData(base.SaveMaterial())
			{
				Point = point.GetKeyFrames(),
				Size = size.GetKeyFrames(),
				Radian = radian.GetKeyFrames(),
				Anchor = anchor.GetKeyFrames()
			};
		}

		public override void LoadMaterial(MaterialData data)
		{
			GDIMaterialData d = (GDIMaterialData)data;
			point.SetKeyFrames(d.Point);
			size.SetKeyFrames(d.Size);
			radian.SetKeyFrames(d.Radian);
			anchor.SetKeyFrames(d.Anchor);
			base.LoadMaterial(data);
		}

		public override IEffectProperty[] PreLoadProperty(int index)
		{
			return new IEffectProperty[] { anchor.GetProperty(index), point.GetProperty(index), size.GetProperty(index), radian.GetProperty(index) };
		}

		public override void SetExpressionProperty(IEffectProperty[] property)
		{
			expProp = property;
		}
	}
}
