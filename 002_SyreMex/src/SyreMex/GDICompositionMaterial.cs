/*
 * Material for video, image or audio media in the GDI renderer, holding keyframed anchor,
 * position, scale, rotation and left and right volumes. AppendTranslate applies the media's own
 * transform, then walks up the parent track chain. It hands the same matrix to a GDIMaterial,
 * another composition or a camera parent. The gain methods multiply the media's own volume by the
 * parent's, recursing through audio or composition parents. All values are read by name from the
 * evaluated properties stored by SetExpressionProperty, so that call must come first.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using syreMex.Data;
using syreMex.Expression;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;

namespace syreMex
{
	/// <summary>
	/// GDI で合成する、画像と音声を持つメディアのマテリアル
	/// </summary>
	class GDICompositionMaterial : MaterialTimeline
	{
		SizeFOrPointFEditControl anchor;
		SizeFOrPointFEditControl point;
		SizeFOrPointFEditControl size;
		RadianFEditControl radian;
		SingleEditControl right;
		SingleEditControl left;
		/// <summary>
		/// Expression-evaluated properties; null until SetExpressionProperty is called.
		/// </summary>
		IEffectProperty[] expProp;

		/// <summary>
		/// メディアの大きさ、親に選べるトラック、ホストを指定して初期化します
		/// </summary>
		public GDICompositionMaterial(Size mediaSize, List<TimelineTrack> parents, IHost host)
			: base(host, MediaType.Video | MediaType.Image | MediaType.Audio, false)
		{
			anchor = new SizeFOrPointFEditControl("アンカーポイント", SoPEditType.Point);
			point = new SizeFOrPointFEditControl("位置", SoPEditType.Point);
			size = new SizeFOrPointFEditControl("スケール", SoPEditType.Size);
			radian = new RadianFEditControl("回転");
			right = new SingleEditControl("ボリューム:右");
			left = new SingleEditControl("ボリューム:左");

			// Anchor and position both default to the media center, for example (100,50) for
			// 200x100 media, so the default transform is identity.
			anchor.SetDefaultProperty(new PointFProperty("アンカーポイント", new PointF(mediaSize.Width / 2, mediaSize.Height / 2), int.MaxValue, -int.MaxValue, int.MaxValue, -int.MaxValue));
			point.SetDefaultProperty(new PointFProperty("位置", new PointF(mediaSize.Width / 2, mediaSize.Height / 2), int.MaxValue, -int.MaxValue, int.MaxValue, -int.MaxValue));
			// Scale is in percent; 100 leaves the size unchanged.
			size.SetDefaultProperty(new SizeFProperty("スケール", new SizeF(100, 100), 1000f, 1e-10f, 1000f, 1e-10f));
			radian.SetDefaultProperty(new RadianFProperty("回転", 0, 0f));
			// Volumes are percentages; the default 100 means a gain of 1.
			right.SetDefaultProperty(new SingleProperty("ボリューム:右", 100f, 100f, 0f));
			left.SetDefaultProperty(new SingleProperty("ボリューム:左", 100f, 100f, 0f));

			AddEditControl(anchor);
			AddEditControl(point);
			AddEditControl(size);
			AddEditControl(radian);
			AddEditControl(right);
			AddEditControl(left);

			parentTracks = parents;
		}

		/// <summary>
		/// アンカーポイント、回転、スケール、位置の座標変換を行列に追加し、親をたどって depth 段まで続けます
		/// </summary>
		public void AppendTranslate(Matrix m, int depth, int now)
		{
			// Stops once depth levels have been applied; the renderer passes int.MaxValue to
			// follow the whole chain.
			if (now >= depth) return;
			float r = ((RadianFProperty)ExpressionUtils.GetProperty(expProp, "回転")).Angle;
			PointF p = ((PointFProperty)ExpressionUtils.GetProperty(expProp, "位置")).TypeSafeValue;
			PointF ap = ((PointFProperty)ExpressionUtils.GetProperty(expProp, "アンカーポイント")).TypeSafeValue;
			SizeF s = ((SizeFProperty)ExpressionUtils.GetProperty(expProp, "スケール")).TypeSafeValue;
			// Applied in order with Append: anchor to origin, rotate, scale by percent/100, then
			// move to the position. Anchor (100,50), scale 200 and point (320,240) put the anchor
			// at (320,240) and double distances from it.
			m.Translate(-ap.X, -ap.Y, MatrixOrder.Append);
			m.Rotate(r, MatrixOrder.Append);
			m.Scale(s.Width / 100, s.Height / 100, MatrixOrder.Append);
			m.Translate(p.X, p.Y, MatrixOrder.Append);
			// Counts this level before the parent continues with the same matrix.
			now++;
			// A missing or disabled parent ends the chain.
			if (parent == null || !parent.EnableTimeline) return;
			MaterialTimeline m2 = parent.GetMaterial();
			// Parents of any other material type end the chain.
			if (m2 is GDIMaterial) ((GDIMaterial)m2).AppendTranslate(m, depth, now);
			else if (m2 is GDICompositionMaterial) ((GDICompositionMaterial)m2).AppendTranslate(m, depth, now);
			else if (m2 is GDICameraMaterial) ((GDICameraMaterial)m2).AppendTranslate(m, depth, now);
		}

		/// <summary>
		/// 右の音量(親の音量を掛けたもの)を取得します
		/// </summary>
		public float GetRightGain()
		{
			// Own right volume 50 with a parent composition at 80, which has no parent of its own,
			// gives 0.5 × 0.8 = 0.4.
			return ((SingleProperty)ExpressionUtils.GetProperty(expProp, "ボリューム:右")).TypeSafeValue / 100 * ParentGain(true);
		}

		/// <summary>
		/// 左の音量(親の音量を掛けたもの)を取得します
		/// </summary>
		public float GetLeftGain()
		{
			return ((SingleProperty)ExpressionUtils.GetProperty(expProp, "ボリューム:左")).TypeSafeValue / 100 * ParentGain(false);
		}

		float ParentGain(bool rightSide)
		{
			// Without an enabled parent the factor is 1.
			if (parent == null || !parent.EnableTimeline) return 1;
			MaterialTimeline m = parent.GetMaterial();
			if (m is AudioMaterial) return rightSide ? ((AudioMaterial)m).GetRightGain() : ((AudioMaterial)m).GetLeftGain();
			if (m is GDICompositionMaterial) return rightSide ? ((GDICompositionMaterial)m).GetRightGain() : ((GDICompositionMaterial)m).GetLeftGain();
			// Parents of other types leave the gain unchanged.
			return 1;
		}

		/// <summary>
		/// 保存データを作ります
		/// </summary>
		public override MaterialData SaveMaterial()
		{
			return new GDICompositionMaterialData(base.SaveMaterial())
			{
				Point = point.GetKeyFrames(),
				Size = size.GetKeyFrames(),
				Radian = radian.GetKeyFrames(),
				Anchor = anchor.GetKeyFrames(),
				Right = right.GetKeyFrames(),
				Left = left.GetKeyFrames()
			};
		}

		/// <summary>
		/// 保存データを読み込みます
		/// </summary>
		public override void LoadMaterial(MaterialData data)
		{
			// Expects the GDICompositionMaterialData written by SaveMaterial.
			GDICompositionMaterialData d = (GDICompositionMaterialData)data;
			point.SetKeyFrames(d.Point);
			size.SetKeyFrames(d.Size);
			radian.SetKeyFrames(d.Radian);
			anchor.SetKeyFrames(d.Anchor);
			right.SetKeyFrames(d.Right);
			left.SetKeyFrames(d.Left);
			base.LoadMaterial(data);
		}

		/// <summary>
		/// 指定したフレームのプロパティを取得します
		/// </summary>
		public override IEffectProperty[] PreLoadProperty(int index)
		{
			// Order is anchor, position, scale, rotation, right, left; other lookups go by name.
			return new IEffectProperty[] { anchor.GetProperty(index), point.GetProperty(index), size.GetProperty(index), radian.GetProperty(index), right.GetProperty(index), left.GetProperty(index) };
		}

		/// <summary>
		/// エクスプレッションを評価した後のプロパティを設定します
		/// </summary>
		public override void SetExpressionProperty(IEffectProperty[] property)
		{
			expProp = property;
		}
	}
}
