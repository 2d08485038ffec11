/*
 * Holds the keyframes of one property in time order. With no keyframes it falls back to a default
 * value, and an optional script can change the result. GetProperty first takes the value from the
 * keyframes, interpolating between neighbouring frames when the keyframe type allows it. If a
 * script is set, the result is then passed through a ScriptManager that is created on first use.
 * Edit controls register through AddControl and are notified by ChangeProperty and by the nested
 * StartLoad/EndLoad pair. The control list and the script manager are not serialized, so after
 * loading they start as null and are rebuilt on demand.
 */
using System;
using System.Collections.Generic;
using NiVE2.CodeDom.PropertyScript;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Utils;

namespace NiVE2.Core
{
    /// <summary>
    /// 1 つのプロパティのキーフレーム・既定値・プロパティスクリプトを管理します
    /// </summary>
    [Serializable]
    internal class PropertyManager : IPropertyManager
    {
        /// <summary>
        /// Value returned, as a copy, while there are no keyframes.
        /// </summary>
        private PropertyBase defaultProperty;
        /// <summary>
        /// Kept sorted by time by Insert. Every addition path in this class goes through Insert.
        /// </summary>
        private List<KeyFrame> keyFrames;
        /// <summary>
        /// An empty string means no script is run.
        /// </summary>
        private string script;
        /// <summary>
        /// Nesting depth of StartLoad calls that have not yet been matched by EndLoad.
        /// </summary>
        private int loadCount;

        /// <summary>
        /// Controls and the script manager belong to the running UI, so they are left out of
        /// serialization.
        /// </summary>
        [NonSerialized]
        private List<PropertyEditControlBase> controls;

        [NonSerialized]
        private ScriptManager scriptManager;

        /// <summary>
        /// キーフレームのないマネージャを作成します
        /// </summary>
        /// <param name="defaultProperty">キーフレームがないときのプロパティ</param>
        public PropertyManager(PropertyBase defaultProperty)
        {
            this.defaultProperty = defaultProperty;
            this.keyFrames = new List<KeyFrame>();
            this.script = "";
        }

        #region IPropertyManager メンバ

        public string PropertyName
        {
            get { return defaultProperty.PropertyName; }
        }

        public PropertyBase DefaultProperty
        {
            get { return defaultProperty; }
            set { defaultProperty = value; }
        }

        public int Count
        {
            get { return keyFrames.Count; }
        }

        public KeyFrame this[int index]
        {
            get { return keyFrames[index]; }
            set
            {
                // The replacement is inserted by its time, so it may end up at a different index.
                // Unlike Add, this does not remove another keyframe that has the same time.
                keyFrames.RemoveAt(index);
                Insert(value);
            }
        }

        public virtual PropertyBase GetProperty(double time)
        {
            PropertyBase result = GetKeyFrameProperty(time);
            // The script, when present, receives the keyframe result together with the time.
            return string.IsNullOrEmpty(script) ? result : ScriptManager.Execute(result, time);
        }

        /// <summary>
        /// 指定した時間のプロパティをキーフレームから求めます (スクリプトはかけません)
        /// </summary>
        private PropertyBase GetKeyFrameProperty(double time)
        {
            if (keyFrames.Count == 0)
            {
                // Copies are returned so callers can change the result without touching stored
                // values.
                return defaultProperty.Copy();
            }

            // time 以前で最後のキーフレーム
            int index = keyFrames.FindLastIndex(x => x.Time <= time);
            // Before the first keyframe, the first keyframe's value is held.
            if (index < 0)
            {
                return keyFrames[0].Property.Copy();
            }

            KeyFrame current = keyFrames[index];
            // After the last keyframe, or exactly on a keyframe, that keyframe's value is used
            // without interpolation.
            if (index == keyFrames.Count - 1 || current.Time == time)
            {
                return current.Property.Copy();
            }

            PropertyInterpolationType type = current.Type;
            // Only Linear and UserDefined interpolate, and only if the property's
            // SupportInterpolationType flags include that type. Any other type holds the current
            // value until the next keyframe.
            if ((type != PropertyInterpolationType.Linear && type != PropertyInterpolationType.UserDefined) ||
                (current.Property.SupportInterpolationType & type) != type)
            {
                return current.Property.Copy();
            }

            KeyFrame next = keyFrames[index + 1];
            // The outer neighbours fall back to current and next at the ends of the list, so
            // Interpolation always receives four points.
            PropertyBase previous = index > 0 ? keyFrames[index - 1].Property : current.Property;
            PropertyBase afterNext = index + 2 < keyFrames.Count ? keyFrames[index + 2].Property : next.Property;
            // The next keyframe's time is greater than time, which in turn is greater than
            // current.Time, so the divisor is positive and rate lies between 0 and 1. Example:
            // keyframes at 2.0 and 4.0 with time 2.5 give 0.5 / 2.0 = 0.25.
            double rate = (time - current.Time) / (next.Time - current.Time);

            return current.Property.Interpolation(type, previous, next.Property, afterNext, rate);
        }

