/*
 * Applies on/off and mode switches, renames and effect enables to layers and effects, and records
 * each change as an undo/redo history entry handed to OnHistoryRequest. Each single-item overload
 * returns early when the value already matches, so no empty history step is made, and otherwise
 * forwards a one-element array to the array overload. The array overloads sort the items by
 * composition, record item codes, compositions and old values in parallel arrays, and then write
 * the new value. Each write goes through the composition's LayerCollection entry when one exists,
 * or to the item itself. They then build a rollback delegate that restores each old value and an
 * action delegate that reapplies the new one, and pair them with HistoryFactory.MakeDual. The shy
 * and effect variants also refresh their collections (ApplyShy, or Invalidate and Update) once per
 * group after writing.
 */
using System;
using NiVE2.CodeDom.Automation;
using NiVE2.Core;
using NiVE2.Utils;
using NiVE2.Utils.History;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Utils;
using System.Windows.Forms;

namespace NiVE2
{
    internal partial class AutomationManager : IAutomationManager
    {
        #region IAutomationManager メンバ

        /// <summary>
        /// 入力子要素を要求したときに発生する
        /// </summary>
        public event EventHandler<RequestValueEventArgs<InputChild, InputChild[]>> GetInputChildRequest
        {
            // Subscribers are stored in the childItemsRequest delegate field; adding and removing
            // goes straight through to it with no other bookkeeping.
            add { this.childItemsRequest += value; }
            remove { this.childItemsRequest -= value; }
        }

        /// <summary>
        /// ヒストリーを要求したときに発生する
        /// </summary>
        public event EventHandler<HistoryEventArgs> HistoryRequest
        {
            // Handlers are kept in the historyHandler field; the change methods below hand their
            // built HistoryEventArgs to OnHistoryRequest rather than calling this field
            // themselves.
            add { this.historyHandler += value; }
            remove { this.historyHandler -= value; }
        }

        /// <summary>
        /// 現在のプロジェクト
        /// </summary>
        public Project Project
        {
            // Plain field access: the setter stores the reference as given, with no validation or
            // notification.
            get { return this.project; }
            set { this.project = value; }
        }

        #region レイヤー

        /// <summary>
        /// 映像のオンオフを切り替える
        /// </summary>
        /// <param name="layer">レイヤー</param>
        /// <param name="enable">映像のオンオフ</param>
        public void ChangeEnableVideo(ILayerProperty layer, bool enable)
        {
            // When the layer already has the requested value nothing is written and no history
            // entry is recorded, so repeating the same request is a no-op.
            if (layer.EnableVideo != enable)
            {
                // Wraps the layer in a one-element array so the grouping, recording and history
                // logic lives only in the array overload.
                this.ChangeEnableVideo(new ILayerProperty[] { layer }, enable);
            }
        }

        /// <summary>
        /// 映像のオンオフを切り替える
        /// </summary>
        /// <param name="layer">レイヤー</param>
        /// <param name="enable">映像のオンオフ</param>
        public void ChangeEnableVideo(ILayerProperty[] layer, bool enable)
        {
            // Sorts the caller's array in place by composition ItemCode, so the caller sees it
            // reordered afterwards. Sorting puts every layer of one composition next to the
            // others, and the loop below looks up a collection only when the code changes.
            // Example: layers in compositions 5, 3, 5 sort to 3, 5, 5, giving two GetCollection
            // calls instead of three. The order among layers of one composition is not guaranteed
            // to be kept.
            Array.Sort(layer, (x, y) => x.CompositionProperty.ItemCode.CompareTo(y.CompositionProperty.ItemCode));
            // These three arrays are filled in sorted order and indexed alike. They become the
            // undo and redo arguments, so the handlers find layers again by ItemCode rather than
            // keeping the ILayerProperty objects themselves.
            int[] codes = new int[layer.Length];
            bool[] enables = new bool[layer.Length];
            ICompositionProperty[] compositions = new ICompositionProperty[layer.Length];

            // The -1 start value forces a lookup on the first iteration. If a composition code
            // were itself -1, no lookup would run and collection would stay null, so those layers
            // would be written directly in the else branch.
            int compositionCode = -1;
            LayerCollection collection = null;

            for (int i = 0; i < layer.Length; i++)
            {
                //値とレイヤーを記録
                codes[i] = layer[i].ItemCode;
                // The old value is read before any write in this iteration; it is what the
                // rollback delegate restores for this index.
                enables[i] = layer[i].EnableVideo;
                compositions[i] = layer[i].CompositionProperty;

                //コンボボックスなどに反映される場合があるのでコレクション中の参照も編集する
                if (compositionCode != layer[i].CompositionProperty.ItemCode)
                {
                    compositionCode = layer[i].CompositionProperty.ItemCode;
                    // GetCollection can return null when no collection exists for the composition;
                    // the null check below then routes the write to the layer object itself.
                    collection = LayerCollection.GetCollection(compositionCode);
                }

                if (collection != null)
                {
                    // Writes to the collection's entry with the same ItemCode instead of the
                    // passed layer, so views bound to the collection see the change. The layer
                    // must be present in that collection, since the FindLayer result is used
                    // without a null check.
                    collection.FindLayer(layer[i].ItemCode).EnableVideo = enable;
                }
                else
                {
                    // Only reached when the composition has no collection; the passed layer itself
                    // is changed.
                    layer[i].EnableVideo = enable;
                }
            }

            // Undo delegate: walks the recorded arrays with the same per-composition caching and
            // gives each layer its own recorded value en[i]. MakeDual receives it with the
            // argument array { compositions, codes, enables }, whose order must match these three
            // parameters.
            var rollBackHandler = new NiVE2.Utils.Action<ICompositionProperty[], int[], bool[]>((composition, code, en) =>
            {
                int compositionCode2 = -1;
                LayerCollection collection2 = null;

                for (int i = 0; i < code.Length; i++)
                {
                    if (compositionCode2 != composition[i].ItemCode)
                    {
                        compositionCode2 = composition[i].ItemCode;
                        collection2 = LayerCollection.GetCollection(compositionCode2);
                    }

                    if (collection2 != null)
                    {
                        // Each layer gets back its own recorded value, so a mixed selection (for
                        // example on, off, on) returns to exactly that mix after undo.
                        collection2.FindLayer(code[i]).EnableVideo = en[i];
                    }
                    else
                    {
                        // Without a collection the layer is found in the composition by code, so
                        // undo works on whatever layer object the composition holds when undo
                        // runs.
                        composition[i].FindLayer(code[i]).EnableVideo = en[i];
                    }
                }
            });

            // Redo delegate: same traversal, but one bool is applied to every recorded layer. It
            // is paired with { compositions, codes, enable }, and both argument arrays share the
            // same compositions and codes arrays, so those must not be changed after this call.
            var actionHandler = new NiVE2.Utils.Action<ICompositionProperty[], int[], bool>((composition, code, en) =>
            {
                int compositionCode2 = -1;
                LayerCollection collection2 = null;

                for (int i = 0; i < code.Length; i++)
                {
                    if (compositionCode2 != composition[i].ItemCode)
                    {
                        compositionCode2 = composition[i].ItemCode;
                        collection2 = LayerCollection.GetCollection(compositionCode2);
                    }

                    if (collection2 != null)
                    {
                        collection2.FindLayer(code[i]).EnableVideo = en;
                    }
                    else
                    {
                        composition[i].FindLayer(code[i]).EnableVideo = en;
                    }
                }
            });

            //ヒストリーを作成
            this.OnHistoryRequest(layer,
                new HistoryEventArgs(
                    HistoryFactory.MakeDual(
                        rollBackHandler, actionHandler,
                        new object[] { compositions, codes, enables }, new object[] { compositions, codes, enable }),
                    HistoryMessage.ChangeLayerSwitch));
        }

