/*
 * Applies undoable edits to effects, layers and compositions: effect names, layer duration, start
 * position, in and out points, parent links, composition settings, the shy, frame blend and motion
 * blur switches and resolution rate; it also copies layers into LayerData. Each change method
 * first drops targets that already hold the requested value and records the old values. It then
 * writes the new value, refreshes the LayerCollection of each affected composition when one is
 * returned, and raises OnHistoryRequest. The history entry carries undo and redo delegates whose
 * argument arrays hold the old and new values. If no target changed, the method returns before
 * raising any history request.
 */
using System;
using NiVE2.CodeDom.Automation;
using NiVE2.Core;
using NiVE2.Data.Project;
using NiVE2.Splash;
using NiVE2.Plugin.Interface;
using NiVE2.Utils;
using NiVE2.Utils.History;
using System.Collections.Generic;
using NiVE2.Drawing;

namespace NiVE2 {

	internal partial class AutomationManager : IAutomationManager {

		/// <summary>
		/// Renames an effect and records the old and new names as a single history entry; the same
		/// delegate serves undo and redo with different arguments. name must not be null, because
		/// Equals is called on it.
		/// </summary>
		public void ChangeEffectName( IEffectProperty effect, string name ) {
			if( name.Equals( effect.ItemName ) ) {
				return;
			}

			string orgName = effect.ItemName;

			// When GetCollection returns a collection for this composition and layer, the rename
			// goes to the collection's entry found by ItemCode. Otherwise it is written straight
			// to the effect. The history delegate repeats this lookup on every replay.
			EffectCollection col = EffectCollection.GetCollection( effect.Layer.CompositionProperty.ItemCode, effect.Layer.ItemCode );
			if( col != null ) {
				col.FindEffect( effect.ItemCode ).ItemName = name;
			} else {
				effect.ItemName = name;
			}

			this.OnHistoryRequest( effect, new HistoryEventArgs( HistoryFactory.MakeSingle(
				new Utils.Action<IEffectProperty, string>( ( e, n ) => {
					EffectCollection c = EffectCollection.GetCollection( e.Layer.CompositionProperty.ItemCode, e.Layer.ItemCode );
					if( c != null ) {
						c.FindEffect( e.ItemCode ).ItemName = n;
					} else {
						e.ItemName = n;
					}
				} ), new object[] { effect, orgName }, new object[] { effect, name } ),
				HistoryMessage.ChangeEffectName ) );
		}

		/// <summary>
		/// Sets a layer's duration and reverse flag. The duration is rounded to
		/// ReferenceData.MinimumTimeDigit places and is never shorter than one frame.
		/// </summary>
		public void ChangeDuration( ILayerProperty layer, double time, bool reverse ) {
			time = Math.Round( time, ReferenceData.MinimumTimeDigit );
			// The floor is one frame. At 30 fps it is 1/30, rounded to the same digit count, so a
			// requested 0.0 becomes that one-frame length.
			double minimum = Math.Round( 1.0 / layer.CompositionProperty.FrameRate, ReferenceData.MinimumTimeDigit );
			if( time < minimum ) {
				time = minimum;
			}

			// The comparison uses the rounded time, so a request that rounds to the current
			// duration with the same reverse flag records no history.
			if( layer.Duration == time && layer.EnableReverse == reverse ) {
				return;
			}

			// The in and out points are captured even though only duration and reverse are set
			// here. The undo delegate writes all four values back: duration first, then out point,
			// then in point. The redo delegate sets only duration and reverse.
			double oldIn = layer.InPoint, oldOut = layer.OutPoint;
			double old = layer.Duration;
			bool oldReverse = layer.EnableReverse;

			layer.Duration = time;
			layer.EnableReverse = reverse;

			LayerCollection col = LayerCollection.GetCollection( layer.CompositionProperty.ItemCode );
			if( col != null ) {
				col.Refresh();
			}

			this.OnHistoryRequest( layer, new HistoryEventArgs( HistoryFactory.MakeDual(
				new Utils.Action<ILayerProperty, double, double, double, bool>( ( l, i, o, d, r ) => {
					l.Duration = d;
					l.OutPoint = o;
					l.InPoint = i;
					l.EnableReverse = r;
					LayerCollection c = LayerCollection.GetCollection( l.CompositionProperty.ItemCode );
					if( c != null ) {
						c.Refresh();
					}
				} ),
				new Utils.Action<ILayerProperty, double, bool>( ( l, t, r ) => {
					l.Duration = t;
					l.EnableReverse = r;
					LayerCollection c = LayerCollection.GetCollection( l.CompositionProperty.ItemCode );
					if( c != null ) {
						c.Refresh();
					}
				} ), new object[] { layer, oldIn, oldOut, old, oldReverse }, new object[] { layer, time, reverse } ),
				HistoryMessage.ChangeDuration ) );
		}

