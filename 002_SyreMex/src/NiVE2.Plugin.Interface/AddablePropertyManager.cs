/*
 * Every change to the set list goes through Insert or a removal or reorder step, and each of these
 * ends in LayoutChanged. LayoutChanged rewrites each set's Turn to its list index and then raises
 * PropertySetLayoutChanged for every handler whose target has not been registered with
 * AddSuppressFireEvent. sets and managers are kept in step through PropertyCode: Insert adds to
 * both, and RemoveProperty removes from both. GetProperty relies on this when it looks up each
 * set's managers.
 */
using System;
using System.Collections.Generic;
using NiVE2.Core;
using NiVE2.Data;
using NiVE2.Utils;

namespace NiVE2.Plugin.Interface
{
    /// <summary>
    /// <see cref="AddablePropertyBase"/> のマネージャ (<see cref="IAddablePropertyManager"/> の実装)
    /// </summary>
    /// <remarks>
    /// 追加されたプロパティセットを並び順で持ち、セットの各プロパティをそれぞれの <see cref="PropertyManager"/> で管理します。
    /// ある時間のプロパティは、既定のプロパティの複製にその時間の値のプロパティセットを入れたものです。
    /// <see cref="SavePropertySet"/> のデータはセットとマネージャそのものと保存したときの並び順 (セットの <see cref="PropertySetBase.Turn"/> は
    /// あとの追加・削除で変わるため) で、識別番号が空いていれば
    /// <see cref="LoadPropertySet"/> はそれをそのまま戻し (履歴から戻しても同じマネージャ)、使われていれば複製して新しい識別番号を付けます。
    /// </remarks>
    [Serializable]
    internal class AddablePropertyManager : PropertyManager, IAddablePropertyManager
    {
        /// <summary>
        /// The order of this list is the display order. Turn values are rewritten to match the list
        /// index after every change.
        /// </summary>
        private List<PropertySetBase> sets = new List<PropertySetBase>();
        /// <summary>
        /// The key is PropertyCode. Element i of each array manages element i of that set's
        /// Properties.
        /// </summary>
        private Dictionary<int, PropertyManager[]> managers = new Dictionary<int, PropertyManager[]>();
        /// <summary>
        /// lastCode is the highest code seen so far and only ever grows. New codes are lastCode +
        /// 1, so Insert does not reissue a removed code, although LoadPropertySet can bring it back
        /// while it is free.
        /// </summary>
        private int lastCode;

        /// <summary>
        /// suppress is not serialized, so after deserialization it is null and every listener is
        /// notified until suppression is added again.
        /// </summary>
        [NonSerialized]
        private List<object> suppress;

        /// <summary>
        /// プロパティセットのないマネージャを作成します
        /// </summary>
        /// <param name="defaultProperty">プラグインの既定のプロパティ</param>
        public AddablePropertyManager(AddablePropertyBase defaultProperty)
            : base(defaultProperty)
        {
        }

        /// <summary>
        /// Handlers are excluded from serialization, so listeners are not saved with the manager.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler PropertySetLayoutChanged;

        public override PropertyBase GetProperty(double time)
        {
            AddablePropertyBase result = (AddablePropertyBase)DefaultProperty.Copy();
            result.Properties = sets.ConvertAll(x =>
            {
                PropertySetBase set = (PropertySetBase)x.Copy();
                PropertyBase[] values = set.Properties;
                for (int i = 0; i < values.Length; i++)
                {
                    // Each property in the copied set is replaced by its own manager's value at
                    // time, so keyframes are evaluated per property.
                    values[i] = managers[x.PropertyCode][i].GetProperty(time);
                }
                return (PropertyBase)set;
            }).ToArray();
            return result;
        }

        public PropertySetBase[] GetPropertySet()
        {
            return sets.ToArray();
        }

        public IPropertyManager[] GetPropertyManager(PropertySetBase property)
        {
            return managers[property.PropertyCode];
        }

        public void AddProperty(PropertySetBase property, bool initialize)
        {
            // With initialize set, the starting values come from a fresh set that the plugin
            // creates for the same type. Otherwise the given set's current values are used. In
            // both cases the given object is the one stored.
            PropertyBase[] values = (initialize ? ((AddablePropertyBase)DefaultProperty).CreateProperty(property.GetType()) : property).Properties;
            // Passing sets.Count as the position appends the set at the end.
            Insert(property, Array.ConvertAll(values, x => new PropertyManager(x)), sets.Count);
        }

        public void RemoveProperty(int propertyCode)
        {
            // An unknown code removes nothing, but the layout event is still raised.
            sets.RemoveAll(x => x.PropertyCode == propertyCode);
            managers.Remove(propertyCode);
            LayoutChanged();
        }