        /// <summary>
        /// 音声のオンオフを切り替える
        /// </summary>
        /// <param name="layer">レイヤー</param>
        /// <param name="enable">音声のオンオフ</param>
        public void ChangeEnableAudio(ILayerProperty layer, bool enable)
        {
            // Same early return as the video switch: an unchanged audio flag records no history.
            if (layer.EnableAudio != enable)
            {
                this.ChangeEnableAudio(new ILayerProperty[] { layer }, enable);
            }
        }

        /// <summary>
        /// 音声のオンオフを切り替える
        /// </summary>
        /// <param name="layer">レイヤー</param>
        /// <param name="enable">音声のオンオフ</param>
        public void ChangeEnableAudio(ILayerProperty[] layer, bool enable)
        {
            // In-place sort by composition code so each composition's layers form one run and
            // GetCollection runs at most once per distinct composition in the loop.
            Array.Sort(layer, (x, y) => x.CompositionProperty.ItemCode.CompareTo(y.CompositionProperty.ItemCode));
            int[] codes = new int[layer.Length];
            bool[] enables = new bool[layer.Length];
            ICompositionProperty[] compositions = new ICompositionProperty[layer.Length];

            int compositionCode = -1;
            LayerCollection collection = null;

            for (int i = 0; i < layer.Length; i++)
            {
                //値とレイヤーを記録
                codes[i] = layer[i].ItemCode;
                // Previous audio flag for this index, later restored by the rollback delegate.
                enables[i] = layer[i].EnableAudio;
                compositions[i] = layer[i].CompositionProperty;

                //コンボボックスなどに反映される場合があるのでコレクション中の参照も編集する
                if (compositionCode != layer[i].CompositionProperty.ItemCode)
                {
                    compositionCode = layer[i].CompositionProperty.ItemCode;
                    collection = LayerCollection.GetCollection(compositionCode);
                }

                if (collection != null)
                {
                    // Changes the collection's copy of the layer so controls showing the
                    // collection update; the layer must be found there, since the result is used
                    // unchecked.
                    collection.FindLayer(layer[i].ItemCode).EnableAudio = enable;
                }
                else
                {
                    // No collection for this composition: the audio flag is set on the passed
                    // layer directly.
                    layer[i].EnableAudio = enable;
                }
            }

            // Undo: restores each layer's own recorded audio flag, finding it through the
            // collection when one exists at undo time, otherwise through the composition.
            var rollBackHandler = new NiVE2.Utils.Action<ICompositionProperty[], int[], bool[]>((composition, code, en) =>
            {
                int compositionCode2 = -1;
                LayerCollection collection2 = null;

                for (int i = 0; i < code.Length; i++)
                {
                    if (compositionCode2 != composition[i].ItemCode)
                    {
                        compositionCode2 = composition[i].ItemCode;
                        collection2 = LayerCollection.GetCollection(compositionCode2);
                    }

                    if (collection2 != null)
                    {
                        collection2.FindLayer(code[i]).EnableAudio = en[i];
                    }
                    else
                    {
                        // Falls back to the composition's lookup by code when the collection is
                        // gone or never existed.
                        composition[i].FindLayer(code[i]).EnableAudio = en[i];
                    }
                }
            });

            // Redo: writes the single new audio flag to every recorded layer. Audio uses the same
            // ChangeLayerSwitch history message as the other layer switches.
            var actionHandler = new NiVE2.Utils.Action<ICompositionProperty[], int[], bool>((composition, code, en) =>
            {
                int compositionCode2 = -1;
                LayerCollection collection2 = null;

                for (int i = 0; i < code.Length; i++)
                {
                    if (compositionCode2 != composition[i].ItemCode)
                    {
                        compositionCode2 = composition[i].ItemCode;
                        collection2 = LayerCollection.GetCollection(compositionCode2);
                    }

                    if (collection2 != null)
                    {
                        collection2.FindLayer(code[i]).EnableAudio = en;
                    }
                    else
                    {
                        composition[i].FindLayer(code[i]).EnableAudio = en;
                    }
                }
            });

            //ヒストリーを作成
            this.OnHistoryRequest(layer,
                new HistoryEventArgs(
                    HistoryFactory.MakeDual(
                        rollBackHandler, actionHandler,
                        new object[] { compositions, codes, enables }, new object[] { compositions, codes, enable }),
                    HistoryMessage.ChangeLayerSwitch));
        }

