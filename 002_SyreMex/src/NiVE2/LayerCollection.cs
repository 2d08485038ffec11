/*
 * Backs the layer list of one composition. It moves the active camera in view space, picks layers
 * by screen point, and adds or removes the per-layer controls. It wires each control's events into
 * this collection and keeps the scroll bar in step with the total row height. Drag reordering
 * shares state across three handlers: MouseDown snapshots every layer's turn into old and sets
 * click, MouseMove reorders and sets change, and MouseUp compares against old and records one undo
 * step. Switch toggles apply to the clicked control, or to every selected control, and raise a
 * history record that finds layers again by ItemCode.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Windows.Forms;
using NiVE2.Core;
using NiVE2.Drawing;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Property;
using NiVE2.Plugin.Utils;
using NiVE2.Utils.History;

namespace NiVE2
{
    internal partial class LayerCollection : UserControl, IRenderableControl, ITurnChangeableControl, IManagedControl, ICommonControl
    {
        /// <summary>
        /// Shifts the two camera vertex properties by the same offset, so the camera pans in its
        /// own view plane. Nothing happens unless trPropertyName lists both "位置" and "目標点". The
        /// realtime event and redraw run whenever an active camera exists at the frame cursor, even
        /// if one of the managers is missing.
        /// </summary>
        public void MoveCameraXY(float mx, float my, PropertyChangeMode mode)
        {
            if (Array.Exists(this.trPropertyName, x => "位置".Equals(x)) && Array.Exists(this.trPropertyName, x => "目標点".Equals(x)))
            {
                var layer = composition.GetActiveCamera(this.su.FrameCursor) as ILayerProperty;
                if (layer != null)
                {
                    // targetManager is the manager whose PropertyName is "位置", and positionManager
                    // is the one whose PropertyName is "目標点"; the rest of the method uses these
                    // names as they stand.
                    var targetManager = Array.Find(layer.GetLayerMaterialManager(), x => "位置".Equals(x.PropertyName));
                    var positionManager = Array.Find(layer.GetLayerMaterialManager(), x => "目標点".Equals(x.PropertyName));
                    if (targetManager != null && positionManager != null)
                    {
                        VertexProperty targetProperty = null;
                        VertexProperty positionProperty = null;
                        // Current mode reads the value in effect at the frame cursor in
                        // layer-local time (FrameCursor - layer.Position). Any other mode starts
                        // from the value held in trProperty for this layer. Copy keeps that stored
                        // object unchanged when VertexValue is reassigned below.
                        if (mode == PropertyChangeMode.Current)
                        {
                            targetProperty = (VertexProperty)targetManager.GetProperty(this.su.FrameCursor - layer.Position);
                            positionProperty = (VertexProperty)positionManager.GetProperty(this.su.FrameCursor - layer.Position);
                        }
                        else
                        {
                            targetProperty = (VertexProperty)this.trProperty[layer]["位置"].Copy();
                            positionProperty = (VertexProperty)this.trProperty[layer]["目標点"].Copy();
                        }
                        var cm = this.composition.GetCameraMatrix(this.su.FrameCursor);
                        // Cancels the translation held in cm[3,0..2], so the inverted matrix
                        // carries only rotation and Transform maps screen directions to world
                        // directions.
                        cm.Translate(-cm[3, 0], -cm[3, 1], -cm[3, 2]);
                        cm.Invert();
                        // The screen -X and -Y axes, expressed in world space. They are normalized
                        // so mx and my act as world units: mx = 2, my = 0 gives move = 2 × the
                        // unit x vector.
                        var x = cm.Transform(new Vertex(-1, 0, 0));
                        var y = cm.Transform(new Vertex(0, -1, 0));
                        x.Normalize();
                        y.Normalize();
                        var move = Vertex.Add(Vertex.Multiple(y, my), Vertex.Multiple(x, mx));
                        // Both properties get the same offset, so the vector between them, and
                        // with it the viewing direction, stays the same.
                        targetProperty.VertexValue = Vertex.Add(targetProperty.VertexValue, move);
                        this.SetProperty(targetManager, targetProperty, layer);
                        positionProperty.VertexValue = Vertex.Add(positionProperty.VertexValue, move);
                        this.SetProperty(positionManager, positionProperty, layer);
                    }
                    this.OnRealtimePropertyChange();
                    this.renderablePanel1.Refresh();
                }
            }
        }

        /// <summary>
        /// Dollies the camera along its viewing direction by my. The preconditions, the
        /// Current/snapshot choice and the paired SetProperty calls follow the same rules as
        /// MoveCameraXY.
        /// </summary>
        public void MoveCameraZ(float mx, float my, PropertyChangeMode mode)
        {
            if (Array.Exists(this.trPropertyName, x => "位置".Equals(x)) && Array.Exists(this.trPropertyName, x => "目標点".Equals(x)))
            {
                var layer = this.composition.GetActiveCamera(this.su.FrameCursor);
                if (layer != null)
                {
                    var targetManager = Array.Find(layer.GetLayerMaterialManager(), x => "位置".Equals(x.PropertyName));
                    var positionManager = Array.Find(layer.GetLayerMaterialManager(), x => "目標点".Equals(x.PropertyName));
                    if (targetManager != null && positionManager != null)
                    {
                        VertexProperty targetProperty = null;
                        VertexProperty positionProperty = null;
                        if (mode == PropertyChangeMode.Current)
                        {
                            targetProperty = (VertexProperty)targetManager.GetProperty(this.su.FrameCursor - layer.Position);
                            positionProperty = (VertexProperty)positionManager.GetProperty(this.su.FrameCursor - layer.Position);
                        }
                        else
                        {
                            targetProperty = (VertexProperty)this.trProperty[layer]["位置"].Copy();
                            positionProperty = (VertexProperty)this.trProperty[layer]["目標点"].Copy();
                        }
                        // The viewing direction is taken from the difference between the two
                        // current values, not from the composition's camera matrix.
                        var z = Vertex.Subtract(targetProperty.VertexValue, positionProperty.VertexValue);
                        // Builds a view matrix at the origin looking along z with Y up. Inverting
                        // it and transforming (0,0,-1) gives the world direction of that look
                        // axis, normalized so my is a world distance.
                        var cm = Matrix4D.View(new Vertex(), z, new Vertex(0, 1, 0));
                        cm.Invert();
                        var zAxis = cm.Transform(new Vertex(0, 0, -1));
                        zAxis.Normalize();
                        var move = Vertex.Multiple(zAxis, my);
                        targetProperty.VertexValue = Vertex.Add(targetProperty.VertexValue, move);
                        this.SetProperty(targetManager, targetProperty, layer);
                        positionProperty.VertexValue = Vertex.Add(positionProperty.VertexValue, move);
                        this.SetProperty(positionManager, positionProperty, layer);
                    }
                    this.OnRealtimePropertyChange();
                    this.renderablePanel1.Refresh();
                }
            }
        }


        /// <summary>
        /// Hit-tests (x, y) at the frame cursor. When the hit layer ends up selected it becomes
        /// last's layer. Otherwise last falls back to the panel's LastSelect, or is reset when
        /// there is none. A miss clears the whole selection.
        /// </summary>
        public void PickLayer(float x, float y, bool ctrl)
        {
            var layer = this.composition.PickLayer(x, y, this.su.FrameCursor);
            if (layer != null)
            {
                var control = this.controls[layer];
                // ctrl passes through as the additive flag, and shift is always false for picks
                // made here.
                this.turnChangeablePanel1.SelectChange(control, ctrl, false);
                if (control.Selected)
                {
                    this.last.SelectLayer(control);
                }
                else
                {
                    if (this.turnChangeablePanel1.LastSelect != null)
                    {
                        this.last.SelectLayer((LayerControl)this.turnChangeablePanel1.LastSelect);
                    }
                    else
                    {
                        this.last.ResetSelect();
                    }
                }
            }
            else
            {
                this.RemoveSelectAll();
            }
        }

        /// <summary>
        /// Returns a collection only when exactly one layer is selected and its SpecialItemType is
        /// None; any other selection returns null.
        /// </summary>
        public EffectCollection GetLinkedEffectCollection()
        {
            if (this.turnChangeablePanel1.SelectCount == 1 && this.turnChangeablePanel1.GetSelected<LayerControl>()[0].Layer.SpecialItemType == SpecialItemType.None)
            {
                return this.turnChangeablePanel1.GetSelected<LayerControl>()[0].EffectCollection.GetLinkedCollection();
            }
            return null;
        }


        /// <summary>
        /// Writes property at the frame cursor in layer-local time. A manager with keyframes gets a
        /// key replaced or inserted; a manager with none gets its DefaultProperty replaced.
        /// </summary>
        private void SetProperty(IPropertyManager manager, PropertyBase property, ILayerProperty layer)
        {
            if (manager.Count > 0)
            {
                // The local time is rounded to MinimumTimeDigit with banker's rounding before
                // lookup, so that nearly equal times match an existing key. For example,
                // FrameCursor 12.5 and layer.Position 2 give 10.5.
                var index = manager.IndexOf(Math.Round(this.su.FrameCursor - layer.Position, Utils.ReferenceData.MinimumTimeDigit, MidpointRounding.ToEven));
                if (index > -1)
                {
                    // Replacing a key keeps that key's interpolation type, so only the value
                    // changes.
                    manager[index] = new KeyFrame(this.su.FrameCursor - layer.Position, property, manager[index].Type);
                }
                else
                {
                    var t = Math.Round(this.su.FrameCursor - layer.Position, Utils.ReferenceData.MinimumTimeDigit, MidpointRounding.ToEven);
                    // A new key takes the interpolation type of the last key before t. With no
                    // earlier key it defaults to Step.
                    var belowKey = manager.FindLast(x => x.Time < t);
                    KeyFrame newKey = null;
                    if (belowKey != null)
                    {
                        newKey = new KeyFrame(t, property, belowKey.Type);
                    }
                    else
                    {
                        newKey = new KeyFrame(t, property, PropertyInterpolationType.Step);
                    }
                    manager.Add(newKey);
                }
            }
            else
            {
                manager.DefaultProperty = property;
            }
        }

        /// <summary>
        /// The control is built for the layer returned by composition.AddLayer, not for the
        /// argument, so the control and the composition refer to the same instance.
        /// </summary>
        private void AddLayer(ILayerProperty layer)
        {
            layer = this.composition.AddLayer(layer);
            this.AddLayerControl(layer);
        }

        /// <summary>
        /// Removes the layer from the composition before its control is torn down.
        /// </summary>
        private void RemoveLayer(ILayerProperty layer)
        {
            this.composition.RemoveLayer(layer);
            this.RemoveLayerControl(layer);
        }

        /// <summary>
        /// Order matters here. The control is configured and subscribed before it joins both
        /// panels. It is mapped in controls so PickLayer and the drag code can find it. The scroll
        /// bar is recomputed last because the total row height has only now changed.
        /// </summary>
        private void AddLayerControl(ILayerProperty layer)
        {
            var control = new LayerControl(layer, this.composition, this.su, this.last);
            this.ProcessingControl(control);
            this.turnChangeablePanel1.AddControl(control);
            this.renderablePanel1.AddControl(control);
            this.controls.Add(layer, control);
            this.RefreshScrollBarValue();
        }

        /// <summary>
        /// Takes the control out of the map and both panels before disposing it. The scroll range
        /// is recomputed afterwards for the shorter list.
        /// </summary>
        private void RemoveLayerControl(ILayerProperty layer)
        {
            var control = this.controls[layer];
            this.controls.Remove(layer);
            this.turnChangeablePanel1.RemoveControl(control);
            this.renderablePanel1.RemoveControl(control);
            if (control.ContainsFocus) this.Focus(); // Mono: 破棄したレイヤーにフォーカスが残るとショートカットキーが届かない
            control.Dispose();
            this.RefreshScrollBarValue();
        }

        /// <summary>
        /// Copies the collection's current width, splitter distance, layer-name setting and context
        /// menu, so a new row matches the existing ones. It then routes every row event to this
        /// collection's handlers.
        /// </summary>
        private void ProcessingControl(LayerControl layer)
        {
            layer.Width = this.turnChangeablePanel1.Width;
            layer.SplitterDistance = this.split;
            layer.ShowLayerName = this.layerName;
            layer.ContextMenuStrip = this.menu;

            layer.MouseDown += this.layer_MouseDown;
            layer.MouseMove += this.layer_MouseMove;
            layer.MouseUp += this.layer_MouseUp;
            layer.Enable3DChange += this.layer_Enable3DChange;
            layer.EnableAudioChange += this.layer_EnableAudioChange;
            layer.EnableEffectChange += this.layer_EnableEffectChange;
            layer.EnableHighRenderingQualityChange += this.layer_EnableHighRenderingQualityChange;
            layer.EnableMotionBlurChange += this.layer_EnableMotionBlurChange;
            layer.EnableShyChange += this.layer_EnableShyChange;
            layer.EnableVideoChange += this.layer_EnableVideoChange;
            layer.FrameBlendModeChange += this.layer_FrameBlendModeChange;
            layer.HeightChanged += this.layer_HeightChanged;
            layer.RealtimePropertyChange += this.layer_RealtimePropertyChange;
            layer.ParentLayerChange += this.layer_ParentLayerChange;
            layer.SelectPropertyChange += this.layer_SelectPropertyChange;
            layer.SelectLayerChange += this.layer_SelectLayerChange;
            layer.MoveInPoint += this.layer_MoveInPoint;
            layer.MoveOutPoint += this.layer_MoveOutPoint;
            layer.MovePosition += this.layer_MovePosition;
            layer.MoveSlip += this.layer_MoveSlip;
            layer.RefreshRequest += this.layer_RefreshRequest;
            layer.HistoryRequest += this.layer_HistoryRequest;
        }

        private void RefreshScrollBarValue()
        {
            // c is how far the rows overflow the visible panel. For example, 500 px of rows in a
            // 300 px panel gives c = 200.
            var c = this.turnChangeablePanel1.GetAllControlHeight() - this.turnChangeablePanel1.Height;
            if (c > 0)
            {
                this.vScrollBar1.Enabled = true;
                // A WinForms scroll bar only reaches Maximum - LargeChange + 1, so adding
                // LargeChange lets the scroll value cover the full overflow c.
                this.vScrollBar1.Maximum = c + vScrollBar1.LargeChange;
            }
            else
            {
                this.vScrollBar1.Enabled = false;
                // With no overflow, both panels are reset to the top so no rows stay scrolled out
                // of view.
                this.turnChangeablePanel1.YPosition = 0;
                this.renderablePanel1.YPosition = 0;
            }
        }


        /// <summary>
        /// Forwards the record with the original sender. The raise helpers below do nothing when no
        /// handler is attached.
        /// </summary>
        private void OnHistoryRequest(object sender, HistoryEventArgs e)
        {
            if (this.historyRequest != null)
            {
                this.historyRequest(sender, e);
            }
        }

        private void OnPrecomposeRequest(HaveValueEventArgs<KeyValuePair<ILayerProperty[], ICompositionProperty>> e)
        {
            if (this.precomposeRequest != null)
            {
                this.precomposeRequest(this, e);
            }
        }

        private void OnItemChangeRequest(object sender, HaveValueEventArgs<ILayerProperty[]> e)
        {
            if (this.itemChangeRequest != null)
            {
                this.itemChangeRequest(sender, e);
            }
        }

        private void OnRealtimePropertyChange()
        {
            if (this.realtimePropertyChange != null)
            {
                this.realtimePropertyChange(this, EventArgs.Empty);
            }
        }

        private void OnSelectLayerChange()
        {
            if (this.selectLayerChange != null)
            {
                this.selectLayerChange(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Any change of zoom ratio, scroll position or frame cursor redraws the renderable panel,
        /// because its drawing depends on them.
        /// </summary>
        private void su_RatioChanged(object sender, EventArgs e)
        {
            this.renderablePanel1.Refresh();
        }

        private void su_PositionChanged(object sender, EventArgs e)
        {
            this.renderablePanel1.Refresh();
        }

        private void su_FrameCursorChanged(object sender, EventArgs e)
        {
            this.renderablePanel1.Refresh();
        }

        private void su_FrameCursorChangedFromPreviewPlaying(object sender, EventArgs e)
        {
            this.renderablePanel1.Refresh();
        }

        /// <summary>
        /// Ends a drag that MouseDown started. Nothing happens unless click is set.
        /// </summary>
        private void layer_MouseUp(object sender, MouseEventArgs e)
        {
            if (this.click)
            {
                this.click = false;
                var layer = this.composition.GetLayerProperty();
                // change only says MouseMove moved something. It stays true only if some layer's
                // turn now differs from the old snapshot, so dragging down and back up records no
                // history.
                if (this.change)
                {
                    this.change = false;
                    for (int i = 0; i < layer.Length; i++)
                    {
                        if (this.old[layer[i]] != layer[i].Turn)
                        {
                            this.change = true;
                            break;
                        }
                    }
                }
                if (this.change)
                {
                    var newLayer = new Dictionary<ILayerProperty, int>();
                    for (int i = 0; i < layer.Length; i++)
                    {
                        newLayer.Add(layer[i], layer[i].Turn);
                    }
                    // The undo step passes old as undo data and newLayer as redo data. The action
                    // assigns each layer's turn from the dictionary, re-sorts and rebuilds the
                    // list. Every layer present at that time must be a key in the dictionary.
                    this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle((Action<Dictionary<ILayerProperty, int>>)delegate (Dictionary<ILayerProperty, int> dic)
                    {
                        var l = this.composition.GetLayerProperty();
                        for (int i = 0; i < l.Length; i++)
                        {
                            l[i].Turn = dic[l[i]];
                        }
                        this.composition.SortLayer();
                        RefreshCollection(this.composition.ItemCode);
                    }, new object[] { this.old }, new object[] { newLayer }), HistoryMessage.ChangeLayerTurn));
                }
                // Lifts the relayout suppression set in MouseDown, then lays the rows out once for
                // the final order.
                this.turnChangeablePanel1.SuppressReLayout = false;
                this.turnChangeablePanel1.ReLayout();
                this.renderablePanel1.Refresh();
            }
        }

        /// <summary>
        /// Reorders the selected layers while the mouse is held. The selection is first packed into
        /// a contiguous block around the dragged control, and the block is then shifted by whole
        /// rows.
        /// </summary>
        private void layer_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.click)
            {
                var c = (LayerControl)sender;
                var select = this.turnChangeablePanel1.GetSelected<LayerControl>();
                Array.Sort(select, (x, y) => x.Turn.CompareTo(y.Turn));
                int selfIndex = Array.FindIndex(select, x => c == x);
                // Whole rows moved since the press, with integer division truncating toward zero.
                // For example, sy = 5, e.Y = 47 and RestoreHeight = 20 give 42 / 20 = 2.
                int move = (e.Y - this.sy) / (((ITurnChangeableControl)sender).RestoreHeight);
                if (move != 0 && selfIndex > -1)
                {
                    // Selected layers before the dragged one get turns c.Turn-1, c.Turn-2, and so
                    // on. Those after it get c.Turn+1, c.Turn+2, and so on. This closes the gaps
                    // so the block moves as one.
                    int i = selfIndex - 1;
                    int t = c.Turn - 1;
                    while (i > -1)
                    {
                        this.composition.TurnChange(select[i].Layer, t);
                        i--; t--;
                    }
                    i = selfIndex + 1;
                    t = c.Turn + 1;
                    while (i < select.Length)
                    {
                        this.composition.TurnChange(select[i].Layer, t);
                        i++; t++;
                    }
                    Array.Sort(select, (x, y) => x.Turn.CompareTo(y.Turn));
                    var layer = this.composition.GetLayerProperty();
                    if (move > 0)
                    {
                        // Clamps move so the bottom of the block cannot pass turn Count - 1.
                        move = Math.Min(move, this.composition.Count - select[select.Length - 1].Turn - 1);
                        var count = select[select.Length - 1].Turn + 1;
                        // Walks the layers just below the block. Each hidden one adds a row to
                        // move so it is jumped over. The clamp is applied again afterwards because
                        // the added rows can overshoot the end.
                        for (i = 0; i < move && count < this.composition.Count; i++, count++)
                        {
                            if (!this.controls[layer[count]].Visible)
                            {
                                //非表示レイヤーを抜かす処理
                                move++;
                            }
                        }
                        move = Math.Min(move, this.composition.Count - select[select.Length - 1].Turn - 1);
                        if (move > 0)
                        {
                            // Shifts from the last selected layer toward the first, so the leading
                            // edge of the block moves first. The upward branch does the same from
                            // the other end.
                            for (i = select.Length - 1; i > -1; i--)
                            {
                                this.composition.TurnChange(select[i].Layer, select[i].Turn + move);
                            }
                        }
                    }
                    else
                    {
                        // Clamps move so the top of the block stops at turn 0. Hidden layers above
                        // it are then skipped in the same way as below.
                        move = Math.Max(move, -select[0].Turn);
                        var count = select[0].Turn - 1;
                        for (i = 0; i >= move && count > -1; count--, i--)
                        {
                            if (!this.controls[layer[count]].Visible)
                            {
                                //非表示レイヤーを抜かす処理
                                move--;
                            }
                        }
                        move = Math.Max(move, -select[0].Turn);
                        if (move < 0)
                        {
                            for (i = 0; i < select.Length; i++)
                            {
                                this.composition.TurnChange(select[i].Layer, select[i].Turn + move);
                            }
                        }
                    }
                    this.RefreshControl();
                    // Tells MouseUp that turns may differ from the snapshot.
                    this.change = true;
                }
            }
        }

        /// <summary>
        /// Handles the left button only. Ctrl and Shift state decide how the panel's selection
        /// changes.
        /// </summary>
        private void layer_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.turnChangeablePanel1.SelectChange((ITurnChangeableControl)sender, KeyState.DownCtrl(), KeyState.DownShift());
                if (((ITurnChangeableControl)sender).Selected)
                {
                    // Snapshots every layer's turn so MouseUp can detect a real reorder and offer
                    // it as the undo state.
                    this.old = new Dictionary<ILayerProperty, int>();
                    var array = this.composition.GetLayerProperty();
                    for (int i = 0; i < array.Length; i++)
                    {
                        this.old.Add(array[i], array[i].Turn);
                    }
                    this.sy = e.Y;
                    this.click = true;
                    // Keeps the panel from re-laying out rows while MouseMove changes turns.
                    // MouseUp clears this flag.
                    this.turnChangeablePanel1.SuppressReLayout = true;
                    this.last.SelectLayer((LayerControl)sender);
                }
                else
                {
                    if (this.turnChangeablePanel1.LastSelect != null)
                    {
                        this.last.SelectLayer((LayerControl)this.turnChangeablePanel1.LastSelect);
                    }
                    else
                    {
                        this.last.ResetSelect();
                    }
                }
            }
        }

        /// <summary>
        /// Advances the frame blend switch in the cycle Normal → FrameMix → Frame → Normal. A layer
        /// without video goes from Frame back to FrameMix instead of Normal. The new value is
        /// applied to the clicked control, or to every selected control when the clicked one is
        /// selected.
        /// </summary>
        private void layer_FrameBlendModeChange(object sender, EventArgs e)
        {
            var control = (LayerControl)sender;
            var newSw = control.FrameBlendMode;
            switch (newSw)
            {
                case FrameBlendMode.Normal:
                    newSw = FrameBlendMode.FrameMix;
                    break;
                case FrameBlendMode.FrameMix:
                    newSw = FrameBlendMode.Frame;
                    break;
                case FrameBlendMode.Frame:
                    if (!control.Layer.HaveVideo)
                    {
                        newSw = FrameBlendMode.FrameMix;
                    }
                    else
                    {
                        newSw = FrameBlendMode.Normal;
                    }
                    break;
            }
            if (control.Selected)
            {
                var select = this.turnChangeablePanel1.GetSelected<LayerControl>();
                var layers = new int[select.Length];
                var oldSw = new FrameBlendMode[select.Length];
                for (int i = 0; i < select.Length; i++)
                {
                    oldSw[i] = select[i].FrameBlendMode;
                    layers[i] = select[i].Layer.ItemCode;
                    select[i].FrameBlendMode = newSw;
                }
                // In the dual record, the undo action gets one old mode per layer and the redo
                // action gets the single new mode. Layers are stored by ItemCode and found again
                // through the collection for this composition when GetCollection returns one,
                // otherwise through the composition itself.
                OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual((Utils.Action<FrameBlendMode[], int[]>)delegate (FrameBlendMode[] blend, int[] c)
                {
                    var lc = GetCollection(this.composition.ItemCode);
                    if (lc != null)
                    {
                        for (int i = 0; i < c.Length; i++)
                        {
                            lc.FindLayer(c[i]).FrameBlendMode = blend[i];
                        }
                    }
                    else
                    {
                        for (int i = 0; i < c.Length; i++)
                        {
                            this.composition.FindLayer(c[i]).FrameBlendMode = blend[i];
                        }
                    }
                }, (Utils.Action<FrameBlendMode, int[]>)delegate (FrameBlendMode blend, int[] c)
                {
                    var lc = GetCollection(this.composition.ItemCode);
                    if (lc != null)
                    {
                        for (int i = 0; i < c.Length; i++)
                        {
                            lc.FindLayer(c[i]).FrameBlendMode = blend;
                        }
                    }
                    else
                    {
                        for (int i = 0; i < c.Length; i++)
                        {
                            this.composition.FindLayer(c[i]).FrameBlendMode = blend;
                        }
                    }
                }, new object[] { oldSw, layers }, new object[] { newSw, layers }), HistoryMessage.ChangeLayerSwitch));
            }
            else
            {
                // An unselected control changes alone and records a single old/new pair for its
                // ItemCode.
                var oldSw = control.FrameBlendMode;
                control.FrameBlendMode = newSw;
                OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle((Utils.Action<FrameBlendMode, int>)delegate (FrameBlendMode blend, int c)
                {
                    var lc = GetCollection(this.composition.ItemCode);
                    if (lc != null)
                    {
                        lc.FindLayer(c).FrameBlendMode = blend;
                    }
                    else
                    {
                        this.composition.FindLayer(c).FrameBlendMode = blend;
                    }
                }, new object[] { oldSw, control.Layer.ItemCode }, new object[] { newSw, control.Layer.ItemCode }), HistoryMessage.ChangeLayerSwitch));
            }
        }

        /// <summary>
        /// Toggles the video switch to the opposite of the clicked control's state. When the
        /// clicked control is selected, every selected control gets that same value, whatever its
        /// own state was. The record keeps each layer's old value and the shared new value.
        /// </summary>
        private void layer_EnableVideoChange(object sender, EventArgs e)
        {
            var c = (LayerControl)sender;
            var newSw = !c.EnableVideo;

            if (c.Selected)
            {
                var sl = this.turnChangeablePanel1.GetSelected<LayerControl>();
                var layers = new int[sl.Length];
                var oldSw = new bool[sl.Length];
                for (int i = 0; i < sl.Length; i++)
                {
                    oldSw[i] = sl[i].EnableVideo;
                    layers[i] = sl[i].Layer.ItemCode;
                    sl[i].EnableVideo = newSw;
                }
                // Undo goes through ChangeEnableVideo with the per-layer old values. Redo applies
                // the single new value through the collection's rows when GetCollection finds one,
                // otherwise through the composition.
                OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual((Utils.Action<bool[], int[]>)ChangeEnableVideo, (Utils.Action<bool, int[]>)delegate (bool en, int[] cl)
                {
                    var lc = GetCollection(this.composition.ItemCode);
                    if (lc != null)
                    {
                        for (int i = 0; i < cl.Length; i++)
                        {
                            lc.FindLayer(cl[i]).EnableVideo = en;
                        }
                    }
                    else
                    {
                        for (int i = 0; i < cl.Length; i++)
                        {
                            this.composition.FindLayer(cl[i]).EnableVideo = en;
                        }
                    }
                }, new object[] { oldSw, layers }, new object[] { newSw, layers }), HistoryMessage.ChangeLayerSwitch));
            }
            else
            {
                var oldSw = c.EnableVideo;
                c.EnableVideo = newSw;
                OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle((Utils.Action<bool, int>)delegate (bool en, int cl)
                {
                    var lc = GetCollection(this.composition.ItemCode);
                    if (lc != null)
                    {
                        lc.FindLayer(cl).EnableVideo = en;
                    }
                    else
                    {
                        this.composition.FindLayer(cl).EnableVideo = en;
                    }
                }, new object[] { oldSw, c.Layer.ItemCode }, new object[] { newSw, c.Layer.ItemCode }), HistoryMessage.ChangeLayerSwitch));
            }
        }

        /// <summary>
        /// Toggles the shy switch with the same selection and history rules as the video switch.
        /// </summary>
        private void layer_EnableShyChange(object sender, EventArgs e)
        {
            var c = (LayerControl)sender;
            var newSw = !c.Shy;

            if (c.Selected)
            {
                var sl = this.turnChangeablePanel1.GetSelected<LayerControl>();
                var layers = new int[sl.Length];
                var oldSw = new bool[sl.Length];
                for (int i = 0; i < sl.Length; i++)
                {
                    oldSw[i] = sl[i].Shy;
                    layers[i] = sl[i].Layer.ItemCode;
                    sl[i].Shy = newSw;
                }
                OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual((Utils.Action<bool[], int[]>)ChangeShy, (Utils.Action<bool, int[]>)delegate (bool en, int[] cl)
                {
                    var lc = GetCollection(this.composition.ItemCode);
                    if (lc != null)
                    {
                        for (int i = 0; i < cl.Length; i++)
                        {
                            lc.FindLayer(cl[i]).Shy = en;
                        }
                        // After a redo through a live collection, ApplyShy runs so that the rows
                        // shown match the new shy values.
                        lc.ApplyShy();
                    }
                    else
                    {
                        for (int i = 0; i < cl.Length; i++)
                        {
                            this.composition.FindLayer(cl[i]).Shy = en;
                        }
                    }
                }, new object[] { oldSw, layers }, new object[] { newSw, layers }), HistoryMessage.ChangeLayerSwitch));
            }
            else
            {
                var oldSw = c.Shy;
                c.Shy = newSw;
                OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle((Utils.Action<bool, int>)delegate (bool en, int cl)
                {
                    var lc = GetCollection(this.composition.ItemCode);
                    if (lc != null)
                    {
                        lc.FindLayer(cl).Shy = en;
                        lc.ApplyShy();
                    }
                    else
                    {
                        this.composition.FindLayer(cl).Shy = en;
                    }
                }, new object[] { oldSw, c.Layer.ItemCode }, new object[] { newSw, c.Layer.ItemCode }), HistoryMessage.ChangeLayerSwitch));
            }

            // Runs after either branch, so the visible rows reflect the switch just changed.
            this.ApplyShy();
        }
    }
}
