/*
 * Maps a timeline of len seconds, split into frames of rate seconds each, onto a horizontally
 * scrolled pixel strip, and draws the cursor line. It keeps a zoom ratio, a scroll offset and a
 * frame cursor. InitializeValue derives the frame count and the minimum ratio, then
 * InitializeRatio derives the scroll limit and the pixels per frame. Every change to width,
 * length, frame rate or ratio reruns these before RatioChanged is raised, then resets the offset
 * through Position, which clamps it and raises PositionChanged. The cursor is kept both as a frame
 * index and as a rounded time.
 */
using System;
using System.Drawing;
using NiVE2.Data;
using NiVE2.Utils;

namespace NiVE2
{
	/// <summary>
	/// フレームカーソルバーの描画を行います。
	/// </summary>
	internal class ScalableControlRenderer
	{
		#region Variable...

		/// <summary>
		/// フレームの最大表示幅
		/// </summary>
		public static readonly double MaxFrameWidth = 50 * GeneralUtils.DpiXRate;

		/// <summary>
		/// フレーム
		/// </summary>
		private int			cursor;

		/// <summary>
		/// 位置
		/// </summary>
		private int			pos;

		/// <summary>
		/// 最大位置
		/// </summary>
		private int			maxPos;

		/// <summary>
		/// フレームの最大表示数
		/// </summary>
		private int			frame = 999;

		/// <summary>
		/// 幅
		/// </summary>
		private int			w;

		/// <summary>
		/// 全長
		/// </summary>
		private double		len;

		/// <summary>
		/// フレームレート
		/// </summary>
		private double		rate;

		/// <summary>
		/// 拡大率
		/// </summary>
		private double		ratio = 1;

		/// <summary>
		/// 最小比率
		/// </summary>
		private double		minRatio = 1;

		/// <summary>
		/// 1フレームの画素数
		/// </summary>
		private double		perPixel = MaxFrameWidth;

		/// <summary>
		/// カーソルの時間
		/// </summary>
		private double		cursorTime;

		/// <summary>
		/// PositionChangedイベントが発生する時、呼び出されます。
		/// </summary>
		public event EventHandler		PositionChanged;

		/// <summary>
		/// FrameCursorChangedイベントが発生する時、呼び出されます。
		/// </summary>
		public event EventHandler		FrameCursorChanged;

		/// <summary>
		/// FrameCursorChangedFromPreviewPlayingイベントが発生する時、呼び出されます。
		/// </summary>
		public event EventHandler		FrameCursorChangedFromPreviewPlaying;

		/// <summary>
		/// RatioChangedイベントが発生する時、呼び出されます。
		/// </summary>
		public event EventHandler		RatioChanged;
		#endregion

		#region Constructor...

		/// <summary>
		/// ScalableControlRendererクラスの新しいインスタンスを作成します。
		/// </summary>
		/// <param name="width">スクロールバーの幅</param>
		/// <param name="length">スクロールの範囲</param>
		/// <param name="frameRate">フレームレート</param>
		public ScalableControlRenderer(int width, double length, double frameRate)
		{
			// rate holds seconds per frame, e.g. 30 fps gives 1/30. ratio is still 1 here, so the
			// first layout fits the whole length into the width.
			len = length;
			rate = 1.0 / frameRate;
			w = width;
			InitializeValue();
		}
		#endregion

		#region Processor...

		#region Method...

