using System;
using System.Drawing;
using NiVE2.Core;
using NiVE2.Data.Project;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Utils;
using NiVE2.Utils;

namespace NiVE2.CodeDom.Automation
{
    /// <summary>
    /// オートメーションのコードからプロジェクトを操作するためのマネージャ
    /// </summary>
    /// <remarks>
    /// 操作はすべて履歴に残り、元に戻すことができます。
    /// </remarks>
    public interface IAutomationManager
    {
        #region レイヤーのスイッチ

        /// <summary>映像のオンオフを切り替えます</summary>
        void ChangeEnableVideo(ILayer layer, bool enable);
        /// <summary>映像のオンオフを切り替えます</summary>
        void ChangeEnableVideo(ILayer[] layer, bool enable);
        /// <summary>音声のオンオフを切り替えます</summary>
        void ChangeEnableAudio(ILayer layer, bool enable);
        /// <summary>音声のオンオフを切り替えます</summary>
        void ChangeEnableAudio(ILayer[] layer, bool enable);
        /// <summary>シャイのオンオフを切り替えます</summary>
        void ChangeEnableShy(ILayer layer, bool enable);
        /// <summary>シャイのオンオフを切り替えます</summary>
        void ChangeEnableShy(ILayer[] layer, bool enable);
        /// <summary>高画質描画のオンオフを切り替えます</summary>
        void ChangeEnableHighRenderingQuality(ILayer layer, bool enable);
        /// <summary>高画質描画のオンオフを切り替えます</summary>
        void ChangeEnableHighRenderingQuality(ILayer[] layer, bool enable);
        /// <summary>レイヤーのエフェクトのオンオフを切り替えます</summary>
        void ChangeEnableEffect(ILayer layer, bool enable);
        /// <summary>レイヤーのエフェクトのオンオフを切り替えます</summary>
        void ChangeEnableEffect(ILayer[] layer, bool enable);
        /// <summary>モーションブラーのオンオフを切り替えます</summary>
        void ChangeEnableMotionBlur(ILayer layer, bool enable);
        /// <summary>モーションブラーのオンオフを切り替えます</summary>
        void ChangeEnableMotionBlur(ILayer[] layer, bool enable);
        /// <summary>3D レイヤーのオンオフを切り替えます</summary>
        void ChangeEnable3D(ILayer layer, bool enable);
        /// <summary>3D レイヤーのオンオフを切り替えます</summary>
        void ChangeEnable3D(ILayer[] layer, bool enable);
        /// <summary>フレームブレンドモードを変更します</summary>
        void ChangeFrameBlendMode(ILayer layer, FrameBlendMode blendMode);
        /// <summary>フレームブレンドモードを変更します</summary>
        void ChangeFrameBlendMode(ILayer[] layer, FrameBlendMode blendMode);
        /// <summary>エフェクトのオンオフを切り替えます</summary>
        void ChangeEnableEffect(IEffect effect, bool enable);
        /// <summary>エフェクトのオンオフを切り替えます</summary>
        void ChangeEnableEffect(IEffect[] effect, bool enable);

        #endregion

        #region 名前と時間

        /// <summary>レイヤーの名前を変更します</summary>
        void ChangeLayerName(ILayer layer, string name);
        /// <summary>エフェクトの名前を変更します</summary>
        void ChangeEffectName(IEffect effect, string name);
        /// <summary>レイヤーのデュレーションと逆再生を変更します</summary>
        void ChangeDuration(ILayer layer, double time, bool reverse);
        /// <summary>レイヤーの開始時間を変更します</summary>
        void ChangeLayerTime(ILayer layer, double time);
        /// <summary>レイヤーの開始時間を変更します</summary>
        void ChangeLayerTime(ILayer[] layer, double time);
        /// <summary>レイヤーのインポイントを変更します</summary>
        void ChangeInPoint(ILayer layer, double time);
        /// <summary>レイヤーのインポイントを変更します</summary>
        void ChangeInPoint(ILayer[] layer, double time);
        /// <summary>レイヤーのアウトポイントを変更します</summary>
        void ChangeOutPoint(ILayer layer, double time);
        /// <summary>レイヤーのアウトポイントを変更します</summary>
        void ChangeOutPoint(ILayer[] layer, double time);
        /// <summary>コンポジションの設定を変更します</summary>
        void ChangeCompositionSetting(IComposition composition, CompositionSetting setting);
        /// <summary>親レイヤーを変更します (null で親なし)</summary>
        void ChangeParent(ILayer layer, ILayer newParent);
        /// <summary>親レイヤーを変更します (null で親なし)</summary>
        void ChangeParent(ILayer[] layer, ILayer newParent);
        /// <summary>親レイヤーを、指定した時間の状態を基準にして変更します</summary>
        void ChangeParent(ILayer layer, ILayer newParent, double setTime);
        /// <summary>親レイヤーを、指定した時間の状態を基準にして変更します</summary>
        void ChangeParent(ILayer[] layer, ILayer newParent, double setTime);

