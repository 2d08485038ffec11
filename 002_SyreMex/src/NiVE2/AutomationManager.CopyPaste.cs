/*
 * Cuts, pastes, splits and copies layers and effects, and reads or switches whether named
 * properties have keyframes. Each changing method first captures what it needs, as saved data or
 * object references. It then applies the change through the composition, layer or property manager
 * and refreshes the matching LayerCollection or EffectCollection. Finally it raises
 * OnHistoryRequest with a HistoryFactory.MakeDual entry, whose first delegate reverses the change
 * and whose second reapplies it from captured argument arrays. Single-item overloads wrap their
 * argument in a one-element array and call the batch overload. Batch operations group their
 * targets by owning composition or layer, so removal and refresh happen once per group.
 */
using System;
using System.Collections.Generic;

using NiVE2.Core;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Utils;
using NiVE2.Data.Project;
using NiVE2.Utils;
using NiVE2.Utils.History;
using NiVE2.CodeDom.Automation;


namespace NiVE2
{
    partial class AutomationManager : IAutomationManager
    {
        #region IAutomationManager メンバ

        #region レイヤー・エフェクト管理関係

        /// <summary>
        /// 指定したレイヤープロパティを削除します
        /// </summary>
        /// <param name="layer">削除したいレイヤープロパティ</param>
        public LayerData[] CutLayerProperty(ILayerProperty[] layer)
        {
            // result[i] holds the saved data for layer[i], so the returned array follows the input
            // order even though removal below is grouped by composition.
            LayerData[] result = new LayerData[layer.Length];
            // All four caches are keyed first by composition. refCache lists the layers to remove
            // from it, and the other three map each of those layers to its child layers and to
            // each child's ParentMatrixSetTime and ParentProperty, index for index.
            Dictionary<ICompositionProperty, List<ILayerProperty>> refCache = new Dictionary<ICompositionProperty, List<ILayerProperty>>();
            Dictionary<ICompositionProperty, Dictionary<ILayerProperty, ILayerProperty[]>> childrenCache = new Dictionary<ICompositionProperty, Dictionary<ILayerProperty, ILayerProperty[]>>();
            Dictionary<ICompositionProperty, Dictionary<ILayerProperty, double[]>> parentSetTimeCache = new Dictionary<ICompositionProperty, Dictionary<ILayerProperty, double[]>>();
            Dictionary<ICompositionProperty, Dictionary<ILayerProperty, ReadOnlyDictionary<string, PropertyBase>[]>> parentPropertyCache = new Dictionary<ICompositionProperty, Dictionary<ILayerProperty, ReadOnlyDictionary<string, PropertyBase>[]>>();

            for (int i = 0; i < layer.Length; i++)
            {
                // Data is saved before anything is removed, so the returned LayerData describes
                // the layer as it was in the composition.
                result[i] = layer[i].SaveData();

                // The first layer seen for a composition creates all four per-composition entries
                // together, so the undo delegate's lookups by composition find all four.
                if (!refCache.ContainsKey(layer[i].CompositionProperty))
                {
                    refCache.Add(layer[i].CompositionProperty, new List<ILayerProperty>());
                    childrenCache.Add(layer[i].CompositionProperty, new Dictionary<ILayerProperty, ILayerProperty[]>());
                    parentSetTimeCache.Add(layer[i].CompositionProperty, new Dictionary<ILayerProperty, double[]>());
                    parentPropertyCache.Add(layer[i].CompositionProperty, new Dictionary<ILayerProperty, ReadOnlyDictionary<string, PropertyBase>[]>());
                }

                refCache[layer[i].CompositionProperty].Add(layer[i]);
                // Children and their parent time and property are captured now, while they still
                // belong to the layer being cut, so undo can reattach each child to the restored
                // layer; pc[j] and pp[j] describe cc[j].
                ILayerProperty[] cc = layer[i].GetChildren();
                double[] pc = new double[cc.Length];
                ReadOnlyDictionary<string, PropertyBase>[] pp = new ReadOnlyDictionary<string, PropertyBase>[cc.Length];
                for (int j = 0; j < cc.Length; j++)
                {
                    pc[j] = cc[j].ParentMatrixSetTime;
                    pp[j] = cc[j].ParentProperty;
                }

                // Dictionary.Add throws if the same layer appears twice in the input, and this
                // happens before any layer has been removed.
                childrenCache[layer[i].CompositionProperty].Add(layer[i], cc);
                parentSetTimeCache[layer[i].CompositionProperty].Add(layer[i], pc);
                parentPropertyCache[layer[i].CompositionProperty].Add(layer[i], pp);
            }

            // Removal runs once per composition with all of its layers, followed by one refresh
            // for that composition. For example, layers A1, B1, A2 from compositions A and B give
            // two RemoveLayerRange calls: A with [A1, A2] and B with [B1].
            ICompositionProperty[] keys = new ICompositionProperty[refCache.Count];
            refCache.Keys.CopyTo(keys, 0);
            for (int i = 0; i < keys.Length; i++)
            {
                keys[i].RemoveLayerRange(refCache[keys[i]].ToArray());
                LayerCollection.RefreshCollection(keys[i].ItemCode);
            }

            // The first delegate undoes the cut by re-adding the layers and reparenting their
            // children; the second redoes it by removing the same layers again. Both receive the
            // cache dictionaries themselves, so they act on the cut layer objects.
            this.OnHistoryRequest(
                layer,
                new HistoryEventArgs(
                    HistoryFactory.MakeDual(new Utils.Action<Dictionary<ICompositionProperty, List<ILayerProperty>>, Dictionary<ICompositionProperty, Dictionary<ILayerProperty, ILayerProperty[]>>, Dictionary<ICompositionProperty, Dictionary<ILayerProperty, double[]>>, Dictionary<ICompositionProperty, Dictionary<ILayerProperty, ReadOnlyDictionary<string, PropertyBase>[]>>>(
                    delegate(Dictionary<ICompositionProperty, List<ILayerProperty>> r, Dictionary<ICompositionProperty, Dictionary<ILayerProperty, ILayerProperty[]>> c, Dictionary<ICompositionProperty, Dictionary<ILayerProperty, double[]>> parentSetTime, Dictionary<ICompositionProperty, Dictionary<ILayerProperty, ReadOnlyDictionary<string, PropertyBase>[]>> parentProperty)
                    {
                        ICompositionProperty[] ks = new ICompositionProperty[r.Count];
                        r.Keys.CopyTo(ks, 0);
                        for (int i = 0; i < ks.Length; i++)
                        {
                            Dictionary<ILayerProperty, ILayerProperty[]> cd = c[ks[i]];
                            Dictionary<ILayerProperty, double[]> pcd = parentSetTime[ks[i]];
                            Dictionary<ILayerProperty, ReadOnlyDictionary<string, PropertyBase>[]> ppd = parentProperty[ks[i]];
                            // Each layer returned by AddLayerRange is used as the key into the
                            // child caches, so these lookups depend on it being the same layer
                            // object that was recorded at cut time.
                            ILayerProperty[] nl = ks[i].AddLayerRange(r[ks[i]].ToArray());
                            for (int j = 0; j < nl.Length; j++)
                            {
                                ILayerProperty[] cnl = cd[nl[j]];
                                double[] pcnl = pcd[nl[j]];
                                ReadOnlyDictionary<string, PropertyBase>[] ppnl = ppd[nl[j]];
                                for (int k = 0; k < cnl.Length; k++)
                                {
                                    // Each child is pointed back at the restored layer and given
                                    // the ParentMatrixSetTime and ParentProperty it had when the
                                    // cut was made.
                                    cnl[k].Parent = nl[j];
                                    cnl[k].SetParentSetTime(pcnl[k], ppnl[k]);
                                }
                            }
                            LayerCollection.RefreshCollection(ks[i].ItemCode);
                        }
                    }), new Action<Dictionary<ICompositionProperty, List<ILayerProperty>>>(
                    delegate(Dictionary<ICompositionProperty, List<ILayerProperty>> r)
                    {
                        // Redo removes the same layer objects, grouped by composition, in the same
                        // way as the original removal.
                        ICompositionProperty[] ks = new ICompositionProperty[r.Count];
                        r.Keys.CopyTo(ks, 0);
                        for (int i = 0; i < ks.Length; i++)
                        {
                            ks[i].RemoveLayerRange(r[ks[i]].ToArray());
                            LayerCollection.RefreshCollection(ks[i].ItemCode);
                        }
                    }), new object[] { refCache, childrenCache, parentSetTimeCache, parentPropertyCache }, new object[] { refCache }),
                    HistoryMessage.CutLayer
                ));

            // The returned data can be passed to PasteLayerProperty to create layers from it.
            return result;
        }

