/*
 * A row in the material explorer that shows one media input. It paints a type label on the left of
 * a splitter and the item name on the right. Setting Input classifies the media by its type flags
 * into a label such as Video or Audio. Selection and lock state together choose the background
 * colour. Focus-entry handling is limited to left clicks, which raise a SelectEnterEventArgs that
 * OnEnter lets through. Drags are accepted only as moves within the same directory.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;

namespace syreMex
{
	/// <summary>
	/// 素材物の管理に使われるExplorerのアイテムです。
	/// </summary>
	internal class InputElement:InputElementBase,ITurnChangeable
	{
		/// <summary>
		/// Single-line, untrimmed text format shared by both measurements and draws in the paint
		/// handler. It is released in Dispose.
		/// </summary>
		private StringFormat stringFormat;

		#region コンポーネント デザイナで生成されたコード 
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// InputElement
			// 
			this.AllowDrop = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "InputElement";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.InputElement_Paint);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.InputElement_MouseDown);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this._DragEnter);
			this.SizeChanged += new EventHandler(this.InputElement_SizeChanged);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// クラスを初期化します。
		/// </summary>
		public InputElement(string name, IMediaInput input)
			: base(name, false)
		{
			// The string format is created before InitializeComponent, so the Paint handler has it
			// ready once that handler is attached.
			this.stringFormat=new StringFormat(StringFormatFlags.NoWrap|StringFormatFlags.LineLimit);
			this.stringFormat.Trimming=StringTrimming.None;

			// 必須のデザイナ サポート メソッドの呼び出しです。
			InitializeComponent();
			
			// The name is applied only when it differs from the file name without extension.
			// Setting Input afterwards triggers the type classification.
			if(!name.Equals(Path.GetFileNameWithoutExtension(input.FileName)))
			{
				this.Rename(name);
			}
			this.Input=input;
		}

		/// <summary>
		/// タイプのボーダーの位置を取得または設定します。
		/// </summary>
		public override int SplitterDistance
		{
			get
			{
				return base.SplitterDistance;
			}
			set
			{
				// Values above 17 get 2 added and anything else is held at 17. For example, 30
				// becomes 32, while 10 and 17 both become 17. Refresh repaints both labels at the
				// new split.
				if(value>17)
				{
					base.SplitterDistance=value+2;
				}
				else
				{
					base.SplitterDistance=17;
				}
				this.Refresh();
			}
		}
		/// <summary>
		/// このエレメントが選択状態であるかどうか。
		/// </summary>
		public override bool Selected
		{
			get
			{
				return base.Selected; 
			}
			set
			{
				base.Selected=value;
				// Four combinations: selected and unlocked gives IndianRed, selected and locked
				// gives ControlDark, unselected and unlocked gives Plum, and unselected and locked
				// gives Control. ItemLock applies the same table, so the colour stays consistent
				// whichever of the two properties changes last.
				if(value==true)
				{
					if(!this.ItemLock)
					{
						this.BackColor=Color.IndianRed;
					}
					else
					{
						this.BackColor=SystemColors.ControlDark;
					}
				}
				else
				{
					if(!this.ItemLock)
					{
						this.BackColor=Color.Plum;
					}
					else
					{
						this.BackColor=SystemColors.Control;
					}
				}
			}
		}
		/// <summary>
		/// このエレメントがロックされているかどうか。
		/// </summary>
		public override bool ItemLock
		{
			get
			{
				return base.ItemLock; 
			}
			set
			{
				base.ItemLock=value;
				if(!value)
				{
					if(this.Selected)
					{
						this.BackColor=Color.IndianRed;
					}
					else
					{
						this.BackColor=Color.Plum;
					}
				}
				else
				{
					if(this.Selected)
					{
						this.BackColor=SystemColors.ControlDark;
					}
					else
					{
						this.BackColor=SystemColors.Control;
					}
				}
			}
		}
		/// <summary>
		/// エレメントで使用されているメディア入力を取得または設定します。
		/// </summary>
		public override IMediaInput Input
		{
			get
			{
				return base.Input;
			}
			set
			{
				base.Input=value;
				// The order of these tests matters, because broader flag sets are checked first.
				// For example, UpdateLayer|Movie|Music is labelled Comp rather than Special or
				// Video, and a value with none of UpdateLayer, Movie or Music falls through to
				// Image.
				MediaInfo info=value.GetMediaInfo();
				if((info.Type&(MediaType.UpdateLayer|MediaType.Movie|MediaType.Music))==(MediaType.UpdateLayer|MediaType.Movie|MediaType.Music))
				{
					this.Type="Comp";
				}
				else if((info.Type&(MediaType.Timeline|MediaType.UpdateLayer|MediaType.HasImage))==(MediaType.Timeline|MediaType.UpdateLayer|MediaType.HasImage))
				{
					this.Type="Text";
				}
				else if((info.Type&MediaType.UpdateLayer)==MediaType.UpdateLayer)
				{
					this.Type="Special";
				}
				else if((info.Type&MediaType.Movie)==MediaType.Movie)
				{
					this.Type="Video";
				}
				else if((info.Type&MediaType.Music)==MediaType.Music)
				{
					this.Type="Audio";
				}
				else
				{
					this.Type="Image";
				}
			}
		}
		/// <summary>
		/// 項目名を変更します。
		/// </summary>
		/// <param name="name">項目名。</param>
		public override void Rename(string name)
		{
			base.Rename(name);
			// Invalidates only the name area, which starts 22 pixels right of the splitter and
			// runs to the right edge, matching where the paint handler draws ItemName.
			this.Invalidate(
				new Rectangle(SplitterDistance+2+20,0,
				this.Width-(SplitterDistance+2+20),
				this.Height));
		}
		/// <summary>
		/// 項目名を変更します。
		/// </summary>
		/// <param name="name">項目名。</param>
		/// <param name="rd">読み込み専用かどうか。</param>
		public override void Rename(string name, bool rd)
		{
			base.Rename(name, rd);
			this.Invalidate(
				new Rectangle(SplitterDistance + 2 + 20, 0,
				this.Width - (SplitterDistance + 2 + 20),
				this.Height));
		}

		/// <summary>
		/// オブジェクトが選択されたときのイベント
		/// </summary>
		protected override void OnEnter(EventArgs e)
		{
			// Any other focus entry, such as keyboard focus, is swallowed. Base enter handling
			// runs only for the left-click path through InputElement_MouseDown.
			if(e is SelectEnterEventArgs)
			{
				base.OnEnter(EventArgs.Empty);
			}
		}

		#region Event
		/// <summary>
		/// 項目がドラッグされたときのイベント処理
		/// </summary>
		private void _DragEnter(object sender, DragEventArgs e)
		{
			// Move is allowed only for a non-empty DragInput from the same directory. Anything
			// else, including foreign data formats, gets None.
			if(e.Data.GetDataPresent("syreMex.DragInput"))
			{
				DragInput dinput=(DragInput)e.Data.GetData("syreMex.DragInput");
				//同じディレクトリならば移動
				if(dinput.Length>0&&this.ItemDirectory.Equals(dinput.Directory))
				{
					e.Effect=DragDropEffects.Move;
				}
				else
				{
					e.Effect=DragDropEffects.None;
				}
			}
			else
			{
				e.Effect=DragDropEffects.None;
			}
		}
		private void InputElement_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button==MouseButtons.Left)
			{
				this.OnEnter(new SelectEnterEventArgs());
			}
		}
		private void InputElement_Paint(object sender, PaintEventArgs e)
		{
			Graphics g=e.Graphics;
			// The type label is measured within the left area, 2 pixels narrower than the
			// splitter, and drawn at x = 20, vertically centred by subtracting the measured height
			// from the control height and halving.
			SizeF sf=g.MeasureString(this.Type,this.Font,
				new SizeF(SplitterDistance-2,this.Height),this.stringFormat);
			g.DrawString(this.Type,this.Font,SystemBrushes.ControlText,
				new RectangleF(
				new PointF(20,(this.Height-sf.Height)/2),
				sf),this.stringFormat);

			// The name uses the remaining width to the right of the splitter plus 22 pixels,
			// matching the area invalidated by Rename.
			sf=g.MeasureString(this.ItemName,this.Font,
				new SizeF(this.Width-(SplitterDistance+2+20),this.Height),this.stringFormat);
			g.DrawString(this.ItemName,this.Font,SystemBrushes.ControlText,
				new RectangleF(
				new PointF(SplitterDistance+2+20,(this.Height-sf.Height)/2),
				sf),this.stringFormat);
		}
		private void InputElement_SizeChanged(object sender, EventArgs e)
		{
			this.Refresh();
		}
		#endregion
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The string format is disposed on both the disposing and the finalizer path, before
			// components and the base.
			if(this.stringFormat!=null)
			{
				this.stringFormat.Dispose();
			}

			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	}
}
