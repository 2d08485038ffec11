using System;
using NiVE2.Core;

namespace NiVE2.Data.Project
{
    /// <summary>
    /// コンポジションを保存するときのデータ
    /// </summary>
    [Serializable]
    class CompositionData
    {
        /// <summary>
        /// コンポジションの識別番号を取得または設定します
        /// </summary>
        public int ItemCode { get; set; }

        /// <summary>
        /// 設定を取得または設定します
        /// </summary>
        public CompositionSetting Setting { get; set; }

        /// <summary>
        /// レンダラの設定を取得または設定します
        /// </summary>
        public RendererSetting RendererSetting { get; set; }

        /// <summary>
        /// プレビューの解像度の比率を取得または設定します
        /// </summary>
        public double ResolutionRate { get; set; }

        /// <summary>
        /// シャイ・フレームブレンド・モーションブラーのスイッチを取得または設定します
        /// </summary>
        public bool[] Switches { get; set; }

        /// <summary>
        /// レイヤーを取得または設定します
        /// </summary>
        public LayerData[] Layers { get; set; }
    }
}