		/// <summary>
		/// Single-layer overload; it wraps the layer in a one-element array.
		/// </summary>
		public void ChangeLayerTime( ILayerProperty layer, double time ) {
			this.ChangeLayerTime( new ILayerProperty[] { layer }, time );
		}

		/// <summary>
		/// Moves every given layer's Position to the rounded time and records one history entry.
		/// Layers already at that time are skipped and left out of both the undo and redo lists.
		/// </summary>
		public void ChangeLayerTime( ILayerProperty[] layer, double time ) {
			time = Math.Round( time, ReferenceData.MinimumTimeDigit );

			// Holds each distinct composition code touched, so each LayerCollection is refreshed
			// once even when several layers share a composition.
			List<int> comp = new List<int>();
			List<Utils.Tuple<ILayerProperty, double>> list = new List<Utils.Tuple<ILayerProperty, double>>();
			for( int i = 0; i < layer.Length; i++ ) {
				if( layer[i].Position == time ) {
					continue;
				}

				list.Add( new Utils.Tuple<ILayerProperty, double>( layer[i], layer[i].Position ) );

				layer[i].Position = time;

				if( !comp.Contains( layer[i].CompositionProperty.ItemCode ) ) {
					comp.Add( layer[i].CompositionProperty.ItemCode );
				}
			}

			if( list.Count <= 0 ) {
				return;
			}

			for( int i = 0; i < comp.Count; i++ ) {
				LayerCollection col = LayerCollection.GetCollection( comp[i] );
				if( col != null ) {
					col.Refresh();
				}
			}

			// Undo arguments pair each changed layer with its old Position. Redo arguments are
			// only the changed layers plus the new time. Both delegates refresh collections after
			// writing positions.
			this.OnHistoryRequest( layer, new HistoryEventArgs( HistoryFactory.MakeDual(
				new System.Action<Utils.Tuple<ILayerProperty, double>[]>( ( x ) => {
					List<int> c = new List<int>();
					for( int i = 0; i < x.Length; i++ ) {
						x[i].Value1.Position = x[i].Value2;

						if( !c.Contains( x[i].Value1.CompositionProperty.ItemCode ) ) {
							c.Add( x[i].Value1.CompositionProperty.ItemCode );
						}
					}

					for( int i = 0; i < c.Count; i++ ) {
						LayerCollection col = LayerCollection.GetCollection( comp[i] );
						if( col != null ) {
							col.Refresh();
						}
					}
				} ),
				new Utils.Action<ILayerProperty[], double>( ( ls, t ) => {
					List<int> c = new List<int>();
					for( int i = 0; i < ls.Length; i++ ) {
						ls[i].Position = t;

						if( !c.Contains( ls[i].CompositionProperty.ItemCode ) ) {
							c.Add( ls[i].CompositionProperty.ItemCode );
						}
					}
					for( int i = 0; i < c.Count; i++ ) {
						LayerCollection col = LayerCollection.GetCollection( comp[i] );
						if( col != null ) {
							col.Refresh();
						}
					}
				} ), new object[] { list.ToArray() }, new object[] { list.ConvertAll<ILayerProperty>( x => x.Value1 ).ToArray(), time } ),
				HistoryMessage.MoveLayerTime ) );
		}