        public void Add(KeyFrame keyFrame)
        {
            // A keyframe at exactly the same time is replaced rather than duplicated.
            int index = IndexOf(keyFrame.Time);
            if (index > -1)
            {
                keyFrames.RemoveAt(index);
            }
            Insert(keyFrame);
        }

        public void Remove(KeyFrame keyFrame)
        {
            keyFrames.Remove(keyFrame);
        }

        public void Remove(double time)
        {
            int index = IndexOf(time);
            if (index > -1)
            {
                keyFrames.RemoveAt(index);
            }
        }

        public void ClearKeyFrame()
        {
            keyFrames.Clear();
        }

        public int IndexOf(double time)
        {
            // Times are matched by exact double equality.
            return keyFrames.FindIndex(x => x.Time == time);
        }

        public KeyFrame Find(Predicate<KeyFrame> match)
        {
            return keyFrames.Find(match);
        }

        public KeyFrame FindLast(Predicate<KeyFrame> match)
        {
            return keyFrames.FindLast(match);
        }

        public KeyFrame[] GetKeyFrames()
        {
            return keyFrames.ToArray();
        }

        public void SetKeyFrames(KeyFrame[] keyFrames)
        {
            // Each element goes through Add, so the input order does not matter; if two elements
            // share a time, the later one wins.
            this.keyFrames.Clear();
            for (int i = 0; i < keyFrames.Length; i++)
            {
                Add(keyFrames[i]);
            }
        }

        public string GetScript()
        {
            return script;
        }

        public void SetScript(string script)
        {
            this.script = script;
        }

        public ScriptManager ScriptManager
        {
            get
            {
                if (scriptManager == null)
                {
                    scriptManager = new ScriptManager(this);
                }
                return scriptManager;
            }
        }

        public void AddControl(PropertyEditControlBase control)
        {
            if (controls == null)
            {
                controls = new List<PropertyEditControlBase>();
            }
            controls.Add(control);
            control.AttachManager(this);
        }

        public void ChangeProperty(double time)
        {
            foreach (PropertyEditControlBase control in GetControls())
            {
                control.ChangeProperty(time);
            }
        }

        public void StartLoad()
        {
            // Only the outermost StartLoad notifies the controls.
            loadCount++;
            if (loadCount == 1)
            {
                foreach (PropertyEditControlBase control in GetControls())
                {
                    control.OnStartLoadProperty();
                }
            }
        }

        public void EndLoad()
        {
            // The count never goes below zero. EndLoad with the count already at zero still
            // notifies the controls.
            if (loadCount > 0)
            {
                loadCount--;
            }
            if (loadCount == 0)
            {
                foreach (PropertyEditControlBase control in GetControls())
                {
                    control.OnEndLoadProperty();
                }
            }
        }

        #endregion

        /// <summary>
        /// 時間順を保ってキーフレームを挿入します
        /// </summary>
        private void Insert(KeyFrame keyFrame)
        {
            // The new frame goes after every frame with an equal or earlier time, which keeps the
            // list sorted.
            int index = keyFrames.FindIndex(x => x.Time > keyFrame.Time);
            if (index < 0)
            {
                keyFrames.Add(keyFrame);
            }
            else
            {
                keyFrames.Insert(index, keyFrame);
            }
        }

        /// <summary>
        /// 破棄されていない編集コントロールを取得します
        /// </summary>
        private PropertyEditControlBase[] GetControls()
        {
            if (controls == null)
            {
                return new PropertyEditControlBase[0];
            }
            // Disposed controls are dropped here. The snapshot array is returned so callers can
            // iterate it while the list changes.
            controls.RemoveAll(x => x.IsDisposed);
            return controls.ToArray();
        }
    }
}
