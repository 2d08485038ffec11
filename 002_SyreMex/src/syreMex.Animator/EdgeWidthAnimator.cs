/*
 * Drives each character's Width toward one configured target, scaled by the per-character weights
 * that TextUtils.TrimText returns for the given random, seed and type. ProcessingText changes the
 * characters inside the passed text and returns that same object.
 */
using System;
using System.Collections.Generic;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;

namespace syreMex.Animator {
    internal class EdgeWidthAnimator : ITextAnimator, IDisposable {
        public int AnimatorPriority { get { return 10; } }
        public string PluginName { get { return "線幅"; } }

        public void Initialize(syreMex.Plugin.Interface.IHost host) {
        }

        public IPropertyEditControl[] GetControls() {
            return new syreMex.Plugin.Interface.IPropertyEditControl[] {
                new SingleEditControl("線幅"),
            };
        }

        public IEffectProperty[] GetDefaultProperty() {
            return new syreMex.Plugin.Interface.IEffectProperty[] {
                new SingleProperty("線幅",1,1000,0),
            };
        }

        public TextElement ProcessingText(TextElement text, IEffectProperty[] property, bool random, int seed, int type) {
            // If no property carries this name, the target stays 0 and weighted characters shrink
            // toward width 0.
            float ow = 0;
            for (int i = 0; i < property.Length; i++) {
                if (property[i].PropertyName == "線幅") {
                    ow = ((SingleProperty)property[i]).TypeSafeValue;
                    break;
                }
            }

            KeyValuePair<CharacterElement, float>[] cl = TextUtils.TrimText(text, property, random, seed, type);
            for (int j = 0; j < cl.Length; j++) {
                // A weight of 1 sets the target exactly, 0 leaves the width untouched, and any
                // other weight moves the width linearly toward it.
                if (cl[j].Value == 1) {
                    cl[j].Key.Width = ow;
                } else if (cl[j].Value != 0) {
                    // With width 2, target 6 and weight 0.25, the width becomes 2 + 4 × 0.25 = 3.
                    float ew = ow - cl[j].Key.Width;
                    cl[j].Key.Width += ew * cl[j].Value;
                }
            }

            // The widths were changed through the Key references, so returning the input carries
            // the result.
            return text;
        }

        public void Dispose() { }
    }
}
