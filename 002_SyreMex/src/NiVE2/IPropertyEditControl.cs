using System;
using System.Windows.Forms;
using NiVE2.Core;

namespace NiVE2
{
    /// <summary>
    /// プロパティ編集時に使用するコントロールのインターフェース
    /// </summary>
    interface IPropertyEditControl : IUsePropertyControl
    {
        /// <summary>
        /// プロパティ名
        /// </summary>
        string PropertyName { get; }

        /// <summary>
        /// プロパティタイプ
        /// </summary>
        Type PropertyType { get; }

        /// <summary>
        /// 親のコントロール
        /// </summary>
        IPropertyEditControl ParentControl { get; set; }
    }
}