        /// <summary>
        /// 指定したコンポジションプロパティにレイヤーを追加します
        /// </summary>
        /// <param name="composition">レイヤーを貼り付けるコンポジション</param>
        /// <param name="data">貼り付ける内容</param>
        /// <returns>新しく追加されたレイヤー</returns>
        public ILayerProperty PasteLayerProperty(ICompositionProperty composition, LayerData data)
        {
            // Indexing [0] requires the batch paste to return at least one layer for the single
            // data item.
            return this.PasteLayerProperty(composition, new LayerData[] { data })[0];
        }

        /// <summary>
        /// 指定したコンポジションプロパティにレイヤーを追加します
        /// </summary>
        /// <param name="composition">レイヤーを貼り付けるコンポジション</param>
        /// <param name="data">貼り付ける内容</param>
        /// <returns>新しく追加されたレイヤー</returns>
        public ILayerProperty[] PasteLayerProperty(ICompositionProperty composition, LayerData[] data)
        {
            // PasteLayer creates the new layers from the data. The history entry stores these
            // exact objects, so undo removes them and redo re-adds the same instances instead of
            // pasting again.
            ILayerProperty[] result = composition.PasteLayer(data);
            LayerCollection.RefreshCollection(composition.ItemCode);
            // A history entry is raised even when result is empty; undo and redo then pass an
            // empty array to the composition.
            this.OnHistoryRequest(
               data,
               new HistoryEventArgs(
                   HistoryFactory.MakeDual(new Utils.Action<ICompositionProperty, ILayerProperty[]>(
                   delegate(ICompositionProperty comp, ILayerProperty[] l)
                   {
                       comp.RemoveLayerRange(l);
                       LayerCollection.RefreshCollection(comp.ItemCode);
                   }), new Utils.Action<ICompositionProperty, ILayerProperty[]>(
                   delegate(ICompositionProperty comp, ILayerProperty[] l)
                   {
                       comp.AddLayerRange(l);
                       LayerCollection.RefreshCollection(comp.ItemCode);
                   }), new object[] { composition, result }, new object[] { composition, result }),
                   HistoryMessage.PasteLayer
               ));
            return result;
        }

