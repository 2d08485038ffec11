/*
 * Exposes the automation-facing interface (ILayer, IEffect, IComposition) on top of the class's
 * internal property types. Most methods cast their arguments to ILayerProperty, IEffectProperty or
 * ICompositionProperty and forward them to the array-based overloads, sometimes after a value
 * check. Keyframe removal and the layer-adding methods change the model themselves and then build
 * an undo/redo pair with HistoryFactory.MakeDual, which they raise through OnHistoryRequest.
 * Getters read the project's composition list and the static Project plugin tables, and the load
 * methods only raise request hooks and return whatever those hooks return.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using NiVE2.CodeDom.Automation;

using NiVE2.Core;
using NiVE2.Core.Input;
using NiVE2.Plugin;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Utils;
using NiVE2.Utils;
using NiVE2.Utils.Undo;
using NiVE2.Utils.History;

namespace NiVE2
{
	partial class AutomationManager : IAutomationManager
	{
		#region RemoveKeyFrame
		/// <summary>
		/// Looks through the layer's input material managers first and then its layer material
		/// managers. Only the first keyframe found at the rounded time under a matching name is
		/// removed. If nothing matches, nothing changes and no history is raised.
		/// </summary>
		public void RemoveKeyFrame(ILayerProperty layer, string propertyName, double time)
		{
			IPropertyManager[] idata = layer.GetInputMaterialManager();
			// Rounds the time to ReferenceData.MinimumTimeDigit places with banker's rounding so
			// that IndexOf compares at the same precision as stored keyframes. For example, if
			// that digit were 3, 2.50049 would become 2.5.
			time = Math.Round(time, ReferenceData.MinimumTimeDigit, MidpointRounding.ToEven);
			for (int i = 0; i < idata.Length; i++)
			{
				// Addable managers are never searched. propertyName is the receiver of Equals, so
				// a null name throws rather than matching nothing.
				if (!(idata[i] is IAddablePropertyManager) && propertyName.Equals(idata[i].PropertyName))
				{
					int index = idata[i].IndexOf(time);
					if (index > -1)
					{
						// The KeyFrame object is taken before removal so the undo delegate can put
						// that same instance back.
						KeyFrame frame = idata[i][index];
						// The removal is wrapped in StartLoad/EndLoad, the same bracket that both
						// history delegates use around their own Add and Remove calls.
						idata[i].StartLoad();
						idata[i].Remove(time);
						idata[i].EndLoad();
						// Undo delegate: re-adds the captured frame to the manager. The redo
						// delegate below removes it again by key.Time. Both directions receive the
						// same {manager, frame} argument pair.
						Utils.Action<IPropertyManager, KeyFrame> del = (pm, key) =>
						{
							pm.StartLoad();
							pm.Add(key);
							pm.EndLoad();
						};
						Utils.Action<IPropertyManager, KeyFrame> ndel = (pm, key) =>
						{
							pm.StartLoad();
							pm.Remove(key.Time);
							pm.EndLoad();
						};
						IUndoData data = HistoryFactory.MakeDual(
							del, ndel, new object[] { idata[i], frame },
							new object[] { idata[i], frame }
							);
						// Sender is this, so the history entry is not tied to a specific
						// composition here, unlike AddLayer.
						OnHistoryRequest(this, new HistoryEventArgs(data, HistoryMessage.RemoveKeyFrame));
						// Returning here ends the search, so a name that appears in both manager
						// sets loses only the input-side keyframe.
						return;
					}
				}
			}

			// Fallback search over the layer material managers. It reuses the already rounded time
			// and follows the same remove-then-record steps.
			idata = layer.GetLayerMaterialManager();
			for (int i = 0; i < idata.Length; i++)
			{
				if (!(idata[i] is IAddablePropertyManager) && propertyName.Equals(idata[i].PropertyName))
				{
					int index = idata[i].IndexOf(time);
					if (index > -1)
					{
						KeyFrame frame = idata[i][index];
						idata[i].StartLoad();
						idata[i].Remove(time);
						idata[i].EndLoad();
						Utils.Action<IPropertyManager, KeyFrame> del = (pm, key) =>
						{
							pm.StartLoad();
							pm.Add(key);
							pm.EndLoad();
						};
						Utils.Action<IPropertyManager, KeyFrame> ndel = (pm, key) =>
						{
							pm.StartLoad();
							pm.Remove(key.Time);
							pm.EndLoad();
						};
						IUndoData data = HistoryFactory.MakeDual(
							del, ndel, new object[] { idata[i], frame },
							new object[] { idata[i], frame }
							);
						OnHistoryRequest(this, new HistoryEventArgs(data, HistoryMessage.RemoveKeyFrame));
						return;
					}
				}
			}
		}
		/// <summary>
		/// Effect counterpart of the layer overload: only the effect's own property managers are
		/// searched, with the same rounding, skip rule and single-removal return.
		/// </summary>
		public void RemoveKeyFrame(IEffectProperty effect, string propertyName, double time)
		{
			IPropertyManager[] idata = effect.GetPropertyManager();
			time = Math.Round(time, ReferenceData.MinimumTimeDigit, MidpointRounding.ToEven);
			for (int i = 0; i < idata.Length; i++)
			{
				if (!(idata[i] is IAddablePropertyManager) && propertyName.Equals(idata[i].PropertyName))
				{
					int index = idata[i].IndexOf(time);
					if (index > -1)
					{
						KeyFrame frame = idata[i][index];
						idata[i].StartLoad();
						idata[i].Remove(time);
						idata[i].EndLoad();
						Utils.Action<IPropertyManager, KeyFrame> del = (pm, key) =>
						{
							pm.StartLoad();
							pm.Add(key);
							pm.EndLoad();
						};
						Utils.Action<IPropertyManager, KeyFrame> ndel = (pm, key) =>
						{
							pm.StartLoad();
							pm.Remove(key.Time);
							pm.EndLoad();
						};
						IUndoData data = HistoryFactory.MakeDual(
							del, ndel, new object[] { idata[i], frame },
							new object[] { idata[i], frame }
							);
						OnHistoryRequest(this, new HistoryEventArgs(data, HistoryMessage.RemoveKeyFrame));
						return;
					}
				}
			}
		}
		/// <summary>
		/// Chooses the interpolation type for a new keyframe. It inherits the type of the nearest
		/// keyframe strictly before time. If there is none, it picks from the property's supported
		/// flags in the order Linear, then UserDefined, then None. For example, flags
		/// Linear|UserDefined give Linear, and UserDefined alone gives UserDefined.
		/// </summary>
		private KeyFrame MakeKeyFrame(IPropertyManager manager, PropertyBase property, double time)
		{
			PropertyInterpolationType type = PropertyInterpolationType.None;
			// The strict < test means an existing keyframe at exactly this time is ignored, so
			// only earlier keys decide the type.
			KeyFrame last = manager.FindLast(x => x.Time < time);
			if (last == null)
			{
				PropertyInterpolationType sit = property.SupportInterpolationType;
				if ((sit & PropertyInterpolationType.Linear) == PropertyInterpolationType.Linear)
					type = PropertyInterpolationType.Linear;
				else if ((sit & PropertyInterpolationType.UserDefined) == PropertyInterpolationType.UserDefined)
					type = PropertyInterpolationType.UserDefined;
				else
					type = PropertyInterpolationType.None;
			}
			else
			{
				type = last.Type;
			}
			return new KeyFrame(time, property, type);
		}
		#endregion
		#region ChangeEnable
		/// <summary>
		/// The single-layer switch overloads forward only when the current value differs from the
		/// requested one. The array overloads forward every layer without that check.
		/// </summary>
		public void ChangeEnableVideo(ILayer layer, bool enable)
		{
			if (layer.EnableVideo != enable)
				ChangeEnableVideo(new ILayerProperty[] { (ILayerProperty)layer }, enable);
		}
		public void ChangeEnableVideo(ILayer[] layer, bool enable)
		{
			ChangeEnableVideo(ToILayerProperty(layer), enable);
		}
		public void ChangeEnableAudio(ILayer layer, bool enable)
		{
			if (layer.EnableAudio != enable)
				ChangeEnableAudio(new ILayerProperty[] { (ILayerProperty)layer }, enable);
		}
		public void ChangeEnableAudio(ILayer[] layer, bool enable)
		{
			ChangeEnableAudio(ToILayerProperty(layer), enable);
		}
		/// <summary>
		/// Shy is read from ILayerProperty rather than ILayer, so the cast happens before the
		/// comparison here.
		/// </summary>
		public void ChangeEnableShy(ILayer layer, bool enable)
		{
			ILayerProperty item = (ILayerProperty)layer;
			if (item.Shy != enable)
				ChangeEnableShy(new ILayerProperty[] { item }, enable);
		}
		public void ChangeEnableShy(ILayer[] layer, bool enable)
		{
			ChangeEnableShy(ToILayerProperty(layer), enable);
		}
		public void ChangeEnableHighRenderingQuality(ILayer layer, bool enable)
		{
			if (layer.EnableHighRenderingQuality != enable)
				ChangeEnableHighRenderingQuality(new ILayerProperty[] { (ILayerProperty)layer }, enable);
		}
		public void ChangeEnableHighRenderingQuality(ILayer[] layer, bool enable)
		{
			ChangeEnableHighRenderingQuality(ToILayerProperty(layer), enable);
		}
		public void ChangeEnableEffect(ILayer layer, bool enable)
		{
			if (layer.EnableEffect != enable)
				ChangeEnableEffect(new ILayerProperty[] { (ILayerProperty)layer }, enable);
		}
		public void ChangeEnableEffect(ILayer[] layer, bool enable)
		{
			ChangeEnableEffect(ToILayerProperty(layer), enable);
		}
		public void ChangeEnableMotionBlur(ILayer layer, bool enable)
		{
			if (layer.EnableMotionBlur != enable)
				ChangeEnableMotionBlur(new ILayerProperty[] { (ILayerProperty)layer }, enable);
		}
		public void ChangeEnableMotionBlur(ILayer[] layer, bool enable)
		{
			ChangeEnableMotionBlur(ToILayerProperty(layer), enable);
		}
		public void ChangeEnable3D(ILayer layer, bool enable)
		{
			if (layer.Enable3D != enable)
				ChangeEnable3D(new ILayerProperty[] { (ILayerProperty)layer }, enable);
		}
		public void ChangeEnable3D(ILayer[] layer, bool enable)
		{
			ChangeEnable3D(ToILayerProperty(layer), enable);
		}
		/// <summary>
		/// A layer with no video cannot keep FrameBlendMode.None; it is turned into BlendFromBack
		/// first. So a None request on such a layer that is already BlendFromBack forwards nothing.
		/// </summary>
		public void ChangeFrameBlendMode(ILayer layer, FrameBlendMode blendMode)
		{
			if(!layer.HaveVideo && blendMode == FrameBlendMode.None)
				blendMode = FrameBlendMode.BlendFromBack;
			if (layer.FrameBlendMode != blendMode)
				ChangeFrameBlendMode(new ILayerProperty[] { (ILayerProperty)layer }, blendMode);
		}
		public void ChangeFrameBlendMode(ILayer[] layer, FrameBlendMode blendMode)
		{
			ChangeFrameBlendMode(ToILayerProperty(layer), blendMode);
		}
		/// <summary>
		/// Effect enable switch follows the same compare-then-forward rule as the layer switches.
		/// </summary>
		public void ChangeEnableEffect(IEffect effect, bool enable)
		{
			if(effect.EnableEffect!=enable)
				ChangeEnableEffect(new IEffectProperty[] { (IEffectProperty)effect }, enable);
		}
		public void ChangeEnableEffect(IEffect[] effect, bool enable)
		{
			ChangeEnableEffect(ToIEffectProperty(effect), enable);
		}
		#endregion
		#region Change
		/// <summary>
		/// Name, duration and composition-setting changes are pure cast-and-forward calls, with no
		/// comparison against the current value.
		/// </summary>
		public void ChangeLayerName(ILayer layer, string name)
		{
			ChangeLayerName((ILayerProperty)layer, name);
		}
		public void ChangeEffectName(IEffect effect, string name)
		{
			ChangeEffectName((IEffectProperty)effect, name);
		}
		public void ChangeDuration(ILayer layer, double time, bool reverse)
		{
			ChangeDuration((ILayerProperty)layer, time, reverse);
		}
		/// <summary>
		/// Time, in-point and out-point changes always forward, even when the value is unchanged,
		/// and wrap a single layer into a one-element array.
		/// </summary>
		public void ChangeLayerTime(ILayer layer, double time)
		{
			ChangeLayerTime(new ILayerProperty[] { (ILayerProperty)layer }, time);
		}
		public void ChangeLayerTime(ILayer[] layer, double time)
		{
			ChangeLayerTime(ToILayerProperty(layer), time);
		}
		public void ChangeInPoint(ILayer layer, double time)
		{
			ChangeInPoint(new ILayerProperty[] { (ILayerProperty)layer }, time);
		}
		public void ChangeInPoint(ILayer[] layer, double time)
		{
			ChangeInPoint(ToILayerProperty(layer), time);
		}
		public void ChangeOutPoint(ILayer layer, double time)
		{
			ChangeOutPoint(new ILayerProperty[] { (ILayerProperty)layer }, time);
		}
		public void ChangeOutPoint(ILayer[] layer, double time)
		{
			ChangeOutPoint(ToILayerProperty(layer), time);
		}
		public void ChangeCompositionSetting(IComposition composition, CompositionSetting setting)
		{
			ChangeCompositionSetting((ICompositionProperty)composition, setting);
		}
		/// <summary>
		/// Without a time argument, -1 is passed as setTime. Both branches cast the layer, but the
		/// parent is cast only when it is non-null.
		/// </summary>
		public void ChangeParent(ILayer layer, ILayer newParent)
		{
			if (newParent != null)
				ChangeParent(new ILayerProperty[] {(ILayerProperty)layer}, (ILayerProperty)newParent, -1);
			else
				ChangeParent(new ILayerProperty[] { (ILayerProperty)layer }, null, -1);
		}
		public void ChangeParent(ILayer[] layer, ILayer newParent)
		{
			if (newParent != null)
				ChangeParent(ToILayerProperty(layer), (ILayerProperty)newParent, -1);
			else
				ChangeParent(ToILayerProperty(layer), null, -1);
		}
		/// <summary>
		/// When newParent is null, the supplied setTime is dropped and -1 is passed instead, so
		/// clearing a parent never carries a time.
		/// </summary>
		public void ChangeParent(ILayer layer, ILayer newParent, double setTime)
		{
			if (newParent != null)
				ChangeParent(new ILayerProperty[] { (ILayerProperty)layer }, (ILayerProperty)newParent, setTime);
			else
				ChangeParent(new ILayerProperty[] { (ILayerProperty)layer }, null, -1);
		}
		public void ChangeParent(ILayer[] layer, ILayer newParent, double setTime)
		{
			if (newParent != null)
				ChangeParent(ToILayerProperty(layer), (ILayerProperty)newParent, setTime);
			else
				ChangeParent(ToILayerProperty(layer), null, -1);
		}
		/// <summary>
		/// The composition switches and resolution rate always forward, with no check against the
		/// current state.
		/// </summary>
		public void ChangeShyCompositionSwitch(IComposition composition, bool enable)
		{
			ChangeShyCompositionSwitch(new ICompositionProperty[] { (ICompositionProperty)composition }, enable);
		}
		public void ChangeShyCompositionSwitch(IComposition[] composition, bool enable)
		{
			ChangeShyCompositionSwitch(ToICompositionProperty(composition), enable);
		}
		public void ChangeFrameBlendCompositionSwitch(IComposition composition, bool enable)
		{
			ChangeFrameBlendCompositionSwitch(new ICompositionProperty[] { (ICompositionProperty)composition }, enable);
		}
		public void ChangeFrameBlendCompositionSwitch(IComposition[] composition, bool enable)
		{
			ChangeFrameBlendCompositionSwitch(ToICompositionProperty(composition), enable);
		}
		public void ChangeMotionBlurCompositionSwitch(IComposition composition, bool enable)
		{
			ChangeMotionBlurCompositionSwitch(new ICompositionProperty[] { (ICompositionProperty)composition }, enable);
		}
		public void ChangeMotionBlurCompositionSwitch(IComposition[] composition, bool enable)
		{
			ChangeMotionBlurCompositionSwitch(ToICompositionProperty(composition), enable);
		}
		public void ChangeResolutionRate(IComposition composition, ResolutionRateMode mode)
		{
			ChangeResolutionRate(new ICompositionProperty[] { (ICompositionProperty)composition }, mode);
		}
		public void ChangeResolutionRate(IComposition[] composition, ResolutionRateMode mode)
		{
			ChangeResolutionRate(ToICompositionProperty(composition), mode);
		}
		#endregion
		#region Get
		/// <summary>
		/// Builds a new IComposition array on every call by casting each project composition. An
		/// empty project yields an empty array.
		/// </summary>
		public IComposition[] GetComposition()
		{
			ICompositionProperty[] comps = project.GetComposition();
			IComposition[] result = new IComposition[comps.Length];
			for (int i = 0; i < comps.Length; i++)
				result[i] = (IComposition)comps[i];
			return result;
		}
		public InputChild[] GetInputChild()
		{
			return OnGetInputChildRequest();
		}
		/// <summary>
		/// Returns the Project plugin table itself, without copying it into a new dictionary.
		/// </summary>
		public ReadOnlyDictionary<string, Type> GetAllRendererPlugin()
		{
			return Project.RendererPlugin;
		}
		/// <summary>
		/// Matches the display PluginName in RendererInfo, then uses that entry's key to index
		/// RendererPlugin, so both tables must share keys. The first match wins, no match returns
		/// null, and a null pluginName throws.
		/// </summary>
		public Type GetRendererPlugin(string pluginName)
		{
			foreach (KeyValuePair<string, RendererInfoData> a in Project.RendererInfo)
			{
				if (pluginName.Equals(a.Value.PluginName))
					return Project.RendererPlugin[a.Key];
			}
			return null;
		}
		public ReadOnlyDictionary<string, Type> GetAllInputPlugin()
		{
			return Project.InputPlugin;
		}
		/// <summary>
		/// Same lookup as the renderer version, across InputInfo and InputPlugin.
		/// </summary>
		public Type GetInputPlugin(string pluginName)
		{
			foreach (KeyValuePair<string, PluginInfoData> a in Project.InputInfo)
			{
				if (pluginName.Equals(a.Value.PluginName))
					return Project.InputPlugin[a.Key];
			}
			return null;
		}
		public ReadOnlyDictionary<string, Type> GetAllEffectPlugin()
		{
			return Project.EffectPlugin;
		}
		/// <summary>
		/// Same lookup as the renderer version, across EffectInfo and EffectPlugin.
		/// </summary>
		public Type GetEffectPlugin(string pluginName)
		{
			foreach (KeyValuePair<string, EffectInfoData> a in Project.EffectInfo)
			{
				if (pluginName.Equals(a.Value.PluginName))
					return Project.EffectPlugin[a.Key];
			}
			return null;
		}
		#endregion
		#region Load
		/// <summary>
		/// The load and create methods do no work here; the result and any error handling come from
		/// whoever handles the request hook.
		/// </summary>
		public InputChild[] LoadFile(string itemDirectory, Type plugin, string[] file)
		{
			return OnLoadFileRequest(itemDirectory, plugin, file);
		}
		public InputChild[] NewColorImage(string itemDirectory, Color color, Size size)
		{
			return OnNewColorImageRequest(itemDirectory, color, size);
		}
		public InputChild[] NewComposition(string itemDirectory, CompositionSetting setting)
		{
			return OnNewCompositionRequest(itemDirectory, setting);
		}
		#endregion
		#region Add
		/// <summary>
		/// Adds a layer only after three gates pass: the input's parent must be found among the
		/// project's loaded inputs by file name and type, OnInputRemoveCheck must return false, and
		/// the composition must return a non-null layer. Each failure shows a modal error box and
		/// returns null. A null input throws when input.Parent is read.
		/// </summary>
		public ILayer AddLayer(IComposition composition, InputChild input, string sourceName)
		{
			if (project.Input.FindInputBase(input.Parent.FileName, input.Parent.GetType()) != null)
			{
				if (!OnInputRemoveCheck(input))
				{
					ICompositionProperty comp = (ICompositionProperty)composition;
					ILayerProperty newLayer = comp.AddLayer(input, sourceName);
					if (newLayer != null)
					{
						// The layer collection cache for this composition's ItemCode is rebuilt
						// after the add. Both history delegates rebuild it as well, so the cache
						// follows undo and redo.
						LayerCollection.RefreshCollection(comp.ItemCode);
						IComposition _composition = composition;
						// Undo removes the layer and redo re-adds the same layer object, so
						// references held by callers stay valid across undo and redo.
						Utils.Action<ICompositionProperty, ILayerProperty> del = (c, l) =>
						{
							c.RemoveLayer(l);
							LayerCollection.RefreshCollection(c.ItemCode);
						};
						Utils.Action<ICompositionProperty, ILayerProperty> ndel = (c, l) =>
						{
							c.AddLayer(l);
							LayerCollection.RefreshCollection(c.ItemCode);
						};
						IUndoData data = HistoryFactory.MakeDual(
							del,
							ndel,
							new object[] { comp, newLayer },
							new object[] { comp, newLayer }
							);
						// Unlike the other add methods, the composition is passed as the history
						// sender.
						OnHistoryRequest(_composition, new HistoryEventArgs(data, HistoryMessage.AddLayer));
						return (ILayer)newLayer;
					}
					else
					{
						// A null result for a composition input is reported as adding a
						// composition to itself or one that is already nested; any other input
						// gets a generic add-failure message.
						if (input is CompositionInput)
							MessageBox.Show("自分自身を追加することは出来ません。そうでない場合、既にネストされています", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
						else
							MessageBox.Show("アイテムの追加に失敗しました", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return null;
					}
				}
				else
				{
					// Reached when OnInputRemoveCheck reports the input as removed.
					MessageBox.Show("指定された入力は削除されています", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return null;
				}
			}
			else
			{
				MessageBox.Show("指定された入力は読み込まれていません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return null;
			}
		}
		/// <summary>
		/// Text, shape, camera and null-object layers need no input checks. The new layer is
		/// refreshed and recorded at once, and history is raised with this as sender.
		/// </summary>
		public ILayer AddText(IComposition composition)
		{
			ICompositionProperty comp = (ICompositionProperty)composition;
			ILayerProperty newLayer = comp.AddText();
			LayerCollection.RefreshCollection(comp.ItemCode);
			Utils.Action<ICompositionProperty, ILayerProperty> del = (c, l) =>
			{ 
				c.RemoveLayer(l);
				LayerCollection.RefreshCollection(c.ItemCode);
			};
			Utils.Action<ICompositionProperty, ILayerProperty> ndel = (c, l) =>
			{
				c.AddLayer(l);
				LayerCollection.RefreshCollection(c.ItemCode);
			};
			IUndoData data = HistoryFactory.MakeDual(
				del,
				ndel,
				new object[] { comp, newLayer },
				new object[] { comp, newLayer }
				);
			OnHistoryRequest(this, new HistoryEventArgs(data, HistoryMessage.AddLayer));
			return (ILayer)newLayer;
		}
		/// <summary>
		/// Same add, refresh and record sequence as AddText, using the composition's shape factory.
		/// </summary>
		public ILayer AddShape(IComposition composition)
		{
			ICompositionProperty comp = (ICompositionProperty)composition;
			ILayerProperty newLayer = comp.AddShape();
			LayerCollection.RefreshCollection(comp.ItemCode);
			Utils.Action<ICompositionProperty, ILayerProperty> del = (c, l) =>
			{ 
				c.RemoveLayer(l);
				LayerCollection.RefreshCollection(c.ItemCode);
			};
			Utils.Action<ICompositionProperty, ILayerProperty> ndel = (c, l) =>
			{
				c.AddLayer(l);
				LayerCollection.RefreshCollection(c.ItemCode);
			};
			IUndoData data = HistoryFactory.MakeDual(
				del,
				ndel,
				new object[] { comp, newLayer },
				new object[] { comp, newLayer }
				);
			OnHistoryRequest(this, new HistoryEventArgs(data, HistoryMessage.AddLayer));
			return (ILayer)newLayer;
		}
		/// <summary>
		/// Same add, refresh and record sequence as AddText, using the composition's camera
		/// factory.
		/// </summary>
		public ILayer AddCamera(IComposition composition)
		{
			ICompositionProperty comp = (ICompositionProperty)composition;
			ILayerProperty newLayer = comp.AddCamera();
			LayerCollection.RefreshCollection(comp.ItemCode);
			Utils.Action<ICompositionProperty, ILayerProperty> del = (c, l) =>
			{ 
				c.RemoveLayer(l);
				LayerCollection.RefreshCollection(c.ItemCode);
			};
			Utils.Action<ICompositionProperty, ILayerProperty> ndel = (c, l) =>
			{
				c.AddLayer(l);
				LayerCollection.RefreshCollection(c.ItemCode);
			};
			IUndoData data = HistoryFactory.MakeDual(
				del,
				ndel,
				new object[] { comp, newLayer },
				new object[] { comp, newLayer }
				);
			OnHistoryRequest(this, new HistoryEventArgs(data, HistoryMessage.AddLayer));
			return (ILayer)newLayer;
		}
		/// <summary>
		/// Same add, refresh and record sequence as AddText, using the composition's null-object
		/// factory.
		/// </summary>
		public ILayer AddNullObject(IComposition composition)
		{
			ICompositionProperty comp = (ICompositionProperty)composition;
			ILayerProperty newLayer = comp.AddNullObject();
			LayerCollection.RefreshCollection(comp.ItemCode);
			Utils.Action<ICompositionProperty, ILayerProperty> del = (c, l) =>
			{ 
				c.RemoveLayer(l);
				LayerCollection.RefreshCollection(c.ItemCode);
			};
			Utils.Action<ICompositionProperty, ILayerProperty> ndel = (c, l) =>
			{
				c.AddLayer(l);
				LayerCollection.RefreshCollection(c.ItemCode);
			};
			IUndoData data = HistoryFactory.MakeDual(
				del,
				ndel,
				new object[] { comp, newLayer },
				new object[] { comp, newLayer }
				);
			OnHistoryRequest(this, new HistoryEventArgs(data, HistoryMessage.AddLayer));
			return (ILayer)newLayer;
		}
		#endregion
	}
}
