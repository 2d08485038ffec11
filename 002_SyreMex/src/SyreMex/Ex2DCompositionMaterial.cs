/*
 * Wraps a 2D transform element and an audio element into one timeline material for a composition
 * child that accepts video, image and audio media. The constructor builds both elements at the
 * given media size, registers each as an edit control under its own key, and stores the parent
 * tracks. Most public methods then forward to one element, passing the inherited parent where that
 * element needs it. Saving, loading and property handling visit the 2D element before the audio
 * element.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using syreMex._2DUtils;
using syreMex.Data;

namespace syreMex
{
	class Ex2DCompositionMaterial:MaterialTimeline
	{
		private System.ComponentModel.IContainer components;
		private Ex2DMaterialElement ex2d;
		private AudioMaterialElement audio;
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Managed components are released only when disposing is true, and the base class is
			// always called so its own cleanup runs.
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = AutoScaleMode.Font;
		}
		
		public Ex2DCompositionMaterial(Size mediaSize,List<TimelineTrack> parents,IHost host):
        base(host,MediaType.Video|MediaType.CompositionChild|MediaType.Image|MediaType.Audio,false)
		{
			// The InitializeComponent() call is required for Windows Forms designer support.
			InitializeComponent();
			
			ex2d = new Ex2DMaterialElement(mediaSize);
			audio = new AudioMaterialElement();

			AddEditControl(ex2d,Keys.I);
			AddEditControl(audio,Keys.A);
			
			parentTracks = parents;
		}
		public bool IsInterpolation()
		{
			return ex2d.IsInterpolation();
		}
		
		public int GetBlendMethod()
		{
			return ex2d.GetBlendMethod();
		}
		
		public void AppendTranslate(syreMex._2DUtils.Matrix3D m,int depth,int now)
		{
			ex2d.AppendTranslate(m,depth,now,parent);
		}
		
		public float GetRightGain()
		{
			return audio.GetRightGain(parent);
		}
		
		public float GetLeftGain()
		{
			return audio.GetLeftGain(parent);
		}
		
		public override MaterialData SaveMaterial()
		{
			// The base material data is wrapped and both elements' saved state is attached, so
			// LoadMaterial can restore everything from this one object.
			return new Ex2DCompositionMaterialData(base.SaveMaterial()){Ex2DData = ex2d.SaveElement(),AudioData = audio.SaveElement()};
		}
		
		public override void LoadMaterial(MaterialData data)
		{
			// The cast throws InvalidCastException if data did not come from this type's
			// SaveMaterial. Both elements are restored before the base data.
			Ex2DCompositionMaterialData comp = (Ex2DCompositionMaterialData)data;
			ex2d.LoadElement(comp.Ex2DData);
			audio.LoadElement(comp.AudioData);
			base.LoadMaterial(data);
		}
		
		public override IEffectProperty[] PreLoadProperty(int index)
		{
			List<IEffectProperty> arr = new List<IEffectProperty>();
			// The combined array lists the 2D properties first and the audio properties after
			// them.
			arr.AddRange(ex2d.PreLoadProperty(index));
			arr.AddRange(audio.PreLoadProperty(index));
			return arr.ToArray();
		}
		public override void SetExpressionProperty(IEffectProperty[] property)
		{
			// Both elements receive the same full array.
			ex2d.SetExpressionProperty(property);
			audio.SetExpressionProperty(property);
		}
	}
}