		/// <summary>
		/// Single-layer overload of the in-point change.
		/// </summary>
		public void ChangeInPoint( ILayerProperty layer, double time ) {
			this.ChangeInPoint( new ILayerProperty[] { layer }, time );
		}

		/// <summary>
		/// Same pattern as ChangeLayerTime, applied to InPoint. The time is rounded, unchanged
		/// layers are skipped, old in points are saved per layer, and each touched composition's
		/// collection is refreshed once.
		/// </summary>
		public void ChangeInPoint( ILayerProperty[] layer, double time ) {
			time = Math.Round( time, ReferenceData.MinimumTimeDigit );

			List<int> comp = new List<int>();
			List<Utils.Tuple<ILayerProperty, double>> list = new List<Utils.Tuple<ILayerProperty, double>>();
			for( int i = 0; i < layer.Length; i++ ) {
				if( layer[i].InPoint == time ) {
					continue;
				}

				list.Add( new Utils.Tuple<ILayerProperty, double>( layer[i], layer[i].InPoint ) );

				layer[i].InPoint = time;

				if( !comp.Contains( layer[i].CompositionProperty.ItemCode ) ) {
					comp.Add( layer[i].CompositionProperty.ItemCode );
				}
			}

			// An empty or all-unchanged input returns here, so no refresh and no history entry
			// occur.
			if( list.Count <= 0 ) {
				return;
			}

			for( int i = 0; i < comp.Count; i++ ) {
				LayerCollection col = LayerCollection.GetCollection( comp[i] );
				if( col != null ) {
					col.Refresh();
				}
			}

			// Undo restores each layer's own saved in point. Redo sets the single new time on
			// every changed layer.
			this.OnHistoryRequest( layer, new HistoryEventArgs( HistoryFactory.MakeDual(
				new System.Action<Utils.Tuple<ILayerProperty, double>[]>( ( x ) => {
					List<int> c = new List<int>();
					for( int i = 0; i < x.Length; i++ ) {
						x[i].Value1.InPoint = x[i].Value2;

						if( !c.Contains( x[i].Value1.CompositionProperty.ItemCode ) ) {
							c.Add( x[i].Value1.CompositionProperty.ItemCode );
						}
					}

					for( int i = 0; i < c.Count; i++ ) {
						LayerCollection col = LayerCollection.GetCollection( comp[i] );
						if( col != null ) {
							col.Refresh();
						}
					}
				} ),
				new Utils.Action<ILayerProperty[], double>( ( ls, t ) => {
					List<int> c = new List<int>();
					for( int i = 0; i < ls.Length; i++ ) {
						ls[i].InPoint = t;

						if( !c.Contains( ls[i].CompositionProperty.ItemCode ) ) {
							c.Add( ls[i].CompositionProperty.ItemCode );
						}
					}
					for( int i = 0; i < c.Count; i++ ) {
						LayerCollection col = LayerCollection.GetCollection( comp[i] );
						if( col != null ) {
							col.Refresh();
						}
					}
				} ), new object[] { list.ToArray() }, new object[] { list.ConvertAll<ILayerProperty>( x => x.Value1 ).ToArray(), time } ),
				HistoryMessage.MoveInPoint ) );
		}

		/// <summary>
		/// Single-layer overload of the out-point change.
		/// </summary>
		public void ChangeOutPoint( ILayerProperty layer, double time ) {
			this.ChangeOutPoint( new ILayerProperty[] { layer }, time );
		}

