namespace NiVE2 {
    partial class AddablePropertyEditControlCollection {
        /// <summary> Required designer variable. </summary>
        private System.ComponentModel.IContainer components = null;

        protected TurnChangeablePanel turnChangeablePanel1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem プリセットを読み込みIToolStripMenuItem;

        #region IDisposable 実装

        /// <summary> 使用されているリソースをすべてクリーンアップします。 </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (this.manager != null) {
                    this.manager.PropertySetLayoutChanged -= this.manager_PropertySetLayoutChanged;
                }
                if (this.addMenu != null) {
                    System.Windows.Forms.ToolStripItem[] items = new System.Windows.Forms.ToolStripItem[this.addMenu.Items.Count];

                    this.addMenu.Items.CopyTo(items, 0);

                    for (int i = items.Length - 1; i > -1; i--) {
                        this.addMenu.Items.Remove(items[i]);
                        items[i].Dispose();
                    }
                    this.addMenu.Dispose();
                }
                if (this.format != null) this.format.Dispose();
                if (this.addableControl != null) this.addableControl.Dispose();
                if (this.components != null) this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region コンポーネント デザイナで生成されたコード

        /// <summary> デザイナ サポートに必要なメソッドです。 このメソッドの内容を 
        /// コード エディタで変更しないでください。 </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.turnChangeablePanel1 = new NiVE2.TurnChangeablePanel();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.プリセットを読み込みIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // turnChangeablePanel1
            // 
            this.turnChangeablePanel1.CanTurnChange = false;
            this.turnChangeablePanel1.HideDisabled = false;
            this.turnChangeablePanel1.Location = new System.Drawing.Point(19, 19);
            this.turnChangeablePanel1.Name = "turnChangeablePanel1";
            this.turnChangeablePanel1.Size = new System.Drawing.Size(200, 0);
            this.turnChangeablePanel1.SuppressReLayout = false;
            this.turnChangeablePanel1.TabIndex = 1;
            this.turnChangeablePanel1.XPosition = 0;
            this.turnChangeablePanel1.YPosition = 0;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.プリセットを読み込みIToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(184, 26);
            // 
            // プリセットを読み込みIToolStripMenuItem
            // 
            this.プリセットを読み込みIToolStripMenuItem.Name = "プリセットを読み込みIToolStripMenuItem";
            this.プリセットを読み込みIToolStripMenuItem.Size = new System.Drawing.Size(183, 22);
            this.プリセットを読み込みIToolStripMenuItem.Text = "プリセットを読み込み(&I)...";
            this.プリセットを読み込みIToolStripMenuItem.Click += new System.EventHandler(this.プリセットを読み込みIToolStripMenuItem_Click);
            // 
            // AddablePropertyEditControlCollection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ContextMenuStrip = this.contextMenuStrip1;
            this.Controls.Add(this.turnChangeablePanel1);
            this.DoubleBuffered = true;
            this.Name = "AddablePropertyEditControlCollection";
            this.Size = new System.Drawing.Size(219, 19);
            this.SizeChanged += new System.EventHandler(this.AddablePropertyEditControlCollection_SizeChanged);
            this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.AddablePropertyEditControlCollection_MouseDoubleClick);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
