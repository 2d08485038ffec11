namespace syreMex
{
    partial class InputMaterial
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.エクスプレッションを使用するXToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.プロパティを隠すPToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.エクスプレッションにコピーPToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.contextMenuStrip2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(17, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(284, 17);
            this.label2.TabIndex = 3;
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Image = global::syreMex.Properties.Resources.e1;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(17, 17);
            this.label1.TabIndex = 2;
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.エクスプレッションを使用するXToolStripMenuItem,
            this.プロパティを隠すPToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(214, 48);
            // 
            // エクスプレッションを使用するXToolStripMenuItem
            // 
            this.エクスプレッションを使用するXToolStripMenuItem.CheckOnClick = true;
            this.エクスプレッションを使用するXToolStripMenuItem.Name = "エクスプレッションを使用するXToolStripMenuItem";
            this.エクスプレッションを使用するXToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            this.エクスプレッションを使用するXToolStripMenuItem.Text = "エクスプレッションを使用する(&X)";
            this.エクスプレッションを使用するXToolStripMenuItem.Click += new System.EventHandler(this.エクスプレッションを使用するXToolStripMenuItem_Click);
            // 
            // プロパティを隠すPToolStripMenuItem
            // 
            this.プロパティを隠すPToolStripMenuItem.CheckOnClick = true;
            this.プロパティを隠すPToolStripMenuItem.Name = "プロパティを隠すPToolStripMenuItem";
            this.プロパティを隠すPToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            this.プロパティを隠すPToolStripMenuItem.Text = "プロパティを隠す(&P)";
            this.プロパティを隠すPToolStripMenuItem.Click += new System.EventHandler(this.プロパティを隠すPToolStripMenuItem_Click);
            // 
            // contextMenuStrip2
            // 
            this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.エクスプレッションにコピーPToolStripMenuItem});
            this.contextMenuStrip2.Name = "contextMenuStrip2";
            this.contextMenuStrip2.Size = new System.Drawing.Size(198, 26);
            // 
            // エクスプレッションにコピーPToolStripMenuItem
            // 
            this.エクスプレッションにコピーPToolStripMenuItem.Name = "エクスプレッションにコピーPToolStripMenuItem";
            this.エクスプレッションにコピーPToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.エクスプレッションにコピーPToolStripMenuItem.Text = "エクスプレッションにコピー(&P)";
            this.エクスプレッションにコピーPToolStripMenuItem.Click += new System.EventHandler(this.エクスプレッションにコピーPToolStripMenuItem_Click);
            // 
            // InputMaterial
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ContextMenuStrip = this.contextMenuStrip1;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "InputMaterial";
            this.Size = new System.Drawing.Size(301, 17);
            this.ClientSizeChanged += new System.EventHandler(this.InputMaterial_ClientSizeChanged);
            this.contextMenuStrip1.ResumeLayout(false);
            this.contextMenuStrip2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem エクスプレッションを使用するXToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem プロパティを隠すPToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip2;
        private System.Windows.Forms.ToolStripMenuItem エクスプレッションにコピーPToolStripMenuItem;
    }
}
