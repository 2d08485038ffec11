/*
 * This composition-element control edits the same four keyframed 3D values as OpenGLMaterial, but
 * as a part of a composition material. Keyframes are kept through SaveElement and LoadElement.
 * Values for a frame go out through PreLoadProperty and come back through SetExpressionProperty,
 * which must run before AppendTranslation or AppendCameraTranslation. The parent track is passed
 * in by the caller, and the chain can continue into an OpenGLMaterial or an
 * OpenGLCompositionMaterial.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using syreMex.Data;
using syreMex.Expression;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using syreMex._3DUtils;

namespace syreMex
{
	/// <summary>
	/// 合成素材の、OpenGL で描画する画像の配置(アンカーポイント、位置、スケール、回転)を編集するコントロールです
	/// </summary>
	internal class OpenGLMaterialElement : CompositionMaterialElementBase, IPropertyEditControl
	{
		VertexEditControl anchor;
		VertexEditControl point;
		VertexEditControl size;
		VertexRotationEditControl radian;
		IEffectProperty[] expProp;

		/// <summary>
		/// クラスを初期化します
		/// </summary>
		public OpenGLMaterialElement()
		{
			anchor = new VertexEditControl("アンカーポイント", "X座標", "Y座標", "Z座標");
			point = new VertexEditControl("位置", "X座標", "Y座標", "Z座標");
			size = new VertexEditControl("スケール", "X座標", "Y座標", "Z座標");
			radian = new VertexRotationEditControl("回転", "X回転", "Y回転", "Z回転");

			// The Int32 limits leave the values unclamped in practice. Scale defaults to 100
			// because it is a percentage.
			Vertex max = new Vertex(Int32.MaxValue, Int32.MaxValue, Int32.MaxValue), min = new Vertex(Int32.MinValue, Int32.MinValue, Int32.MinValue);
			anchor.SetDefaultProperty(new VertexProperty("アンカーポイント", new Vertex(), max, min));
			point.SetDefaultProperty(new VertexProperty("位置", new Vertex(), max, min));
			size.SetDefaultProperty(new VertexProperty("スケール", new Vertex(100.0, 100.0, 100.0), max, min));
			radian.SetDefaultProperty(new VertexRotationProperty("回転", 0.0, 0, 0.0, 0, 0.0, 0));

			AddControl(anchor);
			AddControl(point);
			AddControl(size);
			AddControl(radian);

			PropertyName = "イメージ";
		}

		/// <summary>
		/// ダミー
		/// </summary>
		public IEffectProperty GetProperty(int index)
		{
			return null;
		}

		/// <summary>
		/// ダミー
		/// </summary>
		public void SetDefaultProperty(IEffectProperty property)
		{
		}

		/// <summary>
		/// ダミー
		/// </summary>
		public KeyFrame[] GetKeyFrames()
		{
			return null;
		}

		/// <summary>
		/// ダミー
		/// </summary>
		public void SetKeyFrames(KeyFrame[] frames)
		{
		}

		/// <summary>
		/// 指定したフレームのアンカーポイントを取得します
		/// </summary>
		/// <param name="index">フレーム番号</param>
		public Vertex GetAnchor(int index)
		{
			// This reads the anchor straight from the keyframes for the frame and skips expression
			// evaluation, unlike Get, which uses the evaluated array.
			return ((VertexProperty)anchor.GetProperty(index)).TypeSafeValue;
		}

		/// <summary>
		/// アンカーポイント、スケール、回転、位置の座標変換を行列に追加し、親をたどって depth 段まで続けます
		/// </summary>
		public void AppendTranslation(Matrix4D m, int depth, int now, TimelineTrack parent)
		{
			// now counts the levels applied so far. depth 1 adds only this element's transform,
			// and depth 0 adds nothing.
			if (now >= depth) return;
			Vertex a = Get("アンカーポイント"), s = Get("スケール");
			m.Translate(new Vertex(-a.X, -a.Y, -a.Z));
			// Scale percent becomes a factor: 200 gives 2.0.
			m.Scale(new Vertex(s.X / 100.0, s.Y / 100.0, s.Z / 100.0));
			m.Rotate(((VertexRotationProperty)ExpressionUtils.GetProperty(expProp, "回転")).TypeSafeValue);
			m.Translate(Get("位置"));
			// Unlike OpenGLMaterial, this class takes the parent from the caller instead of
			// holding a field. A null or disabled parent ends the chain after this element's own
			// transform.
			if (parent == null || !parent.EnableTimeline) return;
			MaterialTimeline mt = parent.GetMaterial();
			// Composition materials are also accepted as parents here, so a chain can pass through
			// one. Any other material type stops it.
			if (mt is OpenGLMaterial) ((OpenGLMaterial)mt).AppendTranslation(m, depth, now + 1);
			else if (mt is OpenGLCompositionMaterial) ((OpenGLCompositionMaterial)mt).AppendTranslation(m, depth, now + 1);
		}

		/// <summary>
		/// この素材を親にしたカメラを、回転と位置に合わせて動かし、親をたどって depth 段まで続けます
		/// </summary>
		public void AppendCameraTranslation(Camera camera, int depth, int now, TimelineTrack parent)
		{
			if (now >= depth) return;
			Vertex p = Get("位置");
			// Anchor and scale are not used for a camera. The camera is rotated, and then its
			// location and its target move by the same position, so the shift alone keeps its view
			// direction.
			camera.LookAround(((VertexRotationProperty)ExpressionUtils.GetProperty(expProp, "回転")).TypeSafeValue);
			camera.LocationTranslate(p);
			camera.TargetTranslate(p);
			if (parent == null || !parent.EnableTimeline) return;
			MaterialTimeline mt = parent.GetMaterial();
			// Three parent kinds continue the camera chain: camera, OpenGL and OpenGL composition
			// materials. Anything else ends it.
			if (mt is OpenGLCameraMaterial) ((OpenGLCameraMaterial)mt).AppendCameraTranslation(camera, depth, now + 1);
			else if (mt is OpenGLMaterial) ((OpenGLMaterial)mt).AppendCameraTranslation(camera, depth, now + 1);
			else if (mt is OpenGLCompositionMaterial) ((OpenGLCompositionMaterial)mt).AppendCameraTranslation(camera, depth, now + 1);
		}

		Vertex Get(string name)
		{
			// The name must match one of the four picked out in SetExpressionProperty. Otherwise
			// the lookup finds nothing of the expected type.
			return ((VertexProperty)ExpressionUtils.GetProperty(expProp, name)).TypeSafeValue;
		}

		/// <summary>
		/// 現在の状態をシリアライズします
		/// </summary>
		public OpenGLMaterialElementData SaveElement()
		{
			// The result holds only the four keyframe arrays and no expression data.
			return new OpenGLMaterialElementData() { Anchor = anchor.GetKeyFrames(), Point = point.GetKeyFrames(), Size = size.GetKeyFrames(), Radian = radian.GetKeyFrames() };
		}

		/// <summary>
		/// 指定されたデータを元に状態をデシリアライズします
		/// </summary>
		public void LoadElement(OpenGLMaterialElementData data)
		{
			// Only keyframes are restored. expProp keeps its old contents until
			// SetExpressionProperty runs again.
			anchor.SetKeyFrames(data.Anchor);
			point.SetKeyFrames(data.Point);
			size.SetKeyFrames(data.Size);
			radian.SetKeyFrames(data.Radian);
		}

		/// <summary>
		/// 指定されたフレームのプロパティを取得します
		/// </summary>
		public IEffectProperty[] PreLoadProperty(int index)
		{
			// The properties come back in the order anchor, position, scale, rotation. The same
			// names are used to pick them out again after evaluation.
			return new IEffectProperty[] { anchor.GetProperty(index), point.GetProperty(index), size.GetProperty(index), radian.GetProperty(index) };
		}

		/// <summary>
		/// エクスプレッションを評価した後のプロパティから、この要素のものを設定します
		/// </summary>
		public void SetExpressionProperty(IEffectProperty[] property)
		{
			// The incoming array may hold more properties than these. Only the four names are
			// picked out, so the stored array is always in the order anchor, position, scale,
			// rotation, whatever order the input has.
			List<IEffectProperty> results = new List<IEffectProperty>();
			results.Add(ExpressionUtils.GetProperty(property, "アンカーポイント"));
			results.Add(ExpressionUtils.GetProperty(property, "位置"));
			results.Add(ExpressionUtils.GetProperty(property, "スケール"));
			results.Add(ExpressionUtils.GetProperty(property, "回転"));
			expProp = results.ToArray();
		}
	}
}
