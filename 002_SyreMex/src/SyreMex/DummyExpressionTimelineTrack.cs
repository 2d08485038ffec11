using syreMex.Expression;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;

namespace syreMex
{
	/// <summary>
	/// ダミー IExpressionTrack
	/// </summary>
	internal class DummyExpressionTimelineTrack:ITimeline, IExpressionTrack
	{
		/// <summary>
		/// Returned unchanged by GetEffect. Array covariance lets this array be passed as
		/// IExpressionItem[].
		/// </summary>
		private DummyExpressionEffectTimeline[] efs;
		private IEffectProperty[] expProp;
		private TimelineTrack parent;
		public DummyExpressionTimelineTrack(IEffectProperty[] property,DummyExpressionEffectTimeline[] effects,TimelineTrack parentTrack)
			:base()
		{
			this.expProp=property;
			this.efs=effects;
			this.parent=parentTrack;
		}
		
		#region ITimeline メンバ

		public int Duration
		{
			get
			{
				// Every timing property casts the looked-up entry to Int32Property, so the
				// snapshot must contain each of these names with an integer property.
				return ((Int32Property)ExpressionUtils.GetProperty(expProp,"デュレーション")).TypeSafeValue;
			}
		}

		public int StartPoint
		{
			get
			{
				return ((Int32Property)ExpressionUtils.GetProperty(expProp,"開始位置")).TypeSafeValue;
			}
		}

		public int EndPoint
		{
			get
			{
				return ((Int32Property)ExpressionUtils.GetProperty(expProp,"終了位置")).TypeSafeValue;
			}
		}

		public int MediaPosition
		{
			get { return ((Int32Property)ExpressionUtils.GetProperty(expProp,"ポジション")).TypeSafeValue; }
		}

		public int TimelineCode
		{
			// Identity members delegate to the wrapped track on every read, so parent must be
			// non-null.
			get{return this.parent.TimelineCode;}
		}

		public string TimelineName
		{
			get{return this.parent.TimelineName;}
		}

		public MediaInfo Info
		{
			get{return this.parent.Info;}
		}

		public AnchorImage GetImage(int frame, bool effect)
		{
			// The frame and effect arguments are ignored; no image or sample data is produced.
			return null;
		}
		public byte[] GetAudio(int frame, bool effect)
		{
			return null;
		}

		#endregion

		#region IExpressionTrack メンバ

		public IExpressionTrack ParentTrack
		{
			get{return this.parent.ParentTrack;}
		}

		public IExpressionItem[] GetEffect()
		{
			return this.efs;
		}

		#endregion

		#region IExpressionItem メンバ

		public string ItemName
		{
			get{return this.parent.ItemName;}
		}

		public int ItemCode
		{
			get{return this.parent.ItemCode;}
		}

		public int Turn
		{
			get{return this.parent.Turn;}
		}

		public IEffectProperty[] Properties
		{
			// Returns the stored array itself, so changes made by a caller are visible on later
			// reads.
			get{return this.expProp;}
		}

		#endregion
	}

	/// <summary>
	/// ダミー IExpressionEffect
	/// </summary>
	internal class DummyExpressionEffectTimeline:IExpressionItem
	{
		/// <summary>
		/// Fixed property snapshot for the effect; the identity members read the wrapped
		/// EffectTimeline each time.
		/// </summary>
		private IEffectProperty[] expProp;
		private EffectTimeline parent;
		public DummyExpressionEffectTimeline(IEffectProperty[] property,EffectTimeline parentTrack)
			:base()
		{
			this.expProp=property;
			this.parent=parentTrack;
		}

		#region IExpressionItem メンバ

		public string ItemName
		{
			get{return this.parent.ItemName;}
		}

		public int ItemCode
		{
			get{return this.parent.ItemCode;}
		}

		public int Turn
		{
			get{return this.parent.Turn;}
		}

		public IEffectProperty[] Properties
		{
			get{return this.expProp;}
		}

		#endregion
	}
}