        /// <summary>
        /// レイヤーを指定した時間で二つに分割します
        /// </summary>
        /// <param name="layer">分割するレイヤー</param>
        /// <param name="divideTime">分割する時間</param>
        /// <returns>新しく作成されたレイヤー</returns>
        public ILayerProperty DivideLayer(ILayerProperty layer, double divideTime)
        {
            // The single layer is wrapped in a new array, so the batch overload sorts only that
            // temporary array.
            ILayerProperty[] result = this.DivideLayer(new ILayerProperty[] { layer }, divideTime);

            // An empty result means the layer was not split because divideTime did not fall
            // strictly between its in and out points, and null is returned.
            if (result.Length > 0)
                return result[0];
            else
                return null;
        }

        /// <summary>
        /// レイヤーを指定した時間で二つに分割します
        /// </summary>
        /// <param name="layer">分割するレイヤー</param>
        /// <param name="divideTime">分割する時間</param>
        /// <returns>新しく作成されたレイヤー</returns>
        public ILayerProperty[] DivideLayer(ILayerProperty[] layer, double divideTime)
        {
            // 格納するリスト
            List<ILayerProperty> result = new List<ILayerProperty>();
            // refTable maps each newly created second half to its source layer and to the source's
            // OutPoint before the split, which undo needs to restore the original length.
            Dictionary<ILayerProperty, KeyValuePair<ILayerProperty, double>> refTable = new Dictionary<ILayerProperty, KeyValuePair<ILayerProperty, double>>();

            // Holds the composition whose collection still needs refreshing; it starts at -1 so
            // the first comparison always differs.
            int currentCompID = -1;

            // 比較式
            Array.Sort<ILayerProperty>(layer, new Comparison<ILayerProperty>(
                delegate(ILayerProperty x, ILayerProperty y)
                {
                    return x.CompositionProperty.ItemCode.CompareTo(y.CompositionProperty.ItemCode);
                }));

            for (int i = 0; i < layer.Length; i++)
            {
                // When the composition changes, the previous one is refreshed before switching; on
                // the first iteration this passes -1.
                if (currentCompID != (layer[i]).CompositionProperty.ItemCode)
                {
                    LayerCollection.RefreshCollection(currentCompID);
                    currentCompID = (layer[i]).CompositionProperty.ItemCode;
                }

                // Only strict containment splits a layer. For example, with InPoint 2, OutPoint 10
                // and divideTime 5, the copy is built from the saved data with InPoint 5, the
                // original's OutPoint becomes 5, and refTable records (original, 10). A layer with
                // InPoint 5 is skipped.
                if (layer[i].InPoint < divideTime && layer[i].OutPoint > divideTime)
                {
                    LayerData input = layer[i].SaveData();
                    input.InPoint = divideTime;
                    // The copy is pasted into the source's own composition. The source is
                    // shortened only after its data was saved with the old OutPoint.
                    ILayerProperty newLayer = layer[i].CompositionProperty.PasteLayer(new LayerData[] { input })[0];
                    refTable.Add(newLayer, new KeyValuePair<ILayerProperty, double>(layer[i], layer[i].OutPoint));
                    layer[i].OutPoint = divideTime;
                    result.Add(newLayer);
                }
            }

            // Refreshes the last composition handled by the loop, which the in-loop check never
            // reaches.
            LayerCollection.RefreshCollection(currentCompID);

            // Undo receives the new layers and refTable; redo also receives divideTime. Both walk
            // the new layers in result order, which follows the sorted composition order,
            // refreshing each composition once per run.
            this.OnHistoryRequest(
                layer,
                new HistoryEventArgs(
                    HistoryFactory.MakeDual(new Utils.Action<ILayerProperty[], Dictionary<ILayerProperty, KeyValuePair<ILayerProperty, double>>>(
                    delegate(ILayerProperty[] l, Dictionary<ILayerProperty, KeyValuePair<ILayerProperty, double>> o)
                    {
                        int pID = -1;
                        for (int i = 0; i < l.Length; i++)
                        {
                            if (pID != l[i].CompositionProperty.ItemCode)
                            {
                                LayerCollection.RefreshCollection(pID);
                                pID = l[i].CompositionProperty.ItemCode;
                            }

                            // Undo restores the source layer's OutPoint from refTable before
                            // removing the second half from its composition.
                            o[l[i]].Key.OutPoint = o[l[i]].Value;

                            l[i].CompositionProperty.RemoveLayer(l[i]);
                        }

                        LayerCollection.RefreshCollection(pID);
                    }),
                    new Utils.Action<ILayerProperty[], Dictionary<ILayerProperty, KeyValuePair<ILayerProperty, double>>, double>(
                    delegate(ILayerProperty[] l, Dictionary<ILayerProperty, KeyValuePair<ILayerProperty, double>> o, double t)
                    {
                        int pID = -1;
                        for (int i = 0; i < l.Length; i++)
                        {
                            // Redo reads the composition from the source layer recorded in
                            // refTable.
                            if (pID != o[l[i]].Key.CompositionProperty.ItemCode)
                            {
                                LayerCollection.RefreshCollection(pID);
                                pID = o[l[i]].Key.CompositionProperty.ItemCode;
                            }

                            // Redo cuts the source back to divideTime and re-adds the same
                            // second-half layer object rather than pasting a new one.
                            o[l[i]].Key.OutPoint = t;

                            o[l[i]].Key.CompositionProperty.AddLayer(l[i]);
                        }

                        LayerCollection.RefreshCollection(pID);
                    }), new object[] { result.ToArray(), refTable }, new object[] { result.ToArray(), refTable, divideTime }),
                    HistoryMessage.DivideLayer
                ));

            return result.ToArray();
        }