        /// <summary>
        /// シャイ状態を切り替える
        /// </summary>
        /// <param name="layer">レイヤー</param>
        /// <param name="enable">シャイ状態</param>
        public void ChangeEnableShy(ILayerProperty layer, bool enable)
        {
            // An unchanged shy state is skipped, so no history entry and no ApplyShy call result.
            if (layer.Shy != enable)
            {
                this.ChangeEnableShy(new ILayerProperty[] { layer }, enable);
            }
        }

        /// <summary>
        /// シャイ状態を切り替える
        /// </summary>
        /// <param name="layer">レイヤー</param>
        /// <param name="enable">シャイ状態</param>
        public void ChangeEnableShy(ILayerProperty[] layer, bool enable)
        {
            // Sorting matters more here: ApplyShy runs once each time the composition changes, so
            // grouping lets every collection apply its shy state once, after all its layers are
            // set.
            Array.Sort(layer, (x, y) => x.CompositionProperty.ItemCode.CompareTo(y.CompositionProperty.ItemCode));
            int[] codes = new int[layer.Length];
            bool[] enables = new bool[layer.Length];
            ICompositionProperty[] compositions = new ICompositionProperty[layer.Length];

            int compositionCode = -1;
            LayerCollection collection = null;

            for (int i = 0; i < layer.Length; i++)
            {
                //値とレイヤーを記録
                codes[i] = layer[i].ItemCode;
                // Old shy value captured for undo before this layer is changed.
                enables[i] = layer[i].Shy;
                compositions[i] = layer[i].CompositionProperty;

                //コンボボックスなどに反映される場合があるのでコレクション中の参照も編集する
                if (compositionCode != layer[i].CompositionProperty.ItemCode)
                {
                    // Before moving to the next composition, the finished collection applies its
                    // shy state. Example: compositions 3, 3, 5 apply collection 3 when index 2 is
                    // reached and collection 5 after the loop.
                    if (collection != null)
                    {
                        collection.ApplyShy();
                    }

                    compositionCode = layer[i].CompositionProperty.ItemCode;
                    collection = LayerCollection.GetCollection(compositionCode);
                }

                if (collection != null)
                {
                    // Sets shy on the collection's copy; the change takes effect for the
                    // collection when ApplyShy runs at the group boundary or after the loop.
                    collection.FindLayer(layer[i].ItemCode).Shy = enable;
                }
                else
                {
                    // With no collection only the layer's Shy flag changes and no ApplyShy is
                    // called for this group.
                    layer[i].Shy = enable;
                }
            }

            // Flushes the last group. If the last composition had no collection this is null and
            // is skipped, and earlier collections were already applied when the loop left them, so
            // each non-null collection applies once.
            if (collection != null)
            {
                collection.ApplyShy();
            }

            // Undo for shy: restores each recorded value and calls ApplyShy at every composition
            // change and once at the end, in the same pattern as the forward pass, so collections
            // reflect the restored values.
            var rollBackHandler = new NiVE2.Utils.Action<ICompositionProperty[], int[], bool[]>((composition, code, en) =>
            {
                int compositionCode2 = -1;
                LayerCollection collection2 = null;

                for (int i = 0; i < code.Length; i++)
                {
                    if (compositionCode2 != composition[i].ItemCode)
                    {
                        if (collection2 != null)
                        {
                            // Applies the completed composition's collection before the cache
                            // moves to the next composition.
                            collection2.ApplyShy();
                        }

                        compositionCode2 = composition[i].ItemCode;
                        collection2 = LayerCollection.GetCollection(compositionCode2);
                    }

                    if (collection2 != null)
                    {
                        collection2.FindLayer(code[i]).Shy = en[i];
                    }
                    else
                    {
                        // No collection: the layer found by code in the composition gets its old
                        // shy value and no ApplyShy follows.
                        composition[i].FindLayer(code[i]).Shy = en[i];
                    }
                }

                if (collection2 != null)
                {
                    // Final flush for the last composition group of the undo pass.
                    collection2.ApplyShy();
                }
            });

            // Redo for shy: sets the one new value on every recorded layer with the same per-group
            // ApplyShy calls.
            var actionHandler = new NiVE2.Utils.Action<ICompositionProperty[], int[], bool>((composition, code, en) =>
            {
                int compositionCode2 = -1;
                LayerCollection collection2 = null;

                for (int i = 0; i < code.Length; i++)
                {
                    if (compositionCode2 != composition[i].ItemCode)
                    {
                        if (collection2 != null)
                        {
                            collection2.ApplyShy();
                        }

                        compositionCode2 = composition[i].ItemCode;
                        collection2 = LayerCollection.GetCollection(compositionCode2);
                    }

                    if (collection2 != null)
                    {
                        collection2.FindLayer(code[i]).Shy = en;
                    }
                    else
                    {
                        composition[i].FindLayer(code[i]).Shy = en;
                    }
                }

                if (collection2 != null)
                {
                    // Last group's ApplyShy after redo; earlier groups were applied when the
                    // composition code changed.
                    collection2.ApplyShy();
                }
            });

            //ヒストリーを作成
            this.OnHistoryRequest(layer,
                new HistoryEventArgs(
                    HistoryFactory.MakeDual(
                        rollBackHandler, actionHandler,
                        new object[] { compositions, codes, enables }, new object[] { compositions, codes, enable }),
                    HistoryMessage.ChangeLayerSwitch));
        }

