/*
 * Handlers for events raised by the timeline's LayerControl rows: five on/off switches, parent
 * assignment, row height, selection, and moving a layer in time. Each editing handler first
 * applies the change to the sender alone or, when the sender is selected, to every selected row.
 * It then raises OnHistoryRequest with an entry built by HistoryFactory. Most entries find layers
 * again by item code through GetCollection(composition.ItemCode), falling back to the
 * composition's own layers when that returns null. The two time-move handlers keep the layer
 * objects themselves.
 */
using NiVE2.Core;
using NiVE2.Plugin.Interface;
using NiVE2.Utils;
using NiVE2.Utils.History;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace NiVE2
{
	partial class LayerCollection : UserControl, IRenderableControl
	{
		#region レイヤー編集

		/// <summary>
		/// Flips motion blur using the sender's current state as the source of truth. Example: the
		/// sender is off and another selected row is on; both become on, and history stores the
		/// prior values [false, true] so each row can be restored individually. The first argument
		/// set carries per-layer prior values for ChangeMotionBlur; the second carries the single
		/// new value applied to every code.
		/// </summary>
		void layer_EnableMotionBlurChange(object sender, EventArgs e)
		{
			var control = (LayerControl)sender;
			var value = !control.EnableMotionBlur;
			if (control.Selected)
			{
				// The sender is itself selected here, so it is included in this array and gets the
				// same value as the rest.
				var controls = turnChangeablePanel1.GetSelected<LayerControl>();
				var itemCode = new int[controls.Length];
				var preValue = new bool[controls.Length];
				for (int i = 0; i < controls.Length; i++)
				{
					preValue[i] = controls[i].EnableMotionBlur;
					itemCode[i] = controls[i].Layer.ItemCode;
					controls[i].EnableMotionBlur = value;
				}
				// Item codes are stored rather than controls, so each replay looks the layer up
				// again in whatever collection is current for this composition.
				OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(new Utils.Action<bool[], int[]>(ChangeMotionBlur), new Utils.Action<bool, int[]>((bool en, int[] code) =>
				{
					var collection = GetCollection(composition.ItemCode);
					if (collection != null)
					{
						for (int i = 0; i < code.Length; i++) collection.FindLayer(code[i]).EnableMotionBlur = en;
					}
					else
					{
						// With no collection from GetCollection, the switch is written on the
						// composition's layer objects instead of through a LayerControl.
						for (int i = 0; i < code.Length; i++) composition.FindLayer(code[i]).EnableMotionBlur = en;
					}
				}), new object[] { preValue, itemCode }, new object[] { value, itemCode }), HistoryMessage.ChangeLayerSwitch));
			}
			else
			{
				// Unselected sender: only this row changes. MakeSingle gets one delegate used with
				// both argument sets; before is always the opposite of value.
				var before = control.EnableMotionBlur;
				control.EnableMotionBlur = value;
				OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(new Utils.Action<bool, int>((en, c) =>
				{
					var collection = GetCollection(composition.ItemCode);
					if (collection != null) collection.FindLayer(c).EnableMotionBlur = en;
					else composition.FindLayer(c).EnableMotionBlur = en;
				}), new object[] { before, control.Layer.ItemCode }, new object[] { value, control.Layer.ItemCode }), HistoryMessage.ChangeLayerSwitch));
			}
		}

		/// <summary>
		/// Same pattern as the motion blur toggle, applied to the high rendering quality switch,
		/// with ChangeEnableHighRenderingQuality receiving the per-layer prior values.
		/// </summary>
		void layer_EnableHighRenderingQualityChange(object sender, EventArgs e)
		{
			var control = (LayerControl)sender;
			var value = !control.EnableHighRenderingQuality;
			if (control.Selected)
			{
				var controls = turnChangeablePanel1.GetSelected<LayerControl>();
				var itemCode = new int[controls.Length];
				var preValue = new bool[controls.Length];
				for (int i = 0; i < controls.Length; i++)
				{
					preValue[i] = controls[i].EnableHighRenderingQuality;
					itemCode[i] = controls[i].Layer.ItemCode;
					controls[i].EnableHighRenderingQuality = value;
				}
				OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(new Utils.Action<bool[], int[]>(ChangeEnableHighRenderingQuality), new Utils.Action<bool, int[]>((bool en, int[] code) =>
				{
					var collection = GetCollection(composition.ItemCode);
					if (collection != null)
					{
						for (int i = 0; i < code.Length; i++) collection.FindLayer(code[i]).EnableHighRenderingQuality = en;
					}
					else
					{
						for (int i = 0; i < code.Length; i++) composition.FindLayer(code[i]).EnableHighRenderingQuality = en;
					}
				}), new object[] { preValue, itemCode }, new object[] { value, itemCode }), HistoryMessage.ChangeLayerSwitch));
			}
			else
			{
				var before = control.EnableHighRenderingQuality;
				control.EnableHighRenderingQuality = value;
				OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(new Utils.Action<bool, int>((en, c) =>
				{
					var collection = GetCollection(composition.ItemCode);
					if (collection != null) collection.FindLayer(c).EnableHighRenderingQuality = en;
					else composition.FindLayer(c).EnableHighRenderingQuality = en;
				}), new object[] { before, control.Layer.ItemCode }, new object[] { value, control.Layer.ItemCode }), HistoryMessage.ChangeLayerSwitch));
			}
		}

		/// <summary>
		/// Same pattern as the motion blur toggle for the effect switch, with ChangeEnableEffect
		/// receiving the per-layer prior values.
		/// </summary>
		void layer_EnableEffectChange(object sender, EventArgs e)
		{
			var control = (LayerControl)sender;
			var value = !control.EnableEffect;
			if (control.Selected)
			{
				var controls = turnChangeablePanel1.GetSelected<LayerControl>();
				var itemCode = new int[controls.Length];
				var preValue = new bool[controls.Length];
				for (int i = 0; i < controls.Length; i++)
				{
					preValue[i] = controls[i].EnableEffect;
					itemCode[i] = controls[i].Layer.ItemCode;
					controls[i].EnableEffect = value;
				}
				OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(new Utils.Action<bool[], int[]>(ChangeEnableEffect), new Utils.Action<bool, int[]>((bool en, int[] code) =>
				{
					var collection = GetCollection(composition.ItemCode);
					if (collection != null)
					{
						for (int i = 0; i < code.Length; i++) collection.FindLayer(code[i]).EnableEffect = en;
					}
					else
					{
						for (int i = 0; i < code.Length; i++) composition.FindLayer(code[i]).EnableEffect = en;
					}
				}), new object[] { preValue, itemCode }, new object[] { value, itemCode }), HistoryMessage.ChangeLayerSwitch));
			}
			else
			{
				var before = control.EnableEffect;
				control.EnableEffect = value;
				OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(new Utils.Action<bool, int>((en, c) =>
				{
					var collection = GetCollection(composition.ItemCode);
					if (collection != null) collection.FindLayer(c).EnableEffect = en;
					else composition.FindLayer(c).EnableEffect = en;
				}), new object[] { before, control.Layer.ItemCode }, new object[] { value, control.Layer.ItemCode }), HistoryMessage.ChangeLayerSwitch));
			}
		}

		/// <summary>
		/// Same pattern as the motion blur toggle for the audio switch, with ChangeEnableAudio
		/// receiving the per-layer prior values.
		/// </summary>
		void layer_EnableAudioChange(object sender, EventArgs e)
		{
			var control = (LayerControl)sender;
			var value = !control.EnableAudio;
			if (control.Selected)
			{
				var controls = turnChangeablePanel1.GetSelected<LayerControl>();
				var itemCode = new int[controls.Length];
				var preValue = new bool[controls.Length];
				for (int i = 0; i < controls.Length; i++)
				{
					preValue[i] = controls[i].EnableAudio;
					itemCode[i] = controls[i].Layer.ItemCode;
					controls[i].EnableAudio = value;
				}
				OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(new Utils.Action<bool[], int[]>(ChangeEnableAudio), new Utils.Action<bool, int[]>((bool en, int[] code) =>
				{
					var collection = GetCollection(composition.ItemCode);
					if (collection != null)
					{
						for (int i = 0; i < code.Length; i++) collection.FindLayer(code[i]).EnableAudio = en;
					}
					else
					{
						for (int i = 0; i < code.Length; i++) composition.FindLayer(code[i]).EnableAudio = en;
					}
				}), new object[] { preValue, itemCode }, new object[] { value, itemCode }), HistoryMessage.ChangeLayerSwitch));
			}
			else
			{
				var before = control.EnableAudio;
				control.EnableAudio = value;
				OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(new Utils.Action<bool, int>((en, c) =>
				{
					var collection = GetCollection(composition.ItemCode);
					if (collection != null) collection.FindLayer(c).EnableAudio = en;
					else composition.FindLayer(c).EnableAudio = en;
				}), new object[] { before, control.Layer.ItemCode }, new object[] { value, control.Layer.ItemCode }), HistoryMessage.ChangeLayerSwitch));
			}
		}

		/// <summary>
		/// Same pattern as the motion blur toggle for the 3D switch, with ChangeEnable3D receiving
		/// the per-layer prior values.
		/// </summary>
		void layer_Enable3DChange(object sender, EventArgs e)
		{
			var control = (LayerControl)sender;
			var value = !control.Enable3D;
			if (control.Selected)
			{
				var controls = turnChangeablePanel1.GetSelected<LayerControl>();
				var itemCode = new int[controls.Length];
				var preValue = new bool[controls.Length];
				for (int i = 0; i < controls.Length; i++)
				{
					preValue[i] = controls[i].Enable3D;
					itemCode[i] = controls[i].Layer.ItemCode;
					controls[i].Enable3D = value;
				}
				OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(new Utils.Action<bool[], int[]>(ChangeEnable3D), new Utils.Action<bool, int[]>((bool en, int[] code) =>
				{
					var collection = GetCollection(composition.ItemCode);
					if (collection != null)
					{
						for (int i = 0; i < code.Length; i++) collection.FindLayer(code[i]).Enable3D = en;
					}
					else
					{
						for (int i = 0; i < code.Length; i++) composition.FindLayer(code[i]).Enable3D = en;
					}
				}), new object[] { preValue, itemCode }, new object[] { value, itemCode }), HistoryMessage.ChangeLayerSwitch));
			}
			else
			{
				var before = control.Enable3D;
				control.Enable3D = value;
				OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(new Utils.Action<bool, int>((en, c) =>
				{
					var collection = GetCollection(composition.ItemCode);
					if (collection != null) collection.FindLayer(c).Enable3D = en;
					else composition.FindLayer(c).Enable3D = en;
				}), new object[] { before, control.Layer.ItemCode }, new object[] { value, control.Layer.ItemCode }), HistoryMessage.ChangeLayerSwitch));
			}
		}

		/// <summary>
		/// Restacks every row below the resized one so rows stay contiguous. Example: the resized
		/// row has Top 40 and Height 60, so the next row moves to 100. The row after that goes to
		/// 100 plus that row's height, and so on.
		/// </summary>
		void layer_HeightChanged(object sender, EventArgs e)
		{
			var control = (LayerControl)sender;
			control.Refresh();
			// The layer array order is what the rows follow; control.Turn is used as the index of
			// the resized row within it.
			var layers = composition.GetLayerProperty();
			var pos = control.Top + control.Height;
			for (int j = control.Turn + 1; j < layers.Length; j++)
			{
				// Here controls is the class's layer-to-control map, not a local array as in the
				// other handlers.
				controls[layers[j]].Top = pos;
				pos += controls[layers[j]].Height;
			}
			// Panel width is recomputed from the control width minus the split position, the
			// vertical scrollbar and one pixel before the scroll range is refreshed.
			renderablePanel1.Width = Width - split - vScrollBar1.Width - 1;
			RefreshScrollBarValue();
			renderablePanel1.Refresh();
		}

		void layer_RealtimePropertyChange(object sender, EventArgs e)
		{
			OnRealtimePropertyChange();
		}

		/// <summary>
		/// Assigns a new parent layer (null means no parent) to the sender or to every selected
		/// row.
		/// </summary>
		void layer_ParentLayerChange(object sender, HaveValueEventArgs<ILayerProperty> e)
		{
			var control = (LayerControl)sender;
			var value = e.Value;
			var cursor = -1d;
			// Holding Ctrl passes -1 to SetParentSetTime instead of the current frame cursor.
			if (!KeyState.DownCtrl())
			{
				cursor = su.FrameCursor;
			}
			if (control.Selected)
			{
				// flag becomes true if any selected row's parent differed from the target. A row
				// that fails CheckParent still counts toward it but keeps its old parent.
				var flag = false;
				var controls = turnChangeablePanel1.GetSelected<LayerControl>();
				var itemCode = new int[controls.Length];
				var before = new ILayerProperty[controls.Length];
				var setTime = new double[controls.Length];
				var property = new ReadOnlyDictionary<string, PropertyBase>[controls.Length];
				for (int i = 0; i < controls.Length; i++)
				{
					itemCode[i] = controls[i].Layer.ItemCode;
					before[i] = controls[i].ParentLayer;
					// The prior parent, its set time and its property dictionary are all saved so
					// the restore delegate can hand back the exact earlier state through the
					// two-argument SetParentSetTime.
					setTime[i] = controls[i].Layer.ParentMatrixSetTime;
					property[i] = controls[i].Layer.ParentProperty;
					flag = flag || before[i] != value;
					if (controls[i].ParentLayer != value)
					{
						// A parent is applied only when clearing it or when value.CheckParent
						// accepts this layer.
						if (value == null || value.CheckParent(controls[i].Layer))
						{
							controls[i].ParentLayer = value;
							controls[i].Layer.SetParentSetTime(cursor);
						}
					}
				}
				if (flag)
				{
					// The first delegate restores each saved parent, walking the codes from last
					// to first. It skips layers already at the saved parent and passes the saved
					// set time and properties back.
					OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(new Utils.Action<ILayerProperty[], int[], double[], ReadOnlyDictionary<string, PropertyBase>[]>((ILayerProperty[] value2, int[] c, double[] parentSetTime, ReadOnlyDictionary<string, PropertyBase>[] parentProperty) =>
					{
						var collection = GetCollection(composition.ItemCode);
						if (collection != null)
						{
							for (int i = c.Length - 1; i > -1; i--)
							{
								var l = collection.FindLayer(c[i]);
								if (l.ParentLayer != value2[i])
								{
									l.ParentLayer = value2[i];
									l.Layer.SetParentSetTime(parentSetTime[i], parentProperty[i]);
								}
							}
						}
						else
						{
							for (int i = c.Length - 1; i > -1; i--)
							{
								var l = composition.FindLayer(c[i]);
								// No LayerControl is available in this branch, so the layer's
								// Parent and SetParentSetTime are used directly.
								if (l.Parent != value2[i])
								{
									l.Parent = value2[i];
									l.SetParentSetTime(parentSetTime[i], parentProperty[i]);
								}
							}
						}
					}), new Utils.Action<ILayerProperty, int[], double>((ILayerProperty value2, int[] c, double parentSetTime) =>
					{
						var collection = GetCollection(composition.ItemCode);
						if (collection != null)
						{
							for (int i = 0; i < c.Length; i++)
							{
								var l = collection.FindLayer(c[i]);
								if (l.ParentLayer != value2)
								{
									if (value2 == null || value2.CheckParent(l.Layer))
									{
										l.ParentLayer = value2;
										l.Layer.SetParentSetTime(parentSetTime);
									}
								}
							}
						}
						else
						{
							for (int i = 0; i < c.Length; i++)
							{
								var l = composition.FindLayer(c[i]);
								if (l.Parent != value2)
								{
									if (value2 == null || value2.CheckParent(l))
									{
										l.Parent = value2;
										l.SetParentSetTime(parentSetTime);
									}
								}
							}
						}
					}), new object[] { before, itemCode, setTime, property }, new object[] { value, itemCode, cursor }), HistoryMessage.ChangeParentLayer));
				}
			}
			else if (control.ParentLayer != value)
			{
				if (value == null || value.CheckParent(control.Layer))
				{
					var before = control.ParentLayer;
					var setTime = control.Layer.ParentMatrixSetTime;
					// The after-state records ParentProperty as read after
					// SetParentSetTime(cursor), so replaying it restores the dictionary the change
					// produced.
					var property = control.Layer.ParentProperty;
					control.ParentLayer = value;
					control.Layer.SetParentSetTime(cursor);
					OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(new Utils.Action<ILayerProperty, int, double, ReadOnlyDictionary<string, PropertyBase>>((ILayerProperty value2, int c, double parentSetTime, ReadOnlyDictionary<string, PropertyBase> parentProperty) =>
					{
						var collection = GetCollection(composition.ItemCode);
						if (collection != null) collection.FindLayer(c).ParentLayer = value2;
						else composition.FindLayer(c).Parent = value2;
						// Whichever branch set the parent, the set time is always written through
						// the composition's layer object.
						composition.FindLayer(c).SetParentSetTime(parentSetTime, parentProperty);
					}), new object[] { before, control.Layer.ItemCode, setTime, property }, new object[] { value, control.Layer.ItemCode, cursor, control.Layer.ParentProperty }), HistoryMessage.ChangeParentLayer));
				}
			}
		}

		void layer_SelectPropertyChange(object sender, EventArgs e)
		{
			// Clicking a property row selects only the sender and drops any other selection.
			turnChangeablePanel1.SelectOne((ITurnChangeableControl)sender);
		}

		void layer_SelectLayerChange(object sender, EventArgs e)
		{
			if (sender != null)
			{
				// Ctrl and Shift state are passed through so the panel can add to or extend the
				// selection instead of replacing it.
				turnChangeablePanel1.SelectChange((ITurnChangeableControl)sender, KeyState.DownCtrl(), KeyState.DownShift());
			}
		}

		/// <summary>
		/// Slips layers by e.Value through ILayerProperty.MoveSlip. History stores the measured
		/// change in Position rather than e.Value, because Position may move by a different amount
		/// or not at all.
		/// </summary>
		void layer_MoveSlip(object sender, HaveValueEventArgs<double> e)
		{
			var control = (LayerControl)sender;
			var value = e.Value;
			if (control.Selected)
			{
				var flag = false;
				var controls = turnChangeablePanel1.GetSelected<LayerControl>();
				var rightHistoryMapping = new KeyValuePair<ILayerProperty, double>[controls.Length];
				var leftHistoryMapping = new KeyValuePair<ILayerProperty, double>[controls.Length];
				for (int i = 0; i < controls.Length; i++)
				{
					var temp = controls[i].Layer.Position;
					controls[i].Layer.MoveSlip(value);
					// Example: Position goes from 2.0 to 2.5, so the right mapping holds -0.5 and
					// the left mapping +0.5. Replay calls MoveSlip with the delta, so it is
					// relative, not absolute.
					rightHistoryMapping[i] = new KeyValuePair<ILayerProperty, double>(controls[i].Layer, temp - controls[i].Layer.Position);
					leftHistoryMapping[i] = new KeyValuePair<ILayerProperty, double>(controls[i].Layer, controls[i].Layer.Position - temp);
					if (temp != controls[i].Layer.Position)
						flag = true;
				}
				// If no selected layer's Position changed, no history entry is made, but the panel
				// is still refreshed.
				if (flag)
					OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(new System.Action<KeyValuePair<ILayerProperty, double>[]>((KeyValuePair<ILayerProperty, double>[] value2) =>
					{
						for (int i = 0; i < value2.Length; i++)
						{
							value2[i].Key.MoveSlip(value2[i].Value);
						}
						var collection = GetCollection(composition.ItemCode);
						if (collection != null) collection.RenderablePanel.Refresh();
					}), new object[] { rightHistoryMapping }, new object[] { leftHistoryMapping }), HistoryMessage.MoveLayerTime));
				renderablePanel1.Refresh();
			}
			else
			{
				var temp = control.Layer.Position;
				control.Layer.MoveSlip(value);
				if (temp != control.Layer.Position)
					OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(new Utils.Action<ILayerProperty, double>((layer, time) =>
					{
						layer.MoveSlip(time);
						var collection = GetCollection(composition.ItemCode);
						if (collection != null)
						{
							// Only the moved row's area is invalidated, and Update repaints it at
							// once instead of waiting for the next paint cycle.
							collection.RenderablePanel.Invalidate(control);
							collection.RenderablePanel.Update();
						}
					}), new object[] { control.Layer, temp - control.Layer.Position }, new object[] { control.Layer, control.Layer.Position - temp }), HistoryMessage.MoveLayerTime));
				renderablePanel1.Invalidate(control);
				renderablePanel1.Update();
			}
		}

		/// <summary>
		/// Moves layers in time by e.Value, snapping the result. A zero offset returns without
		/// changes or history.
		/// </summary>
		void layer_MovePosition(object sender, HaveValueEventArgs<double> e)
		{
			var control = (LayerControl)sender;
			var value = e.Value;
			if (value != 0)
			{
				if (control.Selected)
				{
					var flag = false;
					var controls = turnChangeablePanel1.GetSelected<LayerControl>();
					var rightHistoryMapping = new KeyValuePair<ILayerProperty, double>[controls.Length];
					var leftHistoryMapping = new KeyValuePair<ILayerProperty, double>[controls.Length];
					for (int i = 0; i < controls.Length; i++)
					{
						rightHistoryMapping[i] = new KeyValuePair<ILayerProperty, double>(controls[i].Layer, controls[i].Layer.Position);
						// The new time is snapped to the nearest whole multiple of
						// su.FramePerSecond, rounded to MinimumTimeDigit digits, then offset by
						// MinimumTime. Example: step 0.04, Position 1.0 and value 0.05 give 1.05 /
						// 0.04 = 26.25, which rounds to 26 and gives 1.04 before the MinimumTime
						// offset. The inner Math.Round rounds halves to even.
						controls[i].Layer.Position = Math.Round((((int)Math.Round((controls[i].Layer.Position + value) / su.FramePerSecond)) * su.FramePerSecond), ReferenceData.MinimumTimeDigit, MidpointRounding.ToEven) - ReferenceData.MinimumTime;
						leftHistoryMapping[i] = new KeyValuePair<ILayerProperty, double>(controls[i].Layer, controls[i].Layer.Position);
						// Unlike the slip handler, history here keeps absolute positions: the
						// right mapping holds the old time, the left mapping the new one.
						if (rightHistoryMapping[i].Value != leftHistoryMapping[i].Value)
							flag = true;
					}
					if (flag)
						OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(new System.Action<KeyValuePair<ILayerProperty, double>[]>((KeyValuePair<ILayerProperty, double>[] value2) =>
						{
							for (int i = 0; i < value2.Length; i++)
							{
								value2[i].Key.Position = value2[i].Value;
							}
							var collection = GetCollection(composition.ItemCode);
							if (collection != null) collection.RenderablePanel.Refresh();
						}), new object[] { rightHistoryMapping }, new object[] { leftHistoryMapping }), HistoryMessage.MoveLayerTime));
					renderablePanel1.Refresh();
				}
				else
				{
					var temp = control.Layer.Position;
					// Same snapping as the multi-row branch, applied to the sender only.
					control.Layer.Position = Math.Round((((int)Math.Round((control.Layer.Position + value) / su.FramePerSecond)) * su.FramePerSecond), ReferenceData.MinimumTimeDigit, MidpointRounding.ToEven) - ReferenceData.MinimumTime;
					if (temp != control.Layer.Position)
						OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(new Utils.Action<ILayerProperty, double>((layer, time) =>
						{
							// Replay assigns the stored absolute time directly, so it does not
							// depend on the position at replay time.
							layer.Position = time;
							var collection = GetCollection(composition.ItemCode);
							if (collection != null)
							{
								collection.RenderablePanel.Invalidate(control);
								collection.RenderablePanel.Update();
							}
						}), new object[] { control.Layer, temp }, new object[] { control.Layer, control.Layer.Position }), HistoryMessage.MoveLayerTime));
					renderablePanel1.Invalidate(control);
					renderablePanel1.Update();
				}
			}
		}

		#endregion
	}
}
