/*
 * Wraps one effect of a layer as an editable row in a property panel. The constructor builds a
 * PropertyEditControlCollection from the effect's property controls and its expression, then
 * subscribes to each of that inner control's events. Nearly every property and method forwards to
 * either the inner control or the effect object, so the state lives in those two; the only
 * exception is the flag that chooses which name the label shows. Inner events are re-raised
 * through the On... methods, most of them with this wrapper as the sender. Dispose disposes the
 * inner control, and its Disposed event then reaches listeners as this object's Disposed.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace NiVE2
{
	#region EffectControl

	internal class EffectControl : IUsePropertyControl, IRenderableControl, ITurnChangeableControl, ICommonControl, IDisposable
	{
		#region 型

		/// <summary>
		/// Chooses the label text: true shows the effect's item name, false shows its plugin name.
		/// It defaults to false, which matches the plugin name the constructor puts on the label.
		/// </summary>
		private bool effectName;
		#endregion

		#region 変数

		PropertyEditControlCollection control;

		ScalableControlRenderer su;
		LastSelectObject last;

		Core.ILayerProperty layer;
		Core.IEffectProperty effect;
		#endregion

		#region プロパティ

		public bool ShowEffectName
		{
			get
			{
				return this.effectName;
			}
			set
			{
				// The label is rewritten only when the flag actually flips. Setting true twice
				// updates the label once, and a later ItemName change keeps it current.
				if (effectName != value)
				{
					effectName = value;
					if (effectName == true)
						control.LabelName = this.effect.ItemName;
					else
						control.LabelName = this.effect.EffectBase.PluginName;
				}
			}
		}

		public bool EnableExpression
		{
			get
			{
				return this.effect.EnableExpression;
			}
			set
			{
				// The effect's flag is written only when it differs, but the inner control is
				// always updated below. Setting the same value again therefore still resyncs the
				// control's display with the effect.
				if (this.effect.EnableExpression != value)
				{
					this.effect.EnableExpression = value;
				}
				this.control.EnableExpression = value;
			}
		}

		public bool Extend
		{
			get
			{
				return this.control.Extended;
			}
			set
			{
				this.control.Extended = value;
			}
		}

		public int ItemCode
		{
			get
			{
				return this.effect.ItemCode;
			}
		}

		public string ItemName
		{
			get
			{
				return this.effect.ItemName;
			}
			set
			{
				// The name is stored on the effect first, so the getter and a later switch of
				// ShowEffectName both see the new value.
				this.effect.ItemName = value;
				// While plugin names are shown, the label keeps the plugin name. The new item name
				// appears only once ShowEffectName becomes true.
				if (effectName == true)
					control.LabelName = value;
			}
		}

		public Core.IEffectProperty Effect
		{
			get
			{
				return this.effect;
			}
		}

		public int SplitterDistance
		{
			get
			{
				return this.control.SplitterDistance;
			}
			set
			{
				this.control.SplitterDistance = value;
			}
		}

		#endregion

		#region コンストラクタ
		/// <summary>
		/// Keeps the renderer, selection tracker, layer and effect, then builds the inner control
		/// from the effect's property controls. The effect must also implement
		/// CodeDom.Expression.IExpressionItem, or the cast below throws InvalidCastException.
		/// </summary>
		public EffectControl(ScalableControlRenderer scRender, LastSelectObject lastSelect,Core.ILayerProperty parentLayer, Core.IEffectProperty effectProperty)
		{
			this.su = scRender;
			this.last = lastSelect;
			this.layer = parentLayer;
			this.effect = effectProperty;

			this.control = new PropertyEditControlCollection(scRender, lastSelect, effectProperty.GetPropertyControl(), parentLayer);
			this.control.AddExpressionControl(effectProperty.Expression,(CodeDom.Expression.IExpressionItem)effectProperty);
			// The label starts as the plugin name because effectName is false at this point.
			this.control.LabelName = effectProperty.EffectBase.PluginName;
			// Every inner event is relayed through a handler at the end of the class. Without
			// these subscriptions, listeners on this wrapper would receive nothing.
			this.control.MouseClick += new MouseEventHandler(control_MouseClick);
			this.control.MouseDown += new MouseEventHandler(control_MouseDown);
			this.control.MouseMove += new MouseEventHandler(control_MouseMove);
			this.control.MouseUp += new MouseEventHandler(control_MouseUp);
			this.control.TurnChanged += new EventHandler(control_TurnChanged);
			this.control.HeightChanged += new EventHandler(control_HeightChanged);
			this.control.Disposed += new EventHandler(control_Disposed);
			this.control.RealtimePropertyChange += new EventHandler(control_RealtimePropertyChange);
			this.control.RefreshRequest += new EventHandler<HaveValueEventArgs<Rectangle>>(control_RefreshRequest);
			this.control.HistoryRequest += new EventHandler<HistoryEventArgs>(control_HistoryRequest);
			this.control.SelectKeyFrameChanged += new EventHandler(control_SelectKeyFrame);
			this.control.SelectPropertyChanged += new EventHandler(control_SelectPropertyChanged);
		}

		#endregion

		#region PublicMethod

		public void ChangeProperty()
		{
			this.control.ChangeProperty();
		}

		public void DrawSeparateControlLine(Graphics g, int y, int width)
		{
			this.control.DrawSeparateControlLine(g, y, width);
		}

		/// <summary>
		/// Read-only mirror of the inner control's value; this wrapper adds no logic of its own.
		/// </summary>
		public bool ForceRendering
		{
			get
			{
				return this.control.ForceRendering;
			}
		}

		public bool FireMouseEvent
		{
			get
			{
				return this.control.FireMouseEvent;
			}
		}

		
		#endregion

		

		#region IRenderableControl メンバ
		public void RenderControl(Graphics g, int y, RenderablePanel parent)
		{
			this.control.RenderControl(g, y, parent);
		}

		public void FireMouseDown(Point point, MouseButtons buttons, RenderablePanel parent)
		{
			this.control.FireMouseDown(point, buttons, parent);
		}

		public void FireMouseMove(Point point, MouseButtons buttons, RenderablePanel parent)
		{
			this.control.FireMouseMove(point, buttons, parent);
		}

		public void FireMouseUp(Point point, MouseButtons buttons, RenderablePanel parent)
		{
			this.control.FireMouseUp(point, buttons, parent);
		}

		public void FireMouseDoubleClick(Point point, MouseButtons buttons, RenderablePanel parent)
		{
			this.control.FireMouseDoubleClick(point, buttons, parent);
		}

		#region コントロール描画情報
		public int Height
		{
			get
			{
				return this.control.Height;
			}
		}

		public int Top
		{
			get
			{
				return this.control.Top;
			}
		}
		#endregion
		#endregion

		#region ITurnChangeableControl メンバ

		/// <summary>
		/// Turn lives on the effect, not on the inner control. control_TurnChanged only relays the
		/// request, and whoever handles it sets this value.
		/// </summary>
		public int Turn
		{
			get
			{
				return this.effect.Turn;
			}
			set
			{
				this.effect.Turn = value;
			}
		}

		public int RestoreHeight
		{
			get
			{
				return this.control.RestoreHeight;
			}
		}
		#endregion

		#region IScalableControl メンバ

		public bool Selected
		{
			get
			{
				return this.control.Selected;
			}
			set
			{
				this.control.Selected = value;
			}
		}

		public bool Enabled
		{
			get
			{
				return this.control.Enabled;
			}
			set
			{
				this.control.Enabled = value;
			}
		}

		public bool Visible
		{
			get
			{
				return this.control.Visible;
			}
			set
			{
				this.control.Visible = value;
			}
		}

		/// <summary>
		/// Exposes the inner WinForms control so a host can place it in its layout.
		/// </summary>
		public Control Control
		{
			get { return this.control; }
		}

		#endregion

		

		#region イベント
		/// <summary>
		/// 順番変更が要求された
		/// </summary>
		public event EventHandler TurnChanged;
		/// <summary>
		/// 描画サイズ変更が要求された
		/// </summary>
		public event EventHandler HeightChanged;
		/// <summary>
		/// コントロールが破棄された
		/// </summary>
		public event EventHandler Disposed;
		/// <summary>
		/// 履歴登録が要求された
		/// </summary>
		public event EventHandler<HistoryEventArgs> HistoryRequest;
		/// <summary>
		/// 再描画要求が行われた
		/// </summary>
		public event EventHandler<HaveValueEventArgs<Rectangle>> RefreshRequest;
		
		/// <summary>
		/// These mouse events carry the inner control's MouseEventArgs unchanged, but with this
		/// wrapper as the sender.
		/// </summary>
		public event MouseEventHandler MouseClick;
		public event MouseEventHandler MouseDown;
		public event MouseEventHandler MouseMove;
		public event MouseEventHandler MouseUp;
		public event EventHandler RealtimePropertyChange;

		public event EventHandler SelectKeyFrameChanged;
		public event EventHandler SelectPropertyChanged;
		#endregion

		#region イベント発火
		#region キーフレーム

		/// <summary>
		/// Raised with this and EventArgs.Empty, so any arguments from the inner control's event
		/// are discarded.
		/// </summary>
		private void OnSelectKeyFrameChange()
		{
			if (this.SelectKeyFrameChanged != null)
			{
				this.SelectKeyFrameChanged(this,EventArgs.Empty);
			}
		}

		#endregion

		#region プロパティ

		private void OnSelectPropertyChanged()
		{
			if (this.SelectPropertyChanged != null)
			{
				this.SelectPropertyChanged(this, EventArgs.Empty);
			}
		}

		#endregion

		#region マウス

		/// <summary>
		/// The null check skips raising when nothing is subscribed, since invoking a null delegate
		/// would throw.
		/// </summary>
		private void OnMouseClick(object sender,MouseEventArgs e)
		{
			if (this.MouseClick != null)
			{
				this.MouseClick(sender, e);
			}
		}

		private void OnMouseDown(object sender, MouseEventArgs e)
		{
			if (this.MouseDown != null)
			{
				this.MouseDown(sender, e);
			}
		}

		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			if (this.MouseMove != null)
			{
				this.MouseMove(sender, e);
			}
		}

		private void OnMouseUp(object sender, MouseEventArgs e)
		{
			if (this.MouseUp != null)
			{
				this.MouseUp(sender, e);
			}
		}

		#endregion

		#region ITurnChangeableControl

		/// <summary>
		/// Receives this wrapper as the sender from control_TurnChanged, so listeners can tell
		/// which effect asked to move.
		/// </summary>
		private void OnTurnChanged(object sender, EventArgs e)
		{
			if (this.TurnChanged != null)
			{
				this.TurnChanged(sender, e);
			}
		}

		#endregion

		#region IUsePropertyControl

		private void OnHeightChanged(object sender, EventArgs e)
		{
			if (this.HeightChanged != null)
			{
				this.HeightChanged(sender, e);
			}
		}

		#endregion

		#region ICommonControl

		private void OnDisposed(object sender, EventArgs e)
		{
			if (this.Disposed != null)
			{
				this.Disposed(sender, e);
			}
		}

		#endregion

		#region IUseHistoryControl

		/// <summary>
		/// The HistoryEventArgs instance is passed through as is, so changes a listener makes to it
		/// are seen by every later listener.
		/// </summary>
		private void OnHistoryRequest(object sender, HistoryEventArgs e)
		{
			if (this.HistoryRequest != null)
			{
				this.HistoryRequest(sender,e);
			}
		}

		#endregion

		#region IRenderableControl

		private void OnRefreshRequest(object sender, HaveValueEventArgs<Rectangle> e)
		{
			if (this.RefreshRequest != null)
			{
				this.RefreshRequest(sender, e);
			}
		}

		#endregion

		#region IRealtimePropertyChangeControl

		/// <summary>
		/// リアルタイムプロパティ変更通知
		/// </summary>
		private void OnRealtimePropertyChange()
		{
			// Like OnSelectKeyFrameChange, this sends this and EventArgs.Empty instead of the
			// inner event's arguments.
			if (this.RealtimePropertyChange != null)
			{
				this.RealtimePropertyChange(this,EventArgs.Empty);
			}
		}

		#endregion
		#endregion

		/// <summary>
		/// Substitutes this wrapper for the inner sender so that history listeners work with the
		/// EffectControl.
		/// </summary>
		private void control_HistoryRequest(object sender,HistoryEventArgs e)
		{
			this.OnHistoryRequest(this, e);
		}

		/// <summary>
		/// Unlike the other relays, this one keeps the inner control as the sender, so a
		/// RefreshRequest listener receives the inner control, not this wrapper.
		/// </summary>
		private void control_RefreshRequest(object sender,HaveValueEventArgs<Rectangle> e)
		{
			this.OnRefreshRequest(sender, e);
		}

		private void control_RealtimePropertyChange(object sender, EventArgs e)
		{
			this.OnRealtimePropertyChange();
		}

		/// <summary>
		/// Fires when the inner control is disposed, whether through Dispose below or by its
		/// WinForms parent.
		/// </summary>
		private void control_Disposed(object sender, EventArgs e)
		{
			this.OnDisposed(this,e);
		}

		/// <summary>
		/// Relays a height change so the host can lay out rows again; the new value is read from
		/// Height.
		/// </summary>
		private void control_HeightChanged(object sender, EventArgs e)
		{
			this.OnHeightChanged(this, e);
		}

		private void control_TurnChanged(object sender, EventArgs e)
		{
			this.OnTurnChanged(this, e);
		}



		private void control_MouseUp(object sender, MouseEventArgs e)
		{
			this.OnMouseUp(this, e);
		}

		private void control_MouseMove(object sender, MouseEventArgs e)
		{
			this.OnMouseMove(this, e);
		}

		private void control_MouseDown(object sender, MouseEventArgs e)
		{
			this.OnMouseDown(this, e);
		}

		private void control_MouseClick(object sender, MouseEventArgs e)
		{
			this.OnMouseClick(this, e);
		}

		/// <summary>
		/// Drops both the sender and the arguments; OnSelectKeyFrameChange supplies its own.
		/// </summary>
		private void control_SelectKeyFrame(object sender, EventArgs e)
		{
			this.OnSelectKeyFrameChange();
		}

		private void control_SelectPropertyChanged(object sender, EventArgs e)
		{
			this.OnSelectPropertyChanged();
		}

		/// <summary>
		/// Only the inner control is disposed; the effect, layer, renderer and selection tracker
		/// passed to the constructor are not touched. The null check guards the call, and the
		/// control_Disposed relay then raises this object's Disposed.
		/// </summary>
		public void Dispose()
		{
			if (this.control != null)
				this.control.Dispose();
		}
	}
	#endregion
}
