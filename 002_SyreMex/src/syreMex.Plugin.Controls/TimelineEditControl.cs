/*
 * Lets the user pick one of the host's timelines for a TimelineProperty from a drop-down list. The
 * host comes from the default property. ListTimelines rebuilds the combo items and the parallel
 * timelines list together, so an item index is also an index into timelines. The list is refilled
 * whenever a value is shown or the drop-down opens. A committed choice is stored as the chosen
 * timeline's code together with the host.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;

namespace syreMex.Plugin.Controls {
	/// <summary>
	/// プロジェクトのタイムライン(TimelineProperty)をコンボボックスで選ぶコントロール
	/// </summary>
	public class TimelineEditControl : PropertyEditSkeleton {
		private MediaType type;
		private ComboBox combo;
		// コンボボックスの項目に対応するタイムライン
		private List<ITimeline> timelines = new List<ITimeline>();

		/// <summary>
		/// プロパティ名と選べるタイムラインのメディアの種類を指定してコントロールを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="type">選べるタイムラインのメディアの種類(いずれかを含むもの)</param>
		public TimelineEditControl(string name, MediaType type)
			: base(name) {
			this.type = type;
			combo = new ComboBox();
			combo.DropDownStyle = ComboBoxStyle.DropDownList;
			combo.Width = 140;
			combo.Margin = new Padding(1, 0, 1, 0);
			combo.DropDown += new EventHandler(combo_DropDown);
			combo.SelectionChangeCommitted += new EventHandler(combo_SelectionChangeCommitted);
			EditPanel.Controls.Add(combo);
		}

		/// <summary>
		/// 指定したフレームでのプロパティを取得します。読み込んだキーフレームにはホストを付け直します
		/// </summary>
		public override IEffectProperty GetProperty(int index) {
			TimelineProperty p = (TimelineProperty)base.GetProperty(index);
			// TimelineProperty does not serialize its host, so a keyframe read back has a null
			// Host. It is copied with the default property's host so that Timeline can resolve the
			// code again.
			if (p != null && p.Host == null && Host != null) return new TimelineProperty(p.PropertyName, Host, p.TypeSafeValue);
			return p;
		}

		/// <summary>
		/// エディタに選んだタイムラインを表示します
		/// </summary>
		protected override void ShowValue(IEffectProperty property) {
			TimelineProperty p = (TimelineProperty)property;
			ListTimelines();
			// IndexOf returns -1 when Timeline is null or is not in the filtered list, and
			// SelectedIndex -1 clears the combo.
			combo.SelectedIndex = timelines.IndexOf(p.Timeline);
		}

		private IHost Host {
			get { return DefaultProperty == null ? null : ((TimelineProperty)DefaultProperty).Host; }
		}

		// ホストのタイムラインのうち、指定した種類のメディアを含むものを項目にする
		private void ListTimelines() {
			timelines.Clear();
			combo.Items.Clear();
			if (Host == null) return;
			ITimeline[] all = Host.GetTimeline();
			for (int i = 0; i < all.Length; i++) {
				// A timeline qualifies if its media type shares at least one flag with the type
				// given to the constructor, not only on an exact match.
				if ((all[i].Info.Type & type) != 0) {
					timelines.Add(all[i]);
					combo.Items.Add(all[i].TimelineName);
				}
			}
		}

		private void combo_DropDown(object sender, EventArgs e) {
			// The items are refreshed just before the list opens, so timelines added or removed
			// since the last refresh appear.
			ShowValue(GetProperty(CursorPoint));
		}

		private void combo_SelectionChangeCommitted(object sender, EventArgs e) {
			// SelectedIndex is -1 when nothing is chosen, and that case is skipped.
			if (combo.SelectedIndex > -1) SetValue(new TimelineProperty(PropertyName, Host, timelines[combo.SelectedIndex].TimelineCode));
		}
	}
}
