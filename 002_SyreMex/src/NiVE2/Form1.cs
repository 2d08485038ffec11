/*
 * Runs the main editing window. Construction loads settings, shortcut keys and plugins behind a
 * splash screen, then creates five child windows (item, history, preview, timeline, effect
 * control) and wires their events back to this form. The form holds the one open Project, its
 * RenderQueue and the AutomationManager, and it routes every menu command to whichever child
 * should handle it. Any edit reported through a HistoryRequest is recorded in the history window,
 * marks the project as changed and refreshes the preview. Closing goes through WndProc, which asks
 * about unsaved work and sets the flag that Form1_FormClosing reads to allow or cancel the close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using NiVE2.CodeDom;
using NiVE2.CodeDom.Automation;
using NiVE2.Core;
using NiVE2.Data;
using NiVE2.Data.Project;
using NiVE2.Data.UI;
using NiVE2.Drawing;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Utils;
using NiVE2.Splash;
using NiVE2.Utils;
using NiVE2.Utils.History;

namespace NiVE2 {
    /// <summary>
    /// NiVEの作業ウインドウクラスです。
    /// </summary>
    partial class Form1 : BaseForm {
        /// <summary>
        /// The standard Windows close message. WndProc intercepts it so that closing can be
        /// confirmed or refused before the base form handles it.
        /// </summary>
        private const int WM_CLOSE = 0x0010;

        /// <summary>
        /// SaveProject, SaveAutoBackup and CloseProject all lock this object, so a project snapshot
        /// is never taken while the project is being torn down or read by another save.
        /// </summary>
        private readonly object sync = new object();
        /// <summary>
        /// These names are the keys used to store and restore each window's position and size
        /// through SettingManager. SaveSetting and InitializeForm must use the same key for each
        /// window.
        /// </summary>
        private readonly string itemWindowName = "ItemWindow";
        private readonly string historyWindowName = "HistoryWindow";
        private readonly string previewWindowName = "PreviewWindow";
        private readonly string timelineWindowName = "TimelineWindow";
        private readonly string effectControlWindowName = "EffectControlWindow";
        private readonly string mainWindowName = "MainWindow";

        /// <summary>
        /// Holds an empty string until InitializeForm sets it. It becomes null when the folder
        /// cannot be created, and SaveAutoBackup then skips its work.
        /// </summary>
        private string autoBackupPath = "";
        private string projectPath = "";
        private string expressionAssemblyDir = "";
        private string settingPath = "";
        private string shortcutKeyPath = "";
        /// <summary>
        /// The last main-window bounds seen in the normal state. WndProc records them just before a
        /// maximize or minimize, and SaveSetting stores these instead of the live bounds whenever
        /// the window is not normal.
        /// </summary>
        private Point location = new Point();
        private Size restoreSize = new Size();
        /// <summary>
        /// Frame and caption offsets of the main window. 環境設定 adds or subtracts them when child
        /// windows move between MDI client coordinates and free owned windows.
        /// </summary>
        private int borderWidth;
        private int borderHeight;
        /// <summary>
        /// The backing field for Change. It is read directly wherever a save prompt is needed.
        /// </summary>
        private bool change;
        /// <summary>
        /// Set by WndProc once closing has been confirmed. Form1_FormClosing cancels any close
        /// while this is false.
        /// </summary>
        private bool close;
        /// <summary>
        /// True between timeline_StartRendering and timeline_EndRendering. While it is set, tab
        /// selection does not switch the preview, and closing first asks whether to abort the
        /// render.
        /// </summary>
        private bool rendering;
        /// <summary>
        /// True while user automation code runs. _HistoryRequest skips its per-edit preview refresh
        /// during this time, and the automation handler refreshes once when the code finishes.
        /// </summary>
        private bool executingAutomation;

        private ItemWindow item;
        private HistoryWindow history;
        private PreviewWindow preview;
        private TimelineWindow timeline;
        private EffectEditWindow effect;

        private SplashWindow splash;

        /// <summary>
        /// The five child windows in one array. _Move iterates it to find neighbours to snap
        /// against, and the settings handler iterates it to convert coordinates.
        /// </summary>
        private MdiChildForm[] forms;

        private Project project;
        private RenderQueue renderQueue;
        private AutomationManager automationManager;
        /// <summary>
        /// Remembers the last code accepted in the automation editor, so the editor reopens with it
        /// next time.
        /// </summary>
        private AutomationCode lastCode;

        /// <summary>
        /// Setting this to true rewrites the window title so that it ends in exactly one " *"
        /// marker. Setting it to false removes the marker. The field is written last, so the
        /// ProjectPath setter sees the new state.
        /// </summary>
        private bool Change {
            get { return change; }
            set {
                if (value) {
                    var tempName = Text.TrimEnd('*');
                    tempName = tempName.TrimEnd(' ');
                    // When an MDI child is active, the title may also end with a bracketed child
                    // caption. These trims peel off trailing ']' characters, then any trailing
                    // characters found in the child's title, then the brackets, dash and spaces,
                    // so the marker is added to the bare title.
                    if (ActiveMdiChild != null) {
                        tempName = tempName.TrimEnd(']').TrimEnd(ActiveMdiChild.Text.ToCharArray());
                        tempName = tempName.TrimEnd('[');
                        tempName = tempName.TrimEnd(' ');
                        tempName = tempName.TrimEnd('-');
                        tempName = tempName.TrimEnd(' ');
                        tempName = tempName.TrimEnd('*');
                        tempName = tempName.TrimEnd(' ');
                    }
                    Text = tempName + " *";
                } else {
                    // For example, "Name - a.nvp2 *" becomes "Name - a.nvp2". Only trailing '*'
                    // characters and the spaces before them are removed.
                    Text = Text.TrimEnd('*').TrimEnd(' ');
                }
                change = value;
            }
        }

        /// <summary>
        /// Setting the path rebuilds the title from scratch. An empty or null path shows the
        /// default new-project file name; otherwise only the file name part of the path is shown.
        /// The " *" marker is put back when the project is marked as changed.
        /// </summary>
        private string ProjectPath {
            get { return projectPath; }
            set {
                projectPath = value;
                if (string.IsNullOrEmpty(value)) {
                    Text = "PeldariaVisualEffects - 新規プロジェクト.nvp2";
                } else {
                    Text = "PeldariaVisualEffects - " + Path.GetFileName(projectPath);
                }
                if (change) {
                    Text += " *";
                }
            }
        }

        /// <summary>
        /// Hands a key message to the menu strip's own preprocessing, so that its ShortcutKeys can
        /// fire. Returns true when the strip consumed the message.
        /// </summary>
        public bool ProcessShortcutKey(ref Message msg) {
            return menuStrip1.PreProcessMessage(ref msg);
        }

        #region Constructor/Initialize
        /// <summary>
        /// NiVEの作業ウインドウのインスタンスを初期化します。
        /// </summary>
        public Form1() {
            // Subscribed before anything else is initialized, so every assembly that fails to load
            // from here on, including plugin and generated assemblies, is looked up through
            // Project.FindAssembly.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            InitializeComponent();
            InitializeForm();
        }

        /// <summary>
        /// このフォームコントロールを初期化します
        /// </summary>
        private void InitializeForm() {
            #region Path

            // For example, with a frame border width of 4, a 3D border of 2, a caption of 22 and a
            // menu strip of 26, borderWidth is 6 and borderHeight is 22 + 26 + 4 = 52.
            borderWidth = SystemInformation.FrameBorderSize.Width + SystemInformation.Border3DSize.Width;
            borderHeight = SystemInformation.CaptionHeight + menuStrip1.Height + SystemInformation.Border3DSize.Width * 2;

            expressionAssemblyDir = AssemblyGenerator.GetAssemblyPath();
            autoBackupPath = Path.Combine(ReferenceData.SettingPath, "Backup");
            settingPath = Path.Combine(ReferenceData.SettingPath, "setting.config");
            shortcutKeyPath = Path.Combine(ReferenceData.SettingPath, "shortcutkey.config");

            #endregion

            // The splash window is shown before the slow steps, and each phase updates its text.
            // It is closed and disposed at the end of this method.
            splash = new SplashWindow();
            splash.Show();

            #region 初期化作業

            // Settings must be loaded before the child windows are created. ChildOutOfMainWindow
            // decides between MDI children and owned windows, and LoadSetting also sets the
            // auto-backup timer interval.
            splash.SetText("設定のロード中...\r\n");
            LoadSetting();
            LoadShortcutKey();
            splash.SetText("リソースの初期化中...\r\n");
            ResourcesHelper.Initialize();

            splash.SetText("ウインドウの初期化中...\r\n");
            // Project.Initialize runs before the windows are built and before the static plugin
            // tables (InputPlugin, OutputPlugin, EffectPlugin and their info maps) are read
            // further down.
            Project.Initialize();
            item = new ItemWindow();
            history = new HistoryWindow();
            preview = new PreviewWindow();
            timeline = new TimelineWindow();
            effect = new EffectEditWindow();

            // This is the default tiling: item at the origin, preview to its right with a
            // one-pixel gap, history below item, and timeline below the preview's height.
            // 'ウインドウ配置の初期化' repeats the same layout.
            item.Location = new Point(0, 0);
            preview.Location = new Point(item.Width + 1, 0);
            history.Location = new Point(0, item.Height + 1);
            timeline.Location = new Point(0, preview.Height + 1);

            // In one mode the children are free windows owned by this form; in the other they live
            // inside its MDI client area. 環境設定 switches between the two later at run time.
            if (SettingManager.Manager.ChildOutOfMainWindow) {
                item.Owner = history.Owner = preview.Owner = timeline.Owner = effect.Owner = this;
            } else {
                item.MdiParent = history.MdiParent = preview.MdiParent = timeline.MdiParent = effect.MdiParent = this;
            }

            item.OutParentWindow = history.OutParentWindow = preview.OutParentWindow = timeline.OutParentWindow = effect.OutParentWindow = SettingManager.Manager.ChildOutOfMainWindow;

            item.Move += _Move;
            history.Move += _Move;
            preview.Move += _Move;
            timeline.Move += _Move;
            effect.Move += _Move;
            item.VisibleChanged += _VisibleChanged;
            history.VisibleChanged += _VisibleChanged;
            preview.VisibleChanged += _VisibleChanged;
            timeline.VisibleChanged += _VisibleChanged;
            effect.VisibleChanged += _VisibleChanged;
            item.HistoryRequest += _HistoryRequest;
            timeline.HistoryRequest += _HistoryRequest;
            effect.HistoryRequest += _HistoryRequest;
            preview.HistoryRequest += _HistoryRequest;
            item.RefreshControlRequest += item_RefreshControlRequest;
            item.AddEffect += item_AddEffect;
            item.AddLayer += item_AddLayer;
            item.AddTab += item_AddTab;
            item.RemoveTab += item_RemoveTab;
            item.ChangeRecentInputFile += item_ChangeRecentInputFile;
            history.DoHistory += history_DoHistory;
            preview.StartCacheRam += preview_StartCacheRam;
            preview.EndCacheRam += preview_EndCacheRam;
            timeline.TabSelected += timeline_TabSelected;
            timeline.RealtimePropertyChange += timeline_RealtimePropertyChange;
            timeline.SelectLayerChange += timeline_SelectLayerChange;
            timeline.StartRendering += timeline_StartRendering;
            timeline.EndRendering += timeline_EndRendering;
            timeline.PrecomposeRequest += timeline_PrecomposeRequest;
            timeline.ItemChangeRequest += timeline_ItemChangeRequest;

            // The order in this array does not matter to _Move. It only has to contain all five
            // windows.
            forms = new MdiChildForm[] { item, history, preview, timeline, effect };

            // The effect control window is not shown here. This matches its menu entry, which
            // starts unchecked while the other four start checked.
            item.Show();
            history.Show();
            preview.Show();
            timeline.Show();

            #endregion
            #region Set WindowSetting

            // If a stored setting exists, the main window bounds are applied and also copied into
            // location and restoreSize. That way a window restored maximized still saves sensible
            // normal bounds.
            var setting = SettingManager.Manager.GetWindowSetting(mainWindowName);
            if (setting != null) {
                Location = location = setting.Location;
                Size = restoreSize = setting.Size;
                WindowState = setting.WindowState;
            }

            item.SetWindowSetting(SettingManager.Manager.GetWindowSetting(itemWindowName));
            history.SetWindowSetting(SettingManager.Manager.GetWindowSetting(historyWindowName));
            preview.SetWindowSetting(SettingManager.Manager.GetWindowSetting(previewWindowName));
            timeline.SetWindowSetting(SettingManager.Manager.GetWindowSetting(timelineWindowName));
            effect.SetWindowSetting(SettingManager.Manager.GetWindowSetting(effectControlWindowName));

            #endregion
            #region InitPlugin

            splash.SetText("プラグインのロード中...\r\n");

            #region Input MenuItem

            // Counts plugins listed as obsolete. Their array slots stay null, and these nulls are
            // cut off after sorting.
            var obsoleteCount = 0;
            var pluginNames = Project.InputPlugin.GetKeyArray();
            var menuItems = new ToolStripMenuItem[pluginNames.Length];

            for (int i = 0; i < pluginNames.Length; i++) {
                splash.SetText("プラグインのロード中...\r\n" + pluginNames[i]);
                // Each menu item keeps its plugin in Tag. inputMenu_Click later casts that Tag to
                // a Type and passes it to the item window.
                if (!Project.ObsoletePlugin.Contains(Project.InputPlugin[pluginNames[i]])) {
                    menuItems[i] = new ToolStripMenuItem(Project.InputInfo[pluginNames[i]].PluginName);
                    menuItems[i].Tag = Project.InputPlugin[pluginNames[i]];
                    menuItems[i].Click += inputMenu_Click;
                } else {
                    obsoleteCount++;
                }
            }

            // The first sort pushes every null slot to the end. The resize then drops exactly
            // obsoleteCount slots, and the last sort orders by menu text. For example, four
            // plugins with one obsolete give [A, null, C, B], then [A, C, B, null], then [A, C,
            // B], then [A, B, C].
            Array.Sort(menuItems, (x, y) => ((x == null) == (y == null)) ? 0 : ((x != null) ? -1 : 1));
            Array.Resize(ref menuItems, menuItems.Length - obsoleteCount);
            Array.Sort(menuItems, (x, y) => x.Text.CompareTo(y.Text));

            読み込みIToolStripMenuItem.DropDownItems.AddRange(menuItems);

            #endregion
            #region Output MenuItem

            obsoleteCount = 0;
            pluginNames = Project.OutputPlugin.GetKeyArray();
            menuItems = new ToolStripMenuItem[pluginNames.Length];

            for (int i = 0; i < pluginNames.Length; i++) {
                splash.SetText("プラグインのロード中...\r\n" + pluginNames[i]);
                if (!Project.ObsoletePlugin.Contains(Project.OutputPlugin[pluginNames[i]])) {
                    menuItems[i] = new ToolStripMenuItem(Project.OutputInfo[pluginNames[i]].PluginName);
                    menuItems[i].Tag = Project.OutputPlugin[pluginNames[i]];
                    menuItems[i].Click += outputMenu_Click;
                } else {
                    obsoleteCount++;
                }
            }

            Array.Sort(menuItems, (x, y) => ((x == null) == (y == null)) ? 0 : ((x != null) ? -1 : 1));
            Array.Resize(ref menuItems, menuItems.Length - obsoleteCount);
            Array.Sort(menuItems, (x, y) => x.Text.CompareTo(y.Text));

            書き出しMToolStripMenuItem.DropDownItems.AddRange(menuItems);

            #endregion
            #region Effect MenuItem

            pluginNames = Project.EffectPlugin.GetKeyArray();
            var categoryItems = new List<ToolStripMenuItem>();
            for (int i = 0; i < pluginNames.Length; i++) {
                splash.SetText("プラグインのロード中...\r\n" + pluginNames[i]);
                if (!Project.ObsoletePlugin.Contains(Project.EffectPlugin[pluginNames[i]])) {
                    // '&' is doubled so that a plugin name containing it shows literally instead
                    // of being read as a mnemonic marker.
                    var effectItem = new ToolStripMenuItem(Project.EffectInfo[pluginNames[i]].PluginName.Replace("&", "&&"));
                    effectItem.Tag = Project.EffectPlugin[pluginNames[i]];
                    effectItem.Click += effectMenu_Click;
                    var added = false;
                    // This is a linear search for an existing category submenu by text. When none
                    // matches, a new category item is created and the effect becomes its first
                    // child.
                    for (int j = 0; j < categoryItems.Count; j++) {
                        if (categoryItems[j].Text.Equals(Project.EffectInfo[pluginNames[i]].Category)) {
                            categoryItems[j].DropDownItems.Add(effectItem);
                            added = true;
                            break;
                        }
                    }
                    if (!added) {
                        var m = new ToolStripMenuItem(Project.EffectInfo[pluginNames[i]].Category.Replace("&", "&&"));
                        m.DropDownItems.Add(effectItem);
                        categoryItems.Add(m);
                    }
                }
            }

            // Categories are sorted by their text. Within each category the children are copied
            // out, cleared, sorted and added back. Categories with a single effect are skipped,
            // since there is nothing to reorder.
            categoryItems.Sort((x, y) => x.Text.CompareTo(y.Text));
            for (int i = 0; i < categoryItems.Count; i++) {
                var arr = new ToolStripItem[categoryItems[i].DropDownItems.Count];
                if (arr.Length > 1) {
                    categoryItems[i].DropDownItems.CopyTo(arr, 0);
                    categoryItems[i].DropDownItems.Clear();
                    Array.Sort(arr, (x, y) => x.Text.CompareTo(y.Text));
                    categoryItems[i].DropDownItems.AddRange(arr);
                }
            }

            エフェクトEToolStripMenuItem.DropDownItems.AddRange(categoryItems.ToArray());

            #endregion

            #endregion

            splash.SetText("CodeDomの初期化中...\r\n");

            // The manager is created and wired first. If the CodeDom folder then cannot be made,
            // it is set back to null, and every later use checks for null.
            automationManager = new AutomationManager();
            automationManager.HistoryRequest += _HistoryRequest;
            automationManager.LoadFileRequest += actionManager_LoadFileRequest;
            automationManager.NewColorImageRequest += actionManager_NewColorImageRequest;
            automationManager.NewCompositionRequest += actionManager_NewCompositionRequest;
            automationManager.InputRemoveCheck += automationManager_InputRemoveCheck;
            automationManager.GetInputChildRequest += automationManager_GetInputChildRequest;
            // An existing folder is emptied through AssemblyGenerator.DirectoryClear. A missing
            // folder is created. If creation fails, expressions and automation are switched off
            // for the session.
            if (Directory.Exists(expressionAssemblyDir)) {
                splash.SetText("CodeDom用ディレクトリの初期化中...\r\n");
                AssemblyGenerator.DirectoryClear(expressionAssemblyDir);
            } else {
                splash.SetText("CodeDom用ディレクトリの作成中...\r\n");
                try {
                    Directory.CreateDirectory(expressionAssemblyDir);
                } catch {
                    MessageBox.Show("CodeDom用フォルダの生成に失敗しました。エクスプレッションとオートメーションは使用できません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    expressionAssemblyDir = null;
                    automationManager = null;
                }
            }

            // If the backup folder cannot be created, autoBackupPath becomes null, and
            // SaveAutoBackup's empty check then turns auto-backup into a no-op.
            if (!Directory.Exists(this.autoBackupPath)) {
                splash.SetText("自動バックアップ用ディレクトリの作成中...\r\n");
                try {
                    Directory.CreateDirectory(this.autoBackupPath);
                } catch {
                    MessageBox.Show("自動バックアップ用フォルダの生成に失敗しました。自動バックアップは使用できません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.autoBackupPath = null;
                }
            }

            splash.SetText("最近の項目の初期化中...\r\n");

            RefreshRecentProject();
            RefreshRecentEffect();
            RefreshRecentInputFile();

            // Argument 0 is the program path, so the scan starts at 1. Only the first argument
            // whose extension equals ".nvp2" exactly is used. The loop breaks after it whether or
            // not the load succeeds.
            string[] arguments = Environment.GetCommandLineArgs();
            if (arguments.Length > 1) {
                splash.SetText("プロジェクトの読み込み中...\r\n");
                for (int i = 1; i < arguments.Length; i++) {
                    // If LoadProject returns false, the new Project object still exists, but the
                    // edit menus stay disabled and projectPath stays empty. Form1_Shown can then
                    // still offer the startup dialog.
                    if (".nvp2".Equals(Path.GetExtension(arguments[i]))) {
                        NewProject();
                        if (LoadProject(arguments[i])) {
                            EnableEditMenu();
                            history.AddHistory(HistoryFactory.MakeSingle(new NiVE2.Utils.Action(() => { }), null, null), HistoryMessage.NewProject);
                            renderQueue = new RenderQueue();
                            Change = false;
                        }
                        break;
                    }
                }
            }

            splash.SetText("");

            // The designer creates the menu strip disabled. Only the commands that need no open
            // project are enabled here. EnableEditMenu unlocks the rest once a project exists.
            menuStrip1.Enabled = true;
            新規プロジェクトNToolStripMenuItem.Enabled = true;
            プロジェクトを開くOToolStripMenuItem.Enabled = true;
            閉じるXToolStripMenuItem.Enabled = true;
            環境設定EToolStripMenuItem.Enabled = true;
            信頼済みアセンブリリストの編集RToolStripMenuItem.Enabled = true;
            ショートカットキーの設定KToolStripMenuItem.Enabled = true;

            // The splash window is closed only after all menus are built, so it covers the whole
            // plugin scan.
            splash.Close();
            splash.Dispose();
        }

        /// <summary>
        /// スタートアップダイアログを表示します。
        /// </summary>
        private void ShowStartup() {
            // The startup dialog returns one of two sentinel strings (new project or open
            // project), or otherwise a file path. The last case is the recent-project choice,
            // which is loaded directly.
            using (var startup = new StartupDialog()) {
                startup.ShowStartup = SettingManager.Manager.ShowStartUp;
                if (startup.ShowDialog() == DialogResult.OK) {
                    string name = startup.OpenFile;
                    // The new-project branch mirrors 新規プロジェクト. After the history seed and the
                    // reset of the changed flag, it programmatically clicks 'create composition'
                    // so the user starts with a composition dialog.
                    if (name.Equals(StartupDialog.NewProject)) {
                        NewProject();
                        EnableEditMenu();
                        history.AddHistory(HistoryFactory.MakeSingle(new NiVE2.Utils.Action(() => { }), null, null), HistoryMessage.NewProject);
                        ProjectPath = "";
                        renderQueue = new RenderQueue();
                        Change = false;
                        コンポジションの作成PToolStripMenuItem.PerformClick();
                    } else if (name.Equals(StartupDialog.OpenProject)) {
                        using (OpenFileDialog inputFileDialog = new OpenFileDialog()) {
                            inputFileDialog.Filter = "プロジェクトファイル(*.nvp2)|*.nvp2";
                            if (inputFileDialog.ShowDialog() == DialogResult.OK) {
                                NewProject();
                                if (LoadProject(inputFileDialog.FileName)) {
                                    EnableEditMenu();
                                    history.AddHistory(HistoryFactory.MakeSingle(new NiVE2.Utils.Action(() => { }), null, null), HistoryMessage.NewProject);
                                    renderQueue = new RenderQueue();
                                    Change = false;
                                }
                            }
                        }
                    } else {
                        NewProject();
                        if (LoadProject(name)) {
                            EnableEditMenu();
                            history.AddHistory(HistoryFactory.MakeSingle(new NiVE2.Utils.Action(() => { }), null, null), HistoryMessage.NewProject);
                            renderQueue = new RenderQueue();
                            Change = false;
                        }
                    }
                }
                // The dialog's 'show at startup' checkbox is written back even when the dialog was
                // cancelled.
                SettingManager.Manager.ShowStartUp = startup.ShowStartup;
            }
            RefreshRecentProject();
        }

        /// <summary>
        /// 設定を書き込みます
        /// </summary>
        private void SaveSetting() {
            // When the window is maximized or minimized, the live Location and Size are not the
            // normal bounds, so the values captured in WndProc are saved instead.
            var s = new WindowSetting();
            if (WindowState == FormWindowState.Normal) {
                s.Location = Location;
                s.Size = Size;
            } else {
                s.Location = location;
                s.Size = restoreSize;
            }
            s.WindowState = WindowState;
            SettingManager.Manager.SetWindowSetting(mainWindowName, s);
            SettingManager.Manager.SetWindowSetting(itemWindowName, item.GetWindowSetting());
            SettingManager.Manager.SetWindowSetting(historyWindowName, history.GetWindowSetting());
            SettingManager.Manager.SetWindowSetting(previewWindowName, preview.GetWindowSetting());
            SettingManager.Manager.SetWindowSetting(timelineWindowName, timeline.GetWindowSetting());
            SettingManager.Manager.SetWindowSetting(effectControlWindowName, effect.GetWindowSetting());

            SettingManager.Manager.SaveSetting(settingPath);
        }

        /// <summary>
        /// 設定を読み込みます
        /// </summary>
        private void LoadSetting() {
            if (File.Exists(settingPath)) {
                SettingManager.Manager.LoadSetting(settingPath);
                Project.EnableExpression = SettingManager.Manager.EnableExpression;
                Project.SkipAssemblyCheck = SettingManager.Manager.SkipAssemblyCheck;
            }
            // The setting is in minutes, and the timer takes milliseconds. For example, 5 becomes
            // 5 * 60 * 1000 = 300000. This line runs even when no settings file exists, so the
            // manager's default interval is applied.
            timer1.Interval = SettingManager.Manager.AutoBackupInterval * 60 * 1000;
        }

        /// <summary>
        /// ショートカットキーの設定を読み込みます
        /// </summary>
        private void LoadShortcutKey() {
            // Without a shortcut file, a fresh ShortcutKeySetting supplies the defaults. Every
            // menu item below is then overwritten from its table, replacing the keys set in the
            // designer. 'ショートカットキーの設定' calls this again after editing.
            ShortcutKeySetting setting = null;
            if (File.Exists(shortcutKeyPath)) {
                setting = ShortcutKeySetting.LoadSetting(shortcutKeyPath);
            } else {
                setting = new ShortcutKeySetting();
            }

            新規プロジェクトNToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.NewProject];
            プロジェクトを開くOToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.OpenProject];
            プロジェクトの保存SToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.SaveProject];
            別名でプロジェクトを保存AToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.SaveProjectOtherName];
            コンポジションの作成PToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.MakeComposition];
            カラーイメージの作成CToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.MakeColorImage];
            フォルダの作成FToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.MakeFolder];
            現在のフレームの書き出しFToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.SaveNowFrame];
            閉じるXToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.ExitProgram];
            切り取りTToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.CutObject];
            コピーCToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.CopyObject];
            貼り付けPToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.PasteObject];
            削除EToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.DeleteObject];
            複製DToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.CloneObject];
            レイヤーを分割SToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.DivideObject];
            全て選択AToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.SelectAll];
            全て選択の解除QToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.RemoveSelectAll];
            元に戻すUToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.Undo];
            やり直しRToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.Redo];
            オートメーションMToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.Automation];
            次のフレームNToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.NextFrame];
            前のフレームBToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.PreviousFrame];
            最初のフレームFToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.GotoFirstFrame];
            最後のフレームEToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.GotoLastFrame];
            再生PToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.PlayAndStop];
            rAMプレビューRToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.RamPreview];
            コンポジションの設定CToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.SettingComposition];
            レンダラの設定RToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.SettingRenderer];
            環境設定EToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.SettingEnvironment];
            信頼済みアセンブリリストの編集RToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.TrustAssemblyList];
            ショートカットキーの設定KToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.SettingShortcutKey];
            テキストTToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.AddText];
            シェイプSToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.AddShape];
            nullオブジェクトNToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.AddNullObject];
            カメラCToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.AddCamera];
            ライトLToolStripMenuItem.ShortcutKeys = setting.ShortcutKeys[ShortcutKeySetting.AddLight];
        }

        /// <summary>
        /// トラブル防止にプロジェクトをバックアップします
        /// </summary>
        public string SaveProjectForTrouble() {
            // Builds '<name>-backup.nvp2' in the project's own folder. For example, dir\clip.nvp2
            // gives dir\clip-backup.nvp2. It depends on projectPath naming a saved project, and
            // unlike SaveProject it does not take the sync lock.
            var backupPath = Path.GetFullPath(projectPath);
            backupPath = Path.Combine(Path.GetDirectoryName(backupPath), Path.GetFileNameWithoutExtension(backupPath) + "-backup.nvp2");
            var prData = project.SaveData(Path.GetDirectoryName(backupPath));
            var uiData = new UIData();
            uiData.Composition = timeline.SaveUIData();
            uiData.Item = item.SaveUIData();
            prData.UIData = new DataBox();
            prData.UIData.SerializedData = DataController.Serialize(uiData, DataController.NewestUIDataVersion);
            prData.UIData.DataVersion = DataController.NewestUIDataVersion;
            DataController.SaveData(prData, backupPath);
            return backupPath;
        }
        #endregion
        #region UI/Project

        /// <summary>
        /// 新規プロジェクトを作成します。
        /// </summary>
        private void NewProject() {
            // The timer is stopped while the Project is replaced, so no auto-backup tick runs
            // between the swap and the rewiring. It restarts only if auto-backup is enabled.
            timer1.Stop();
            project = new Project();
            item.Project = project;
            if (automationManager != null) {
                automationManager.Project = project;
            }
            project.RequestFindFile += project_RequestFindFile;
            if (SettingManager.Manager.AutoBackup) {
                timer1.Start();
            }
        }

        /// <summary>
        /// 現在のプロジェクトをプロジェクトファイルに書き出します。
        /// </summary>
        private void SaveProject() {
            ProjectData prData = null;
            var uiData = new UIData();
            // The project data and both windows' UI state are captured together under the lock.
            // Serialization and writing happen outside it. The UI data is stamped with the newest
            // version number so that LoadProject can check it.
            lock (sync) {
                prData = project.SaveData(Path.GetDirectoryName(projectPath));
                uiData.Composition = timeline.SaveUIData();
                uiData.Item = item.SaveUIData();
            }
            prData.UIData = new DataBox();
            prData.UIData.SerializedData = DataController.Serialize(uiData, DataController.NewestUIDataVersion);
            prData.UIData.DataVersion = DataController.NewestUIDataVersion;
            DataController.SaveData(prData, projectPath);
            Change = false;

            SettingManager.Manager.AddRecentProject(projectPath);
            RefreshRecentProject();
        }

        /// <summary>
        /// 指定したファイルからプロジェクトデータを復元します。
        /// </summary>
        private bool LoadProject(string file) {
            // The checks run in order: an unreadable file (-1), a project version newer than this
            // build, a failed load, a UI-data version newer than this build, and failed
            // deserialization. Each failure shows its own message and returns false.
            var version = DataController.GetDataVersion(file);
            if (version > -1) {
                if (version <= DataController.NewestProjectDataVersion) {
                    var prData = DataController.LoadData(file);
                    if (prData != null) {
                        if (prData.UIData.DataVersion <= DataController.NewestUIDataVersion) {
                            var uiData = (UIData)DataController.Deserialize(prData.UIData.SerializedData);
                            if (uiData != null) {
                                // The caller must already have a fresh Project from NewProject,
                                // since the data is loaded into the existing project object. The
                                // timer is paused during the load and restarted only if
                                // auto-backup is enabled.
                                timer1.Stop();
                                project.LoadData(prData, Path.GetDirectoryName(file));
                                item.LoadUIData(uiData.Item);
                                timeline.LoadUIData(uiData.Composition, project.GetComposition());
                                ProjectPath = file;
                                SettingManager.Manager.AddRecentProject(file);
                                RefreshRecentProject();
                                if (SettingManager.Manager.AutoBackup) {
                                    timer1.Start();
                                }
                                return true;
                            } else {
                                MessageBox.Show("プロジェクトのロードに失敗しました。データが破損している可能性があります。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        } else {
                            MessageBox.Show("プロジェクトのロードに失敗しました。最新のバージョンを使用して下さい。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    } else {
                        MessageBox.Show("プロジェクトのロードに失敗しました。データが破損しているか、プラグインが不足している可能性があります。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                } else {
                    MessageBox.Show("プロジェクトのロードに失敗しました。最新のバージョンを使用して下さい。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            } else {
                MessageBox.Show("プロジェクトのロードに失敗しました。データが破損しているか、NiVE ver 2.xのプロジェクトファイルでない可能性があります。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return false;
        }

        /// <summary>
        /// 自動バックアップを行います。
        /// </summary>
        private void SaveAutoBackup() {
            // The file name embeds the current time as yyyy-MM-dd HH-mm-ss after an 'AutoBackup'
            // tag. Unsaved projects use the default project name as the prefix.
            if (!string.IsNullOrEmpty(autoBackupPath)) {
                var file = "";
                if (string.IsNullOrEmpty(projectPath)) {
                    file = Path.Combine(autoBackupPath, "新規プロジェクト - AutoBackup " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + ".nvp2");
                } else {
                    file = Path.Combine(autoBackupPath, Path.GetFileNameWithoutExtension(projectPath) + " - AutoBackup " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + ".nvp2");
                }
                ProjectData prData = null;
                var data = new UIData();
                lock (sync) {
                    if (project != null) {
                        prData = project.SaveData(this.autoBackupPath);
                        data.Composition = timeline.SaveUIData();
                        data.Item = item.SaveUIData();
                    } else {
                        return;
                    }
                }
                prData.UIData = new DataBox();
                prData.UIData.SerializedData = DataController.Serialize(data, DataController.NewestUIDataVersion);
                prData.UIData.DataVersion = DataController.NewestUIDataVersion;
                DataController.SaveData(prData, file);

                // This pruning pass runs after every backup and scans the whole backup folder.
                // Files without the 'AutoBackup' tag are left alone, and deletion errors are
                // ignored.
                foreach (var item in Directory.GetFiles(this.autoBackupPath)) {
                    var backupName = Path.GetFileNameWithoutExtension(item);
                    var start = backupName.IndexOf("AutoBackup");
                    if (start < 0) {
                        continue;
                    }
                    // The timestamp is the text after the first space that follows the tag. If
                    // that text does not parse with the exact format, the file is kept.
                    var x = backupName.IndexOf(" ", start);
                    DateTime time;
                    if (DateTime.TryParseExact(backupName.Substring(x + 1), "yyyy-MM-dd HH-mm-ss", null, System.Globalization.DateTimeStyles.None, out time)) {
                        // TimeSpan.Days counts whole days only. With a retention of 7, a backup
                        // that is 7 days and 23 hours old gives Days = 7 and is kept, while one 8
                        // days old is deleted.
                        if (DateTime.Now.Subtract(time).Days > SettingManager.Manager.BackupRetentionPeriod) {
                            try {
                                File.Delete(item);
                            } catch { }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// プロジェクトを閉じます。
        /// </summary>
        private void CloseProject() {
            // The order matters here. The preview drops its composition before the render queue
            // and project are disposed, and the windows are cleared afterwards. The field is
            // nulled last, so timer ticks and the FormClosing check see that no project is open.
            timer1.Stop();
            lock (sync) {
                preview.Composition = null;
                preview.ClearSnapshot();
                if (renderQueue != null) {
                    renderQueue.Dispose();
                }
                project.Dispose();
                timeline.ClearTab();
                item.ClearItem();
                history.ClearHistory();
                GC.Collect();
                project = null;
            }
        }

        /// <summary>
        /// 保存先のファイルを再設定します
        /// </summary>
        private bool SetSaveFile() {
            // Suggests the current path, or the default file name for an unsaved project. It
            // returns true only when the user confirms, and ProjectPath, and with it the title,
            // changes only in that case.
            using (var outputFileDialog = new SaveFileDialog()) {
                outputFileDialog.Filter = "プロジェクトファイル(*.nvp2)|*.nvp2";
                if (!string.IsNullOrEmpty(projectPath)) {
                    outputFileDialog.FileName = projectPath;
                } else {
                    outputFileDialog.FileName = "新規プロジェクト.nvp2";
                }
                if (outputFileDialog.ShowDialog() == DialogResult.OK) {
                    ProjectPath = outputFileDialog.FileName;
                    return true;
                }
            }
            return false;
        }
        #endregion
        #region Menu

        /// <summary>
        /// ファイル、読み込み、編集、設定の各項目と編集、エフェクト、レンダーキューをクリック可能にします
        /// </summary>
        private void EnableEditMenu() {
            // Enables every entry in the file, input and settings menus. The edit menu is enabled
            // one level deeper, so the nested 'add' and 'preview' submenus work too. The window
            // menu is left alone apart from the render queue entry.
            var item = ファイルFToolStripMenuItem;
            for (int i = 0; i < item.DropDownItems.Count; i++) {
                item.DropDownItems[i].Enabled = true;
            }
            item = 読み込みIToolStripMenuItem;
            for (int i = 0; i < item.DropDownItems.Count; i++) {
                item.DropDownItems[i].Enabled = true;
            }
            item = 編集EToolStripMenuItem;
            for (int i = 0; i < item.DropDownItems.Count; i++) {
                item.DropDownItems[i].Enabled = true;
                if (item.DropDownItems[i] is ToolStripMenuItem && ((ToolStripMenuItem)item.DropDownItems[i]).DropDownItems.Count > 0) {
                    var item2 = (ToolStripMenuItem)item.DropDownItems[i];
                    for (int j = 0; j < item2.DropDownItems.Count; j++) {
                        item2.DropDownItems[j].Enabled = true;
                    }
                }
            }
            item = 設定OToolStripMenuItem;
            for (int i = 0; i < item.DropDownItems.Count; i++) {
                item.DropDownItems[i].Enabled = true;
            }
            編集EToolStripMenuItem.Enabled = true;
            エフェクトEToolStripMenuItem.Enabled = true;
            レンダーキューQToolStripMenuItem.Enabled = true;
        }

        /// <summary>
        /// メニューをすべてクリック可能にします
        /// </summary>
        private void EnableAllMenu() {
            var items = new List<ToolStripMenuItem>();
            items.AddRange(new ToolStripMenuItem[] {
                ファイルFToolStripMenuItem, 編集EToolStripMenuItem,
                ウインドウWToolStripMenuItem, エフェクトEToolStripMenuItem,
                設定OToolStripMenuItem, ヘルプHToolStripMenuItem
            });

            // The list grows while it is being walked, because Count is re-read on each pass. This
            // gives a breadth-first traversal that reaches every nested ToolStripMenuItem.
            // Separators are filtered out by the type test.
            for (int i = 0; i < items.Count; i++) {
                items[i].Enabled = true;
                var array = new ToolStripItem[items[i].DropDownItems.Count];
                items[i].DropDownItems.CopyTo(array, 0);
                items.AddRange(Array.ConvertAll(Array.FindAll(array, x => x is ToolStripMenuItem), x => (ToolStripMenuItem)x));
            }
            menuStrip1.Enabled = true;
        }

        /// <summary>
        /// メニューをすべてクリック不可にします
        /// </summary>
        private void DisableAllMenu() {
            var items = new List<ToolStripMenuItem>();
            items.AddRange(new ToolStripMenuItem[] {
                ファイルFToolStripMenuItem, 編集EToolStripMenuItem,
                ウインドウWToolStripMenuItem, エフェクトEToolStripMenuItem,
                設定OToolStripMenuItem, ヘルプHToolStripMenuItem
            });

            for (int i = 0; i < items.Count; i++) {
                items[i].Enabled = false;
                var array = new ToolStripItem[items[i].DropDownItems.Count];
                items[i].DropDownItems.CopyTo(array, 0);
                items.AddRange(Array.ConvertAll(Array.FindAll(array, x => x is ToolStripMenuItem), x => (ToolStripMenuItem)x));
            }
            menuStrip1.Enabled = false;
        }

        /// <summary>
        /// 最近開いたプロジェクトを再設定します
        /// </summary>
        private void RefreshRecentProject() {
            var recent = SettingManager.Manager.RecentProject.ToArray();
            // The last two dropdown entries are always the separator and the clear-history item.
            // Everything before them is a recent entry from the previous refresh, and those items
            // are collected for reuse.
            var menuItems = new ToolStripMenuItem[最近開いたプロジェクトRToolStripMenuItem.DropDownItems.Count - 2];
            for (int i = 0; i < menuItems.Length; i++) {
                menuItems[i] = (ToolStripMenuItem)最近開いたプロジェクトRToolStripMenuItem.DropDownItems[i];
            }
            var seq = 最近開いたプロジェクトRToolStripMenuItem.DropDownItems[最近開いたプロジェクトRToolStripMenuItem.DropDownItems.Count - 2];
            最近開いたプロジェクトRToolStripMenuItem.DropDownItems.Clear();
            for (int i = 0; i < recent.Length; i++) {
                // An existing item whose text equals the path is moved back in the new order, and
                // its slot is nulled so it is not disposed. Paths with no item get a new one.
                // Items left over are disposed below.
                int index = Array.FindIndex(menuItems, x => x != null && recent[i].Equals(x.Text));
                if (index > -1) {
                    最近開いたプロジェクトRToolStripMenuItem.DropDownItems.Add(menuItems[index]);
                    menuItems[index] = null;
                } else {
                    var item = new ToolStripMenuItem(recent[i]);
                    item.Click += recentProject_Click;
                    最近開いたプロジェクトRToolStripMenuItem.DropDownItems.Add(item);
                }
            }
            for (int i = 0; i < menuItems.Length; i++) {
                if (menuItems[i] != null) {
                    menuItems[i].Dispose();
                }
            }
            // The separator and the clear item are appended again after the list is rebuilt, which
            // keeps the 'last two entries' layout the next refresh relies on.
            最近開いたプロジェクトRToolStripMenuItem.DropDownItems.Add(seq);
            最近開いたプロジェクトRToolStripMenuItem.DropDownItems.Add(P履歴のクリアCToolStripMenuItem);
        }

        /// <summary>
        /// 最近使用したエフェクトを再設定します
        /// </summary>
        private void RefreshRecentEffect() {
            var recent = SettingManager.Manager.RecentEffect.ToArray();
            var menuItems = new ToolStripMenuItem[最近使用したエフェクトRToolStripMenuItem.DropDownItems.Count - 2];
            for (int i = 0; i < menuItems.Length; i++) {
                menuItems[i] = (ToolStripMenuItem)最近使用したエフェクトRToolStripMenuItem.DropDownItems[i];
            }
            var seq = 最近使用したエフェクトRToolStripMenuItem.DropDownItems[最近使用したエフェクトRToolStripMenuItem.DropDownItems.Count - 2];
            最近使用したエフェクトRToolStripMenuItem.DropDownItems.Clear();
            for (int i = 0; i < recent.Length; i++) {
                // Stored effect names that no longer map to a loaded, non-obsolete plugin are
                // removed from the settings list. The loop runs over the array taken before the
                // loop began.
                if (Project.EffectInfo.ContainsKey(recent[i]) && !Project.ObsoletePlugin.Contains(Project.EffectPlugin[recent[i]])) {
                    var name = Project.EffectInfo[recent[i]].PluginName;
                    int index = Array.FindIndex(menuItems, x => x != null && name.Equals(x.Text));
                    if (index > -1) {
                        最近使用したエフェクトRToolStripMenuItem.DropDownItems.Add(menuItems[index]);
                        menuItems[index] = null;
                    } else {
                        var item = new ToolStripMenuItem(Project.EffectInfo[recent[i]].PluginName.Replace("&", "&&"));
                        item.Tag = Project.EffectPlugin[recent[i]];
                        item.Click += recentEffect_Click;
                        最近使用したエフェクトRToolStripMenuItem.DropDownItems.Add(item);
                    }
                } else {
                    SettingManager.Manager.RecentEffect.Remove(recent[i]);
                }
            }
            for (int i = 0; i < menuItems.Length; i++) {
                if (menuItems[i] != null) {
                    menuItems[i].Dispose();
                }
            }
            最近使用したエフェクトRToolStripMenuItem.DropDownItems.Add(seq);
            最近使用したエフェクトRToolStripMenuItem.DropDownItems.Add(E履歴のクリアCToolStripMenuItem);
        }

        /// <summary>
        /// 最近使用したファイルを再設定します
        /// </summary>
        private void RefreshRecentInputFile() {
            var recent = SettingManager.Manager.RecentInputFile.ToArray();
            var menuItems = new ToolStripMenuItem[最近開いたファイルRToolStripMenuItem.DropDownItems.Count - 2];
            for (int i = 0; i < menuItems.Length; i++) {
                menuItems[i] = (ToolStripMenuItem)最近開いたファイルRToolStripMenuItem.DropDownItems[i];
            }
            var seq = 最近開いたファイルRToolStripMenuItem.DropDownItems[最近開いたファイルRToolStripMenuItem.DropDownItems.Count - 2];
            最近開いたファイルRToolStripMenuItem.DropDownItems.Clear();
            for (int i = 0; i < recent.Length; i++) {
                var recentFile = recent[i];
                // Each entry pairs a file path (Key) with an input plugin key (Value). Entries
                // whose plugin is missing or obsolete are dropped. Existing menu items are matched
                // by comparing the whole pair with their Tag.
                if (Project.InputInfo.ContainsKey(recentFile.Value) && !Project.ObsoletePlugin.Contains(Project.InputPlugin[recentFile.Value])) {
                    int index = Array.FindIndex(menuItems, x => x != null && recentFile.Equals(x.Tag));
                    if (index > -1) {
                        最近開いたファイルRToolStripMenuItem.DropDownItems.Add(menuItems[index]);
                        menuItems[index] = null;
                    } else {
                        var item = new ToolStripMenuItem(recentFile.Key);
                        item.Tag = recentFile;
                        item.Click += recentInputFile_Click;
                        最近開いたファイルRToolStripMenuItem.DropDownItems.Add(item);
                    }
                } else {
                    SettingManager.Manager.RecentInputFile.Remove(recentFile);
                }
            }
            for (int i = 0; i < menuItems.Length; i++) {
                if (menuItems[i] != null) {
                    menuItems[i].Dispose();
                }
            }
            最近開いたファイルRToolStripMenuItem.DropDownItems.Add(seq);
            最近開いたファイルRToolStripMenuItem.DropDownItems.Add(I履歴のクリアCToolStripMenuItem);
        }

        #endregion
        #region Methods

        /// <summary>
        /// Called when normal assembly loading fails. The requested display name is parsed and
        /// looked up through Project.FindAssembly. Returning null lets the load fail as usual.
        /// </summary>
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args) {
            return Project.FindAssembly(new AssemblyName(args.Name));
        }

        /// <summary>
        /// components holds designer-created parts such as timer1, so disposing it stops and
        /// releases the timer.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The close message is handled entirely here. The base handler sees it only after the user
        /// has agreed and close has been set to true. Otherwise the message is swallowed and the
        /// window stays open.
        /// </summary>
        protected override void WndProc(ref Message m) {
            switch (m.Msg) {
            case WM_CLOSE:
                // While rendering, the user is first asked to abort. Answering no leaves the close
                // flag untouched and drops the message, so rendering continues.
                if (rendering) {
                    if (MessageBox.Show("レンダリングを中断しますか?", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes) {
                        if (rendering) {
                            rendering = false;
                            timeline.AbortRendering();
                        }
                        preview.Stop();
                        // For the save question, Yes with no saved path opens the save dialog. If
                        // that is cancelled, the path stays empty and the close is refused. No
                        // closes without saving but still stores window settings. Cancel keeps the
                        // window open.
                        if (change) {
                            switch (MessageBox.Show("プロジェクトを保存しますか?", "確認", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation)) {
                            case DialogResult.Yes:
                                if (string.IsNullOrEmpty(projectPath)) {
                                    SetSaveFile();
                                }
                                if (!string.IsNullOrEmpty(projectPath)) {
                                    SaveProject();
                                    SaveSetting();
                                    close = true;
                                    base.WndProc(ref m);
                                } else {
                                    close = false;
                                }
                                break;
                            case DialogResult.No:
                                SaveSetting();
                                close = true;
                                base.WndProc(ref m);
                                break;
                            case DialogResult.Cancel:
                                close = false;
                                break;
                            }
                        } else {
                            close = true;
                            SaveSetting();
                            base.WndProc(ref m);
                        }
                    }
                } else {
                    preview.Stop();
                    if (change) {
                        switch (MessageBox.Show("プロジェクトを保存しますか?", "確認", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation)) {
                        case DialogResult.Yes:
                            if (string.IsNullOrEmpty(projectPath)) {
                                SetSaveFile();
                            }
                            if (!string.IsNullOrEmpty(projectPath)) {
                                SaveProject();
                                SaveSetting();
                                close = true;
                                base.WndProc(ref m);
                            } else {
                                close = false;
                            }
                            break;
                        case DialogResult.No:
                            SaveSetting();
                            close = true;
                            base.WndProc(ref m);
                            break;
                        case DialogResult.Cancel:
                            close = false;
                            break;
                        }
                    } else {
                        close = true;
                        SaveSetting();
                        base.WndProc(ref m);
                    }
                }
                break;
            case WM_SYSCOMMAND:
                // The low four bits of a system command's WParam are masked off before comparing.
                // Normal bounds are captured just before a maximize or minimize so that
                // SaveSetting can store them.
                if (((int)m.WParam & 0xFFF0) == SC_MAXIMIZE || ((int)m.WParam & 0xFFF0) == SC_MINIMIZE) {
                    location = this.Location;
                    restoreSize = this.Size;
                }
                base.WndProc(ref m);
                break;
            default:
                base.WndProc(ref m);
                break;
            }
        }

        private void Form1_Shown(object sender, EventArgs e) {
            // The startup dialog is skipped when a project was already loaded from the command
            // line, because projectPath is then set.
            if (SettingManager.Manager.ShowStartUp && string.IsNullOrEmpty(projectPath)) {
                ShowStartup();
            }
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e) {
            // Every close that did not pass through the confirmation in WndProc is cancelled. When
            // the close proceeds, playback is stopped, the project is torn down and shared
            // resources are released.
            e.Cancel = !close;
            if (close) {
                preview.Stop();
                if (project != null) {
                    CloseProject();
                }
                ResourcesHelper.Dispose();
            }
        }

        /// <summary>
        /// Snaps a moved child window to edges and neighbours within a 5-pixel margin. It applies
        /// only when the children are inside the MDI client; free owned windows are never snapped.
        /// </summary>
        private void _Move(object sender, EventArgs e) {
            if (SettingManager.Manager.ChildOutOfMainWindow) {
                return;
            }
            var t = (MdiChildForm)sender;
            // Any top edge below 6, including negative values, snaps to 0. For example, a top of 3
            // becomes 0.
            if (t.Top < 6) {
                t.Top = 0;
            } else {
                var pos = t.Top;
                var height = t.Height;
                // This is the lowest allowed bottom edge. For example, with a client height of 700
                // and a menu of 26, maxy is 669. A 200-pixel-tall window at top 466 gives 669 -
                // 466 - 200 = 3, which is under 6, so its top becomes 469.
                var maxy = ClientSize.Height - menuStrip1.Height - 5;
                if (Math.Abs(maxy - pos - height) < 6) {
                    t.Top = maxy - height;
                } else {
                    // The window is first tested for its top touching a neighbour's bottom, then
                    // for its bottom touching a neighbour's top. The width test requires the two
                    // windows to overlap horizontally. A match leaves a one-pixel gap and stops at
                    // the first neighbour found.
                    for (int i = 0; i < forms.Length; i++) {
                        if (forms[i] != t) {
                            var x = forms[i].Top + forms[i].Height - pos;
                            if (x < 6 && x > -6) {
                                x = t.Left + t.Width - forms[i].Left;
                                if (x > -6 && x < forms[i].Width + t.Width + 6) {
                                    t.Top = forms[i].Top + forms[i].Height + 1;
                                    break;
                                }
                            } else {
                                x = pos + height - forms[i].Top;
                                if (x < 6 && x > -6) {
                                    x = t.Left + t.Width - forms[i].Left;
                                    if (x > -6 && x < forms[i].Width + t.Width + 6) {
                                        t.Top = forms[i].Top - height - 1;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The horizontal pass mirrors the vertical one with left and right edges. Here the
            // absolute value is used, so a left of -4 also snaps to 0, and the early returns end
            // the method once a snap is applied.
            if (Math.Abs(t.Left) < 6) {
                t.Left = 0;
                return;
            } else {
                var pos = t.Left;
                var width = t.Width;
                var maxx = ClientSize.Width - 5;
                if (Math.Abs(maxx - pos - width) < 6) {
                    t.Left = maxx - width;
                    return;
                } else {
                    for (int i = 0; i < forms.Length; i++) {
                        if (forms[i] != t) {
                            var x = forms[i].Left + forms[i].Width - pos;
                            if (x < 6 && x > -6) {
                                x = t.Top + t.Height - forms[i].Top;
                                if (x > -6 && x < forms[i].Height + t.Height + 6) {
                                    t.Left = forms[i].Left + forms[i].Width + 1;
                                    break;
                                }
                            } else {
                                x = pos + width - forms[i].Left;
                                if (x < 6 && x > -6) {
                                    x = t.Top + t.Height - forms[i].Top;
                                    if (x > -6 && x < forms[i].Height + t.Height + 6) {
                                        t.Left = forms[i].Left - width - 1;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps each window menu checkmark in step with the window's actual visibility. The final
        /// branch is the effect window. Showing it loads the selected composition's effects, and
        /// hiding it, or having no composition, clears the collection.
        /// </summary>
        private void _VisibleChanged(object sender, EventArgs e) {
            if (item == sender) {
                アイテムIToolStripMenuItem.Checked = item.Visible;
            } else if (preview == sender) {
                プレビューPToolStripMenuItem.Checked = preview.Visible;
            } else if (timeline == sender) {
                タイムラインTToolStripMenuItem.Checked = timeline.Visible;
            } else if (history == sender) {
                ヒストリーHToolStripMenuItem.Checked = history.Visible;
            } else {
                エフェクトコントロールEToolStripMenuItem.Checked = effect.Visible;
                if (effect.Visible && timeline.SelectComposition != null) {
                    effect.SetCollection(timeline.SelectComposition.GetLinkedEffectCollection());
                } else {
                    effect.SetCollection(null);
                }
            }
        }

        /// <summary>
        /// Every edit reported by a window or by automation passes through here. It is recorded in
        /// history, the project is marked changed, and any running preview is aborted.
        /// </summary>
        private void _HistoryRequest(object sender, HistoryEventArgs e) {
            history.AddHistory(e.History, e.Message);
            Change = true;
            preview.Abort();
            // Assigning the preview's own Time back to it, with ForceRefresh set, re-renders the
            // current frame. During automation this is skipped so that a batch of edits causes a
            // single refresh at the end.
            if (!executingAutomation) {
                preview.ForceRefresh = true;
                preview.Time = preview.Time;
                preview.ForceRefresh = false;
            }
            item.CompositionNameRefresh();
            timeline.CompositionNameRefresh();
        }

        private void project_RequestFindFile(object sender, FindFileEventArgs e) {
            using (var file = new OpenFileDialog()) {
                file.Title = e.FileName + "はどこにありますか?";
                file.Filter = e.FileName + "|" + e.FileName;
                if (file.ShowDialog() == DialogResult.OK) {
                    e.FindFile = file.FileName;
                }
            }
        }

        private void item_ChangeRecentInputFile(object sender, EventArgs e) {
            RefreshRecentInputFile();
        }

        private void item_RefreshControlRequest(object sender, HaveValueEventArgs<ICompositionProperty> e) {
            timeline.RefreshCompositionControl(e.Value);
        }

        private void item_RemoveTab(object sender, HaveValueEventArgs<ICompositionProperty[]> e) {
            var values = e.Value;
            for (int i = 0; i < values.Length; i++) {
                timeline.RemoveCompositionTab(values[i]);
            }
        }

        private void item_AddTab(object sender, HaveValueEventArgs<ICompositionProperty> e) {
            timeline.AddCompositionTab(e.Value);
        }

        private void item_AddLayer(object sender, HaveValueEventArgs<KeyValuePair<string, InputChild>[]> e) {
            var value = e.Value;
            var item = timeline.SelectComposition;
            if (item != null) {
                for (int i = 0; i < value.Length; i++) {
                    item.AddLayer(value[i].Value, value[i].Key);
                }
            } else {
                MessageBox.Show("追加するコンポジションが選択されていません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void item_AddEffect(object sender, HaveValueEventArgs<Type[]> e) {
            var value = e.Value;
            var item = timeline.SelectComposition;
            if (item != null) {
                for (int i = 0; i < value.Length; i++) {
                    item.AddEffect(value[i]);
                }
            } else {
                MessageBox.Show("追加するコンポジションが選択されていません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Runs after an undo or redo from the history window. The current frame is re-rendered and
        /// composition names are refreshed, since the restored state may rename items. The project
        /// is marked changed.
        /// </summary>
        private void history_DoHistory(object sender, EventArgs e) {
            preview.Abort();
            preview.Time = preview.Time;
            item.CompositionNameRefresh();
            timeline.CompositionNameRefresh();
            Change = true;
        }

        /// <summary>
        /// While the preview caches frames in RAM, the other windows and the menu are disabled so
        /// that no edit changes the composition being cached. The matching end handler re-enables
        /// them.
        /// </summary>
        private void preview_StartCacheRam(object sender, EventArgs e) {
            timeline.Enabled = false;
            history.Enabled = false;
            item.Enabled = false;
            menuStrip1.Enabled = false;
        }

        private void preview_EndCacheRam(object sender, EventArgs e) {
            timeline.Enabled = true;
            history.Enabled = true;
            item.Enabled = true;
            menuStrip1.Enabled = true;
        }

        private void timeline_TabSelected(object sender, EventArgs e) {
            // While a render is running, tab changes do not move the preview or the render queue
            // checkmark.
            if (!rendering) {
                preview.Composition = timeline.SelectComposition;
                レンダーキューQToolStripMenuItem.Checked = timeline.AddedRenderQueueTab;
            }
        }

        private void timeline_RealtimePropertyChange(object sender, EventArgs e) {
            if (SettingManager.Manager.RealTimePreview) {
                preview.Time = preview.Time;
            }
        }

        private void timeline_SelectLayerChange(object sender, EventArgs e) {
            preview.RefreshBoundingBox();
            if (effect.Visible && timeline.SelectComposition != null) {
                effect.SetCollection(timeline.SelectComposition.GetLinkedEffectCollection());
            }
        }

        /// <summary>
        /// Disables every menu and window control, records the first queue entry's folder as the
        /// default output folder, and marks all compositions as rendering. EndRendering reverses
        /// each step.
        /// </summary>
        private void timeline_StartRendering(object sender, EventArgs e) {
            rendering = true;
            DisableAllMenu();
            item.DisableControl();
            history.DisableControl();
            preview.DisableControl();
            timeline.DisableControl();
            effect.DisableControl();
            SettingManager.Manager.DefaultOutputDirectory = Path.GetDirectoryName(renderQueue[0].FileName);
            foreach (var composition in project.GetComposition()) {
                composition.State = CompositionState.Rendering;
            }
        }

        private void timeline_EndRendering(object sender, EventArgs e) {
            rendering = false;
            foreach (var composition in project.GetComposition()) {
                composition.State = CompositionState.Normal;
            }
            // EnableAllMenu turns on every menu item, not just those that were on before the
            // render started.
            EnableAllMenu();
            item.EnableControl();
            history.EnableControl();
            preview.EnableControl();
            timeline.EnableControl();
            effect.EnableControl();
        }

        private void timeline_PrecomposeRequest(object sender, HaveValueEventArgs<KeyValuePair<ILayerProperty[], ICompositionProperty>> e) {
            item.Precompose(e.Value.Key, e.Value.Value, null);
        }

        private void timeline_ItemChangeRequest(object sender, HaveValueEventArgs<ILayerProperty[]> e) {
            if (timeline.SelectComposition != null) {
                var items = item.GetInputChildWithName();
                // The list grows by two, and the last two slots are filled with the built-in text
                // and shape inputs, so they can be chosen next to the project's own items.
                Array.Resize(ref items, items.Length + 2);
                items[items.Length - 2] = new NiVE2.Utils.Tuple<string, InputChild>("テキスト", project.Input.GetText());
                items[items.Length - 1] = new NiVE2.Utils.Tuple<string, InputChild>("シェイプ", project.Input.GetShape());
                using (var win = new ItemSelectWindow(items)) {
                    if (win.ShowDialog() == DialogResult.OK) {
                        timeline.SelectComposition.ChangeInput(e.Value, win.SelectedInput, win.SelectedItemName);
                    }
                }
            }
        }

        /// <summary>
        /// These handlers answer requests from automation code. The dictionary keys
        /// ("ItemDirectory", "Setting", "Color", "Size", "Plugin", "File") are the contract with
        /// AutomationManager. The directory string is resolved by the item window.
        /// </summary>
        private void actionManager_NewCompositionRequest(object sender, RequestValueEventArgs<Dictionary<string, object>, InputChild[]> e) {
            var dir = item.ParseDirectory((string)e.Value["ItemDirectory"]);
            e.Result = item.GetChildNewComposition(dir, (CompositionSetting)e.Value["Setting"]);
        }

        private void actionManager_NewColorImageRequest(object sender, RequestValueEventArgs<Dictionary<string, object>, InputChild[]> e) {
            var dir = item.ParseDirectory((string)e.Value["ItemDirectory"]);
            e.Result = item.GetChildNewColorImage(dir, (Color)e.Value["Color"], (Size)e.Value["Size"]);
        }

        private void actionManager_LoadFileRequest(object sender, RequestValueEventArgs<Dictionary<string, object>, InputChild[]> e) {
            var dir = item.ParseDirectory((string)e.Value["ItemDirectory"]);
            e.Result = item.GetChildLoadFile((Type)e.Value["Plugin"], dir, (string[])e.Value["File"]);
        }

        private void automationManager_InputRemoveCheck(object sender, RequestValueEventArgs<InputChild, bool> e) {
            e.Result = item.InputRemoveCheck(e.Value);
        }

        private void automationManager_GetInputChildRequest(object sender, RequestValueEventArgs<InputChild, InputChild[]> e) {
            e.Result = item.GetInputChild();
        }
        #endregion
        #region メニューバー/EventHandler

        /// <summary>
        /// The first four entries do not toggle on click, so their check still shows the current
        /// visibility and the window is set to its opposite. _VisibleChanged then updates the
        /// check. The effect entry uses CheckOnClick, so its check has already flipped and is
        /// applied as is.
        /// </summary>
        private void ウインドウWToolStripMenuItem_Click(object sender, EventArgs e) {
            if (アイテムIToolStripMenuItem == sender) {
                item.Visible = !アイテムIToolStripMenuItem.Checked;
            } else if (プレビューPToolStripMenuItem == sender) {
                preview.Visible = !プレビューPToolStripMenuItem.Checked;
            } else if (タイムラインTToolStripMenuItem == sender) {
                timeline.Visible = !タイムラインTToolStripMenuItem.Checked;
            } else if (ヒストリーHToolStripMenuItem == sender) {
                history.Visible = !ヒストリーHToolStripMenuItem.Checked;
            } else {
                effect.Visible = エフェクトコントロールEToolStripMenuItem.Checked;
            }
        }

        /// <summary>
        /// This is also a CheckOnClick entry, so Checked already holds the new state. It decides
        /// whether the render queue tab is added or removed.
        /// </summary>
        private void レンダーキューQToolStripMenuItem_Click(object sender, EventArgs e) {
            if (レンダーキューQToolStripMenuItem.Checked) {
                timeline.AddRenderQueueTab(project, renderQueue, Handle);
            } else {
                timeline.RemoveRenderQueueTab();
            }
        }

        private void ウインドウ配置の初期化RToolStripMenuItem_Click(object sender, EventArgs e) {
            // Restores the same tiling as startup. The windows are made visible and normal before
            // ResetSize, so the positions below use their default sizes.
            item.Visible = preview.Visible = timeline.Visible = history.Visible = true;
            item.WindowState = preview.WindowState = timeline.WindowState = history.WindowState = FormWindowState.Normal;
            item.ResetSize();
            preview.ResetSize();
            timeline.ResetSize();
            history.ResetSize();
            item.Location = new Point(0, 0);
            preview.Location = new Point(item.Width + 1, 0);
            history.Location = new Point(0, item.Height + 1);
            timeline.Location = new Point(0, preview.Height + 1);
        }

        private void 新規プロジェクトNToolStripMenuItem_Click(object sender, EventArgs e) {
            var status = true;
            // The save prompt has no case for No, so status stays true and the current project is
            // discarded unsaved. Cancel, or a save dialog dismissed without a path, leaves the
            // current project open.
            if (project != null) {
                if (change) {
                    switch (MessageBox.Show("プロジェクトを保存しますか?", "確認", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation)) {
                    case DialogResult.Yes:
                        if (string.IsNullOrEmpty(projectPath)) {
                            SetSaveFile();
                        }
                        if (!string.IsNullOrEmpty(projectPath)) {
                            SaveProject();
                        } else {
                            status = false;
                        }
                        break;
                    case DialogResult.Cancel:
                        status = false;
                        break;
                    }
                }
                if (status) {
                    CloseProject();
                }
            }
            if (status) {
                NewProject();
                EnableEditMenu();
                history.AddHistory(HistoryFactory.MakeSingle(new NiVE2.Utils.Action(() => { }), null, null), HistoryMessage.NewProject);
                ProjectPath = "";
                renderQueue = new RenderQueue();
                Change = false;
                コンポジションの作成PToolStripMenuItem.PerformClick();
            }
        }

        private void プロジェクトを開くOToolStripMenuItem_Click(object sender, EventArgs e) {
            var status = true;
            if (project != null && change) {
                switch (MessageBox.Show("プロジェクトを保存しますか?", "確認", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation)) {
                case DialogResult.Yes:
                    if (string.IsNullOrEmpty(projectPath)) {
                        SetSaveFile();
                    }
                    if (!string.IsNullOrEmpty(projectPath)) {
                        SaveProject();
                    } else {
                        status = false;
                    }
                    break;
                case DialogResult.Cancel:
                    status = false;
                    break;
                }
            }
            if (status) {
                using (var inputFileDialog = new OpenFileDialog()) {
                    inputFileDialog.Filter = "プロジェクトファイル(*.nvp2)|*.nvp2";
                    if (inputFileDialog.ShowDialog() == DialogResult.OK) {
                        // The current project is closed only after a file has been chosen, so
                        // cancelling the open dialog keeps it open.
                        if (project != null) {
                            CloseProject();
                        }
                        NewProject();
                        if (LoadProject(inputFileDialog.FileName)) {
                            EnableEditMenu();
                            history.AddHistory(HistoryFactory.MakeSingle(new NiVE2.Utils.Action(() => { }), null, null), HistoryMessage.NewProject);
                            renderQueue = new RenderQueue();
                            Change = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The three clear-history entries share this handler and are told apart by sender. The
        /// input-file list is also refreshed in the item window, which shows its own copy.
        /// </summary>
        private void 履歴のクリアCToolStripMenuItem_Click(object sender, EventArgs e) {
            if (sender == P履歴のクリアCToolStripMenuItem) {
                SettingManager.Manager.RecentProject.Clear();
                RefreshRecentProject();
            } else if (sender == E履歴のクリアCToolStripMenuItem) {
                SettingManager.Manager.RecentEffect.Clear();
                RefreshRecentEffect();
            } else {
                SettingManager.Manager.RecentInputFile.Clear();
                RefreshRecentInputFile();
                item.RefreshRecentInputFile();
            }
        }

        private void プロジェクトの保存SToolStripMenuItem_Click(object sender, EventArgs e) {
            if (string.IsNullOrEmpty(projectPath)) {
                SetSaveFile();
            }
            if (!string.IsNullOrEmpty(projectPath)) {
                SaveProject();
            }
        }

        private void 別名でプロジェクトを保存AToolStripMenuItem_Click(object sender, EventArgs e) {
            // Save As writes only when a new path was confirmed. SetSaveFile has already updated
            // the path and title.
            if (SetSaveFile()) {
                SaveProject();
            }
        }

        private void 現在のフレームの書き出しFToolStripMenuItem_Click(object sender, EventArgs e) {
            if (timeline.SelectComposition != null) {
                var cc = timeline.SelectComposition;
                using (var file = new SaveFileDialog()) {
                    file.Filter = "ビットマップ(*.bmp)|*.bmp|JPEG(*.jpg)|*.jpg|GIF(*.gif)|*.gif|PNG(*.png)|*.png|TIFF(*.tiff)|*.tiff";
                    file.FileName = Path.Combine(SettingManager.Manager.DefaultOutputDirectory, cc.Composition.ItemName);
                    if (file.ShowDialog() == DialogResult.OK) {
                        // All compositions are marked as rendering while the current frame is
                        // rendered and saved, and they are set back to normal afterwards.
                        var compositions = project.GetComposition();
                        for (int i = 0; i < compositions.Length; i++) {
                            compositions[i].State = CompositionState.Rendering;
                        }
                        using (var img = cc.RenderingImage(cc.FrameCursor))
                        using (var bmp = img.ToBitmap()) {
                            System.Drawing.Imaging.ImageFormat type = null;
                            // The format follows the extension as typed in the dialog. Any
                            // extension not listed, including differently cased ones such as
                            // ".JPG", falls back to bitmap.
                            switch (Path.GetExtension(file.FileName)) {
                            case ".jpg":
                                type = System.Drawing.Imaging.ImageFormat.Jpeg;
                                break;
                            case ".gif":
                                type = System.Drawing.Imaging.ImageFormat.Gif;
                                break;
                            case ".png":
                                type = System.Drawing.Imaging.ImageFormat.Png;
                                break;
                            case ".tiff":
                                type = System.Drawing.Imaging.ImageFormat.Tiff;
                                break;
                            default:
                                type = System.Drawing.Imaging.ImageFormat.Bmp;
                                break;
                            }
                            bmp.Save(file.FileName, type);
                            SettingManager.Manager.DefaultOutputDirectory = Path.GetDirectoryName(file.FileName);
                        }
                        for (int i = 0; i < compositions.Length; i++) {
                            compositions[i].State = CompositionState.Normal;
                        }
                    }
                }
            }
        }

        private void 閉じるXToolStripMenuItem_Click(object sender, EventArgs e) {
            Close();
        }

        private void 切り取りTToolStripMenuItem_Click(object sender, EventArgs e) {
            CopyData data = null;
            if (timeline.SelectComposition != null) {
                // The effect window is the target when it is the active MDI child or, with free
                // windows, when it holds focus. Otherwise the selected composition handles the
                // command. The same rule is used for copy, clone and select-all.
                if (ActiveMdiChild == effect || (SettingManager.Manager.ChildOutOfMainWindow && effect.ContainsFocus)) {
                    data = effect.Cut();
                } else {
                    data = timeline.SelectComposition.Cut();
                }
                if (data != null) {
                    // Data goes on the clipboard under the Serializable format, which is the same
                    // format the paste handler reads back.
                    Clipboard.SetData(DataFormats.Serializable, data);
                }
            }
        }

        private void コピーCToolStripMenuItem_Click(object sender, EventArgs e) {
            CopyData data = null;
            if (timeline.SelectComposition != null) {
                if (ActiveMdiChild == effect || (SettingManager.Manager.ChildOutOfMainWindow && effect.ContainsFocus)) {
                    data = effect.Copy();
                } else {
                    data = timeline.SelectComposition.Copy();
                }
                if (data != null) {
                    Clipboard.SetData(DataFormats.Serializable, data);
                }
            }
        }

        private void 貼り付けPToolStripMenuItem_Click(object sender, EventArgs e) {
            if (timeline.SelectComposition != null) {
                var obj = Clipboard.GetDataObject();
                if (obj != null) {
                    // Clipboard content that is not CopyData, or that uses another format, gives
                    // null and is ignored.
                    var data = obj.GetData(DataFormats.Serializable) as CopyData;
                    if (data != null) {
                        timeline.SelectComposition.Paste(data);
                    }
                }
            }
        }

        private void 削除EToolStripMenuItem_Click(object sender, EventArgs e) {
            // The target is chosen in priority order: the item window, then the effect window,
            // then the selected composition, then the selected render queue.
            if (ActiveMdiChild == item || (SettingManager.Manager.ChildOutOfMainWindow && item.ContainsFocus)) {
                item.RemoveItem();
            } else if (ActiveMdiChild == effect || (SettingManager.Manager.ChildOutOfMainWindow && effect.ContainsFocus)) {
                effect.Delete();
            } else if (timeline.SelectComposition != null) {
                timeline.SelectComposition.Delete();
            } else if (timeline.SelectRenderQueue != null) {
                timeline.SelectRenderQueue.DeleteRenderObject();
            }
        }

        private void 複製DToolStripMenuItem_Click(object sender, EventArgs e) {
            if (timeline.SelectComposition != null) {
                if (ActiveMdiChild == effect || (SettingManager.Manager.ChildOutOfMainWindow && effect.ContainsFocus)) {
                    effect.Clone();
                } else {
                    timeline.SelectComposition.Clone();
                }
            }
        }

        private void レイヤーを分割SToolStripMenuItem_Click(object sender, EventArgs e) {
            if (timeline.SelectComposition != null) {
                timeline.SelectComposition.Divide();
            }
        }

        private void 全て選択AToolStripMenuItem_Click(object sender, EventArgs e) {
            if (ActiveMdiChild == item || (SettingManager.Manager.ChildOutOfMainWindow && item.ContainsFocus)) {
                item.SelectAll();
            } else if (timeline.SelectComposition != null) {
                if (ActiveMdiChild == effect || (SettingManager.Manager.ChildOutOfMainWindow && effect.ContainsFocus)) {
                    effect.SelectAllEffect();
                } else {
                    timeline.SelectComposition.SelectAll();
                }
            }
        }

        private void 全て選択の解除QToolStripMenuItem_Click(object sender, EventArgs e) {
            if (ActiveMdiChild == item || (SettingManager.Manager.ChildOutOfMainWindow && item.ContainsFocus)) {
                item.RemoveSelectAll();
            } else if (timeline.SelectComposition != null) {
                if (ActiveMdiChild == effect || (SettingManager.Manager.ChildOutOfMainWindow && effect.ContainsFocus)) {
                    effect.RemoveSelectAllEffect();
                } else {
                    timeline.SelectComposition.RemoveSelectAll();
                }
            }
        }

        private void 元に戻すUToolStripMenuItem_Click(object sender, EventArgs e) {
            history.Undo();
        }

        private void やり直しRToolStripMenuItem_Click(object sender, EventArgs e) {
            history.Redo();
        }

        private void カメラCToolStripMenuItem_Click(object sender, EventArgs e) {
            if (timeline.SelectComposition != null) {
                timeline.SelectComposition.AddCamera();
            }
        }

        private void テキストTToolStripMenuItem_Click(object sender, EventArgs e) {
            if (timeline.SelectComposition != null) {
                timeline.SelectComposition.AddText();
            }
        }

        private void シェイプSToolStripMenuItem_Click(object sender, EventArgs e) {
            if (timeline.SelectComposition != null) {
                timeline.SelectComposition.AddShape();
            }
        }

        private void nullオブジェクトNToolStripMenuItem_Click(object sender, EventArgs e) {
            if (timeline.SelectComposition != null) {
                timeline.SelectComposition.AddNullObject();
            }
        }

        private void ライトLToolStripMenuItem_Click(object sender, EventArgs e) {
            if (timeline.SelectComposition != null) {
                timeline.SelectComposition.AddLight();
            }
        }

        /// <summary>
        /// When CodeDom setup failed at startup, automationManager is null and automation is
        /// refused.
        /// </summary>
        private void オートメーションMToolStripMenuItem_Click(object sender, EventArgs e) {
            if (automationManager != null) {
                using (var win = new AutomationCodeEditor()) {
                    win.SetCode(lastCode);
                    if (win.ShowDialog() == DialogResult.OK) {
                        lastCode = win.GetCode();
                        // The flag makes _HistoryRequest skip per-edit refreshes. Exceptions from
                        // the user's code are caught and shown. The flag is always cleared
                        // afterwards and the current frame is re-rendered once.
                        executingAutomation = true;
                        try {
                            var obj = (IAutomation)AssemblyGenerator.GetObject(win.Assembly, win.AssemblyName);
                            obj.Execute(automationManager);
                        } catch (Exception ex) {
                            MessageBox.Show("オートメーション実行中にエラーが発生しました。\r\n" + ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        executingAutomation = false;
                        preview.Time = preview.Time;
                    }
                }
            } else {
                MessageBox.Show("オートメーションは使用できません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void 次のフレームNToolStripMenuItem_Click(object sender, EventArgs e) {
            if (preview.Composition != null) {
                preview.NextFrame();
            }
        }

        private void 前のフレームBToolStripMenuItem_Click(object sender, EventArgs e) {
            if (preview.Composition != null) {
                preview.PreviousFrame();
            }
        }

        private void 最初のフレームFToolStripMenuItem_Click(object sender, EventArgs e) {
            if (preview.Composition != null) {
                preview.GotoFirstFrame();
            }
        }

        private void 最後のフレームEToolStripMenuItem_Click(object sender, EventArgs e) {
            if (preview.Composition != null) {
                preview.GotoLastFrame();
            }
        }

        private void 再生PToolStripMenuItem_Click(object sender, EventArgs e) {
            if (preview.Composition != null) {
                preview.PlayOrStop();
            }
        }

        private void rAMプレビューRToolStripMenuItem_Click(object sender, EventArgs e) {
            if (preview.Composition != null) {
                preview.RamPreview();
            }
        }

        private void コンポジションの設定CToolStripMenuItem_Click(object sender, EventArgs e) {
            var comp = timeline.SelectComposition;
            if (comp != null) {
                var setting = comp.Composition.Setting;
                using (var win = new CompositionSettingWindow()) {
                    // The dialog edits a clone, so cancelling leaves the live setting untouched.
                    // The composition is updated and history recorded only when the result
                    // differs, with the old and new setting as the two argument sets.
                    win.Setting = (CompositionSetting)setting.Clone();
                    if (win.ShowDialog() == DialogResult.OK) {
                        if (!setting.Equals(win.Setting)) {
                            comp.Composition.Setting = win.Setting;
                            NiVE2.Utils.Action<ICompositionProperty, CompositionSetting> action = (c, s) => { c.Setting = s; };
                            // The change is passed through _HistoryRequest so that it marks the
                            // project changed and refreshes the preview like any other edit.
                            _HistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(action, new object[] { comp.Composition, setting }, new object[] { comp.Composition, win.Setting }), HistoryMessage.ChangeCompositionSetting));
                        }
                    }
                }
            } else {
                MessageBox.Show("コンポジションが選択されていません", "エラー", MessageBoxButtons.OK);
            }
        }

        private void レンダラの設定RToolStripMenuItem_Click(object sender, EventArgs e) {
            var comp = timeline.SelectComposition;
            if (comp != null) {
                // The setting is taken before the window opens, so that a confirmed change can be
                // recorded in history as old versus current.
                var setting = comp.Composition.GetRendererSetting();
                if (comp.Composition.ShowRendererSettingWindow()) {
                    NiVE2.Utils.Action<ICompositionProperty, RendererSetting> action = (c, s) => { c.SetRendererSetting(s); };
                    _HistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(action, new object[] { comp.Composition, setting }, new object[] { comp.Composition, comp.Composition.GetRendererSetting() }), HistoryMessage.ChangeRendererSetting));
                }
            } else {
                MessageBox.Show("コンポジションが選択されていません", "エラー", MessageBoxButtons.OK);
            }
        }

        private void 環境設定EToolStripMenuItem_Click(object sender, EventArgs e) {
            using (var setting = new OptionWindow()) {
                // The backup timer is paused while the dialog is open. Afterwards it restarts
                // whenever a project is open and auto-backup is on, even if the dialog was
                // cancelled.
                timer1.Stop();
                var before = SettingManager.Manager.ChildOutOfMainWindow;
                if (setting.ShowDialog() == DialogResult.OK) {
                    SaveSetting();
                    var expressionChanged = !Project.EnableExpression.Equals(SettingManager.Manager.EnableExpression);
                    Project.EnableExpression = SettingManager.Manager.EnableExpression;
                    Project.SkipAssemblyCheck = SettingManager.Manager.SkipAssemblyCheck;
                    timeline.Refresh();
                    // When the child window mode changed, the children are moved between MDI and
                    // owned mode, and their stored locations are shifted by the main window
                    // position plus the border offsets so they stay in the same place on screen.
                    if (before != SettingManager.Manager.ChildOutOfMainWindow) {
                        if (SettingManager.Manager.ChildOutOfMainWindow) {
                            item.MdiParent = history.MdiParent = preview.MdiParent = timeline.MdiParent = effect.MdiParent = null;
                            item.Owner = history.Owner = preview.Owner = timeline.Owner = effect.Owner = this;
                            item.OutParentWindow = history.OutParentWindow = preview.OutParentWindow = timeline.OutParentWindow = effect.OutParentWindow = true;
                            for (int i = 0; i < forms.Length; i++) {
                                var p = forms[i].WindowLocation;
                                // For example, a child at (10, 20) in a window with Left 100, Top
                                // 50, borderWidth 6 and borderHeight 52 moves to (116, 122). The
                                // opposite branch subtracts the same amounts.
                                forms[i].WindowLocation = new Point(p.X + Left + borderWidth, p.Y + Top + borderHeight);
                            }
                        } else {
                            item.Owner = history.Owner = preview.Owner = timeline.Owner = effect.Owner = null;
                            item.MdiParent = history.MdiParent = preview.MdiParent = timeline.MdiParent = effect.MdiParent = this;
                            item.OutParentWindow = history.OutParentWindow = preview.OutParentWindow = timeline.OutParentWindow = effect.OutParentWindow = false;
                            for (int i = 0; i < forms.Length; i++) {
                                var p = forms[i].WindowLocation;
                                forms[i].WindowLocation = new Point(p.X - Left - borderWidth, p.Y - Top - borderHeight);
                            }
                        }
                    }
                    if (expressionChanged && preview.Composition != null) {
                        preview.Time = preview.Time;
                    }
                    timer1.Interval = SettingManager.Manager.AutoBackupInterval * 60 * 1000;
                }
                if (project != null && SettingManager.Manager.AutoBackup) {
                    timer1.Start();
                }
            }
        }

        private void 信頼済みアセンブリリストの編集RToolStripMenuItem_Click(object sender, EventArgs e) {
            using (var tase = new TrustAssemblyEditWindow()) {
                tase.ShowDialog();
            }
        }

        private void ショートカットキーの設定KToolStripMenuItem_Click(object sender, EventArgs e) {
            using (var ksk = new ShortcutKeySettingWindow(shortcutKeyPath)) {
                if (ksk.ShowDialog() == DialogResult.OK) {
                    // Shortcut keys are reapplied from the file only when the dialog was
                    // confirmed.
                    LoadShortcutKey();
                }
            }
        }

        private void ヘルプHToolStripMenuItem1_Click(object sender, EventArgs e) {
            // The manual is looked for next to the executable. If it is missing, an information
            // message is shown instead.
            if (File.Exists(Path.Combine(Application.StartupPath, "操作説明.pdf"))) {
                System.Diagnostics.Process.Start(Path.Combine(Application.StartupPath, "操作説明.pdf")).Dispose();
            } else {
                MessageBox.Show("付属の操作説明をご覧ください", "情報", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void niVE2WikiWToolStripMenuItem_Click(object sender, EventArgs e) {
            // If starting the link directly throws a Win32Exception, it is retried through the
            // xdg-open command.
            try { System.Diagnostics.Process.Start("http://project-wiki.example/"); }
            catch (System.ComponentModel.Win32Exception) { System.Diagnostics.Process.Start("xdg-open", "http://project-wiki.example/"); } // Mono は URL を開けない
        }

        private void プラグインについてPToolStripMenuItem_Click(object sender, EventArgs e) {
            using (var pad = new PluginAboutDialog()) {
                pad.ShowDialog();
            }
        }

        private void スプラッシュについてSToolStripMenuItem_Click(object sender, EventArgs e) {
            using (var scw = new SplashCreditWindow()) {
                scw.ShowDialog();
            }
        }

        private void niVEについてAToolStripMenuItem_Click(object sender, EventArgs e) {
            using (var ad = new AboutDialog()) {
                ad.ShowDialog();
            }
        }

        private void recentProject_Click(object sender, EventArgs e) {
            var name = ((ToolStripMenuItem)sender).Text;
            // The menu text is the project path. A path that no longer exists is removed from the
            // recent list, and the menu is rebuilt in every case.
            if (File.Exists(name)) {
                var status = true;
                if (project != null && change) {
                    switch (MessageBox.Show("プロジェクトを保存しますか?", "確認", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation)) {
                    case DialogResult.Yes:
                        if (string.IsNullOrEmpty(projectPath)) {
                            SetSaveFile();
                        }
                        if (!string.IsNullOrEmpty(projectPath)) {
                            SaveProject();
                        } else {
                            status = false;
                        }
                        break;
                    case DialogResult.Cancel:
                        status = false;
                        break;
                    }
                }
                if (status) {
                    if (project != null) {
                        CloseProject();
                    }
                    NewProject();
                    if (LoadProject(name)) {
                        EnableEditMenu();
                        history.AddHistory(HistoryFactory.MakeSingle(new NiVE2.Utils.Action(() => { }), null, null), HistoryMessage.NewProject);
                        renderQueue = new RenderQueue();
                        Change = false;
                    }
                }
            } else {
                MessageBox.Show("指定されたプロジェクトは存在しません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Loading goes through the same save prompt, close, new and load sequence as
                // 'プロジェクトを開く'.
                SettingManager.Manager.RecentProject.Remove(name);
            }
            RefreshRecentProject();
        }

        private void recentEffect_Click(object sender, EventArgs e) {
            var plugin = (Type)((ToolStripMenuItem)sender).Tag;
            var ic = timeline.SelectComposition;
            // The type's full name is what gets stored in the recent list, and RefreshRecentEffect
            // looks each stored name up in Project.EffectInfo. The effect is recorded as recent
            // even when no composition is selected.
            var id = plugin.FullName;
            if (ic != null) {
                ic.AddEffect(plugin);
            } else {
                MessageBox.Show("追加するコンポジションが選択されていません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            SettingManager.Manager.AddRecentEffect(id);
            RefreshRecentEffect();
        }

        private void recentInputFile_Click(object sender, EventArgs e) {
            // The Tag set in RefreshRecentInputFile pairs a path (Key) with a plugin key (Value).
            // A missing plugin or a missing file removes the entry. Both recent lists are then
            // rebuilt.
            var pair = (KeyValuePair<string, string>)((ToolStripMenuItem)sender).Tag;
            if (Project.InputInfo.ContainsKey(pair.Value)) {
                if (File.Exists(pair.Key)) {
                    item.GetChildLoadFile(Project.InputPlugin[pair.Value], null, new string[] { pair.Key });
                    SettingManager.Manager.AddRecentInputFile(pair.Key, pair.Value);
                } else {
                    MessageBox.Show("ファイルが存在しません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    SettingManager.Manager.RecentInputFile.Remove(pair);
                }
            } else {
                MessageBox.Show("入力プラグインが存在しません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                SettingManager.Manager.RecentInputFile.Remove(pair);
            }
            RefreshRecentInputFile();
            item.RefreshRecentInputFile();
        }

        private void effectMenu_Click(object sender, EventArgs e) {
            var plugin = (Type)((ToolStripMenuItem)sender).Tag;
            var ic = timeline.SelectComposition;
            var id = plugin.FullName;
            if (ic != null) {
                ic.AddEffect(plugin);
            } else {
                MessageBox.Show("追加するコンポジションが選択されていません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            SettingManager.Manager.AddRecentEffect(id);
            RefreshRecentEffect();
        }

        private void inputMenu_Click(object sender, EventArgs e) {
            // The three fixed creation entries are told apart by reference. Every other sender is
            // a plugin entry built in InitializeForm, whose Tag holds the input plugin Type.
            if (sender == コンポジションの作成PToolStripMenuItem) {
                item.NewComposition(null);
            } else if (sender == カラーイメージの作成CToolStripMenuItem) {
                item.NewColorImage(null);
            } else if (sender == フォルダの作成FToolStripMenuItem) {
                item.NewFolder(null);
            } else {
                item.LoadFile((Type)((ToolStripMenuItem)sender).Tag, null);
            }
        }

        private void outputMenu_Click(object sender, EventArgs e) {
            if (timeline.SelectComposition != null) {
                var comp = timeline.SelectComposition.Composition;
                // The queue entry is added first and then configured. It covers the composition
                // from time 0, with the end time taken from the composition's length and frame
                // rate.
                var queue = new RenderQueueObject((Type)((ToolStripMenuItem)sender).Tag, comp);
                renderQueue.Add(queue);
                queue.StartTime = 0;
                queue.EndTime = comp.Length - 1 / comp.FrameRate;
                var outputName = Path.Combine(SettingManager.Manager.DefaultOutputDirectory, comp.ItemName);
                // Avoids overwriting existing files. If name.ext exists, the name tries
                // name-1.ext, name-2.ext and so on, and the first free number is used.
                if (File.Exists(outputName + queue.DefaultExtension)) {
                    var i = 1;
                    while (File.Exists(outputName + "-" + i.ToString() + queue.DefaultExtension)) i++;
                    outputName = outputName + "-" + i.ToString();
                }
                queue.FileName = outputName + queue.DefaultExtension;
                // When the queue tab is hidden, PerformClick flips the CheckOnClick entry and its
                // handler adds the tab. When it is already shown, the tab is added again so that
                // it picks up the new entry.
                if (!レンダーキューQToolStripMenuItem.Checked) {
                    レンダーキューQToolStripMenuItem.PerformClick();
                } else {
                    timeline.AddRenderQueueTab(project, renderQueue, IntPtr.Zero);
                }
            } else {
                MessageBox.Show("レンダリングの対象となるコンポジションがありません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void timer1_Tick(object sender, EventArgs e) {
            // The tick can arrive with no open project, for example after CloseProject, so it is
            // ignored then.
            if (project != null) {
                SaveAutoBackup();
            }
        }
        #endregion
    }
}
