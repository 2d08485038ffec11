using System;
using syreMex.Plugin.Interface;

namespace syreMex.Plugin.Property {
	/// <summary>
	/// プロジェクトのタイムライン(トラック)を指すプロパティ。タイムラインコードで覚えます
	/// </summary>
	[Serializable]
	public class TimelineProperty : IEffectProperty {
		private string name;
		private int code;
		[NonSerialized]
		private IHost host;

		/// <summary>
		/// タイムラインを選んでいないTimelinePropertyを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="host">タイムラインを探すホスト</param>
		public TimelineProperty(string name, IHost host)
			: this(name, host, -1) {
		}

		/// <summary>
		/// タイムラインコードを指定してTimelinePropertyを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="host">タイムラインを探すホスト</param>
		/// <param name="code">タイムラインコード(選んでいないときは-1)</param>
		public TimelineProperty(string name, IHost host, int code) {
			this.name = name;
			this.host = host;
			this.code = code;
		}

		/// <summary>
		/// プロパティ名を取得します
		/// </summary>
		public string PropertyName {
			get { return name; }
		}

		/// <summary>
		/// 選んだタイムラインのコードを取得します(選んでいないときは-1)
		/// </summary>
		public int TypeSafeValue {
			get { return code; }
		}

		/// <summary>
		/// タイムラインを探すホストを取得します
		/// </summary>
		public IHost Host {
			get { return host; }
		}

		/// <summary>
		/// 選んだタイムラインを取得します(見つからないときはnull)
		/// </summary>
		public ITimeline Timeline {
			get {
				if (host == null || code < 0) return null;
				ITimeline[] timelines = host.GetTimeline();
				for (int i = 0; i < timelines.Length; i++) {
					if (timelines[i].TimelineCode == code) return timelines[i];
				}
				return null;
			}
		}

		/// <summary>
		/// 次のキーフレームまでこの値を保ちます
		/// </summary>
		public IEffectProperty Interpolate(IEffectProperty next, double rate) {
			return this;
		}
	}
}