        /// <summary>
        /// 指定したエフェクトプロパティをコピーしたデータを取得します
        /// </summary>
        /// <param name="effect">取得対象のエフェクトプロパティ</param>
        public EffectData CopyEffect(IEffectProperty effect)
        {
            // Indexes the first element of the batch result, which has one entry per input effect.
            return this.CopyEffect(new IEffectProperty[] { effect })[0];
        }

        /// <summary>
        /// 指定したエフェクトプロパティをコピーしたデータを取得します
        /// </summary>
        /// <param name="effect">取得対象のエフェクトプロパティ</param>
        public EffectData[] CopyEffect(IEffectProperty[] effect)
        {
            // Copying only saves each effect's data and changes nothing, so no history entry is
            // raised.
            EffectData[] result = new EffectData[effect.Length];

            for (int i = 0; i < effect.Length; i++)
            {
                result[i] = effect[i].SaveData();
            }

            return result;
        }

        /// <summary>
        /// 指定したエフェクトプロパティを削除します
        /// </summary>
        /// <param name="effect">削除したいエフェクトプロパティ</param>
        public EffectData CutEffect(IEffectProperty effect)
        {
            return this.CutEffect(new IEffectProperty[] { effect })[0];
        }

        /// <summary>
        /// 指定したエフェクトプロパティを削除します
        /// </summary>
        /// <param name="effect">削除したいエフェクトプロパティ</param>
        public EffectData[] CutEffect(IEffectProperty[] effect)
        {
            EffectData[] result = new EffectData[effect.Length];
            // refCache groups the effects by the layer they belong to, so each layer removes its
            // effects in one call and refreshes its effect collection once.
            Dictionary<ILayerProperty, List<IEffectProperty>> refCache = new Dictionary<ILayerProperty, List<IEffectProperty>>();

            for (int i = 0; i < effect.Length; i++)
            {
                // Data is saved before removal, and the result keeps the input order regardless of
                // grouping.
                result[i] = effect[i].SaveData();

                if (!refCache.ContainsKey(effect[i].Layer))
                    refCache.Add(effect[i].Layer, new List<IEffectProperty>());

                refCache[effect[i].Layer].Add(effect[i]);
            }

            ILayerProperty[] keys = new ILayerProperty[refCache.Count];
            refCache.Keys.CopyTo(keys, 0);
            for (int i = 0; i < keys.Length; i++)
            {
                keys[i].RemoveEffectRange(refCache[keys[i]].ToArray());
                // EffectCollection is addressed by both the composition ItemCode and the layer
                // ItemCode of the owning layer.
                EffectCollection.RefreshCollection(keys[i].CompositionProperty.ItemCode, keys[i].ItemCode);
            }
            // Undo re-adds each group's effect objects to their layer and redo removes them again.
            // Both share refCache, so they act on the same effect instances that were cut.
            this.OnHistoryRequest(
                this,
                new HistoryEventArgs(
                    HistoryFactory.MakeDual(new Action<Dictionary<ILayerProperty, List<IEffectProperty>>>(
                    delegate(Dictionary<ILayerProperty, List<IEffectProperty>> r)
                    {
                        ILayerProperty[] ks = new ILayerProperty[r.Count];
                        r.Keys.CopyTo(ks, 0);
                        for (int i = 0; i < ks.Length; i++)
                        {
                            ks[i].AddEffectRange(r[ks[i]].ToArray());
                            EffectCollection.RefreshCollection(ks[i].CompositionProperty.ItemCode, ks[i].ItemCode);
                        }
                    }), new Action<Dictionary<ILayerProperty, List<IEffectProperty>>>(
                    delegate(Dictionary<ILayerProperty, List<IEffectProperty>> r)
                    {
                        ILayerProperty[] ks = new ILayerProperty[r.Count];
                        r.Keys.CopyTo(ks, 0);
                        for (int i = 0; i < ks.Length; i++)
                        {
                            ks[i].RemoveEffectRange(r[ks[i]].ToArray());
                            EffectCollection.RefreshCollection(ks[i].CompositionProperty.ItemCode, ks[i].ItemCode);
                        }
                    }), new object[] { refCache }, new object[] { refCache }),
                    HistoryMessage.CutEffect
                ));

            return result;
        }

