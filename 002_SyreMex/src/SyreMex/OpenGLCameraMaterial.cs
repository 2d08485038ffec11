/*
 * Holds the keyframed camera settings for an OpenGL timeline material: position, look-at target,
 * scale, rotation and the camera options. The constructor builds and registers one edit control
 * per setting. SaveMaterial and LoadMaterial move keyframes to and from an
 * OpenGLCameraMaterialData record. To build a camera, PreLoadProperty supplies the values at an
 * index, and SetExpressionProperty stores them for the current frame. GetCamera then creates a
 * base camera and applies this material's settings, followed by those of each enabled parent,
 * until depth levels have been applied.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using syreMex.Plugin.Interface;
using syreMex._3DUtils;
using syreMex.Expression;

namespace syreMex
{
	/// <summary>
	/// OpenGLのカメラ用のマテリアル
	/// </summary>
	internal class OpenGLCameraMaterial : MaterialTimeline
	{
		/// <summary>
		/// Designer container; it is disposed together with the control.
		/// </summary>
		private System.ComponentModel.IContainer components;

		// カメラの場所、targetの場所、sizeのタイムラインコントロール
		VertexEditControl point;
		VertexEditControl target;
		VertexEditControl size;
		VertexRotationEditControl radian;
		CameraOptionEditControl coption;

		// カメラの場所、targetの場所、sizeのオブジェクト毎のプロパティ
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
            this.SuspendLayout();
            // 
            // OpenGLCameraMaterial
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "OpenGLCameraMaterial";
            this.ResumeLayout(false);
		}
		#endregion

		public OpenGLCameraMaterial(List<TimelineTrack> parents, IHost host)
            : base(host)
		{
			InitializeComponent();

			// コントロールの作成
			point = new VertexEditControl("位置", "X座標", "Y座標", "Z座標");
			target = new VertexEditControl("注視点", "X座標", "Y座標", "Z座標");
			size = new VertexEditControl("スケール", "X座標", "Y座標", "Z座標");
			radian = new VertexRotationEditControl("回転", "X回転", "Y回転", "Z回転");
			coption = new CameraOptionEditControl("オプション");

			// デフォルトプロパティの設定
			point.SetDefaultProperty(new VertexProperty("位置", new Vertex(0.0, 0.0, 2.0),
				new Vertex(Int32.MaxValue, Int32.MaxValue, Int32.MaxValue),
				new Vertex(Int32.MinValue, Int32.MinValue, Int32.MinValue)));
			target.SetDefaultProperty(new VertexProperty("注視点", new Vertex(),
				new Vertex(Int32.MaxValue, Int32.MaxValue, Int32.MaxValue),
				new Vertex(Int32.MinValue, Int32.MinValue, Int32.MinValue)));
			size.SetDefaultProperty(new VertexProperty("スケール", new Vertex(100.0, 100.0, 100.0),
				new Vertex(Int32.MaxValue, Int32.MaxValue, Int32.MaxValue),
				new Vertex(Int32.MinValue, Int32.MinValue, Int32.MinValue)));
			radian.SetDefaultProperty(new VertexRotationProperty("回転", 0.0, 0, 0.0, 0, 0.0, 0));
			// Default values for the camera options passed to the Camera constructor in GetCamera.
			coption.SetDefaultProperty(new CameraOptionProperty("オプション", 61.5, 1.0));

			AddEditControl(point);
			AddEditControl(target);
			AddEditControl(size);
			AddEditControl(radian);
			AddEditControl(coption);
			parentTracks = parents;
		}

		/// <summary>
		/// Returns null when now has already reached depth. Otherwise it starts from a camera at
		/// (0,0,1) aimed at the origin with up vector (0,1,0), and uses Fov and Aspect from the
		/// option property.
		/// </summary>
		public Camera GetCamera(int depth, int now)
		{
			if (now < depth) {
				CameraOption option = ((CameraOptionProperty)ExpressionUtils.GetProperty(expProp, "オプション")).TypeSafeValue;
				Camera camera = new Camera(new Vertex(0.0, 0.0, 1.0), new Vertex(),
					new Vertex(0.0, 1.0, 0.0), option.Fov, option.Aspect);
				
				AppendCameraTranslation(camera, depth, now);
				return camera;
			}
			return null;
		}

		/// <summary>
		/// Applies this level's position, target and rotation, then the inverted scale, then
		/// recurses into the parent material with now incremented.
		/// </summary>
		public void AppendCameraTranslation(Camera camera, int depth, int now)
		{
			if (now < depth) {
				// カメラの位置と向きを設定
				camera.LocationTranslate(((VertexProperty)ExpressionUtils.GetProperty(expProp, "位置")).TypeSafeValue);
				// A fixed (0,0,-1) offset is applied after the position on every level of the
				// chain.
				camera.LocationTranslate(new Vertex(0, 0, -1));
				camera.TargetTranslate(((VertexProperty)ExpressionUtils.GetProperty(expProp, "注視点")).TypeSafeValue);
				camera.LookAround(((VertexRotationProperty)ExpressionUtils.GetProperty(expProp, "回転")).TypeSafeValue);

				Vertex v = ((VertexProperty)ExpressionUtils.GetProperty(expProp, "スケール")).TypeSafeValue;
				// Scale is stored in percent and applied as its reciprocal: 200 gives 0.5 and 50
				// gives 2. A zero component becomes 1e-39 instead of dividing by zero.
				if (v.X != 0.0) {
					v.X = 100.0 / v.X;
				} else {
					v.X = 1e-39;
				}
				if (v.Y != 0.0) {
					v.Y = 100.0 / v.Y;
				} else {
					v.Y = 1e-39;
				}
				if (v.Z != 0.0) {
					v.Z = 100.0 / v.Z;
				} else {
					v.Z = 1e-39;
				}
				camera.Scale(v);

				now++;
				// Recursion ends when there is no parent, the parent timeline is disabled, the
				// parent is an audio material, or now reaches depth. Any parent that is not a
				// camera material is cast to OpenGLMaterial.
				if (parent != null && parent.EnableTimeline) {
					MaterialTimeline material = parent.GetMaterial();
					if (material is AudioMaterial) {
						// 終端
						return;
					} else if (material is OpenGLCameraMaterial) {
						((OpenGLCameraMaterial)material).AppendCameraTranslation(camera, depth, now);
					} else {
						((OpenGLMaterial)material).AppendCameraTranslation(camera, depth, now);
					}
				}
			}
		}

		public override MaterialData SaveMaterial()
		{
			// The same five fields are read back by LoadMaterial.
			return new OpenGLCameraMaterialData(base.SaveMaterial()) { Point = point.GetKeyFrames(), Target = target.GetKeyFrames(), Radian = radian.GetKeyFrames(), Size = size.GetKeyFrames(), Option = coption.GetKeyFrames() };
		}

		public override void LoadMaterial(MaterialData data)
		{
			OpenGLCameraMaterialData cdata = (OpenGLCameraMaterialData)data;

			point.SetKeyFrames(cdata.Point);
			target.SetKeyFrames(cdata.Target);
			radian.SetKeyFrames(cdata.Radian);
			size.SetKeyFrames(cdata.Size);
			coption.SetKeyFrames(cdata.Option);
			base.LoadMaterial(data);
		}

		public override IEffectProperty[] PreLoadProperty(int index)
		{
			// The order here is position, target, rotation, scale, option, which differs from the
			// order the controls were registered.
			return new IEffectProperty[] {
				point.GetProperty(index),
				target.GetProperty(index),
				radian.GetProperty(index),
				size.GetProperty(index),
				coption.GetProperty(index)
			};
		}

		public override void SetExpressionProperty(IEffectProperty[] property)
		{
			expProp = property;
		}
	}
}
