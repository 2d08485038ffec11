using System;
using NiVE2.Data;
using NiVE2.Data.Project;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Utils;
using NiVE2.Utils;

namespace NiVE2.Core
{
    /// <summary>
    /// コンポジションに置いたレイヤー
    /// </summary>
    /// <remarks>
    /// 時間の基準はレイヤーの位置 (<see cref="Position"/>、コンポジションの時間) です。
    /// 開始点・終了点とキーフレームの時間は位置からの秒数で表します。
    /// </remarks>
    interface ILayerProperty
    {
        #region 識別

        /// <summary>
        /// レイヤーの識別番号 (コンポジションの中で一意) を取得します
        /// </summary>
        int ItemCode { get; }

        /// <summary>
        /// レイヤーの名前を取得または設定します
        /// </summary>
        string ItemName { get; set; }

        /// <summary>
        /// 素材の名前を取得します
        /// </summary>
        string BaseItemName { get; }

        /// <summary>
        /// コンポジションの中での並び順 (0 が最も手前) を取得または設定します
        /// </summary>
        int Turn { get; set; }

        /// <summary>
        /// レイヤーを置いたコンポジションを取得します
        /// </summary>
        ICompositionProperty CompositionProperty { get; }

        #endregion

        #region 素材

        /// <summary>
        /// 素材を取得します
        /// </summary>
        InputChild Input { get; }

        /// <summary>
        /// 特殊なレイヤーの種類を取得します
        /// </summary>
        SpecialItemType SpecialItemType { get; }

        /// <summary>
        /// 特殊なレイヤー (素材を持たないレイヤー) かどうかを取得します
        /// </summary>
        bool IsSpecialItem { get; }

        /// <summary>
        /// 映像を持っているかどうかを取得します
        /// </summary>
        bool HaveVideo { get; }

        /// <summary>
        /// 音声を持っているかどうかを取得します
        /// </summary>
        bool HaveAudio { get; }

        /// <summary>
        /// 静止画かどうかを取得します
        /// </summary>
        bool IsImage { get; }

        #endregion

        #region 時間

        /// <summary>
        /// レイヤーの位置 (コンポジションの時間) を取得または設定します
        /// </summary>
        double Position { get; set; }

        /// <summary>
        /// 開始点を取得または設定します
        /// </summary>
        double InPoint { get; set; }

        /// <summary>
        /// 終了点を取得または設定します
        /// </summary>
        double OutPoint { get; set; }

        /// <summary>
        /// 素材全体を置いたときの長さを取得または設定します (変えると素材が伸縮します)
        /// </summary>
        double Duration { get; set; }

        /// <summary>
        /// 逆再生するかどうかを取得または設定します
        /// </summary>
        bool EnableReverse { get; set; }

        /// <summary>
        /// 開始点・終了点をコンポジションの時間で動かさずに、素材の位置をずらします
        /// </summary>
        /// <param name="time">ずらす時間 (素材の範囲を超える分はずらしません)</param>
        void MoveSlip(double time);

        #endregion

        #region スイッチ

        /// <summary>
        /// 映像を使うかどうかを取得または設定します
        /// </summary>
        bool EnableVideo { get; set; }

        /// <summary>
        /// 音声を使うかどうかを取得または設定します
        /// </summary>
        bool EnableAudio { get; set; }

        /// <summary>
        /// シャイ (タイムラインで隠す) かどうかを取得または設定します
        /// </summary>
        bool Shy { get; set; }

        /// <summary>
        /// 高画質で描画するかどうかを取得または設定します
        /// </summary>
        bool EnableHighRenderingQuality { get; set; }

        /// <summary>
        /// エフェクトを使うかどうかを取得または設定します
        /// </summary>
        bool EnableEffect { get; set; }

        /// <summary>
        /// モーションブラーを使うかどうかを取得または設定します
        /// </summary>
        bool EnableMotionBlur { get; set; }

        /// <summary>
        /// 3D レイヤーかどうかを取得または設定します
        /// </summary>
        bool Enable3D { get; set; }

        /// <summary>
        /// レイヤーのエクスプレッションを使うかどうかを取得または設定します
        /// </summary>
        bool EnableLayerExpression { get; set; }

        /// <summary>
        /// フレームブレンドモードを取得または設定します
        /// </summary>
        FrameBlendMode FrameBlendMode { get; set; }

        #endregion

        #region 親子関係

        /// <summary>
        /// 親レイヤーを取得または設定します (設定すると親を設定した時間は -1、つまり位置の補正なしになります)
        /// </summary>
        ILayerProperty Parent { get; set; }

        /// <summary>
        /// 親レイヤーを設定した時間を取得します
        /// </summary>
        /// <remarks>
        /// 0 以上のときは、その時間の親の変換を打ち消してから親の変換をかけるので、親を設定してもレイヤーは動きません。
        /// 負のときは補正せず、親の変換をそのままかけます。
        /// </remarks>
        double ParentMatrixSetTime { get; }

