/*
 * Edits a choice among a property's items with a drop-down list and stores the chosen index
 * through SetValue.
 */
using System;
using System.Windows.Forms;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;

namespace syreMex.Plugin.Controls {
	/// <summary>
	/// 項目から1つを選ぶプロパティ(SelectableProperty)をコンボボックスで編集するコントロール
	/// </summary>
	public class SelectableEditControl : PropertyEditSkeleton {
		private ComboBox combo;
		private string[] items;

		/// <summary>
		/// プロパティ名を指定してコントロールを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		public SelectableEditControl(string name)
			: base(name) {
			combo = new ComboBox();
			combo.DropDownStyle = ComboBoxStyle.DropDownList;
			combo.Width = 120;
			combo.Margin = new Padding(1, 0, 1, 0);
			combo.SelectedIndexChanged += new EventHandler(combo_SelectedIndexChanged);
			EditPanel.Controls.Add(combo);
		}

		/// <summary>
		/// エディタに項目と選んだ項目を表示します
		/// </summary>
		protected override void ShowValue(IEffectProperty property) {
			SelectableProperty p = (SelectableProperty)property;
			// This compares array references, so the list is rebuilt only when the property brings
			// a different array.
			if (items != p.Items) {
				items = p.Items;
				combo.Items.Clear();
				combo.Items.AddRange(items);
			}
			combo.SelectedIndex = p.TypeSafeValue;
		}

		private void combo_SelectedIndexChanged(object sender, EventArgs e) {
			// Clearing the list leaves no selection and raises this event with -1, which is
			// skipped. Changes made while a value is being shown are dropped by SetValue. The
			// items array is passed on unchanged.
			if (combo.SelectedIndex > -1) SetValue(new SelectableProperty(PropertyName, items, combo.SelectedIndex));
		}
	}
}