		/// <summary>
		/// Same pattern as ChangeInPoint, applied to OutPoint: rounding, skipping unchanged layers,
		/// saving each old value, and one refresh per composition.
		/// </summary>
		public void ChangeOutPoint( ILayerProperty[] layer, double time ) {
			time = Math.Round( time, ReferenceData.MinimumTimeDigit );

			List<int> comp = new List<int>();
			List<Utils.Tuple<ILayerProperty, double>> list = new List<Utils.Tuple<ILayerProperty, double>>();
			for( int i = 0; i < layer.Length; i++ ) {
				if( layer[i].OutPoint == time ) {
					continue;
				}

				list.Add( new Utils.Tuple<ILayerProperty, double>( layer[i], layer[i].OutPoint ) );

				layer[i].OutPoint = time;

				if( !comp.Contains( layer[i].CompositionProperty.ItemCode ) ) {
					comp.Add( layer[i].CompositionProperty.ItemCode );
				}
			}

			if( list.Count <= 0 ) {
				return;
			}

			for( int i = 0; i < comp.Count; i++ ) {
				LayerCollection col = LayerCollection.GetCollection( comp[i] );
				if( col != null ) {
					col.Refresh();
				}
			}

			// Undo restores each layer's own saved out point. Redo reapplies the single new time
			// to every changed layer.
			this.OnHistoryRequest( layer, new HistoryEventArgs( HistoryFactory.MakeDual(
				new System.Action<Utils.Tuple<ILayerProperty, double>[]>( ( x ) => {
					List<int> c = new List<int>();
					for( int i = 0; i < x.Length; i++ ) {
						x[i].Value1.OutPoint = x[i].Value2;

						if( !c.Contains( x[i].Value1.CompositionProperty.ItemCode ) ) {
							c.Add( x[i].Value1.CompositionProperty.ItemCode );
						}
					}

					for( int i = 0; i < c.Count; i++ ) {
						LayerCollection col = LayerCollection.GetCollection( comp[i] );
						if( col != null ) {
							col.Refresh();
						}
					}
				} ),
				new Utils.Action<ILayerProperty[], double>( ( ls, t ) => {
					List<int> c = new List<int>();
					for( int i = 0; i < ls.Length; i++ ) {
						ls[i].OutPoint = t;

						if( !c.Contains( ls[i].CompositionProperty.ItemCode ) ) {
							c.Add( ls[i].CompositionProperty.ItemCode );
						}
					}
					for( int i = 0; i < c.Count; i++ ) {
						LayerCollection col = LayerCollection.GetCollection( comp[i] );
						if( col != null ) {
							col.Refresh();
						}
					}
				} ), new object[] { list.ToArray() }, new object[] { list.ConvertAll<ILayerProperty>( x => x.Value1 ).ToArray(), time } ),
				HistoryMessage.MoveOutPoint ) );
		}

		/// <summary>
		/// Replaces a composition's setting. If the new setting equals the current one under
		/// Equals, nothing is recorded.
		/// </summary>
		public void ChangeCompositionSetting( ICompositionProperty composition, CompositionSetting setting ) {
			if( setting.Equals( composition.Setting ) ) {
				return;
			}

			// The current setting is cloned before it is replaced, and undo reassigns that
			// snapshot. The new setting object is stored and passed to redo as given.
			CompositionSetting old = (CompositionSetting)composition.Setting.Clone();
			composition.Setting = setting;

			this.OnHistoryRequest( this, new HistoryEventArgs( HistoryFactory.MakeSingle(
				new Utils.Action<ICompositionProperty, CompositionSetting>( ( c, s ) => {
					c.Setting = s;
				} ), new object[] { composition, old }, new object[] { composition, setting } ),
				HistoryMessage.ChangeCompositionSetting ) );
		}

		/// <summary>
		/// Single-layer overload; the three-argument form receives setTime -1.
		/// </summary>
		public void ChangeParent( ILayerProperty layer, ILayerProperty newParent ) {
			this.ChangeParent( new ILayerProperty[] { layer }, newParent );
		}

		public void ChangeParent( ILayerProperty[] layer, ILayerProperty newParent ) {
			this.ChangeParent( layer, newParent, -1 );
		}

		/// <summary>
		/// Single-layer overload that passes an explicit setTime through.
		/// </summary>
		public void ChangeParent( ILayerProperty layer, ILayerProperty newParent, double setTime ) {
			this.ChangeParent( new ILayerProperty[] { layer }, newParent, setTime );
		}