        #endregion

        #region コンポジションのスイッチ

        /// <summary>コンポジションのシャイスイッチを切り替えます</summary>
        void ChangeShyCompositionSwitch(IComposition composition, bool enable);
        /// <summary>コンポジションのシャイスイッチを切り替えます</summary>
        void ChangeShyCompositionSwitch(IComposition[] composition, bool enable);
        /// <summary>コンポジションのフレームブレンドスイッチを切り替えます</summary>
        void ChangeFrameBlendCompositionSwitch(IComposition composition, bool enable);
        /// <summary>コンポジションのフレームブレンドスイッチを切り替えます</summary>
        void ChangeFrameBlendCompositionSwitch(IComposition[] composition, bool enable);
        /// <summary>コンポジションのモーションブラースイッチを切り替えます</summary>
        void ChangeMotionBlurCompositionSwitch(IComposition composition, bool enable);
        /// <summary>コンポジションのモーションブラースイッチを切り替えます</summary>
        void ChangeMotionBlurCompositionSwitch(IComposition[] composition, bool enable);
        /// <summary>コンポジションの解像度を変更します</summary>
        void ChangeResolutionRate(IComposition composition, ResolutionRateMode mode);
        /// <summary>コンポジションの解像度を変更します</summary>
        void ChangeResolutionRate(IComposition[] composition, ResolutionRateMode mode);

        #endregion

        #region 取得と読み込み

        /// <summary>プロジェクトのコンポジションをすべて取得します</summary>
        IComposition[] GetComposition();
        /// <summary>アイテムウィンドウの入力をすべて取得します</summary>
        InputChild[] GetInputChild();
        /// <summary>レンダラプラグインをすべて取得します</summary>
        ReadOnlyDictionary<string, Type> GetAllRendererPlugin();
        /// <summary>名前からレンダラプラグインを取得します (ない場合は null)</summary>
        Type GetRendererPlugin(string pluginName);
        /// <summary>入力プラグインをすべて取得します</summary>
        ReadOnlyDictionary<string, Type> GetAllInputPlugin();
        /// <summary>名前から入力プラグインを取得します (ない場合は null)</summary>
        Type GetInputPlugin(string pluginName);
        /// <summary>エフェクトプラグインをすべて取得します</summary>
        ReadOnlyDictionary<string, Type> GetAllEffectPlugin();
        /// <summary>名前からエフェクトプラグインを取得します (ない場合は null)</summary>
        Type GetEffectPlugin(string pluginName);
        /// <summary>ファイルを指定した入力プラグインで読み込みます</summary>
        InputChild[] LoadFile(string itemDirectory, Type plugin, string[] file);
        /// <summary>平面 (単色画像) の入力を作成します</summary>
        InputChild[] NewColorImage(string itemDirectory, Color color, Size size);
        /// <summary>コンポジションを作成します</summary>
        InputChild[] NewComposition(string itemDirectory, CompositionSetting setting);

        #endregion

        #region レイヤーとエフェクトの追加

        /// <summary>入力をレイヤーとしてコンポジションに追加します</summary>
        ILayer AddLayer(IComposition composition, InputChild input, string sourceName);
        /// <summary>テキストレイヤーを追加します</summary>
        ILayer AddText(IComposition composition);
        /// <summary>シェイプレイヤーを追加します</summary>
        ILayer AddShape(IComposition composition);
        /// <summary>カメラレイヤーを追加します</summary>
        ILayer AddCamera(IComposition composition);
        /// <summary>ヌルオブジェクトを追加します</summary>
        ILayer AddNullObject(IComposition composition);
        /// <summary>ライトレイヤーを追加します</summary>
        ILayer AddLight(IComposition composition);
        /// <summary>エフェクトをレイヤーに追加します</summary>
        IEffect AddEffect(ILayer layer, Type effect);

