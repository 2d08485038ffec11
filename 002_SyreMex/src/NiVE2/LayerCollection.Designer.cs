using System;
using System.Drawing;
using System.Windows.Forms;

namespace NiVE2
{
	/// <summary>
	/// レイヤーコレクション
	/// </summary>
	internal partial class LayerCollection : UserControl, IRenderableControl, ITurnChangeableControl
	{
		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.vScrollBar1 = new System.Windows.Forms.VScrollBar();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.新規NToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.カメラCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.テキストTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.シェイプSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.nullオブジェクトNToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.コンポジションの設定CToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.画質RToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.画質FToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.画質HToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.画質TToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.画質QToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.画質OToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.renderablePanel1 = new NiVE2.RenderablePanel();
			this.turnChangeablePanel1 = new NiVE2.TurnChangeablePanel();
			this.ライトLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// vScrollBar1
			// 
			this.vScrollBar1.Dock = System.Windows.Forms.DockStyle.Right;
			this.vScrollBar1.Enabled = false;
			this.vScrollBar1.LargeChange = 19;
			this.vScrollBar1.Location = new System.Drawing.Point(883, 0);
			this.vScrollBar1.Name = "vScrollBar1";
			this.vScrollBar1.Size = new System.Drawing.Size(17, 165);
			this.vScrollBar1.TabIndex = 1;
			this.vScrollBar1.ValueChanged += new System.EventHandler(this.vScrollBar1_ValueChanged);
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.新規NToolStripMenuItem,
            this.コンポジションの設定CToolStripMenuItem,
            this.toolStripSeparator1,
            this.画質RToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(189, 76);
			this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
			// 
			// 新規NToolStripMenuItem
			// 
			this.新規NToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.カメラCToolStripMenuItem,
            this.テキストTToolStripMenuItem,
            this.シェイプSToolStripMenuItem,
            this.nullオブジェクトNToolStripMenuItem,
            this.ライトLToolStripMenuItem});
			this.新規NToolStripMenuItem.Name = "新規NToolStripMenuItem";
			this.新規NToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
			this.新規NToolStripMenuItem.Text = "新規(&N)";
			// 
			// カメラCToolStripMenuItem
			// 
			this.カメラCToolStripMenuItem.Name = "カメラCToolStripMenuItem";
			this.カメラCToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.カメラCToolStripMenuItem.Text = "カメラ(&C)";
			this.カメラCToolStripMenuItem.Click += new System.EventHandler(this.カメラCToolStripMenuItem_Click);
			// 
			// テキストTToolStripMenuItem
			// 
			this.テキストTToolStripMenuItem.Name = "テキストTToolStripMenuItem";
			this.テキストTToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.テキストTToolStripMenuItem.Text = "テキスト(&T)";
			this.テキストTToolStripMenuItem.Click += new System.EventHandler(this.テキストTToolStripMenuItem_Click);
			// 
			// シェイプSToolStripMenuItem
			// 
			this.シェイプSToolStripMenuItem.Name = "シェイプSToolStripMenuItem";
			this.シェイプSToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.シェイプSToolStripMenuItem.Text = "シェイプ(&S)";
			this.シェイプSToolStripMenuItem.Click += new System.EventHandler(this.シェイプSToolStripMenuItem_Click);
			// 
			// nullオブジェクトNToolStripMenuItem
			// 
			this.nullオブジェクトNToolStripMenuItem.Name = "nullオブジェクトNToolStripMenuItem";
			this.nullオブジェクトNToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.nullオブジェクトNToolStripMenuItem.Text = "Nullオブジェクト(&N)";
			this.nullオブジェクトNToolStripMenuItem.Click += new System.EventHandler(this.NullオブジェクトNToolStripMenuItem_Click);
			// 
			// コンポジションの設定CToolStripMenuItem
			// 
			this.コンポジションの設定CToolStripMenuItem.Name = "コンポジションの設定CToolStripMenuItem";
			this.コンポジションの設定CToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
			this.コンポジションの設定CToolStripMenuItem.Text = "コンポジションの設定(&C)...";
			this.コンポジションの設定CToolStripMenuItem.Click += new System.EventHandler(this.コンポジションの設定CToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(185, 6);
			// 
			// 画質RToolStripMenuItem
			// 
			this.画質RToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.画質FToolStripMenuItem,
            this.画質HToolStripMenuItem,
            this.画質TToolStripMenuItem,
            this.画質QToolStripMenuItem,
            this.画質OToolStripMenuItem});
			this.画質RToolStripMenuItem.Name = "画質RToolStripMenuItem";
			this.画質RToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
			this.画質RToolStripMenuItem.Text = "画質(&R)";
			// 
			// 画質FToolStripMenuItem
			// 
			this.画質FToolStripMenuItem.CheckOnClick = true;
			this.画質FToolStripMenuItem.Name = "画質FToolStripMenuItem";
			this.画質FToolStripMenuItem.Size = new System.Drawing.Size(128, 22);
			this.画質FToolStripMenuItem.Text = "フル画質(&F)";
			this.画質FToolStripMenuItem.Click += new System.EventHandler(this.画質RToolStripMenuItem_Click);
			// 
			// 画質HToolStripMenuItem
			// 
			this.画質HToolStripMenuItem.CheckOnClick = true;
			this.画質HToolStripMenuItem.Name = "画質HToolStripMenuItem";
			this.画質HToolStripMenuItem.Size = new System.Drawing.Size(128, 22);
			this.画質HToolStripMenuItem.Text = "1/2画質(&H)";
			this.画質HToolStripMenuItem.Click += new System.EventHandler(this.画質RToolStripMenuItem_Click);
			// 
			// 画質TToolStripMenuItem
			// 
			this.画質TToolStripMenuItem.CheckOnClick = true;
			this.画質TToolStripMenuItem.Name = "画質TToolStripMenuItem";
			this.画質TToolStripMenuItem.Size = new System.Drawing.Size(128, 22);
			this.画質TToolStripMenuItem.Text = "1/3画質(&T)";
			this.画質TToolStripMenuItem.Click += new System.EventHandler(this.画質RToolStripMenuItem_Click);
			// 
			// 画質QToolStripMenuItem
			// 
			this.画質QToolStripMenuItem.CheckOnClick = true;
			this.画質QToolStripMenuItem.Name = "画質QToolStripMenuItem";
			this.画質QToolStripMenuItem.Size = new System.Drawing.Size(128, 22);
			this.画質QToolStripMenuItem.Text = "1/4画質(&Q)";
			this.画質QToolStripMenuItem.Click += new System.EventHandler(this.画質RToolStripMenuItem_Click);
			// 
			// 画質OToolStripMenuItem
			// 
			this.画質OToolStripMenuItem.CheckOnClick = true;
			this.画質OToolStripMenuItem.Name = "画質OToolStripMenuItem";
			this.画質OToolStripMenuItem.Size = new System.Drawing.Size(128, 22);
			this.画質OToolStripMenuItem.Text = "1/8画質(&O)";
			this.画質OToolStripMenuItem.Click += new System.EventHandler(this.画質RToolStripMenuItem_Click);
			// 
			// renderablePanel1
			// 
			this.renderablePanel1.BackColor = System.Drawing.SystemColors.Control;
			this.renderablePanel1.Dock = System.Windows.Forms.DockStyle.Right;
			this.renderablePanel1.Location = new System.Drawing.Point(431, 0);
			this.renderablePanel1.Name = "renderablePanel1";
			this.renderablePanel1.Size = new System.Drawing.Size(452, 165);
			this.renderablePanel1.TabIndex = 2;
			this.renderablePanel1.YPosition = 0;
			this.renderablePanel1.PrePaint += new System.EventHandler<System.Windows.Forms.PaintEventArgs>(this.renderablePanel1_PrePaint);
			// 
			// turnChangeablePanel1
			// 
			this.turnChangeablePanel1.BackColor = System.Drawing.SystemColors.Control;
			this.turnChangeablePanel1.CanTurnChange = false;
			this.turnChangeablePanel1.ContextMenuStrip = this.contextMenuStrip1;
			this.turnChangeablePanel1.Dock = System.Windows.Forms.DockStyle.Left;
			this.turnChangeablePanel1.HideDisabled = false;
			this.turnChangeablePanel1.Location = new System.Drawing.Point(0, 0);
			this.turnChangeablePanel1.Name = "turnChangeablePanel1";
			this.turnChangeablePanel1.Size = new System.Drawing.Size(430, 165);
			this.turnChangeablePanel1.SuppressReLayout = false;
			this.turnChangeablePanel1.TabIndex = 0;
			this.turnChangeablePanel1.XPosition = 0;
			this.turnChangeablePanel1.YPosition = 0;
			this.turnChangeablePanel1.SelectChanged += new System.EventHandler(this.turnChangeablePanel1_SelectChanged);
			this.turnChangeablePanel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.turnChangeablePanel1_MouseDown);
			// 
			// ライトLToolStripMenuItem
			// 
			this.ライトLToolStripMenuItem.Name = "ライトLToolStripMenuItem";
			this.ライトLToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.ライトLToolStripMenuItem.Text = "ライト(&L)";
			this.ライトLToolStripMenuItem.Click += new System.EventHandler(this.ライトLToolStripMenuItem_Click);
			// 
			// LayerCollection
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlDark;
			this.Controls.Add(this.renderablePanel1);
			this.Controls.Add(this.vScrollBar1);
			this.Controls.Add(this.turnChangeablePanel1);
			this.DoubleBuffered = true;
			this.Name = "LayerCollection";
			this.Size = new System.Drawing.Size(900, 165);
			this.SizeChanged += new System.EventHandler(this.LayerPanel_SizeChanged);
			this.VisibleChanged += new System.EventHandler(this.LayerCollection_VisibleChanged);
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		int ITurnChangeableControl.Height
		{
			get { return Height; }
		}
		int ITurnChangeableControl.Top
		{
			get { return Top; }
		}
		bool ITurnChangeableControl.Enabled
		{
			get { return Enabled; }
			set { Enabled = value; }
		}
		bool ITurnChangeableControl.Visible
		{
			get { return Visible; }
			set { Visible = value; }
		}
		
		/// <summary>
		/// レイヤーのビデオの有効/無効を変更します
		/// </summary>
		private void ChangeEnableVideo(bool[] en, int[] c)
		{
			LayerCollection lc = GetCollection(composition.ItemCode);
			if (lc != null)
			{
				for(int i = 0;i < c.Length;i ++)
				{
					lc.FindLayer(c[i]).EnableVideo = en[i];
				}
			}
			else
			{
				for(int i = 0;i < c.Length;i ++)
				{
					this.composition.FindLayer(c[i]).EnableVideo = en[i];
				}
			}
		}

		/// <summary>
		/// レイヤーのShyステータスを変更します
		/// </summary>
		private void ChangeShy(bool[] en, int[] c)
		{
			LayerCollection lc = GetCollection(composition.ItemCode);
			if (lc != null)
			{
				for(int i = 0;i < c.Length;i ++)
				{
					lc.FindLayer(c[i]).Shy = en[i];
				}
				lc.ApplyShy();
			}
			else
			{
				for(int i = 0 ;i < c.Length;i ++)
				{
					this.composition.FindLayer(c[i]).Shy = en[i];
				}
			}
		}

		/// <summary>
		/// レイヤーの残像表現の有効/無効ステータスを変更します
		/// </summary>
		private void ChangeMotionBlur(bool[] en, int[] c)
		{
			LayerCollection lc = GetCollection(composition.ItemCode);
			if (lc != null)
			{
				for(int i = 0;i < c.Length;i ++)
				{
					lc.FindLayer(c[i]).EnableMotionBlur = en[i];
				}
			}
			else
			{
				for(int i = 0 ;i < c.Length;i ++)
				{
					this.composition.FindLayer(c[i]).EnableMotionBlur = en[i];
				}
			}
		}

		/// <summary>
		/// レイヤーの高品位表示の有効/無効を変更します
		/// </summary>
		private void ChangeEnableHighRenderingQuality(bool[] en, int[] c)
		{
			LayerCollection lc = GetCollection(composition.ItemCode);
			if (lc != null)
			{
				for(int i = 0;i < c.Length;i ++)
				{
					lc.FindLayer(c[i]).EnableHighRenderingQuality = en[i];
				}
			}
			else
			{
				for(int i = 0 ;i < c.Length;i ++)
				{
					this.composition.FindLayer(c[i]).EnableHighRenderingQuality = en[i];
				}
			}
		}

		/// <summary>
		/// レイヤーのエフェクトの有効/無効を変更します
		/// </summary>
		private void ChangeEnableEffect(bool[] en, int[] c)
		{
			LayerCollection lc = GetCollection(composition.ItemCode);
			if (lc != null)
			{
				for(int i = 0;i < c.Length;i ++)
				{
					lc.FindLayer(c[i]).EnableEffect = en[i];
				}
			}
			else
			{
				for(int i = 0 ;i < c.Length;i ++)
				{
					this.composition.FindLayer(c[i]).EnableEffect = en[i];
				}
			}
		}

		/// <summary>
		/// レイヤーの音声の有効/無効を変更します
		/// </summary>
		private void ChangeEnableAudio(bool[] en, int[] c)
		{
			LayerCollection lc = GetCollection(composition.ItemCode);
			if (lc != null)
			{
				for(int i = 0;i < c.Length;i ++)
				{
					lc.FindLayer(c[i]).EnableAudio = en[i];
				}
			}
			else
			{
				for(int i = 0 ;i < c.Length;i ++)
				{
					this.composition.FindLayer(c[i]).EnableAudio = en[i];
				}
			}
		}
		
		/// <summary>
		/// レイヤーの3Dの有効/無効を変更します
		/// </summary>
		private void ChangeEnable3D(bool[] en, int[] c)
		{
			LayerCollection lc = GetCollection(composition.ItemCode);
			if (lc != null)
			{
				for(int i = 0;i < c.Length;i ++)
				{
					lc.FindLayer(c[i]).Enable3D = en[i];
				}
			}
			else
			{
				for(int i = 0 ;i < c.Length;i ++)
				{
					this.composition.FindLayer(c[i]).Enable3D = en[i];
				}
			}
		}
	}
}
