/*
 * Text animator that scales characters by a percentage size property, whose default is 100 by 100,
 * meaning unchanged. ProcessingText reads the ratio, gets per-character weights from
 * TextUtils.TrimText, and blends each character's scale toward the ratio by its weight.
 */
using System;
using System.Collections.Generic;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Controls;
using System.Drawing;
using syreMex.Plugin.Utils;

namespace syreMex.Animator
{
    class ScaleAnimator : ITextAnimator
    {
        #region ITextAnimator メンバ

        public int AnimatorPriority
        {
            get { return 2; }
        }

        #endregion

        #region IPlugin メンバ

        public string PluginName
        {
            get { return "スケール"; }
        }

        public void Initialize(IHost host)
        {
        }

        #endregion

        #region IAnimator メンバ

        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[]{new SizeFOrPointFEditControl("スケール", SoPEditType.Size)};
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            return new IEffectProperty[] { new SizeFProperty("スケール", new SizeF(100, 100), float.MaxValue, float.MinValue, float.MaxValue, float.MinValue) };
        }

        public TextElement ProcessingText(TextElement text, syreMex.Plugin.Interface.IEffectProperty[] property, bool random, int seed, int type)
        {
            // If no property is named スケール, the ratio stays zero and is then raised to 1e-10.
            SizeF ratio = new SizeF();
            for (int i = 0; i < property.Length; i++)
            {
                if (property[i].PropertyName == "スケール")
                {
                    ratio = ((SizeFProperty)property[i]).TypeSafeValue;
                    break;
                }
            }
            // Any ratio within ±1e-10 becomes 1e-10, so tiny negative values lose their sign.
            if (ratio.Width < 1e-10f && ratio.Width > -1e-10f) ratio.Width = 1e-10f;
            if (ratio.Height < 1e-10f && ratio.Height > -1e-10f) ratio.Height = 1e-10f;

            KeyValuePair<CharacterElement,float>[] mod = TextUtils.TrimText(text, property, random, seed,type);

            for (int i = 0; i < mod.Length; i++)
            {
                SizeF nowScale = mod[i].Key.Scale;
                // Weight 1 applies the full ratio: 200 gives ×2.
                if (mod[i].Value == 1.0f)
                {
                    nowScale.Width *= ratio.Width / 100.0f;
                    nowScale.Height *= ratio.Height / 100.0f;
                }
                else if (mod[i].Value != 0.0f)
                {
                    float r = ratio.Width / 100.0f - 1.0f;
                    nowScale.Width *= 1.0f + r * mod[i].Value;
                    r = ratio.Height / 100.0f - 1.0f;
                    nowScale.Height *= 1.0f + r * mod[i].Value;
                }
                // The result gets the same near-zero guard, applied per axis after multiplying.
                if (nowScale.Width <= 1e-10f && nowScale.Width > -1e-10f) nowScale.Width = 1e-10f;
                if (nowScale.Height <= 1e-10f && nowScale.Height > -1e-10f) nowScale.Height = 1e-10f;
                mod[i].Key.Scale = nowScale;
            }
            // Scales are changed in place on the elements returned by TrimText, and the same
            // TextElement is returned.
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
