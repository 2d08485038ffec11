/*
 * Records which timeline item was last selected, whether a layer, an effect with its layer, a
 * property editor, or a keyframe with its property, together with the timeline panel it belongs
 * to. Every Select method clears the earlier selection first, so only the fields of the current
 * kind are non-null and SelectedObjectType names that kind. A shared instance with no panel is
 * exposed through the static Object property, and other instances can be created for a given
 * panel.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using NiVE2.Core;
using NiVE2.Drawing;
using NiVE2.Data;
using NiVE2.Data.Project;
using NiVE2.Utils;
using NiVE2.Utils.History;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Utils;
using NiVE2.CodeDom;
using NiVE2.CodeDom.Automation;
using NiVE2.CodeDom.Users;

namespace NiVE2
{
    class LastSelectObject
    {
        /// <summary>
        /// The shared instance is created with a null panel, so Object.Panel is null.
        /// </summary>
        private static readonly LastSelectObject obj = new LastSelectObject(null);

        ObjectType selected;
        TimelinePanel curPanel;
        LayerControl selectLayer;
        EffectControl selectEffect;
        IPropertyEditControl selectProperty;
        KeyFrame selectKeyFrame;

        /// <summary>
        /// ResetSelect puts the new object in the None state with every selection field null.
        /// </summary>
        public LastSelectObject(TimelinePanel panel)
        {
            curPanel = panel;
            ResetSelect();
        }

        public static LastSelectObject Object
        {
            get
            {
                return LastSelectObject.obj;
            }
        }

        public ObjectType SelectedObjectType
        {
            get
            {
                return selected;
            }
        }

        public TimelinePanel Panel
        {
            get
            {
                return curPanel;
            }
        }

        public LayerControl SelectedLayer
        {
            get
            {
                return selectLayer;
            }
        }

        public EffectControl SelectedEffect
        {
            get
            {
                return selectEffect;
            }
        }

        public IPropertyEditControl SelectedProperty
        {
            get
            {
                return selectProperty;
            }
        }

        public KeyFrame SelectedKeyFrame
        {
            get
            {
                return selectKeyFrame;
            }
        }

        /// <summary>
        /// The panel is left untouched and keeps the value given to the constructor.
        /// </summary>
        public void ResetSelect()
        {
            selected = ObjectType.None;
            selectLayer = null;
            selectEffect = null;
            selectProperty = null;
            selectKeyFrame = null;
        }

        public void SelectLayer(LayerControl layer)
        {
            ResetSelect();
            selectLayer = layer;
            selected = ObjectType.Layer;
        }

        /// <summary>
        /// The owning layer is stored along with the effect, so SelectedLayer is also set for
        /// effect selections.
        /// </summary>
        public void SelectEffect(LayerControl layer,EffectControl effect)
        {
            ResetSelect();
            selectLayer = layer;
            selectEffect = effect;
            selected = ObjectType.Effect;
        }

        public void SelectProperty(IPropertyEditControl property)
        {
            ResetSelect();
            selectProperty = property;
            selected = ObjectType.Property;
        }

        /// <summary>
        /// A keyframe selection keeps the property that owns the keyframe in SelectedProperty.
        /// </summary>
        public void SelectKeyFrame(IPropertyEditControl property, KeyFrame keyFrame)
        {
            ResetSelect();
            selectProperty = property;
            selectKeyFrame = keyFrame;
            selected = ObjectType.KeyFrame;
        }

    }
}
