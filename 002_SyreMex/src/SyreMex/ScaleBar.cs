/*
 * Lets the user choose how many frames one timeline tick covers, from a fixed table of seven
 * steps. The index `step` is the only scale state. Painting maps it to a knob position. Mouse
 * input goes through ChangeStep, which clamps the index, repaints and raises ScaleChange only when
 * it moved. The ReduceScale setter repaints without raising the event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using syreMex.Properties;

namespace syreMex
{
	/// <summary>
	/// タイムラインの縮尺(1目盛りのフレーム数)を選ぶバーです。
	/// 左端のアイコンで拡大、右端のアイコンで縮小し、間のつまみの位置で段階を選びます
	/// </summary>
	class ScaleBar : UserControl
	{
		const int IconWidth = 16;

		// 選べる縮尺
		static readonly int[] Steps = new int[] { 1, 2, 5, 10, 20, 50, 100 };

		int step;
		bool drag;

		/// <summary>
		/// 縮尺が変えられたときに発生します
		/// </summary>
		public event EventHandler ScaleChange;

		/// <summary>
		/// バーを初期化します
		/// </summary>
		public ScaleBar()
		{
			DoubleBuffered = true;
			Size = new Size(147, 17);
		}

		/// <summary>
		/// 1目盛りのフレーム数を取得又は設定します。設定ではその数以下で最も近い段階を選びます
		/// </summary>
		public int ReduceScale
		{
			get { return Steps[step]; }
			set
			{
				// Picks the largest step not above value: 30 walks past 2, 5, 10 and 20 and stops
				// before 50, giving 20; anything under 2 stays at step 0.
				step = 0;
				while (step < Steps.Length - 1 && Steps[step + 1] <= value) step++;
				Invalidate();
			}
		}

		void ChangeStep(int newStep)
		{
			// Clamping lets callers pass step plus or minus one, or any mouse position, without
			// checking the range first.
			newStep = Math.Max(0, Math.Min(Steps.Length - 1, newStep));
			if (newStep == step) return;
			step = newStep;
			Invalidate();
			if (ScaleChange != null) ScaleChange(this, EventArgs.Empty);
		}

		int TrackWidth
		{
			get { return Math.Max(1, Width - IconWidth * 2); }
		}

		/// <summary>
		/// 拡大・縮小のアイコンと、段階の目盛りとつまみを描きます
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			int h = Height;
			g.DrawImage(Resources.sc1, 0, (h - IconWidth) / 2, IconWidth, IconWidth);
			g.DrawImage(Resources.sc2, Width - IconWidth, (h - IconWidth) / 2, IconWidth, IconWidth);
			g.DrawLine(SystemPens.ControlDark, IconWidth, h / 2, IconWidth + TrackWidth, h / 2);
			for (int i = 0; i < Steps.Length; i++)
			{
				int x = StepToX(i);
				g.DrawLine(SystemPens.ControlDark, x, h / 2 - 2, x, h / 2 + 2);
			}
			int tx = StepToX(step);
			g.FillRectangle(SystemBrushes.ControlText, tx - 3, 2, 6, h - 4);
		}

		int StepToX(int i)
		{
			// At the default width of 147 the track is 115 wide, so step 3 sits at 16 + 115*3/6 =
			// 73.
			return IconWidth + TrackWidth * i / (Steps.Length - 1);
		}

		int XToStep(int x)
		{
			// Rounds to the nearest step: x = 73 gives 57*6/115, about 2.97, so step 3.
			return (int)Math.Round((double)(x - IconWidth) * (Steps.Length - 1) / TrackWidth);
		}

		/// <summary>
		/// 左端は拡大(段階を下げる)、右端は縮小(段階を上げる)、間はその位置の段階にします
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button != MouseButtons.Left) return;
			if (e.X < IconWidth) ChangeStep(step - 1);
			else if (e.X >= Width - IconWidth) ChangeStep(step + 1);
			else
			{
				drag = true;
				ChangeStep(XToStep(e.X));
			}
		}

		/// <summary>
		/// つまみのドラッグで段階を変えます
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (drag) ChangeStep(XToStep(e.X));
		}

		/// <summary>
		/// ドラッグを終えます
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			drag = false;
		}
	}
}
