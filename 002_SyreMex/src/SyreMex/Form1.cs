/*
 * Acts as the main MDI window of a frame-based effects editor. It creates the item, preview,
 * timeline and history child windows, routes their events through handlers here, and passes itself
 * as the host object to those windows and to input and output plugins, which read project size,
 * frame rate, length, path and state from it. Startup runs in two stages: the constructor builds
 * the child windows and reads saved settings, then the Load handler prepares the expression
 * assembly folder, creates each built-in and plugin type once to build the menus, and opens a
 * project named on the command line. Project values live in fields here and change through
 * SetProject, which also pushes the new length and render size to the timeline. New, open and
 * close share one sequence: set State to Closing, clear buffers, history, timeline and items, drop
 * event subscribers, then apply a new ProjectSetting and seed the history with a base entry.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Runtime.Serialization.Formatters.Soap;
using System.Runtime.CompilerServices;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using syreMex.History;
using syreMex.Expression;

namespace syreMex
{
	internal partial class Form1 : Form, InternalIHost
	{
        #region 初期化
		/// <summary>
		/// Builds the four child windows and shows the splash window, which stays open until the
		/// end of Form1_Load. The assembly resolver is hooked before any plugin type is created, so
		/// references that plugins make later can be resolved from the plugin folder. The child
		/// windows are disabled at the end because no project exists yet; they are enabled only by
		/// a successful new-project, open-project or command-line load.
		/// </summary>
		public Form1()
		{
            InitializeComponent();

            //アセンブリのロード
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            //スプラッシュ設定
            splash = new SplashWindow();
			// The splash window is the only progress feedback during startup; Form1_Load keeps
			// updating its text and then closes and releases it.
			splash.ShowText("ウインドウ初期化中...");
			splash.Show();
			
            //ウインドウ初期化
            item = new ItemWindow();
			// Each child window is an MDI child of this form, and IHost lets it call back into the
			// project properties and GetTimeline defined below.
			item.MdiParent = this;
            item.IHost = this;
			item.VisibleChanged += new EventHandler(item_VisibleChanged);
			item.ItemAdd += new EventHandler<ItemOperationEventArgs>(item_ItemAdd);
            item.ItemRemove += new EventHandler<ItemOperationEventArgs>(item_ItemRemove);
            item.HistoryRequest += new EventHandler<HistoryEventArgs>(_HistoryRequest);
            // The item, preview, timeline and history windows all share one Move handler, which
            // snaps the moved window to the edges of the other three and to the client area.
            item.Move += new EventHandler(_Move);
			
			// The preview raises ChangeFrame when it needs a frame and AudioRequest when it needs
			// sound; both handlers answer by calling into the timeline, so the preview never reads
			// the timeline directly.
			preview = new PreviewWindow();
			preview.MdiParent = this;
            preview.IHost = this;
            preview.VisibleChanged += new EventHandler(preview_VisibleChanged);
			preview.ChangeFrame += new EventHandler<FrameChangeEventArgs>(preview_ChangeFrame);
            preview.AudioRequest += new EventHandler<AudioRequestEventArgs>(preview_AudioRequest);
            preview.Move += new EventHandler(_Move);
			
			// Timeline events are relayed here: frame changes drive the preview, RAM checks ask
			// the preview's buffer, add/remove is re-raised as this form's own
			// TimelineAddOrRemove, and MediaChange opens a chooser over the loaded items.
			timeline = new TimelineWindow();
			timeline.MdiParent = this;
            timeline.IHost = this;
			timeline.VisibleChanged += new EventHandler(timeline_VisibleChanged);
			timeline.ChangeFrame += new EventHandler<FrameChangeEventArgs>(timeline_ChangeFrame);
            timeline.HistoryRequest += new EventHandler<HistoryEventArgs>(_HistoryRequest);
            timeline.CheckRamRequest += new EventHandler<CheckRamEventArgs>(timeline_CheckRamRequest);
            timeline.TimelineAddOrRemove += new EventHandler(timeline_TimelineAddOrRemove);
            timeline.MediaChange += new EventHandler<MediaChangeEventArgs>(timeline_MediaChange);
            timeline.Move += new EventHandler(_Move);
			
			// The history window gets no IHost; it only reports DoHistory so that undo and redo
			// mark the project changed.
			history = new HistoryWindow();
			history.MdiParent = this;
            history.VisibleChanged += new EventHandler(history_VisibleChanged);
            history.DoHistory += new EventHandler(history_DoHistory);
            history.Move += new EventHandler(_Move);
			
			// The windows are shown before LoadSetting runs, so when no saved setting exists the
			// default layout can use their current widths and heights.
			item.Show();
			preview.Show();
			timeline.Show();
			history.Show();
			
            //設定読み込み
			splash.ShowText("設定読み込み中...");
			// Settings are read after every child window exists, because LoadSetting writes their
			// locations, sizes and window states and sets the tool-window border style on all
			// four.
			LoadSetting();
			
            //起動DD処理をするので最初は無効にする
			item.Enabled = false;
			preview.Enabled = false;
			timeline.Enabled = false;
			history.Enabled = false;
		}
        #endregion

        #region 変数
        //通知イベント
        public event EventHandler StateChanged;
        /// <summary>
        /// Re-raised from the timeline window's event of the same name; both this event and
        /// StateChanged are set to null whenever a project is replaced, which drops all previous
        /// subscribers.
        /// </summary>
        public event EventHandler TimelineAddOrRemove;

        //サブウインドウ
        private PreviewWindow preview;
        /// <summary>
        /// The four child windows are created once in the constructor and live until the form
        /// closes; every handler below assumes they are non-null.
        /// </summary>
        private ItemWindow item;
        private TimelineWindow timeline;
        private HistoryWindow history;
        private SplashWindow splash;

        //自分以外の状態
        private SelectedRenderer renderer;
        /// <summary>
        /// Project length in frames, derived in SetProject as frameRate × time rounded to even; 0
        /// until a project is set.
        /// </summary>
        private int length;
        /// <summary>
        /// Project duration as entered in the project dialog; it is stored and saved as is, while
        /// the frame count is kept in length.
        /// </summary>
        private int time;
        /// <summary>
        /// Output frame size of the project, passed to the timeline only through RenderSizeChange
        /// after SetProject stores it.
        /// </summary>
        private Size projectSize = new Size();
        /// <summary>
        /// Input types used to rebuild saved items when a project loads; the four built-in types
        /// listed here have no menu entry, and the preset and plugin input types are appended in
        /// Form1_Load.
        /// </summary>
        private List<Type> inputPlugins = new List<Type>(
            new Type[]{ typeof(InOut.AudioWrapper),typeof(InOut.ColorImage),typeof(InOut.NullObject),typeof(InOut.CameraInput)});
        /// <summary>
        /// Filled in Form1_Load with the preset effect and every plugin effect type; passed to the
        /// timeline when loading, pasting or swapping media so it can recreate effects by type.
        /// </summary>
        private List<Type> effectPlugins = new List<Type>();
        /// <summary>
        /// Backing field for State; the initial value is the enum's default until the first
        /// assignment.
        /// </summary>
        private PresentState state;
        /// <summary>
        /// Frame rate in frames per second; starts at 10 and is replaced by SetProject.
        /// </summary>
        private double rate = 10;

        //生成用
        private readonly Type[] PresetEffect = new Type[]{
            typeof(Effect.DefaultTransform)};
        /// <summary>
        /// Built-in input types offered in the load menu; each is created once at startup only to
        /// read its plugin name.
        /// </summary>
        private readonly Type[] PresetInput = new Type[]{
            typeof(InOut.VFWInput),typeof(InOut.WaveInput),typeof(InOut.ImageInput),typeof(InOut.ProjectInput)};
        /// <summary>
        /// Built-in output types offered in both export menus; unlike inputs and effects they are
        /// not added to any list, since export creates a fresh instance from the menu item's Tag.
        /// </summary>
        private readonly Type[] PresetOutput = new Type[]{
            typeof(InOut.VFWOutput),typeof(InOut.WaveOutput),typeof(InOut.RealTimePreviewOutput)};

        //プロジェクトファイル
        private string filePath = "";
        /// <summary>
        /// Directory of the project; the full path of the .nvp file is kept in filePath, which is
        /// what SaveProject writes to.
        /// </summary>
        private string projectPath = "";
        private string projectName = "";
        /// <summary>
        /// Loaded once in Form1_Load and returned through SnippetElements.
        /// </summary>
        private SnippetElement[] snippets;
        /// <summary>
        /// Set from DateTime.Now.Ticks plus this form's hash code for a new project, or read from
        /// the file when a project loads, and saved back with the project.
        /// </summary>
        private long projectCode;

        //起動用
        private bool openProject;
        /// <summary>
        /// Folder next to the executable that is searched for effect, input and output plugins and
        /// for assemblies they reference.
        /// </summary>
        private string pluginDir = Path.Combine(Application.StartupPath, "plugins");
        /// <summary>
        /// Backing field for Changed; true means there are unsaved edits, and closing, new and open
        /// then ask whether to save.
        /// </summary>
        private bool changed;

        //エクスプレッション用
        private List<Assembly> asms = new List<Assembly>();
        /// <summary>
        /// Folder for expression assemblies; cleared at startup, and set to null if it cannot be
        /// created.
        /// </summary>
        private string expDir = Path.Combine(Application.StartupPath, "Assembly");

        //設定
        private bool associate;
        /// <summary>
        /// Always-refresh setting: when true, each recorded edit, undo/redo and project-settings
        /// change re-assigns the preview's current frame.
        /// </summary>
        private bool always;
        /// <summary>
        /// Backing field for ToolStyle; the property setter must be used to change it so the child
        /// windows' border style follows.
        /// </summary>
        private bool tool;
        /// <summary>
        /// Backing field for WavePlayer; the setter forwards the value to the preview.
        /// </summary>
        private bool wave;
        /// <summary>
        /// Multi-thread setting, exposed read-only through MultiThread and changed only from the
        /// options dialog or saved settings.
        /// </summary>
        private bool multi;
        #endregion

        #region プロパティ

        /// <summary>
        /// Setting true appends an asterisk marker to the title and resets the preview's buffer;
        /// setting false removes the marker.
        /// </summary>
        private bool Changed
        {
            get
            {
                return changed;
            }
            set
            {
                changed = value;
                if (value == true)
                {
                    // TrimEnd first strips any earlier marker so it never stacks: "a -
                    // PeldariaVisualEffects * " trims to "a - PeldariaVisualEffects" and gets " *
                    // " back once.
                    Text = Text.TrimEnd(new char[] { ' ', '*', ' ' }) + " * ";
                    preview.ResetBuffer();
                }
                else Text = Text.TrimEnd(new char[] { ' ', '*', ' ' });
            }
        }

        public string ProjectName
        {
            get
            {
                return projectName;
            }
        }

        public long ProjectCode
        {
            get
            {
                return projectCode;
            }
        }

        public SnippetElement[] SnippetElements
        {
            get
            {
                return snippets;
            }
        }

        public Size ProjectSize
        {
            get
            {
                return projectSize;
            }
        }

        public double ProjectFrameRate
        {
            get
            {
                return rate;
            }
        }

        public int ProjectLength
        {
            get
            {
                return length;
            }
        }

        public string ProjectPath
        {
            get
            {
                return projectPath;
            }
        }

        /// <summary>
        /// Switches all four child windows between the sizable tool-window border and the normal
        /// sizable border.
        /// </summary>
        private bool ToolStyle
        {
            get
            {
                return tool;
            }
            set
            {
                tool = value;
                if (value == true)
                {
                    item.FormBorderStyle = FormBorderStyle.SizableToolWindow;
                    preview.FormBorderStyle = FormBorderStyle.SizableToolWindow;
                    timeline.FormBorderStyle = FormBorderStyle.SizableToolWindow;
                    history.FormBorderStyle = FormBorderStyle.SizableToolWindow;
                }
                else
                {
                    item.FormBorderStyle = FormBorderStyle.Sizable;
                    preview.FormBorderStyle = FormBorderStyle.Sizable;
                    timeline.FormBorderStyle = FormBorderStyle.Sizable;
                    history.FormBorderStyle = FormBorderStyle.Sizable;
                }
            }
        }

        /// <summary>
        /// Assignments that do not change the value are ignored, so StateChanged fires only on real
        /// transitions.
        /// </summary>
        public PresentState State
        {
            get
            {
                return state;
            }
            private set
            {
                if (state != value)
                {
                    state = value;
                    OnStateChanged(EventArgs.Empty);
                }
            }
        }

        public bool MultiThread
        {
            get
            {
                return multi;
            }
        }

        /// <summary>
        /// Kept in step with the preview's own WavePlayer property on every assignment.
        /// </summary>
        private bool WavePlayer
        {
            get
            {
                return wave;
            }
            set
            {
                wave = value;
                preview.WavePlayer = value;
            }
        }
        #endregion

        #region メソッド

        /// <summary>
        /// Passes through to the timeline window; part of the host surface the child windows and
        /// plugins see.
        /// </summary>
        public ITimeline[] GetTimeline()
        {
            return timeline.GetTimeline();
        }

        #region プロジェクト

        /// <summary>
        /// プロジェクトに関連する操作をまとめる
        /// </summary>
        /// <param name="size">プロジェクトの画面サイズ</param>
        /// <param name="frameRate">フレームレート</param>
        /// <param name="timeLength">時間</param>
        /// <param name="path">保存パス</param>
        /// <param name="name">プロジェクト名</param>
        /// <param name="startup">起動中かどうか</param>
        private IHistory[] SetProject(Size size, double frameRate, int timeLength, string path, string name, bool startup, bool unredo)
        {
            // Whether the frame rate changes is decided before rate is overwritten; only a changed
            // rate lets the timeline rebuild its tracks below.
            bool change = rate != frameRate;

            rate = frameRate;
            projectSize = size;
            time = timeLength;
            // Rounding to even: 29.97 fps × 10 gives 299.7 and becomes 300 frames, while 12.5 fps
            // × 1 gives 12.5 and becomes 12, not 13.
            length = (int)Math.Round(frameRate * timeLength, 0, MidpointRounding.ToEven);
            timeline.MaxLength = length;

            projectPath = path;
            projectName = name;
            Text = name + " - PeldariaVisualEffects";

            // The title was just rewritten without the asterisk, so the current changed flag is
            // re-applied to restore it; with changed true this also resets the preview buffer.
            Changed = changed;

            // During startup or a load, and when the rate is unchanged, no track histories are
            // produced; otherwise the timeline's ChangeProject result is returned and
            // RenderSizeChange is skipped on that path.
            if (!startup)
            {
                if (change)
                {
                    return timeline.ChangeProject(unredo);
                }
            }
            // Reached on startup calls and when the rate did not change; the empty array tells the
            // caller there is nothing track-related to undo.
            timeline.RenderSizeChange();
            return new IHistory[0];
        }

        /// <summary>
        /// Applies a whole ProjectSetting: code, renderer and cleared preview first, then the
        /// shared overload with startup set to true, so loading or creating never asks the timeline
        /// to rebuild tracks for a rate change.
        /// </summary>
        private void SetProject(ProjectSetting setting, bool unredo)
        {
            projectCode = setting.ProjectCode;
            renderer = setting.Renderer;
            timeline.SetRenderer(setting.Renderer);
            preview.ClearImage();
            SetProject(setting.ProjectSize, setting.FrameRate, setting.Time, setting.ProjectPath, setting.ProjectName, true, unredo);
        }

        /// <summary>
        /// Writes the current project to filePath: settings gathered from the fields and the
        /// timeline's renderer setting, items from the item window and tracks from the timeline.
        /// </summary>
        private void SaveProject()
        {
            ProjectData data = new ProjectData();
            data.ProjectSetting = new ProjectSetting
            {
                Renderer = renderer,
                FrameRate = rate,
                ProjectName = projectName,
                ProjectPath = projectPath,
                ProjectSize = projectSize,
                Time = time,
                ProjectCode= projectCode,
                RendererSetting = timeline.GetRendererSetting()
            };

            data.Inputs = item.SaveInputs();
            data.Timelines = timeline.SaveTimelines();
            // filePath is set by new project, load and save-as; with no project yet it is still
            // the empty initial value.
            data.Save(filePath);
        }

        /// <summary>
        /// Builds the same data as SaveProject but writes it next to the project file with " -
        /// backup" appended, leaving the project file untouched.
        /// </summary>
        public void SaveProjectForTrouble()
        {
            ProjectData data = new ProjectData();
            data.ProjectSetting = new ProjectSetting
            {
                Renderer = renderer,
                FrameRate = rate,
                ProjectName = projectName,
                ProjectPath = projectPath,
                ProjectSize = projectSize,
                Time = time,
                ProjectCode = projectCode,
                RendererSetting = timeline.GetRendererSetting()
            };

            data.Inputs = item.SaveInputs();
            data.Timelines = timeline.SaveTimelines();
            // For a filePath of C:\work\clip.nvp the backup goes to C:\work\clip - backup.nvp.
            data.Save(Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath) + " - backup.nvp"));
        }

        /// <summary>
        /// Returns false when ProjectData.Load fails; on success it fills every part of the project
        /// and then stores path as filePath for later saves.
        /// </summary>
        private bool LoadProject(string path)
        {
            State = PresentState.Initialize;
            ProjectData data = new ProjectData();
            if (data.Load(path))
            {
                ProjectSetting setting = data.ProjectSetting;
                // The stored project path is replaced by the directory the file was opened from,
                // so inputs are resolved against where the file is now rather than where it was
                // saved.
                setting.ProjectPath = Path.GetDirectoryName(path);
                // Passing unredo as true; since SetProject(ProjectSetting) uses startup true, the
                // timeline is not asked to rebuild tracks during a load.
                SetProject(setting, true);
                // Items are loaded before timelines because the timeline load takes the item
                // window's inputs to attach its clips to.
                item.LoadInputs(data.Inputs, inputPlugins.ToArray(), data.ProjectSetting.ProjectPath);
                timeline.LoadTimelines(data.Timelines, item.GetInputs(), effectPlugins.ToArray(), this, data.ProjectSetting.ProjectPath);
                timeline.SetRendererSetting(setting.RendererSetting);
                // Overwrites the title after SetProject, which removes an asterisk that may have
                // been re-applied there.
                Text = projectName + " - PeldariaVisualEffects";
                State = PresentState.Ready;
                filePath = path;
                return true;
            }
            return false;
        }
        #endregion

        #region 設定読み込み/保存
        /// <summary>
        /// On a readable settings file, restores options and the main and child window bounds with
        /// manual start position; otherwise lays the child windows out in a default grid.
        /// </summary>
        private void LoadSetting()
        {
            SettingData data = new SettingData();
            if (data.Load())
            {
                associate = data.Resist;
                always = data.AlwaysRefresh;
                // Assigned through the properties so the child windows' border style and the
                // preview's wave player are updated too.
                ToolStyle = data.ToolStyle;
                WavePlayer = data.WavePlayer;
                multi = data.MultiThread;
                StartPosition = FormStartPosition.Manual;

                Location = data.WindowLocation;
                Size = data.WindowSize;
                WindowState = data.WindowState;

                item.Location = data.ItemLocation;
                item.Size = data.ItemSize;
                item.WindowState = data.ItemState;

                preview.Location = data.PreviewLocation;
                preview.Size = data.PreviewSize;
                preview.WindowState = data.PreviewState;

                timeline.Location = data.TimelineLocation;
                timeline.Size = data.TimelineSize;
                timeline.WindowState = data.TimelineState;

                history.Location = data.HistoryLocation;
                history.Size = data.HistorySize;
                history.WindowState = data.HistoryState;

                // Child window sizes may have changed, so the timeline is told to recompute its
                // render size.
                timeline.RenderSizeChange();
            }
            else
            {
                // Default layout: item at the origin, preview to its right with a 2 px gap,
                // timeline under the preview, history under the item.
                item.Location = new Point();
                preview.Location = new Point(item.Width + 2, 0);
                timeline.Location = new Point(0, preview.Height + 2);
                history.Location = new Point(0, item.Height + 2);
            }
        }

        /// <summary>
        /// Persists options and window layout; window states are recorded first, every window is
        /// then made Normal so Location and Size give the restored bounds, and the recorded states
        /// are re-applied after saving.
        /// </summary>
        private void SaveSetting()
        {
            SettingData data = new SettingData();
            data.Resist = associate;
            data.AlwaysRefresh = always;
            data.ToolStyle = tool;
            data.WavePlayer = wave;
            data.MultiThread = multi;

            data.ItemLocation = item.Location;
            data.PreviewLocation = preview.Location;
            data.TimelineLocation = timeline.Location;
            data.HistoryLocation = history.Location;

            // States must be read before the Normal reset below, or a maximized window would
            // always be stored as Normal.
            data.WindowState = WindowState;
            data.ItemState = item.WindowState;
            data.PreviewState = preview.WindowState;
            data.TimelineState = timeline.WindowState;
            data.HistoryState = history.WindowState;

            // A maximized or minimized form reports bounds that are not its restored ones, so all
            // five windows are reset before their location and size are read.
            WindowState = FormWindowState.Normal;
            item.WindowState = FormWindowState.Normal;
            preview.WindowState = FormWindowState.Normal;
            timeline.WindowState = FormWindowState.Normal;
            history.WindowState = FormWindowState.Normal;

            data.WindowLocation = Location;
            data.WindowSize = Size;
            data.ItemSize = item.Size;
            data.PreviewSize = preview.Size;
            data.TimelineSize = timeline.Size;
            data.HistorySize = history.Size;

            // Saved before the states are put back, so the written sizes are the normal ones.
            data.Save();
            WindowState = data.WindowState;
            item.WindowState = data.ItemState;
            preview.WindowState = data.PreviewState;
            timeline.WindowState = data.TimelineState;
            history.WindowState = data.HistoryState;
        }
        #endregion

        #region 書き出し

        /// <summary>
        /// Exports frames index through endpoint inclusive into output: it initializes the output,
        /// lets it show its options, picks a per-frame method by media type and audio presence, and
        /// runs that method inside a modal progress window.
        /// </summary>
        private void SaveMedia(IMediaOutput output, string savepath, int index, int endpoint)
        {
            // The whole timeline (0 to length-1) passes this form as the project; any other range
            // passes an OnTheWayProject of endpoint-index+1 frames, e.g. frames 10 to 19 give 10.
            if (index == 0 && endpoint == length - 1)
            {
                output.Initialize(savepath, this);
            }
            else output.Initialize(savepath, new OnTheWayProject(endpoint - index + 1, this));
            // When the option dialog returns false nothing is exported; the caller still disposes
            // the output.
            if (output.ShowSaveOption(Handle))
            {
                ProgressWindow progress = new ProgressWindow(length, index, endpoint);
                // With an audio track, movie outputs receive both the image and the audio of each
                // frame, sound outputs only audio, and image outputs only images.
                if (timeline.CheckAudioTrack())
                {
                    switch (output.InputType)
                    {
                        case MediaType.Movie:
                            progress.SetMethod((i) =>
                            {
                                output.AddFrameImage(timeline.GetImage(i, true));
                                output.AddFrameAudio(timeline.GetAudio(i, true));
                            });
                            break;
                        case MediaType.Sound:
                            progress.SetMethod((i) => { output.AddFrameAudio(timeline.GetAudio(i, true)); });
                            break;
                        case MediaType.Image:
                            progress.SetMethod((i) => { output.AddFrameImage(timeline.GetImage(i, true)); });
                            break;
                    }
                }
                else
                {
                    // Without audio, movie outputs receive images only; the Sound case shows a
                    // message and sets no per-frame method, while both export menus already turn
                    // sound outputs away in that case.
                    switch (output.InputType)
                    {
                        case MediaType.Image:
                            progress.SetMethod((i) => { output.AddFrameImage(timeline.GetImage(i, true)); });
                            break;
                        case MediaType.Sound:
                            MessageBox.Show("オーディオがありません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        case MediaType.Movie:
                            progress.SetMethod((i) => { output.AddFrameImage(timeline.GetImage(i, true)); });
                            break;
                    }
                }

                // WorkingNow covers the whole modal run so StateChanged subscribers see the
                // export; State returns to Ready after the result message.
                State = PresentState.WorkingNow;
                progress.ShowDialog();
                // The output is closed whether the run finished or was cancelled, so a partial
                // file is finalized either way.
                output.Close();
                progress.Close();
                progress.Dispose();

                // The result message is chosen from the progress window's Cancel flag after it has
                // been closed.
                if (progress.Cancel)
                {
                    MessageBox.Show("キャンセルされました。", "完了", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show("出力が完了しました。", "完了", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                State = PresentState.Ready;
            }
        }
        #endregion

        #region イヴェント

        /// <summary>
        /// Raised from the State setter only when the value really changes.
        /// </summary>
        private void OnStateChanged(EventArgs e)
        {
            if (StateChanged != null) StateChanged(this, e);
        }

        private void OnTimelineAddOrRemove(EventArgs e)
        {
            if (TimelineAddOrRemove != null) TimelineAddOrRemove(this, e);
        }
        #endregion

        #region アセンブリ

        /// <summary>
        /// Resolves assemblies the runtime cannot find: first among loaded plugin assemblies by
        /// simple name, then by searching the plugin folder for a name one of them references, and
        /// finally by searching the folder for the simple name.
        /// </summary>
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            string[] name = args.Name.Split(new char[] { ',' });
            // asms is filled in Form1_Load from plugin search results, so before that only the
            // folder search at the end can succeed.
            for (int i = 0; i < asms.Count; i++)
            {
                if (name[0].Equals(asms[i].GetName().Name))
                {
                    return asms[i];
                }
            }
            // When a loaded plugin references the requested name, its full AssemblyName is passed
            // on, giving the search version and culture as well as the simple name.
            for (int i = 0; i < asms.Count; i++)
            {
                AssemblyName[] names = asms[i].GetReferencedAssemblies();
                for (int j = 0; j < names.Length; j++)
                {
                    if (name[0].Equals(names[j].Name))
                    {
                        return PluginSearch.SearchAssembly(pluginDir, names[j]);
                    }
                }
            }
            // Fallback for names no plugin references, including requests made before any plugin
            // is loaded.
            return PluginSearch.SearchAssembly(pluginDir, name[0]);
        }
        #endregion

        #endregion

        #region 各種イヴェント

        #region Form1

        /// <summary>
        /// Second startup stage: prepares the expression folder, builds the effect, load and export
        /// menus from preset and plugin types, reads snippets, opens a .nvp given on the command
        /// line, and finally closes the splash.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            #region プログラムの初期化

            //Assemblyフォルダの初期化
            if (Directory.Exists(expDir))
            {
                // An existing folder is emptied at each start, so expression assemblies from a
                // previous run are not reused.
                splash.ShowText("アセンブリの初期化中...");
                CodeDom.DirectoryClear(expDir);
            }
            else
            {
                try
                {
                    Directory.CreateDirectory(expDir);
                }
                catch
                {
                    MessageBox.Show("エクスプレッション用フォルダの生成に失敗しました。エクスプレッションが使用できません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // A null expDir marks expressions as unavailable for the rest of the run.
                    expDir = null;
                }
            }
            #endregion

            //プリセットの読み込み
            splash.ShowText("プリセットの読み込み中...");
            #region プリセットエフェクト読み込み
            // Each preset effect is created once only to read its name and category, then
            // disposed; the menu item keeps the Type in Tag so effectMenu_Click can pass it to the
            // timeline.
            for (int i = 0; i < PresetEffect.Length; i++)
            {
                splash.ShowText("プリセットの読み込み中...\r\n\r\n" + PresetEffect[i].FullName);
                IEffect ieff = (IEffect)Activator.CreateInstance(PresetEffect[i]);
                ToolStripMenuItem item = new ToolStripMenuItem(ieff.PluginName);
                item.Tag = PresetEffect[i];
                item.Click += new EventHandler(effectMenu_Click);
                bool flag = false;
                // Items are grouped by category: the first top-level entry whose Text equals the
                // category gets the item; if none matches, a new category submenu is added.
                for (int j = 0; j < エフェクトEToolStripMenuItem.DropDownItems.Count; j++)
                {
                    if (エフェクトEToolStripMenuItem.DropDownItems[j].Text.Equals(ieff.Category))
                    {
                        ((ToolStripMenuItem)エフェクトEToolStripMenuItem.DropDownItems[j]).DropDownItems.Add(item);
                        flag = true;
                        break;
                    }
                }
                if (!flag)
                {
                    ToolStripMenuItem item2 = new ToolStripMenuItem(ieff.Category);
                    item2.DropDownItems.Add(item);
                    エフェクトEToolStripMenuItem.DropDownItems.Add(item2);
                }
                ieff.Dispose();
                // Registered in effectPlugins so saved projects and pasted data can recreate this
                // effect type.
                effectPlugins.Add(PresetEffect[i]);
            }
            #endregion

            //プリセット入出力読み込み
            #region プリセット入力読み込み
            for (int i = 0; i < PresetInput.Length; i++)
            {
                // Each input type is created only to read its plugin name; the click handler
                // creates new instances from the Type kept in Tag.
                splash.ShowText("プリセットの読み込み中...\r\n\r\n" + PresetInput[i].FullName);
                IMediaInput iin = (IMediaInput)Activator.CreateInstance(PresetInput[i]);
                ToolStripMenuItem item = new ToolStripMenuItem(iin.PluginName);
                item.Tag = iin.GetType();
                item.Click += new EventHandler(読み込みIToolStripMenuItem_Click);
                読み込みIToolStripMenuItem.DropDown.Items.Add(item);
                // A second menu item with the same name and handler is made and handed to the item
                // window through SetReadItem after being added here.
                item = new ToolStripMenuItem(iin.PluginName);
                item.Tag = iin.GetType();
                item.Click += new EventHandler(読み込みIToolStripMenuItem_Click);
                読み込みIToolStripMenuItem.DropDown.Items.Add(item);
                this.item.SetReadItem(item);
                iin.Dispose();
                inputPlugins.Add(PresetInput[i]);
            }
            #endregion

            #region プリセット出力読み込み
            // Each output gets two menu items: one under the full export menu and one under the
            // range export menu, each with its own click handler and the same Type in Tag.
            for (int i = 0; i < PresetOutput.Length; i++)
            {
                splash.ShowText("プリセットの読み込み中...\r\n\r\n" + PresetOutput[i].FullName);
                IMediaOutput iout = (IMediaOutput)Activator.CreateInstance(PresetOutput[i]);
                ToolStripMenuItem item = new ToolStripMenuItem(iout.PluginName);
                item.Tag = iout.GetType();
                item.Click += new EventHandler(書き出しRToolStripMenuItem_Click);
                書き出しRToolStripMenuItem.DropDown.Items.Add(item);

                item = new ToolStripMenuItem(iout.PluginName);
                item.Tag = iout.GetType();
                item.Click += new EventHandler(指定範囲を書き出しEToolStripMenuItem_Click);
                指定範囲を書き出しEToolStripMenuItem.DropDown.Items.Add(item);
                iout.Dispose();
            }
            #endregion


            //プラグインの読み込み
            #region プラグインエフェクト読み込み
            splash.ShowText("プラグイン検索中...:エフェクト");
            // Effect types found in the plugin folder; their assemblies are recorded in asms so
            // the resolver can serve them and the assemblies they reference.
            Type[] etypeArray = PluginSearch.Search(pluginDir, typeof(IEffect));
            foreach (Assembly asm in PluginSearch.GetAssembly(etypeArray))
            {
                if (!asms.Contains(asm)) asms.Add(asm);
            }

            for (int j = 0; j < etypeArray.Length; j++)
            {
                splash.ShowText("プラグインの読み込み中...:エフェクト\r\n\r\n" + etypeArray[j].FullName);
                IEffect reff = (IEffect)Activator.CreateInstance(etypeArray[j]);
                // The interface is looked up by simple name, so a type implementing an interface
                // of that name from another assembly also counts.
                bool useOldDefine = etypeArray[j].GetInterface(typeof(IViolateImageEffect).Name) != null;
                bool useNewDefine = Attribute.IsDefined(etypeArray[j], typeof(UseTimelineAttribute));

                ToolStripMenuItem item = new ToolStripMenuItem(reff.PluginName);
                // Marker suffixes on plugin effects: IViolateImageEffect adds "*" and
                // UseTimelineAttribute adds "T", so "Blur" becomes "Blur *", "Blur T" or "Blur
                // *T".
                if (useOldDefine || useNewDefine)
                {
                    item.Text += " ";
                    if (useOldDefine) item.Text += "*";
                    if (useNewDefine) item.Text += "T";
                }
                item.Tag = etypeArray[j];
                item.Click += new EventHandler(effectMenu_Click);
                bool flag = false;
                for (int i = 0; i < エフェクトEToolStripMenuItem.DropDownItems.Count; i++)
                {
                    if (エフェクトEToolStripMenuItem.DropDownItems[i].Text.Equals(reff.Category))
                    {
                        ((ToolStripMenuItem)エフェクトEToolStripMenuItem.DropDownItems[i]).DropDownItems.Add(item);
                        flag = true;
                        break;
                    }
                }
                if (!flag)
                {
                    ToolStripMenuItem item2 = new ToolStripMenuItem(reff.Category);
                    item2.DropDownItems.Add(item);
                    エフェクトEToolStripMenuItem.DropDownItems.Add(item2);
                }
                reff.Dispose();
                effectPlugins.Add(etypeArray[j]);
            }
            #endregion

            #region プラグイン読み込み読み込み
            splash.ShowText("プラグイン検索中...:入力");
            // Input plugins get the same two-item treatment as preset inputs and are appended to
            // inputPlugins for project loading.
            Type[] itypeArray = PluginSearch.Search(pluginDir, typeof(IMediaInput));
            foreach (Assembly asm in PluginSearch.GetAssembly(itypeArray))
            {
                if (!asms.Contains(asm)) asms.Add(asm);
            }

            for (int j = 0; j < itypeArray.Length; j++)
            {
                splash.ShowText("プラグインの読み込み中...:入力\r\n\r\n" + itypeArray[j].FullName);
                IMediaInput rin = (IMediaInput)Activator.CreateInstance(itypeArray[j]);
                ToolStripMenuItem item = new ToolStripMenuItem(rin.PluginName);
                item.Tag = rin.GetType();
                item.Click += new EventHandler(読み込みIToolStripMenuItem_Click);
                読み込みIToolStripMenuItem.DropDown.Items.Add(item);
                item = new ToolStripMenuItem(rin.PluginName);
                item.Tag = rin.GetType();
                item.Click += new EventHandler(読み込みIToolStripMenuItem_Click);
                読み込みIToolStripMenuItem.DropDown.Items.Add(item);
                this.item.SetReadItem(item);
                rin.Dispose();
                inputPlugins.Add(itypeArray[j]);
            }
            #endregion

            #region プラグイン出力読み込み
            splash.ShowText("プラグイン検索中...:出力");
            // Output plugins, like preset outputs, only get menu entries; nothing keeps their
            // types beyond the menu items' Tag.
            Type[] otypeArray = PluginSearch.Search(pluginDir, typeof(IMediaOutput));
            foreach (Assembly asm in PluginSearch.GetAssembly(otypeArray))
            {
                if (!asms.Contains(asm)) asms.Add(asm);
            }

            for (int j = 0; j < otypeArray.Length; j++)
            {
                splash.ShowText("プラグインの読み込み中...:出力\r\n\r\n" + otypeArray[j].FullName);
                IMediaOutput rout = (IMediaOutput)Activator.CreateInstance(otypeArray[j]);
                ToolStripMenuItem item = new ToolStripMenuItem(rout.PluginName);
                item.Tag = rout.GetType();
                item.Click += new EventHandler(書き出しRToolStripMenuItem_Click);
                書き出しRToolStripMenuItem.DropDown.Items.Add(item);

                item = new ToolStripMenuItem(rout.PluginName);
                item.Tag = rout.GetType();
                item.Click += new EventHandler(指定範囲を書き出しEToolStripMenuItem_Click);
                指定範囲を書き出しEToolStripMenuItem.DropDown.Items.Add(item);
                rout.Dispose();
            }
            #endregion

            //スニペットの読み込み
            splash.ShowText("スニペット読み込み中...");
            // Loaded before any project opens, so SnippetElements is ready for the loaded
            // project's consumers.
            snippets = SnippetReader.Load();

            //プロジェクト読み込み
            #region コマンドラインからの読み込み
            string[] args = Environment.GetCommandLineArgs();
            // Element 0 is the executable path, so arguments are scanned from index 1.
            if (args.Length > 1)
            {
                for (int i = 1; i < args.Length; i++)
                {
                    // The extension comparison is case-sensitive: "a.nvp" is accepted, "A.NVP" is
                    // not.
                    if (Path.GetExtension(args[i]).Equals(".nvp"))
                    {
                        splash.ShowText("プロジェクトの読み込み中...\r\n\r\n" + args[i]);
                        // Only the first .nvp argument is tried; a failed load stops the scan and
                        // leaves the editor without a project.
                        if (!LoadProject(args[i])) break;
                        プロジェクトの保存SToolStripMenuItem.Enabled = true;
                        別名で保存AToolStripMenuItem.Enabled = true;
                        読み込みIToolStripMenuItem.Enabled = true;
                        書き出しRToolStripMenuItem.Enabled = true;
                        指定範囲を書き出しEToolStripMenuItem.Enabled = true;
                        プロジェクト設定PToolStripMenuItem.Enabled = true;
                        item.Enabled = true;
                        preview.Enabled = true;
                        timeline.Enabled = true;
                        history.Enabled = true;
                        // A base entry created from null starts the history for the opened
                        // project, the same as after new and open.
                        history.AddHistory(HistoryFactory.MakeSingle(null).History);
                        openProject = true;
                        break;
                    }
                }
            }
            #endregion

            //スプラッシュウィンドウを閉じる
            splash.Close();
            splash.Dispose();
            // splash is nulled after disposal; later code must not call ShowText on it.
            splash = null;
        }

        /// <summary>
        /// Cancels closing by default; unsaved changes ask Yes/No/Cancel, and Yes or No, or no
        /// changes at all, run the same shutdown, with Yes saving the project first.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            #region 終了確認
            e.Cancel = true;
            if (Changed)
            {
                switch (MessageBox.Show("プロジェクトを保存しますか?", "確認", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation))
                {
                    case DialogResult.Yes:
                        // Closing is announced before anything is torn down so StateChanged
                        // subscribers can stop work while the windows still exist.
                        State = PresentState.Closing;
                        SaveProject();
                        SaveSetting();
                        e.Cancel = false;
                        // Playback is stopped before the preview is disposed, and the timeline and
                        // history are cleared before their disposal.
                        preview.Stop();
                        preview.Dispose();
                        item.Dispose();
                        timeline.ClearTimeline();
                        timeline.Dispose();
                        history.ClearHistory();
                        history.Dispose();
                        break;
                    case DialogResult.No:
                        State = PresentState.Closing;
                        SaveSetting();
                        e.Cancel = false;
                        preview.Stop();
                        preview.Dispose();
                        item.Dispose();
                        timeline.ClearTimeline();
                        timeline.Dispose();
                        history.ClearHistory();
                        history.Dispose();
                        break;
                    // The form stays open; nothing is saved or disposed.
                    case DialogResult.Cancel:
                        e.Cancel = true;
                        break;
                }
            }
            else
            {
                // No unsaved changes: settings are saved and the windows torn down without asking.
                State = PresentState.Closing;
                SaveSetting();
                e.Cancel = false;
                preview.Stop();
                preview.Dispose();
                item.Dispose();
                timeline.ClearTimeline();
                timeline.Dispose();
                history.ClearHistory();
                history.Dispose();
            }
            #endregion
        }

        /// <summary>
        /// Snaps a child window that has been moved: an edge within 5 px (difference strictly
        /// between -6 and 6) of the client top or left, of another child window's opposite edge, or
        /// of the client bottom or right, is moved to line up with it, leaving a 1 px gap between
        /// windows.
        /// </summary>
        private void _Move(object sender, EventArgs e)
        {
            // Only the four child windows are subscribed, so sender is always one of them and the
            // last else branch below is the history window.
            Form window = (Form)sender;
            //上
            if (window.Top < 6) window.Top = 0;
            else
            {
                // Vertical pass: y1 and h are the moved window's top and height; a Top under 6,
                // including negative, was already snapped to 0 above.
                int y1 = window.Top;
                int h = window.Height;
                // Bottom limit of the MDI client: client height minus the menu strip and a 5 px
                // margin.
                int y2 = ClientSize.Height - menuStrip1.Height - 5;
                //自分の下
                int value = 0;
                // Candidates are tried in a fixed order, two tests each (other's bottom against my
                // top, my bottom against other's top); the first whose edge distance is within
                // range ends the search, even if the overlap test inside then fails.
                if (item == window)
                {
                    // Example: preview at Top 0 with Height 300 and item dropped at Top 303 gives
                    // value -3, inside range, so item moves to Top 301 below the preview if the
                    // two overlap horizontally.
                    value = preview.Top + preview.Height - y1;
                    if (value < 6 && value > -6)
                    {
                        // Horizontal overlap test: my right edge minus the other's left must lie
                        // between -6 and the two widths plus 6, i.e. the windows overlap or nearly
                        // touch side by side.
                        value = window.Left + window.Width - preview.Left;
                        if (value > -6 && value < preview.Width + window.Width + 6)
                        {
                            window.Top = preview.Top + preview.Height + 1;
                        }
                    }
                    else
                    {
                        value = y1 + h - preview.Top;
                        if (value < 6 && value > -6)
                        {
                            value = window.Left + window.Width - preview.Left;
                            if (value > -6 && value < preview.Width + window.Width + 6)
                            {
                                // Snaps above the other window: my bottom then sits 1 px above its
                                // top.
                                window.Top = preview.Top - h - 1;
                            }
                        }
                        else
                        {
                            value = timeline.Top + timeline.Height - y1;
                            if (value < 6 && value > -6)
                            {
                                value = window.Left + window.Width - timeline.Left;
                                if (value > -6 && value < timeline.Width + window.Width + 6)
                                {
                                    window.Top = timeline.Top + timeline.Height + 1;
                                }
                            }
                            else
                            {
                                value = y1 + h - timeline.Top;
                                if (value < 6 && value > -6)
                                {
                                    value = window.Left + window.Width - timeline.Left;
                                    if (value > -6 && value < timeline.Width + window.Width + 6)
                                    {
                                        window.Top = timeline.Top - h - 1;
                                    }
                                }
                                else
                                {
                                    value = history.Top + history.Height - y1;
                                    if (value < 6 && value > -6)
                                    {
                                        value = window.Left + window.Width - history.Left;
                                        if (value > -6 && value < history.Width + window.Width + 6)
                                        {
                                            window.Top = history.Top + history.Height + 1;
                                        }
                                    }
                                    else
                                    {
                                        // When no window edge matched, the bottom edge is finally
                                        // compared with the client bottom limit and snapped to it.
                                        value = y1 + h - history.Top;
                                        if (value < 6 && value > -6)
                                        {
                                            value = window.Left + window.Width - history.Left;
                                            if (value > -6 && value < history.Width + window.Width + 6)
                                            {
                                                window.Top = history.Top - h - 1;
                                            }
                                        }
                                        else if (y1 + h - y2 < 6 && y1 + h - y2 > -6) window.Top = y2 - h;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (preview == window)
                {
                    // Same tests for the preview, checked against item, timeline and history in
                    // that order.
                    value = item.Top + item.Height - y1;
                    if (value < 6 && value > -6)
                    {
                        value = window.Left + window.Width - item.Left;
                        if (value > -6 && value < item.Width + window.Width + 6)
                        {
                            window.Top = item.Top + item.Height + 1;
                        }
                    }
                    else
                    {
                        value = y1 + h - item.Top;
                        if (value < 6 && value > -6)
                        {
                            value = window.Left + window.Width - item.Left;
                            if (value > -6 && value < item.Width + window.Width + 6)
                            {
                                window.Top = item.Top - h - 1;
                            }
                        }
                        else
                        {
                            value = timeline.Top + timeline.Height - y1;
                            if (value < 6 && value > -6)
                            {
                                value = window.Left + window.Width - timeline.Left;
                                if (value > -6 && value < timeline.Width + window.Width + 6)
                                {
                                    window.Top = timeline.Top + timeline.Height + 1;
                                }
                            }
                            else
                            {
                                value = y1 + h - timeline.Top;
                                if (value < 6 && value > -6)
                                {
                                    value = window.Left + window.Width - timeline.Left;
                                    if (value > -6 && value < timeline.Width + window.Width + 6)
                                    {
                                        window.Top = timeline.Top - h - 1;
                                    }
                                }
                                else
                                {
                                    value = history.Top + history.Height - y1;
                                    if (value < 6 && value > -6)
                                    {
                                        value = window.Left + window.Width - history.Left;
                                        if (value > -6 && value < history.Width + window.Width + 6)
                                        {
                                            window.Top = history.Top + history.Height + 1;
                                        }
                                    }
                                    else
                                    {
                                        value = y1 + h - history.Top;
                                        if (value < 6 && value > -6)
                                        {
                                            value = window.Left + window.Width - history.Left;
                                            if (value > -6 && value < history.Width + window.Width + 6)
                                            {
                                                window.Top = history.Top - h - 1;
                                            }
                                        }
                                        else if (y1 + h - y2 < 6 && y1 + h - y2 > -6) window.Top = y2 - h;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (timeline == window)
                {
                    // Same tests for the timeline, checked against item, preview and history in
                    // that order.
                    value = item.Top + item.Height - y1;
                    if (value < 6 && value > -6)
                    {
                        value = window.Left + window.Width - item.Left;
                        if (value > -6 && value < item.Width + window.Width + 6)
                        {
                            window.Top = item.Top + item.Height + 1;
                        }
                    }
                    else
                    {
                        value = y1 + h - item.Top;
                        if (value < 6 && value > -6)
                        {
                            value = window.Left + window.Width - item.Left;
                            if (value > -6 && value < item.Width + window.Width + 6)
                            {
                                window.Top = item.Top - h - 1;
                            }
                        }
                        else
                        {
                            value = preview.Top + preview.Height - y1;
                            if (value < 6 && value > -6)
                            {
                                value = window.Left + window.Width - preview.Left;
                                if (value > -6 && value < preview.Width + window.Width + 6)
                                {
                                    window.Top = preview.Top + preview.Height + 1;
                                }
                            }
                            else
                            {
                                value = y1 + h - preview.Top;
                                if (value < 6 && value > -6)
                                {
                                    value = window.Left + window.Width - preview.Left;
                                    if (value > -6 && value < preview.Width + window.Width + 6)
                                    {
                                        window.Top = preview.Top - h - 1;
                                    }
                                }
                                else
                                {
                                    value = history.Top + history.Height - y1;
                                    if (value < 6 && value > -6)
                                    {
                                        value = window.Left + window.Width - history.Left;
                                        if (value > -6 && value < history.Width + window.Width + 6)
                                        {
                                            window.Top = history.Top + history.Height + 1;
                                        }
                                    }
                                    else
                                    {
                                        value = y1 + h - history.Top;
                                        if (value < 6 && value > -6)
                                        {
                                            value = window.Left + window.Width - history.Left;
                                            if (value > -6 && value < history.Width + window.Width + 6)
                                            {
                                                window.Top = history.Top - h - 1;
                                            }
                                        }
                                        else if (y1 + h - y2 < 6 && y1 + h - y2 > -6) window.Top = y2 - h;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Same tests for the history window, checked against item, preview and
                    // timeline.
                    value = item.Top + item.Height - y1;
                    if (value < 6 && value > -6)
                    {
                        value = window.Left + window.Width - item.Left;
                        if (value > -6 && value < item.Width + window.Width + 6)
                        {
                            window.Top = item.Top + item.Height + 1;
                        }
                    }
                    else
                    {
                        value = y1 + h - item.Top;
                        if (value < 6 && value > -6)
                        {
                            value = window.Left + window.Width - item.Left;
                            if (value > -6 && value < item.Width + window.Width + 6)
                            {
                                window.Top = item.Top - h - 1;
                            }
                        }
                        else
                        {
                            value = preview.Top + preview.Height - y1;
                            if (value < 6 && value > -6)
                            {
                                value = window.Left + window.Width - preview.Left;
                                if (value > -6 && value < preview.Width + window.Width + 6)
                                {
                                    window.Top = preview.Top + preview.Height + 1;
                                }
                            }
                            else
                            {
                                value = y1 + h - preview.Top;
                                if (value < 6 && value > -6)
                                {
                                    value = window.Left + window.Width - preview.Left;
                                    if (value > -6 && value < preview.Width + window.Width + 6)
                                    {
                                        window.Top = preview.Top - h - 1;
                                    }
                                }
                                else
                                {
                                    value = timeline.Top + timeline.Height - y1;
                                    if (value < 6 && value > -6)
                                    {
                                        value = window.Left + window.Width - timeline.Left;
                                        if (value > -6 && value < timeline.Width + window.Width + 6)
                                        {
                                            window.Top = timeline.Top + timeline.Height + 1;
                                        }
                                    }
                                    else
                                    {
                                        value = y1 + h - timeline.Top;
                                        if (value < 6 && value > -6)
                                        {
                                            value = window.Left + window.Width - timeline.Left;
                                            if (value > -6 && value < timeline.Width + window.Width + 6)
                                            {
                                                window.Top = timeline.Top - h - 1;
                                            }
                                        }
                                        else if (y1 + h - y2 < 6 && y1 + h - y2 > -6) window.Top = y2 - h;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            //左
            if (window.Left < 6 && window.Left > -6) window.Left = 0;
            else
            {
                // Horizontal pass, mirroring the vertical one with left edges and widths; a Left
                // within 5 px of 0 either side snaps to 0.
                int x1 = window.Left;
                int w = window.Width;
                // Right limit uses the form's outer Width minus 13 rather than the client width.
                int x2 = Width - 13;
                //自分の左
                int value = 0;
                if (item == window)
                {
                    // Example: preview's right edge at 400 and item dropped at Left 404 gives
                    // value -4, so item moves to Left 401 if the two overlap vertically.
                    value = preview.Left + preview.Width - x1;
                    if (value < 6 && value > -6)
                    {
                        value = window.Top + window.Height - preview.Top;
                        if (value > -6 && value < preview.Height + window.Height + 6)
                        {
                            window.Left = preview.Left + preview.Width + 1;
                        }
                    }
                    else
                    {
                        value = x1 + w - preview.Left;
                        if (value < 6 && value > -6)
                        {
                            value = window.Top + window.Height - preview.Top;
                            if (value > -6 && value < preview.Height + window.Height + 6)
                            {
                                window.Left = preview.Left - w - 1;
                            }
                        }
                        else
                        {
                            value = timeline.Left + timeline.Width - x1;
                            if (value < 6 && value > -6)
                            {
                                value = window.Top + window.Height - timeline.Top;
                                if (value > -6 && value < timeline.Height + window.Height + 6)
                                {
                                    window.Left = timeline.Left + timeline.Width + 1;
                                }
                            }
                            else
                            {
                                value = x1 + w - timeline.Left;
                                if (value < 6 && value > -6)
                                {
                                    value = window.Top + window.Height - timeline.Top;
                                    if (value > -6 && value < timeline.Height + window.Height + 6)
                                    {
                                        window.Left = timeline.Left - w - 1;
                                    }
                                }
                                else
                                {
                                    // Against the history window only the edge distance is tested
                                    // here, with no vertical overlap check, so it snaps even when
                                    // the windows are far apart vertically.
                                    value = history.Left + history.Width - x1;
                                    if (value < 6 && value > -6)
                                    {
                                        window.Left = history.Left + history.Width + 1;
                                    }
                                    else
                                    {
                                        value = x1 + w - history.Left;
                                        if (value < 6 && value > -6)
                                        {
                                            window.Left = history.Left - w - 1;
                                        }
                                        else if (x1 + w - x2 < 6 && x1 + w - x2 > -6) window.Left = x2 - w;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (preview == window)
                {
                    value = item.Left + item.Width - x1;
                    if (value < 6 && value > -6)
                    {
                        value = window.Top + window.Height - item.Top;
                        if (value > -6 && value < item.Height + window.Height + 6)
                        {
                            window.Left = item.Left + item.Width + 1;
                        }
                    }
                    else
                    {
                        value = x1 + w - item.Left;
                        if (value < 6 && value > -6)
                        {
                            value = window.Top + window.Height - item.Top;
                            if (value > -6 && value < item.Height + window.Height + 6)
                            {
                                window.Left = item.Left - w - 1;
                            }
                        }
                        else
                        {
                            value = timeline.Left + timeline.Width - x1;
                            if (value < 6 && value > -6)
                            {
                                value = window.Top + window.Height - timeline.Top;
                                if (value > -6 && value < timeline.Height + window.Height + 6)
                                {
                                    window.Left = timeline.Left + timeline.Width + 1;
                                }
                            }
                            else
                            {
                                value = x1 + w - timeline.Left;
                                if (value < 6 && value > -6)
                                {
                                    value = window.Top + window.Height - timeline.Top;
                                    if (value > -6 && value < timeline.Height + window.Height + 6)
                                    {
                                        window.Left = timeline.Left - w - 1;
                                    }
                                }
                                else
                                {
                                    value = history.Left + history.Width - x1;
                                    if (value < 6 && value > -6)
                                    {
                                        window.Left = history.Left + history.Width + 1;
                                    }
                                    else
                                    {
                                        value = x1 + w - history.Left;
                                        if (value < 6 && value > -6)
                                        {
                                            window.Left = history.Left - w - 1;
                                        }
                                        else if (x1 + w - x2 < 6 && x1 + w - x2 > -6) window.Left = x2 - w;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (timeline == window)
                {
                    value = item.Left + item.Width - x1;
                    if (value < 6 && value > -6)
                    {
                        value = window.Top + window.Height - item.Top;
                        if (value > -6 && value < item.Height + window.Height + 6)
                        {
                            window.Left = item.Left + item.Width + 1;
                        }
                    }
                    else
                    {
                        value = x1 + w - item.Left;
                        if (value < 6 && value > -6)
                        {
                            value = window.Top + window.Height - item.Top;
                            if (value > -6 && value < item.Height + window.Height + 6)
                            {
                                window.Left = item.Left - w - 1;
                            }
                        }
                        else
                        {
                            value = preview.Left + preview.Width - x1;
                            if (value < 6 && value > -6)
                            {
                                value = window.Top + window.Height - preview.Top;
                                if (value > -6 && value < preview.Height + window.Height + 6)
                                {
                                    window.Left = preview.Left + preview.Width + 1;
                                }
                            }
                            else
                            {
                                value = x1 + w - preview.Left;
                                if (value < 6 && value > -6)
                                {
                                    value = window.Top + window.Height - preview.Top;
                                    if (value > -6 && value < preview.Height + window.Height + 6)
                                    {
                                        window.Left = preview.Left - w - 1;
                                    }
                                }
                                else
                                {
                                    value = history.Left + history.Width - x1;
                                    if (value < 6 && value > -6)
                                    {
                                        window.Left = history.Left + history.Width + 1;
                                    }
                                    else
                                    {
                                        value = x1 + w - history.Left;
                                        if (value < 6 && value > -6)
                                        {
                                            window.Left = history.Left - w - 1;
                                        }
                                        else if (x1 + w - x2 < 6 && x1 + w - x2 > -6) window.Left = x2 - w;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // History window's horizontal tests against item, preview and timeline; every
                    // candidate here has the vertical overlap check.
                    value = item.Left + item.Width - x1;
                    if (value < 6 && value > -6)
                    {
                        value = window.Top + window.Height - item.Top;
                        if (value > -6 && value < item.Height + window.Height + 6)
                        {
                            window.Left = item.Left + item.Width + 1;
                        }
                    }
                    else
                    {
                        value = x1 + w - item.Left;
                        if (value < 6 && value > -6)
                        {
                            value = window.Top + window.Height - item.Top;
                            if (value > -6 && value < item.Height + window.Height + 6)
                            {
                                window.Left = item.Left - w - 1;
                            }
                        }
                        else
                        {
                            value = preview.Left + preview.Width - x1;
                            if (value < 6 && value > -6)
                            {
                                value = window.Top + window.Height - preview.Top;
                                if (value > -6 && value < preview.Height + window.Height + 6)
                                {
                                    window.Left = preview.Left + preview.Width + 1;
                                }
                            }
                            else
                            {
                                value = x1 + w - preview.Left;
                                if (value < 6 && value > -6)
                                {
                                    value = window.Top + window.Height - preview.Top;
                                    if (value > -6 && value < preview.Height + window.Height + 6)
                                    {
                                        window.Left = preview.Left - w - 1;
                                    }
                                }
                                else
                                {
                                    value = timeline.Left + timeline.Width - x1;
                                    if (value < 6 && value > -6)
                                    {
                                        value = window.Top + window.Height - timeline.Top;
                                        if (value > -6 && value < timeline.Height + window.Height + 6)
                                        {
                                            window.Left = timeline.Left + timeline.Width + 1;
                                        }
                                    }
                                    else
                                    {
                                        value = x1 + w - timeline.Left;
                                        if (value < 6 && value > -6)
                                        {
                                            value = window.Top + window.Height - timeline.Top;
                                            if (value > -6 && value < timeline.Height + window.Height + 6)
                                            {
                                                window.Left = timeline.Left - w - 1;
                                            }
                                        }
                                        else if (x1 + w - x2 < 6 && x1 + w - x2 > -6) window.Left = x2 - w;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called for edits from the item and timeline windows; a non-null history is recorded and
        /// marks the project changed, while a null one only triggers the refresh.
        /// </summary>
        private void _HistoryRequest(object sender, HistoryEventArgs e)
        {
            if (e.History != null)
            {
                history.AddHistory(e.History);
                Changed = true;
            }
            // With always-refresh on, the preview's current frame is assigned back to itself as
            // the refresh request, even when no history was recorded.
            if (always) preview.Frame = preview.Frame;
        }
        #endregion

        #region HistoryWindow

        /// <summary>
        /// Undo or redo from the history window marks the project changed and, with always-refresh
        /// on, refreshes the preview the same way as a new edit.
        /// </summary>
        private void history_DoHistory(object sender, EventArgs e)
        {
            Changed = true;
            if (always) preview.Frame = preview.Frame;
        }

        /// <summary>
        /// Keeps the window menu's check mark in step when a child window is hidden or shown by
        /// other means than the menu.
        /// </summary>
        private void history_VisibleChanged(object sender, EventArgs e)
        {
            ヒストリーHToolStripMenuItem.Checked = history.Visible;
        }

        #endregion

        #region TimelineWindow
        /// <summary>
        /// Timeline frame moves are forwarded to the preview, which may then raise ChangeFrame back
        /// to fetch the image.
        /// </summary>
        private void timeline_ChangeFrame(object sender, FrameChangeEventArgs e)
        {
            preview.Frame = e.Index;
        }

        /// <summary>
        /// The timeline asks whether a frame is held in the preview's buffer; the answer goes back
        /// through the event argument.
        /// </summary>
        private void timeline_CheckRamRequest(object sender, CheckRamEventArgs e)
        {
            e.Check = preview.CheckBuffer(e.Index);
        }

        private void timeline_TimelineAddOrRemove(object sender, EventArgs e)
        {
            OnTimelineAddOrRemove(e);
        }

        /// <summary>
        /// Lets the user swap a clip's source for another loaded item of the same kind; results go
        /// back through the event argument's Path, Input and Effects.
        /// </summary>
        private void timeline_MediaChange(object sender, MediaChangeEventArgs e)
        {
            IMediaInput[] inputs = item.GetInputs();
            List<string> s = new List<string>();

            MediaType obj = e.Type;
            // Sound requests match only sound items; every other type matches any item that is an
            // image or a movie, e.g. a Movie request also lists still images.
            if (e.Type != MediaType.Sound) obj = MediaType.Image | MediaType.Movie;
            for (int i = 0; i < inputs.Length; i++)
            {
                // A flag test: an input is listed when its media type shares any bit with the
                // wanted mask.
                if ((inputs[i].GetMediaInfo().Type & obj) != MediaType.Empty) s.Add(inputs[i].FileName);
            }

            // Needs at least two matching items; with one or none there is nothing to swap to and
            // an error is shown instead.
            if (s.Count > 1)
            {
                MediaChangeWindow mc = new MediaChangeWindow(s.ToArray());
                if (mc.ShowDialog() == DialogResult.OK)
                {
                    // The chosen file name is matched back to an input by FileName; if none
                    // matches, Input and Effects are left as they were.
                    e.Path = mc.SelectItem;
                    for (int i = 0; i < inputs.Length; i++)
                    {
                        if (e.Path.Equals(inputs[i].FileName))
                        {
                            e.Input = inputs[i];
                            e.Effects = effectPlugins.ToArray();
                            break;
                        }
                    }
                }
                mc.Dispose();
            }
            else
            {
                MessageBox.Show("変更できるアイテムはありません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void timeline_VisibleChanged(object sender, EventArgs e)
        {
            タイムラインTToolStripMenuItem.Checked = timeline.Visible;
        }
        #endregion

        #region PreviewWindow
        /// <summary>
        /// The preview decides whether it needs pixels: with RequireImage the timeline renders the
        /// frame into the preview; otherwise the timeline only moves its position.
        /// </summary>
        private void preview_ChangeFrame(object sender, FrameChangeEventArgs e)
        {
            if (e.RequireImage)
            {
                preview.FrameImage = timeline.GetImage(e.Index, true);
            }
            else timeline.ChangeFrameNoImage(e.Index);
        }

        private void preview_VisibleChanged(object sender, EventArgs e)
        {
            プレビューPToolStripMenuItem.Checked = preview.Visible;
        }

        private void preview_AudioRequest(object sender, AudioRequestEventArgs e)
        {
            // Audio is returned only when the timeline has an audio track; otherwise e.Data is
            // left as it came in.
            if (timeline.CheckAudioTrack())
            {
                e.Data = timeline.GetAudio(e.Index, false);
            }
        }
        #endregion

        #region ItemWindow
        /// <summary>
        /// Removing an item from the item window also removes every timeline use of it.
        /// </summary>
        private void item_ItemRemove(object sender, ItemOperationEventArgs e)
        {
            timeline.RemoveAllItem(e.Item);
        }

        /// <summary>
        /// New items are added to the timeline; when a track is selected, the default transform
        /// effect is attached right away.
        /// </summary>
        private void item_ItemAdd(object sender, ItemOperationEventArgs e)
        {
            timeline.AddItem(e.Item);
            if (timeline.Selected)
            {
                timeline.AddEffect(typeof(Effect.DefaultTransform), true);
            }
        }

        private void item_VisibleChanged(object sender, EventArgs e)
        {
            アイテムIToolStripMenuItem.Checked = item.Visible;
        }
        #endregion

        #endregion

        #region プロジェクト

        /// <summary>
        /// Starts a new project from the project dialog. With one already open, unsaved changes
        /// prompt first, and the current project is torn down only after the dialog returns OK;
        /// from the initial state the menus and windows are enabled instead.
        /// </summary>
        private void 新規プロジェクトNToolStripMenuItem_Click(object sender, EventArgs e)
        {
            #region 新規プロジェクト
            if (openProject)
            {
                #region プロジェクトが開かれている
                // Cancel in the save prompt matches no case, so nothing happens.
                if (Changed)
                {
                    ProjectWindow pw;
                    ProjectSetting ps;
                    switch (MessageBox.Show("プロジェクトを保存しますか?", "確認", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation))
                    {
                        case DialogResult.Yes:
                            // Saved before the dialog opens, so the save is kept even if the user
                            // then cancels the new project.
                            SaveProject();
                            pw = new ProjectWindow("新規プロジェクト", true);
                            if (pw.ShowDialog() == DialogResult.OK)
                            {
                                // Teardown order: Closing state, preview buffer, history,
                                // timeline, then items; the timeline is cleared before the items
                                // it uses.
                                State = PresentState.Closing;
                                preview.ResetBuffer();
                                history.ClearHistory();
                                timeline.ClearTimeline();
                                item.ClearItem();

                                // Removing all subscribers detaches every listener attached to the
                                // old project before the new one is set up.
                                StateChanged = null;
                                TimelineAddOrRemove = null;

                                State = PresentState.Initialize;
                                ps = new ProjectSetting();
                                ps.FrameRate = pw.FrameRate;
                                // Current clock ticks plus this form's hash code give the new
                                // project's code.
                                ps.ProjectCode = DateTime.Now.Ticks + GetHashCode();
                                ps.ProjectName = pw.ProjectName;
                                ps.ProjectPath = pw.Path;
                                ps.ProjectSize = pw.ProjectSize;
                                ps.Renderer = pw.Renderer;
                                ps.Time = pw.Time;
                                // unredo is false, and since SetProject(ProjectSetting) passes
                                // startup true, a new project never asks the timeline to rebuild
                                // tracks.
                                SetProject(ps, false);
                                // The project file goes in the chosen folder under the project
                                // name, e.g. folder D:\p with name demo gives D:\p\demo.nvp.
                                filePath = Path.Combine(pw.Path, pw.ProjectName + ".nvp");
                                // Each new project starts its history with a single base entry.
                                history.AddHistory(HistoryFactory.MakeSingle(null).History);
                                openProject = true;
                                State = PresentState.Ready;
                            }
                            // In the Yes branch the flag is cleared even when the new-project
                            // dialog was cancelled, since the old project has just been saved.
                            Changed = false;
                            break;
                        case DialogResult.No:
                            pw = new ProjectWindow("新規プロジェクト", true);
                            if (pw.ShowDialog() == DialogResult.OK)
                            {
                                State = PresentState.Closing;
                                preview.ResetBuffer();
                                history.ClearHistory();
                                timeline.ClearTimeline();
                                item.ClearItem();

                                StateChanged = null;
                                TimelineAddOrRemove = null;

                                State = PresentState.Initialize;
                                ps = new ProjectSetting();
                                ps.FrameRate = pw.FrameRate;
                                ps.ProjectCode = DateTime.Now.Ticks + GetHashCode();
                                ps.ProjectName = pw.ProjectName;
                                ps.ProjectPath = pw.Path;
                                ps.ProjectSize = pw.ProjectSize;
                                ps.Renderer = pw.Renderer;
                                ps.Time = pw.Time;
                                SetProject(ps, false);
                                filePath = Path.Combine(pw.Path, pw.ProjectName + ".nvp");
                                history.AddHistory(HistoryFactory.MakeSingle(null).History);
                                openProject = true;
                                Changed = false;
                                State = PresentState.Ready;
                            }
                            break;
                    }
                }
                else
                {
                    ProjectWindow pw = new ProjectWindow("新規プロジェクト", true);
                    if (pw.ShowDialog() == DialogResult.OK)
                    {
                        State = PresentState.Closing;
                        preview.ResetBuffer();
                        history.ClearHistory();
                        timeline.ClearTimeline();
                        item.ClearItem();

                        StateChanged = null;
                        TimelineAddOrRemove = null;

                        State = PresentState.Initialize;
                        ProjectSetting ps = new ProjectSetting();
                        ps.FrameRate = pw.FrameRate;
                        ps.ProjectCode = DateTime.Now.Ticks + GetHashCode();
                        ps.ProjectName = pw.ProjectName;
                        ps.ProjectPath = pw.Path;
                        ps.ProjectSize = pw.ProjectSize;
                        ps.Renderer = pw.Renderer;
                        ps.Time = pw.Time;
                        SetProject(ps, false);
                        filePath = Path.Combine(pw.Path, pw.ProjectName + ".nvp");
                        history.AddHistory(HistoryFactory.MakeSingle(null).History);
                        openProject = true;
                        Changed = false;
                        State = PresentState.Ready;
                    }
                }
                #endregion
            }
            else
            {
                #region プロジェクトがデフォルト状態
                // First project of the session: no teardown is needed, but the file menu entries,
                // project settings and child windows that start disabled are enabled.
                ProjectWindow pw = new ProjectWindow("新規プロジェクト", true);
                if (pw.ShowDialog() == DialogResult.OK)
                {
                    プロジェクトの保存SToolStripMenuItem.Enabled = true;
                    別名で保存AToolStripMenuItem.Enabled = true;
                    読み込みIToolStripMenuItem.Enabled = true;
                    書き出しRToolStripMenuItem.Enabled = true;
                    指定範囲を書き出しEToolStripMenuItem.Enabled = true;
                    プロジェクト設定PToolStripMenuItem.Enabled = true;
                    item.Enabled = true;
                    preview.Enabled = true;
                    timeline.Enabled = true;
                    history.Enabled = true;

                    State = PresentState.Initialize;
                    ProjectSetting ps = new ProjectSetting();
                    ps.FrameRate = pw.FrameRate;
                    ps.ProjectCode = DateTime.Now.Ticks + GetHashCode();
                    ps.ProjectName = pw.ProjectName;
                    ps.ProjectPath = pw.Path;
                    ps.ProjectSize = pw.ProjectSize;
                    ps.Renderer = pw.Renderer;
                    ps.Time = pw.Time;
                    SetProject(ps, false);
                    filePath = Path.Combine(pw.Path, pw.ProjectName + ".nvp");
                    history.AddHistory(HistoryFactory.MakeSingle(null).History);
                    openProject = true;
                    State = PresentState.Ready;
                }
                #endregion
            }
            #endregion
        }

        /// <summary>
        /// Opens a .nvp file. When a project is open, unsaved changes prompt first, and the chosen
        /// file is test-loaded into a throwaway ProjectData before anything is torn down, so an
        /// unreadable file leaves the current project intact.
        /// </summary>
        private void プロジェクトを開くOToolStripMenuItem_Click(object sender, EventArgs e)
        {
            #region プロジェクトを開く
            if (openProject)
            {
                #region プロジェクト読み込み済み
                if (Changed)
                {
                    OpenFileDialog ofd;
                    switch (MessageBox.Show("プロジェクトを保存しますか?", "確認", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation))
                    {
                        case DialogResult.Yes:
                            SaveProject();
                            ofd = new OpenFileDialog();
                            ofd.Filter = "プロジェクトファイル(*.nvp)|*.nvp";
                            // Short-circuit order matters: the test load runs only after the
                            // dialog returns OK.
                            if (ofd.ShowDialog() == DialogResult.OK && new ProjectData().Load(ofd.FileName))
                            {
                                State = PresentState.Closing;
                                preview.ResetBuffer();
                                history.ClearHistory();
                                timeline.ClearTimeline();
                                item.ClearItem();

                                StateChanged = null;
                                TimelineAddOrRemove = null;

                                State = PresentState.Initialize;
                                // The file is loaded a second time for real; LoadProject sets
                                // State itself and the Ready set below follows it.
                                LoadProject(ofd.FileName);
                                history.AddHistory(HistoryFactory.MakeSingle(null).History);
                                openProject = true;
                                Changed = false;
                                State = PresentState.Ready;
                            }
                            break;
                        case DialogResult.No:
                            ofd = new OpenFileDialog();
                            ofd.Filter = "プロジェクトファイル(*.nvp)|*.nvp";
                            if (ofd.ShowDialog() == DialogResult.OK && new ProjectData().Load(ofd.FileName))
                            {
                                State = PresentState.Closing;
                                preview.ResetBuffer();
                                history.ClearHistory();
                                timeline.ClearTimeline();
                                item.ClearItem();

                                StateChanged = null;
                                TimelineAddOrRemove = null;

                                State = PresentState.Initialize;
                                LoadProject(ofd.FileName);
                                history.AddHistory(HistoryFactory.MakeSingle(null).History);
                                openProject = true;
                                Changed = false;
                                State = PresentState.Ready;
                            }
                            break;
                    }
                }
                else
                {
                    OpenFileDialog ofd = new OpenFileDialog();
                    ofd.Filter = "プロジェクトファイル(*.nvp)|*.nvp";
                    if (ofd.ShowDialog() == DialogResult.OK && new ProjectData().Load(ofd.FileName))
                    {
                        State = PresentState.Closing;
                        preview.ResetBuffer();
                        history.ClearHistory();
                        timeline.ClearTimeline();
                        item.ClearItem();

                        StateChanged = null;
                        TimelineAddOrRemove = null;

                        State = PresentState.Initialize;
                        LoadProject(ofd.FileName);
                        history.AddHistory(HistoryFactory.MakeSingle(null).History);
                        openProject = true;
                        Changed = false;
                        State = PresentState.Ready;
                    }
                }
                #endregion
            }
            else
            {
                #region プロジェクト初期状態
                // From the initial state there is no test load; the menus and windows are enabled
                // only when LoadProject succeeds.
                OpenFileDialog fd = new OpenFileDialog();
                fd.Filter = "プロジェクトファイル(*.nvp)|*.nvp";
                if (fd.ShowDialog() == DialogResult.OK)
                {
                    if (LoadProject(fd.FileName))
                    {
                        プロジェクトの保存SToolStripMenuItem.Enabled = true;
                        別名で保存AToolStripMenuItem.Enabled = true;
                        読み込みIToolStripMenuItem.Enabled = true;
                        書き出しRToolStripMenuItem.Enabled = true;
                        指定範囲を書き出しEToolStripMenuItem.Enabled = true;
                        プロジェクト設定PToolStripMenuItem.Enabled = true;
                        // State is cycled through Initialize to Ready so subscribers see the
                        // project come up after the windows are enabled.
                        State = PresentState.Initialize;
                        item.Enabled = true;
                        preview.Enabled = true;
                        timeline.Enabled = true;
                        history.Enabled = true;
                        history.AddHistory(HistoryFactory.MakeSingle(null).History);
                        openProject = true;
                        State = PresentState.Ready;
                    }
                }
                #endregion
            }
            #endregion
        }

        /// <summary>
        /// Saves to the current filePath and clears the asterisk; the menu entry is enabled only
        /// once a project exists.
        /// </summary>
        private void プロジェクトの保存SToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveProject();
            Changed = false;
        }


        /// <summary>
        /// Save-as changes filePath and the project name to the chosen file before saving, so the
        /// stored name matches the new file; the project directory field keeps its old value.
        /// </summary>
        private void 別名で保存AToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "プロジェクトファイル(*.nvp)|*.nvp";
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                filePath = sfd.FileName;
                // "C:\out\take2.nvp" gives the project name "take2".
                projectName = Path.GetFileNameWithoutExtension(sfd.FileName);
                SaveProject();
                Changed = false;
                Text = projectName + " - PeldariaVisualEffects";
            }
        }

        #endregion

        #region 入出力

        /// <summary>
        /// One handler serves every load-menu entry: the input Type comes from the clicked item's
        /// Tag, and a throwaway instance supplies the file dialog filter.
        /// </summary>
        private void 読み込みIToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Type t = (Type)((ToolStripMenuItem)sender).Tag;
            IMediaInput input = (IMediaInput)Activator.CreateInstance(t);
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = input.CorrespondingType;
            ofd.Multiselect = true;
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                // The filter instance is discarded; each selected file gets a fresh instance, so
                // one input object holds one file.
                input.Dispose();
                foreach (string item in ofd.FileNames)
                {
                    input = (IMediaInput)Activator.CreateInstance(t);
                    // Files already in the item window are rejected, and each failure shows its
                    // own message while the remaining files are still processed.
                    if (!this.item.Contains(item))
                    {
                        // The input is given this form as host before loading, so it can read
                        // project values while reading the file.
                        input.Initialize(this);
                        if (input.LoadFile(item))
                        {
                            this.item.AddItem(input);
                        }
                        else
                        {
                            MessageBox.Show("読み込みに失敗しました。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            input.Dispose();
                        }
                    }
                    else
                    {
                        MessageBox.Show("すでに開かれています。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        input.Dispose();
                    }
                }
            }
            else input.Dispose();
        }

        /// <summary>
        /// Exports the whole project with the output type from the clicked item's Tag; sound
        /// outputs are refused up front when the timeline has no audio track.
        /// </summary>
        private void 書き出しRToolStripMenuItem_Click(object sender, EventArgs e)
        {
            IMediaOutput output = (IMediaOutput)Activator.CreateInstance((Type)((ToolStripMenuItem)sender).Tag);
            if (output.InputType == MediaType.Sound && !timeline.CheckAudioTrack())
            {
                MessageBox.Show("オーディオがありません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                output.Dispose();
                return;
            }
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = output.CorrespondingType;
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                // Frames 0 through length-1, which SaveMedia treats as the whole project.
                SaveMedia(output, sfd.FileName, 0, length - 1);
            }
            // This handler creates the output and disposes it after SaveMedia, whether or not
            // anything was written.
            output.Dispose();
        }

        /// <summary>
        /// Same as full export, but after the file is chosen a range dialog sized to the project
        /// length supplies the first and last frame.
        /// </summary>
        private void 指定範囲を書き出しEToolStripMenuItem_Click(object sender, EventArgs e)
        {
            IMediaOutput output = (IMediaOutput)Activator.CreateInstance((Type)((ToolStripMenuItem)sender).Tag);
            if (output.InputType == MediaType.Sound && !timeline.CheckAudioTrack())
            {
                MessageBox.Show("オーディオがありません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                output.Dispose();
                return;
            }
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = output.CorrespondingType;
            if (sfd.ShowDialog() == DialogResult.OK)
            {

                OnTheWayRenderSettingWindow options = new OnTheWayRenderSettingWindow(length);
                if (options.ShowDialog() == DialogResult.OK)
                {
                    // A range covering 0 to length-1 is still treated by SaveMedia as a full
                    // export.
                    SaveMedia(output, sfd.FileName, options.Index, options.EndPoint);
                }
                options.Dispose();
            }
            output.Dispose();
        }
        #endregion

        #region 終了

        /// <summary>
        /// Goes through the normal closing path, including the save prompt in Form1_FormClosing.
        /// </summary>
        private void 終了XToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }
        #endregion

        #region コピー,カット,貼り付け

        /// <summary>
        /// Acts only on a timeline selection; the timeline's Cut result goes to the clipboard in
        /// the serializable format.
        /// </summary>
        private void 切り取りCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (timeline.Selected)
            {
                Clipboard.SetData(DataFormats.Serializable, timeline.Cut());
            }
        }

        private void コピーCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (timeline.Selected)
            {
                Clipboard.SetData(DataFormats.Serializable, timeline.Copy());
            }
        }

        /// <summary>
        /// Pastes only clipboard data whose exact type is CopyData; anything else in the
        /// serializable format is ignored.
        /// </summary>
        private void 貼り付けPToolStripMenuItem_Click(object sender, EventArgs e)
        {
            IDataObject data = Clipboard.GetDataObject();
            data.GetFormats();
            object clip = data.GetData(DataFormats.Serializable);
            if (clip != null)
            {
                if (clip.GetType().Equals(typeof(CopyData)))
                {
                    CopyData cd = (CopyData)clip;
                    // The host is set to this form before the timeline pastes, and the current
                    // effect types and inputs are passed so the clip can be rebuilt.
                    cd.Host = this;
                    timeline.Paste(cd, effectPlugins.ToArray(), item.GetInputs());
                }
            }
        }

        /// <summary>
        /// Delete goes to whichever of the timeline or item window is the active MDI child; other
        /// children ignore it.
        /// </summary>
        private void 削除DToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ActiveMdiChild.Equals(timeline)) timeline.Delete();
            else if (ActiveMdiChild.Equals(item)) item.Delete();
        }
        #endregion

        #region Undo,Redo

        /// <summary>
        /// Passes straight to the history window; the resulting change marking happens in
        /// history_DoHistory.
        /// </summary>
        private void やり直しUToolStripMenuItem_Click(object sender, EventArgs e)
        {
            history.Undo();
        }

        private void 元に戻すRToolStripMenuItem_Click(object sender, EventArgs e)
        {
            history.Redo();
        }

        #endregion

        #region プレビュー

        /// <summary>
        /// Playback control is owned by the preview.
        /// </summary>
        private void 再生停止SToolStripMenuItem_Click(object sender, EventArgs e)
        {
            preview.PlayAndStop();
        }

        private void 次のフレームNToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Frame stepping only changes the preview's Frame; the rendering follows through the
            // preview's ChangeFrame event.
            preview.Frame++;
        }

        private void 前のフレームBToolStripMenuItem_Click(object sender, EventArgs e)
        {
            preview.Frame--;
        }

        private void 最初のフレームTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            preview.Frame = 0;
        }

        private void 最後のフレームEToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Last frame index is length-1, e.g. 300 frames end at frame 299.
            preview.Frame = length - 1;
        }
        #endregion

        #region ウインドウ

        /// <summary>
        /// CheckOnClick has already flipped the check mark when Click runs, so the new state is
        /// read straight from it.
        /// </summary>
        private void アイテムIToolStripMenuItem_Click(object sender, EventArgs e)
        {
            item.Visible = アイテムIToolStripMenuItem.Checked;
        }

        private void プレビューPToolStripMenuItem_Click(object sender, EventArgs e)
        {
            preview.Visible = プレビューPToolStripMenuItem.Checked;
        }

        private void タイムラインTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            timeline.Visible = タイムラインTToolStripMenuItem.Checked;
        }

        private void ヒストリーHToolStripMenuItem_Click(object sender, EventArgs e)
        {
            history.Visible = ヒストリーHToolStripMenuItem.Checked;
        }

        /// <summary>
        /// Restores each child window's reference size, then applies the same default grid as
        /// LoadSetting and shows all four windows.
        /// </summary>
        private void ウインドウの初期化IToolStripMenuItem_Click(object sender, EventArgs e)
        {
            item.Size = item.ReferenceSize;
            preview.Size = preview.ReferenceSize;
            timeline.Size = timeline.ReferenceSize;
            history.Size = history.ReferenceSize;

            item.Location = new Point();
            // Positions are computed after the resize so the gaps use the reference sizes.
            preview.Location = new Point(item.Width + 2, 0);
            timeline.Location = new Point(0, preview.Height + 2);
            history.Location = new Point(0, item.Height + 2);

            // Showing the windows raises their VisibleChanged handlers, which re-check the window
            // menu entries.
            item.Visible = preview.Visible = timeline.Visible = history.Visible = true;
        }
        #endregion

        #region 効果

        /// <summary>
        /// Adds the effect whose Type is in the clicked item's Tag to the selected track; with no
        /// selection an error is shown.
        /// </summary>
        private void effectMenu_Click(object sender, EventArgs e)
        {
            if (timeline.Selected)
                timeline.AddEffect((Type)((ToolStripMenuItem)sender).Tag);
            else
                MessageBox.Show("トラックが選択されていません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        #endregion

        #region 設定

        /// <summary>
        /// Edits size, frame rate and time through the project dialog prefilled with the current
        /// values; name and path are shown but not applied, and the change is recorded as one
        /// undoable history entry.
        /// </summary>
        private void プロジェクト設定PToolStripMenuItem_Click(object sender, EventArgs e)
        {
            #region プロジェクト設定
            ProjectWindow pw = new ProjectWindow("プロジェクト設定", false);
            pw.ProjectSize = projectSize;
            pw.FrameRate = rate;
            pw.Time = time;
            pw.ProjectName = projectName;
            pw.Path = projectPath;
            pw.Renderer = renderer;

            if (pw.ShowDialog() == DialogResult.OK)
            {
                // Old values are captured before SetProject overwrites them so the history entry
                // can restore them.
                Size oldSize = projectSize;
                double oldRate = rate;
                int oldTime = time;
                // startup false lets a changed frame rate make the timeline rebuild tracks; the
                // returned track histories are non-empty only in that case.
                IHistory[] trackHistories = SetProject(pw.ProjectSize, pw.FrameRate, pw.Time, projectPath, projectName, false, false);
                // Undo calls SetProject with the old size, rate and time, then undoes the track
                // histories; redo calls SetProject with the new values, captured here after the
                // fields were updated, plus the current path and name.
                history.AddHistory(HistoryFactory.MakeDual(new History.Action<Size, double, int, IHistory[]>((size, frameRate, projectTime, histories) =>
                {
                    // The lambda reads projectPath and projectName when it runs, not when it was
                    // created, so undo keeps whatever path and name are current then.
                    SetProject(size, frameRate, projectTime, projectPath, projectName, false, true);
                    for (int i = 0; i < histories.Length; i++) histories[i].Undo();
                }), new History.Func<Size, double, int, string, string, bool, bool, IHistory[]>(SetProject), new object[] { oldSize, oldRate, oldTime, trackHistories }, new object[] { projectSize, rate, time, projectPath, projectName, false, true }).History);
                // Marked changed directly because this history entry is added here, not through
                // _HistoryRequest.
                Changed = true;
                if (always) preview.Frame = preview.Frame;
            }
            #endregion
        }

        /// <summary>
        /// Shows the options dialog prefilled from the current settings; OK applies them through
        /// the properties, and the settings file is written whether or not OK was pressed.
        /// </summary>
        private void 環境設定EToolStripMenuItem_Click(object sender, EventArgs e)
        {
            #region 環境設定
            OptionWindow ow = new OptionWindow();
            ow.AlwaysRefresh = always;
            ow.Associate = associate;
            ow.ToolStyle = tool;
            ow.WavePlayer = wave;
            ow.MultiThread = multi;

            if (ow.ShowDialog() == DialogResult.OK)
            {
                always = ow.AlwaysRefresh;
                ToolStyle = ow.ToolStyle;
                WavePlayer = ow.WavePlayer;
                multi = ow.MultiThread;
            }
            // The association setting is taken from the dialog even when it was cancelled.
            associate = ow.Associate;

            SaveSetting();
            #endregion
        }

        /// <summary>
        /// Renderer configuration is handled entirely by the timeline window.
        /// </summary>
        private void レンダラの設定RToolStripMenuItem_Click(object sender, EventArgs e)
        {
            timeline.RendererSetting();
        }
        #endregion

        #region ヘルプ

        /// <summary>
        /// Opens the operation guide text file next to the executable when present; otherwise shows
        /// a message.
        /// </summary>
        private void ヘルプHToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            #region ヘルプ
            if (File.Exists(Path.Combine(Application.StartupPath, "操作説明.txt")))
            {
                OpenFile(Path.Combine(Application.StartupPath, "操作説明.txt"));
            }
            else MessageBox.Show("付属の操作説明をご覧下さい。それでもわからない場合は、wikiにて質問して下さい。", "ヘルプ", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            #endregion
        }

        private void エクスプレッションについてEToolStripMenuItem_Click(object sender, EventArgs e)
        {
            #region エクスプレッションについて
            if (File.Exists(Path.Combine(Application.StartupPath, "エクスプレッションについて.txt")))
            {
                OpenFile(Path.Combine(Application.StartupPath, "エクスプレッションについて.txt"));
            }
            else MessageBox.Show("付属のエクスプレッションについてをご覧下さい。それでもわからない場合は、wikiにて質問して下さい。", "ヘルプ", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            #endregion
        }

        /// <summary>
        /// Opens a fixed web address through the same helper as the text files.
        /// </summary>
        private void niVEWikiWToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFile("http://wiki.example/syreMex/");
        }

        /// <summary>
        /// Asks the shell to open the path or address; if that throws Win32Exception, an external
        /// opener process is started with the path in quotes so spaces survive.
        /// </summary>
        private static void OpenFile(string path)
        {
            try { System.Diagnostics.Process.Start(path); }
            catch (System.ComponentModel.Win32Exception) { System.Diagnostics.Process.Start("xdg-open", "\"" + path + "\""); } // Mono は URL やテキストファイルを開けない
        }

        /// <summary>
        /// The about box is shown modally and disposed once it closes.
        /// </summary>
        private void aboutAToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutBox1 ab = new AboutBox1();
            ab.ShowDialog();
            ab.Dispose();
        }
        #endregion
    }
}