		/// <summary>
		/// Sets newParent on each layer and passes setTime to SetParentSetTime. A null newParent
		/// detaches the layers.
		/// </summary>
		public void ChangeParent( ILayerProperty[] layer, ILayerProperty newParent, double setTime ) {
			List<Utils.Tuple<ILayerProperty, ILayerProperty, double, ReadOnlyDictionary<string, PropertyBase>>> list = new List<Utils.Tuple<ILayerProperty, ILayerProperty, double, ReadOnlyDictionary<string, PropertyBase>>>();
			List<ILayerProperty> parents = new List<ILayerProperty>();
			for( int i = 0; i < layer.Length; i++ ) {
				// A layer is skipped when it already has this parent. When newParent is not null,
				// it is also skipped if it lies in another composition or newParent.CheckParent
				// rejects it.
				if( layer[i].Parent == newParent ) {
					continue;
				}

				if( newParent != null ) {
					if( layer[i].CompositionProperty != newParent.CompositionProperty ) {
						continue;
					} else if( !newParent.CheckParent( layer[i] ) ) {
						continue;
					}
				}

				// Saves the old parent, ParentMatrixSetTime and ParentProperty. Undo passes the
				// last two to the two-argument SetParentSetTime, while redo uses the one-argument
				// form with setTime.
				list.Add( new Utils.Tuple<ILayerProperty, ILayerProperty, double, ReadOnlyDictionary<string, PropertyBase>>( layer[i], layer[i].Parent, layer[i].ParentMatrixSetTime, layer[i].ParentProperty ) );
				parents.Add( layer[i] );

				layer[i].Parent = newParent;
				layer[i].SetParentSetTime( setTime );
			}

			if( list.Count <= 0 ) {
				return;
			}

			// Only the collection of the first changed layer's composition is refreshed, and that
			// composition code is stored in both history argument arrays.
			LayerCollection col = LayerCollection.GetCollection( parents[0].CompositionProperty.ItemCode );
			if( col != null ) {
				col.Refresh();
			}

			this.OnHistoryRequest( this, new HistoryEventArgs( HistoryFactory.MakeDual(
				new Utils.Action<Utils.Tuple<ILayerProperty, ILayerProperty, double, ReadOnlyDictionary<string, PropertyBase>>[], int>( ( l, c ) => {
					for( int i = 0; i < l.Length; i++ ) {
						l[i].Value1.Parent = l[i].Value2;
						l[i].Value1.SetParentSetTime( l[i].Value3, l[i].Value4 );
					}
					LayerCollection collection = LayerCollection.GetCollection( c );
					if( collection != null ) {
						collection.Refresh();
					}
				} ),
				new Utils.Action<ILayerProperty[], ILayerProperty, double, int>( ( l, p, parentSetTime, c ) => {
					for( int i = 0; i < l.Length; i++ ) {
						l[i].Parent = p;
						l[i].SetParentSetTime( parentSetTime );
					}
					LayerCollection collection = LayerCollection.GetCollection( c );
					if( collection != null ) {
						collection.Refresh();
					}
				} ), new object[] { list.ToArray(), parents[0].CompositionProperty.ItemCode }, new object[] { parents.ToArray(), newParent, setTime, parents[0].CompositionProperty.ItemCode } ),
				HistoryMessage.ChangeParentLayer ) );
		}

		/// <summary>
		/// Single-composition overload of the shy switch.
		/// </summary>
		public void ChangeShyCompositionSwitch( ICompositionProperty composition, bool enable ) {
			this.ChangeShyCompositionSwitch( new ICompositionProperty[] { composition }, enable );
		}

