/*
 * A composition material built from two edit elements: an OpenGL element for geometry and camera
 * transforms, and an AudioMaterialElement for channel volume. Transform, camera and gain calls are
 * forwarded to these elements, together with the inherited parent track, so nesting is resolved
 * inside the elements. Saving wraps the base data with both elements' data. Property preloading
 * concatenates both elements' results, and expression values are passed as a whole to each
 * element, which picks its own by name.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;


namespace syreMex
{
	/// <summary>
	/// OpenGL で合成を行うマテリアルです。
	/// </summary>
	internal class OpenGLCompositionMaterial:MaterialTimeline
	{
		private System.ComponentModel.IContainer components;
		private OpenGLMaterialElement element;
		/// <summary>
		/// Also read by AudioMaterialElement.GetRightGain and GetLeftGain of nested materials,
		/// which cast the parent's material to this type and call the gain methods below.
		/// </summary>
		private AudioMaterialElement audio;

		/// <summary> 
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナサポート用のコード
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = AutoScaleMode.Font;
		}
		#endregion

		/// <summary>
		/// OpenGLCompositionMaterial の新しいインスタンスを初期化します。
		/// </summary>
		public OpenGLCompositionMaterial(List<TimelineTrack> parents,syreMex.Plugin.Interface.IHost host):
			base(host,Plugin.Utils.MediaType.Movie|Plugin.Utils.MediaType.Music|Plugin.Utils.MediaType.HasImage|Plugin.Utils.MediaType.UpdateLayer|Plugin.Utils.MediaType.OpenGL,false)
		{
			//
			// 必須のデザイナ サポート メソッドの呼び出しです。
			//
			InitializeComponent();

			this.element=new OpenGLMaterialElement();
			this.audio=new AudioMaterialElement();

			AddEditControl(this.element,Keys.I);
			AddEditControl(this.audio,Keys.A);

			// The list is kept by reference, not copied.
			parentTracks=parents;
		}

		/// <summary>
		/// 描画する頂点を取得します。
		/// </summary>
		/// <param name="index">取得する頂点のインデックス。</param>
		public syreMex._3DUtils.Vertex GetAnchor(int index)
		{
			return this.element.GetAnchor(index);
		}
		/// <summary>
		/// 座標変換式を指定された行列に追加します。
		/// </summary>
		/// <param name="m">行列式を追加する行列。</param>
		public void AppendTranslation(syreMex._3DUtils.Matrix4D m,int depth,int now)
		{
			// The inherited parent track is passed along so the element can take the enclosing
			// chain into account at the given depth and frame.
			this.element.AppendTranslation(m,depth,now,this.parent);
		}
		/// <summary>
		/// カメラを設定します。
		/// </summary>
		/// <param name="camera">設定するカメラ。</param>
		public void AppendCameraTranslation(syreMex._3DUtils.Camera camera,int depth,int now)
		{
			this.element.AppendCameraTranslation(camera,depth,now,this.parent);
		}
		/// <summary>
		/// 右側音声のボリュームを得る
		/// </summary>
		public float GetRightGain()
		{
			// The result already includes the gains of all enclosing materials, because the audio
			// element multiplies in the parent material's own gain.
			return this.audio.GetRightGain(parent);
		}
		/// <summary>
		/// 左側音声のボリュームを得る
		/// </summary>
		public float GetLeftGain()
		{
			return this.audio.GetLeftGain(parent);
		}

		/// <summary>
		/// 現在のマテリアルの状態をシリアライズします。
		/// </summary>
		/// <returns>シリアライズの結果。</returns>
		public override MaterialData SaveMaterial()
		{
			return new Data.OpenGLCompositionMaterialData(base.SaveMaterial())
			{
				OpenGLData=this.element.SaveElement(),
				AudioData=this.audio.SaveElement()
			};
		}
		/// <summary>
		/// 指定されたデータを元にマテリアルの状態をデシリアライズします。
		/// </summary>
		/// <param name="data">読み込むデータ。</param>
		public override void LoadMaterial(MaterialData data)
		{
			// The cast requires data produced by SaveMaterial of this class; any other
			// MaterialData subtype throws InvalidCastException.
			Data.OpenGLCompositionMaterialData odata=(Data.OpenGLCompositionMaterialData)data;
			this.element.LoadElement(odata.OpenGLData);
			this.audio.LoadElement(odata.AudioData);
			
			// The element state is restored before the base material state.
			base.LoadMaterial(data);
		}

		/// <summary>
		/// 指定されたインデックスのプロパティを取得します。
		/// </summary>
		/// <param name="index">取得したいプロパティのインデックス。</param>
		public override syreMex.Plugin.Interface.IEffectProperty[] PreLoadProperty(int index)
		{
			// The geometry element's properties come first and the two audio volumes follow, so
			// the result length is the element's count plus two.
			List<Plugin.Interface.IEffectProperty> results=new List<Plugin.Interface.IEffectProperty>();
			results.AddRange(this.element.PreLoadProperty(index));
			results.AddRange(this.audio.PreLoadProperty(index));
			return results.ToArray();
		}

		/// <summary>
		/// 指定されたプロパティの値を設定します。
		/// </summary>
		/// <param name="property">設定するプロパティ。</param>
		public override void SetExpressionProperty(Plugin.Interface.IEffectProperty[] property)
		{
			// The full array goes to both elements. Each looks up only the names it knows, so no
			// splitting by position is needed.
			this.element.SetExpressionProperty(property);
			this.audio.SetExpressionProperty(property);
		}
	}
}
