/*
 * An editing control for an AddablePropertyBase that draws nothing beyond the base class row and
 * only keeps the property it was last given. ShowProperty replaces that reference with each value
 * the manager supplies, so AddableProperty follows the displayed time.
 */
using System;
using NiVE2.Plugin.Interface;

namespace NiVE2.Plugin.Controls
{
    /// <summary>
    /// <see cref="AddablePropertyBase"/> の編集コントロール
    /// </summary>
    /// <remarks>
    /// 追加されたプロパティセットの表示と追加・削除は、登録先のマネージャ
    /// (<see cref="IAddablePropertyManager"/>) を使うホスト側のコントロールが行います。
    /// このコントロールはラベルを表示し、マネージャでの変更の開始と終了を知らせます。
    /// </remarks>
    public class AddablePropertyEditControl : PropertyEditControlBase
    {
        private AddablePropertyBase addable;

        /// <summary>
        /// 編集コントロールを作成します
        /// </summary>
        /// <param name="property">編集するプロパティ</param>
        public AddablePropertyEditControl(AddablePropertyBase property)
            : base(property.PropertyName)
        {
            addable = property;
        }

        /// <summary>
        /// 編集するプロパティを取得します
        /// </summary>
        public AddablePropertyBase AddableProperty
        {
            get { return addable; }
        }

        public override Type UseProperetyType()
        {
            // The runtime type is returned, so the concrete derived property class is reported
            // rather than the abstract base.
            return addable.GetType();
        }

        protected override void ShowProperty(PropertyBase property)
        {
            addable = (AddablePropertyBase)property;
        }
    }
}
