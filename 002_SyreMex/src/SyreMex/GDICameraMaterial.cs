/*
 * Camera material for the GDI and Ex2D renderers. Its keyframed position, zoom and rotation become
 * a placement transform, and the parent's transform is appended to it. The inverse of that
 * placement is multiplied into the caller's matrix, mapping scene content into the camera's view.
 * SetExpressionProperty must supply the evaluated properties before AppendTranslate reads them by
 * name.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using syreMex._2DUtils;
using syreMex.Data;
using syreMex.Expression;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;

namespace syreMex
{
	/// <summary>
	/// GDI・Ex2Dレンダラのカメラのマテリアル
	/// </summary>
	/// <remarks>
	/// 位置がプロジェクトの中央に映るように、ズーム・回転して写します。
	/// 座標変換には、カメラ (と親) の配置の逆変換を追加します。
	/// </remarks>
	class GDICameraMaterial : MaterialTimeline
	{
		SizeFOrPointFEditControl point;
		SizeFOrPointFEditControl zoom;
		RadianFEditControl radian;
		/// <summary>
		/// Evaluated properties looked up by the names 位置, ズーム and 回転; null until
		/// SetExpressionProperty runs.
		/// </summary>
		IEffectProperty[] expProp;
		IHost host;

		public GDICameraMaterial(List<TimelineTrack> parents, IHost host)
			: base(host)
		{
			this.host = host;
			Size size = host.ProjectSize;
			point = new SizeFOrPointFEditControl("位置", SoPEditType.Point);
			zoom = new SizeFOrPointFEditControl("ズーム", SoPEditType.Size);
			radian = new RadianFEditControl("回転");

			// A 640x480 project gives (320,240), the same as Center(), so with zoom 100 and no
			// rotation the placement is identity.
			point.SetDefaultProperty(new PointFProperty("位置", new PointF(size.Width / 2, size.Height / 2), int.MaxValue, -int.MaxValue, int.MaxValue, -int.MaxValue));
			zoom.SetDefaultProperty(new SizeFProperty("ズーム", new SizeF(100, 100), 10000f, 1e-10f, 10000f, 1e-10f));
			radian.SetDefaultProperty(new RadianFProperty("回転", 0, 0f));

			AddEditControl(point);
			AddEditControl(zoom);
			AddEditControl(radian);

			parentTracks = parents;
		}

		/// <summary>
		/// カメラから見た座標への変換 (GDI) を追加します
		/// </summary>
		/// <param name="m">射影行列</param>
		/// <param name="depth">たどる親の深さ</param>
		/// <param name="now">現在の深さ</param>
		public void AppendTranslate(Matrix m, int depth, int now)
		{
			if (now < depth)
			{
				// カメラを置いた変換
				Matrix place = new Matrix();
				// With center (320,240), point (320,240), zoom 200 and angle 0, the placement
				// scales by 100/200 = 0.5 about the center, and its inverse scales the scene by 2.
				PointF c = Center();
				PointF p = Point();
				SizeF z = Zoom();
				place.Translate(-c.X, -c.Y, MatrixOrder.Append);
				place.Scale(100 / z.Width, 100 / z.Height, MatrixOrder.Append);
				place.Rotate(Angle(), MatrixOrder.Append);
				place.Translate(p.X, p.Y, MatrixOrder.Append);
				// In the GDI path only a GDIMaterial parent contributes; its transform is appended
				// before inverting, so the view follows the parent as well.
				if (parent != null && parent.EnableTimeline)
				{
					MaterialTimeline m2 = parent.GetMaterial();
					if (m2 is GDIMaterial)
						(m2 as GDIMaterial).AppendTranslate(place, depth, now + 1);
				}
				// Inverting turns the camera's placement in the scene into the view transform.
				place.Invert();
				m.Multiply(place, MatrixOrder.Append);
			}
		}

		/// <summary>
		/// カメラから見た座標への変換 (Ex2D) を追加します
		/// </summary>
		/// <param name="m">射影行列</param>
		/// <param name="depth">たどる親の深さ</param>
		/// <param name="now">現在の深さ</param>
		public void AppendTranslate(Matrix3D m, int depth, int now)
		{
			// Same steps as the GDI overload, but on Matrix3D and following only an Ex2DMaterial
			// parent.
			if (now < depth)
			{
				Matrix3D place = new Matrix3D();
				PointF c = Center();
				PointF p = Point();
				SizeF z = Zoom();
				place.Translate(-c.X, -c.Y);
				place.Scale(100 / z.Width, 100 / z.Height);
				place.Rotate(Angle());
				place.Translate(p.X, p.Y);
				if (parent != null && parent.EnableTimeline)
				{
					MaterialTimeline m2 = parent.GetMaterial();
					if (m2 is Ex2DMaterial)
						(m2 as Ex2DMaterial).AppendTranslate(place, depth, now + 1);
				}
				// When Inverse returns null, m is left unchanged.
				Matrix3D view = place.Inverse();
				if (view != null)
					m.Multiply(view);
			}
		}

		PointF Center()
		{
			Size size = host.ProjectSize;
			return new PointF(size.Width / 2f, size.Height / 2f);
		}

		PointF Point()
		{
			return ((PointFProperty)ExpressionUtils.GetProperty(expProp, "位置")).TypeSafeValue;
		}

		SizeF Zoom()
		{
			return ((SizeFProperty)ExpressionUtils.GetProperty(expProp, "ズーム")).TypeSafeValue;
		}

		float Angle()
		{
			// The angle from RadianFProperty is passed straight to Rotate.
			return ((RadianFProperty)ExpressionUtils.GetProperty(expProp, "回転")).Angle;
		}

		public override MaterialData SaveMaterial()
		{
			return new GDIMaterialData(base.SaveMaterial())
			{
				Point = point.GetKeyFrames(),
				Size = zoom.GetKeyFrames(),
				Radian = radian.GetKeyFrames()
			};
		}

		public override void LoadMaterial(MaterialData data)
		{
			// Expects a GDIMaterialData, the type SaveMaterial writes; keyframes are set before
			// the base data is loaded.
			GDIMaterialData d = (GDIMaterialData)data;
			point.SetKeyFrames(d.Point);
			zoom.SetKeyFrames(d.Size);
			radian.SetKeyFrames(d.Radian);
			base.LoadMaterial(data);
		}

		public override IEffectProperty[] PreLoadProperty(int index)
		{
			// Order is point, zoom, rotation; Point, Zoom and Angle look values up by name, not
			// position.
			return new IEffectProperty[] { point.GetProperty(index), zoom.GetProperty(index), radian.GetProperty(index) };
		}

		public override void SetExpressionProperty(IEffectProperty[] property)
		{
			expProp = property;
		}
	}
}
