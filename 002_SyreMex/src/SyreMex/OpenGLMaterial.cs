/*
 * This track material for 3D drawing keeps four keyframed vertex values (anchor point, position,
 * scale and rotation) in edit controls, saves and loads them, and returns them for a given frame.
 * AppendTranslation and AppendCameraTranslation read only the array passed to
 * SetExpressionProperty, so it must be set for the current frame before they run. Each append call
 * applies this track's values and then passes the work to the parent track's material with now
 * increased by one, until depth is reached.
 */
using System;
using System.Collections.Generic;
using syreMex.Expression;
using syreMex.Plugin.Interface;
using syreMex._3DUtils;

namespace syreMex
{
	/// <summary>
	/// OpenGL で描画するトラックのマテリアル (アンカーポイント、位置、スケール、回転を3次元で持ちます)
	/// </summary>
	internal class OpenGLMaterial : MaterialTimeline
	{
		VertexEditControl anchor;
		VertexEditControl point;
		VertexEditControl size;
		VertexRotationEditControl radian;
		IEffectProperty[] expProp;

		/// <summary>
		/// 親に選べるトラックとホストを指定して初期化します
		/// </summary>
		public OpenGLMaterial(List<TimelineTrack> parents, IHost host)
			: base(host)
		{
			anchor = new VertexEditControl("アンカーポイント", "X座標", "Y座標", "Z座標");
			point = new VertexEditControl("位置", "X座標", "Y座標", "Z座標");
			size = new VertexEditControl("スケール", "X座標", "Y座標", "Z座標");
			radian = new VertexRotationEditControl("回転", "X回転", "Y回転", "Z回転");

			// The limits are the full Int32 range, so the vertex values are not clamped in
			// practice.
			Vertex max = new Vertex(Int32.MaxValue, Int32.MaxValue, Int32.MaxValue), min = new Vertex(Int32.MinValue, Int32.MinValue, Int32.MinValue);
			anchor.SetDefaultProperty(new VertexProperty("アンカーポイント", new Vertex(), max, min));
			point.SetDefaultProperty(new VertexProperty("位置", new Vertex(), max, min));
			// Scale is kept in percent, so the default of 100 on each axis means the original
			// size.
			size.SetDefaultProperty(new VertexProperty("スケール", new Vertex(100.0, 100.0, 100.0), max, min));
			radian.SetDefaultProperty(new VertexRotationProperty("回転", 0.0, 0, 0.0, 0, 0.0, 0));

			AddEditControl(anchor);
			AddEditControl(point);
			AddEditControl(size);
			AddEditControl(radian);
			// This stores the caller's list itself in the inherited field, so later changes to
			// that list are visible here.
			parentTracks = parents;
		}

		/// <summary>
		/// アンカーポイント、スケール、回転、位置の座標変換を行列に追加し、親をたどって depth 段まで続けます
		/// </summary>
		/// <param name="m">モデルの行列</param>
		/// <param name="depth">たどる親の深さ</param>
		/// <param name="now">現在の深さ</param>
		public void AppendTranslation(Matrix4D m, int depth, int now)
		{
			// now counts the levels already applied. With depth 1 only this track's transform is
			// added. With depth 0 nothing is added.
			if (now >= depth) return;
			Vertex a = Get("アンカーポイント"), s = Get("スケール");
			m.Translate(new Vertex(-a.X, -a.Y, -a.Z));
			// Percent becomes a factor here: 100 gives 1.0 and 50 gives 0.5.
			m.Scale(new Vertex(s.X / 100.0, s.Y / 100.0, s.Z / 100.0));
			m.Rotate(((VertexRotationProperty)ExpressionUtils.GetProperty(expProp, "回転")).TypeSafeValue);
			m.Translate(Get("位置"));
			// The chain continues only when the parent exists, has its timeline enabled and also
			// uses OpenGLMaterial. Any other parent ends it.
			if (parent != null && parent.EnableTimeline && parent.GetMaterial() is OpenGLMaterial)
				((OpenGLMaterial)parent.GetMaterial()).AppendTranslation(m, depth, now + 1);
		}

		/// <summary>
		/// このトラックを親にしたカメラを、回転と位置に合わせて動かし、親をたどって depth 段まで続けます
		/// </summary>
		/// <param name="camera">カメラ</param>
		/// <param name="depth">たどる親の深さ</param>
		/// <param name="now">現在の深さ</param>
		public void AppendCameraTranslation(Camera camera, int depth, int now)
		{
			if (now >= depth) return;
			Vertex p = Get("位置");
			// Anchor and scale are not used for a camera. The camera is rotated, and then its
			// location and its target are both shifted by the same position, so the move alone
			// does not change where it looks.
			camera.LookAround(((VertexRotationProperty)ExpressionUtils.GetProperty(expProp, "回転")).TypeSafeValue);
			camera.LocationTranslate(p);
			camera.TargetTranslate(p);
			if (parent == null || !parent.EnableTimeline) return;
			MaterialTimeline material = parent.GetMaterial();
			// A camera chain can climb through camera materials as well as this type. Any other
			// parent material stops it.
			if (material is OpenGLCameraMaterial) ((OpenGLCameraMaterial)material).AppendCameraTranslation(camera, depth, now + 1);
			else if (material is OpenGLMaterial) ((OpenGLMaterial)material).AppendCameraTranslation(camera, depth, now + 1);
		}

		Vertex Get(string name)
		{
			// The name must match one given to the default properties in the constructor, because
			// the lookup goes by name.
			return ((VertexProperty)ExpressionUtils.GetProperty(expProp, name)).TypeSafeValue;
		}

		/// <summary>
		/// 保存データを作ります
		/// </summary>
		public override MaterialData SaveMaterial()
		{
			// The base data carries the expression settings and the parent. The four keyframe
			// arrays are added to it, and LoadMaterial reads back the same fields.
			return new OpenGLMaterialData(base.SaveMaterial()) { Anchor = anchor.GetKeyFrames(), Point = point.GetKeyFrames(), Size = size.GetKeyFrames(), Radian = radian.GetKeyFrames() };
		}

		/// <summary>
		/// 保存データを読み込みます
		/// </summary>
		public override void LoadMaterial(MaterialData data)
		{
			// The cast requires data produced by SaveMaterial of this class. Any other
			// MaterialData subclass throws InvalidCastException.
			OpenGLMaterialData d = (OpenGLMaterialData)data;
			anchor.SetKeyFrames(d.Anchor);
			point.SetKeyFrames(d.Point);
			size.SetKeyFrames(d.Size);
			radian.SetKeyFrames(d.Radian);
			base.LoadMaterial(data);
		}

		/// <summary>
		/// 指定したフレームのプロパティを取得します
		/// </summary>
		public override IEffectProperty[] PreLoadProperty(int index)
		{
			// The properties come back in the order anchor, position, scale, rotation. Later reads
			// pick them out by name, not by index.
			return new IEffectProperty[] { anchor.GetProperty(index), point.GetProperty(index), size.GetProperty(index), radian.GetProperty(index) };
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
