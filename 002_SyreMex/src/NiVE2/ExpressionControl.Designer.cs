namespace NiVE2
{
    partial class ExpressionControl
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem メインToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem メソッドフィールドToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 名前空間ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 参照ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem プロパティToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip2;
        private System.Windows.Forms.ToolStripMenuItem エクスプレッションの読み込みLToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem エクスプレッションの保存SToolStripMenuItem;

        #region コンポーネント デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip( this.components );
            this.メインToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.メソッドフィールドToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.名前空間ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.参照ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.プロパティToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip( this.components );
            this.エクスプレッションの読み込みLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.エクスプレッションの保存SToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.contextMenuStrip2.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.メインToolStripMenuItem,
            this.メソッドフィールドToolStripMenuItem,
            this.名前空間ToolStripMenuItem,
            this.参照ToolStripMenuItem,
            this.プロパティToolStripMenuItem} );
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size( 154, 114 );
            // 
            // メインToolStripMenuItem
            // 
            this.メインToolStripMenuItem.Checked = true;
            this.メインToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.メインToolStripMenuItem.Name = "メインToolStripMenuItem";
            this.メインToolStripMenuItem.Size = new System.Drawing.Size( 153, 22 );
            this.メインToolStripMenuItem.Text = "メイン";
            this.メインToolStripMenuItem.Click += new System.EventHandler( this.表示ToolStripMenuItem_Click );
            // 
            // メソッドフィールドToolStripMenuItem
            // 
            this.メソッドフィールドToolStripMenuItem.Name = "メソッドフィールドToolStripMenuItem";
            this.メソッドフィールドToolStripMenuItem.Size = new System.Drawing.Size( 153, 22 );
            this.メソッドフィールドToolStripMenuItem.Text = "メソッド・フィールド";
            this.メソッドフィールドToolStripMenuItem.Click += new System.EventHandler( this.表示ToolStripMenuItem_Click );
            // 
            // 名前空間ToolStripMenuItem
            // 
            this.名前空間ToolStripMenuItem.Name = "名前空間ToolStripMenuItem";
            this.名前空間ToolStripMenuItem.Size = new System.Drawing.Size( 153, 22 );
            this.名前空間ToolStripMenuItem.Text = "名前空間";
            this.名前空間ToolStripMenuItem.Click += new System.EventHandler( this.表示ToolStripMenuItem_Click );
            // 
            // 参照ToolStripMenuItem
            // 
            this.参照ToolStripMenuItem.Name = "参照ToolStripMenuItem";
            this.参照ToolStripMenuItem.Size = new System.Drawing.Size( 153, 22 );
            this.参照ToolStripMenuItem.Text = "参照";
            this.参照ToolStripMenuItem.Click += new System.EventHandler( this.表示ToolStripMenuItem_Click );
            // 
            // プロパティToolStripMenuItem
            // 
            this.プロパティToolStripMenuItem.Name = "プロパティToolStripMenuItem";
            this.プロパティToolStripMenuItem.Size = new System.Drawing.Size( 153, 22 );
            this.プロパティToolStripMenuItem.Text = "プロパティ";
            this.プロパティToolStripMenuItem.Click += new System.EventHandler( this.表示ToolStripMenuItem_Click );
            // 
            // contextMenuStrip2
            // 
            this.contextMenuStrip2.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.エクスプレッションの読み込みLToolStripMenuItem,
            this.toolStripSeparator1,
            this.エクスプレッションの保存SToolStripMenuItem} );
            this.contextMenuStrip2.Name = "contextMenuStrip2";
            this.contextMenuStrip2.Size = new System.Drawing.Size( 223, 54 );
            // 
            // エクスプレッションの読み込みLToolStripMenuItem
            // 
            this.エクスプレッションの読み込みLToolStripMenuItem.Name = "エクスプレッションの読み込みLToolStripMenuItem";
            this.エクスプレッションの読み込みLToolStripMenuItem.Size = new System.Drawing.Size( 222, 22 );
            this.エクスプレッションの読み込みLToolStripMenuItem.Text = "エクスプレッションの読み込み(&L)...";
            this.エクスプレッションの読み込みLToolStripMenuItem.Click += new System.EventHandler( this.エクスプレッションの読み込みLToolStripMenuItem_Click );
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size( 219, 6 );
            // 
            // エクスプレッションの保存SToolStripMenuItem
            // 
            this.エクスプレッションの保存SToolStripMenuItem.Name = "エクスプレッションの保存SToolStripMenuItem";
            this.エクスプレッションの保存SToolStripMenuItem.Size = new System.Drawing.Size( 222, 22 );
            this.エクスプレッションの保存SToolStripMenuItem.Text = "エクスプレッションの保存(&S)...";
            this.エクスプレッションの保存SToolStripMenuItem.Click += new System.EventHandler( this.エクスプレッションの保存SToolStripMenuItem_Click );
            // 
            // ExpressionControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 12F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ContextMenuStrip = this.contextMenuStrip2;
            this.DoubleBuffered = true;
            this.Name = "ExpressionControl";
            this.Size = new System.Drawing.Size( 245, 19 );
            this.contextMenuStrip1.ResumeLayout( false );
            this.contextMenuStrip2.ResumeLayout( false );
            this.ResumeLayout( false );
        }

        #endregion
    }
}
