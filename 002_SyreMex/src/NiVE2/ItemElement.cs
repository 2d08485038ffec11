/*
 * Wraps one InputChild as a list row, taking its name, category and reference column from the
 * input and its parent.
 */
using System;
using NiVE2.Core;

namespace NiVE2
{
    /// <summary>
    /// アイテムウィンドウに並べる素材1つ
    /// </summary>
    class ItemElement : ItemElementBase
    {
        private InputChild input;

        /// <summary>
        /// 素材の要素を作成する (名前は素材の名前、カテゴリは読み込んだプラグイン、参照は読み込み元のファイル)
        /// </summary>
        public ItemElement(InputChild input)
            : base(input.MediaName)
        {
            this.input = input;
            this.Category = input.Parent.PluginName;
            // A null file name is shown as an empty reference column.
            this.Directory = input.Parent.FileName ?? "";
        }

        /// <summary>
        /// 素材
        /// </summary>
        public InputChild Input
        {
            get { return input; }
        }
    }
}
