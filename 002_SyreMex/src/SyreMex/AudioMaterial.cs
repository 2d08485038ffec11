/*
 * Represents audio material on a timeline, with right and left volume as two keyframed edit
 * controls that are turned into linear gain factors. The host is expected to call PreLoadProperty
 * for a frame, pass the resulting properties back through SetExpressionProperty, and only then
 * call GetRightGain or GetLeftGain, which read the stored expProp array. Gains chain through
 * enabled parent timelines that also hold audio material, so nested volumes multiply. SaveMaterial
 * and LoadMaterial carry both channels' keyframes through AudioMaterialData.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using syreMex.Plugin.Controls;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Expression;

namespace syreMex
{
    /// <summary>
    /// 音声データの素材
    /// </summary>
    partial class AudioMaterial : MaterialTimeline
    {
        /// <summary>
        /// Right- and left-channel volume editors; their keyframes are what gets saved, and
        /// PreLoadProperty samples them.
        /// </summary>
        SingleEditControl right;
        SingleEditControl left;

        /// <summary>
        /// Properties last passed to SetExpressionProperty; the gain getters look volumes up here
        /// by name, so this must be set before either getter runs.
        /// </summary>
        IEffectProperty[] expProp;

        public AudioMaterial(List<TimelineTrack> parents,IHost host) : base(host)
        {
            InitializeComponent();

            right = new SingleEditControl("ボリューム:右");
            left = new SingleEditControl("ボリューム:左");
            // Both channels get the same default property; the names given here must match the
            // names the gain getters search for in expProp.
            right.SetDefaultProperty(new SingleProperty("ボリューム:右",
                                                        100,
                                                        100,
                                                        0));
            left.SetDefaultProperty(new SingleProperty("ボリューム:左",
                                                       100,
                                                       100,
                                                       0));

            AddEditControl(right);
            AddEditControl(left);

            parentTracks = parents;
        }

        public float GetRightGain()
        {
            // Gain starts at 1, so without an enabled audio parent only this material's own volume
            // applies.
            float gain = 1;
            if (parent != null && parent.EnableTimeline)
            {
                MaterialTimeline mat = parent.GetMaterial();
                if (mat is AudioMaterial)
                    gain = ((AudioMaterial)mat).GetRightGain();
            }
            // Volume is a percentage: a value of 50 with a parent gain of 0.8 gives 50 / 100 * 0.8
            // = 0.4.
            return ((SingleProperty)ExpressionUtils.GetProperty(expProp, "ボリューム:右")).TypeSafeValue / 100 * gain;
        }

        public float GetLeftGain()
        {
            float gain=1;
            if (parent != null && parent.EnableTimeline)
            {
                MaterialTimeline mat=parent.GetMaterial();
                if (mat is AudioMaterial)
                    gain = ((AudioMaterial)mat).GetLeftGain();
            }
            // Same rule as the right channel, using the left-channel volume and the parent's left
            // gain.
            return ((SingleProperty)ExpressionUtils.GetProperty(expProp, "ボリューム:左")).TypeSafeValue / 100 * gain; 
        }

        public override MaterialData SaveMaterial()
        {
            // Builds on the base data so the common material fields are kept alongside both
            // channels' keyframes.
            return new AudioMaterialData(base.SaveMaterial())
            {
                Right = right.GetKeyFrames(),
                Left = left.GetKeyFrames()
            };
        }

        public override void LoadMaterial(MaterialData data)
        {
            // The cast expects data produced by an audio material's SaveMaterial; any other
            // MaterialData type throws InvalidCastException.
            AudioMaterialData audio = (AudioMaterialData)data;
            right.SetKeyFrames(audio.Right);
            left.SetKeyFrames(audio.Left);
        }

        public override IEffectProperty[] PreLoadProperty(int index)
        {
            // Samples both channels at the given frame index, right first; the values later come
            // back through SetExpressionProperty.
            return new IEffectProperty[]{
                right.GetProperty(index),
                left.GetProperty(index)
            };
        }

        public override void SetExpressionProperty(IEffectProperty[] property)
        {
            expProp = property;
        }
    }
}