        /// <summary>
        /// 指定したレイヤープロパティにエフェクトプロパティを適用します
        /// </summary>
        /// <param name="layer">エフェクトを適用するレイヤー</param>
        /// <param name="data">エフェクトプロパティのデータ</param>
        public IEffectProperty PasteEffect(ILayerProperty layer, EffectData data)
        {
            // Indexing [0] requires the batch paste to return at least one effect.
            return this.PasteEffect(layer, new EffectData[] { data })[0];
        }

        /// <summary>
        /// 指定したレイヤープロパティにエフェクトプロパティを適用します
        /// </summary>
        /// <param name="layer">エフェクトを適用するレイヤー</param>
        /// <param name="data">エフェクトプロパティのデータ</param>
        public IEffectProperty[] PasteEffect(ILayerProperty layer, EffectData[] data)
        {
            IEffectProperty[] result = layer.PasteEffect(data);
            // When nothing was pasted, the effect collection is not refreshed and no history entry
            // is recorded.
            if (result.Length > 0)
            {
                EffectCollection.RefreshCollection(layer.CompositionProperty.ItemCode, layer.ItemCode);
                // Undo removes the pasted effect objects from the layer, and redo re-adds those
                // same objects.
                this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(new Utils.Action<ILayerProperty, IEffectProperty[]>(
                        delegate(ILayerProperty l, IEffectProperty[] e)
                        {
                            l.RemoveEffectRange(e);
                            EffectCollection.RefreshCollection(l.CompositionProperty.ItemCode, l.ItemCode);
                        }), new Utils.Action<ILayerProperty, IEffectProperty[]>
                        (delegate(ILayerProperty l, IEffectProperty[] e)
                        {
                            l.AddEffectRange(e);
                            EffectCollection.RefreshCollection(l.CompositionProperty.ItemCode, l.ItemCode);
                        }), new object[] { layer, result }, new object[] { layer, result }), HistoryMessage.PasteEffect));
            }



