using System;
using System.Drawing;
using System.Windows.Forms;

namespace NiVE2
{
    /// <summary>
    /// 編集状態を外部接続プロパティコントロールにリンクさせているコントロールのインターフェース
    /// </summary>
    interface IUsePropertyControl : IRenderableControl
    {
        /// <summary>
        /// スプリッターの位置
        /// </summary>
        int SplitterDistance { get; set; }

        /// <summary>
        /// 制御しているコントロール
        /// </summary>
        Control Control { get; }

        /// <summary>
        /// マウスイベント
        /// </summary>
        event MouseEventHandler MouseClick;

        /// <summary>
        /// マウスイベント
        /// </summary>
        event MouseEventHandler MouseDown;

        /// <summary>
        /// マウスイベント
        /// </summary>
        event MouseEventHandler MouseMove;

        /// <summary>
        /// マウスイベント
        /// </summary>
        event MouseEventHandler MouseUp;


        /// <summary>
        /// プロパティのリアルタイムコントロール時に発生するイベント
        /// </summary>
        event EventHandler RealtimePropertyChange;

        /// <summary>
        /// キーフレームが選択された時に発生するイベント
        /// </summary>
        event EventHandler SelectKeyFrameChanged;

        /// <summary>
        /// プロパティが選択された時に発生するイベント
        /// </summary>
        event EventHandler SelectPropertyChanged;

        /// <summary>
        /// コントロールの有効状態に合わせて適したプロパティに変更する
        /// </summary>
        void ChangeProperty();

        /// <summary>
        /// 近くにコントロールが並んでいる場合に行う分割線の描画メソッド
        /// </summary>
        /// <param name="g">描画を行うGraphics</param>
        /// <param name="y">描画先の縦軸</param>
        /// <param name="width">描画の横幅</param>
        void DrawSeparateControlLine(Graphics g, int y, int width);
    }
}