		/// <summary>
		/// PositionChangedイベントを発生させます。
		/// </summary>
		private void OnPositionChanged()
		{
			// The handler is copied to a local before the null check, so a listener removed
			// between the check and the call cannot leave a null delegate to invoke.
			EventHandler handler = this.PositionChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		/// <summary>
		/// FrameCursorChangedイベントを発生させます。
		/// </summary>
		private void OnFrameCursorChanged()
		{
			EventHandler handler = this.FrameCursorChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		/// <summary>
		/// FrameCursorChangedFromPreviewPlayingイベントを発生させます。
		/// </summary>
		private void OnFrameCursorChangedFromPreviewPlaying()
		{
			EventHandler handler = this.FrameCursorChangedFromPreviewPlaying;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		/// <summary>
		/// RatioChangedイベントを発生させます。
		/// </summary>
		private void OnRatioChanged()
		{
			EventHandler handler = this.RatioChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		/// <summary>
		/// 与えられた直線の長さを初期化します。
		/// </summary>
		private void InitializeValue()
		{
			// frame is the total frame count: the length divided by the frame duration, rounded to
			// even. For example, 10 s at 1/30 s gives 300.
			frame = (int)Math.Round(len / rate, 0, MidpointRounding.ToEven);
			// minRatio is the zoom at which each frame is MaxFrameWidth pixels wide, measured
			// against the width less 17. With width 617, 300 frames and a MaxFrameWidth of 50, it
			// is 600 / 15000 = 0.04. A zero frame count makes the division infinite or NaN, which
			// falls back to 1.
			minRatio = (double)(w - 17) / (frame * MaxFrameWidth);
			if (double.IsInfinity(minRatio) || double.IsNaN(minRatio))
				minRatio = 1.0;
			InitializeRatio();
		}

		/// <summary>
		/// 拡大率を初期化します。
		/// </summary>
		private void InitializeRatio()
		{
			// (w − 17) / ratio equals frame × perPixel, the full strip width, so maxPos is that
			// width minus the visible width. In the example, ratio 0.04 gives 15000 − 600 = 14400,
			// and ratio 1 gives 0.
			maxPos = (int)((double)(w - 17) / ratio) - w + 17;
			// Pixels per frame grow as ratio falls: 2 at ratio 1, and MaxFrameWidth (50) at ratio
			// minRatio (0.04).
			perPixel = minRatio * MaxFrameWidth / ratio;
		}
		#endregion

		#region Property...

		/// <summary>
		/// 移動距離を取得または設定します。
		/// </summary>
		public int Position
		{
			get
			{
				return pos;
			}
			set
			{
				// Values outside 0 to maxPos are clamped, and PositionChanged fires only when the
				// stored value actually changes.
				if (value < 0)
				{
					if (pos != 0)
					{
						pos = 0;
						OnPositionChanged();
					}
				}
				else if (value > maxPos)
				{
					if (pos != maxPos)
					{
						pos = maxPos;
						OnPositionChanged();
					}
				}
				else
				{
					if (pos != value)
					{
						pos = value;
						OnPositionChanged();
					}
				}
			}
		}

		/// <summary>
		/// 移動距離の最大値を取得します。
		/// </summary>
		public int MaxPosition
		{
			get
			{
				return maxPos;
			}
		}

		/// <summary>
		/// 総フレーム数を取得します。
		/// </summary>
		public int MaxFrame
		{
			get
			{
				return frame;
			}
		}

		/// <summary>
		/// 幅を取得または設定します。
		/// </summary>
		public int Width
		{
			get
			{
				return w;
			}
			set
			{
				w = value;
				// Converts the current offset to the time at the left edge before perPixel
				// changes. For example, 1000 px at 50 px per frame and 1/30 s per frame gives
				// 0.667 s.
				double position = (double)pos / this.perPixel * rate;
				minRatio = (double)(Width - 17) / (frame * MaxFrameWidth);
				if (double.IsInfinity(minRatio) || double.IsNaN(minRatio))
					minRatio = 1.0;
				// ratio keeps its value; only the limits and the pixels per frame follow the new
				// width.
				InitializeRatio();
				OnRatioChanged();
				// Turns the saved time back into pixels at the new scale, so the same moment stays
				// at the left edge: 0.667 s at 40 px per frame gives 800.
				this.Position = (int)System.Math.Round(position / rate * perPixel, 0, MidpointRounding.ToEven);
			}
		}

		/// <summary>
		/// フレームカーソルの位置取得または設定します。
		/// </summary>
		public int IntFrameCursor
		{
			get
			{
				return cursor;
			}
			set
			{
				// A frame index is turned into seconds, e.g. 45 × 1/30 = 1.5, so both setters
				// share the clamping and rounding below.
				this.FrameCursor = value * rate;
			}
		}

		/// <summary>
		/// フレームカーソルの位置取得または設定します。
		/// </summary>
		public double FrameCursor
		{
			get
			{
				return cursorTime;
			}
			set
			{
				int _cursor = 0;
				// Times at or below 0 map to frame 0, and times within one frame of the end map to
				// frame − 1. Anything else snaps to the nearest frame, with the time rounded to
				// ReferenceData.MinimumTimeDigit places. With 10 s at 30 fps, 9.99 gives frame
				// 299, and 1.51 gives frame 45 at 1.5 s.
				if (value <= 0)
				{
					_cursor = 0;
					cursorTime = 0;
				}
				else if (value >= len - rate)
				{
					_cursor = frame - 1;
					cursorTime = System.Math.Round(len - rate, ReferenceData.MinimumTimeDigit, MidpointRounding.ToEven);
				}
				else
				{
					_cursor = (int)Math.Round(value / rate, 0, MidpointRounding.ToEven);
					cursorTime = System.Math.Round(_cursor * rate, ReferenceData.MinimumTimeDigit, MidpointRounding.ToEven);
				}
				// cursorTime is updated even when the frame index stays the same, but
				// FrameCursorChanged fires only when the index changes.
				if (cursor != _cursor)
				{
					cursor = _cursor;
					OnFrameCursorChanged();
				}
			}
		}

		/// <summary>
		/// 全長を取得または設定します。
		/// </summary>
		public double Length
		{
			get
			{
				return len;
			}
			set
			{
				if (len != value)
				{
					// The cursor time is saved before len changes and applied again last, so it is
					// clamped against the new length.
					double _cursor = this.FrameCursor;
					len = value;
					// With a length of 0 or less, only len is stored; frame, minRatio, maxPos and
					// perPixel keep their earlier values.
					if (len > 0 && rate != 0)
					{
						InitializeValue();
						OnRatioChanged();
						// Centres the view on the cursor: its pixel position at the new scale
						// minus half the width, which Position then clamps.
						this.Position = (int)(this.perPixel * cursor) - (w >> 1);
						this.FrameCursor = _cursor;
					}
				}
			}
		}

		/// <summary>
		/// フレームレートを取得または設定します。
		/// </summary>
		public double FrameRate
		{
			get
			{
				return 1.0 / rate;
			}
			set
			{
				// The frame rate is stored as its reciprocal, so setting 25 stores 0.04 seconds
				// per frame. The rest follows the same order as Length.
				double _rate = 1.0 / value;
				if (rate != _rate)
				{
					double _cursor = this.FrameCursor;
					rate = _rate;
					if (len > 0 && rate != 0)
					{
						InitializeValue();
						OnRatioChanged();
						this.Position = (int)(this.perPixel * cursor) - (w >> 1);
						this.FrameCursor = _cursor;
					}
				}
			}
		}

		/// <summary>
		/// 1フレームあたりの時間を取得します。
		/// </summary>
		public double FramePerSecond
		{
			get
			{
				// Returns the frame duration in seconds, the reciprocal of FrameRate.
				return rate;
			}
		}

		/// <summary>
		/// 表示の拡大率を取得または設定します。
		/// </summary>
		public double Ratio
		{
			get
			{
				return ratio;
			}
			set
			{
				double _ratio = value;
				// The requested zoom is clamped, checking minRatio first and then 1.
				if (_ratio < minRatio)
					_ratio = minRatio;
				else if (_ratio > 1)
					_ratio = 1;
				if (_ratio != ratio)
				{
					ratio = _ratio;
					InitializeRatio();
					OnRatioChanged();
					// After a zoom change, the view is recentred on the cursor frame, as in
					// Length.
					this.Position = (int)(this.perPixel * cursor) - (w >> 1);
				}
			}
		}

		/// <summary>
		/// 1フレームの画素数を取得します。
		/// </summary>
		public double FramePerPixel
		{
			get
			{
				return perPixel;
			}
		}

		/// <summary>
		/// 拡大率の最小値を取得します。
		/// </summary>
		public double MinimumRatio
		{
			get
			{
				return minRatio;
			}
		}
		#endregion

		#region Other...

		/// <summary>
		/// 時間カーソルを表す線を描画します。
		/// </summary>
		/// <param name="g">描画に使うグラフィック</param>
		/// <param name="x">左上の座標</param>
		/// <param name="y">左上の座標</param>
		/// <param name="height">中央の線の長さ</param>
		public void RenderFrameCursorLine(Graphics g, int x, int y, int height)
		{
			// selfx is the cursor's x in the visible area: its frame index times the pixels per
			// frame, minus the scroll offset.
			int selfx = (int)(this.perPixel * cursor) - pos;
			// Only when zoomed to within 8 times minRatio, where a frame is at least MaxFrameWidth
			// / 8 pixels wide, is a translucent box one frame wide drawn to the right of the line.
			if (ratio <= minRatio * 8)
			{
				using (Brush brush = new SolidBrush(Color.FromArgb(64, 64, 64, 255)))
					g.FillRectangle(brush, x + selfx + 1, y, (int)perPixel, height);
			}
			// The red line is drawn after the box, so it stays on top.
			g.DrawLine(Pens.Red, x + selfx, y, x + selfx, height + y);
		}

		/// <summary>
		/// 外部からフレームカーソルの位置を変更します。
		/// </summary>
		/// <param name="time">時刻</param>
		public void SetFrameCursorFromPreview(double time)
		{
			// Clamps and rounds like the FrameCursor setter, but raises
			// FrameCursorChangedFromPreviewPlaying instead of FrameCursorChanged, so listeners can
			// tell moves made during preview playback apart.
			int _cursor = 0;
			if (time <= 0)
			{
				_cursor = 0;
				cursorTime = 0;
			}
			else if (time >= len - rate)
			{
				_cursor = frame - 1;
				cursorTime = System.Math.Round(len - rate, ReferenceData.MinimumTimeDigit, MidpointRounding.ToEven);
			}
			else
			{
				_cursor = (int)Math.Round(time / rate, 0, MidpointRounding.ToEven);
				cursorTime = System.Math.Round(_cursor * rate, ReferenceData.MinimumTimeDigit, MidpointRounding.ToEven);
			}
			if (cursor != _cursor)
			{
				cursor = _cursor;
				OnFrameCursorChangedFromPreviewPlaying();
			}
		}

		/// <summary>
		/// FrameCursorChangedをPreviewPlayingを経由せずにイベントを発生させます。
		/// </summary>
		public void FireFrameCursorChanged()
		{
			// Raises FrameCursorChanged with the cursor unchanged, whereas the setter raises it
			// only when the frame changes.
			OnFrameCursorChanged();
		}
		#endregion

		#endregion
	}
}
