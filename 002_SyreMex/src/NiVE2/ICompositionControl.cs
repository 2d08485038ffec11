using System;
using System.Windows.Forms;
using NiVE2.Core;
using NiVE2.Drawing;
using NiVE2.Plugin.Interface;

namespace NiVE2
{
    /// <summary>
    /// コンポジションの項目表示を行うクラス
    /// </summary>
    interface ICompositionControl
    {
        /// <summary>
        /// 解像度の比率
        /// </summary>
        double ResolutionRate { get; set; }

        /// <summary>
        /// 現在のフレームカーソルの位置
        /// </summary>
        double FrameCursor { get; set; }

        /// <summary>
        /// 1秒につきのフレーム数
        /// </summary>
        double FrameRate { get; }

        /// <summary>
        /// コンポジションの長さをフレーム数で返す
        /// </summary>
        double Length { get; }

        /// <summary>
        /// コンポジションプロパティ
        /// </summary>
        ICompositionProperty Composition { get; }

        /// <summary>
        /// フレームカーソルが変更された時に発生するイベント
        /// </summary>
        event EventHandler FrameCursorChanged;

        /// <summary>
        /// 再生を行っている状態でフレームカーソルを変更する
        /// </summary>
        void SetFrameCursorFromPreview(double time);

        /// <summary>
        /// レイヤーを追加する
        /// </summary>
        /// <param name="input">画像等のデータが格納されたインスタンス</param>
        /// <param name="sourceName">画面プロパティでの表示名</param>
        void AddLayer(InputChild input, string sourceName);

        /// <summary>
        /// 効果をレイヤーに追加する
        /// </summary>
        /// <param name="plugin">対象のプラグイン</param>
        void AddEffect(Type plugin);

        /// <summary>
        /// コピー
        /// </summary>
        CopyData Copy();

        /// <summary>
        /// カット
        /// </summary>
        CopyData Cut();

        /// <summary>
        /// ペースト
        /// </summary>
        void Paste(CopyData data);

        /// <summary>
        /// 削除
        /// </summary>
        void Delete();

        /// <summary>
        /// 複製
        /// </summary>
        void Clone();

        /// <summary>
        /// 分割
        /// </summary>
        void Divide();

        /// <summary>
        /// 全選択
        /// </summary>
        void SelectAll();

        /// <summary>
        /// 全選択解除
        /// </summary>
        void RemoveSelectAll();

        /// <summary>
        /// テキストレイヤーを追加する
        /// </summary>
        void AddText();

        /// <summary>
        /// シェイプレイヤーを追加する
        /// </summary>
        void AddShape();

        /// <summary>
        /// ヌルレイヤーを追加する
        /// </summary>
        void AddNullObject();

        /// <summary>
        /// カメラレイヤーを追加する
        /// </summary>
        void AddCamera();

        /// <summary>
        /// ライトレイヤーを追加する
        /// </summary>
        void AddLight();

        /// <summary>
        /// 複数レイヤーの素材を変更する
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="input"></param>
        /// <param name="sourceName">画面プロパティでの表示名</param>
        void ChangeInput(ILayerProperty[] layer, InputChild input, string sourceName);

        /// <summary>
        /// レイヤー操作を開始する
        /// </summary>
        /// <param name="propertyName">同時に操作するプロパティ名</param>
        void StartLayerRealtimeTransform(string[] propertyName);

        /// <summary>
        /// レイヤー操作を終了する
        /// </summary>
        void EndLayerRealtimeTransform();

        /// <summary>
        /// カメラ操作を開始する
        /// </summary>
        /// <param name="propertyName">同時に操作するプロパティ名</param>
        void StartCameraRealtimeTransform(string[] propertyName);

        /// <summary>
        /// カメラ操作を終了する
        /// </summary>
        void EndCameraRealtimeTransform();

        /// <summary>
        /// レイヤーを移動させる
        /// </summary>
        /// <param name="mx">マウスの移動量</param>
        /// <param name="my">マウスの移動量</param>
        /// <param name="mode">変更モード</param>
        void MoveLayer(float mx, float my, PropertyChangeMode mode);

        /// <summary>
        /// レイヤーを回転させる
        /// </summary>
        /// <param name="mx">マウスの移動量</param>
        /// <param name="my">マウスの移動量</param>
        /// <param name="mode">変更モード</param>
        void RotateLayer(float mx, float my, PropertyChangeMode mode);

        /// <summary>
        /// レイヤーを回転させる
        /// </summary>
        /// <param name="mx">マウスの移動量</param>
        /// <param name="my">マウスの移動量</param>
        /// <param name="mode">変更モード</param>
        void RotateZLayer(float mx, float my, PropertyChangeMode mode);

        /// <summary>
        /// レイヤーを拡大させる
        /// </summary>
        /// <param name="mx">マウスの移動量</param>
        /// <param name="my">マウスの移動量</param>
        /// <param name="mode">変更モード</param>
        void ScaleLayer(float mx, float my, PropertyChangeMode mode);

        /// <summary>
        /// カメラをオービットさせる
        /// </summary>
        /// <param name="mx">マウスの移動量</param>
        /// <param name="my">マウスの移動量</param>
        /// <param name="mode">変更モード</param>
        void MoveCameraOrbit(float mx, float my, PropertyChangeMode mode);

        /// <summary>
        /// カメラのX, Yを移動させる
        /// </summary>
        /// <param name="mx">マウスの移動量</param>
        /// <param name="my">マウスの移動量</param>
        /// <param name="mode">変更モード</param>
        void MoveCameraXY(float mx, float my, PropertyChangeMode mode);

        /// <summary>
        /// カメラのZを移動させる
        /// </summary>
        /// <param name="mx">マウスの移動量</param>
        /// <param name="my">マウスの移動量</param>
        /// <param name="mode">変更モード</param>
        void MoveCameraZ(float mx, float my, PropertyChangeMode mode);

        /// <summary>
        /// レイヤーを選択する
        /// </summary>
        void PickLayer(float x, float y, bool ctrl);

        /// <summary>
        /// FrameCursorChangedイベントをForceRenderingを無視して発生させる
        /// </summary>
        void FireFrameCursorChanged();

        /// <summary>
        /// 全てのレイヤーに音声情報があるかチェックする
        /// </summary>
        /// <returns></returns>
        bool CheckAudio();

        /// <summary>
        /// 境界線付きの画像を描画する
        /// </summary>
        /// <param name="image">描画先</param>
        /// <param name="time">描画時間</param>
        NBitmap RenderingBoundingBox(NBitmap image, double time);

        /// <summary>
        /// 画像を描画する
        /// </summary>
        /// <param name="time">描画時間</param>
        NBitmap RenderingImage(double time);

        /// <summary>
        /// 音声を描画する
        /// </summary>
        /// <param name="time">描画開始時間</param>
        /// <param name="length">描画時間長</param>
        byte[] RenderingAudio(double time, double length);

        EffectCollection GetLinkedEffectCollection();
    }
}