        #endregion

        #region コピー・切り取り・貼り付け・分割

        /// <summary>レイヤーをデータ化します</summary>
        LayerData CopyLayer(ILayer layer);
        /// <summary>レイヤーをデータ化します</summary>
        LayerData[] CopyLayer(ILayer[] layer);
        /// <summary>レイヤーをデータ化して削除します</summary>
        LayerData CutLayer(ILayer layer);
        /// <summary>レイヤーをデータ化して削除します</summary>
        LayerData[] CutLayer(ILayer[] layer);
        /// <summary>データからレイヤーを作成します</summary>
        ILayer PasteLayer(IComposition composition, LayerData data);
        /// <summary>データからレイヤーを作成します</summary>
        ILayer[] PasteLayer(IComposition composition, LayerData[] data);
        /// <summary>レイヤーを指定した時間で二つに分割します</summary>
        ILayer DivideLayer(ILayer layer, double divideTime);
        /// <summary>レイヤーを指定した時間で二つに分割します</summary>
        ILayer[] DivideLayer(ILayer[] layer, double divideTime);
        /// <summary>エフェクトをデータ化します</summary>
        EffectData CopyEffect(IEffect effect);
        /// <summary>エフェクトをデータ化します</summary>
        EffectData[] CopyEffect(IEffect[] effect);
        /// <summary>エフェクトをデータ化して削除します</summary>
        EffectData CutEffect(IEffect effect);
        /// <summary>エフェクトをデータ化して削除します</summary>
        EffectData[] CutEffect(IEffect[] effect);
        /// <summary>データからエフェクトを作成します</summary>
        IEffect PasteEffect(ILayer layer, EffectData data);
        /// <summary>データからエフェクトを作成します</summary>
        IEffect[] PasteEffect(ILayer layer, EffectData[] data);

        #endregion

        #region プロパティとキーフレーム

        /// <summary>レイヤーが持つプロパティの名前をすべて返します</summary>
        string[] GetPropertyNames(ILayer layer);
        /// <summary>エフェクトが持つプロパティの名前をすべて返します</summary>
        string[] GetPropertyNames(IEffect effect);
        /// <summary>プロパティがキーフレームを作るかどうかを返します</summary>
        bool GetMakeKeyFrame(ILayer layer, string propertyName);
        /// <summary>プロパティがキーフレームを作るかどうかを返します</summary>
        bool GetMakeKeyFrame(IEffect effect, string propertyName);
        /// <summary>プロパティがキーフレームを作るかどうかを変更します</summary>
        void ChangeMakeKeyFrame(ILayer layer, string propertyName, bool enable);
        /// <summary>プロパティがキーフレームを作るかどうかを変更します</summary>
        void ChangeMakeKeyFrame(IEffect effect, string propertyName, bool enable);
        /// <summary>指定した時間のプロパティの値を取得します</summary>
        PropertyBase GetProperty(ILayer layer, string propertyName, double time);
        /// <summary>指定した時間のプロパティの値を取得します</summary>
        PropertyBase GetProperty(IEffect effect, string propertyName, double time);
        /// <summary>プロパティの値を指定した時間に設定します</summary>
        void SetProperty(ILayer layer, PropertyBase property, double time);
        /// <summary>プロパティの値を指定した時間に設定します</summary>
        void SetProperty(IEffect effect, PropertyBase property, double time);
        /// <summary>条件に一致する最初のキーフレームを返します (ない場合は null)</summary>
        KeyFrame FindKeyFrame(ILayer layer, string propertyName, Predicate<KeyFrame> match);
        /// <summary>条件に一致する最初のキーフレームを返します (ない場合は null)</summary>
        KeyFrame FindKeyFrame(IEffect effect, string propertyName, Predicate<KeyFrame> match);
        /// <summary>キーフレームを追加します</summary>
        void AddKeyFrame(ILayer layer, KeyFrame keyFrame);
        /// <summary>キーフレームを追加します</summary>
        void AddKeyFrame(IEffect effect, KeyFrame keyFrame);
        /// <summary>指定した時間のキーフレームを削除します</summary>
        void RemoveKeyFrame(ILayer layer, string propertyName, double time);
        /// <summary>指定した時間のキーフレームを削除します</summary>
        void RemoveKeyFrame(IEffect effect, string propertyName, double time);

        #endregion
    }
}