        /// <summary>
        /// 高画質スイッチを切り替える
        /// </summary>
        /// <param name="layer">レイヤー</param>
        /// <param name="enable">高画質のオンオフ</param>
        public void ChangeEnableHighRenderingQuality(ILayerProperty layer, bool enable)
        {
            // Skips the call when the high-quality flag already matches, avoiding a no-op history
            // step.
            if (layer.EnableHighRenderingQuality != enable)
            {
                this.ChangeEnableHighRenderingQuality(new ILayerProperty[] { layer }, enable);
            }
        }

        /// <summary>
        /// 高画質スイッチを切り替える
        /// </summary>
        /// <param name="layer">レイヤー</param>
        /// <param name="enable">高画質のオンオフ</param>
        public void ChangeEnableHighRenderingQuality(ILayerProperty[] layer, bool enable)
        {
            // Groups the caller's layers by composition code in place, as the other switches do,
            // so collection lookups happen once per run.
            Array.Sort(layer, (x, y) => x.CompositionProperty.ItemCode.CompareTo(y.CompositionProperty.ItemCode));
            int[] codes = new int[layer.Length];
            bool[] enables = new bool[layer.Length];
            ICompositionProperty[] compositions = new ICompositionProperty[layer.Length];

            int compositionCode = -1;
            LayerCollection collection = null;

            for (int i = 0; i < layer.Length; i++)
            {
                //値とレイヤーを記録
                codes[i] = layer[i].ItemCode;
                // Old high-quality flag per index, restored on undo.
                enables[i] = layer[i].EnableHighRenderingQuality;
                compositions[i] = layer[i].CompositionProperty;

                //コンボボックスなどに反映される場合があるのでコレクション中の参照も編集する
                if (compositionCode != layer[i].CompositionProperty.ItemCode)
                {
                    compositionCode = layer[i].CompositionProperty.ItemCode;
                    collection = LayerCollection.GetCollection(compositionCode);
                }

                if (collection != null)
                {
                    // Writes through the collection entry so bound controls reflect the change;
                    // the layer must be present in the collection.
                    collection.FindLayer(layer[i].ItemCode).EnableHighRenderingQuality = enable;
                }
                else
                {
                    layer[i].EnableHighRenderingQuality = enable;
                }
            }

            // Undo restores each layer's recorded high-quality flag, preferring the collection at
            // undo time.
            var rollBackHandler = new NiVE2.Utils.Action<ICompositionProperty[], int[], bool[]>((composition, code, en) =>
            {
                int compositionCode2 = -1;
                LayerCollection collection2 = null;

                for (int i = 0; i < code.Length; i++)
                {
                    if (compositionCode2 != composition[i].ItemCode)
                    {
                        compositionCode2 = composition[i].ItemCode;
                        collection2 = LayerCollection.GetCollection(compositionCode2);
                    }

                    if (collection2 != null)
                    {
                        collection2.FindLayer(code[i]).EnableHighRenderingQuality = en[i];
                    }
                    else
                    {
                        composition[i].FindLayer(code[i]).EnableHighRenderingQuality = en[i];
                    }
                }
            });

            // Redo applies the single new high-quality value to all recorded layers.
            var actionHandler = new NiVE2.Utils.Action<ICompositionProperty[], int[], bool>((composition, code, en) =>
            {
                int compositionCode2 = -1;
                LayerCollection collection2 = null;

                for (int i = 0; i < code.Length; i++)
                {
                    if (compositionCode2 != composition[i].ItemCode)
                    {
                        compositionCode2 = composition[i].ItemCode;
                        collection2 = LayerCollection.GetCollection(compositionCode2);
                    }

                    if (collection2 != null)
                    {
                        collection2.FindLayer(code[i]).EnableHighRenderingQuality = en;
                    }
                    else
                    {
                        composition[i].FindLayer(code[i]).EnableHighRenderingQuality = en;
                    }
                }
            });

            //ヒストリーを作成
            this.OnHistoryRequest(layer,
                new HistoryEventArgs(
                        HistoryFactory.MakeDual(
                            rollBackHandler, actionHandler,
                            new object[] { compositions, codes, enables }, new object[] { compositions, codes, enable }),
                        HistoryMessage.ChangeLayerSwitch));
        }

        /// <summary>
        /// エフェクトのオンオフを切り替える
        /// </summary>
        /// <param name="layer">レイヤー</param>
        /// <param name="enable">エフェクトのオンオフ</param>
        public void ChangeEnableEffect(ILayerProperty layer, bool enable)
        {
            // The layer-level effect switch is skipped when already equal; this overload works on
            // the layer's EnableEffect, not on individual effects.
            if (layer.EnableEffect != enable)
            {
                this.ChangeEnableEffect(new ILayerProperty[] { layer }, enable);
            }
        }

