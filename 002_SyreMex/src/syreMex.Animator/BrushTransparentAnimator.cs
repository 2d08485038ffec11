/*
 * Text animator that sets the fill (brush) alpha of selected characters from an opacity
 * percentage. ProcessingText reads the "文字不透明度" property and asks TextUtils.TrimText for
 * element/weight pairs. It then edits each element's BrushColor in place and returns the same
 * TextElement.
 */
using System;


using syreMex.Plugin.Interface;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;
using System.Drawing;

namespace syreMex.Animator
{
    class BrushTransparentAnimator:ITextAnimator
    {
        #region ITextAnimatorPlugin メンバ

        public int AnimatorPriority
        {
            get { return 8; }
        }

        public string PluginName
        {
            get { return "文字不透明度"; }
        }

        public void Initialize(syreMex.Plugin.Interface.IHost host)
        {
            
        }

        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[] { new SingleEditControl("文字不透明度") };
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            // The default is 100 and the bounds are 100 and 0, in the same value-then-limits order
            // that MarginAnimator uses.
            return new IEffectProperty[] { new SingleProperty("文字不透明度",100,100,0) };
        }

        public TextElement ProcessingText(TextElement text, IEffectProperty[] property, bool random, int seed, int type)
        {
            // op stays 0 if no property has the matching name, which makes fully weighted
            // characters transparent.
            float op = 0;
            for (int i = 0; i < property.Length; i++)
            {
                if (property[i].PropertyName == "文字不透明度")
                {
                    op = ((SingleProperty)property[i]).TypeSafeValue;
                    break;
                }
            }
            var datas = TextUtils.TrimText(text,property,random,seed,type);
            for (int i = 0; i < datas.Length; i++)
            {
                var d = datas[i];
                // A weight of 1 sets the alpha directly from the percentage, so 40 gives
                // round(2.55 * 40) = 102. A weight of 0 leaves the color untouched.
                if (d.Value == 1)
                {
                    d.Key.BrushColor = Color.FromArgb((int)Math.Round(2.55 * op, MidpointRounding.ToEven), d.Key.BrushColor);
                }
                else if (d.Value != 0)
                {
                    // A partial weight blends from the current alpha, converted back to a
                    // percentage, toward op. For example, alpha 255 (about 100%), op 0 and weight
                    // 0.25 give about 75%, which is alpha 191.
                    float o1 = d.Key.BrushColor.A / 2.55f;
                    float o2 = op - o1;
                    d.Key.BrushColor = Color.FromArgb((int)Math.Round(2.55 * (o1 + o2 * d.Value), MidpointRounding.ToEven), d.Key.BrushColor);
                }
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
