namespace NiVE2.Core
{
    /// <summary>
    /// 素材を持たない特殊なレイヤーの種類
    /// </summary>
    enum SpecialItemType
    {
        /// <summary>通常のレイヤー（素材を持つ）</summary>
        None,
        /// <summary>カメラ</summary>
        Camera,
        /// <summary>ライト</summary>
        Light,
        /// <summary>テキスト</summary>
        Text,
        /// <summary>シェイプ</summary>
        Shape,
        /// <summary>ヌルオブジェクト</summary>
        Empty
    }
}