        /// <summary>
        /// エフェクトのオンオフを切り替える
        /// </summary>
        /// <param name="layer">レイヤー</param>
        /// <param name="enable">エフェクトのオンオフ</param>
        public void ChangeEnableEffect(ILayerProperty[] layer, bool enable)
        {
            // Sorts layers by composition code in place so the collection cache below changes only
            // between compositions.
            Array.Sort(layer, (x, y) => x.CompositionProperty.ItemCode.CompareTo(y.CompositionProperty.ItemCode));
            int[] codes = new int[layer.Length];
            bool[] enables = new bool[layer.Length];
            ICompositionProperty[] compositions = new ICompositionProperty[layer.Length];

            int compositionCode = -1;
            LayerCollection collection = null;

            for (int i = 0; i < layer.Length; i++)
            {
                //値とレイヤーを記録
                codes[i] = layer[i].ItemCode;
                // Previous layer-level effect flag, kept for undo.
                enables[i] = layer[i].EnableEffect;
                compositions[i] = layer[i].CompositionProperty;

                //コンボボックスなどに反映される場合があるのでコレクション中の参照も編集する
                if (compositionCode != layer[i].CompositionProperty.ItemCode)
                {
                    compositionCode = layer[i].CompositionProperty.ItemCode;
                    collection = LayerCollection.GetCollection(compositionCode);
                }

                if (collection != null)
                {
                    // Collection copy is edited so views tied to the collection update.
                    collection.FindLayer(layer[i].ItemCode).EnableEffect = enable;
                }
                else
                {
                    layer[i].EnableEffect = enable;
                }
            }

            // Undo gives each layer back its own recorded layer-level effect flag.
            var rollBackHandler = new NiVE2.Utils.Action<ICompositionProperty[], int[], bool[]>((composition, code, en) =>
            {
                int compositionCode2 = -1;
                LayerCollection collection2 = null;

                for (int i = 0; i < code.Length; i++)
                {
                    if (compositionCode2 != composition[i].ItemCode)
                    {
                        compositionCode2 = composition[i].ItemCode;
                        collection2 = LayerCollection.GetCollection(compositionCode2);
                    }

                    if (collection2 != null)
                    {
                        collection2.FindLayer(code[i]).EnableEffect = en[i];
                    }
                    else
                    {
                        composition[i].FindLayer(code[i]).EnableEffect = en[i];
                    }
                }
            });

            // Redo applies one effect flag to every recorded layer.
            var actionHandler = new NiVE2.Utils.Action<ICompositionProperty[], int[], bool>((composition, code, en) =>
            {
                int compositionCode2 = -1;
                LayerCollection collection2 = null;

                for (int i = 0; i < code.Length; i++)
                {
                    if (compositionCode2 != composition[i].ItemCode)
                    {
                        compositionCode2 = composition[i].ItemCode;
                        collection2 = LayerCollection.GetCollection(compositionCode2);
                    }

                    if (collection2 != null)
                    {
                        collection2.FindLayer(code[i]).EnableEffect = en;
                    }
                    else
                    {
                        composition[i].FindLayer(code[i]).EnableEffect = en;
                    }
                }
            });

            //ヒストリーを作成
            this.OnHistoryRequest(layer,
                new HistoryEventArgs(
                    HistoryFactory.MakeDual(
                        rollBackHandler, actionHandler,
                        new object[] { compositions, codes, enables }, new object[] { compositions, codes, enable }),
                    HistoryMessage.ChangeLayerSwitch));
        }

        /// <summary>
        /// モーションブラーのオンオフを切り替える
        /// </summary>
        /// <param name="layer">レイヤー</param>
        /// <param name="enable">モーションブラーのオンオフ</param>
        public void ChangeEnableMotionBlur(ILayerProperty layer, bool enable)
        {
            // No-op when motion blur already matches, so no history entry.
            if (layer.EnableMotionBlur != enable)
            {
                this.ChangeEnableMotionBlur(new ILayerProperty[] { layer }, enable);
            }
        }

        /// <summary>
        /// モーションブラーのオンオフを切り替える
        /// </summary>
        /// <param name="layer">レイヤー</param>
        /// <param name="enable">モーションブラーのオンオフ</param>
        public void ChangeEnableMotionBlur(ILayerProperty[] layer, bool enable)
        {
            // In-place sort by composition code groups the layers for the cached lookup.
            Array.Sort(layer, (x, y) => x.CompositionProperty.ItemCode.CompareTo(y.CompositionProperty.ItemCode));
            int[] codes = new int[layer.Length];
            bool[] enables = new bool[layer.Length];
            ICompositionProperty[] compositions = new ICompositionProperty[layer.Length];

            int compositionCode = -1;
            LayerCollection collection = null;

            for (int i = 0; i < layer.Length; i++)
            {
                //値とレイヤーを記録
                codes[i] = layer[i].ItemCode;
                // Prior motion blur flag for this index.
                enables[i] = layer[i].EnableMotionBlur;
                compositions[i] = layer[i].CompositionProperty;

                //コンボボックスなどに反映される場合があるのでコレクション中の参照も編集する
                if (compositionCode != layer[i].CompositionProperty.ItemCode)
                {
                    compositionCode = layer[i].CompositionProperty.ItemCode;
                    collection = LayerCollection.GetCollection(compositionCode);
                }

                if (collection != null)
                {
                    // Writes to the collection's layer entry, which must exist for this code.
                    collection.FindLayer(layer[i].ItemCode).EnableMotionBlur = enable;
                }
                else
                {
                    layer[i].EnableMotionBlur = enable;
                }
            }

            // Undo restores recorded motion blur flags per layer.
            var rollBackHandler = new NiVE2.Utils.Action<ICompositionProperty[], int[], bool[]>((composition, code, en) =>
            {
                int compositionCode2 = -1;
                LayerCollection collection2 = null;

                for (int i = 0; i < code.Length; i++)
                {
                    if (compositionCode2 != composition[i].ItemCode)
                    {
                        compositionCode2 = composition[i].ItemCode;
                        collection2 = LayerCollection.GetCollection(compositionCode2);
                    }

                    if (collection2 != null)
                    {
                        collection2.FindLayer(code[i]).EnableMotionBlur = en[i];
                    }
                    else
                    {
                        composition[i].FindLayer(code[i]).EnableMotionBlur = en[i];
                    }
                }
            });

            // Redo sets the single requested motion blur flag on all recorded layers.
            var actionHandler = new NiVE2.Utils.Action<ICompositionProperty[], int[], bool>((composition, code, en) =>
            {
                int compositionCode2 = -1;
                LayerCollection collection2 = null;

                for (int i = 0; i < code.Length; i++)
                {
                    if (compositionCode2 != composition[i].ItemCode)
                    {
                        compositionCode2 = composition[i].ItemCode;
                        collection2 = LayerCollection.GetCollection(compositionCode2);
                    }

                    if (collection2 != null)
                    {
                        collection2.FindLayer(code[i]).EnableMotionBlur = en;
                    }
                    else
                    {
                        composition[i].FindLayer(code[i]).EnableMotionBlur = en;
                    }
                }
            });

            //ヒストリーを作成
            this.OnHistoryRequest(layer,
                new HistoryEventArgs(
                    HistoryFactory.MakeDual(
                        rollBackHandler, actionHandler,
                        new object[] { compositions, codes, enables }, new object[] { compositions, codes, enable }),
                    HistoryMessage.ChangeLayerSwitch));
        }

