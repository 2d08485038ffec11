using System;
using System.Collections.Generic;
using System.Drawing;
using NiVE2.Data.Project;
using NiVE2.Drawing;
using NiVE2.Plugin.Utils;

namespace NiVE2.Core
{
    /// <summary>
    /// コンポジション
    /// </summary>
    /// <remarks>
    /// レイヤーは並び順 (<see cref="ILayerProperty.Turn"/>) で管理され、0 が最も手前です。
    /// </remarks>
    interface ICompositionProperty
    {
        #region 設定

        /// <summary>
        /// コンポジションの識別番号 (プロジェクトの中で一意) を取得します
        /// </summary>
        int ItemCode { get; }

        /// <summary>
        /// コンポジションの名前を取得します
        /// </summary>
        string ItemName { get; }

        /// <summary>
        /// 設定を取得または設定します (レンダラを変えるとレンダラの設定は初期値に戻ります)
        /// </summary>
        CompositionSetting Setting { get; set; }

        /// <summary>
        /// 大きさを取得します
        /// </summary>
        Size Size { get; }

        /// <summary>
        /// フレームレートを取得します
        /// </summary>
        double FrameRate { get; }

        /// <summary>
        /// 長さ (秒) を取得します
        /// </summary>
        double Length { get; }

        /// <summary>
        /// プレビューの解像度の比率 (1 がフル画質) を取得または設定します
        /// </summary>
        double ResolutionRate { get; set; }

        /// <summary>
        /// 状態を取得または設定します (書き出し中は常にフル画質で描画します)
        /// </summary>
        CompositionState State { get; set; }

        /// <summary>
        /// シャイのレイヤーを隠すかどうかを取得または設定します
        /// </summary>
        bool EnableShy { get; set; }

        /// <summary>
        /// フレームブレンドを使うかどうかを取得または設定します
        /// </summary>
        bool EnableFrameBlend { get; set; }

        /// <summary>
        /// モーションブラーを使うかどうかを取得または設定します
        /// </summary>
        bool EnableMotionBlur { get; set; }

        #endregion

        #region レンダラ

        /// <summary>
        /// レンダラが対応するレイヤースイッチを取得します
        /// </summary>
        LayerSwitch GetSupport();

        /// <summary>
        /// レンダラの設定の複製を取得します (設定を持たないレンダラは null)
        /// </summary>
        RendererSetting GetRendererSetting();

        /// <summary>
        /// レンダラの設定を設定します
        /// </summary>
        /// <param name="setting">設定 (複製して持ちます)</param>
        void SetRendererSetting(RendererSetting setting);

        /// <summary>
        /// レンダラの設定ウインドウを表示します
        /// </summary>
        /// <returns>設定が変更されたかどうか</returns>
        bool ShowRendererSettingWindow();

        #endregion

        #region レイヤー

        /// <summary>
        /// レイヤーの数を取得します
        /// </summary>
        int Count { get; }

        /// <summary>
        /// レイヤーを並び順で取得します
        /// </summary>
        ILayerProperty[] GetLayerProperty();

        /// <summary>
        /// 識別番号からレイヤーを探します
        /// </summary>
        /// <param name="code">識別番号</param>
        /// <returns>レイヤー (ない場合は null)</returns>
        ILayerProperty FindLayer(int code);

        /// <summary>
        /// 指定した素材を使っているレイヤーを探します
        /// </summary>
        /// <param name="input">素材</param>
        IEnumerable<ILayerProperty> FindInput(InputChild input);

        /// <summary>
        /// 素材のレイヤーを最も手前に追加します
        /// </summary>
        /// <param name="input">素材</param>
        /// <param name="sourceName">素材の名前</param>
        /// <returns>追加したレイヤー (このコンポジション自身を含むコンポジションの場合は null)</returns>
        ILayerProperty AddLayer(InputChild input, string sourceName);

        /// <summary>
        /// 取り除いたレイヤーを元の並び順に戻します
        /// </summary>
        /// <param name="layer">レイヤー</param>
        /// <returns>戻したレイヤー</returns>
        ILayerProperty AddLayer(ILayerProperty layer);

        /// <summary>
        /// 取り除いたレイヤーをまとめて元の並び順に戻します
        /// </summary>
        /// <param name="layer">レイヤー</param>
        /// <returns>戻したレイヤー</returns>
        ILayerProperty[] AddLayerRange(ILayerProperty[] layer);

        /// <summary>
        /// テキストレイヤーを最も手前に追加します
        /// </summary>
        ILayerProperty AddText();