		/// <summary>
		/// Toggles EnableShy on every composition whose value differs from enable.
		/// </summary>
		public void ChangeShyCompositionSwitch( ICompositionProperty[] composition, bool enable ) {
			List<ICompositionProperty> comps = new List<ICompositionProperty>();
			for( int i = 0; i < composition.Length; i++ ) {
				if( composition[i].EnableShy == enable ) {
					continue;
				}

				comps.Add( composition[i] );

				// When GetPanel returns a timeline panel for the composition, the flag is set
				// through the panel; otherwise it is written to the composition directly. Both
				// history delegates repeat this choice.
				TimelinePanel panel = TimelinePanel.GetPanel( composition[i].ItemCode );
				if( panel != null ) {
					panel.EnableShy = enable;
				} else {
					composition[i].EnableShy = enable;
				}
			}

			if( comps.Count <= 0 ) {
				return;
			}

			// The undo argument is !enable. Only compositions whose flag differed from enable were
			// collected, so their previous value was !enable.
			this.OnHistoryRequest( this, new HistoryEventArgs( HistoryFactory.MakeSingle(
				new Utils.Action<ICompositionProperty[], bool>( ( c, e ) => {
					for( int i = 0; i < c.Length; i++ ) {
						TimelinePanel panel = TimelinePanel.GetPanel( c[i].ItemCode );
						if( panel != null ) {
							panel.EnableShy = e;
						} else {
							c[i].EnableShy = e;
						}
					}
				} ), new object[] { comps.ToArray(), !enable }, new object[] { comps.ToArray(), enable } ),
				HistoryMessage.ChangeEnableShy ) );
		}

		/// <summary>
		/// Single-composition overload of the frame blend switch.
		/// </summary>
		public void ChangeFrameBlendCompositionSwitch( ICompositionProperty composition, bool enable ) {
			this.ChangeFrameBlendCompositionSwitch( new ICompositionProperty[] { composition }, enable );
		}

		/// <summary>
		/// Same flow as the shy switch, applied to EnableFrameBlend. It routes through an open
		/// panel when present, and undo uses !enable for the collected compositions.
		/// </summary>
		public void ChangeFrameBlendCompositionSwitch( ICompositionProperty[] composition, bool enable ) {
			List<ICompositionProperty> comps = new List<ICompositionProperty>();
			for( int i = 0; i < composition.Length; i++ ) {
				if( composition[i].EnableFrameBlend == enable ) {
					continue;
				}

				comps.Add( composition[i] );

				TimelinePanel panel = TimelinePanel.GetPanel( composition[i].ItemCode );
				if( panel != null ) {
					panel.EnableFrameBlend = enable;
				} else {
					composition[i].EnableFrameBlend = enable;
				}
			}

			if( comps.Count <= 0 ) {
				return;
			}

			this.OnHistoryRequest( this, new HistoryEventArgs( HistoryFactory.MakeSingle(
				new Utils.Action<ICompositionProperty[], bool>( ( c, e ) => {
					for( int i = 0; i < c.Length; i++ ) {
						TimelinePanel panel = TimelinePanel.GetPanel( c[i].ItemCode );
						if( panel != null ) {
							panel.EnableFrameBlend = e;
						} else {
							c[i].EnableFrameBlend = e;
						}
					}
				} ), new object[] { comps.ToArray(), !enable }, new object[] { comps.ToArray(), enable } ),
				HistoryMessage.ChangeEnableShy ) );
		}

		/// <summary>
		/// Single-composition overload of the motion blur switch.
		/// </summary>
		public void ChangeMotionBlurCompositionSwitch( ICompositionProperty composition, bool enable ) {
			this.ChangeMotionBlurCompositionSwitch( new ICompositionProperty[] { composition }, enable );
		}

		/// <summary>
		/// Same flow as the shy switch, applied to EnableMotionBlur, with each change routed
		/// through the composition's timeline panel when one exists.
		/// </summary>
		public void ChangeMotionBlurCompositionSwitch( ICompositionProperty[] composition, bool enable ) {
			List<ICompositionProperty> comps = new List<ICompositionProperty>();
			for( int i = 0; i < composition.Length; i++ ) {
				if( composition[i].EnableMotionBlur == enable ) {
					continue;
				}

				comps.Add( composition[i] );

				TimelinePanel panel = TimelinePanel.GetPanel( composition[i].ItemCode );
				if( panel != null ) {
					panel.EnableMotionBlur = enable;
				} else {
					composition[i].EnableMotionBlur = enable;
				}
			}

			if( comps.Count <= 0 ) {
				return;
			}

			this.OnHistoryRequest( this, new HistoryEventArgs( HistoryFactory.MakeSingle(
				new Utils.Action<ICompositionProperty[], bool>( ( c, e ) => {
					for( int i = 0; i < c.Length; i++ ) {
						TimelinePanel panel = TimelinePanel.GetPanel( c[i].ItemCode );
						if( panel != null ) {
							panel.EnableMotionBlur = e;
						} else {
							c[i].EnableMotionBlur = e;
						}
					}
				} ), new object[] { comps.ToArray(), !enable }, new object[] { comps.ToArray(), enable } ),
				HistoryMessage.ChangeEnableShy ) );
		}