        /// <summary>
        /// 3D表示のオンオフを切り替える
        /// </summary>
        /// <param name="layer">レイヤー</param>
        /// <param name="enable">3D表示のオンオフ</param>
        public void ChangeEnable3D(ILayerProperty layer, bool enable)
        {
            // Skips when the 3D flag already has the requested value.
            if (layer.Enable3D != enable)
            {
                this.ChangeEnable3D(new ILayerProperty[] { layer }, enable);
            }
        }

        /// <summary>
        /// 3D表示のオンオフを切り替える
        /// </summary>
        /// <param name="layer">レイヤー</param>
        /// <param name="enable">3D表示のオンオフ</param>
        public void ChangeEnable3D(ILayerProperty[] layer, bool enable)
        {
            // Groups the caller's layers by composition in place before the loop.
            Array.Sort(layer, (x, y) => x.CompositionProperty.ItemCode.CompareTo(y.CompositionProperty.ItemCode));
            int[] codes = new int[layer.Length];
            bool[] enables = new bool[layer.Length];
            ICompositionProperty[] compositions = new ICompositionProperty[layer.Length];

            int compositionCode = -1;
            LayerCollection collection = null;

            for (int i = 0; i < layer.Length; i++)
            {
                //値とレイヤーを記録
                codes[i] = layer[i].ItemCode;
                // Previous 3D flag kept for undo.
                enables[i] = layer[i].Enable3D;
                compositions[i] = layer[i].CompositionProperty;

                //コンボボックスなどに反映される場合があるのでコレクション中の参照も編集する
                if (compositionCode != layer[i].CompositionProperty.ItemCode)
                {
                    compositionCode = layer[i].CompositionProperty.ItemCode;
                    collection = LayerCollection.GetCollection(compositionCode);
                }

                if (collection != null)
                {
                    // Edits the collection copy so bound controls follow the 3D change.
                    collection.FindLayer(layer[i].ItemCode).Enable3D = enable;
                }
                else
                {
                    layer[i].Enable3D = enable;
                }
            }

            // Undo puts back each layer's recorded 3D flag.
            var rollBackHandler = new NiVE2.Utils.Action<ICompositionProperty[], int[], bool[]>((composition, code, en) =>
            {
                int compositionCode2 = -1;
                LayerCollection collection2 = null;

                for (int i = 0; i < code.Length; i++)
                {
                    if (compositionCode2 != composition[i].ItemCode)
                    {
                        compositionCode2 = composition[i].ItemCode;
                        collection2 = LayerCollection.GetCollection(compositionCode2);
                    }

                    if (collection2 != null)
                    {
                        collection2.FindLayer(code[i]).Enable3D = en[i];
                    }
                    else
                    {
                        composition[i].FindLayer(code[i]).Enable3D = en[i];
                    }
                }
            });

            // Redo writes the one new 3D flag to every recorded layer.
            var actionHandler = new NiVE2.Utils.Action<ICompositionProperty[], int[], bool>((composition, code, en) =>
            {
                int compositionCode2 = -1;
                LayerCollection collection2 = null;

                for (int i = 0; i < code.Length; i++)
                {
                    if (compositionCode2 != composition[i].ItemCode)
                    {
                        compositionCode2 = composition[i].ItemCode;
                        collection2 = LayerCollection.GetCollection(compositionCode2);
                    }

                    if (collection2 != null)
                    {
                        collection2.FindLayer(code[i]).Enable3D = en;
                    }
                    else
                    {
                        composition[i].FindLayer(code[i]).Enable3D = en;
                    }
                }
            });

            //ヒストリーを作成
            this.OnHistoryRequest(layer,
                new HistoryEventArgs(
                    HistoryFactory.MakeDual(
                        rollBackHandler, actionHandler,
                        new object[] { compositions, codes, enables }, new object[] { compositions, codes, enable }),
                    HistoryMessage.ChangeLayerSwitch));
        }