        /// <summary>
        /// シェイプレイヤーを最も手前に追加します
        /// </summary>
        ILayerProperty AddShape();

        /// <summary>
        /// Null オブジェクトを最も手前に追加します
        /// </summary>
        ILayerProperty AddNullObject();

        /// <summary>
        /// カメラを最も手前に追加します
        /// </summary>
        ILayerProperty AddCamera();

        /// <summary>
        /// ライトを最も手前に追加します
        /// </summary>
        ILayerProperty AddLight();

        /// <summary>
        /// レイヤーを取り除きます (子レイヤーは親がなくなります)
        /// </summary>
        /// <param name="layer">レイヤー</param>
        void RemoveLayer(ILayerProperty layer);

        /// <summary>
        /// レイヤーをまとめて取り除きます
        /// </summary>
        /// <param name="layer">レイヤー</param>
        void RemoveLayerRange(ILayerProperty[] layer);

        /// <summary>
        /// レイヤーの素材を入れ替えた新しいレイヤーを作り、元のレイヤーと置き換えます
        /// </summary>
        /// <param name="layer">元のレイヤー</param>
        /// <param name="input">新しい素材</param>
        /// <param name="sourceName">素材の名前</param>
        /// <returns>新しいレイヤー (入れ替えられない場合は null)</returns>
        ILayerProperty ChangeInput(ILayerProperty layer, InputChild input, string sourceName);

        /// <summary>
        /// レイヤーの保存データを作成します
        /// </summary>
        /// <param name="layer">レイヤー</param>
        LayerData[] CopyLayer(ILayerProperty[] layer);

        /// <summary>
        /// レイヤーの保存データを作成して取り除きます
        /// </summary>
        /// <param name="layer">レイヤー</param>
        LayerData[] CutLayer(ILayerProperty[] layer);

        /// <summary>
        /// 保存データからレイヤーを作成し、データの並び順に挿入します
        /// </summary>
        /// <param name="data">保存データ</param>
        /// <returns>追加したレイヤー (素材を追加できないものは除きます)</returns>
        ILayerProperty[] PasteLayer(LayerData[] data);

        /// <summary>
        /// レイヤーの並び順を変えます (ほかのレイヤーの並び順は変えません)
        /// </summary>
        /// <param name="layer">レイヤー</param>
        /// <param name="turn">新しい並び順</param>
        void TurnChange(ILayerProperty layer, int turn);

        /// <summary>
        /// レイヤーを並び順で並べ直し、並び順を 0 からの連番にします
        /// </summary>
        void SortLayer();

        #endregion

        #region 描画

        /// <summary>
        /// 指定した時間に使うカメラを取得します
        /// </summary>
        /// <param name="time">コンポジションの時間</param>
        /// <returns>カメラ (ない場合は null)</returns>
        ILayerProperty GetActiveCamera(double time);

        /// <summary>
        /// 指定した時間のカメラのビュー行列を取得します (カメラがない場合は既定のカメラ)
        /// </summary>
        /// <param name="time">コンポジションの時間</param>
        Matrix4D GetCameraMatrix(double time);

        /// <summary>
        /// 指定した点に見えている最も手前のレイヤーを探します
        /// </summary>
        /// <param name="x">X 座標 (コンポジションの座標)</param>
        /// <param name="y">Y 座標 (コンポジションの座標)</param>
        /// <param name="time">コンポジションの時間</param>
        /// <returns>レイヤー (ない場合は null)</returns>
        ILayerProperty PickLayer(float x, float y, double time);

        /// <summary>
        /// 指定した時間の画像を描画します
        /// </summary>
        /// <param name="time">コンポジションの時間</param>
        /// <returns>コンポジションの大きさの画像</returns>
        NBitmap RenderingImage(double time);

        /// <summary>
        /// レイヤーの境界ボックスを画像に描きます
        /// </summary>
        /// <param name="image">コンポジションの画像</param>
        /// <param name="layer">レイヤー</param>
        /// <param name="time">コンポジションの時間</param>
        /// <param name="color">線の色</param>
        /// <returns>描いた画像</returns>
        NBitmap RenderingBoundingBox(NBitmap image, ILayerProperty layer, double time, Color color);

        /// <summary>
        /// 音声を持つレイヤーがあるかどうかを取得します
        /// </summary>
        bool CheckAudio();

        /// <summary>
        /// 指定した範囲の音声を合成します (形式は 44.1kHz 16bit ステレオの PCM)
        /// </summary>
        /// <param name="time">開始時間 (コンポジションの時間)</param>
        /// <param name="length">長さ</param>
        byte[] RenderingAudio(double time, double length);

        #endregion
    }
}
