using System;
using System.Collections.Generic;
using NiVE2.CodeDom.Expression;
using NiVE2.Core;
using NiVE2.Core.Input;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Utils;

namespace NiVE2.Data.Project
{
    /// <summary>
    /// レイヤーを保存・コピーするときのデータ
    /// </summary>
    /// <remarks>
    /// 素材は入力の識別情報と素材の番号で持ち、貼り付けるときにプロジェクトの入力から探します。
    /// </remarks>
    [Serializable]
    public class LayerData
    {
        /// <summary>
        /// レイヤーの識別番号を取得または設定します
        /// </summary>
        internal int ItemCode { get; set; }

        /// <summary>
        /// コピー元のコンポジションの識別番号を取得または設定します
        /// </summary>
        internal int CompositionCode { get; set; }

        /// <summary>
        /// レイヤーの名前を取得または設定します
        /// </summary>
        internal string ItemName { get; set; }

        /// <summary>
        /// 素材の名前を取得または設定します
        /// </summary>
        internal string BaseItemName { get; set; }

        /// <summary>
        /// コンポジションの中での並び順を取得または設定します
        /// </summary>
        public int Turn { get; set; }

        /// <summary>
        /// 素材の入力を取得または設定します (特殊なレイヤーでは null)
        /// </summary>
        internal InputData Input { get; set; }

        /// <summary>
        /// 入力の中の素材の番号を取得または設定します
        /// </summary>
        internal int ChildCode { get; set; }

        /// <summary>
        /// 素材が映像を持っているかどうかを取得または設定します
        /// </summary>
        internal bool HaveVideo { get; set; }

        /// <summary>
        /// 素材が音声を持っているかどうかを取得または設定します
        /// </summary>
        internal bool HaveAudio { get; set; }

        /// <summary>
        /// 素材が静止画かどうかを取得または設定します
        /// </summary>
        internal bool IsImage { get; set; }

        /// <summary>
        /// 特殊なレイヤーの種類を取得または設定します
        /// </summary>
        internal SpecialItemType SpecialItemType { get; set; }

        /// <summary>
        /// レイヤーの位置 (コンポジションの時間) を取得または設定します
        /// </summary>
        internal double Position { get; set; }

        /// <summary>
        /// 開始点 (レイヤーの位置からの時間) を取得または設定します
        /// </summary>
        public double InPoint { get; set; }

        /// <summary>
        /// 終了点 (レイヤーの位置からの時間) を取得または設定します
        /// </summary>
        public double OutPoint { get; set; }

        /// <summary>
        /// デュレーションを取得または設定します
        /// </summary>
        internal double Duration { get; set; }

        /// <summary>
        /// 逆再生するかどうかを取得または設定します
        /// </summary>
        internal bool EnableReverse { get; set; }

        /// <summary>
        /// レイヤースイッチ (映像・音声・シャイ・高画質・エフェクト・モーションブラー・3D・エクスプレッション) を取得または設定します
        /// </summary>
        internal bool[] Switches { get; set; }

        /// <summary>
        /// フレームブレンドモードを取得または設定します
        /// </summary>
        internal FrameBlendMode FrameBlendMode { get; set; }

        /// <summary>
        /// 親レイヤーの識別番号を取得または設定します (親がない場合は 0)
        /// </summary>
        internal int ParentCode { get; set; }

        /// <summary>
        /// 親レイヤーを設定した時間を取得または設定します
        /// </summary>
        internal double ParentMatrixSetTime { get; set; }

        /// <summary>
        /// 親レイヤーを設定したときの親のプロパティを取得または設定します
        /// </summary>
        internal Dictionary<string, PropertyBase> ParentProperty { get; set; }

        /// <summary>
        /// レイヤーのプロパティ (トランスフォームなど) を取得または設定します
        /// </summary>
        internal PropertyManager[] LayerMaterial { get; set; }

        /// <summary>
        /// エフェクトを取得または設定します
        /// </summary>
        internal EffectData[] Effects { get; set; }

        /// <summary>
        /// レイヤーのプロパティのエクスプレッションを取得または設定します
        /// </summary>
        internal ExpressionData LayerMaterialExpression { get; set; }

        /// <summary>
        /// 素材のプロパティのエクスプレッションを取得または設定します
        /// </summary>
        internal ExpressionData InputMaterialExpression { get; set; }
    }
}