        /// <summary>
        /// フレームブレンドモードを切り替える
        /// </summary>
        /// <param name="layer">レイヤー</param>
        /// <param name="blendMode">フレームブレンドモード</param>
        public void ChangeFrameBlendMode(ILayerProperty layer, FrameBlendMode blendMode)
        {
            // For a layer without video, Normal is replaced by Smoothing before the comparison, so
            // such a layer already in Smoothing records no change. The replacement happens only in
            // this single-layer overload; the array overload writes whatever mode it is given.
            if (!layer.HaveVideo && blendMode == FrameBlendMode.Normal)
            {
                blendMode = FrameBlendMode.Smoothing;
            }

            // Compares against the possibly replaced mode, so the stored mode is the one after
            // substitution.
            if (layer.FrameBlendMode != blendMode)
            {
                this.ChangeFrameBlendMode(new ILayerProperty[] { layer }, blendMode);
            }
        }

        /// <summary>
        /// フレームブレンドモードを切り替える
        /// </summary>
        /// <param name="layer">レイヤー</param>
        /// <param name="blendMode">フレームブレンドモード</param>
        public void ChangeFrameBlendMode(ILayerProperty[] layer, FrameBlendMode blendMode)
        {
            // Sorts the caller's layers by composition code in place for the grouped collection
            // lookup.
            Array.Sort(layer, (x, y) => x.CompositionProperty.ItemCode.CompareTo(y.CompositionProperty.ItemCode));
            int[] codes = new int[layer.Length];
            // Unlike the bool switches, the old values are FrameBlendMode values, so the undo
            // delegate takes a FrameBlendMode array.
            FrameBlendMode[] blendModes = new FrameBlendMode[layer.Length];
            ICompositionProperty[] compositions = new ICompositionProperty[layer.Length];

            int compositionCode = -1;
            LayerCollection collection = null;

            for (int i = 0; i < layer.Length; i++)
            {
                //値とレイヤーを記録
                codes[i] = layer[i].ItemCode;
                // Each layer's previous blend mode, restored individually on undo.
                blendModes[i] = layer[i].FrameBlendMode;
                compositions[i] = layer[i].CompositionProperty;

                //コンボボックスなどに反映される場合があるのでコレクション中の参照も編集する
                if (compositionCode != layer[i].CompositionProperty.ItemCode)
                {
                    compositionCode = layer[i].CompositionProperty.ItemCode;
                    collection = LayerCollection.GetCollection(compositionCode);
                }

                if (collection != null)
                {
                    // Writes the mode through the collection's layer entry so views see it; the
                    // entry must exist.
                    collection.FindLayer(layer[i].ItemCode).FrameBlendMode = blendMode;
                }
                else
                {
                    layer[i].FrameBlendMode = blendMode;
                }
            }

            // Undo restores every layer's own recorded blend mode, found through the collection or
            // the composition by code.
            var rollBackHandler = new NiVE2.Utils.Action<ICompositionProperty[], int[], FrameBlendMode[]>((composition, code, mode) =>
            {
                int compositionCode2 = -1;
                LayerCollection collection2 = null;

                for (int i = 0; i < code.Length; i++)
                {
                    if (compositionCode2 != composition[i].ItemCode)
                    {
                        compositionCode2 = composition[i].ItemCode;
                        collection2 = LayerCollection.GetCollection(compositionCode2);
                    }

                    if (collection2 != null)
                    {
                        collection2.FindLayer(code[i]).FrameBlendMode = mode[i];
                    }
                    else
                    {
                        composition[i].FindLayer(code[i]).FrameBlendMode = mode[i];
                    }
                }
            });

            // Redo applies the single new blend mode to all recorded layers.
            var actionHandler = new NiVE2.Utils.Action<ICompositionProperty[], int[], FrameBlendMode>((composition, code, mode) =>
            {
                int compositionCode2 = -1;
                LayerCollection collection2 = null;

                for (int i = 0; i < code.Length; i++)
                {
                    if (compositionCode2 != composition[i].ItemCode)
                    {
                        compositionCode2 = composition[i].ItemCode;
                        collection2 = LayerCollection.GetCollection(compositionCode2);
                    }

                    if (collection2 != null)
                    {
                        collection2.FindLayer(code[i]).FrameBlendMode = mode;
                    }
                    else
                    {
                        composition[i].FindLayer(code[i]).FrameBlendMode = mode;
                    }
                }
            });

            //ヒストリーを作成
            this.OnHistoryRequest(layer,
                new HistoryEventArgs(
                    HistoryFactory.MakeDual(
                        rollBackHandler, actionHandler,
                        new object[] { compositions, codes, blendModes }, new object[] { compositions, codes, blendMode }),
                    HistoryMessage.ChangeLayerSwitch));
        }

        /// <summary>
        /// レイヤーの名前を変更する
        /// </summary>
        /// <param name="layer">レイヤー</param>
        /// <param name="name">名前</param>
        public void ChangeLayerName(ILayerProperty layer, string name)
        {
            // name must not be null, since Equals is called on it; an identical name returns
            // without history.
            if (!name.Equals(layer.ItemName))
            {
                // Old name saved before the assignment so undo can restore it.
                string oldName = layer.ItemName;
                // The name is written to the passed layer itself, not to a collection copy; the
                // collection is then refreshed so views pick it up.
                layer.ItemName = name;
                LayerCollection collection = LayerCollection.GetCollection(layer.CompositionProperty.ItemCode);

                if (collection != null)
                {
                    collection.Refresh();
                }

                // One delegate serves both undo and redo: MakeSingle calls it with (layer,
                // oldName) or (layer, name). It keeps the layer object itself, unlike the switch
                // methods that find layers again by code.
                var handler = new NiVE2.Utils.Action<ILayerProperty, string>((l, n) =>
                {
                    l.ItemName = n;
                    // The collection is found again when the delegate runs, so a collection
                    // created or removed since the rename is taken into account; without one only
                    // the name changes.
                    LayerCollection c = LayerCollection.GetCollection(l.CompositionProperty.ItemCode);

                    if (c != null)
                    {
                        c.Refresh();
                    }
                });

                //ヒストリーを作成
                this.OnHistoryRequest(layer,
                    new HistoryEventArgs(
                        HistoryFactory.MakeSingle(handler,
                            new object[] { layer, oldName }, new object[] { layer, name }),
                        HistoryMessage.ChangeLayerName));
            }
        }