        /// <summary>
        /// 親レイヤーを設定したときの親のプロパティを取得します (補正しない場合は null)
        /// </summary>
        ReadOnlyDictionary<string, PropertyBase> ParentProperty { get; }

        /// <summary>
        /// 親レイヤーを設定した時間を変え、その時間の親のプロパティを記録します
        /// </summary>
        /// <param name="time">コンポジションの時間 (負の場合は補正しません)</param>
        void SetParentSetTime(double time);

        /// <summary>
        /// 親レイヤーを設定した時間と、そのときの親のプロパティを設定します
        /// </summary>
        /// <param name="time">コンポジションの時間</param>
        /// <param name="property">親のプロパティ</param>
        void SetParentSetTime(double time, ReadOnlyDictionary<string, PropertyBase> property);

        /// <summary>
        /// このレイヤーを指定したレイヤーの親にできるかどうか (指定したレイヤー自身やその子孫でないか) を取得します
        /// </summary>
        /// <param name="layer">子にするレイヤー</param>
        bool CheckParent(ILayerProperty layer);

        /// <summary>
        /// このレイヤーを親とするレイヤーを取得します
        /// </summary>
        ILayerProperty[] GetChildren();

        #endregion

        #region プロパティ

        /// <summary>
        /// レイヤーのプロパティ (トランスフォームなど) のマネージャを取得します
        /// </summary>
        IPropertyManager[] GetLayerMaterialManager();

        /// <summary>
        /// 素材のプロパティのマネージャを取得します
        /// </summary>
        IPropertyManager[] GetInputMaterialManager();

        /// <summary>
        /// レイヤーのプロパティの編集コントロールを作成します (マネージャに登録済み)
        /// </summary>
        PropertyEditControlBase[] GetLayerMaterialControl();

        /// <summary>
        /// 素材のプロパティの編集コントロールを作成します (マネージャに登録済み)
        /// </summary>
        PropertyEditControlBase[] GetInputMaterialControl();

        /// <summary>
        /// レイヤーのプロパティにかけるエクスプレッションを取得します
        /// </summary>
        Expression LayerMaterialExpression { get; }

        /// <summary>
        /// 素材のプロパティにかけるエクスプレッションを取得します
        /// </summary>
        Expression InputMaterialExpression { get; }

        #endregion

        #region エフェクト

        /// <summary>
        /// エフェクトの数を取得します
        /// </summary>
        int Count { get; }

        /// <summary>
        /// エフェクトプラグインから新しいエフェクトを作成して最後に追加します
        /// </summary>
        /// <param name="plugin">エフェクトプラグインの型</param>
        IEffectProperty AddEffect(Type plugin);

        /// <summary>
        /// 取り除いたエフェクトを元の並び順に戻します
        /// </summary>
        /// <param name="effect">エフェクト</param>
        IEffectProperty AddEffect(IEffectProperty effect);

        /// <summary>
        /// 取り除いたエフェクトをまとめて元の並び順に戻します
        /// </summary>
        /// <param name="effect">エフェクト</param>
        void AddEffectRange(IEffectProperty[] effect);

        /// <summary>
        /// エフェクトを取り除きます
        /// </summary>
        /// <param name="effect">エフェクト</param>
        void RemoveEffect(IEffectProperty effect);

        /// <summary>
        /// エフェクトをまとめて取り除きます
        /// </summary>
        /// <param name="effect">エフェクト</param>
        void RemoveEffectRange(IEffectProperty[] effect);

        /// <summary>
        /// 識別番号からエフェクトを探します
        /// </summary>
        /// <param name="code">識別番号</param>
        /// <returns>エフェクト (ない場合は null)</returns>
        IEffectProperty FindEffect(int code);

        /// <summary>
        /// エフェクトを並び順で取得します
        /// </summary>
        IEffectProperty[] GetEffectProperty();

        /// <summary>
        /// エフェクトの並び順を変えます (ほかのエフェクトの並び順は変えません)
        /// </summary>
        /// <param name="effect">エフェクト</param>
        /// <param name="turn">新しい並び順</param>
        void TurnChange(IEffectProperty effect, int turn);

        /// <summary>
        /// エフェクトを並び順で並べ直し、並び順を 0 からの連番にします
        /// </summary>
        void SortEffect();

        /// <summary>
        /// エフェクトの保存データを作成します
        /// </summary>
        /// <param name="effect">エフェクト</param>
        EffectData[] CopyEffect(IEffectProperty[] effect);

        /// <summary>
        /// エフェクトの保存データを作成して取り除きます
        /// </summary>
        /// <param name="effect">エフェクト</param>
        EffectData[] CutEffect(IEffectProperty[] effect);

        /// <summary>
        /// 保存データからエフェクトを作成して最後に追加します
        /// </summary>
        /// <param name="data">保存データ</param>
        /// <returns>追加したエフェクト (プラグインがないものは除きます)</returns>
        IEffectProperty[] PasteEffect(EffectData[] data);

        #endregion

        /// <summary>
        /// 保存データを作成します
        /// </summary>
        LayerData SaveData();
    }
}
