/*
 * Holds the audio volume settings of a composition material as two keyframed values, one for the
 * right channel and one for the left. The host first collects per-index properties through
 * PreLoadProperty and then passes the evaluated set back through SetExpressionProperty.
 * GetRightGain and GetLeftGain then turn the stored percentage into a factor and multiply it by
 * the gain of the enclosing track's material. Keyframes are stored and restored through
 * AudioMaterialElementData.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Utils;
using syreMex.Expression;
using syreMex.Data;

namespace syreMex
{
	/// <summary>
	/// 音声編集を行うコントロールのクラスです。
	/// </summary>
	internal class AudioMaterialElement:CompositionMaterialElementBase,IPropertyEditControl
	{
		/// <summary>
		/// The two edit controls own the channel keyframes. They are the source for both
		/// PreLoadProperty and SaveElement.
		/// </summary>
		private SingleEditControl right,left;
		/// <summary>
		/// Evaluated volume properties from the last SetExpressionProperty call, held in
		/// right-then-left order. The gain methods read from this array, so it must have been set
		/// before either of them is called.
		/// </summary>
		private IEffectProperty[] expProp;

		#region コンポーネント デザイナで生成されたコード
		///<summary>
		/// 必要なデザイナ変数です。
		///</summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components!=null)
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}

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
		/// クラスを初期化します。
		/// </summary>
		public AudioMaterialElement():
			base()
		{
			// 必須デザイナ サポート
			//
			InitializeComponent();

			this.right=new SingleEditControl("ボリューム:右");
			this.left=new SingleEditControl("ボリューム:左");

			// The same name string is used again when looking the value up, so the control label,
			// the default property and the lookups in this class must stay identical.
			this.right.SetDefaultProperty(new SingleProperty("ボリューム:右",100f,100f,0f));
			this.left.SetDefaultProperty(new SingleProperty("ボリューム:左",100f,100f,0f));

			AddControl(this.right);
			AddControl(this.left);

			// Label under which this element's controls are grouped.
			this.PropertyName="オーディオ";
		}

		/// <summary>
		/// ダミー
		/// </summary>
		public IEffectProperty GetProperty(int index)
		{
			// The interface members in this block return null or do nothing. Channel keyframes go
			// through SaveElement and LoadElement instead.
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
		/// <param name="frames"></param>
		public void SetKeyFrames(KeyFrame[] frames)
		{
		}

		/// <summary>
		/// 右側音声のボリュームを得る
		/// </summary>
		public float GetRightGain(TimelineTrack parent)
		{
			// Stays 1 when there is no parent, the parent's timeline is off, or its material is
			// none of the four handled types.
			float parentGain=1f;
			if(parent!=null&&parent.EnableTimeline)
			{
				MaterialTimeline mt=parent.GetMaterial();
				if(mt is AudioMaterial)
				{
					// Each of these materials asks its own audio element with its own parent, so
					// gains multiply up through every nested composition level.
					parentGain=((AudioMaterial)mt).GetRightGain();
				}
				else if(mt is GDICompositionMaterial)
				{
					parentGain=((GDICompositionMaterial)mt).GetRightGain();
				}
				else if(mt is Ex2DCompositionMaterial)
				{
					parentGain=((Ex2DCompositionMaterial)mt).GetRightGain();
				}
				else if(mt is OpenGLCompositionMaterial)
				{
					parentGain=((OpenGLCompositionMaterial)mt).GetRightGain();
				}
				else
				{
					parentGain=1f;
				}
			}
			// A stored value of 50 with a parent gain of 0.8 gives 50 / 100 * 0.8 = 0.4.
			return ((SingleProperty)ExpressionUtils.GetProperty(expProp,"ボリューム:右")).TypeSafeValue/100f*parentGain;
		}
		/// <summary>
		/// 左側音声のボリュームを得る
		/// </summary>
		public float GetLeftGain(TimelineTrack parent)
		{
			float parentGain=1f;
			if(parent!=null&&parent.EnableTimeline)
			{
				MaterialTimeline mt=parent.GetMaterial();
				if(mt is AudioMaterial)
				{
					parentGain=((AudioMaterial)mt).GetLeftGain();
				}
				else if(mt is GDICompositionMaterial)
				{
					parentGain=((GDICompositionMaterial)mt).GetLeftGain();
				}
				else if(mt is Ex2DCompositionMaterial)
				{
					parentGain=((Ex2DCompositionMaterial)mt).GetLeftGain();
				}
				else if(mt is OpenGLCompositionMaterial)
				{
					parentGain=((OpenGLCompositionMaterial)mt).GetLeftGain();
				}
				else
				{
					parentGain=1f;
				}
			}
			// Mirrors GetRightGain, but uses the left-channel property and the parent's left gain.
			return ((SingleProperty)ExpressionUtils.GetProperty(expProp,"ボリューム:左")).TypeSafeValue/100f*parentGain;
		}

		/// <summary>
		/// 現在の状態をシリアライズします。
		/// </summary>
		public AudioMaterialElementData SaveElement()
		{
			// Captures only the keyframes of each channel; the evaluated values in expProp are not
			// stored.
			return new AudioMaterialElementData()
			{
				Right=this.right.GetKeyFrames(),
				Left=this.left.GetKeyFrames()
			};
		}
		/// <summary>
		/// 指定されたデータを元に状態をデシリアライズします。
		/// </summary>
		/// <param name="data">読み込むデータ。</param>
		public void LoadElement(AudioMaterialElementData data)
		{
			this.right.SetKeyFrames(data.Right);
			this.left.SetKeyFrames(data.Left);
		}

		/// <summary>
		/// 指定されたインデックスのプロパティを取得します。
		/// </summary>
		/// <param name="index">取得したいプロパティのインデックス。</param>
		public IEffectProperty[] PreLoadProperty(int index)
		{
			// Always returns exactly two entries, right first, so callers that concatenate arrays
			// see the audio properties in a fixed position.
			return new IEffectProperty[]
			{
				this.right.GetProperty(index),
				this.left.GetProperty(index)
			};
		}

		/// <summary>
		/// 指定されたプロパティの値を設定します。
		/// </summary>
		/// <param name="property">設定するプロパティ。</param>
		public void SetExpressionProperty(IEffectProperty[] property)
		{
			List<IEffectProperty> results=new List<IEffectProperty>();
			// Entries are picked by name, so the order of the incoming array does not matter. The
			// same array can also carry other elements' properties.
			results.Add(ExpressionUtils.GetProperty(property,"ボリューム:右"));
			results.Add(ExpressionUtils.GetProperty(property,"ボリューム:左"));
			
			expProp=results.ToArray();
		}
	}
}
