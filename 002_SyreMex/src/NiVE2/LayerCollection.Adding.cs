/*
 * Keeps a timeline panel of layer controls in step with one composition's layer list, and turns
 * each add, delete, cut, paste, clone or input swap into an undoable history step. Each editing
 * method changes the composition first, then calls RefreshControl to add or remove controls in the
 * controls map and renumber every layer's Turn, then raises HistoryRequest with a pair of
 * delegates built by HistoryFactory.MakeDual. Those delegates find the panel by
 * composition.ItemCode through the static GetCollection and RefreshCollection helpers when they
 * run, so undo and redo reach whichever panel is open for that composition, or touch only the
 * composition when none is. Most commands act on the layers selected in turnChangeablePanel1. The
 * class also scrolls on the mouse wheel and draws bounding boxes for selected layers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using NiVE2.Core;
using NiVE2.Core.Input;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Utils;
using NiVE2.Drawing;
using NiVE2.Data;
using NiVE2.Data.Project;
using NiVE2.Utils;
using NiVE2.Utils.History;

namespace NiVE2
{
    /// <summary>
    /// レイヤーを格納するコレクションを操作するクラスです
    /// </summary>
    internal partial class LayerCollection : UserControl, IRenderableControl, ITurnChangeableControl, IManagedControl
    {
        #region IRenderableControl メンバ

        /// <summary>
        /// Subscriptions are forwarded to the historyRequest delegate field, which OnHistoryRequest
        /// raises from the editing methods below; every undoable change in this class leaves
        /// through this event.
        /// </summary>
        public event EventHandler<HistoryEventArgs> HistoryRequest
        {
            add
            {
                historyRequest += value;
            }
            remove
            {
                historyRequest -= value;
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// Mouse wheel messages scroll vScrollBar1 by one LargeChange per message, whatever the
        /// size of the wheel delta, and only when neither Shift nor Alt is held and the bar is
        /// enabled; other wheel uses are left to those modifier keys.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case (int)WindowMessage.WM.MOUSEWHEEL:

                    if (!KeyState.DownShift() && !KeyState.DownAlt() && vScrollBar1.Enabled)
                    {
                        // The high word of WParam holds the signed wheel delta; casting to short
                        // restores the sign, so a high word of 0xFF88 gives -120 and scrolls down,
                        // while 120 scrolls up.
                        short delta = (short)((((int)m.WParam.ToInt64()) >> 16) & 0xFFFF);

                        if (delta > 0)
                        {
                            // Scrolling up clamps at 0 rather than letting Value go negative,
                            // which the ScrollBar would reject with an exception.
                            if (vScrollBar1.Value - vScrollBar1.LargeChange < 0)
                                vScrollBar1.Value = 0;
                            else
                                vScrollBar1.Value -= vScrollBar1.LargeChange;
                        }
                        else
                        {
                            // Scrolling down stops at Maximum - LargeChange: with Maximum 100,
                            // LargeChange 20 and Value 70, 70 + 20 = 90 exceeds 80, so Value is
                            // set to 80.
                            if (vScrollBar1.Value + vScrollBar1.LargeChange > vScrollBar1.Maximum - vScrollBar1.LargeChange)
                                vScrollBar1.Value = vScrollBar1.Maximum - vScrollBar1.LargeChange;
                            else
                                vScrollBar1.Value += vScrollBar1.LargeChange;
                        }
                    }

                    break;
            }

            // The message still reaches the base handler after scrolling.
            base.WndProc(ref m);
        }

        /// <summary>
        /// 全てのレイヤーコントロールを更新・再配置します
        /// </summary>
        public void RefreshControl()
        {
            // Layout is suspended while controls are added and removed so the panel lays out once,
            // at ResumeLayout below, instead of after each change.
            turnChangeablePanel1.SuspendLayout();


            //全てのレイヤー
            ILayerProperty[] all = composition.GetLayerProperty();
            // A second call gives the full order used to renumber Turn below, because entries of
            // all are set to null as they are matched.
            ILayerProperty[] ordered = composition.GetLayerProperty();

            // Starts as every layer that currently has a control; layers still in the composition
            // are struck out, leaving only those to remove.
            List<ILayerProperty> belongNow = new List<ILayerProperty>(controls.Keys);

            //追加するプロパティを抜き出す
            for (int i = 0; i < all.Length; i++)
            {
                // Example: controls hold A and B, the composition holds B and C; after this loop
                // belongNow is [A] and all is [null, C], so A's control is removed and C's is
                // added.
                if (controls.ContainsKey(all[i]))
                {
                    belongNow.Remove(all[i]);
                    all[i] = null;
                }
            }

            //抜けたレイヤーを削除する
            for (int i = 0; i < belongNow.Count; i++)
                RemoveLayerControl(belongNow[i]);

            //追加されたレイヤーを追加する
            for (int i = 0; i < all.Length; i++)
            {
                if (all[i] != null)
                    AddLayerControl(all[i]);
            }

            //レイヤーのTurnを入れ替える
            for (int i = 0; i < ordered.Length; i++)
                ordered[i].Turn = i;

            //CompositionPropertyのレイヤーコレクションを入れ替える
            composition.SortLayer();


            turnChangeablePanel1.ResumeLayout();

            // Both panels repaint after layout resumes, and ApplyShy runs last so it sees every
            // control just added.
            turnChangeablePanel1.Refresh();
            renderablePanel1.Refresh();

            ApplyShy();
        }

        /// <summary>
        /// 内部に含まれるレイヤーコントロールを再配置します
        /// </summary>
        public void ReLayout()
        {
            // Only the turn-changeable panel is laid out again; controls are neither added nor
            // removed here.
            turnChangeablePanel1.ReLayout();
        }

        /// <summary>
        /// レイヤーを追加します
        /// </summary>
        /// <param name="input"></param>
        public void AddLayer(InputChild input, string sourceName)
        {
            // composition.AddLayer returns null when the layer cannot be made; for a composition
            // input the message names adding the composition into itself or an existing nesting.
            // Unlike the other add methods this adds a single control directly instead of running
            // RefreshControl.
            ILayerProperty layerProperty = composition.AddLayer(input, sourceName);
            if (layerProperty != null)
            {
                AddLayerControl(layerProperty);

                // The undo delegate looks the panel up again by ItemCode when it runs: if one is
                // open the removal goes through that panel's RemoveLayer so its controls follow,
                // otherwise only the composition is changed.
                Action<ILayerProperty> remove = delegate(ILayerProperty lp)
                {
                    LayerCollection col = GetCollection(composition.ItemCode);
                    if (col == null)
                        composition.RemoveLayer(lp);
                    else
                        col.RemoveLayer(lp);
                };

                // The redo delegate takes the same route as undo, adding through the open panel or
                // straight to the composition.
                Action<ILayerProperty> add = delegate(ILayerProperty lp)
                {
                    LayerCollection col = GetCollection(composition.ItemCode);
                    if (col == null)
                        composition.AddLayer(lp);
                    else
                        col.AddLayer(lp);
                };

                // The first delegate reverts this step with data, the second repeats it with the
                // second array; both carry the same layer object, so redo puts back that very
                // layer rather than a new one.
                object[] data = new object[] { layerProperty };
                this.OnHistoryRequest(this, new HistoryEventArgs(
                    HistoryFactory.MakeDual(remove, add, data, new object[] { layerProperty }),
                    HistoryMessage.AddLayer));

                // The new control becomes the selection, and last is told to select it as well.
                turnChangeablePanel1.SelectChange(controls[layerProperty], false, false);
                last.SelectLayer(controls[layerProperty]);
            }
            else
            {
                if (input is CompositionInput)
                    MessageBox.Show("自分自身を追加することは出来ません。そうでない場合、既にネストされています", "エラー",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// レイヤーにエフェクトを追加します
        /// </summary>
        /// <param name="plugin"></param>
        public void AddEffect(Type plugin)
        {
            // The effect type is added to each selected layer in turn; with nothing selected an
            // error box is shown and nothing changes.
            LayerControl[] select = turnChangeablePanel1.GetSelected<LayerControl>();

            if (select.Length > 0)
                for (int i = 0; i < select.Length; i++)
                    select[i].AddEffect(plugin);
            else
                MessageBox.Show("エフェクトを追加するレイヤーが選択されていません", "エラー",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// テキストを追加します
        /// </summary>
        public void AddText()
        {
            // RefreshControl must run before the selection at the end, because it is what creates
            // the control looked up by controls[layerProperty]. Undo and redo act on the
            // composition and then rebuild the panel only if one is open.
            ILayerProperty layerProperty = composition.AddText();

            RefreshControl();

            Action<ILayerProperty> remove = delegate(ILayerProperty lp)
            {
                composition.RemoveLayer(lp);
                RefreshCollection(composition.ItemCode);
            };

            Action<ILayerProperty> add = delegate(ILayerProperty lp)
            {
                composition.AddLayer(lp);
                RefreshCollection(composition.ItemCode);
            };

            object[] data = new object[] { layerProperty };
            this.OnHistoryRequest(this, new HistoryEventArgs(
                HistoryFactory.MakeDual(remove, add, data, new object[] { layerProperty }),
                HistoryMessage.AddLayer));

            turnChangeablePanel1.SelectChange(controls[layerProperty], false, false);
        }

        /// <summary>
        /// Same sequence as AddText for a shape layer: create in the composition, rebuild controls,
        /// record the undo pair, select the new control.
        /// </summary>
        public void AddShape()
        {
            ILayerProperty layerProperty = composition.AddShape();

            RefreshControl();

            Action<ILayerProperty> remove = delegate(ILayerProperty lp)
            {
                composition.RemoveLayer(lp);
                RefreshCollection(composition.ItemCode);
            };

            Action<ILayerProperty> add = delegate(ILayerProperty lp)
            {
                composition.AddLayer(lp);
                RefreshCollection(composition.ItemCode);
            };

            object[] data = new object[] { layerProperty };
            this.OnHistoryRequest(this, new HistoryEventArgs(
                HistoryFactory.MakeDual(remove, add, data, new object[] { layerProperty }),
                HistoryMessage.AddLayer));

            turnChangeablePanel1.SelectChange(controls[layerProperty], false, false);
        }

        /// <summary>
        /// NULLオブジェクトを追加します
        /// </summary>
        public void AddNullObject()
        {
            // Same sequence as AddText, for a null object layer.
            ILayerProperty layerProperty = composition.AddNullObject();

            RefreshControl();

            Action<ILayerProperty> remove = delegate(ILayerProperty lp)
            {
                composition.RemoveLayer(lp);
                RefreshCollection(composition.ItemCode);
            };

            Action<ILayerProperty> add = delegate(ILayerProperty lp)
            {
                composition.AddLayer(lp);
                RefreshCollection(composition.ItemCode);
            };

            object[] data = new object[] { layerProperty };
            this.OnHistoryRequest(this, new HistoryEventArgs(
                HistoryFactory.MakeDual(remove, add, data, new object[] { layerProperty }),
                HistoryMessage.AddLayer));

            turnChangeablePanel1.SelectChange(controls[layerProperty], false, false);
        }

        /// <summary>
        /// カメラを追加します
        /// </summary>
        public void AddCamera()
        {
            // The dialog appears only when the renderer lacks 3D support, because || stops at a
            // true first operand; Cancel leaves the composition untouched and records no history.
            if (composition.GetSupport().Enable3D || MessageBox.Show("このコンポジションのレンダラは3Dレイヤーに対応していません。カメラを追加しますか?", "警告",
                MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
            {
                ILayerProperty layerProperty = composition.AddCamera();

                RefreshControl();

                Action<ILayerProperty> remove = delegate(ILayerProperty lp)
                {
                    composition.RemoveLayer(lp);
                    RefreshCollection(composition.ItemCode);
                };

                Action<ILayerProperty> add = delegate(ILayerProperty lp)
                {
                    composition.AddLayer(lp);
                    RefreshCollection(composition.ItemCode);
                };

                object[] data = new object[] { layerProperty };
                this.OnHistoryRequest(this, new HistoryEventArgs(
                    HistoryFactory.MakeDual(remove, add, data, new object[] { layerProperty }),
                    HistoryMessage.AddLayer));

                turnChangeablePanel1.SelectChange(controls[layerProperty], false, false);
            }
        }

        /// <summary>
        /// ライトを追加します
        /// </summary>
        public void AddLight()
        {
            // Same guard as AddCamera: a renderer without 3D support asks first, and Cancel skips
            // the whole addition.
            if (composition.GetSupport().Enable3D || MessageBox.Show("このコンポジションのレンダラは3Dレイヤーに対応していません。ライトを追加しますか?", "警告",
                MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
            {
                ILayerProperty layerProperty = composition.AddLight();

                RefreshControl();

                Action<ILayerProperty> remove = delegate(ILayerProperty lp)
                {
                    composition.RemoveLayer(lp);
                    RefreshCollection(composition.ItemCode);
                };

                Action<ILayerProperty> add = delegate(ILayerProperty lp)
                {
                    composition.AddLayer(lp);
                    RefreshCollection(composition.ItemCode);
                };

                object[] data = new object[] { layerProperty };
                this.OnHistoryRequest(this, new HistoryEventArgs(
                    HistoryFactory.MakeDual(remove, add, data, new object[] { layerProperty }),
                    HistoryMessage.AddLayer));

                turnChangeablePanel1.SelectChange(controls[layerProperty], false, false);
            }
        }

        /// <summary>
        /// 指定されたレイヤーの入力を入れ替えます
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="input"></param>
        /// <param name="sourceName"></param>
        public void ChangeInput(ILayerProperty[] layer, InputChild input, string sourceName)
        {
            // Each pair holds the new layer first and the layer it replaced second; layers for
            // which composition.ChangeInput returns null are skipped and leave no pair.
            List<Utils.Tuple<ILayerProperty, ILayerProperty>> changed = new List<Utils.Tuple<ILayerProperty, ILayerProperty>>();

            for (int i = 0; i < layer.Length; i++)
            {
                ILayerProperty changedLayer = composition.ChangeInput(layer[i], input, sourceName);

                if (changedLayer != null)
                {
                    changed.Add(new Utils.Tuple<ILayerProperty, ILayerProperty>(changedLayer, layer[i]));
                }
            }

            // With no successful swap no history is recorded and an error is shown, naming the
            // composition case separately from other failures.
            if (changed.Count > 0)
            {
                RefreshControl();

                // Undo removes each new layer and puts its old layer back; redo does the reverse,
                // and the panel is rebuilt once after the whole batch.
                Action<Utils.Tuple<ILayerProperty, ILayerProperty>[]> remove = delegate(Utils.Tuple<ILayerProperty, ILayerProperty>[] v)
                {
                    for (int i1 = 0; i1 < v.Length; i1++)
                    {
                        composition.RemoveLayer(v[i1].Value1);
                        composition.AddLayer(v[i1].Value2);
                    }

                    RefreshCollection(composition.ItemCode);
                };

                Action<Utils.Tuple<ILayerProperty, ILayerProperty>[]> add = delegate(Utils.Tuple<ILayerProperty, ILayerProperty>[] v)
                {
                    for (int i2 = 0; i2 < v.Length; i2++)
                    {
                        composition.RemoveLayer(v[i2].Value2);
                        composition.AddLayer(v[i2].Value1);
                    }

                    RefreshCollection(composition.ItemCode);
                };

                // ToArray is called twice, giving two arrays that hold the same pairs.
                object[] data = new object[] { changed.ToArray() };
                this.OnHistoryRequest(this, new HistoryEventArgs(
                    HistoryFactory.MakeDual(remove, add, data, new object[] { changed.ToArray() }),
                    HistoryMessage.ChangeInput));
            }
            else
            {
                if (input is CompositionInput)
                    MessageBox.Show("このコンポジションに入れ替えることは出来ません", "エラー",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show("アイテムの入れ替えに失敗しました", "エラー",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// ビデオを持つレイヤーの境界ボックスを描画します
        /// </summary>
        /// <param name="image"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public NBitmap RenderingBoundingBox(NBitmap image, double time)
        {
            // Only selected layers are drawn; each call returns the image handed to the next, so
            // boxes build up on one image in selection order.
            ILayerProperty[] layer = (from lc in turnChangeablePanel1.GetSelected<LayerControl>() select lc.Layer).ToArray();

            for (int i = 0; i < layer.Length; i++)
            {
                // A layer is drawn only when video is on, it has video, an image or a special
                // item, it has started (Position <= time), and its local time lies in [InPoint,
                // OutPoint). Example: Position 2, time 5 gives local time 3; with OutPoint 3 it is
                // skipped, since the end is exclusive.
                if (layer[i].EnableVideo)
                    if (layer[i].HaveVideo || layer[i].IsImage || layer[i].IsSpecialItem)
                        if (layer[i].Position <= time)
                        {
                            double now2 = time - layer[i].Position;

                            if ((layer[i].InPoint <= now2) && (layer[i].OutPoint > now2))
                            {
                                // Colours are picked in a fixed order: composition input first,
                                // then video, audio, image, and finally camera versus other
                                // special items, so a nested composition gets the composition
                                // colour even if it also has video.
                                if (layer[i].Input is CompositionInput)
                                    image = composition.RenderingBoundingBox(image, layer[i], time, SettingManager.Manager.LayerCompositionColor);
                                else if (layer[i].Input.HaveVideo)
                                    image = composition.RenderingBoundingBox(image, layer[i], time, SettingManager.Manager.LayerVideoColor);
                                else if (layer[i].Input.HaveAudio)
                                    image = composition.RenderingBoundingBox(image, layer[i], time, SettingManager.Manager.LayerAudioColor);
                                else if (layer[i].Input.IsImage)
                                    image = composition.RenderingBoundingBox(image, layer[i], time, SettingManager.Manager.LayerImageColor);
                                else
                                {
                                    if (layer[i].SpecialItemType == SpecialItemType.Camera)
                                        image = composition.RenderingBoundingBox(image, layer[i], time, SettingManager.Manager.LayerCameraColor);
                                    else
                                        image = composition.RenderingBoundingBox(image, layer[i], time, SettingManager.Manager.LayerSpecialColor);
                                }
                            }
                            else
                                continue;
                        }
                        else
                            continue;
                    else
                        continue;
                else
                    continue;
            }

            return image;
        }

        /// <summary>
        /// 指定したレイヤーコードと一致するLayerControlを返します
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public LayerControl FindLayer(int code)
        {
            // The composition resolves the code to its layer, and that layer's control is then
            // taken from the controls map.
            return controls[composition.FindLayer(code)];
        }

        /// <summary>
        /// レイヤーを複製します
        /// </summary>
        public CopyData CopyLayer()
        {
            // The selected layers are copied by the composition, serialized at the newest project
            // data version and tagged as layers; null is returned when nothing is selected.
            LayerControl[] selected = turnChangeablePanel1.GetSelected<LayerControl>();

            if (selected.Length > 0)
            {
                ILayerProperty[] select = new ILayerProperty[selected.Length];
                for (int i = 0; i < selected.Length; i++)
                    select[i] = selected[i].Layer;

                return new CopyData(DataController.SerializeArray(composition.CopyLayer(select), DataController.NewestProjectDataVersion), ObjectType.Layer);
            }

            return null;
        }

        /// <summary>
        /// レイヤーを切り取ります
        /// </summary>
        public CopyData CutLayer()
        {
            // Before cutting, each selected layer's children are recorded together with their
            // ParentMatrixSetTime and ParentProperty, in jagged arrays indexed [layer][child], so
            // undo can reattach them to the restored parent.
            LayerControl[] selected = turnChangeablePanel1.GetSelected<LayerControl>();

            if (selected.Length > 0)
            {
                ILayerProperty[] select = new ILayerProperty[selected.Length];

                ILayerProperty[][] cutChildren = new ILayerProperty[selected.Length][];
                double[][] cutMatrixSetTime = new double[selected.Length][];
                ReadOnlyDictionary<string, PropertyBase>[][] cutParentProperty = new ReadOnlyDictionary<string, PropertyBase>[selected.Length][];

                for (int i = 0; i < selected.Length; i++)
                {
                    select[i] = selected[i].Layer;

                    cutChildren[i] = select[i].GetChildren();
                    cutMatrixSetTime[i] = new double[cutChildren[i].Length];
                    cutParentProperty[i] = new ReadOnlyDictionary<string, PropertyBase>[cutChildren[i].Length];

                    for (int i1 = 0; i1 < cutChildren[i].Length; i1++)
                    {
                        cutMatrixSetTime[i][i1] = cutChildren[i][i1].ParentMatrixSetTime;
                        cutParentProperty[i][i1] = cutChildren[i][i1].ParentProperty;
                    }
                }

                // The cut result is serialized first, then the selection is cleared so
                // RefreshControl does not keep removed controls selected.
                CopyData copyData = new CopyData(DataController.SerializeArray(composition.CutLayer(select), DataController.NewestProjectDataVersion), ObjectType.Layer);
                turnChangeablePanel1.RemoveSelectAll();

                RefreshControl();

                // Undo re-adds the whole range, then for each child restores Parent and calls
                // SetParentSetTime with the saved time and properties; the parent must be back in
                // the composition before its children are pointed at it.
                NiVE2.Utils.Action<ILayerProperty[], ILayerProperty[][], double[][], ReadOnlyDictionary<string, PropertyBase>[][]> remove = delegate(ILayerProperty[] layers, ILayerProperty[][] layerChildren, double[][] cpt, ReadOnlyDictionary<string, PropertyBase>[][] cpp)
                {
                    composition.AddLayerRange(layers);

                    for (int i2 = 0; i2 < layers.Length; i2++)
                    {
                        ILayerProperty[] child = layerChildren[i2];
                        double[] mst = cpt[i2];
                        ReadOnlyDictionary<string, PropertyBase>[] pp = cpp[i2];

                        for (int i1 = 0; i1 < child.Length; i1++)
                        {
                            child[i1].Parent = layers[i2];
                            child[i1].SetParentSetTime(mst[i1], pp[i1]);
                        }
                    }

                    RefreshCollection(composition.ItemCode);
                };

                // Redo removes the same layers again and needs only the layer array, not the saved
                // child data.
                Action<ILayerProperty[]> add = delegate(ILayerProperty[] v)
                {
                    composition.RemoveLayerRange(v);
                    RefreshCollection(composition.ItemCode);
                };

                object[] data = new object[] { select, cutChildren, cutMatrixSetTime, cutParentProperty };
                this.OnHistoryRequest(this, new HistoryEventArgs(
                    HistoryFactory.MakeDual(remove, add, data, new object[] { select }),
                    HistoryMessage.CutLayer));

                return copyData;
            }

            return null;
        }

        /// <summary>
        /// レイヤーを貼り付けます
        /// </summary>
        /// <param name="data"></param>
        public void PasteLayer(CopyData data)
        {
            // The clipboard bytes are deserialized; a null result means nothing is pasted. Each
            // element is cast to LayerData, so data of another type throws here.
            object[] tmp = DataController.DeserializeArray((byte[])data.Data);

            if (tmp != null)
            {
                LayerData[] layer = Array.ConvertAll<object, LayerData>(tmp, x => (LayerData)x);

                // When the composition pastes no layers, no control refresh and no history entry
                // take place.
                ILayerProperty[] layerProperty = composition.PasteLayer(layer);

                if (layerProperty.Length > 0)
                {
                    RefreshControl();

                    // Undo removes the pasted layers as a range and redo adds the same objects
                    // back, each followed by a panel rebuild if one is open.
                    Action<ILayerProperty[]> remove = delegate(ILayerProperty[] v)
                    {
                        composition.RemoveLayerRange(v);
                        RefreshCollection(composition.ItemCode);
                    };

                    Action<ILayerProperty[]> add = delegate(ILayerProperty[] v)
                    {
                        composition.AddLayerRange(v);
                        RefreshCollection(composition.ItemCode);
                    };

                    object[] data2 = new object[] { layerProperty };
                    this.OnHistoryRequest(this, new HistoryEventArgs(
                        HistoryFactory.MakeDual(remove, add, data2, new object[] { layerProperty }),
                        HistoryMessage.PasteLayer));
                }
            }
        }

        /// <summary>
        /// レイヤーにエフェクトを貼り付けます
        /// </summary>
        /// <param name="data"></param>
        public void PasteEffect(CopyData data)
        {
            // The same CopyData is passed to every selected layer's effect collection; with
            // nothing selected this does nothing and shows no message.
            LayerControl[] selected = turnChangeablePanel1.GetSelected<LayerControl>();

            if (selected.Length > 0)
                for (int i = 0; i < selected.Length; i++)
                    selected[i].EffectCollection.PasteEffect(data);
        }

        /// <summary>
        /// レイヤーを削除します
        /// </summary>
        public void DeleteLayer()
        {
            // Works like CutLayer without serializing: children and their parent settings are
            // saved first so undo can restore the links, then the layers are removed directly.
            LayerControl[] selected = turnChangeablePanel1.GetSelected<LayerControl>();

            if (selected.Length > 0)
            {

                ILayerProperty[] select = new ILayerProperty[selected.Length];

                ILayerProperty[][] children = new ILayerProperty[selected.Length][];
                double[][] matrixSetTime = new double[selected.Length][];
                ReadOnlyDictionary<string, PropertyBase>[][] parentProperty = new ReadOnlyDictionary<string, PropertyBase>[selected.Length][];

                for (int i = 0; i < selected.Length; i++)
                {
                    select[i] = selected[i].Layer;

                    children[i] = select[i].GetChildren();
                    matrixSetTime[i] = new double[children[i].Length];
                    parentProperty[i] = new ReadOnlyDictionary<string, PropertyBase>[children[i].Length];

                    for (int i1 = 0; i1 < children[i].Length; i1++)
                    {
                        matrixSetTime[i][i1] = children[i][i1].ParentMatrixSetTime;
                        parentProperty[i][i1] = children[i][i1].ParentProperty;
                    }
                }

                // Removal comes after the child data is read, and the selection is cleared before
                // RefreshControl drops the removed controls.
                composition.RemoveLayerRange(select);
                turnChangeablePanel1.RemoveSelectAll();

                RefreshControl();

                NiVE2.Utils.Action<ILayerProperty[], ILayerProperty[][], double[][], ReadOnlyDictionary<string, PropertyBase>[][]> remove = delegate(ILayerProperty[] layers, ILayerProperty[][] layerChildren, double[][] cpt, ReadOnlyDictionary<string, PropertyBase>[][] cpp)
                {
                    composition.AddLayerRange(layers);

                    for (int i2 = 0; i2 < layers.Length; i2++)
                    {
                        ILayerProperty[] child = layerChildren[i2];
                        double[] mst = cpt[i2];
                        ReadOnlyDictionary<string, PropertyBase>[] pp = cpp[i2];

                        for (int i1 = 0; i1 < child.Length; i1++)
                        {
                            child[i1].Parent = layers[i2];
                            child[i1].SetParentSetTime(mst[i1], pp[i1]);
                        }
                    }

                    RefreshCollection(composition.ItemCode);
                };

                Action<ILayerProperty[]> add = delegate(ILayerProperty[] v)
                {
                    composition.RemoveLayerRange(v);
                    RefreshCollection(composition.ItemCode);
                };

                object[] data = new object[] { select, children, matrixSetTime, parentProperty };
                this.OnHistoryRequest(this, new HistoryEventArgs(
                    HistoryFactory.MakeDual(remove, add, data, new object[] { select }),
                    HistoryMessage.RemoveLayer));
            }
        }

        /// <summary>
        /// レイヤーを複製します
        /// </summary>
        public void CloneLayer()
        {
            LayerControl[] selected = turnChangeablePanel1.GetSelected<LayerControl>();

            if (selected.Length > 0)
            {
                // Selected controls are sorted by Turn ascending so copies are made and offset in
                // timeline order, whatever order the selection was made in.
                Array.Sort<LayerControl>(selected, delegate(LayerControl x, LayerControl y)
                {
                    return x.Turn.CompareTo(y.Turn);
                });

                ILayerProperty[] select = new ILayerProperty[selected.Length];
                for (int i = 0; i < selected.Length; i++)
                    select[i] = selected[i].Layer;

                // DeepCopy at the newest data version gives LayerData objects separate from the
                // originals, so changing their Turn does not touch the source layers.
                LayerData[] layer = Array.ConvertAll<object, LayerData>(
                    DataController.DeepCopy(composition.CopyLayer(select), DataController.NewestProjectDataVersion), x => (LayerData)x);

                // The i-th copy is moved i + 1 places: if the copies carry Turns 2 and 5, they
                // become 3 and 7.
                for (int i = 0; i < layer.Length; i++)
                    layer[i].Turn += i + 1;

                // RefreshControl runs after pasting so the copies get controls and every layer's
                // Turn is renumbered; undo and redo remove and re-add the same copied layer
                // objects.
                ILayerProperty[] layerProperty = composition.PasteLayer(layer);

                RefreshControl();

                Action<ILayerProperty[]> remove = delegate(ILayerProperty[] v)
                {
                    composition.RemoveLayerRange(v);
                    RefreshCollection(composition.ItemCode);
                };

                Action<ILayerProperty[]> add = delegate(ILayerProperty[] v)
                {
                    composition.AddLayerRange(v);
                    RefreshCollection(composition.ItemCode);
                };

                object[] data = new object[] { layerProperty };
                this.OnHistoryRequest(this, new HistoryEventArgs(
                    HistoryFactory.MakeDual(remove, add, data, new object[] { layerProperty }),
                    HistoryMessage.CloneLayer));
            }
        }

        #endregion

        #region Static

        /// <summary>
        /// Returns the layer collection of the timeline panel registered for the composition code,
        /// or null when no control is registered; the result is cast to TimelinePanel without a
        /// type check.
        /// </summary>
        public static LayerCollection GetCollection(int code)
        {
            TimelinePanel collection = (TimelinePanel)ControlManager.Manager.GetCompositionControl(code);

            if (collection != null)
                return collection.Collection;
            else
                return null;
        }

        /// <summary>
        /// Rebuilds the panel for the given composition code when one is open; otherwise nothing
        /// happens, and the composition's own data has already been changed by the caller.
        /// </summary>
        public static void RefreshCollection(int c)
        {
            LayerCollection cont = GetCollection(c);

            if (cont != null)
                cont.RefreshControl();
        }

        #endregion
        
    }
}
