/*
 * Implements the layer and effect half of the automation API. Each public method takes the
 * interfaces handed to scripts (IComposition, ILayer, IEffect), casts them to the project property
 * types, and forwards to a property-level overload of the same name, using the To* helpers to
 * convert arrays both ways. The two edits made directly here, adding a light and adding an effect,
 * refresh the matching LayerCollection or EffectCollection and then send a paired undo/redo entry
 * through OnHistoryRequest. The On*Request helpers turn a call into an event whose handler
 * supplies the result, and fall back to null or true when nobody subscribes. The static Set*
 * helpers apply a batch of boolean flags described by parallel arrays, reusing one collection
 * lookup while consecutive entries share an owner.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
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
using NiVE2.Splash;


namespace NiVE2
{
    partial class AutomationManager : IAutomationManager
    {
        #region メソッド

        /// <summary>
        /// Creates a light layer in the composition and records it for undo. The composition must
        /// be the project's ICompositionProperty object, or the cast below throws
        /// InvalidCastException.
        /// </summary>
        public ILayer AddLight(IComposition composition)
        {
            var prjcomposition = (ICompositionProperty)composition;
            // The light exists once AddLight returns, and the refresh that follows re-reads the
            // layer collection keyed by the composition's item code so that the collection
            // includes it.
            var layer = prjcomposition.AddLight();
            LayerCollection.RefreshCollection(prjcomposition.ItemCode);

            // Undo and redo remove and re-add the one layer instance carried in the state arrays,
            // not a newly built layer, and refresh the same collection each time.
            Utils.Action<ICompositionProperty, ILayerProperty> undo = delegate(ICompositionProperty c, ILayerProperty l)
            {
                c.RemoveLayer(l);
                LayerCollection.RefreshCollection(c.ItemCode);
            };
            Utils.Action<ICompositionProperty, ILayerProperty> redo = delegate(ICompositionProperty c, ILayerProperty l)
            {
                c.AddLayer(l);
                LayerCollection.RefreshCollection(c.ItemCode);
            };
            // The state arrays are ordered like the delegates' parameters, composition first and
            // layer second, and undo and redo carry the same pair.
            var undoState = new object[] { prjcomposition, layer };
            var redoState = new object[] { prjcomposition, layer };
            // The entry is sent only after the light has been added. If no history handler is
            // attached, OnHistoryRequest drops the entry, so the light stays but cannot be undone.
            OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(undo, redo, undoState, redoState), HistoryMessage.AddLayer));

            // Casts the property object back to the ILayer type that scripts work with.
            return (ILayer)layer;
        }

        /// <summary>
        /// エフェクトをレイヤーに追加します。
        /// </summary>
        /// <param name="layer">エフェクトを適用するレイヤー。</param>
        /// <param name="effect">適用するエフェクト</param>
        /// <returns>生成されたエフェクトオブジェクト。</returns>
        public IEffect AddEffect(ILayer layer, Type effect)
        {
            // Only a Type found among the values of Project.EffectPlugin is accepted, and any
            // other Type goes to the error branch.
            if (Project.EffectPlugin.Values.Contains(effect))
            {
                var prjlayer = (ILayerProperty)layer;
                var prjeffect = prjlayer.AddEffect(effect);
                // EffectCollection is keyed by both the composition's item code and the layer's
                // item code, so both are read from the layer.
                EffectCollection.RefreshCollection(prjlayer.CompositionProperty.ItemCode, prjlayer.ItemCode);

                // As in AddLight, undo and redo remove and re-add the same effect instance and
                // refresh that layer's effect collection after each change.
                Utils.Action<ILayerProperty, IEffectProperty> undo = delegate(ILayerProperty l, IEffectProperty e)
                {
                    l.RemoveEffect(e);
                    EffectCollection.RefreshCollection(l.CompositionProperty.ItemCode, l.ItemCode);
                };
                Utils.Action<ILayerProperty, IEffectProperty> redo = delegate(ILayerProperty l, IEffectProperty e)
                {
                    l.AddEffect(e);
                    EffectCollection.RefreshCollection(l.CompositionProperty.ItemCode, l.ItemCode);
                };
                var undoState = new object[] { prjlayer, prjeffect };
                var redoState = new object[] { prjlayer, prjeffect };
                // Unlike AddLight, this entry is sent with the layer passed in as its sender, not
                // the manager.
                OnHistoryRequest(layer, new HistoryEventArgs(HistoryFactory.MakeDual(undo, redo, undoState, redoState), HistoryMessage.AddEffect));
                
                return (IEffect)prjeffect;
            }
            else
            {
                // The modal error dialog has to be closed before the ArgumentException is thrown,
                // so a running script first shows the box and then gets the exception for the
                // effect parameter.
                MessageBox.Show("指定されたエフェクトは存在しません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw new ArgumentException("指定されたエフェクトは存在しません", "effect");
            }
        }

        /// <summary>
        /// 指定したレイヤーをデータ化します。
        /// </summary>
        /// <param name="layer">データ化するレイヤー。</param>
        /// <returns>データ化したレイヤー。</returns>
        public LayerData CopyLayer(ILayer layer)
        {
            // Wraps the single layer in a one-element array for the batch overload and returns
            // element 0, the data for that layer.
            return this.CopyLayerProperty(new ILayerProperty[] { (ILayerProperty)layer })[0];
        }

        /// <summary>
        /// 指定したレイヤーをデータ化します。
        /// </summary>
        /// <param name="layer">データ化するレイヤー。</param>
        /// <returns>データ化したレイヤー。</returns>
        public LayerData[] CopyLayer(ILayer[] layer)
        {
            // ToILayerProperty casts each element in turn, and the batch result is returned
            // unchanged.
            return this.CopyLayerProperty(this.ToILayerProperty(layer));
        }

        /// <summary>
        /// 指定したレイヤーをデータ化し, 指定したレイヤーを削除します。
        /// </summary>
        /// <param name="layer">データ化するレイヤー。</param>
        /// <returns>データ化したレイヤー。</returns>
        public LayerData CutLayer(ILayer layer)
        {
            // Uses the same single-to-batch wrapping as CopyLayer, but goes through
            // CutLayerProperty.
            return this.CutLayerProperty(new ILayerProperty[] { (ILayerProperty)layer })[0];
        }

        /// <summary>
        /// 指定したレイヤーをデータ化し, 指定したレイヤーを削除します。
        /// </summary>
        /// <param name="layer">データ化するレイヤー。</param>
        /// <returns>データ化したレイヤー。</returns>
        public LayerData[] CutLayer(ILayer[] layer)
        {
            return this.CutLayerProperty(this.ToILayerProperty(layer));
        }

        /// <summary>
        /// 指定したデータを指定したコンポジションにレイヤーとして作成します。
        /// </summary>
        /// <param name="composition">作成先のコンポジション。</param>
        /// <param name="data">生成に利用するデータ。</param>
        /// <returns>ペーストしたレイヤー。</returns>
        public ILayer PasteLayer(IComposition composition, LayerData data)
        {
            // The composition cast selects the property-level batch paste, and element 0 of its
            // result is the layer made from data.
            return (ILayer)this.PasteLayerProperty((ICompositionProperty)composition, new LayerData[] { data })[0];
        }

        /// <summary>
        /// 指定したデータを指定したコンポジションにレイヤーとして作成します。
        /// </summary>
        /// <param name="composition">作成先のコンポジション。</param>
        /// <param name="data">生成に利用するデータ。</param>
        /// <returns>ペーストしたレイヤー。</returns>
        public ILayer[] PasteLayer(IComposition composition, LayerData[] data)
        {
            // ToILayer casts the pasted property objects back to ILayer and keeps their order.
            return this.ToILayer(this.PasteLayerProperty((ICompositionProperty)composition, data));
        }

        /// <summary>
        /// 指定したレイヤーを切り分けます。
        /// </summary>
        /// <param name="layer">切り分けるレイヤー。</param>
        /// <param name="divideTime">切り分ける時間。</param>
        /// <returns>切り分けた名一個めのレイヤー。</returns>
        public ILayer DivideLayer(ILayer layer, double divideTime)
        {
            // The ILayerProperty[] argument binds this call to the property-level DivideLayer
            // rather than to either public overload, and element 0 of that result is returned.
            return (ILayer)this.DivideLayer(new ILayerProperty[] { (ILayerProperty)layer }, divideTime)[0];
        }

        /// <summary>
        /// 指定したレイヤーを切り分けます。
        /// </summary>
        /// <param name="layer">切り分けるレイヤー。</param>
        /// <param name="divideTime">切り分ける時間。</param>
        /// <returns>切り分けた名一個めのレイヤー。</returns>
        public ILayer[] DivideLayer(ILayer[] layer, double divideTime)
        {
            // Both arrays are converted, so the overload receives property objects and the caller
            // gets ILayer objects back.
            return this.ToILayer(this.DivideLayer(this.ToILayerProperty(layer),divideTime));
        }

        /// <summary>
        /// 指定したエフェクトをデータ化します。
        /// </summary>
        /// <param name="effect">データ化するエフェクト。</param>
        /// <returns>データ化したエフェクト。</returns>
        public EffectData CopyEffect(IEffect effect)
        {
            // The cast routes the call to the IEffectProperty overload. Without it, the call would
            // bind back to this method and recurse without end.
            return this.CopyEffect((IEffectProperty)effect);
        }

        /// <summary>
        /// 指定したエフェクトをデータ化します。
        /// </summary>
        /// <param name="effect">データ化するエフェクト。</param>
        /// <returns>データ化したエフェクト。</returns>
        public EffectData[] CopyEffect(IEffect[] effect)
        {
            // The effect array is converted element by element before the call, and the returned
            // data array is passed straight through.
            return this.CopyEffect(this.ToIEffectProperty(effect));
        }

        /// <summary>
        /// 指定したエフェクトをデータ化し, 指定したエフェクトを削除します。
        /// </summary>
        /// <param name="effect">データ化するエフェクト。</param>
        /// <returns>データ化したエフェクト。</returns>
        public EffectData CutEffect(IEffect effect)
        {
            // The same cast-based overload selection as CopyEffect, here reaching the
            // property-level CutEffect.
            return this.CutEffect((IEffectProperty)effect);
        }

        /// <summary>
        /// 指定したエフェクトをデータ化し, 指定したエフェクトを削除します。
        /// </summary>
        /// <param name="effect">データ化するエフェクト。</param>
        /// <returns>データ化したエフェクト。</returns>
        public EffectData[] CutEffect(IEffect[] effect)
        {
            return this.CutEffect(this.ToIEffectProperty(effect));
        }

        /// <summary>
        /// 指定したデータを指定したレイヤーにエフェクトとして作成します。
        /// </summary>
        /// <param name="layer">作成先のレイヤー。</param>
        /// <param name="data">生成に利用するデータ。</param>
        /// <returns>ペーストしたエフェクト。</returns>
        public IEffect PasteEffect(ILayer layer, EffectData data)
        {
            // Casting the layer picks the ILayerProperty overload, and its property result is cast
            // back to IEffect.
            return (IEffect)this.PasteEffect((ILayerProperty)layer, data);
        }

        /// <summary>
        /// 指定したデータを指定したレイヤーにエフェクトとして作成します。
        /// </summary>
        /// <param name="layer">作成先のレイヤー。</param>
        /// <param name="data">生成に利用するデータ。</param>
        /// <returns>ペーストしたエフェクト。</returns>
        public IEffect[] PasteEffect(ILayer layer, EffectData[] data)
        {
            // The layer is cast once for the whole batch, and ToIEffect converts the results in
            // order.
            return this.ToIEffect(this.PasteEffect((ILayerProperty)layer, data));
        }

        /// <summary>
        /// レイヤーが持つプロパティの名前をすべて返します。
        /// </summary>
        /// <param name="layer">対象となるレイヤー。</param>
        /// <returns>プロパティの名前一覧。</returns>
        public string[] GetPropertyNames(ILayer layer)
        {
            // In each layer/effect pair of queries below, the two members differ only in which
            // property-level overload the cast selects. Each cast throws InvalidCastException for
            // an object that is not a project layer or effect.
            return this.GetPropertyNames((ILayerProperty)layer);
        }

        /// <summary>
        /// エフェクトが持つプロパティの名前をすべて返します。
        /// </summary>
        /// <param name="effect">対象となるエフェクト。</param>
        /// <returns>プロパティの名前一覧。</returns>
        public string[] GetPropertyNames(IEffect effect)
        {
            return this.GetPropertyNames((IEffectProperty)effect);
        }

        /// <summary>
        /// プロパティがキーフレームを作るかどうかを返します。
        /// </summary>
        /// <param name="layer">対象となるレイヤー。</param>
        /// <param name="propertyName">プロパティの名前。</param>
        /// <returns>キーフレームを作るかどうか。</returns>
        public bool GetMakeKeyFrame(ILayer layer, string propertyName)
        {
            return this.GetMakeKeyFrame((ILayerProperty)layer, propertyName);
        }

        /// <summary>
        /// プロパティがキーフレームを作るかどうかを返します。
        /// </summary>
        /// <param name="effect">対象となるエフェクト。</param>
        /// <param name="propertyName">プロパティの名前。</param>
        /// <returns>キーフレームを作るかどうか。</returns>
        public bool GetMakeKeyFrame(IEffect effect, string propertyName)
        {
            return this.GetMakeKeyFrame((IEffectProperty)effect, propertyName);
        }


        /// <summary>
        /// プロパティがキーフレームを作るかどうかを変更します。
        /// </summary>
        /// <param name="layer">対象となるレイヤー。</param>
        /// <param name="propertyName">プロパティの名前。</param>
        /// <param name="enable">キーフレームを作るかどうか。</param>
        public void ChangeMakeKeyFrame(ILayer layer, string propertyName, bool enable)
        {
            this.ChangeMakeKeyFrame((ILayerProperty)layer, propertyName, enable);
        }

        /// <summary>
        /// プロパティがキーフレームを作るかどうかを変更します。
        /// </summary>
        /// <param name="effect">対象となるエフェクト。</param>
        /// <param name="propertyName">プロパティの名前。</param>
        /// <param name="enable">キーフレームを作るかどうか。</param>
        public void ChangeMakeKeyFrame(IEffect effect, string propertyName, bool enable)
        {
            this.ChangeMakeKeyFrame((IEffectProperty)effect, propertyName, enable);
        }

        /// <summary>
        /// プロパティの値を取得します。
        /// この値はキーフレームの補完値です。
        /// </summary>
        /// <param name="layer">対象となるレイヤー。</param>
        /// <param name="propertyName">プロパティの名前。</param>
        /// <param name="time">取得する時間,</param>
        /// <returns>プロパティの値。</returns>
        public PropertyBase GetProperty(ILayer layer, string propertyName, double time)
        {
            // The time is passed on unchanged, and the returned PropertyBase is whatever the
            // property-level GetProperty produces.
            return this.GetProperty((ILayerProperty)layer, propertyName, time);
        }

        /// <summary>
        /// プロパティの値を取得します。
        /// この値はキーフレームの補完値です。
        /// </summary>
        /// <param name="effect">対象となるエフェクト。</param>
        /// <param name="propertyName">プロパティの名前。</param>
        /// <param name="time">取得する時間,</param>
        /// <returns>プロパティの値。</returns>
        public PropertyBase GetProperty(IEffect effect, string propertyName, double time)
        {
            return this.GetProperty((IEffectProperty)effect, propertyName, time);
        }

        /// <summary>
        /// プロパティの値を指定した時間に設定します。
        /// </summary>
        /// <param name="layer">対象となるレイヤー。</param>
        /// <param name="property">設定するプロパティの値。</param>
        /// <param name="time">設定する時間。</param>
        public void SetProperty(ILayer layer, PropertyBase property, double time)
        {
            // The property value carries its own identity here, unlike the getters, which take a
            // property name.
            this.SetProperty((ILayerProperty)layer, property, time);
        }

        /// <summary>
        /// プロパティの値を指定した時間に設定します。
        /// </summary>
        /// <param name="effect">対象となるエフェクト。</param>
        /// <param name="property">設定するプロパティの値。</param>
        /// <param name="time">設定する時間。</param>
        public void SetProperty(IEffect effect, PropertyBase property, double time)
        {
            this.SetProperty((IEffectProperty)effect, property, time);
        }

        /// <summary>
        /// プロパティのキーフレームを対象とする条件によって指定して検索します。
        /// </summary>
        /// <param name="layer">対象となるレイヤー。</param>
        /// <param name="propertyName">プロパティの名前。</param>
        /// <param name="match">条件を定義するデリゲート。</param>
        /// <returns>指定された条件に一致した最初のキーフレーム。ない場合はnull。</returns>
        public KeyFrame FindKeyFrame(ILayer layer, string propertyName, Predicate<KeyFrame> match)
        {
            // The match predicate is handed on unchanged, so the property-level search decides how
            // it is applied.
            return this.FindKeyFrame((ILayerProperty)layer, propertyName, match);
        }

        /// <summary>
        /// プロパティのキーフレームを対象とする条件によって指定して検索します。
        /// </summary>
        /// <param name="effect">対象となるエフェクト。</param>
        /// <param name="propertyName">プロパティの名前。</param>
        /// <param name="match">条件を定義するデリゲート。</param>
        /// <returns>指定された条件に一致した最初のキーフレーム。ない場合はnull。</returns>
        public KeyFrame FindKeyFrame(IEffect effect, string propertyName, Predicate<KeyFrame> match)
        {
            return this.FindKeyFrame((IEffectProperty)effect, propertyName, match);
        }

        /// <summary>
        /// プロパティのキーフレームにキーフレームを追加します。
        /// </summary>
        /// <param name="layer">対象となるレイヤー。</param>
        /// <param name="keyFrame">登録するキーフレーム。</param>
        public void AddKeyFrame(ILayer layer, KeyFrame keyFrame)
        {
            this.AddKeyFrame((ILayerProperty)layer, keyFrame);
        }

        /// <summary>
        /// プロパティのキーフレームにキーフレームを追加します。
        /// </summary>
        /// <param name="effect">対象となるエフェクト。</param>
        /// <param name="keyFrame">登録するキーフレーム。</param>
        public void AddKeyFrame(IEffect effect, KeyFrame keyFrame)
        {
            this.AddKeyFrame((IEffectProperty)effect, keyFrame);
        }

        /// <summary>
        /// プロパティのキーフレームからキーフレームを削除します。
        /// </summary>
        /// <param name="layer">対象となるレイヤー。</param>
        /// <param name="propertyName">プロパティの名前。</param>
        /// <param name="time">削除するキーフレーム。</param>
        public void RemoveKeyFrame(ILayer layer, string propertyName, double time)
        {
            // The keyframe to remove is identified by property name and time, not by a KeyFrame
            // object.
            this.RemoveKeyFrame((ILayerProperty)layer, propertyName, time);
        }

        /// <summary>
        /// プロパティのキーフレームからキーフレームを削除します。
        /// </summary>
        /// <param name="effect">対象となるエフェクト。</param>
        /// <param name="propertyName">プロパティの名前。</param>
        /// <param name="time">削除するキーフレーム。</param>
        public void RemoveKeyFrame(IEffect effect, string propertyName, double time)
        {
            this.RemoveKeyFrame((IEffectProperty)effect, propertyName, time);
        }

        #endregion


        #region 内部メソッド

        /*通常オブジェクト変換*/

        ICompositionProperty[] ToICompositionProperty(IComposition[] composition)
        {
            // Builds a new array of the same length and casts each element on its own. An element
            // of the wrong type throws InvalidCastException, a null element stays null, and a null
            // array throws on Length.
            var id = new ICompositionProperty[composition.Length];
            for(int c=0;c<composition.Length;c++)
            {
                id[c] = (ICompositionProperty)composition[c];
            }
            return id;
        }

        /// <summary>
        /// Uses the same element-by-element cast as ToICompositionProperty and serves the layer
        /// batch wrappers above.
        /// </summary>
        ILayerProperty[] ToILayerProperty(ILayer[] layer)
        {
            var id = new ILayerProperty[layer.Length];
            for (int c = 0; c < layer.Length; c++)
            {
                id[c] = (ILayerProperty)layer[c];
            }
            return id;
        }

        /// <summary>
        /// Used by the effect batch wrappers before they call the property-level overloads.
        /// </summary>
        IEffectProperty[] ToIEffectProperty(IEffect[] effect)
        {
            var id = new IEffectProperty[effect.Length];
            for (int c = 0; c < effect.Length; c++)
            {
                id[c] = (IEffectProperty)effect[c];
            }
            return id;
        }

        /// <summary>
        /// The reverse of ToILayerProperty: it converts the results of property-level calls for
        /// return to scripts.
        /// </summary>
        ILayer[] ToILayer(ILayerProperty[] layer)
        {
            var lyr = new ILayer[layer.Length];
            for (int c = 0; c < layer.Length; c++)
            {
                lyr[c] = (ILayer)layer[c];
            }
            return lyr;
        }

        /// <summary>
        /// The reverse of ToIEffectProperty, used on the results of the effect paste.
        /// </summary>
        IEffect[] ToIEffect(IEffectProperty[] effect)
        {
            var efc = new IEffect[effect.Length];
            for (int c = 0; c < effect.Length; c++)
            {
                efc[c] = (IEffect)effect[c];
            }
            return efc;
        }


        /*FromIAutomation*/

        InputChild[] OnLoadFileRequest(string itemDirectory, Type plugin, string[] file)
        {
            // The event is raised only when a handler is attached. With no subscriber, the method
            // returns null.
            if (LoadFileRequest != null)
            {
                // The arguments are packed into a dictionary under the keys ItemDirectory, Plugin
                // and File, and handlers must read them by those exact names.
                var e = new RequestValueEventArgs<Dictionary<string, object>, InputChild[]>(new Dictionary<string, object>() 
                    { 
                        { "ItemDirectory", itemDirectory },
                        { "Plugin", plugin },
                        { "File", file }
                    }
                );

                LoadFileRequest(this, e);
                // Returns whatever Result holds after the handlers have run.
                return e.Result;
            }
            return null;
        }

        InputChild[] OnNewColorImageRequest(string itemDirectory, Color color, Size size)
        {
            if (NewColorImageRequest != null)
            {
                // Color and Size are structs, so the dictionary holds boxed copies of them under
                // the keys Color and Size.
                var e = new RequestValueEventArgs<Dictionary<string, object>, InputChild[]>(new Dictionary<string, object>() 
                    { 
                        { "ItemDirectory", itemDirectory },
                        { "Color", color },
                        { "Size", size }
                    }
                );

                NewColorImageRequest(this, e);
                return e.Result;
            }
            return null;
        }

        InputChild[] OnNewCompositionRequest(string itemDirectory, CompositionSetting setting)
        {
            if (NewCompositionRequest != null)
            {
                // This request passes only the item directory and the CompositionSetting, under
                // the keys ItemDirectory and Setting.
                var e = new RequestValueEventArgs<Dictionary<string, object>, InputChild[]>(new Dictionary<string, object>() 
                    { 
                        { "ItemDirectory", itemDirectory },
                        { "Setting", setting }
                    }
                );

                NewCompositionRequest(this, e);
                return e.Result;
            }
            return null;
        }

        InputChild[] OnGetInputChildRequest()
        {
            // Raises the childItemsRequest field's handlers with a null request value, because
            // this request has no input, and returns their Result.
            if (childItemsRequest != null)
            {
                var e = new RequestValueEventArgs<InputChild, InputChild[]>(null);
                childItemsRequest(this, e);
                return e.Result;
            }
            return null;
        }

        bool OnInputRemoveCheck(InputChild input)
        {
            if (InputRemoveCheck != null)
            {
                // The handler's Result decides whether the input may be removed.
                var e = new RequestValueEventArgs<InputChild, bool>(input);
                InputRemoveCheck(this, e);
                return e.Result;
            }
            // With no handler attached, removal is allowed.
            return true;
        }

        void OnHistoryRequest(object sender,HistoryEventArgs e)
        {
            // With no handler the history entry is discarded, even though the caller has already
            // made the edit the entry describes.
            if(historyHandler!=null)
            {
                historyHandler(sender, e);
            }
        }


        /*レイヤー状態の一括変更*/

        static void SetEnableVideo(ICompositionProperty[] composition, int[] layerCode, bool[] enable)
        {
            // itemCode starts at -1, so the first entry triggers a lookup. The cached
            // LayerCollection is then reused while consecutive entries share a composition item
            // code. Example: compositions [A, A, B] with layer codes [3, 5, 2] cause two lookups,
            // first for A and then for B.
            int itemCode = -1;
            LayerCollection collection = null;
            // composition, layerCode and enable are parallel arrays indexed by i. The loop length
            // comes from layerCode, so the other two arrays must be at least as long or an
            // IndexOutOfRangeException is thrown.
            for (int i = 0; i < layerCode.Length; i++)
            {
                if (itemCode != composition[i].ItemCode)
                {
                    itemCode = composition[i].ItemCode;
                    collection = LayerCollection.GetCollection(itemCode);
                }
                // When the composition has a LayerCollection, the flag is set on the collection's
                // layer. Otherwise it is set on the layer found through the composition itself.
                if (collection != null)
                {
                    collection.FindLayer(layerCode[i]).EnableVideo = enable[i];
                }
                else
                {
                    composition[i].FindLayer(layerCode[i]).EnableVideo = enable[i];
                }
            }
        }

        static void SetEnableAudio(ICompositionProperty[] composition, int[] layerCode, bool[] enable)
        {
            // Follows the same lookup caching and collection-or-composition fallback as
            // SetEnableVideo, setting EnableAudio.
            int itemCode = -1;
            LayerCollection collection = null;
            for (int i = 0; i < layerCode.Length; i++)
            {
                if (itemCode != composition[i].ItemCode)
                {
                    itemCode = composition[i].ItemCode;
                    collection = LayerCollection.GetCollection(itemCode);
                }
                if (collection != null)
                {
                    collection.FindLayer(layerCode[i]).EnableAudio = enable[i];
                }
                else
                {
                    composition[i].FindLayer(layerCode[i]).EnableAudio = enable[i];
                }
            }
        }

        static void SetShy(ICompositionProperty[] composition, int[] layerCode, bool[] enable)
        {
            // Follows the same lookup pattern as SetEnableVideo, and in addition has each touched
            // collection apply its shy changes after its run of entries.
            int itemCode = -1;
            LayerCollection collection = null;
            for (int i = 0; i < layerCode.Length; i++)
            {
                if (itemCode != composition[i].ItemCode)
                {
                    // Before switching to another composition, the previous collection applies its
                    // shy changes, so ApplyShy runs once per run of consecutive entries. Example:
                    // compositions [A, A, B, A] call ApplyShy on A, then B, then A again.
                    if (collection != null)
                    {
                        collection.ApplyShy();
                    }
                    itemCode = composition[i].ItemCode;
                    collection = LayerCollection.GetCollection(itemCode);
                }
                if (collection != null)
                {
                    collection.FindLayer(layerCode[i]).Shy = enable[i];
                }
                else
                {
                    composition[i].FindLayer(layerCode[i]).Shy = enable[i];
                }
            }
            // Applies the final run, which the loop never reaches. Entries whose composition has
            // no collection get no ApplyShy call.
            if (collection != null)
            {
                collection.ApplyShy();
            }
        }

        static void SetEnableHighRenderingQuality(ICompositionProperty[] composition, int[] layerCode, bool[] enable)
        {
            // Follows the same caching and fallback as SetEnableVideo, setting
            // EnableHighRenderingQuality.
            int itemCode = -1;
            LayerCollection collection = null;
            for (int i = 0; i < layerCode.Length; i++)
            {
                if (itemCode != composition[i].ItemCode)
                {
                    itemCode = composition[i].ItemCode;
                    collection = LayerCollection.GetCollection(itemCode);
                }
                if (collection != null)
                {
                    collection.FindLayer(layerCode[i]).EnableHighRenderingQuality = enable[i];
                }
                else
                {
                    composition[i].FindLayer(layerCode[i]).EnableHighRenderingQuality = enable[i];
                }
            }
        }

        static void SetLayerEnableEffect(ICompositionProperty[] composition, int[] layerCode, bool[] enable)
        {
            // Follows the same caching and fallback as SetEnableVideo, setting the layer's
            // EnableEffect flag, not the flag of a single effect.
            int itemCode = -1;
            LayerCollection collection = null;
            for (int i = 0; i < layerCode.Length; i++)
            {
                if (itemCode != composition[i].ItemCode)
                {
                    itemCode = composition[i].ItemCode;
                    collection = LayerCollection.GetCollection(itemCode);
                }
                if (collection != null)
                {
                    collection.FindLayer(layerCode[i]).EnableEffect = enable[i];
                }
                else
                {
                    composition[i].FindLayer(layerCode[i]).EnableEffect = enable[i];
                }
            }
        }

        static void SetEnableMotionBlur(ICompositionProperty[] composition, int[] layerCode, bool[] enable)
        {
            // Follows the same caching and fallback as SetEnableVideo, setting EnableMotionBlur.
            int itemCode = -1;
            LayerCollection collection = null;
            for (int i = 0; i < layerCode.Length; i++)
            {
                if (itemCode != composition[i].ItemCode)
                {
                    itemCode = composition[i].ItemCode;
                    collection = LayerCollection.GetCollection(itemCode);
                }
                if (collection != null)
                {
                    collection.FindLayer(layerCode[i]).EnableMotionBlur = enable[i];
                }
                else
                {
                    composition[i].FindLayer(layerCode[i]).EnableMotionBlur = enable[i];
                }
            }
        }

        static void SetEnable3D(ICompositionProperty[] composition, int[] layerCode, bool[] enable)
        {
            // Follows the same caching and fallback as SetEnableVideo, setting Enable3D.
            int itemCode = -1;
            LayerCollection collection = null;
            for (int i = 0; i < layerCode.Length; i++)
            {
                if (itemCode != composition[i].ItemCode)
                {
                    itemCode = composition[i].ItemCode;
                    collection = LayerCollection.GetCollection(itemCode);
                }
                if (collection != null)
                {
                    collection.FindLayer(layerCode[i]).Enable3D = enable[i];
                }
                else
                {
                    composition[i].FindLayer(layerCode[i]).Enable3D = enable[i];
                }
            }
        }

        /*エフェクト状態の一括変更*/

        static void SetEffectEnable(ILayerProperty[] layer, int[] effectCode, bool[] enable)
        {
            // Runs are detected by the layer's item code rather than the composition's, because
            // each layer has its own effect collection.
            int itemCode = -1;
            EffectCollection collection = null;
            for (int i = 0; i < effectCode.Length; i++)
            {
                if (itemCode != layer[i].ItemCode)
                {
                    // Calls Invalidate(false) and then Update on the previous layer's effect
                    // collection, once for each run of entries for that layer.
                    if (collection != null)
                    {
                        collection.Invalidate(false);
                        collection.Update();
                    }
                    itemCode = layer[i].ItemCode;
                    collection = EffectCollection.GetCollection(layer[i].CompositionProperty.ItemCode, layer[i].ItemCode);
                }
                // Unlike the layer setters, this flag is set through the layer's own FindEffect
                // whether or not an EffectCollection exists. The collection is only refreshed.
                layer[i].FindEffect(effectCode[i]).EnableEffect = enable[i];
            }
            // Refreshes the collection of the final run. If GetCollection returned null for that
            // layer, no refresh happens.
            if (collection != null)
            {
                collection.Invalidate(false);
                collection.Update();
            }
        }

        #endregion

    }
}
