/*
 * Carries the items being dragged. ToArray returns a shallow copy, so callers can't change the
 * stored array, though the items themselves are shared.
 */
namespace NiVE2
{
    /// <summary>
    /// ドラッグ＆ドロップで運ぶアイテム（データ形式名は"NiVE2.DragItemData"）
    /// </summary>
    class DragItemData
    {
        private ItemElementBase[] items;

        /// <summary>
        /// 運ぶアイテムを指定して作成します
        /// </summary>
        public DragItemData(ItemElementBase[] items)
        {
            // Keeps the caller's array as given, with no copy on the way in.
            this.items = items;
        }

        /// <summary>
        /// 運ぶアイテムを配列で返します
        /// </summary>
        public ItemElementBase[] ToArray()
        {
            return (ItemElementBase[])items.Clone();
        }
    }
}