            return result;
        }

        /// <summary>
        /// レイヤーに適用されている、エフェクトパネルに出てくるプロパティの名前出すべてを取得します
        /// </summary>
        /// <param name="layer">検索するレイヤー</param>
        public string[] GetPropertyNames(ILayerProperty layer)
        {
            // Input material managers are listed before layer material managers, so the names keep
            // that order. A name present in both lists appears twice.
            List<string> result = new List<string>();

            IPropertyManager[] manager = layer.GetInputMaterialManager();
            for (int i = 0; i < manager.Length; i++)
                result.Add(manager[i].PropertyName);
            manager = layer.GetLayerMaterialManager();
            for (int i = 0; i < manager.Length; i++)
                result.Add(manager[i].PropertyName);

            return result.ToArray();
        }

        /// <summary>
        /// エフェクトプロパティが持つプロパティの名前を取得します
        /// </summary>
        /// <param name="effect">検索するエフェクトプロパティ</param>
        public string[] GetPropertyNames(IEffectProperty effect)
        {
            List<string> result = new List<string>();

            IPropertyManager[] manager = effect.GetPropertyManager();
            for (int i = 0; i < manager.Length; i++)
                result.Add(manager[i].PropertyName);

            return result.ToArray();
        }

        /// <summary>
        /// 指定したプロパティがキーフレームを持っているかを取得します
        /// </summary>
        /// <param name="layer">検索するレイヤー</param>
        /// <param name="propertyName">プロパティの名前</param>
        public bool GetMakeKeyFrame(ILayerProperty layer, string propertyName)
        {
            // Input material managers are searched first, and the first manager whose name matches
            // decides the answer. A property counts as keyframed when its manager holds any
            // keyframe.
            IPropertyManager[] manager = layer.GetInputMaterialManager();
            for (int i = 0; i < manager.Length; i++)
                if (propertyName.Equals(manager[i].PropertyName))
                    return manager[i].Count > 0;
            manager = layer.GetLayerMaterialManager();
            for (int i = 0; i < manager.Length; i++)
                if (propertyName.Equals(manager[i].PropertyName))
                    return manager[i].Count > 0;

            // If no manager has that name, the result is false.
            return false;
        }

        /// <summary>
        /// 指定したプロパティがキーフレームを持っているかを取得します
        /// </summary>
        /// <param name="effect">検索するエフェクト</param>
        /// <param name="propertyName">プロパティの名前</param>
        public bool GetMakeKeyFrame(IEffectProperty effect, string propertyName)
        {
            // Follows the same rule as the layer overload, but searches only the effect's own
            // property managers.
            IPropertyManager[] manager = effect.GetPropertyManager();
            for (int i = 0; i < manager.Length; i++)
                if (propertyName.Equals(manager[i].PropertyName))
                    return manager[i].Count > 0;

            return false;
        }

        /// <summary>
        /// 指定したプロパティのキーフレーム作成状態を変更します
        /// </summary>
        /// <param name="layer">変更するレイヤー</param>
        /// <param name="propertyName">変更したいプロパティの名前</param>
        /// <param name="enable">切り替え先の状態</param>
        public void ChangeMakeKeyFrame(ILayerProperty layer, string propertyName, bool enable)
        {
            // Every non-addable manager whose name matches and whose keyframe state differs from
            // enable is changed, each with its own history entry. Managers already in the
            // requested state are left alone and record nothing.
            IPropertyManager[] manager = layer.GetInputMaterialManager();
            for (int i = 0; i < manager.Length; i++)
                if (!(manager[i] is IAddablePropertyManager))
                    if (propertyName.Equals(manager[i].PropertyName) && ((manager[i].Count > 0) != enable))
                        if (enable)
                        {
                            // Enabling adds one keyframe, built by MakeKeyFrame from the manager's
                            // DefaultProperty.
                            KeyFrame temp = this.MakeKeyFrame(
                                manager[i],
                                manager[i].DefaultProperty,
                                0);
                            // Each change to the manager, here and in the history delegates, is
                            // wrapped in StartLoad and EndLoad.
                            manager[i].StartLoad();
                            manager[i].Add(temp);
                            manager[i].EndLoad();
                            // Undo removes exactly this keyframe object, and redo adds it back.
                            this.OnHistoryRequest(
                                this,
                                new HistoryEventArgs(HistoryFactory.MakeDual(new Utils.Action<IPropertyManager, KeyFrame>(
                                    delegate(IPropertyManager pm, KeyFrame key)
                                    {
                                        pm.StartLoad();

                                        pm.Remove(key);

                                        pm.EndLoad();

                                    }),
                                    new Utils.Action<IPropertyManager, KeyFrame>(
                                    delegate(IPropertyManager pm, KeyFrame key)
                                    {
                                        pm.StartLoad();

                                        pm.Add(key);

                                        pm.EndLoad();

                                    }), new object[] { manager[i], temp }, new object[] { manager[i], temp }),
                                    HistoryMessage.AddKeyFrame)
                                );
                        }
                        else
                        {
                            // The current keyframes are captured before clearing, so undo can put
                            // the whole set back with SetKeyFrames.
                            KeyFrame[] old = manager[i].GetKeyFrames();
                            manager[i].StartLoad();
                            manager[i].ClearKeyFrame();
                            manager[i].EndLoad();
                            // Undo restores the captured array. Redo needs only the manager, since
                            // it clears whatever keyframes the manager then holds.
                            this.OnHistoryRequest(
                                this,
                                new HistoryEventArgs(HistoryFactory.MakeDual(new Utils.Action<IPropertyManager, KeyFrame[]>(
                                    delegate(IPropertyManager pm, KeyFrame[] key)
                                    {
                                        pm.StartLoad();

                                        pm.SetKeyFrames(key);

                                        pm.EndLoad();

                                    }),
                                    new Action<IPropertyManager>(
                                    delegate(IPropertyManager pm)
                                    {
                                        pm.StartLoad();

                                        pm.ClearKeyFrame();

                                        pm.EndLoad();
                                    }), new object[] { manager[i], old }, new object[] { manager[i] }),
                                    HistoryMessage.RemoveKeyFrame)
                                );
                        }
            // Layer material managers get the same treatment, so a matching name in both lists
            // switches both managers.
            manager = layer.GetLayerMaterialManager();
            for (int i = 0; i < manager.Length; i++)
                if (!(manager[i] is IAddablePropertyManager))
                    if (propertyName.Equals(manager[i].PropertyName) && ((manager[i].Count > 0) != enable))
                        if (enable)
                        {
                            // Follows the same enabling path as for input material managers: one
                            // keyframe from DefaultProperty, recorded for undo and redo.
                            KeyFrame temp = this.MakeKeyFrame(
                                manager[i],
                                manager[i].DefaultProperty,
                                0);
                            manager[i].StartLoad();
                            manager[i].Add(temp);
                            manager[i].EndLoad();
                            this.OnHistoryRequest(
                                this,
                                new HistoryEventArgs(HistoryFactory.MakeDual(new Utils.Action<IPropertyManager, KeyFrame>(
                                    delegate(IPropertyManager pm, KeyFrame key)
                                    {
                                        pm.StartLoad();

                                        pm.Remove(key);

                                        pm.EndLoad();
                                    }),
                                    new Utils.Action<IPropertyManager, KeyFrame>(
                                    delegate(IPropertyManager pm, KeyFrame key)
                                    {
                                        pm.StartLoad();

                                        pm.Add(key);

                                        pm.EndLoad();

                                    }), new object[] { manager[i], temp }, new object[] { manager[i], temp }),
                                    HistoryMessage.AddKeyFrame)
                                );
                        }
                        else
                        {
                            // Follows the same disabling path: capture all keyframes, clear them,
                            // and record the restore and clear delegates.
                            KeyFrame[] old = manager[i].GetKeyFrames();
                            manager[i].StartLoad();
                            manager[i].ClearKeyFrame();
                            manager[i].EndLoad();
                            this.OnHistoryRequest(
                                this,
                                new HistoryEventArgs(HistoryFactory.MakeDual(new Utils.Action<IPropertyManager, KeyFrame[]>(
                                    delegate(IPropertyManager pm, KeyFrame[] key)
                                    {
                                        pm.StartLoad();

                                        pm.SetKeyFrames(key);

                                        pm.EndLoad();
                                    }),
                                    new Action<IPropertyManager>(
                                    delegate(IPropertyManager pm)
                                    {
                                        pm.StartLoad();

                                        pm.ClearKeyFrame();

                                        pm.EndLoad();
                                    }), new object[] { manager[i], old }, new object[] { manager[i] }),
                                    HistoryMessage.RemoveKeyFrame)
                                );
                        }

        }

        #endregion

        #endregion
    }
}