		/// <summary>
		/// Single-composition overload of the resolution change.
		/// </summary>
		public void ChangeResolutionRate( ICompositionProperty composition, ResolutionRateMode mode ) {
			this.ChangeResolutionRate( new ICompositionProperty[] { composition }, mode );
		}

		/// <summary>
		/// Converts mode to a scale factor and applies it to every composition whose ResolutionRate
		/// differs.
		/// </summary>
		public void ChangeResolutionRate( ICompositionProperty[] composition, ResolutionRateMode mode ) {
			double rate = 1.0;
			// Half, Third, Quarter and Octet take their factors from GeneralUtils. Any other mode
			// keeps rate at 1.0.
			switch( mode ) {
				case ResolutionRateMode.Half:
					rate = GeneralUtils.HalfResolution;
					break;
				case ResolutionRateMode.Third:
					rate = GeneralUtils.ThirdResolution;
					break;
				case ResolutionRateMode.Quarter:
					rate = GeneralUtils.QuarterResolution;
					break;
				case ResolutionRateMode.Octet:
					rate = GeneralUtils.OctetResolution;
					break;
			}

			// Each changed composition is paired with its previous rate, so undo restores each
			// composition's own value. Redo sets the single new rate on all of them.
			List<Utils.Tuple<ICompositionProperty, double>> list = new List<Utils.Tuple<ICompositionProperty, double>>();
			for( int i = 0; i < composition.Length; i++ ) {
				if( composition[i].ResolutionRate == rate ) {
					continue;
				}

				list.Add( new Utils.Tuple<ICompositionProperty, double>( composition[i], composition[i].ResolutionRate ) );
				composition[i].ResolutionRate = rate;
			}

			if( list.Count <= 0 ) {
				return;
			}

			this.OnHistoryRequest( this, new HistoryEventArgs( HistoryFactory.MakeDual(
				new System.Action<Utils.Tuple<ICompositionProperty, double>[]>( ( x ) => {
					for( int i = 0; i < x.Length; i++ ) {
						x[i].Value1.ResolutionRate = x[i].Value2;
					}
				} ),
				new Utils.Action<ICompositionProperty[], double>( ( c, r ) => {
					for( int i = 0; i < c.Length; i++ ) {
						c[i].ResolutionRate = r;
					}
				} ), new object[] { list.ToArray() }, new object[] { list.ConvertAll<ICompositionProperty>( x => x.Value1 ).ToArray(), rate } ),
				HistoryMessage.ChangeResolutionRate ) );
		}

		/// <summary>
		/// Returns element 0 of the array overload called with a one-element array.
		/// </summary>
		public LayerData CopyLayerProperty( ILayerProperty layer ) {
			return this.CopyLayerProperty( new ILayerProperty[] { layer } )[0];
		}

		/// <summary>
		/// Returns one SaveData result per layer in input order. An empty array yields an empty
		/// result, and no history is recorded.
		/// </summary>
		public LayerData[] CopyLayerProperty( ILayerProperty[] layer ) {
			LayerData[] data = new LayerData[layer.Length];
			for( int i = 0; i < layer.Length; i++ ) {
				data[i] = layer[i].SaveData();
			}
			return data;
		}

		/// <summary>
		/// Wraps the layer in a one-element array, passes it to the array overload, and returns
		/// element 0 of the result.
		/// </summary>
		public LayerData CutLayerProperty( ILayerProperty layer ) {
			return this.CutLayerProperty( new ILayerProperty[] { layer } )[0];
		}
	}
}
