/*
 * Splits and edits layers of a composition in response to user actions on this layer list.
 * DivideLayer cuts the selected layers at the frame cursor, pastes the earlier halves as new
 * layers and records an undo/redo entry. ApplyShy shows or hides the layers flagged Shy. The
 * realtime preview methods work as a session: a Start method snapshots the chosen properties into
 * trPropertyName, trProperty and trKeyFrame. The Move, Rotate, Scale and Orbit methods then change
 * those properties during a drag. The matching End method compares the result with the snapshot
 * and raises history requests.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using NiVE2.Data;
using NiVE2.Data.Project;
using NiVE2.Drawing;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Property;
using NiVE2.Plugin.Utils;
using NiVE2.Utils;
using NiVE2.Utils.History;
using NiVE2.Core;

namespace NiVE2
{
    internal partial class LayerCollection : UserControl, IRenderableControl, ITurnChangeableControl
    {
        public void DivideLayer()
        {
            // Only selected layers are divided; with nothing selected the method does nothing and
            // records no history.
            LayerControl[] selectedItem = turnChangeablePanel1.GetSelected<LayerControl>();

            if (selectedItem.Length > 0)
            {
                // The cursor is in composition time and is captured once, so every layer is cut at
                // the same instant and Redo can replay that instant.
                double position = su.FrameCursor;

                List<ILayerProperty> oldLayer = new List<ILayerProperty>();
                List<double> oldIn = new List<double>();
                List<LayerData> newLayerData = new List<LayerData>();

                // Sorting by ascending Turn sets the order in which copies are collected, which
                // the Turn offset applied further down depends on.
                Array.Sort(selectedItem, (x, y) => x.Turn.CompareTo(y.Turn));

                for (int i = 0; i < selectedItem.Length; i++)
                {
                    ILayerProperty layer = selectedItem[i].Layer;
                    // Layer in/out points are in the layer's local time, so the composition cursor
                    // is shifted by the layer's start; e.g. Position 10 and cursor 15 give local
                    // time 5.
                    double localPosition = position - layer.Position;
                    // The comparisons are strict, so a layer whose in or out point lies exactly on
                    // the cursor is not split and is left out of the history.
                    if (layer.InPoint < localPosition && layer.OutPoint > localPosition)
                    {
                        oldLayer.Add(layer);
                        oldIn.Add(layer.InPoint);

                        // The data is saved before InPoint changes, so the copy keeps the original
                        // InPoint and ends at the cursor. The existing layer then starts at the
                        // cursor; in the example above, InPoint 0 to OutPoint 20 becomes a copy
                        // 0–5 and the original 5–20.
                        LayerData ld = layer.SaveData();

                        layer.InPoint = localPosition;
                        ld.OutPoint = localPosition;

                        newLayerData.Add(ld);
                    }
                }

                if (newLayerData.Count > 0)
                {
                    // The saved data is deep-copied at the newest project data version before
                    // pasting, and each element is cast back to LayerData.
                    newLayerData = new List<LayerData>(Array.ConvertAll<object, LayerData>(
                        DataController.DeepCopy(newLayerData.ToArray(), DataController.NewestProjectDataVersion),
                        (x) => (LayerData)x));

                    for (int i = 0; i < newLayerData.Count; i++)
                    {
                        // In sorted order, each copy's Turn grows by one more for every copy
                        // collected before it; e.g. copies from turns 3 and 5 get turns 4 and 7.
                        newLayerData[i].Turn += (i + 1);
                    }

                    // The split has already been applied when the history entry below is created;
                    // the entry only records how to reverse and replay it.
                    ILayerProperty[] newLayer = composition.PasteLayer(newLayerData.ToArray());

                    this.RefreshControl();

                    // Undo takes the original layers, the pasted layers and the saved in points.
                    // It puts each in point back by index, removes the pasted layers, then
                    // rebuilds the list for the composition's ItemCode.
                    NiVE2.Utils.Action<ILayerProperty[], ILayerProperty[], double[]> Undo =
                        (l, a, o) =>
                        {
                            for (int i = 0; i < l.Length; i++)
                            {
                                l[i].InPoint = o[i];
                            }

                            composition.RemoveLayerRange(a);
                            RefreshCollection(composition.ItemCode);
                        };

                    // Redo recomputes each in point from the captured cursor c instead of storing
                    // local times; e.g. c 15 and Position 10 give InPoint 5 again. It then re-adds
                    // the pasted layers.
                    NiVE2.Utils.Action<ILayerProperty[], ILayerProperty[], double> Redo =
                        (l, a, c) =>
                        {
                            for (int i = 0; i < l.Length; i++)
                            {
                                l[i].InPoint = c - l[i].Position;
                            }

                            composition.AddLayerRange(a);
                            RefreshCollection(composition.ItemCode);
                        };

                    // The first object array is passed to Undo and the second to Redo. Both share
                    // the same layer arrays, so the two directions act on the same layer
                    // instances.
                    this.OnHistoryRequest(this, new HistoryEventArgs(
                        HistoryFactory.MakeDual(Undo, Redo, new object[] { oldLayer.ToArray(), newLayer, oldIn.ToArray() }, new object[] { oldLayer.ToArray(), newLayer, position }),
                        HistoryMessage.DivideLayer));
                }
            }
        }

        #region SelectItem

        public void SelectAll()
        {
            turnChangeablePanel1.SelectAll();
        }

        public void RemoveSelectAll()
        {
            turnChangeablePanel1.RemoveSelectAll();
        }

        #endregion

        #region Shy

        /// <summary>
        /// Visibility is taken from a snapshot array of the control dictionary's values. A layer
        /// flagged Shy is hidden while the shy field is true; any other layer is made visible.
        /// </summary>
        public void ApplyShy()
        {
            LayerControl[] layerControls = new LayerControl[controls.Count];
            controls.Values.CopyTo(layerControls, 0);

            for (int i = 0; i < layerControls.Length; i++)
            {
                if (layerControls[i].Shy)
                {
                    layerControls[i].Visible = !shy;
                }
                else
                {
                    layerControls[i].Visible = true;
                }
            }

            // Visibility changes first, then the selection, layout, scroll bar and repaint are
            // refreshed, so the layout and scroll range account for the hidden rows.
            turnChangeablePanel1.RefreshSelected();
            turnChangeablePanel1.ReLayout();
            this.RefreshScrollBarValue();
            renderablePanel1.Refresh();
        }

        #endregion

        #region RealtimePreview

        /// <summary>
        /// Begins a realtime edit session and must run before the Move/Rotate/Scale methods and
        /// EndLayerRealtimeTransform. The names must be distinct and the selection must not change
        /// during the session, because each layer and name is added to a dictionary exactly once
        /// and looked up by key later.
        /// </summary>
        public void StartLayerRealtimeTransform(string[] propertyName)
        {
            trPropertyName = propertyName;
            trProperty = new Dictionary<ILayerProperty, Dictionary<string, PropertyBase>>();
            trKeyFrame = new Dictionary<ILayerProperty, Dictionary<string, KeyFrame>>();

            LayerControl[] selectedItem = turnChangeablePanel1.GetSelected<LayerControl>();

            for (int i = 0; i < selectedItem.Length; i++)
            {
                trProperty.Add(selectedItem[i].Layer, new Dictionary<string, PropertyBase>());
                trKeyFrame.Add(selectedItem[i].Layer, new Dictionary<string, KeyFrame>());
            }

            // For each selected layer and requested name, the manager whose PropertyName matches
            // is found; names with no matching manager get no entry in either map.
            for (int i = 0; i < selectedItem.Length; i++)
            {
                ILayerProperty layer = selectedItem[i].Layer;

                for (int j = 0; j < trPropertyName.Length; j++)
                {
                    IPropertyManager manager = Array.Find(layer.GetLayerMaterialManager(), (x) => trPropertyName[j].Equals(x.PropertyName));

                    if (manager != null)
                    {
                        if (manager.Count > 0)
                        {
                            // The local time is rounded to ReferenceData.MinimumTimeDigit with
                            // banker's rounding, so the lookup uses the same precision as stored
                            // keyframe times.
                            int index = manager.IndexOf(Math.Round(su.FrameCursor - layer.Position,
                                ReferenceData.MinimumTimeDigit,
                                MidpointRounding.ToEven));

                            if (index > -1)
                            {
                                // A keyframe exists exactly at the cursor: the keyframe object is
                                // kept for the end-of-session comparison, and a Copy() of its
                                // property becomes the drag base.
                                this.trKeyFrame[layer].Add(trPropertyName[j], manager[index]);
                                this.trProperty[layer].Add(trPropertyName[j], manager[index].Property.Copy());
                            }
                            else
                            {
                                // A null entry records that no keyframe sat at the cursor when the
                                // session started. EndLayerRealtimeTransform uses it to tell
                                // whether one was created. The base value is the property
                                // evaluated at the cursor.
                                this.trKeyFrame[layer].Add(trPropertyName[j], null);
                                this.trProperty[layer].Add(
                                    trPropertyName[j],
                                    manager.GetProperty(Math.Round(su.FrameCursor - layer.Position,
                                    ReferenceData.MinimumTimeDigit, MidpointRounding.ToEven)));
                            }
                        }
                        else
                        {
                            // A manager with no keyframes gets only a trProperty entry holding its
                            // DefaultProperty. trKeyFrame has no entry for that name.
                            this.trProperty[layer].Add(trPropertyName[j], manager.DefaultProperty);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Closes the session opened by StartLayerRealtimeTransform and turns any change into
        /// history entries. It reads the snapshot maps by layer and name, so each currently
        /// selected layer must have been selected at Start.
        /// </summary>
        public void EndLayerRealtimeTransform()
        {
            foreach (LayerControl lc in turnChangeablePanel1.GetSelected<LayerControl>())
            {
                ILayerProperty layer = lc.Layer;

                for (int i = 0; i < trPropertyName.Length; i++)
                {
                    IPropertyManager manager = Array.Find(layer.GetLayerMaterialManager(),
                        (x) => trPropertyName[i].Equals(x.PropertyName));

                    if (manager != null)
                    {
                        if (manager.Count > 0)
                        {
                            // A null snapshot means there was no keyframe at the cursor at Start.
                            // If one is found there now, the drag added it, and an AddKeyFrame
                            // entry is recorded. Its Undo removes that keyframe and its Redo adds
                            // it back, each between StartLoad and EndLoad.
                            if (trKeyFrame[layer][trPropertyName[i]] == null)
                            {
                                int index = manager.IndexOf(Math.Round(su.FrameCursor - layer.Position,
                                    ReferenceData.MinimumTimeDigit, MidpointRounding.ToEven));

                                if (index > -1)
                                {
                                    NiVE2.Utils.Action<KeyFrame, IPropertyManager> Undo =
                                        (x, m) =>
                                        {
                                            m.StartLoad();
                                            m.Remove(x);
                                            m.EndLoad();
                                        };
                                    NiVE2.Utils.Action<KeyFrame, IPropertyManager> Redo =
                                        (x, m) =>
                                        {
                                            m.StartLoad();
                                            m.Add(x);
                                            m.EndLoad();
                                        };
                                    this.OnHistoryRequest(this, new HistoryEventArgs(
                                        HistoryFactory.MakeDual(Undo, Redo,
                                            new object[] { manager[index], manager },
                                            new object[] { manager[index], manager }),
                                        HistoryMessage.AddKeyFrame));
                                }
                            }
                            else
                            {
                                // A keyframe existed at Start: it is located again by its Time. If
                                // its stored Property differs from the one now at that index, a
                                // ChangeProperty entry is recorded. Undo receives the snapshot
                                // keyframe and Redo the current one.
                                int index = manager.IndexOf(trKeyFrame[layer][trPropertyName[i]].Time);

                                if (!trKeyFrame[layer][trPropertyName[i]].Property.Equals(manager[index].Property))
                                {
                                    NiVE2.Utils.Action<KeyFrame, IPropertyManager> Undo =
                                        (x, m) =>
                                        {
                                            m.StartLoad();
                                            m.Add(x);
                                            m.EndLoad();
                                        };
                                    this.OnHistoryRequest(this, new HistoryEventArgs(
                                        HistoryFactory.MakeSingle(Undo,
                                            new object[] { trKeyFrame[layer][trPropertyName[i]], manager },
                                            new object[] { manager[index], manager }),
                                        HistoryMessage.ChangeProperty));
                                }
                            }
                        }
                        else
                        {
                            // Without keyframes, the snapshot value is compared with the current
                            // DefaultProperty. Undo assigns whichever value it is given, so the
                            // same delegate serves both directions.
                            if (!trProperty[layer][trPropertyName[i]].Equals(manager.DefaultProperty))
                            {
                                Action<PropertyBase> Undo =
                                    (x) => manager.DefaultProperty = x;
                                this.OnHistoryRequest(this, new HistoryEventArgs(
                                    HistoryFactory.MakeSingle(Undo, new object[] { trProperty[layer][trPropertyName[i]] },
                                        new object[] { manager.DefaultProperty }),
                                    HistoryMessage.ChangeProperty));
                            }
                        }
                        // The repaint and ChangeProperty at the rounded cursor time run for every
                        // manager that was found, whether or not a history entry was recorded.
                        renderablePanel1.Refresh();
                        manager.ChangeProperty(Math.Round(su.FrameCursor - layer.Position, ReferenceData.MinimumTimeDigit, MidpointRounding.ToEven));
                    }
                }
            }
        }

        /// <summary>
        /// Same snapshot as StartLayerRealtimeTransform, but for the single camera returned by
        /// GetActiveCamera at the cursor. If none is returned, the maps are reset and left empty,
        /// and later camera calls do nothing.
        /// </summary>
        public void StartCameraRealtimeTransform(string[] propertyName)
        {
            trPropertyName = propertyName;
            trProperty = new Dictionary<ILayerProperty, Dictionary<string, PropertyBase>>();
            trKeyFrame = new Dictionary<ILayerProperty, Dictionary<string, KeyFrame>>();

            ILayerProperty camera = (ILayerProperty)((IComposition)composition).GetActiveCamera(su.FrameCursor);

            if (camera != null)
            {
                trKeyFrame.Add(camera, new Dictionary<string, KeyFrame>());
                trProperty.Add(camera, new Dictionary<string, PropertyBase>());

                for (int j = 0; j < trPropertyName.Length; j++)
                {
                    IPropertyManager manager = Array.Find(camera.GetLayerMaterialManager(), (x) => trPropertyName[j].Equals(x.PropertyName));

                    if (manager != null)
                    {
                        if (manager.Count > 0)
                        {
                            int index = manager.IndexOf(Math.Round(su.FrameCursor - camera.Position,
                                ReferenceData.MinimumTimeDigit,
                                MidpointRounding.ToEven));

                            if (index > -1)
                            {
                                this.trKeyFrame[camera].Add(trPropertyName[j], manager[index]);
                                this.trProperty[camera].Add(trPropertyName[j], manager[index].Property.Copy());
                            }
                            else
                            {
                                this.trKeyFrame[camera].Add(trPropertyName[j], null);
                                this.trProperty[camera].Add(
                                    trPropertyName[j],
                                    manager.GetProperty(Math.Round(su.FrameCursor - camera.Position,
                                    ReferenceData.MinimumTimeDigit, MidpointRounding.ToEven)));
                            }
                        }
                        else
                        {
                            this.trProperty[camera].Add(trPropertyName[j], manager.DefaultProperty);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// The camera is looked up again at the current cursor, so it must be the same camera used
        /// at Start. Otherwise the trKeyFrame[camera] lookup has no entry. The branches mirror
        /// EndLayerRealtimeTransform.
        /// </summary>
        public void EndCameraRealtimeTransform()
        {
            ILayerProperty camera = (ILayerProperty)((IComposition)composition).GetActiveCamera(su.FrameCursor);

            if (camera != null)
            {
                for (int i = 0; i < trPropertyName.Length; i++)
                {
                    IPropertyManager manager = Array.Find(camera.GetLayerMaterialManager(),
                        (x) => trPropertyName[i].Equals(x.PropertyName));

                    if (manager != null)
                    {
                        if (manager.Count > 0)
                        {
                            if (trKeyFrame[camera][trPropertyName[i]] == null)
                            {
                                int index = manager.IndexOf(Math.Round(su.FrameCursor - camera.Position,
                                    ReferenceData.MinimumTimeDigit, MidpointRounding.ToEven));

                                if (index > -1)
                                {
                                    NiVE2.Utils.Action<KeyFrame, IPropertyManager> Undo =
                                        (x, m) =>
                                        {
                                            m.StartLoad();
                                            m.Remove(x);
                                            m.EndLoad();
                                        };
                                    NiVE2.Utils.Action<KeyFrame, IPropertyManager> Redo =
                                        (x, m) =>
                                        {
                                            m.StartLoad();
                                            m.Add(x);
                                            m.EndLoad();
                                        };
                                    this.OnHistoryRequest(this, new HistoryEventArgs(
                                        HistoryFactory.MakeDual(Undo, Redo,
                                            new object[] { manager[index], manager },
                                            new object[] { manager[index], manager }),
                                        HistoryMessage.AddKeyFrame));
                                }
                            }
                            else
                            {
                                int index = manager.IndexOf(trKeyFrame[camera][trPropertyName[i]].Time);

                                if (!trKeyFrame[camera][trPropertyName[i]].Property.Equals(manager[index].Property))
                                {
                                    NiVE2.Utils.Action<KeyFrame, IPropertyManager> Undo =
                                        (x, m) =>
                                        {
                                            m.StartLoad();
                                            m.Add(x);
                                            m.EndLoad();
                                        };
                                    this.OnHistoryRequest(this, new HistoryEventArgs(
                                        HistoryFactory.MakeSingle(Undo,
                                            new object[] { trKeyFrame[camera][trPropertyName[i]], manager },
                                            new object[] { manager[index], manager }),
                                        HistoryMessage.ChangeProperty));
                                }
                            }
                        }
                        else
                        {
                            if (!trProperty[camera][trPropertyName[i]].Equals(manager.DefaultProperty))
                            {
                                Action<PropertyBase> Undo =
                                    (x) => manager.DefaultProperty = x;
                                this.OnHistoryRequest(this, new HistoryEventArgs(
                                    HistoryFactory.MakeSingle(Undo, new object[] { trProperty[camera][trPropertyName[i]] },
                                        new object[] { manager.DefaultProperty }),
                                    HistoryMessage.ChangeProperty));
                            }
                        }
                        renderablePanel1.Refresh();
                        manager.ChangeProperty(Math.Round(su.FrameCursor - camera.Position,
                            ReferenceData.MinimumTimeDigit, MidpointRounding.ToEven));
                    }
                }
            }
        }

        /// <summary>
        /// Moves the "位置" property of each selected layer by a drag of mx, my, and only when "位置"
        /// was among the session's property names. In Current mode the base is the value at the
        /// unrounded cursor time, so repeated calls accumulate. Otherwise the base is a copy of the
        /// Start snapshot, so mx and my act as the total offset from the drag's start.
        /// </summary>
        public void MoveLayer(float mx, float my, PropertyChangeMode mode)
        {
            if (Array.Exists(trPropertyName, (x) => "位置".Equals(x)))
            {
                foreach (LayerControl lc in turnChangeablePanel1.GetSelected<LayerControl>())
                {
                    ILayerProperty layer = lc.Layer;
                    IPropertyManager manager = Array.Find(layer.GetLayerMaterialManager(), (x) => "位置".Equals(x.PropertyName));

                    if (manager != null)
                    {
                        VertexProperty property = null;

                        if (mode == PropertyChangeMode.Current)
                        {
                            property = (VertexProperty)manager.GetProperty(su.FrameCursor - layer.Position);
                        }
                        else
                        {
                            property = (VertexProperty)trProperty[layer]["位置"].Copy();
                        }

                        // The camera matrix is offset by its negated row-3 entries and then
                        // inverted. Unit X and Y vectors are passed through it to get world
                        // directions for horizontal and vertical drags.
                        Matrix4D cameraMatrix = composition.GetCameraMatrix(su.FrameCursor);
                        cameraMatrix.Translate(-cameraMatrix[3, 0], -cameraMatrix[3, 1], -cameraMatrix[3, 2]);
                        cameraMatrix.Invert();

                        Vertex x_axis = cameraMatrix.Transform(new Vertex(1, 0, 0));
                        Vertex y_axis = cameraMatrix.Transform(new Vertex(0, 1, 0));

                        // Normalizing keeps each unit of mx or my equal to one world unit along
                        // the axis. With an unrotated camera the axes are (1,0,0) and (0,1,0), so
                        // mx 5 and my -3 add (5,-3,0).
                        x_axis.Normalize();
                        y_axis.Normalize();

                        property.VertexValue = Vertex.Add(property.VertexValue,
                            Vertex.Add(Vertex.Multiple(y_axis, my), Vertex.Multiple(x_axis, mx)));

                        this.SetProperty(manager, property, layer);
                    }
                }

                // The change notification and repaint happen once after all selected layers are
                // updated, not once per layer.
                this.OnRealtimePropertyChange();
                renderablePanel1.Refresh();
            }
        }

        /// <summary>
        /// Each flag records whether that rotation name was requested at Start. The method acts
        /// only if at least one was.
        /// </summary>
        public void RotateLayer(float mx, float my, PropertyChangeMode mode)
        {
            bool xr_st = Array.Exists(trPropertyName, (x) => "X回転".Equals(x));
            bool yr_st = Array.Exists(trPropertyName, (x) => "Y回転".Equals(x));
            bool zr_st = Array.Exists(trPropertyName, (x) => "Z回転".Equals(x));

            if (xr_st || yr_st || zr_st)
            {
                foreach (LayerControl lc in turnChangeablePanel1.GetSelected<LayerControl>())
                {
                    ILayerProperty layer = lc.Layer;

                    // A layer with 3D enabled, while tswitch.Enable3D is also true, gets X and Y
                    // rotation: a vertical drag adds my to X and a horizontal drag subtracts mx
                    // from Y. Z is not changed in this branch even if requested.
                    if (layer.Enable3D && tswitch.Enable3D)
                    {
                        if (xr_st)
                        {
                            IPropertyManager manager = Array.Find(layer.GetLayerMaterialManager(), (x) => "X回転".Equals(x.PropertyName));

                            if (manager != null)
                            {
                                RadianProperty property = null;

                                if (mode == PropertyChangeMode.Current)
                                {
                                    property = (RadianProperty)manager.GetProperty(su.FrameCursor - layer.Position);
                                }
                                else
                                {
                                    property = (RadianProperty)trProperty[layer]["X回転"].Copy();
                                }

                                property.Angle += my;

                                this.SetProperty(manager, property, layer);
                            }
                        }

                        if (yr_st)
                        {
                            IPropertyManager manager = Array.Find(layer.GetLayerMaterialManager(), (x) => "Y回転".Equals(x.PropertyName));

                            if (manager != null)
                            {
                                RadianProperty property = null;

                                if (mode == PropertyChangeMode.Current)
                                {
                                    property = (RadianProperty)manager.GetProperty(su.FrameCursor - layer.Position);
                                }
                                else
                                {
                                    property = (RadianProperty)trProperty[layer]["Y回転"].Copy();
                                }

                                property.Angle -= mx;

                                this.SetProperty(manager, property, layer);
                            }
                        }
                    }
                    else if (zr_st)
                    {
                        IPropertyManager manager = Array.Find(layer.GetLayerMaterialManager(), (x) => "Z回転".Equals(x.PropertyName));

                        if (manager != null)
                        {
                            RadianProperty property = null;

                            if (mode == PropertyChangeMode.Current)
                            {
                                property = (RadianProperty)manager.GetProperty(su.FrameCursor - layer.Position);
                            }
                            else
                            {
                                property = (RadianProperty)trProperty[layer]["Z回転"].Copy();
                            }

                            property.Angle -= mx;

                            this.SetProperty(manager, property, layer);
                        }
                    }
                }

                this.OnRealtimePropertyChange();
                renderablePanel1.Refresh();
            }
        }

        /// <summary>
        /// Changes only the "Z回転" angle, for 2D and 3D layers alike, by subtracting mx; my is
        /// ignored.
        /// </summary>
        public void RotateZLayer(float mx, float my, PropertyChangeMode mode)
        {
            if (Array.Exists(trPropertyName, (x) => "Z回転".Equals(x)))
            {
                foreach (LayerControl lc in turnChangeablePanel1.GetSelected<LayerControl>())
                {
                    ILayerProperty layer = lc.Layer;
                    IPropertyManager manager = Array.Find(layer.GetLayerMaterialManager(), (x) => "Z回転".Equals(x.PropertyName));

                    if (manager != null)
                    {
                        RadianProperty property = null;

                        if (mode == PropertyChangeMode.Current)
                        {
                            property = (RadianProperty)manager.GetProperty(su.FrameCursor - layer.Position);
                        }
                        else
                        {
                            property = (RadianProperty)trProperty[layer]["Z回転"].Copy();
                        }

                        property.Angle -= mx;

                        this.SetProperty(manager, property, layer);
                    }
                }

                this.OnRealtimePropertyChange();
                renderablePanel1.Refresh();
            }
        }

        /// <summary>
        /// Adds (mx, my, 0) to the "スケール" vertex, so the third component never changes; e.g. a base
        /// of (100,100,100) with mx 5 and my -5 becomes (105,95,100).
        /// </summary>
        public void ScaleLayer(float mx, float my, PropertyChangeMode mode)
        {
            if (Array.Exists(trPropertyName, (x) => "スケール".Equals(x)))
            {
                foreach (LayerControl lc in turnChangeablePanel1.GetSelected<LayerControl>())
                {
                    ILayerProperty layer = lc.Layer;
                    IPropertyManager manager = Array.Find(layer.GetLayerMaterialManager(), (x) => "スケール".Equals(x.PropertyName));

                    if (manager != null)
                    {
                        VertexProperty property = null;

                        if (mode == PropertyChangeMode.Current)
                        {
                            property = (VertexProperty)manager.GetProperty(su.FrameCursor - layer.Position);
                        } else {
                            property = (VertexProperty)trProperty[layer]["スケール"].Copy();
                        }

                        property.VertexValue = Vertex.Add(property.VertexValue, new Vertex(mx, my, 0));

                        this.SetProperty(manager, property, layer);
                    }
                }

                this.OnRealtimePropertyChange();
                renderablePanel1.Refresh();
            }
        }

        /// <summary>
        /// Orbits the active camera's "位置" around its "目標点" at the cursor. It runs only when "位置"
        /// was requested at Start and acts only if both managers exist. The target is read at the
        /// current cursor on every call and is never written.
        /// </summary>
        public void MoveCameraOrbit(float mx, float my, PropertyChangeMode mode)
        {
            if (Array.Exists(trPropertyName, (x) => "位置".Equals(x)))
            {
                ILayerProperty camera = (ILayerProperty)((IComposition)composition).GetActiveCamera(su.FrameCursor);
                
                if (camera != null)
                {
                    IPropertyManager position = Array.Find(camera.GetLayerMaterialManager(), (x) => "位置".Equals(x.PropertyName));
                    IPropertyManager target = Array.Find(camera.GetLayerMaterialManager(), (x) => "目標点".Equals(x.PropertyName));

                    if (position != null && target != null)
                    {
                        VertexProperty cameraPosition = null;
                        VertexProperty cameraTarget = (VertexProperty)target.GetProperty(su.FrameCursor - camera.Position);

                        if (mode == PropertyChangeMode.Current)
                        {
                            cameraPosition = (VertexProperty)position.GetProperty(su.FrameCursor - camera.Position);
                        }
                        else
                        {
                            cameraPosition = (VertexProperty)trProperty[camera]["位置"].Copy();
                        }

                        // The matrix moves the target to the origin, rotates by -my and mx, then
                        // moves back, so the position turns about the target and its distance to
                        // it stays the same.
                        Matrix4D cameraMatrix = new Matrix4D();
                        Vertex lookAt = cameraTarget.VertexValue;
                        cameraMatrix.Translate(-lookAt.X, -lookAt.Y, -lookAt.Z);
                        cameraMatrix.Rotate(-my, mx, 0, true);
                        cameraMatrix.Translate(lookAt.X, lookAt.Y, lookAt.Z);

                        cameraPosition.VertexValue = cameraMatrix.Transform(cameraPosition.VertexValue);

                        this.SetProperty(position, cameraPosition, camera);
                    }

                    // The notification and repaint run whenever a camera exists, even if one of
                    // the two managers was missing and nothing changed.
                    this.OnRealtimePropertyChange();
                    renderablePanel1.Refresh();
                }
            }
        }

        #endregion
    }
}
