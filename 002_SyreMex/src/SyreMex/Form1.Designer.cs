namespace syreMex
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.ファイルFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.新規プロジェクトNToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.プロジェクトを開くOToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.プロジェクトの保存SToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.別名で保存AToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.読み込みIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.書き出しRToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.指定範囲を書き出しEToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.終了XToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.操作MToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.切り取りCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.コピーCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.貼り付けPToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.削除DToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.やり直しUToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.元に戻すRToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.再生停止SToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.次のフレームNToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.前のフレームBToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.最初のフレームTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.最後のフレームEToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ウインドウWToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.アイテムIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.プレビューPToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.タイムラインTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ヒストリーHToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.ウインドウの初期化IToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.エフェクトEToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.設定OToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.プロジェクト設定PToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.環境設定EToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.レンダラの設定RToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ヘルプHToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ヘルプHToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.エクスプレッションについてEToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.aboutAToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.niVEWikiWToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ファイルFToolStripMenuItem,
            this.操作MToolStripMenuItem,
            this.ウインドウWToolStripMenuItem,
            this.エフェクトEToolStripMenuItem,
            this.設定OToolStripMenuItem,
            this.ヘルプHToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(762, 24);
            this.menuStrip1.TabIndex = 1;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // ファイルFToolStripMenuItem
            // 
            this.ファイルFToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.新規プロジェクトNToolStripMenuItem,
            this.プロジェクトを開くOToolStripMenuItem,
            this.プロジェクトの保存SToolStripMenuItem,
            this.別名で保存AToolStripMenuItem,
            this.読み込みIToolStripMenuItem,
            this.書き出しRToolStripMenuItem,
            this.指定範囲を書き出しEToolStripMenuItem,
            this.toolStripSeparator1,
            this.終了XToolStripMenuItem});
            this.ファイルFToolStripMenuItem.Name = "ファイルFToolStripMenuItem";
            this.ファイルFToolStripMenuItem.Size = new System.Drawing.Size(66, 20);
            this.ファイルFToolStripMenuItem.Text = "ファイル(&F)";
            // 
            // 新規プロジェクトNToolStripMenuItem
            // 
            this.新規プロジェクトNToolStripMenuItem.Name = "新規プロジェクトNToolStripMenuItem";
            this.新規プロジェクトNToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.N)));
            this.新規プロジェクトNToolStripMenuItem.Size = new System.Drawing.Size(253, 22);
            this.新規プロジェクトNToolStripMenuItem.Text = "新規プロジェクト(&N)";
            this.新規プロジェクトNToolStripMenuItem.Click += new System.EventHandler(this.新規プロジェクトNToolStripMenuItem_Click);
            // 
            // プロジェクトを開くOToolStripMenuItem
            // 
            this.プロジェクトを開くOToolStripMenuItem.Name = "プロジェクトを開くOToolStripMenuItem";
            this.プロジェクトを開くOToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.O)));
            this.プロジェクトを開くOToolStripMenuItem.Size = new System.Drawing.Size(253, 22);
            this.プロジェクトを開くOToolStripMenuItem.Text = "プロジェクトを開く(&O)";
            this.プロジェクトを開くOToolStripMenuItem.Click += new System.EventHandler(this.プロジェクトを開くOToolStripMenuItem_Click);
            // 
            // プロジェクトの保存SToolStripMenuItem
            // 
            this.プロジェクトの保存SToolStripMenuItem.Enabled = false;
            this.プロジェクトの保存SToolStripMenuItem.Name = "プロジェクトの保存SToolStripMenuItem";
            this.プロジェクトの保存SToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.プロジェクトの保存SToolStripMenuItem.Size = new System.Drawing.Size(253, 22);
            this.プロジェクトの保存SToolStripMenuItem.Text = "プロジェクトの保存(&S)";
            this.プロジェクトの保存SToolStripMenuItem.Click += new System.EventHandler(this.プロジェクトの保存SToolStripMenuItem_Click);
            // 
            // 別名で保存AToolStripMenuItem
            // 
            this.別名で保存AToolStripMenuItem.Enabled = false;
            this.別名で保存AToolStripMenuItem.Name = "別名で保存AToolStripMenuItem";
            this.別名で保存AToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.S)));
            this.別名で保存AToolStripMenuItem.Size = new System.Drawing.Size(253, 22);
            this.別名で保存AToolStripMenuItem.Text = "別名で保存(&A)";
            this.別名で保存AToolStripMenuItem.Click += new System.EventHandler(this.別名で保存AToolStripMenuItem_Click);
            // 
            // 読み込みIToolStripMenuItem
            // 
            this.読み込みIToolStripMenuItem.Enabled = false;
            this.読み込みIToolStripMenuItem.Name = "読み込みIToolStripMenuItem";
            this.読み込みIToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.読み込みIToolStripMenuItem.Size = new System.Drawing.Size(253, 22);
            this.読み込みIToolStripMenuItem.Text = "読み込み(&I)";
            // 
            // 書き出しRToolStripMenuItem
            // 
            this.書き出しRToolStripMenuItem.Enabled = false;
            this.書き出しRToolStripMenuItem.Name = "書き出しRToolStripMenuItem";
            this.書き出しRToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.W)));
            this.書き出しRToolStripMenuItem.Size = new System.Drawing.Size(253, 22);
            this.書き出しRToolStripMenuItem.Text = "書き出し(&R)";
            // 
            // 指定範囲を書き出しEToolStripMenuItem
            // 
            this.指定範囲を書き出しEToolStripMenuItem.Enabled = false;
            this.指定範囲を書き出しEToolStripMenuItem.Name = "指定範囲を書き出しEToolStripMenuItem";
            this.指定範囲を書き出しEToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.W)));
            this.指定範囲を書き出しEToolStripMenuItem.Size = new System.Drawing.Size(253, 22);
            this.指定範囲を書き出しEToolStripMenuItem.Text = "指定範囲を書き出し(&E)";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(250, 6);
            // 
            // 終了XToolStripMenuItem
            // 
            this.終了XToolStripMenuItem.Name = "終了XToolStripMenuItem";
            this.終了XToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.F4)));
            this.終了XToolStripMenuItem.Size = new System.Drawing.Size(253, 22);
            this.終了XToolStripMenuItem.Text = "終了(&X)";
            this.終了XToolStripMenuItem.Click += new System.EventHandler(this.終了XToolStripMenuItem_Click);
            // 
            // 操作MToolStripMenuItem
            // 
            this.操作MToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.切り取りCToolStripMenuItem,
            this.コピーCToolStripMenuItem,
            this.貼り付けPToolStripMenuItem,
            this.削除DToolStripMenuItem,
            this.toolStripSeparator3,
            this.やり直しUToolStripMenuItem,
            this.元に戻すRToolStripMenuItem,
            this.toolStripSeparator5,
            this.再生停止SToolStripMenuItem,
            this.次のフレームNToolStripMenuItem,
            this.前のフレームBToolStripMenuItem,
            this.最初のフレームTToolStripMenuItem,
            this.最後のフレームEToolStripMenuItem});
            this.操作MToolStripMenuItem.Name = "操作MToolStripMenuItem";
            this.操作MToolStripMenuItem.Size = new System.Drawing.Size(58, 20);
            this.操作MToolStripMenuItem.Text = "操作(&M)";
            // 
            // 切り取りCToolStripMenuItem
            // 
            this.切り取りCToolStripMenuItem.Name = "切り取りCToolStripMenuItem";
            this.切り取りCToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
            this.切り取りCToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.切り取りCToolStripMenuItem.Text = "切り取り(&T)";
            this.切り取りCToolStripMenuItem.Click += new System.EventHandler(this.切り取りCToolStripMenuItem_Click);
            // 
            // コピーCToolStripMenuItem
            // 
            this.コピーCToolStripMenuItem.Name = "コピーCToolStripMenuItem";
            this.コピーCToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            this.コピーCToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.コピーCToolStripMenuItem.Text = "コピー(&C)";
            this.コピーCToolStripMenuItem.Click += new System.EventHandler(this.コピーCToolStripMenuItem_Click);
            // 
            // 貼り付けPToolStripMenuItem
            // 
            this.貼り付けPToolStripMenuItem.Name = "貼り付けPToolStripMenuItem";
            this.貼り付けPToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
            this.貼り付けPToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.貼り付けPToolStripMenuItem.Text = "貼り付け(&P)";
            this.貼り付けPToolStripMenuItem.Click += new System.EventHandler(this.貼り付けPToolStripMenuItem_Click);
            // 
            // 削除DToolStripMenuItem
            // 
            this.削除DToolStripMenuItem.Name = "削除DToolStripMenuItem";
            this.削除DToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Delete)));
            this.削除DToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.削除DToolStripMenuItem.Text = "削除(&D)";
            this.削除DToolStripMenuItem.Click += new System.EventHandler(this.削除DToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(211, 6);
            // 
            // やり直しUToolStripMenuItem
            // 
            this.やり直しUToolStripMenuItem.Name = "やり直しUToolStripMenuItem";
            this.やり直しUToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
            this.やり直しUToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.やり直しUToolStripMenuItem.Text = "やり直し(&U)";
            this.やり直しUToolStripMenuItem.Click += new System.EventHandler(this.やり直しUToolStripMenuItem_Click);
            // 
            // 元に戻すRToolStripMenuItem
            // 
            this.元に戻すRToolStripMenuItem.Name = "元に戻すRToolStripMenuItem";
            this.元に戻すRToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y)));
            this.元に戻すRToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.元に戻すRToolStripMenuItem.Text = "元に戻す(&R)";
            this.元に戻すRToolStripMenuItem.Click += new System.EventHandler(this.元に戻すRToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(211, 6);
            // 
            // 再生停止SToolStripMenuItem
            // 
            this.再生停止SToolStripMenuItem.Name = "再生停止SToolStripMenuItem";
            this.再生停止SToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Space)));
            this.再生停止SToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.再生停止SToolStripMenuItem.Text = "再生・停止(&S)";
            this.再生停止SToolStripMenuItem.Click += new System.EventHandler(this.再生停止SToolStripMenuItem_Click);
            // 
            // 次のフレームNToolStripMenuItem
            // 
            this.次のフレームNToolStripMenuItem.Name = "次のフレームNToolStripMenuItem";
            this.次のフレームNToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Right)));
            this.次のフレームNToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.次のフレームNToolStripMenuItem.Text = "次のフレーム(&N)";
            this.次のフレームNToolStripMenuItem.Click += new System.EventHandler(this.次のフレームNToolStripMenuItem_Click);
            // 
            // 前のフレームBToolStripMenuItem
            // 
            this.前のフレームBToolStripMenuItem.Name = "前のフレームBToolStripMenuItem";
            this.前のフレームBToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Left)));
            this.前のフレームBToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.前のフレームBToolStripMenuItem.Text = "前のフレーム(&B)";
            this.前のフレームBToolStripMenuItem.Click += new System.EventHandler(this.前のフレームBToolStripMenuItem_Click);
            // 
            // 最初のフレームTToolStripMenuItem
            // 
            this.最初のフレームTToolStripMenuItem.Name = "最初のフレームTToolStripMenuItem";
            this.最初のフレームTToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Up)));
            this.最初のフレームTToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.最初のフレームTToolStripMenuItem.Text = "最初のフレーム(&T)";
            this.最初のフレームTToolStripMenuItem.Click += new System.EventHandler(this.最初のフレームTToolStripMenuItem_Click);
            // 
            // 最後のフレームEToolStripMenuItem
            // 
            this.最後のフレームEToolStripMenuItem.Name = "最後のフレームEToolStripMenuItem";
            this.最後のフレームEToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Down)));
            this.最後のフレームEToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.最後のフレームEToolStripMenuItem.Text = "最後のフレーム(&E)";
            this.最後のフレームEToolStripMenuItem.Click += new System.EventHandler(this.最後のフレームEToolStripMenuItem_Click);
            // 
            // ウインドウWToolStripMenuItem
            // 
            this.ウインドウWToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.アイテムIToolStripMenuItem,
            this.プレビューPToolStripMenuItem,
            this.タイムラインTToolStripMenuItem,
            this.ヒストリーHToolStripMenuItem,
            this.toolStripSeparator4,
            this.ウインドウの初期化IToolStripMenuItem});
            this.ウインドウWToolStripMenuItem.Name = "ウインドウWToolStripMenuItem";
            this.ウインドウWToolStripMenuItem.Size = new System.Drawing.Size(79, 20);
            this.ウインドウWToolStripMenuItem.Text = "ウインドウ(&W)";
            // 
            // アイテムIToolStripMenuItem
            // 
            this.アイテムIToolStripMenuItem.Checked = true;
            this.アイテムIToolStripMenuItem.CheckOnClick = true;
            this.アイテムIToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.アイテムIToolStripMenuItem.Name = "アイテムIToolStripMenuItem";
            this.アイテムIToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.I)));
            this.アイテムIToolStripMenuItem.Size = new System.Drawing.Size(205, 22);
            this.アイテムIToolStripMenuItem.Text = "アイテム(&I)";
            this.アイテムIToolStripMenuItem.Click += new System.EventHandler(this.アイテムIToolStripMenuItem_Click);
            // 
            // プレビューPToolStripMenuItem
            // 
            this.プレビューPToolStripMenuItem.Checked = true;
            this.プレビューPToolStripMenuItem.CheckOnClick = true;
            this.プレビューPToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.プレビューPToolStripMenuItem.Name = "プレビューPToolStripMenuItem";
            this.プレビューPToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.P)));
            this.プレビューPToolStripMenuItem.Size = new System.Drawing.Size(205, 22);
            this.プレビューPToolStripMenuItem.Text = "プレビュー(&P)";
            this.プレビューPToolStripMenuItem.Click += new System.EventHandler(this.プレビューPToolStripMenuItem_Click);
            // 
            // タイムラインTToolStripMenuItem
            // 
            this.タイムラインTToolStripMenuItem.Checked = true;
            this.タイムラインTToolStripMenuItem.CheckOnClick = true;
            this.タイムラインTToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.タイムラインTToolStripMenuItem.Name = "タイムラインTToolStripMenuItem";
            this.タイムラインTToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.T)));
            this.タイムラインTToolStripMenuItem.Size = new System.Drawing.Size(205, 22);
            this.タイムラインTToolStripMenuItem.Text = "タイムライン(&T)";
            this.タイムラインTToolStripMenuItem.Click += new System.EventHandler(this.タイムラインTToolStripMenuItem_Click);
            // 
            // ヒストリーHToolStripMenuItem
            // 
            this.ヒストリーHToolStripMenuItem.Checked = true;
            this.ヒストリーHToolStripMenuItem.CheckOnClick = true;
            this.ヒストリーHToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ヒストリーHToolStripMenuItem.Name = "ヒストリーHToolStripMenuItem";
            this.ヒストリーHToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.H)));
            this.ヒストリーHToolStripMenuItem.Size = new System.Drawing.Size(205, 22);
            this.ヒストリーHToolStripMenuItem.Text = "ヒストリー(&H)";
            this.ヒストリーHToolStripMenuItem.Click += new System.EventHandler(this.ヒストリーHToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(202, 6);
            // 
            // ウインドウの初期化IToolStripMenuItem
            // 
            this.ウインドウの初期化IToolStripMenuItem.Name = "ウインドウの初期化IToolStripMenuItem";
            this.ウインドウの初期化IToolStripMenuItem.Size = new System.Drawing.Size(205, 22);
            this.ウインドウの初期化IToolStripMenuItem.Text = "ウインドウの初期化(&I)";
            this.ウインドウの初期化IToolStripMenuItem.Click += new System.EventHandler(this.ウインドウの初期化IToolStripMenuItem_Click);
            // 
            // エフェクトEToolStripMenuItem
            // 
            this.エフェクトEToolStripMenuItem.Name = "エフェクトEToolStripMenuItem";
            this.エフェクトEToolStripMenuItem.Size = new System.Drawing.Size(72, 20);
            this.エフェクトEToolStripMenuItem.Text = "エフェクト(&E)";
            // 
            // 設定OToolStripMenuItem
            // 
            this.設定OToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.プロジェクト設定PToolStripMenuItem,
            this.環境設定EToolStripMenuItem,
            this.レンダラの設定RToolStripMenuItem});
            this.設定OToolStripMenuItem.Name = "設定OToolStripMenuItem";
            this.設定OToolStripMenuItem.Size = new System.Drawing.Size(57, 20);
            this.設定OToolStripMenuItem.Text = "設定(&O)";
            // 
            // プロジェクト設定PToolStripMenuItem
            // 
            this.プロジェクト設定PToolStripMenuItem.Enabled = false;
            this.プロジェクト設定PToolStripMenuItem.Name = "プロジェクト設定PToolStripMenuItem";
            this.プロジェクト設定PToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.プロジェクト設定PToolStripMenuItem.Text = "プロジェクト設定(&P)";
            this.プロジェクト設定PToolStripMenuItem.Click += new System.EventHandler(this.プロジェクト設定PToolStripMenuItem_Click);
            // 
            // 環境設定EToolStripMenuItem
            // 
            this.環境設定EToolStripMenuItem.Name = "環境設定EToolStripMenuItem";
            this.環境設定EToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.環境設定EToolStripMenuItem.Text = "環境設定(&E)";
            this.環境設定EToolStripMenuItem.Click += new System.EventHandler(this.環境設定EToolStripMenuItem_Click);
            // 
            // レンダラの設定RToolStripMenuItem
            // 
            this.レンダラの設定RToolStripMenuItem.Name = "レンダラの設定RToolStripMenuItem";
            this.レンダラの設定RToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.レンダラの設定RToolStripMenuItem.Text = "レンダラの設定(&R)";
            this.レンダラの設定RToolStripMenuItem.Click += new System.EventHandler(this.レンダラの設定RToolStripMenuItem_Click);
            // 
            // ヘルプHToolStripMenuItem
            // 
            this.ヘルプHToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ヘルプHToolStripMenuItem1,
            this.エクスプレッションについてEToolStripMenuItem,
            this.toolStripSeparator2,
            this.niVEWikiWToolStripMenuItem,
            this.aboutAToolStripMenuItem});
            this.ヘルプHToolStripMenuItem.Name = "ヘルプHToolStripMenuItem";
            this.ヘルプHToolStripMenuItem.Size = new System.Drawing.Size(62, 20);
            this.ヘルプHToolStripMenuItem.Text = "ヘルプ(&H)";
            // 
            // ヘルプHToolStripMenuItem1
            // 
            this.ヘルプHToolStripMenuItem1.Name = "ヘルプHToolStripMenuItem1";
            this.ヘルプHToolStripMenuItem1.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F1)));
            this.ヘルプHToolStripMenuItem1.Size = new System.Drawing.Size(198, 22);
            this.ヘルプHToolStripMenuItem1.Text = "ヘルプ(&H)";
            this.ヘルプHToolStripMenuItem1.Click += new System.EventHandler(this.ヘルプHToolStripMenuItem1_Click);
            // 
            // エクスプレッションについてEToolStripMenuItem
            // 
            this.エクスプレッションについてEToolStripMenuItem.Name = "エクスプレッションについてEToolStripMenuItem";
            this.エクスプレッションについてEToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            this.エクスプレッションについてEToolStripMenuItem.Text = "エクスプレッションについて(&E)";
            this.エクスプレッションについてEToolStripMenuItem.Click += new System.EventHandler(this.エクスプレッションについてEToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(195, 6);
            // 
            // aboutAToolStripMenuItem
            // 
            this.aboutAToolStripMenuItem.Name = "aboutAToolStripMenuItem";
            this.aboutAToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            this.aboutAToolStripMenuItem.Text = "About(&A)";
            this.aboutAToolStripMenuItem.Click += new System.EventHandler(this.aboutAToolStripMenuItem_Click);
            // 
            // niVEWikiWToolStripMenuItem
            // 
            this.niVEWikiWToolStripMenuItem.Name = "niVEWikiWToolStripMenuItem";
            this.niVEWikiWToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            this.niVEWikiWToolStripMenuItem.Text = "NiVE wiki(&W)";
            this.niVEWikiWToolStripMenuItem.Click += new System.EventHandler(this.niVEWikiWToolStripMenuItem_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(762, 608);
            this.Controls.Add(this.menuStrip1);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Form1";
            this.Text = "PeldariaVisualEffects";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem ファイルFToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 新規プロジェクトNToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem プロジェクトを開くOToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem プロジェクトの保存SToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 書き出しRToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem 終了XToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ウインドウWToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem アイテムIToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem プレビューPToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem タイムラインTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem エフェクトEToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 設定OToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 環境設定EToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ヘルプHToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ヘルプHToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem aboutAToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 読み込みIToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ヒストリーHToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem プロジェクト設定PToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 操作MToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 切り取りCToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem コピーCToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 貼り付けPToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 削除DToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem やり直しUToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 元に戻すRToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem ウインドウの初期化IToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem レンダラの設定RToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem 再生停止SToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 次のフレームNToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 前のフレームBToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 最初のフレームTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 最後のフレームEToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 別名で保存AToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 指定範囲を書き出しEToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem エクスプレッションについてEToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem niVEWikiWToolStripMenuItem;
    }
}