        public void RemoveProperty(PropertySetBase property)
        {
            RemoveProperty(property.PropertyCode);
        }

        public object SavePropertySet(int propertyCode)
        {
            // The turn is recorded now because later additions and removals renumber Turn. If the
            // code is unknown, the managers indexer throws KeyNotFoundException.
            return new object[] { sets.Find(x => x.PropertyCode == propertyCode), managers[propertyCode], GetTurn(propertyCode) };
        }

        public int LoadPropertySet(object data)
        {
            object[] saved = data as object[];
            // A return value of 0 means nothing was loaded: either the data is not an object
            // array, or its set type is not one this property accepts.
            if (saved == null || Array.IndexOf(((AddablePropertyBase)DefaultProperty).PropertyTypes, saved[0].GetType()) < 0)
            {
                return 0;
            }
            if (managers.ContainsKey(((PropertySetBase)saved[0]).PropertyCode))
            {
                // The whole saved array is deep-copied so the restored set and managers are
                // independent objects. The copy keeps the colliding code, so Insert assigns a new
                // one.
                saved = (object[])DataController.DeepCopy(saved);
            }
            PropertySetBase property = (PropertySetBase)saved[0];
            // A turn beyond the current count is clamped to the end by Insert.
            return Insert(property, (PropertyManager[])saved[1], (int)saved[2]);
        }

        public int GetTurn(int propertyCode)
        {
            // Returns -1 when no set has the given code.
            return sets.FindIndex(x => x.PropertyCode == propertyCode);
        }

        public void TurnChange(int propertyCode, int turn)
        {
            PropertySetBase property = sets.Find(x => x.PropertyCode == propertyCode);
            sets.Remove(property);
            // The turn is clamped after removal. For example, with 3 sets, moving one to turn 5
            // places it at index 2, the end.
            sets.Insert(Math.Min(turn, sets.Count), property);
            LayoutChanged();
        }

        public void TurnChange(ReadOnlyDictionary<int, int> turns)
        {
            foreach (KeyValuePair<int, int> turn in turns)
            {
                sets.Find(x => x.PropertyCode == turn.Key).Turn = turn.Value;
            }
            // Sorting by the assigned Turn values moves the listed sets, and LayoutChanged then
            // renumbers everything to 0..n-1. List.Sort is unstable, so sets with equal Turn
            // values can end up in either order.
            sets.Sort((x, y) => x.Turn.CompareTo(y.Turn));
            LayoutChanged();
        }

        public void AddSuppressFireEvent(object listener)
        {
            if (suppress == null)
            {
                // The list is created lazily because it is not serialized.
                suppress = new List<object>();
            }
            suppress.Add(listener);
        }

        public void RemoveSuppressFireEvent(object listener)
        {
            suppress.Remove(listener);
        }

        /// <summary>
        /// 識別番号 (空いていなければ新しい番号) を付けて、並び順の位置にプロパティセットを入れます
        /// </summary>
        private int Insert(PropertySetBase property, PropertyManager[] properties, int turn)
        {
            // A code of 0 means the set has no code yet; a code that is already in use would also
            // clash in managers.
            if (property.PropertyCode == 0 || managers.ContainsKey(property.PropertyCode))
            {
                // For example, when lastCode is 4, the set receives code 5.
                property.PropertyCode = lastCode + 1;
            }
            // Codes kept from loaded data also raise lastCode. Loading code 9 when lastCode is 5
            // makes the next new code 10.
            lastCode = Math.Max(lastCode, property.PropertyCode);
            managers.Add(property.PropertyCode, properties);
            sets.Insert(Math.Min(turn, sets.Count), property);
            LayoutChanged();
            return property.PropertyCode;
        }

        /// <summary>
        /// 並び順を付け直し、止められていない相手に <see cref="PropertySetLayoutChanged"/> を知らせます
        /// </summary>
        private void LayoutChanged()
        {
            for (int i = 0; i < sets.Count; i++)
            {
                // Each Turn is set to its list index, so Turn always matches the current order.
                sets[i].Turn = i;
            }
            if (PropertySetLayoutChanged != null)
            {
                // Handlers are invoked one at a time so that each one can be checked against the
                // suppressed listeners.
                foreach (EventHandler handler in PropertySetLayoutChanged.GetInvocationList())
                {
                    // Target is the object the handler method belongs to, so suppression applies
                    // to a whole listener object.
                    if (suppress == null || !suppress.Contains(handler.Target))
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }
        }
    }
}
