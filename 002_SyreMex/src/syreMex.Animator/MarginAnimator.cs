/*
 * Text animator that adds a character-spacing offset ("字送り") to the Margin of the characters
 * chosen by TextUtils.TrimText, scaling the offset by each character's weight. Elements are
 * changed in place and the same TextElement is returned.
 */
using System;


using syreMex.Plugin.Interface;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;

namespace syreMex.Animator
{
    class MarginAnimator : ITextAnimator
    {
        #region ITextAnimatorPlugin メンバ
        public int AnimatorPriority
        {
            get { return 13; }
        }

        public string PluginName
        {
            get { return "字送り"; }
        }

        public void Initialize(syreMex.Plugin.Interface.IHost host)
        {
            
        }

        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[] { new SingleEditControl("字送り") };
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            // The default is 0 with no practical bounds, so negative spacing is allowed.
            return new IEffectProperty[] { new SingleProperty("字送り", 0, float.MaxValue,float.MinValue) };
        }

        public TextElement ProcessingText(TextElement text, IEffectProperty[] property, bool random, int seed, int type)
        {
            // v stays 0 when no property matches, so nothing moves.
            float v = 0;
            for (int i = 0; i < property.Length; i++)
            {
                if (property[i].PropertyName == "字送り")
                {
                    v = ((SingleProperty)property[i]).TypeSafeValue;
                    break;
                }
            }
            var datas = TextUtils.TrimText(text, property, random, seed, type);
            for (int i = 0; i < datas.Length; i++)
            {
                var d = datas[i];
                // A full weight adds v, and any other nonzero weight adds a share of it: v 10 at
                // weight 0.5 adds 5. A weight of 0 is skipped.
                if (d.Value == 1)
                {
                    d.Key.Margin += v;
                }
                else if (d.Value != 0)
                {
                    d.Key.Margin += v * d.Value;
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
