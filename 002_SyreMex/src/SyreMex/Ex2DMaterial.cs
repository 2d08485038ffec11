/*
 * Holds the keyframed 2D layer settings (blend mode, anchor, position, scale, rotation and
 * interpolation flag) for a timeline material and turns them into a transform. The constructor
 * builds one edit control per setting and registers it. SaveMaterial and LoadMaterial move
 * keyframes between the controls and an Ex2DMaterialData record. For rendering, PreLoadProperty
 * gives the property values at an index, SetExpressionProperty stores the values for the current
 * frame, and the query methods and AppendTranslate then read those values by name. AppendTranslate
 * also walks up the parent chain, so each ancestor adds its own transform.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;
using syreMex._2DUtils;
using syreMex.Expression;

namespace syreMex
{
	/// <summary>
	/// 拡張描画し始める前のマテリアル
	/// </summary>
	internal class Ex2DMaterial : MaterialTimeline
	{
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// One control per setting; each one keeps that setting's keyframes and supplies its value
		/// at a given index.
		/// </summary>
		SelectableEditControl blend;
		SizeFOrPointFEditControl anchor;
		SizeFOrPointFEditControl point;
		SizeFOrPointFEditControl size;
		RadianFEditControl radian;
		BooleanEditControl interpolation;

		/// <summary>
		/// Values for the frame being drawn, stored by SetExpressionProperty and looked up by name.
		/// SetExpressionProperty must run before IsInterpolation, GetBlendMethod or
		/// AppendTranslate.
		/// </summary>
		IEffectProperty[] expProp;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region コンポーネント デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
		#endregion

		public Ex2DMaterial(Size mediaSize, List<TimelineTrack> parents, IHost host)
            : base(host)
		{
			InitializeComponent();

			// コントロールの作成
			blend = new SelectableEditControl("ブレンドモード");
			anchor = new SizeFOrPointFEditControl("アンカーポイント", SoPEditType.Point);
			point = new SizeFOrPointFEditControl("位置", SoPEditType.Point);
			size = new SizeFOrPointFEditControl("スケール", SoPEditType.Size);
			radian = new RadianFEditControl("回転");
			interpolation = new BooleanEditControl("補間");

			// デフォルトプロパティの設定
			blend.SetDefaultProperty(new SelectableProperty("ブレンドモード", new string[] { "通常", "置換", "加算", "減算", "乗算", "スクリーン", "オーバーレイ", "ハードライト", "ソフトライト", "ビビッドライト", "リニアライト", "ピンライト", "覆い焼き(カラー)", "覆い焼き(リニア)", "焼き込み(カラー)", "焼き込み(リニア)", "比較(暗)", "比較(明)", "差の絶対値", "除外" }, 0));
			// Anchor and position default to the media centre. The halves use integer division, so
			// a 641x481 medium gives (320, 240).
			anchor.SetDefaultProperty(new PointFProperty("アンカーポイント", new PointF(mediaSize.Width / 2, mediaSize.Height / 2), Int32.MaxValue, Int32.MinValue, Int32.MaxValue, Int32.MinValue));
			point.SetDefaultProperty(new PointFProperty("位置", new PointF(mediaSize.Width / 2, mediaSize.Height / 2), Int32.MaxValue, Int32.MinValue, Int32.MaxValue, Int32.MinValue));
			// Scale is in percent: 100 leaves the size unchanged, and AppendTranslate divides it
			// by 100.
			size.SetDefaultProperty(new SizeFProperty("スケール", new SizeF(100.0f, 100.0f), 10000, -10000, 10000, -10000));
			radian.SetDefaultProperty(new RadianFProperty("回転", 0, 0.0f));
			interpolation.SetDefaultProperty(new BooleanProperty("補間", true));

			AddEditControl(blend);
			AddEditControl(anchor);
			AddEditControl(point);
			AddEditControl(size);
			AddEditControl(radian);
			AddEditControl(interpolation);
			parentTracks = parents;
		}

		public bool IsInterpolation()
		{
			return ((BooleanProperty)ExpressionUtils.GetProperty(expProp, "補間")).TypeSafeValue;
		}

		public int GetBlendMethod()
		{
			// The value is an index into the 20 mode names listed in the constructor, where 0 is
			// the first entry.
			return ((SelectableProperty)ExpressionUtils.GetProperty(expProp, "ブレンドモード")).TypeSafeValue;
		}

		/// <summary>
		/// Adds this layer's transform to m, then recurses into the parent material with now one
		/// higher. depth limits how many levels of the chain are applied.
		/// </summary>
		public void AppendTranslate(Matrix3D m, int depth, int now)
		{
			if (now < depth) {
				float angle = ((RadianFProperty)ExpressionUtils.GetProperty(expProp, "回転")).Angle;
				PointF p = ((PointFProperty)ExpressionUtils.GetProperty(expProp, "位置")).TypeSafeValue;
				PointF ap = ((PointFProperty)ExpressionUtils.GetProperty(expProp, "アンカーポイント")).TypeSafeValue;
				SizeF s = ((SizeFProperty)ExpressionUtils.GetProperty(expProp, "スケール")).TypeSafeValue;
                
				// Moves the anchor to the origin, then rotates, then scales, then moves to the
				// position. For example, anchor (10,10), scale 50 and position (100,100) map the
				// anchor to (100,100) and halve distances around it.
				m.Translate(-ap.X, -ap.Y);
				m.Rotate(angle);
				m.Scale(s.Width/100.0f, s.Height/100.0f);
				m.Translate(p.X, p.Y);

				now++;
				// The chain stops when there is no parent, the parent timeline is disabled, the
				// parent is an audio material, or now reaches depth. Any other non-Ex2D parent is
				// cast to GDICameraMaterial.
				if (parent != null && parent.EnableTimeline) {
					MaterialTimeline material = parent.GetMaterial();
					if (material is AudioMaterial) {
						// 終端
						return;
					} else if (material is Ex2DMaterial) {
						((Ex2DMaterial)material).AppendTranslate(m, depth, now);
					} else {
						((GDICameraMaterial)material).AppendTranslate(m, depth, now);
					}
				}
			}
		}

		public override MaterialData SaveMaterial()
		{
			// The fields stored here match the ones LoadMaterial restores.
			return new Ex2DMaterialData(base.SaveMaterial()) { Blend = blend.GetKeyFrames(), Anchor = anchor.GetKeyFrames(), Point = point.GetKeyFrames(), Size = size.GetKeyFrames(), Radian = radian.GetKeyFrames(), Interpolation = interpolation.GetKeyFrames() };
		}

		public override void LoadMaterial(MaterialData data)
		{
			Ex2DMaterialData cdata = (Ex2DMaterialData)data;

			blend.SetKeyFrames(cdata.Blend);
			anchor.SetKeyFrames(cdata.Anchor);
			point.SetKeyFrames(cdata.Point);
			size.SetKeyFrames(cdata.Size);
			radian.SetKeyFrames(cdata.Radian);
			interpolation.SetKeyFrames(cdata.Interpolation);
			base.LoadMaterial(data);
		}

		/// <summary>
		/// Returns the six properties in a fixed order: blend, anchor, position, scale, rotation,
		/// interpolation.
		/// </summary>
		public override IEffectProperty[] PreLoadProperty(int index)
		{
			return new IEffectProperty[] {
				blend.GetProperty(index),
				anchor.GetProperty(index),
				point.GetProperty(index),
				size.GetProperty(index),
				radian.GetProperty(index),
				interpolation.GetProperty(index)
			};
		}

		public override void SetExpressionProperty(IEffectProperty[] property)
		{
			expProp = property;
		}
	}
}
