using System;
using System.Drawing;
using System.Windows.Forms;

namespace NiVE2
{
    /// <summary>
    /// レンダリングと互換性のあるコントロールのインターフェース
    /// </summary>
    interface IRenderableControl : ITurnChangeableControl
    {
        /// <summary>
        /// 更新を許可しているか
        /// </summary>
        bool ForceRendering { get; }

        /// <summary>
        /// マウスイベントを受け取るか
        /// </summary>
        bool FireMouseEvent { get; }

        /// <summary>
        /// 更新の必要がある場合に発生するイベント
        /// </summary>
        event EventHandler<HaveValueEventArgs<Rectangle>> RefreshRequest;

        /// <summary>
        /// コントロールを描画する
        /// </summary>
        /// <param name="g">描画先</param>
        /// <param name="y">描画先の縦軸</param>
        /// <param name="parent">親のパネル</param>
        void RenderControl(Graphics g, int y, RenderablePanel parent);

        /// <summary>
        /// マウスダウン時に呼ぶファンクション
        /// </summary>
        /// <param name="point">座標</param>
        /// <param name="buttons">マウスの状態</param>
        /// <param name="parent">親のパネル</param>
        void FireMouseDown(Point point, MouseButtons buttons, RenderablePanel parent);

        /// <summary>
        /// マウスムーブ時に呼ぶファンクション
        /// </summary>
        /// <param name="point">座標</param>
        /// <param name="buttons">マウスの状態</param>
        /// <param name="parent">親のパネル</param>
        void FireMouseMove(Point point, MouseButtons buttons, RenderablePanel parent);

        /// <summary>
        /// マウスアップ時に呼ぶファンクション
        /// </summary>
        /// <param name="point">座標</param>
        /// <param name="buttons">マウスの状態</param>
        /// <param name="parent">親のパネル</param>
        void FireMouseUp(Point point, MouseButtons buttons, RenderablePanel parent);

        /// <summary>
        /// マウスダブルクリック時に呼ぶファンクション
        /// </summary>
        /// <param name="point">座標</param>
        /// <param name="buttons">マウスの状態</param>
        /// <param name="parent">親のパネル</param>
        void FireMouseDoubleClick(Point point, MouseButtons buttons, RenderablePanel parent);
    }
}
