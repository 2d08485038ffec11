/*
 * Rotates the characters of a text element. ProcessingText finds the "回転" property, turns it into
 * one angle (base angle plus full turns of 360), and adds that angle to each character returned by
 * TextUtils.TrimText, scaled by that character's weight. GetDefaultProperty and GetControls supply
 * that property and its editor.
 */
using System;
using System.Collections.Generic;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Controls;

namespace syreMex.Animator
{
    /// <summary>
    /// 回転アニメーション
    /// </summary>
    class RadianAnimator : ITextAnimator, IDisposable
    {
        #region ITextAnimator メンバ

        public int AnimatorPriority
        {
            get { return 1; }
        }

        public string PluginName
        {
            get { return "回転"; }
        }

        public void Initialize(IHost host)
        { }

        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[] { 
                new RadianFEditControl("回転")};
        }

        public IEffectProperty[] GetDefaultProperty()
        {
            return new IEffectProperty[]{
                new RadianFProperty("回転", 0, 0f)};
        }

        public TextElement ProcessingText(TextElement text, IEffectProperty[] property, bool random, int seed, int type)  
        {
            // If no property is named "回転", angle stays 0 and no character changes.
            float angle = 0;

            for (int i = 0; i < property.Length; i++)
            {
                if (property[i].PropertyName == "回転")
                {
                    // For example, Angle 30 and Rotate 2 give 30 + 2 * 360 = 750.
                    angle = ((RadianFProperty)property[i]).Angle + (((RadianFProperty)property[i]).Rotate) * (float)360;
                    break;
                }
            }

            KeyValuePair<CharacterElement, float>[] ret = TextUtils.TrimText(text, property, random, seed, type);
            for (int i = 0; i < ret.Length; i++)
            {
                // A weight of 0 skips the character. Other weights scale the angle, so 0.5 with
                // 750 adds 375.
                if (ret[i].Value == 1)
                    ret[i].Key.Angle += angle;
                else if (ret[i].Value != 0)
                    ret[i].Key.Angle += angle * ret[i].Value;
            }

            // The rotation was applied through the character objects TrimText returned. The same
            // text object is returned.
            return text;
        }

        #endregion

        #region IDisposable メンバ

        public void Dispose()
        {}

        #endregion
    }
}