        #endregion

        #region エフェクト

        /// <summary>
        /// エフェクトのオンオフを切り替える
        /// </summary>
        /// <param name="effect">エフェクト</param>
        /// <param name="enable">エフェクトのオンオフ</param>
        public void ChangeEnableEffect(IEffectProperty effect, bool enable)
        {
            // Per-effect switch; unchanged values record nothing.
            if (effect.EnableEffect != enable)
            {
                this.ChangeEnableEffect(new IEffectProperty[] { effect }, enable);
            }
        }

        /// <summary>
        /// エフェクトのオンオフを切り替える
        /// </summary>
        /// <param name="effect">エフェクト</param>
        /// <param name="enable">エフェクトのオンオフ</param>
        public void ChangeEnableEffect(IEffectProperty[] effect, bool enable)
        {
            // Sorts by the composition code of each effect's layer, in place, while the cache
            // below is keyed by layer code. Effects of one layer are grouped only when they end up
            // next to each other after sorting; each change of layer code flushes the previous
            // collection.
            Array.Sort(effect, (x, y) => x.Layer.CompositionProperty.ItemCode.CompareTo(y.Layer.CompositionProperty.ItemCode));
            int[] codes = new int[effect.Length];
            bool[] enables = new bool[effect.Length];
            // Owning layers are stored so undo and redo can find each effect again with FindEffect
            // by code.
            ILayerProperty[] layers = new ILayerProperty[effect.Length];

            int layerCode = -1;
            EffectCollection collection = null;

            for (int i = 0; i < effect.Length; i++)
            {
                //値とレイヤーを記録
                codes[i] = effect[i].ItemCode;
                // Previous enable state of the effect, restored on undo.
                enables[i] = effect[i].EnableEffect;
                layers[i] = effect[i].Layer;

                // When the layer changes, the previous layer's collection is invalidated and
                // updated before the next one is fetched. Example: effects on layers 7, 7, 9 flush
                // layer 7's collection at index 2 and layer 9's after the loop.
                if (layerCode != layers[i].ItemCode)
                {
                    if (collection != null)
                    {
                        collection.Invalidate(false);
                        collection.Update();
                    }

                    layerCode = layers[i].ItemCode;
                    // Effect collections are looked up by both composition code and layer code;
                    // the result may be null, in which case no refresh happens for that group.
                    collection = EffectCollection.GetCollection(layers[i].CompositionProperty.ItemCode, layerCode);
                }

                // Unlike the layer switches, the effect object is always written directly; the
                // collection is only refreshed afterwards.
                effect[i].EnableEffect = enable;
            }

            // Final refresh for the last layer group; earlier groups were refreshed when the layer
            // code changed.
            if (collection != null)
            {
                collection.Invalidate(false);
                collection.Update();
            }

            // Undo: restores each effect's recorded state through its layer's FindEffect by code,
            // refreshing each layer's collection when the layer changes and once at the end.
            var rollBackHandler = new NiVE2.Utils.Action<ILayerProperty[], int[], bool[]>((layer, code, en) =>
            {
                int layerCode2 = -1;
                EffectCollection collection2 = null;

                for (int i = 0; i < code.Length; i++)
                {
                    if (layerCode2 != layer[i].ItemCode)
                    {
                        if (collection2 != null)
                        {
                            collection2.Invalidate(false);
                            collection2.Update();
                        }

                        layerCode2 = layer[i].ItemCode;
                        collection2 = EffectCollection.GetCollection(layer[i].CompositionProperty.ItemCode, layer[i].ItemCode);
                    }

                    // Effects are found by code in the layer when undo runs, so the recorded
                    // effect must still exist on that layer.
                    layer[i].FindEffect(code[i]).EnableEffect = en[i];
                }

                if (collection2 != null)
                {
                    collection2.Invalidate(false);
                    collection2.Update();
                }
            });

            // Redo: same traversal and refreshes, applying the single new enable value to every
            // recorded effect.
            var actionHandler = new NiVE2.Utils.Action<ILayerProperty[], int[], bool>((layer, code, en) =>
            {
                int layerCode2 = -1;
                EffectCollection collection2 = null;

                for (int i = 0; i < code.Length; i++)
                {
                    if (layerCode2 != layer[i].ItemCode)
                    {
                        if (collection2 != null)
                        {
                            collection2.Invalidate(false);
                            collection2.Update();
                        }

                        layerCode2 = layer[i].ItemCode;
                        collection2 = EffectCollection.GetCollection(layer[i].CompositionProperty.ItemCode, layer[i].ItemCode);
                    }

                    layer[i].FindEffect(code[i]).EnableEffect = en;
                }

                if (collection2 != null)
                {
                    collection2.Invalidate(false);
                    // Refreshes the last layer's collection after redo; with no collection for
                    // that layer nothing more happens.
                    collection2.Update();
                }
            });

            //ヒストリーを作成
            this.OnHistoryRequest(effect,
                new HistoryEventArgs(
                        HistoryFactory.MakeDual(
                            rollBackHandler, actionHandler,
                            new object[] { layers, codes, enables }, new object[] { layers, codes, enable }),
                        HistoryMessage.ChangeEnableEffect));
        }

        #endregion
        #endregion
    }
}
