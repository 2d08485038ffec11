using System;

namespace NiVE2
{
    /// <summary>
    /// オブジェクトタイプ
    /// </summary>
    [Serializable]
    enum ObjectType
    {
        /// <summary>
        /// 未接続
        /// </summary>
        None,

        /// <summary>
        /// レイヤー
        /// </summary>
        Layer,

        /// <summary>
        /// 効果
        /// </summary>
        Effect,

        /// <summary>
        /// プロパティ
        /// </summary>
        Property,

        /// <summary>
        /// キーフレーム
        /// </summary>
        KeyFrame
    }
}
