namespace NiVE2 {
    partial class Form1 {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.ファイルFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.新規プロジェクトNToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.プロジェクトを開くOToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.最近開いたプロジェクトRToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.P履歴のクリアCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.プロジェクトの保存SToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.別名でプロジェクトを保存AToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.読み込みIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.最近開いたファイルRToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator15 = new System.Windows.Forms.ToolStripSeparator();
            this.I履歴のクリアCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.コンポジションの作成PToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.カラーイメージの作成CToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.フォルダの作成FToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            this.書き出しMToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.現在のフレームの書き出しFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.閉じるXToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.編集EToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.切り取りTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.コピーCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.貼り付けPToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.削除EToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.複製DToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.レイヤーを分割SToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.全て選択AToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.全て選択の解除QToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.元に戻すUToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.やり直しRToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator16 = new System.Windows.Forms.ToolStripSeparator();
            this.追加LToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.カメラCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.テキストTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.nullオブジェクトNToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.シェイプSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ライトLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.オートメーションMToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.プレビューVToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.次のフレームNToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.前のフレームBToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.最初のフレームFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.最後のフレームEToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.再生PToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rAMプレビューRToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ウインドウWToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.アイテムIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.プレビューPToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.タイムラインTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ヒストリーHToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.エフェクトコントロールEToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.レンダーキューQToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.ウインドウ配置の初期化RToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.エフェクトEToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.最近使用したエフェクトRToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator14 = new System.Windows.Forms.ToolStripSeparator();
            this.E履歴のクリアCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator13 = new System.Windows.Forms.ToolStripSeparator();
            this.設定OToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.コンポジションの設定CToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.レンダラの設定RToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.環境設定EToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.信頼済みアセンブリリストの編集RToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ショートカットキーの設定KToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ヘルプHToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ヘルプHToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.niVE2WikiWToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.プラグインについてPToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.スプラッシュについてSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.niVEについてAToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Enabled = false;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ファイルFToolStripMenuItem,
            this.編集EToolStripMenuItem,
            this.ウインドウWToolStripMenuItem,
            this.エフェクトEToolStripMenuItem,
            this.設定OToolStripMenuItem,
            this.ヘルプHToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(927, 26);
            this.menuStrip1.TabIndex = 1;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // ファイルFToolStripMenuItem
            // 
            this.ファイルFToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.新規プロジェクトNToolStripMenuItem,
            this.プロジェクトを開くOToolStripMenuItem,
            this.最近開いたプロジェクトRToolStripMenuItem,
            this.toolStripSeparator3,
            this.プロジェクトの保存SToolStripMenuItem,
            this.別名でプロジェクトを保存AToolStripMenuItem,
            this.toolStripSeparator4,
            this.読み込みIToolStripMenuItem,
            this.書き出しMToolStripMenuItem,
            this.現在のフレームの書き出しFToolStripMenuItem,
            this.toolStripSeparator5,
            this.閉じるXToolStripMenuItem});
            this.ファイルFToolStripMenuItem.Name = "ファイルFToolStripMenuItem";
            this.ファイルFToolStripMenuItem.Size = new System.Drawing.Size(85, 22);
            this.ファイルFToolStripMenuItem.Text = "ファイル(&F)";
            // 
            // 新規プロジェクトNToolStripMenuItem
            // 
            this.新規プロジェクトNToolStripMenuItem.Enabled = false;
            this.新規プロジェクトNToolStripMenuItem.Name = "新規プロジェクトNToolStripMenuItem";
            this.新規プロジェクトNToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
            this.新規プロジェクトNToolStripMenuItem.Size = new System.Drawing.Size(334, 22);
            this.新規プロジェクトNToolStripMenuItem.Text = "新規プロジェクト(&N)...";
            this.新規プロジェクトNToolStripMenuItem.Click += new System.EventHandler(this.新規プロジェクトNToolStripMenuItem_Click);
            // 
            // プロジェクトを開くOToolStripMenuItem
            // 
            this.プロジェクトを開くOToolStripMenuItem.Enabled = false;
            this.プロジェクトを開くOToolStripMenuItem.Name = "プロジェクトを開くOToolStripMenuItem";
            this.プロジェクトを開くOToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.プロジェクトを開くOToolStripMenuItem.Size = new System.Drawing.Size(334, 22);
            this.プロジェクトを開くOToolStripMenuItem.Text = "プロジェクトを開く(&O)...";
            this.プロジェクトを開くOToolStripMenuItem.Click += new System.EventHandler(this.プロジェクトを開くOToolStripMenuItem_Click);
            // 
            // 最近開いたプロジェクトRToolStripMenuItem
            // 
            this.最近開いたプロジェクトRToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator2,
            this.P履歴のクリアCToolStripMenuItem});
            this.最近開いたプロジェクトRToolStripMenuItem.Name = "最近開いたプロジェクトRToolStripMenuItem";
            this.最近開いたプロジェクトRToolStripMenuItem.Size = new System.Drawing.Size(334, 22);
            this.最近開いたプロジェクトRToolStripMenuItem.Text = "最近開いたプロジェクト(&R)";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(163, 6);
            // 
            // P履歴のクリアCToolStripMenuItem
            // 
            this.P履歴のクリアCToolStripMenuItem.Name = "P履歴のクリアCToolStripMenuItem";
            this.P履歴のクリアCToolStripMenuItem.Size = new System.Drawing.Size(166, 22);
            this.P履歴のクリアCToolStripMenuItem.Text = "履歴のクリア(C)";
            this.P履歴のクリアCToolStripMenuItem.Click += new System.EventHandler(this.履歴のクリアCToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(331, 6);
            // 
            // プロジェクトの保存SToolStripMenuItem
            // 
            this.プロジェクトの保存SToolStripMenuItem.Enabled = false;
            this.プロジェクトの保存SToolStripMenuItem.Name = "プロジェクトの保存SToolStripMenuItem";
            this.プロジェクトの保存SToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.プロジェクトの保存SToolStripMenuItem.Size = new System.Drawing.Size(334, 22);
            this.プロジェクトの保存SToolStripMenuItem.Text = "プロジェクトの保存(&S)...";
            this.プロジェクトの保存SToolStripMenuItem.Click += new System.EventHandler(this.プロジェクトの保存SToolStripMenuItem_Click);
            // 
            // 別名でプロジェクトを保存AToolStripMenuItem
            // 
            this.別名でプロジェクトを保存AToolStripMenuItem.Enabled = false;
            this.別名でプロジェクトを保存AToolStripMenuItem.Name = "別名でプロジェクトを保存AToolStripMenuItem";
            this.別名でプロジェクトを保存AToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.S)));
            this.別名でプロジェクトを保存AToolStripMenuItem.Size = new System.Drawing.Size(334, 22);
            this.別名でプロジェクトを保存AToolStripMenuItem.Text = "別名でプロジェクトを保存(&A)...";
            this.別名でプロジェクトを保存AToolStripMenuItem.Click += new System.EventHandler(this.別名でプロジェクトを保存AToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(331, 6);
            // 
            // 読み込みIToolStripMenuItem
            // 
            this.読み込みIToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.最近開いたファイルRToolStripMenuItem,
            this.コンポジションの作成PToolStripMenuItem,
            this.カラーイメージの作成CToolStripMenuItem,
            this.フォルダの作成FToolStripMenuItem,
            this.toolStripSeparator12});
            this.読み込みIToolStripMenuItem.Enabled = false;
            this.読み込みIToolStripMenuItem.Name = "読み込みIToolStripMenuItem";
            this.読み込みIToolStripMenuItem.Size = new System.Drawing.Size(334, 22);
            this.読み込みIToolStripMenuItem.Text = "読み込み(&I)";
            // 
            // 最近開いたファイルRToolStripMenuItem
            // 
            this.最近開いたファイルRToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator15,
            this.I履歴のクリアCToolStripMenuItem});
            this.最近開いたファイルRToolStripMenuItem.Enabled = false;
            this.最近開いたファイルRToolStripMenuItem.Name = "最近開いたファイルRToolStripMenuItem";
            this.最近開いたファイルRToolStripMenuItem.Size = new System.Drawing.Size(299, 22);
            this.最近開いたファイルRToolStripMenuItem.Text = "最近開いたファイル(&R)";
            // 
            // toolStripSeparator15
            // 
            this.toolStripSeparator15.Name = "toolStripSeparator15";
            this.toolStripSeparator15.Size = new System.Drawing.Size(163, 6);
            // 
            // I履歴のクリアCToolStripMenuItem
            // 
            this.I履歴のクリアCToolStripMenuItem.Name = "I履歴のクリアCToolStripMenuItem";
            this.I履歴のクリアCToolStripMenuItem.Size = new System.Drawing.Size(166, 22);
            this.I履歴のクリアCToolStripMenuItem.Text = "履歴のクリア(&C)";
            this.I履歴のクリアCToolStripMenuItem.Click += new System.EventHandler(this.履歴のクリアCToolStripMenuItem_Click);
            // 
            // コンポジションの作成PToolStripMenuItem
            // 
            this.コンポジションの作成PToolStripMenuItem.Enabled = false;
            this.コンポジションの作成PToolStripMenuItem.Name = "コンポジションの作成PToolStripMenuItem";
            this.コンポジションの作成PToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Alt) 
            | System.Windows.Forms.Keys.P)));
            this.コンポジションの作成PToolStripMenuItem.Size = new System.Drawing.Size(299, 22);
            this.コンポジションの作成PToolStripMenuItem.Text = "コンポジションの作成(&P)...";
            this.コンポジションの作成PToolStripMenuItem.Click += new System.EventHandler(this.inputMenu_Click);
            // 
            // カラーイメージの作成CToolStripMenuItem
            // 
            this.カラーイメージの作成CToolStripMenuItem.Enabled = false;
            this.カラーイメージの作成CToolStripMenuItem.Name = "カラーイメージの作成CToolStripMenuItem";
            this.カラーイメージの作成CToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Alt) 
            | System.Windows.Forms.Keys.C)));
            this.カラーイメージの作成CToolStripMenuItem.Size = new System.Drawing.Size(299, 22);
            this.カラーイメージの作成CToolStripMenuItem.Text = "カラーイメージの作成(&C)...";
            this.カラーイメージの作成CToolStripMenuItem.Click += new System.EventHandler(this.inputMenu_Click);
            // 
            // フォルダの作成FToolStripMenuItem
            // 
            this.フォルダの作成FToolStripMenuItem.Enabled = false;
            this.フォルダの作成FToolStripMenuItem.Name = "フォルダの作成FToolStripMenuItem";
            this.フォルダの作成FToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Alt) 
            | System.Windows.Forms.Keys.F)));
            this.フォルダの作成FToolStripMenuItem.Size = new System.Drawing.Size(299, 22);
            this.フォルダの作成FToolStripMenuItem.Text = "フォルダの作成(&F)...";
            this.フォルダの作成FToolStripMenuItem.Click += new System.EventHandler(this.inputMenu_Click);
            // 
            // toolStripSeparator12
            // 
            this.toolStripSeparator12.Name = "toolStripSeparator12";
            this.toolStripSeparator12.Size = new System.Drawing.Size(296, 6);
            // 
            // 書き出しMToolStripMenuItem
            // 
            this.書き出しMToolStripMenuItem.Enabled = false;
            this.書き出しMToolStripMenuItem.Name = "書き出しMToolStripMenuItem";
            this.書き出しMToolStripMenuItem.Size = new System.Drawing.Size(334, 22);
            this.書き出しMToolStripMenuItem.Text = "書き出し(&M)";
            // 
            // 現在のフレームの書き出しFToolStripMenuItem
            // 
            this.現在のフレームの書き出しFToolStripMenuItem.Enabled = false;
            this.現在のフレームの書き出しFToolStripMenuItem.Name = "現在のフレームの書き出しFToolStripMenuItem";
            this.現在のフレームの書き出しFToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
            this.現在のフレームの書き出しFToolStripMenuItem.Size = new System.Drawing.Size(334, 22);
            this.現在のフレームの書き出しFToolStripMenuItem.Text = "現在のフレームの書き出し(&F)...";
            this.現在のフレームの書き出しFToolStripMenuItem.Click += new System.EventHandler(this.現在のフレームの書き出しFToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(331, 6);
            // 
            // 閉じるXToolStripMenuItem
            // 
            this.閉じるXToolStripMenuItem.Enabled = false;
            this.閉じるXToolStripMenuItem.Name = "閉じるXToolStripMenuItem";
            this.閉じるXToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.F4)));
            this.閉じるXToolStripMenuItem.Size = new System.Drawing.Size(334, 22);
            this.閉じるXToolStripMenuItem.Text = "閉じる(X)";
            this.閉じるXToolStripMenuItem.Click += new System.EventHandler(this.閉じるXToolStripMenuItem_Click);
            // 
            // 編集EToolStripMenuItem
            // 
            this.編集EToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.切り取りTToolStripMenuItem,
            this.コピーCToolStripMenuItem,
            this.貼り付けPToolStripMenuItem,
            this.削除EToolStripMenuItem,
            this.toolStripSeparator6,
            this.複製DToolStripMenuItem,
            this.レイヤーを分割SToolStripMenuItem,
            this.toolStripSeparator7,
            this.全て選択AToolStripMenuItem,
            this.全て選択の解除QToolStripMenuItem,
            this.toolStripSeparator8,
            this.元に戻すUToolStripMenuItem,
            this.やり直しRToolStripMenuItem,
            this.toolStripSeparator16,
            this.追加LToolStripMenuItem,
            this.toolStripSeparator9,
            this.オートメーションMToolStripMenuItem,
            this.プレビューVToolStripMenuItem});
            this.編集EToolStripMenuItem.Enabled = false;
            this.編集EToolStripMenuItem.Name = "編集EToolStripMenuItem";
            this.編集EToolStripMenuItem.Size = new System.Drawing.Size(61, 22);
            this.編集EToolStripMenuItem.Text = "編集(&E)";
            // 
            // 切り取りTToolStripMenuItem
            // 
            this.切り取りTToolStripMenuItem.Enabled = false;
            this.切り取りTToolStripMenuItem.Name = "切り取りTToolStripMenuItem";
            this.切り取りTToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
            this.切り取りTToolStripMenuItem.Size = new System.Drawing.Size(263, 22);
            this.切り取りTToolStripMenuItem.Text = "切り取り(&T)";
            this.切り取りTToolStripMenuItem.Click += new System.EventHandler(this.切り取りTToolStripMenuItem_Click);
            // 
            // コピーCToolStripMenuItem
            // 
            this.コピーCToolStripMenuItem.Enabled = false;
            this.コピーCToolStripMenuItem.Name = "コピーCToolStripMenuItem";
            this.コピーCToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            this.コピーCToolStripMenuItem.Size = new System.Drawing.Size(263, 22);
            this.コピーCToolStripMenuItem.Text = "コピー(&C)";
            this.コピーCToolStripMenuItem.Click += new System.EventHandler(this.コピーCToolStripMenuItem_Click);
            // 
            // 貼り付けPToolStripMenuItem
            // 
            this.貼り付けPToolStripMenuItem.Enabled = false;
            this.貼り付けPToolStripMenuItem.Name = "貼り付けPToolStripMenuItem";
            this.貼り付けPToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
            this.貼り付けPToolStripMenuItem.Size = new System.Drawing.Size(263, 22);
            this.貼り付けPToolStripMenuItem.Text = "貼り付け(&P)";
            this.貼り付けPToolStripMenuItem.Click += new System.EventHandler(this.貼り付けPToolStripMenuItem_Click);
            // 
            // 削除EToolStripMenuItem
            // 
            this.削除EToolStripMenuItem.Enabled = false;
            this.削除EToolStripMenuItem.Name = "削除EToolStripMenuItem";
            this.削除EToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.削除EToolStripMenuItem.Size = new System.Drawing.Size(263, 22);
            this.削除EToolStripMenuItem.Text = "削除(&E)";
            this.削除EToolStripMenuItem.Click += new System.EventHandler(this.削除EToolStripMenuItem_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(260, 6);
            // 
            // 複製DToolStripMenuItem
            // 
            this.複製DToolStripMenuItem.Enabled = false;
            this.複製DToolStripMenuItem.Name = "複製DToolStripMenuItem";
            this.複製DToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D)));
            this.複製DToolStripMenuItem.Size = new System.Drawing.Size(263, 22);
            this.複製DToolStripMenuItem.Text = "複製(&D)";
            this.複製DToolStripMenuItem.Click += new System.EventHandler(this.複製DToolStripMenuItem_Click);
            // 
            // レイヤーを分割SToolStripMenuItem
            // 
            this.レイヤーを分割SToolStripMenuItem.Enabled = false;
            this.レイヤーを分割SToolStripMenuItem.Name = "レイヤーを分割SToolStripMenuItem";
            this.レイヤーを分割SToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.D)));
            this.レイヤーを分割SToolStripMenuItem.Size = new System.Drawing.Size(263, 22);
            this.レイヤーを分割SToolStripMenuItem.Text = "レイヤーを分割(&S)";
            this.レイヤーを分割SToolStripMenuItem.Click += new System.EventHandler(this.レイヤーを分割SToolStripMenuItem_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(260, 6);
            // 
            // 全て選択AToolStripMenuItem
            // 
            this.全て選択AToolStripMenuItem.Enabled = false;
            this.全て選択AToolStripMenuItem.Name = "全て選択AToolStripMenuItem";
            this.全て選択AToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this.全て選択AToolStripMenuItem.Size = new System.Drawing.Size(263, 22);
            this.全て選択AToolStripMenuItem.Text = "全て選択(&A)";
            this.全て選択AToolStripMenuItem.Click += new System.EventHandler(this.全て選択AToolStripMenuItem_Click);
            // 
            // 全て選択の解除QToolStripMenuItem
            // 
            this.全て選択の解除QToolStripMenuItem.Enabled = false;
            this.全て選択の解除QToolStripMenuItem.Name = "全て選択の解除QToolStripMenuItem";
            this.全て選択の解除QToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.A)));
            this.全て選択の解除QToolStripMenuItem.Size = new System.Drawing.Size(263, 22);
            this.全て選択の解除QToolStripMenuItem.Text = "全て選択の解除(&Q)";
            this.全て選択の解除QToolStripMenuItem.Click += new System.EventHandler(this.全て選択の解除QToolStripMenuItem_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(260, 6);
            // 
            // 元に戻すUToolStripMenuItem
            // 
            this.元に戻すUToolStripMenuItem.Enabled = false;
            this.元に戻すUToolStripMenuItem.Name = "元に戻すUToolStripMenuItem";
            this.元に戻すUToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
            this.元に戻すUToolStripMenuItem.Size = new System.Drawing.Size(263, 22);
            this.元に戻すUToolStripMenuItem.Text = "元に戻す(&U)";
            this.元に戻すUToolStripMenuItem.Click += new System.EventHandler(this.元に戻すUToolStripMenuItem_Click);
            // 
            // やり直しRToolStripMenuItem
            // 
            this.やり直しRToolStripMenuItem.Enabled = false;
            this.やり直しRToolStripMenuItem.Name = "やり直しRToolStripMenuItem";
            this.やり直しRToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y)));
            this.やり直しRToolStripMenuItem.Size = new System.Drawing.Size(263, 22);
            this.やり直しRToolStripMenuItem.Text = "やり直し(&R)";
            this.やり直しRToolStripMenuItem.Click += new System.EventHandler(this.やり直しRToolStripMenuItem_Click);
            // 
            // toolStripSeparator16
            // 
            this.toolStripSeparator16.Name = "toolStripSeparator16";
            this.toolStripSeparator16.Size = new System.Drawing.Size(260, 6);
            // 
            // 追加LToolStripMenuItem
            // 
            this.追加LToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.カメラCToolStripMenuItem,
            this.テキストTToolStripMenuItem,
            this.nullオブジェクトNToolStripMenuItem,
            this.シェイプSToolStripMenuItem,
            this.ライトLToolStripMenuItem});
            this.追加LToolStripMenuItem.Enabled = false;
            this.追加LToolStripMenuItem.Name = "追加LToolStripMenuItem";
            this.追加LToolStripMenuItem.Size = new System.Drawing.Size(263, 22);
            this.追加LToolStripMenuItem.Text = "追加(&L)";
            // 
            // カメラCToolStripMenuItem
            // 
            this.カメラCToolStripMenuItem.Enabled = false;
            this.カメラCToolStripMenuItem.Name = "カメラCToolStripMenuItem";
            this.カメラCToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.C)));
            this.カメラCToolStripMenuItem.Size = new System.Drawing.Size(274, 22);
            this.カメラCToolStripMenuItem.Text = "カメラ(&C)";
            this.カメラCToolStripMenuItem.Click += new System.EventHandler(this.カメラCToolStripMenuItem_Click);
            // 
            // テキストTToolStripMenuItem
            // 
            this.テキストTToolStripMenuItem.Enabled = false;
            this.テキストTToolStripMenuItem.Name = "テキストTToolStripMenuItem";
            this.テキストTToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.T)));
            this.テキストTToolStripMenuItem.Size = new System.Drawing.Size(274, 22);
            this.テキストTToolStripMenuItem.Text = "テキスト(&T)";
            this.テキストTToolStripMenuItem.Click += new System.EventHandler(this.テキストTToolStripMenuItem_Click);
            // 
            // nullオブジェクトNToolStripMenuItem
            // 
            this.nullオブジェクトNToolStripMenuItem.Enabled = false;
            this.nullオブジェクトNToolStripMenuItem.Name = "nullオブジェクトNToolStripMenuItem";
            this.nullオブジェクトNToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.N)));
            this.nullオブジェクトNToolStripMenuItem.Size = new System.Drawing.Size(274, 22);
            this.nullオブジェクトNToolStripMenuItem.Text = "Nullオブジェクト(&N)";
            this.nullオブジェクトNToolStripMenuItem.Click += new System.EventHandler(this.nullオブジェクトNToolStripMenuItem_Click);
            // 
            // シェイプSToolStripMenuItem
            // 
            this.シェイプSToolStripMenuItem.Enabled = false;
            this.シェイプSToolStripMenuItem.Name = "シェイプSToolStripMenuItem";
            this.シェイプSToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.L)));
            this.シェイプSToolStripMenuItem.Size = new System.Drawing.Size(274, 22);
            this.シェイプSToolStripMenuItem.Text = "シェイプ(&S)";
            this.シェイプSToolStripMenuItem.Click += new System.EventHandler(this.シェイプSToolStripMenuItem_Click);
            // 
            // ライトLToolStripMenuItem
            // 
            this.ライトLToolStripMenuItem.Enabled = false;
            this.ライトLToolStripMenuItem.Name = "ライトLToolStripMenuItem";
            this.ライトLToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.P)));
            this.ライトLToolStripMenuItem.Size = new System.Drawing.Size(274, 22);
            this.ライトLToolStripMenuItem.Text = "ライト(&L)";
            this.ライトLToolStripMenuItem.Click += new System.EventHandler(this.ライトLToolStripMenuItem_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(260, 6);
            // 
            // オートメーションMToolStripMenuItem
            // 
            this.オートメーションMToolStripMenuItem.Enabled = false;
            this.オートメーションMToolStripMenuItem.Name = "オートメーションMToolStripMenuItem";
            this.オートメーションMToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.M)));
            this.オートメーションMToolStripMenuItem.Size = new System.Drawing.Size(263, 22);
            this.オートメーションMToolStripMenuItem.Text = "オートメーション(&M)...";
            this.オートメーションMToolStripMenuItem.Click += new System.EventHandler(this.オートメーションMToolStripMenuItem_Click);
            // 
            // プレビューVToolStripMenuItem
            // 
            this.プレビューVToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.次のフレームNToolStripMenuItem,
            this.前のフレームBToolStripMenuItem,
            this.最初のフレームFToolStripMenuItem,
            this.最後のフレームEToolStripMenuItem,
            this.再生PToolStripMenuItem,
            this.rAMプレビューRToolStripMenuItem});
            this.プレビューVToolStripMenuItem.Enabled = false;
            this.プレビューVToolStripMenuItem.Name = "プレビューVToolStripMenuItem";
            this.プレビューVToolStripMenuItem.Size = new System.Drawing.Size(263, 22);
            this.プレビューVToolStripMenuItem.Text = "プレビュー(&V)";
            // 
            // 次のフレームNToolStripMenuItem
            // 
            this.次のフレームNToolStripMenuItem.Enabled = false;
            this.次のフレームNToolStripMenuItem.Name = "次のフレームNToolStripMenuItem";
            this.次のフレームNToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.PageDown)));
            this.次のフレームNToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.次のフレームNToolStripMenuItem.Text = "次のフレーム(&N)";
            this.次のフレームNToolStripMenuItem.Click += new System.EventHandler(this.次のフレームNToolStripMenuItem_Click);
            // 
            // 前のフレームBToolStripMenuItem
            // 
            this.前のフレームBToolStripMenuItem.Enabled = false;
            this.前のフレームBToolStripMenuItem.Name = "前のフレームBToolStripMenuItem";
            this.前のフレームBToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.PageUp)));
            this.前のフレームBToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.前のフレームBToolStripMenuItem.Text = "前のフレーム(&B)";
            this.前のフレームBToolStripMenuItem.Click += new System.EventHandler(this.前のフレームBToolStripMenuItem_Click);
            // 
            // 最初のフレームFToolStripMenuItem
            // 
            this.最初のフレームFToolStripMenuItem.Enabled = false;
            this.最初のフレームFToolStripMenuItem.Name = "最初のフレームFToolStripMenuItem";
            this.最初のフレームFToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Home)));
            this.最初のフレームFToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.最初のフレームFToolStripMenuItem.Text = "最初のフレーム(&F)";
            this.最初のフレームFToolStripMenuItem.Click += new System.EventHandler(this.最初のフレームFToolStripMenuItem_Click);
            // 
            // 最後のフレームEToolStripMenuItem
            // 
            this.最後のフレームEToolStripMenuItem.Enabled = false;
            this.最後のフレームEToolStripMenuItem.Name = "最後のフレームEToolStripMenuItem";
            this.最後のフレームEToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.End)));
            this.最後のフレームEToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.最後のフレームEToolStripMenuItem.Text = "最後のフレーム(&E)";
            this.最後のフレームEToolStripMenuItem.Click += new System.EventHandler(this.最後のフレームEToolStripMenuItem_Click);
            // 
            // 再生PToolStripMenuItem
            // 
            this.再生PToolStripMenuItem.Enabled = false;
            this.再生PToolStripMenuItem.Name = "再生PToolStripMenuItem";
            this.再生PToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Space)));
            this.再生PToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.再生PToolStripMenuItem.Text = "再生/停止(&P)";
            this.再生PToolStripMenuItem.Click += new System.EventHandler(this.再生PToolStripMenuItem_Click);
            // 
            // rAMプレビューRToolStripMenuItem
            // 
            this.rAMプレビューRToolStripMenuItem.Enabled = false;
            this.rAMプレビューRToolStripMenuItem.Name = "rAMプレビューRToolStripMenuItem";
            this.rAMプレビューRToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.NumPad0)));
            this.rAMプレビューRToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.rAMプレビューRToolStripMenuItem.Text = "RAMプレビュー(&R)";
            this.rAMプレビューRToolStripMenuItem.Click += new System.EventHandler(this.rAMプレビューRToolStripMenuItem_Click);
            // 
            // ウインドウWToolStripMenuItem
            // 
            this.ウインドウWToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.アイテムIToolStripMenuItem,
            this.プレビューPToolStripMenuItem,
            this.タイムラインTToolStripMenuItem,
            this.ヒストリーHToolStripMenuItem,
            this.エフェクトコントロールEToolStripMenuItem,
            this.レンダーキューQToolStripMenuItem,
            this.toolStripSeparator1,
            this.ウインドウ配置の初期化RToolStripMenuItem});
            this.ウインドウWToolStripMenuItem.Name = "ウインドウWToolStripMenuItem";
            this.ウインドウWToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
            this.ウインドウWToolStripMenuItem.Text = "ウインドウ(&W)";
            // 
            // アイテムIToolStripMenuItem
            // 
            this.アイテムIToolStripMenuItem.Checked = true;
            this.アイテムIToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.アイテムIToolStripMenuItem.Name = "アイテムIToolStripMenuItem";
            this.アイテムIToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            this.アイテムIToolStripMenuItem.Text = "アイテム(&I)";
            this.アイテムIToolStripMenuItem.Click += new System.EventHandler(this.ウインドウWToolStripMenuItem_Click);
            // 
            // プレビューPToolStripMenuItem
            // 
            this.プレビューPToolStripMenuItem.Checked = true;
            this.プレビューPToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.プレビューPToolStripMenuItem.Name = "プレビューPToolStripMenuItem";
            this.プレビューPToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            this.プレビューPToolStripMenuItem.Text = "プレビュー(&P)";
            this.プレビューPToolStripMenuItem.Click += new System.EventHandler(this.ウインドウWToolStripMenuItem_Click);
            // 
            // タイムラインTToolStripMenuItem
            // 
            this.タイムラインTToolStripMenuItem.Checked = true;
            this.タイムラインTToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.タイムラインTToolStripMenuItem.Name = "タイムラインTToolStripMenuItem";
            this.タイムラインTToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            this.タイムラインTToolStripMenuItem.Text = "タイムライン(&T)";
            this.タイムラインTToolStripMenuItem.Click += new System.EventHandler(this.ウインドウWToolStripMenuItem_Click);
            // 
            // ヒストリーHToolStripMenuItem
            // 
            this.ヒストリーHToolStripMenuItem.Checked = true;
            this.ヒストリーHToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ヒストリーHToolStripMenuItem.Name = "ヒストリーHToolStripMenuItem";
            this.ヒストリーHToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            this.ヒストリーHToolStripMenuItem.Text = "ヒストリー(&H)";
            this.ヒストリーHToolStripMenuItem.Click += new System.EventHandler(this.ウインドウWToolStripMenuItem_Click);
            // 
            // エフェクトコントロールEToolStripMenuItem
            // 
            this.エフェクトコントロールEToolStripMenuItem.CheckOnClick = true;
            this.エフェクトコントロールEToolStripMenuItem.Name = "エフェクトコントロールEToolStripMenuItem";
            this.エフェクトコントロールEToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            this.エフェクトコントロールEToolStripMenuItem.Text = "エフェクトコントロール(&E)";
            this.エフェクトコントロールEToolStripMenuItem.Click += new System.EventHandler(this.ウインドウWToolStripMenuItem_Click);
            // 
            // レンダーキューQToolStripMenuItem
            // 
            this.レンダーキューQToolStripMenuItem.CheckOnClick = true;
            this.レンダーキューQToolStripMenuItem.Enabled = false;
            this.レンダーキューQToolStripMenuItem.Name = "レンダーキューQToolStripMenuItem";
            this.レンダーキューQToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            this.レンダーキューQToolStripMenuItem.Text = "レンダーキュー(&Q)";
            this.レンダーキューQToolStripMenuItem.Click += new System.EventHandler(this.レンダーキューQToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(223, 6);
            // 
            // ウインドウ配置の初期化RToolStripMenuItem
            // 
            this.ウインドウ配置の初期化RToolStripMenuItem.Name = "ウインドウ配置の初期化RToolStripMenuItem";
            this.ウインドウ配置の初期化RToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            this.ウインドウ配置の初期化RToolStripMenuItem.Text = "ウインドウ配置の初期化(&R)";
            this.ウインドウ配置の初期化RToolStripMenuItem.Click += new System.EventHandler(this.ウインドウ配置の初期化RToolStripMenuItem_Click);
            // 
            // エフェクトEToolStripMenuItem
            // 
            this.エフェクトEToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.最近使用したエフェクトRToolStripMenuItem,
            this.toolStripSeparator13});
            this.エフェクトEToolStripMenuItem.Enabled = false;
            this.エフェクトEToolStripMenuItem.Name = "エフェクトEToolStripMenuItem";
            this.エフェクトEToolStripMenuItem.Size = new System.Drawing.Size(97, 22);
            this.エフェクトEToolStripMenuItem.Text = "エフェクト(&E)";
            // 
            // 最近使用したエフェクトRToolStripMenuItem
            // 
            this.最近使用したエフェクトRToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator14,
            this.E履歴のクリアCToolStripMenuItem});
            this.最近使用したエフェクトRToolStripMenuItem.Name = "最近使用したエフェクトRToolStripMenuItem";
            this.最近使用したエフェクトRToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            this.最近使用したエフェクトRToolStripMenuItem.Text = "最近使用したエフェクト(&R)";
            // 
            // toolStripSeparator14
            // 
            this.toolStripSeparator14.Name = "toolStripSeparator14";
            this.toolStripSeparator14.Size = new System.Drawing.Size(163, 6);
            // 
            // E履歴のクリアCToolStripMenuItem
            // 
            this.E履歴のクリアCToolStripMenuItem.Name = "E履歴のクリアCToolStripMenuItem";
            this.E履歴のクリアCToolStripMenuItem.Size = new System.Drawing.Size(166, 22);
            this.E履歴のクリアCToolStripMenuItem.Text = "履歴のクリア(&C)";
            this.E履歴のクリアCToolStripMenuItem.Click += new System.EventHandler(this.履歴のクリアCToolStripMenuItem_Click);
            // 
            // toolStripSeparator13
            // 
            this.toolStripSeparator13.Name = "toolStripSeparator13";
            this.toolStripSeparator13.Size = new System.Drawing.Size(223, 6);
            // 
            // 設定OToolStripMenuItem
            // 
            this.設定OToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.コンポジションの設定CToolStripMenuItem,
            this.レンダラの設定RToolStripMenuItem,
            this.toolStripSeparator10,
            this.環境設定EToolStripMenuItem,
            this.信頼済みアセンブリリストの編集RToolStripMenuItem,
            this.ショートカットキーの設定KToolStripMenuItem});
            this.設定OToolStripMenuItem.Name = "設定OToolStripMenuItem";
            this.設定OToolStripMenuItem.Size = new System.Drawing.Size(63, 22);
            this.設定OToolStripMenuItem.Text = "設定(&O)";
            // 
            // コンポジションの設定CToolStripMenuItem
            // 
            this.コンポジションの設定CToolStripMenuItem.Enabled = false;
            this.コンポジションの設定CToolStripMenuItem.Name = "コンポジションの設定CToolStripMenuItem";
            this.コンポジションの設定CToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Q)));
            this.コンポジションの設定CToolStripMenuItem.Size = new System.Drawing.Size(333, 22);
            this.コンポジションの設定CToolStripMenuItem.Text = "コンポジションの設定(&C)...";
            this.コンポジションの設定CToolStripMenuItem.Click += new System.EventHandler(this.コンポジションの設定CToolStripMenuItem_Click);
            // 
            // レンダラの設定RToolStripMenuItem
            // 
            this.レンダラの設定RToolStripMenuItem.Enabled = false;
            this.レンダラの設定RToolStripMenuItem.Name = "レンダラの設定RToolStripMenuItem";
            this.レンダラの設定RToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.R)));
            this.レンダラの設定RToolStripMenuItem.Size = new System.Drawing.Size(333, 22);
            this.レンダラの設定RToolStripMenuItem.Text = "レンダラの設定(&R)...";
            this.レンダラの設定RToolStripMenuItem.Click += new System.EventHandler(this.レンダラの設定RToolStripMenuItem_Click);
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            this.toolStripSeparator10.Size = new System.Drawing.Size(330, 6);
            // 
            // 環境設定EToolStripMenuItem
            // 
            this.環境設定EToolStripMenuItem.Enabled = false;
            this.環境設定EToolStripMenuItem.Name = "環境設定EToolStripMenuItem";
            this.環境設定EToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.E)));
            this.環境設定EToolStripMenuItem.Size = new System.Drawing.Size(333, 22);
            this.環境設定EToolStripMenuItem.Text = "環境設定(&E)...";
            this.環境設定EToolStripMenuItem.Click += new System.EventHandler(this.環境設定EToolStripMenuItem_Click);
            // 
            // 信頼済みアセンブリリストの編集RToolStripMenuItem
            // 
            this.信頼済みアセンブリリストの編集RToolStripMenuItem.Enabled = false;
            this.信頼済みアセンブリリストの編集RToolStripMenuItem.Name = "信頼済みアセンブリリストの編集RToolStripMenuItem";
            this.信頼済みアセンブリリストの編集RToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.T)));
            this.信頼済みアセンブリリストの編集RToolStripMenuItem.Size = new System.Drawing.Size(333, 22);
            this.信頼済みアセンブリリストの編集RToolStripMenuItem.Text = "信頼済みアセンブリリストの編集(&R)...";
            this.信頼済みアセンブリリストの編集RToolStripMenuItem.Click += new System.EventHandler(this.信頼済みアセンブリリストの編集RToolStripMenuItem_Click);
            // 
            // ショートカットキーの設定KToolStripMenuItem
            // 
            this.ショートカットキーの設定KToolStripMenuItem.Enabled = false;
            this.ショートカットキーの設定KToolStripMenuItem.Name = "ショートカットキーの設定KToolStripMenuItem";
            this.ショートカットキーの設定KToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.K)));
            this.ショートカットキーの設定KToolStripMenuItem.Size = new System.Drawing.Size(333, 22);
            this.ショートカットキーの設定KToolStripMenuItem.Text = "ショートカットキーの設定(&K)...";
            this.ショートカットキーの設定KToolStripMenuItem.Click += new System.EventHandler(this.ショートカットキーの設定KToolStripMenuItem_Click);
            // 
            // ヘルプHToolStripMenuItem
            // 
            this.ヘルプHToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ヘルプHToolStripMenuItem1,
            this.toolStripSeparator11,
            this.niVE2WikiWToolStripMenuItem,
            this.プラグインについてPToolStripMenuItem,
            this.スプラッシュについてSToolStripMenuItem,
            this.niVEについてAToolStripMenuItem});
            this.ヘルプHToolStripMenuItem.Name = "ヘルプHToolStripMenuItem";
            this.ヘルプHToolStripMenuItem.Size = new System.Drawing.Size(75, 22);
            this.ヘルプHToolStripMenuItem.Text = "ヘルプ(&H)";
            // 
            // ヘルプHToolStripMenuItem1
            // 
            this.ヘルプHToolStripMenuItem1.Name = "ヘルプHToolStripMenuItem1";
            this.ヘルプHToolStripMenuItem1.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.ヘルプHToolStripMenuItem1.Size = new System.Drawing.Size(226, 22);
            this.ヘルプHToolStripMenuItem1.Text = "ヘルプ(&H)...";
            this.ヘルプHToolStripMenuItem1.Click += new System.EventHandler(this.ヘルプHToolStripMenuItem1_Click);
            // 
            // toolStripSeparator11
            // 
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            this.toolStripSeparator11.Size = new System.Drawing.Size(223, 6);
            // 
            // niVE2WikiWToolStripMenuItem
            // 
            this.niVE2WikiWToolStripMenuItem.Name = "niVE2WikiWToolStripMenuItem";
            this.niVE2WikiWToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            this.niVE2WikiWToolStripMenuItem.Text = "NiVE2 Wiki(&W)";
            this.niVE2WikiWToolStripMenuItem.Click += new System.EventHandler(this.niVE2WikiWToolStripMenuItem_Click);
            // 
            // プラグインについてPToolStripMenuItem
            // 
            this.プラグインについてPToolStripMenuItem.Name = "プラグインについてPToolStripMenuItem";
            this.プラグインについてPToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            this.プラグインについてPToolStripMenuItem.Text = "プラグインについて(&P)...";
            this.プラグインについてPToolStripMenuItem.Click += new System.EventHandler(this.プラグインについてPToolStripMenuItem_Click);
            // 
            // スプラッシュについてSToolStripMenuItem
            // 
            this.スプラッシュについてSToolStripMenuItem.Name = "スプラッシュについてSToolStripMenuItem";
            this.スプラッシュについてSToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            this.スプラッシュについてSToolStripMenuItem.Text = "スプラッシュについて(&S)...";
            this.スプラッシュについてSToolStripMenuItem.Click += new System.EventHandler(this.スプラッシュについてSToolStripMenuItem_Click);
            // 
            // niVEについてAToolStripMenuItem
            // 
            this.niVEについてAToolStripMenuItem.Name = "niVEについてAToolStripMenuItem";
            this.niVEについてAToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            this.niVEについてAToolStripMenuItem.Text = "NiVEについて(&A)...";
            this.niVEについてAToolStripMenuItem.Click += new System.EventHandler(this.niVEについてAToolStripMenuItem_Click);
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(927, 687);
            this.Controls.Add(this.menuStrip1);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.Location = new System.Drawing.Point(100, 100);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "PeldariaVisualEffects";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem ファイルFToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 編集EToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ウインドウWToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem エフェクトEToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 設定OToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ヘルプHToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem アイテムIToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem プレビューPToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem タイムラインTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ヒストリーHToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem ウインドウ配置の初期化RToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 新規プロジェクトNToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem プロジェクトを開くOToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 最近開いたプロジェクトRToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem P履歴のクリアCToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem プロジェクトの保存SToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 別名でプロジェクトを保存AToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem 読み込みIToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 書き出しMToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem 閉じるXToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 切り取りTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem コピーCToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 貼り付けPToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripMenuItem 複製DToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem レイヤーを分割SToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripMenuItem 全て選択AToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripMenuItem 元に戻すUToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem やり直しRToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripMenuItem 全て選択の解除QToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem オートメーションMToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 削除EToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem コンポジションの設定CToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem レンダラの設定RToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
        private System.Windows.Forms.ToolStripMenuItem 環境設定EToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ヘルプHToolStripMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator11;
        private System.Windows.Forms.ToolStripMenuItem niVEについてAToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem コンポジションの作成PToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem カラーイメージの作成CToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem フォルダの作成FToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator12;
        private System.Windows.Forms.ToolStripMenuItem 現在のフレームの書き出しFToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem レンダーキューQToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem エフェクトコントロールEToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 最近使用したエフェクトRToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator13;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator14;
        private System.Windows.Forms.ToolStripMenuItem E履歴のクリアCToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem niVE2WikiWToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem プラグインについてPToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 最近開いたファイルRToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator15;
        private System.Windows.Forms.ToolStripMenuItem I履歴のクリアCToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 信頼済みアセンブリリストの編集RToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ショートカットキーの設定KToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem プレビューVToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 次のフレームNToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 前のフレームBToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 最初のフレームFToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 最後のフレームEToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 再生PToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rAMプレビューRToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator16;
        private System.Windows.Forms.ToolStripMenuItem 追加LToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem テキストTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem nullオブジェクトNToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem カメラCToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem シェイプSToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ライトLToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem スプラッシュについてSToolStripMenuItem;
        private System.Windows.Forms.Timer timer1;
    }
}
