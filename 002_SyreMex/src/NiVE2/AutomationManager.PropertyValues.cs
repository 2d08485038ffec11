/*
 * Reads and edits the values of named properties on layers and effects, and records each edit as
 * an undoable history step. Each method finds property managers by comparing PropertyName,
 * skipping IAddablePropertyManager instances everywhere except the second loop of the layer
 * FindKeyFrame. Layer overloads search the input-material managers before the layer-material
 * managers, so the input list wins on a shared name. Each change is wrapped in StartLoad and
 * EndLoad on the manager, then reported through OnHistoryRequest with a HistoryFactory entry whose
 * delegates repeat the same wrapped change on the manager given in their argument arrays.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NiVE2.CodeDom.Automation;
using NiVE2.Core;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Utils;
using NiVE2.Utils;
using NiVE2.Utils.History;
using NiVE2.Drawing;

namespace NiVE2
{
	internal partial class AutomationManager : IAutomationManager
	{
		/// <summary>
		/// Turns keyframing on or off for the named effect property. A manager counts as on when it
		/// holds any keyframe, and it is touched only when that state differs from enable, so
		/// repeating a call with the same value does nothing. The loop does not stop at a match, so
		/// every non-addable manager with that name is switched.
		/// </summary>
		public void ChangeMakeKeyFrame(IEffectProperty effect, string propertyName, bool enable)
		{
			IPropertyManager[] propManagers = effect.GetPropertyManager();

			for (int i = 0; i < propManagers.Length; i++)
			{
				if (propManagers[i] is IAddablePropertyManager) continue;

				// Relational operators bind tighter than equality, so this reads (Count > 0) !=
				// enable; for example Count 0 with enable true gives false != true, and a first
				// keyframe is added.
				if (propertyName.Equals(propManagers[i].PropertyName) && propManagers[i].Count > 0 != enable)
				{
					if (enable)
					{
						// The first keyframe takes the current DefaultProperty at time 0, so
						// switching keyframing on starts from the value in use until now.
						KeyFrame key=this.MakeKeyFrame(propManagers[i], propManagers[i].DefaultProperty, 0);
						propManagers[i].StartLoad();
						propManagers[i].Add(key);
						propManagers[i].EndLoad();

						// The first delegate and its arguments take the step back by removing the
						// same key object, and the second adds it again; both get the manager and
						// key captured in the arrays, not the loop variable.
						var remove = new Utils.Action<IPropertyManager, KeyFrame>(
							delegate(IPropertyManager pm, KeyFrame k)
							{
								pm.StartLoad();
								pm.Remove(k);
								pm.EndLoad();
							});
						var add = new Utils.Action<IPropertyManager, KeyFrame>(
							delegate(IPropertyManager pm, KeyFrame k)
							{
								pm.StartLoad();
								pm.Add(k);
								pm.EndLoad();
							});

						OnHistoryRequest(this, new HistoryEventArgs(
							HistoryFactory.MakeDual(remove, add, new object[] { propManagers[i], key }, new object[] { propManagers[i], key }),
							HistoryMessage.AddKeyFrame));
					}
					else
					{
						// The keyframes are read before ClearKeyFrame so the history entry can put
						// the whole set back.
						KeyFrame[] keys = propManagers[i].GetKeyFrames();
						propManagers[i].StartLoad();
						propManagers[i].ClearKeyFrame();
						propManagers[i].EndLoad();

						// Here @do restores the saved array and undo clears it; MakeDual receives
						// them in that order, matching the other calls in this class where the
						// first delegate and argument array return to the state before the change.
						var @do = new Utils.Action<IPropertyManager, KeyFrame[]>(
							delegate(IPropertyManager pm, KeyFrame[] k)
							{
								pm.StartLoad();
								pm.SetKeyFrames(k);
								pm.EndLoad();
							});
						var undo = new Action<IPropertyManager>(
							delegate(IPropertyManager pm)
							{
								pm.StartLoad();
								pm.ClearKeyFrame();
								pm.EndLoad();
							});

						OnHistoryRequest(this, new HistoryEventArgs(
							HistoryFactory.MakeDual(@do, undo, new object[] { propManagers[i], keys }, new object[] { propManagers[i] }),
							HistoryMessage.RemoveKeyFrame));
					}
				}
			}
		}

		/// <summary>
		/// レイヤに付与されているプロパティ(入力,配置)のプロパティを返します.存在しないキーフレームの場合はコピーを返します.
		/// </summary>
		/// <param name="layer">対象のレイヤ</param>
		/// <param name="propertyName">取得するプロパティの名前</param>
		/// <param name="time">時間</param>
		/// <returns>時間に存在するプロパティのコピー</returns>
		public PropertyBase GetProperty(ILayerProperty layer, string propertyName, double time)
		{
			// Input-material managers are searched first; the layer-material list is read only if
			// none of them has the name.
			IPropertyManager[] propManagers = layer.GetInputMaterialManager();
			// Rounds to ReferenceData.MinimumTimeDigit decimal places with ties going to the even
			// digit, as Math.Round does with ToEven, e.g. 0.125 rounded to two places gives 0.12;
			// the lookup below uses only the rounded time.
			time = Math.Round(time, ReferenceData.MinimumTimeDigit, MidpointRounding.ToEven);

			for (int i = 0; i < propManagers.Length; i++)
			{
				if (propManagers[i] is IAddablePropertyManager) continue;

				if (propertyName.Equals(propManagers[i].PropertyName))
				{
					// The first matching manager decides the result, whatever its GetProperty
					// returns for that time.
					return propManagers[i].GetProperty(time);
				}
			}

			propManagers = layer.GetLayerMaterialManager();

			for (int i = 0; i < propManagers.Length; i++)
			{
				if (propManagers[i] is IAddablePropertyManager) continue;

				if (propertyName.Equals(propManagers[i].PropertyName))
				{
					return propManagers[i].GetProperty(time);
				}
			}

			// Null means no non-addable manager in either list carries the name.
			return null;
		}

		/// <summary>
		/// エフェクトに付与されているプロパティのプロパティを返します.存在しないキーフレームの場合はコピーを返します.
		/// </summary>
		/// <param name="effect">対象のエフェクト</param>
		/// <param name="propertyName">取得するプロパティの名前</param>
		/// <param name="time">時間</param>
		/// <returns>時間に存在するプロパティのコピー</returns>
		public PropertyBase GetProperty(IEffectProperty effect, string propertyName, double time)
		{
			IPropertyManager[] propManagers = effect.GetPropertyManager();
			// The same rounding as the layer overload, so both overloads look up identical times
			// for the same input.
			time = Math.Round(time, ReferenceData.MinimumTimeDigit, MidpointRounding.ToEven);

			for (int i = 0; i < propManagers.Length; i++)
			{
				if (propManagers[i] is IAddablePropertyManager) continue;

				if (propertyName.Equals(propManagers[i].PropertyName))
				{
					return propManagers[i].GetProperty(time);
				}
			}

			// Null when no non-addable manager of the effect carries the name.
			return null;
		}

		/// <summary>
		/// レイヤに付与されているプロパティ(入力,配置のみ)にプロパティを設定します.存在しないキーフレームの場合は生成します.
		/// </summary>
		/// <param name="layer">対象のレイヤ</param>
		/// <param name="property">設定するプロパティのコピー</param>
		/// <param name="time">時間</param>
		public void SetProperty(ILayerProperty layer, PropertyBase property, double time)
		{
			IPropertyManager[] propManagers = layer.GetInputMaterialManager();
			// The name is read from the caller's object; only the copy made next is handed to the
			// managers below.
			string propertyName = property.PropertyName;
			property = property.Copy();
			time = Math.Round(time, ReferenceData.MinimumTimeDigit, MidpointRounding.ToEven);

			for (int i = 0; i < propManagers.Length; i++)
			{
				if (propManagers[i] is IAddablePropertyManager) continue;

				if (propertyName.Equals(propManagers[i].PropertyName))
				{
					// With keyframes present the value goes into a keyframe at the rounded time;
					// with none, time is ignored and the default value is changed instead.
					if (propManagers[i].Count > 0)
					{
						var add = default(Utils.Action<IPropertyManager, KeyFrame>);
						{
							// Any index below 0 means no keyframe sits at this time, which selects
							// the add branch.
							var index = propManagers[i].IndexOf(time);
							var keyFrame = this.MakeKeyFrame(propManagers[i], property, time);

							//値があれば置き換える
							if (index > -1)
							{
								var oldKeyFrame = propManagers[i][index];
								propManagers[i].StartLoad();
								// Writing into the existing slot replaces the key without changing
								// the keyframe count.
								propManagers[i][index] = keyFrame;
								propManagers[i].EndLoad();

								if (add == null)
									add = new Utils.Action<IPropertyManager, KeyFrame>(
										delegate(IPropertyManager pm, KeyFrame key)
										{
											pm.StartLoad();
											// The slot is found again by keyFrame.Time each time
											// the history entry runs, rather than by the index
											// captured now, and the key given as argument is
											// written there.
											pm[pm.IndexOf(keyFrame.Time)] = key;
											pm.EndLoad();
										});

								// MakeSingle gets one delegate and two argument arrays: the old
								// keyframe to go back, the new one to go forward.
								OnHistoryRequest(this, new HistoryEventArgs(
									HistoryFactory.MakeSingle(add, new object[] { propManagers[i], oldKeyFrame }, new object[] { propManagers[i], keyFrame }),
									HistoryMessage.ChangeProperty));
							}
							//格納されてなければ追加してリスト化
							else
							{
								propManagers[i].StartLoad();
								propManagers[i].Add(keyFrame);
								propManagers[i].EndLoad();

								// For an added key, going back removes that same key object and
								// going forward adds it again.
								var undo = new Utils.Action<IPropertyManager, KeyFrame>(
									delegate(IPropertyManager pm, KeyFrame key)
									{
										pm.StartLoad();
										pm.Remove(key);
										pm.EndLoad();
									});
								var @do = new Utils.Action<IPropertyManager, KeyFrame>(
									delegate(IPropertyManager pm, KeyFrame key)
									{
										pm.StartLoad();
										pm.Add(key);
										pm.EndLoad();
									});

								OnHistoryRequest(this, new HistoryEventArgs(
									HistoryFactory.MakeDual(undo, @do, new object[] { propManagers[i], keyFrame }, new object[] { propManagers[i], keyFrame }),
									HistoryMessage.AddKeyFrame));
							}
						}

						// Returns after the first matching manager with keyframes, so the
						// layer-material list is not searched.
						return;
					}
					else
					{
						// The current default is kept for the history entry before it is replaced.
						PropertyBase oldProp = propManagers[i].DefaultProperty;
						// PasteProperty runs on the current default with a further copy, and its
						// result replaces property; only a non-null result is applied, recorded
						// and followed by a return, otherwise the search carries on.
						property = oldProp.PasteProperty(property.Copy());

						if (property != null)
						{
							propManagers[i].StartLoad();
							propManagers[i].DefaultProperty = property;
							propManagers[i].EndLoad();

							// One delegate serves both directions, called with oldProp to go back
							// and with the pasted value to go forward.
							var add = new Utils.Action<IPropertyManager, PropertyBase>(
								delegate(IPropertyManager pm, PropertyBase p)
								{
									pm.StartLoad();
									pm.DefaultProperty = p;
									pm.EndLoad();
								});

							OnHistoryRequest(this, new HistoryEventArgs(
								HistoryFactory.MakeSingle(add, new object[] { propManagers[i], oldProp }, new object[] { propManagers[i], property }),
								HistoryMessage.ChangeProperty));

							return;
						}
					}
				}
			}

			// Reached only when no input-material manager took the value; the layer-material
			// managers are then handled the same way.
			propManagers = layer.GetLayerMaterialManager();

			for (int i = 0; i < propManagers.Length; i++)
			{
				if (propManagers[i] is IAddablePropertyManager) continue;

				if (propertyName.Equals(propManagers[i].PropertyName))
				{
					if (propManagers[i].Count > 0)
					{
						var add = default(Utils.Action<IPropertyManager, KeyFrame>);
						{
							var index = propManagers[i].IndexOf(time);
							var keyFrame = this.MakeKeyFrame(propManagers[i], property, time);

							//値があれば置き換える
							if (index > -1)
							{
								var oldKeyFrame = propManagers[i][index];
								propManagers[i].StartLoad();
								propManagers[i][index] = keyFrame;
								propManagers[i].EndLoad();

								if (add == null)
									add = new Utils.Action<IPropertyManager, KeyFrame>(
										delegate(IPropertyManager pm, KeyFrame key)
										{
											pm.StartLoad();
											pm[pm.IndexOf(keyFrame.Time)] = key;
											pm.EndLoad();
										});

								OnHistoryRequest(this, new HistoryEventArgs(
									HistoryFactory.MakeSingle(add, new object[] { propManagers[i], oldKeyFrame }, new object[] { propManagers[i], keyFrame }),
									HistoryMessage.ChangeProperty));
							}
							//格納されてなければ追加してリスト化
							else
							{
								propManagers[i].StartLoad();
								propManagers[i].Add(keyFrame);
								propManagers[i].EndLoad();

								var undo = new Utils.Action<IPropertyManager, KeyFrame>(
									delegate(IPropertyManager pm, KeyFrame key)
									{
										pm.StartLoad();
										pm.Remove(key);
										pm.EndLoad();
									});
								var @do = new Utils.Action<IPropertyManager, KeyFrame>(
									delegate(IPropertyManager pm, KeyFrame key)
									{
										pm.StartLoad();
										pm.Add(key);
										pm.EndLoad();
									});

								OnHistoryRequest(this, new HistoryEventArgs(
									HistoryFactory.MakeDual(undo, @do, new object[] { propManagers[i], keyFrame }, new object[] { propManagers[i], keyFrame }),
									HistoryMessage.AddKeyFrame));
							}
						}

						return;
					}
					else
					{
						PropertyBase oldProp = propManagers[i].DefaultProperty;
						property = oldProp.PasteProperty(property.Copy());

						if (property != null)
						{
							propManagers[i].StartLoad();
							propManagers[i].DefaultProperty = property;
							propManagers[i].EndLoad();

							var add = new Utils.Action<IPropertyManager, PropertyBase>(
								delegate(IPropertyManager pm, PropertyBase p)
								{
									pm.StartLoad();
									pm.DefaultProperty = p;
									pm.EndLoad();
								});

							OnHistoryRequest(this, new HistoryEventArgs(
								HistoryFactory.MakeSingle(add, new object[] { propManagers[i], oldProp }, new object[] { propManagers[i], property }),
								HistoryMessage.ChangeProperty));

							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// エフェクトに付与されているプロパティにプロパティを設定します.存在しないキーフレームの場合は生成します.
		/// </summary>
		/// <param name="effect">対象のエフェクト</param>
		/// <param name="property">設定するプロパティのコピー</param>
		/// <param name="time">時間</param>
		public void SetProperty(IEffectProperty effect, PropertyBase property, double time)
		{
			IPropertyManager[] propManagers = effect.GetPropertyManager();
			string propertyName = property.PropertyName;
			property = property.Copy();
			time = Math.Round(time, ReferenceData.MinimumTimeDigit, MidpointRounding.ToEven);

			for (int i = 0; i < propManagers.Length; i++)
			{
				if (propManagers[i] is IAddablePropertyManager) continue;

				// Unlike the layer overload no return follows a match, so every non-addable
				// manager with this name is updated.
				if (propertyName.Equals(propManagers[i].PropertyName))
				{
					if (propManagers[i].Count > 0)
					{
						var add = default(Utils.Action<IPropertyManager, KeyFrame>);
						{
							// Any index below 0 means no key exists at the rounded time, so a new
							// key is added rather than replaced.
							var index = propManagers[i].IndexOf(time);
							var keyFrame = this.MakeKeyFrame(propManagers[i], property, time);

							//値があれば置き換える
							if (index > -1)
							{
								var oldKeyFrame = propManagers[i][index];
								propManagers[i].StartLoad();
								propManagers[i][index] = keyFrame;
								propManagers[i].EndLoad();

								if (add == null)
									add = new Utils.Action<IPropertyManager, KeyFrame>(
										delegate(IPropertyManager pm, KeyFrame key)
										{
											pm.StartLoad();
											// Looks up the slot by the new key's Time at each run,
											// not by the index captured now.
											pm[pm.IndexOf(keyFrame.Time)] = key;
											pm.EndLoad();
										});

								OnHistoryRequest(this, new HistoryEventArgs(
									HistoryFactory.MakeSingle(add, new object[] { propManagers[i], oldKeyFrame }, new object[] { propManagers[i], keyFrame }),
									HistoryMessage.ChangeProperty));
							}
							//格納されてなければ追加してリスト化
							else
							{
								propManagers[i].StartLoad();
								propManagers[i].Add(keyFrame);
								propManagers[i].EndLoad();

								var undo = new Utils.Action<IPropertyManager, KeyFrame>(
									delegate(IPropertyManager pm, KeyFrame key)
									{
										pm.StartLoad();
										pm.Remove(key);
										pm.EndLoad();
									});
								var @do = new Utils.Action<IPropertyManager, KeyFrame>(
									delegate(IPropertyManager pm, KeyFrame key)
									{
										pm.StartLoad();
										pm.Add(key);
										pm.EndLoad();
									});

								OnHistoryRequest(this, new HistoryEventArgs(
									HistoryFactory.MakeDual(undo, @do, new object[] { propManagers[i], keyFrame }, new object[] { propManagers[i], keyFrame }),
									HistoryMessage.AddKeyFrame));
							}
						}
					}
					else
					{
						PropertyBase oldProp = propManagers[i].DefaultProperty;
						// property is overwritten by the paste result, so any later manager with
						// the same name in this loop receives that result rather than the original
						// copy.
						property = oldProp.PasteProperty(property.Copy());

						if (property != null)
						{
							propManagers[i].StartLoad();
							propManagers[i].DefaultProperty = property;
							propManagers[i].EndLoad();

							var add = new Utils.Action<IPropertyManager, PropertyBase>(
								delegate(IPropertyManager pm, PropertyBase p)
								{
									pm.StartLoad();
									pm.DefaultProperty = p;
									pm.EndLoad();
								});

							OnHistoryRequest(this, new HistoryEventArgs(
								HistoryFactory.MakeSingle(add, new object[] { propManagers[i], oldProp }, new object[] { propManagers[i], property }),
								HistoryMessage.ChangeProperty));
						}
					}
				}
			}
		}

		/// <summary>
		/// メソッドと一致するキーフレームを返します.存在しないキーフレームの場合はnullを返します.
		/// </summary>
		/// <param name="layer">検索するレイヤ</param>
		/// <param name="propertyName">検索するプロパティの名前</param>
		/// <param name="match">キーフレームを検索するメソッド</param>
		/// <returns>一致するキーフレーム</returns>
		public KeyFrame FindKeyFrame(ILayerProperty layer, string propertyName, Predicate<KeyFrame> match)
		{
			// Input-material managers are searched first, then layer-material managers.
			IPropertyManager[] propManagers = layer.GetInputMaterialManager();

			for (int i = 0; i < propManagers.Length; i++)
			{
				if (propManagers[i] is IAddablePropertyManager) continue;

				if (propertyName.Equals(propManagers[i].PropertyName))
				{
					// Find applies match to this manager's keyframes; a hit is returned as a copy,
					// so the stored key object itself is not handed out.
					KeyFrame k = propManagers[i].Find(match);
					if (k != null) return k.Copy();
					// The search ends at the first name match even when no keyframe matched; other
					// managers with the same name are not tried.
					return null;
				}
			}

			propManagers = layer.GetLayerMaterialManager();

			for (int i = 0; i < propManagers.Length; i++)
			{
				// This loop has no IAddablePropertyManager check, so an addable manager with the
				// name can be searched here.
				if(propertyName.Equals(propManagers[i].PropertyName))
				{
					KeyFrame k = propManagers[i].Find(match);
					if (k != null) return k.Copy();
					return null;
				}
			}

			return null;
		}

		/// <summary>
		/// メソッドと一致するキーフレームを返します.存在しないキーフレームの場合はnullを返します.
		/// </summary>
		/// <param name="effect">検索するエフェクト</param>
		/// <param name="propertyName">検索するプロパティの名前</param>
		/// <param name="match">キーフレームを検索するメソッド</param>
		/// <returns>一致するキーフレーム</returns>
		public KeyFrame FindKeyFrame(IEffectProperty effect, string propertyName, Predicate<KeyFrame> match)
		{
			IPropertyManager[] propManagers = effect.GetPropertyManager();

			for (int i = 0; i < propManagers.Length; i++)
			{
				if (propManagers[i] is IAddablePropertyManager) continue;

				if (propertyName.Equals(propManagers[i].PropertyName))
				{
					// Only the first non-addable manager with the name is searched, and a hit
					// comes back as a copy.
					KeyFrame k = propManagers[i].Find(match);
					if (k != null) return k.Copy();
					return null;
				}
			}

			return null;
		}

		/// <summary>
		/// レイヤにキーフレームを追加します.
		/// </summary>
		/// <param name="layer">対象のレイヤ</param>
		/// <param name="keyFrame">追加するキーフレーム</param>
		public void AddKeyFrame(ILayerProperty layer, KeyFrame keyFrame)
		{
			IPropertyManager[] propManagers = layer.GetInputMaterialManager();
			// The target manager is chosen by the property name carried inside the keyframe, and
			// the copy made next is what gets stored.
			string propertyName = keyFrame.Property.PropertyName;
			keyFrame = keyFrame.Copy();

			for (int i = 0; i < propManagers.Length; i++)
			{
				if (propManagers[i] is IAddablePropertyManager) continue;

				if (propertyName.Equals(propManagers[i].PropertyName))
				{
					// The keyframe's own Time is used as given, without the rounding that
					// SetProperty applies.
					int index = propManagers[i].IndexOf(keyFrame.Time);

					//値があれば置き換える
					if (index > -1)
					{
						KeyFrame oldKeyFrame = propManagers[i][index];
						propManagers[i].StartLoad();
						propManagers[i][index] = keyFrame;
						propManagers[i].EndLoad();

						var add = new Utils.Action<IPropertyManager, KeyFrame>(
							delegate(IPropertyManager pm, KeyFrame key)
							{
								pm.StartLoad();
								// Old and new key share this time because index was found by it;
								// e.g. replacing a key at time 1.5, going back passes oldKeyFrame,
								// IndexOf(1.5) finds the slot now holding the new key, and the old
								// one is written back.
								pm[pm.IndexOf(keyFrame.Time)] = key;
								pm.EndLoad();
							});

						OnHistoryRequest(this, new HistoryEventArgs(
							HistoryFactory.MakeSingle(add, new object[] { propManagers[i], oldKeyFrame }, new object[] { propManagers[i], keyFrame }),
							HistoryMessage.ChangeProperty));
					}
					//格納されてなければ追加してリスト化
					else
					{
						// No key at this time, so the copy is added as a new key.
						propManagers[i].StartLoad();
						propManagers[i].Add(keyFrame);
						propManagers[i].EndLoad();

						var undo = new Utils.Action<IPropertyManager, KeyFrame>(
							delegate(IPropertyManager pm, KeyFrame key)
							{
								pm.StartLoad();
								pm.Remove(key);
								pm.EndLoad();
							});
						var @do = new Utils.Action<IPropertyManager, KeyFrame>(
							delegate(IPropertyManager pm, KeyFrame key)
							{
								pm.StartLoad();
								pm.Add(key);
								pm.EndLoad();
							});

						OnHistoryRequest(this, new HistoryEventArgs(
							HistoryFactory.MakeDual(undo, @do, new object[] { propManagers[i], keyFrame }, new object[] { propManagers[i], keyFrame }),
							HistoryMessage.AddKeyFrame));
					}

					// Returns after the first matching input-material manager, so the
					// layer-material list is not searched.
					return;
				}
			}

			// Reached only without a match in the input-material list; with no match here either,
			// nothing changes and no history is sent.
			propManagers = layer.GetLayerMaterialManager();

			for (int i = 0; i < propManagers.Length; i++)
			{
				if (propManagers[i] is IAddablePropertyManager) continue;

				if (propertyName.Equals(propManagers[i].PropertyName))
				{
					int index = propManagers[i].IndexOf(keyFrame.Time);

					//値があれば置き換える
					if (index > -1)
					{
						KeyFrame oldKeyFrame = propManagers[i][index];
						propManagers[i].StartLoad();
						propManagers[i][index] = keyFrame;
						propManagers[i].EndLoad();

						var add = new Utils.Action<IPropertyManager, KeyFrame>(
							delegate(IPropertyManager pm, KeyFrame key)
							{
								pm.StartLoad();
								// Same slot lookup as above: the new key's Time finds the slot for
								// both going back and going forward.
								pm[pm.IndexOf(keyFrame.Time)] = key;
								pm.EndLoad();
							});

						OnHistoryRequest(this, new HistoryEventArgs(
							HistoryFactory.MakeSingle(add, new object[] { propManagers[i], oldKeyFrame }, new object[] { propManagers[i], keyFrame }),
							HistoryMessage.ChangeProperty));
					}
						//格納されてなければ追加してリスト化
					else
					{
						propManagers[i].StartLoad();
						propManagers[i].Add(keyFrame);
						propManagers[i].EndLoad();

						var undo = new Utils.Action<IPropertyManager, KeyFrame>(
							delegate(IPropertyManager pm, KeyFrame key)
							{
								pm.StartLoad();
								pm.Remove(key);
								pm.EndLoad();
							});
						var @do = new Utils.Action<IPropertyManager, KeyFrame>(
							delegate(IPropertyManager pm, KeyFrame key)
							{
								pm.StartLoad();
								pm.Add(key);
								pm.EndLoad();
							});

						OnHistoryRequest(this, new HistoryEventArgs(
							HistoryFactory.MakeDual(undo, @do, new object[] { propManagers[i], keyFrame }, new object[] { propManagers[i], keyFrame }),
							HistoryMessage.AddKeyFrame));
					}

					return;
				}
			}
		}

		/// <summary>
		/// エフェクトにキーフレームを追加します.
		/// </summary>
		/// <param name="effect">対象のエフェクト</param>
		/// <param name="keyFrame">追加するキーフレーム</param>
		public void AddKeyFrame(IEffectProperty effect, KeyFrame keyFrame)
		{
			IPropertyManager[] propManagers = effect.GetPropertyManager();
			string propertyName=keyFrame.Property.PropertyName;
			// The stored copy is also the object named in the history arguments, so undo and redo
			// act on the very key that was placed.
			keyFrame = keyFrame.Copy();

			for(int i=0; i<propManagers.Length; i++)
			{
				if (propManagers[i] is IAddablePropertyManager) continue;

				if (propertyName.Equals(propManagers[i].PropertyName))
				{
					// The key's Time is used unrounded; any index below 0 sends it to the add
					// branch.
					int index = propManagers[i].IndexOf(keyFrame.Time);

					//値があれば置き換える
					if (index > -1)
					{
						KeyFrame oldKeyFrame = propManagers[i][index];
						propManagers[i].StartLoad();
						propManagers[i][index] = keyFrame;
						propManagers[i].EndLoad();

						var add = new Utils.Action<IPropertyManager, KeyFrame>(
							delegate(IPropertyManager pm, KeyFrame key)
							{
								pm.StartLoad();
								// Going back writes oldKeyFrame into the slot found by the shared
								// time, and going forward writes the new key there again.
								pm[pm.IndexOf(keyFrame.Time)] = key;
								pm.EndLoad();
							});

						OnHistoryRequest(this, new HistoryEventArgs(
							HistoryFactory.MakeSingle(add, new object[] { propManagers[i], oldKeyFrame }, new object[] { propManagers[i], keyFrame }),
							HistoryMessage.ChangeProperty));
					}
					//格納されてなければ追加してリスト化
					else
					{
						propManagers[i].StartLoad();
						propManagers[i].Add(keyFrame);
						propManagers[i].EndLoad();

						var undo = new Utils.Action<IPropertyManager, KeyFrame>(
							delegate(IPropertyManager pm, KeyFrame key)
							{
								pm.StartLoad();
								pm.Remove(key);
								pm.EndLoad();
							});
						var @do = new Utils.Action<IPropertyManager, KeyFrame>(
							delegate(IPropertyManager pm, KeyFrame key)
							{
								pm.StartLoad();
								pm.Add(key);
								pm.EndLoad();
							});

						OnHistoryRequest(this, new HistoryEventArgs(
							HistoryFactory.MakeDual(undo, @do, new object[] { propManagers[i], keyFrame }, new object[] { propManagers[i], keyFrame }),
							HistoryMessage.AddKeyFrame));
					}

					// Only the first matching manager gets the keyframe; with no match the call
					// changes nothing and records no history.
					return;
				}
			}
		}
	}
}
