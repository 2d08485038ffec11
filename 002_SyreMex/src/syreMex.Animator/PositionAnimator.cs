/*
 * Text animator that shifts selected characters by a PointF offset ("位置"), scaled for each
 * character by the weight TextUtils.TrimText returns. Each Location is read, offset and written
 * back, and the modified TextElement is returned.
 */
using System;


using syreMex.Plugin.Interface;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;
using System.Drawing;

namespace syreMex.Animator
{
    class PositionAnimator:ITextAnimator
    {
        #region ITextAnimatorPlugin メンバ

        public int AnimatorPriority
        {
            get { return 3; }
        }

        public string PluginName
        {
            get { return "位置"; }
        }

        public void Initialize(syreMex.Plugin.Interface.IHost host)
        {
            
        }

        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[] { new SizeFOrPointFEditControl("位置",SoPEditType.PointF) };
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            // The default is the origin, with both axes effectively unbounded.
            return new IEffectProperty[] { new PointFProperty("位置",new PointF(),float.MaxValue,float.MinValue,float.MaxValue,float.MinValue) };
        }

        public TextElement ProcessingText(TextElement text, IEffectProperty[] property, bool random, int seed, int type)
        {
            // pos stays at (0,0) if no property matches, so the locations are unchanged.
            PointF pos = new PointF();
            for (int i = 0; i < property.Length; i++)
            {
                if (property[i].PropertyName == "位置")
                {
                    pos = ((PointFProperty)property[i]).TypeSafeValue;
                    break;
                }
            }
            var datas = TextUtils.TrimText(text, property, random, seed, type);
            for (int i = 0; i < datas.Length; i++)
            {
                // PointF is a value type, so num is a copy; only the assignment after the branch
                // stores the offset.
                PointF num = datas[i].Key.Location;
                var d = datas[i];
                if (d.Value == 1)
                {
                    num.X += pos.X;
                    num.Y += pos.Y;
                }
                else if (d.Value != 0)
                {
                    num.X += pos.X * d.Value;
                    num.Y += pos.Y * d.Value;
                }
                d.Key.Location = num;
            }  
            return text;
        }

        #endregion

        #region IDisposable メンバ

        public void Dispose()
        {
            
        }

        #endregion
    }
}
