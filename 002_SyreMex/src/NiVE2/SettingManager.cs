/*
 * Keeps the application's preferences in one process-wide SettingManager, which the static
 * constructor creates, and writes the whole object to a file with BinaryFormatter. Loading
 * deserializes a second instance and copies its values into the existing one, so any reference
 * taken from Manager stays current. Fields marked OptionalField let files that lack them still
 * load, and the loader puts defaults in for missing or non-positive backup values. The recent-item
 * lists are kept most-recent-first, capped at ten entries. CompositionPresetSetting holds
 * composition defaults, and ShortcutKeySetting maps command names to key combinations with its own
 * save and load.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

using NiVE2.Utils;
using NiVE2.Utils.Threading;

namespace NiVE2
{
    /// <summary>
    /// Marked serializable because SaveSetting writes this whole object, private fields included.
    /// BinaryFormatter matches fields by name, so renaming or retyping a field stops a saved file
    /// with the old layout from filling it.
    /// </summary>
    [Serializable]
    class SettingManager
    {
        /// <summary>
        /// Readonly and assigned exactly once, in the static constructor, so every caller of
        /// Manager gets this same object.
        /// </summary>
        private static readonly SettingManager manager = null;

        /// <summary>
        /// Used both as the field initializer and as the replacement when a loaded file holds zero
        /// or less.
        /// </summary>
        public static readonly int DefaultAutoBackupInterval = 10;
        public static readonly int DefaultBackupRetentionPeriod = 7;
        /// <summary>
        /// 268435456 is 256 × 1024 × 1024.
        /// </summary>
        public static readonly long DefaultRamPreviewCache = 268435456;
        public static readonly bool DefaultChildOutOfMainWindow = false;
        public static readonly bool DefaultUseWavePlayer = false;
        public static readonly bool DefaultRealTimePreview = true;
        public static readonly bool DefaultShowStartup = true;
        public static readonly bool DefaultEnableExpression = false;
        public static readonly bool DefaultSkipAssemblyCheck = false;
        public static readonly bool DefaultAutoBackup = true;
        /// <summary>
        /// Color.FromArgb with three arguments gives a fully opaque colour. These values seed the
        /// layer colour fields below.
        /// </summary>
        public static readonly Color DefaultLayerVideoColor = Color.FromArgb(103, 125, 224);
        public static readonly Color DefaultLayerAudioColor = Color.FromArgb(179, 199, 179);
        public static readonly Color DefaultLayerImageColor = Color.FromArgb(181, 56, 56);
        public static readonly Color DefaultLayerCameraColor = Color.FromArgb(229, 188, 201);
        public static readonly Color DefaultLayerCompositionColor = Color.FromArgb(168, 150, 119);
        public static readonly Color DefaultLayerSpecialColor = Color.FromArgb(231, 193, 158);

        //并列処理に使うプロセッサの数
        private int processorCount;
        //RAMプレビューの容量
        private long ramPreviewCache = DefaultRamPreviewCache;
        //WavePlayerを使うかどうか
        private bool wave = false;
        //子ウィンドウをメインウィンドウの枠内から出すかどうか
        private bool outWindow = false;

        private bool realtime = true;
        
        /// <summary>
        /// Evaluated when the object is constructed: it is the current user's Personal (Documents)
        /// folder.
        /// </summary>
        private string defOutputDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        //色
        private Color backColor = Color.Black;
        private Color defImageColor = Color.White;
        private Color layerVideo = DefaultLayerVideoColor;
        private Color layerAudio = DefaultLayerAudioColor;
        private Color layerImage = DefaultLayerImageColor;
        private Color layerCamera = DefaultLayerCameraColor;
        private Color layerComposition = DefaultLayerCompositionColor;
        private Color layerSpecial = DefaultLayerSpecialColor;
        //サイズ等
        private Size defColorSize = new Size(512,384);
        //コンポジションのデフォルト設定
        private CompositionPresetSetting defCompSetting = new CompositionPresetSetting();
        //最近開いたファイル
        private List<string> recentProject = new List<string>();
        //最近使ったエフェクトクラス
        private List<string> recentEffect = new List<string>();
        /// <summary>
        /// Deserialization does not run field initializers. When an older file lacks this field, it
        /// comes back null, which is why LoadSetting checks it before copying.
        /// </summary>
        [OptionalField]
        private List<KeyValuePair<string, string>> recentInputFile = new List<KeyValuePair<string,string>>();
        //プリセット設定
        private List<CompositionPresetSetting> presetSetting = new List<CompositionPresetSetting>();
        //ファイルダイアログの情報
        private Dictionary<string, WindowSetting> windowSetting = new Dictionary<string, WindowSetting>();

        /// <summary>
        /// If a saved file lacks this field, it deserializes as false, not true, because the
        /// initializer is skipped.
        /// </summary>
        [OptionalField]
        private bool showStartUp = true;

        [OptionalField]
        private bool enableExpression = false;

        [OptionalField]
        private bool skipAssemblyCheck = false;

        [OptionalField]
        private bool autoBackup = true;

        /// <summary>
        /// A saved file without this field yields 0, which LoadSetting turns into
        /// DefaultAutoBackupInterval.
        /// </summary>
        [OptionalField]
        private int autoBackupInterval = DefaultAutoBackupInterval;

        [OptionalField]
        private int backupRetentionPeriod = DefaultBackupRetentionPeriod;

        /// <summary>
        /// Runs once, before Manager or any other static member is first used, so the instance
        /// exists before anyone reads it.
        /// </summary>
        static SettingManager()
        {
            manager = new SettingManager();
        }

        /// <summary>
        /// Private so that code outside the class cannot create another instance. The composition
        /// defaults here are 30 fps, length 10, sampling 16, shutter angle 180, shutter phase -90
        /// and 512×384. Deserialization does not run this constructor.
        /// </summary>
        private SettingManager()
        {
            defCompSetting.FrameRate = 30;
            defCompSetting.Length = 10;
            defCompSetting.PresetName = "";
            defCompSetting.Renderer = "";
            defCompSetting.Sampling = 16;
            defCompSetting.ShutterAngle = 180;
            defCompSetting.ShutterPhase = -90;
            defCompSetting.Size = new Size(512, 384);
        }

        /// <summary>
        /// インスタンス
        /// </summary>
        public static SettingManager Manager
        {
            get
            {
                return manager;
            }
        }

        /// <summary>
        /// 処理で使うプロセッサの数
        /// </summary>
        public int UseProcessorCount
        {
            get
            {
                return processorCount;
            }
            // Clamps the value to 0..Environment.ProcessorCount, where 0 means use all processors
            // when pushing the value to Parallel.UseProcessorCount. On an 8-processor machine: 12
            // stores 8 and pushes 8, -3 stores 0 and pushes 8, and 4 stores and pushes 4. The
            // getter returns the stored value, so 0 stays 0.
            set
            {
                if (value < 0)
                {
                    processorCount = 0;
                }
                else if (value > Environment.ProcessorCount)
                {
                    processorCount = Environment.ProcessorCount;
                }
                else
                {
                    processorCount = value;
                }
                if (processorCount == 0)
                {
                    Parallel.UseProcessorCount = Environment.ProcessorCount;
                }
                else
                {
                    Parallel.UseProcessorCount = processorCount;
                }
            }
        }

        public int AutoBackupInterval
        {
            get
            {
                return autoBackupInterval;
            }
            // Does no range check. Only LoadSetting replaces values of zero or less.
            set
            {
                autoBackupInterval = value;
            }
        }

        public int BackupRetentionPeriod
        {
            get
            {
                return backupRetentionPeriod;
            }
            set
            {
                backupRetentionPeriod = value;
            }
        }

        /// <summary>
        /// RAMプレビューの容量を取得、設定
        /// </summary>
        public long RamPreviewCache
        {
            get
            {
                return ramPreviewCache;
            }
            set
            {
                ramPreviewCache = value;
            }
        }

        /// <summary>
        /// WavePlayerを使うかどうか
        /// </summary>
        public bool UseWavePlayer
        {
            get
            {
                return wave;
            }
            set
            {
                wave = value;
            }
        }

        /// <summary>
        /// 子ウィンドウをメインウィンドウの枠内から出すかどうか
        /// </summary>
        public bool ChildOutOfMainWindow
        {
            get
            {
                return outWindow;
            }
            set
            {
                outWindow = value;
            }
        }

        /// <summary>
        /// リアルタイムプレビューをするかどうか
        /// </summary>
        public bool RealTimePreview
        {
            get
            {
                return realtime;
            }
            set
            {
                realtime = value;
            }
        }

        /// <summary>
        /// 起動時にスプラッシュウィンドウを使うかどうか
        /// </summary>
        public bool ShowStartUp
        {
            get
            {
                return showStartUp;
            }
            set
            {
                showStartUp = value;
            }
        }

        public bool EnableExpression
        {
            get
            {
                return enableExpression;
            }
            set
            {
                enableExpression = value;
            }
        }

        public bool SkipAssemblyCheck
        {
            get
            {
                return skipAssemblyCheck;
            }
            set
            {
                skipAssemblyCheck = value;
            }
        }

        public bool AutoBackup
        {
            get
            {
                return autoBackup;
            }
            set
            {
                autoBackup = value;
            }
        }

        /// <summary>
        /// デフォルトの出力フォルダを取得、設定
        /// </summary>
        public string DefaultOutputDirectory
        {
            get
            {
                return defOutputDirectory;
            }
            set
            {
                defOutputDirectory = value;
            }
        }

        /// <summary>
        /// レイヤーの背景色を取得、設定
        /// </summary>
        public Color ImageBackColor
        {
            get
            {
                return backColor;
            }
            set
            {
                backColor = value;
            }
        }

        /// <summary>
        /// カラーレイヤーのデフォルト色を取得、設定
        /// </summary>
        public Color DefaultColorImageColor
        {
            get
            {
                return defImageColor;
            }
            set
            {
                defImageColor = value;
            }
        }

        /// <summary>
        /// 映像レイヤーの色を取得、設定
        /// </summary>
        public Color LayerVideoColor
        {
            get
            {
                return layerVideo;
            }
            set
            {
                layerVideo = value;
            }
        }

        /// <summary>
        /// 音声レイヤーの色を取得、設定
        /// </summary>
        public Color LayerAudioColor
        {
            get
            {
                return layerAudio;
            }
            set
            {
                layerAudio = value;
            }
        }

        /// <summary>
        /// 画像レイヤーの色を取得、設定
        /// </summary>
        public Color LayerImageColor
        {
            get
            {
                return layerImage;
            }
            set
            {
                layerImage = value;
            }
        }

        /// <summary>
        /// カメラレイヤーの色を取得、設定
        /// </summary>
        public Color LayerCameraColor
        {
            get
            {
                return layerCamera;
            }
            set
            {
                layerCamera = value;
            }
        }

        /// <summary>
        /// コンポジションレイヤーの色を取得、設定
        /// </summary>
        public Color LayerCompositionColor
        {
            get
            {
                return layerComposition;
            }
            set
            {
                layerComposition = value;
            }
        }

        /// <summary>
        /// 特殊レイヤーの色を取得、設定
        /// </summary>
        public Color LayerSpecialColor
        {
            get
            {
                return layerSpecial;
            }
            set
            {
                layerSpecial = value;
            }
        }

        /// <summary>
        /// カラーレイヤーのデフォルトサイズを取得、設定
        /// </summary>
        public Size DefaultColorImageSize
        {
            get
            {
                return defColorSize;
            }
            set
            {
                defColorSize = value;
            }
        }

        /// <summary>
        /// コンポジションのデフォルト設定を取得、設定
        /// </summary>
        public CompositionPresetSetting DefaultCompositionSetting
        {
            // Returns the stored object itself, so changing its properties through this getter
            // changes the defaults directly.
            get
            {
                return defCompSetting;
            }
            set
            {
                defCompSetting = value;
            }
        }

        /// <summary>
        /// Returns the live list with no setter. Changes made through AddRecentProject keep the
        /// order and the ten-entry cap.
        /// </summary>
        public List<string> RecentProject
        {
            get
            {
                return recentProject;
            }
        }

        public List<string> RecentEffect
        {
            get
            {
                return recentEffect;
            }
        }

        public List<KeyValuePair<string, string>> RecentInputFile
        {
            get
            {
                return recentInputFile;
            }
        }

        public List<CompositionPresetSetting> PresetSetting
        {
            get
            {
                return presetSetting;
            }
        }

        /// <summary>
        /// ウィンドウの情報を取得
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public WindowSetting GetWindowSetting(string name)
        {
            // Returns null for a name that has never been set. A null name makes the Dictionary
            // throw ArgumentNullException.
            if (windowSetting.ContainsKey(name))
            {
                return windowSetting[name];
            }

            return null;
        }

        /// <summary>
        /// ウィンドウの情報を設定
        /// </summary>
        /// <param name="name"></param>
        /// <param name="setting"></param>
        public void SetWindowSetting(string name, WindowSetting setting)
        {
            // Overwrites the setting when the name already exists, otherwise adds it, so each name
            // holds at most one setting.
            if(windowSetting.ContainsKey(name)){
                windowSetting[name] = setting;
            }
            else
            {
                windowSetting.Add(name, setting);
            }
        }

        /// <summary>
        /// 設定を保存
        /// </summary>
        /// <param name="path"></param>
        public void SaveSetting(string path)
        {
            // FileMode.Create truncates an existing file. Only IOException and
            // UnauthorizedAccessException are caught and shown in a message box; any other
            // exception reaches the caller.
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
                {
                    BinaryFormatter b = new BinaryFormatter();
                    // Serializes the whole object graph, including the lists, the window settings
                    // and each CompositionPresetSetting, so every type reachable from here must be
                    // serializable.
                    b.Serialize(fs, this);
                    fs.Flush();
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                System.Windows.Forms.MessageBox.Show("設定の保存に失敗しました\r\n" + ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Reads into a temporary instance and copies its values into this one. Failures from I/O,
        /// deserialization or the cast show a message box and keep the values already in this
        /// object.
        /// </summary>
        public void LoadSetting(string path)
        {
            try
            {
                SettingManager sm = null;
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    BinaryFormatter b = new BinaryFormatter();
                    // Throws InvalidCastException when the file holds some other type; the filter
                    // below catches it.
                    sm = (SettingManager)b.Deserialize(fs);
                }

                this.AutoBackup = sm.AutoBackup;
                this.ChildOutOfMainWindow = sm.ChildOutOfMainWindow;
                this.DefaultColorImageColor = sm.DefaultColorImageColor;
                this.DefaultColorImageSize = sm.DefaultColorImageSize;
                this.DefaultCompositionSetting = sm.DefaultCompositionSetting;
                this.DefaultOutputDirectory = sm.DefaultOutputDirectory;
                this.EnableExpression = sm.EnableExpression;
                this.ImageBackColor = sm.ImageBackColor;
                this.LayerAudioColor = sm.LayerAudioColor;
                this.LayerCameraColor = sm.LayerCameraColor;
                this.LayerCompositionColor = sm.LayerCompositionColor;
                this.LayerImageColor = sm.LayerImageColor;
                this.LayerSpecialColor = sm.LayerSpecialColor;
                this.LayerVideoColor = sm.LayerVideoColor;
                // The list and dictionary fields have no setters, so they are assigned directly,
                // and this object takes over the loaded instances by reference.
                this.presetSetting = sm.presetSetting;
                this.RamPreviewCache = sm.RamPreviewCache;
                this.RealTimePreview = sm.RealTimePreview;
                this.recentEffect = sm.recentEffect;
                this.recentProject = sm.recentProject;
                this.ShowStartUp = sm.ShowStartUp;
                this.SkipAssemblyCheck = sm.SkipAssemblyCheck;
                this.UseWavePlayer = sm.UseWavePlayer;
                // Goes through the property setter, so the value is clamped again to this
                // machine's processor count and Parallel.UseProcessorCount is updated.
                this.UseProcessorCount = sm.UseProcessorCount;
                this.windowSetting = sm.windowSetting;

                // Null only when the saved file lacks this optional field; in that case the
                // current list stays.
                if (sm.recentInputFile != null)
                {
                    this.recentInputFile = sm.recentInputFile;
                }

                // A missing field deserializes as 0 and gives 10, as does any negative value. A
                // stored 5 stays 5.
                if (sm.AutoBackupInterval <= 0)
                {
                    this.AutoBackupInterval = DefaultAutoBackupInterval;
                }
                else
                {
                    this.AutoBackupInterval = sm.AutoBackupInterval;
                }

                // Same rule as the interval: zero or less becomes 7, anything positive is kept.
                if (sm.BackupRetentionPeriod <= 0)
                {
                    this.BackupRetentionPeriod = DefaultBackupRetentionPeriod;
                }
                else
                {
                    this.BackupRetentionPeriod = sm.BackupRetentionPeriod;
                }

            }
            catch (Exception ex) when (ex is IOException || ex is SerializationException || ex is InvalidCastException)
            {
                System.Windows.Forms.MessageBox.Show("設定の読み込みに失敗しました\r\n" + ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// 最近開いたプロジェクトを追加
        /// </summary>
        /// <param name="file"></param>
        public void AddRecentProject(string file)
        {
            // Moves an existing entry to the front instead of adding a duplicate. Matching uses
            // the default string equality, which is case-sensitive. With ten entries, adding a new
            // file makes eleven and the loop drops the oldest. Re-adding an entry already present
            // leaves the count unchanged.
            if (recentProject.Contains(file))
            {
                recentProject.Remove(file);
            }

            recentProject.Insert(0, file);

            while (recentProject.Count > recentMax)
            {
                recentProject.RemoveAt(recentProject.Count - 1);
            }
        }

        /// <summary>
        /// The single cap shared by all three recent lists.
        /// </summary>
        private const int recentMax = 10;

        /// <summary>
        /// Same move-to-front and ten-entry cap as AddRecentProject, applied to effect names.
        /// </summary>
        public void AddRecentEffect(string effect)
        {
            if (recentEffect.Contains(effect))
            {
                recentEffect.Remove(effect);
            }

            recentEffect.Insert(0, effect);

            while (recentEffect.Count > recentMax)
            {
                recentEffect.RemoveAt(recentEffect.Count - 1);
            }
        }

        public void AddRecentInputFile(string file, string plugin)
        {
            // KeyValuePair compares both key and value, so the same file opened with a different
            // plugin is kept as a separate entry.
            KeyValuePair<string, string> kv = new KeyValuePair<string, string>(file, plugin);

            if (recentInputFile.Contains(kv))
            {
                recentInputFile.Remove(kv);
            }

            recentInputFile.Insert(0, kv);

            while (recentInputFile.Count > recentMax)
            {
                recentInputFile.RemoveAt(recentInputFile.Count - 1);
            }
        }
    }

    /// <summary>
    /// Stored inside SettingManager and in its preset list, so it must be serializable too. Numeric
    /// fields default to zero unless set.
    /// </summary>
    [Serializable]
    public class CompositionPresetSetting
    {
        private int sampling;
        public int Sampling
        {
            get
            {
                return sampling;
            }
            set
            {
                sampling = value;
            }
        }

        private double length;
        public double Length
        {
            get
            {
                return length;
            }
            set
            {
                length = value;
            }
        }

        private double frameRate;
        public double FrameRate
        {
            get
            {
                return frameRate;
            }
            set
            {
                frameRate = value;
            }
        }

        private double shutterAngle;
        public double ShutterAngle
        {
            get
            {
                return shutterAngle;
            }
            set
            {
                shutterAngle = value;
            }
        }

        private double shutterPhase;
        public double ShutterPhase
        {
            get
            {
                return shutterPhase;
            }
            set
            {
                shutterPhase = value;
            }
        }

        /// <summary>
        /// Defaults to false when a saved preset lacks this field.
        /// </summary>
        [OptionalField]
        private bool keepFrameRate;
        public bool KeepFrameRate
        {
            get
            {
                return keepFrameRate;
            }
            set
            {
                keepFrameRate = value;
            }
        }

        private string renderer = "";
        public string Renderer
        {
            get
            {
                return renderer;
            }
            set
            {
                renderer = value;
            }
        }

        private string presetName = "";
        public string PresetName
        {
            get
            {
                return presetName;
            }
            set
            {
                presetName = value;
            }
        }

        private Size size;
        public Size Size
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
            }
        }
    }

    /// <summary>
    /// ショートカットキーの設定
    /// </summary>
    [Serializable]
    public class ShortcutKeySetting
    {
        /// <summary>
        /// These display strings are the dictionary keys written to saved files, so changing a
        /// string's text stops an existing saved binding from matching.
        /// </summary>
        public static readonly string NewProject = "新規プロジェクト";
        public static readonly string OpenProject = "プロジェクトを開く";
        public static readonly string SaveProject = "プロジェクトの保存";
        public static readonly string SaveProjectOtherName = "別名でプロジェクトを保存";
        public static readonly string MakeComposition = "コンポジションの作成";
        public static readonly string MakeColorImage = "カラーイメージの作成";
        public static readonly string MakeFolder = "フォルダの作成";
        public static readonly string SaveNowFrame = "現在のフレームの書き出し";
        public static readonly string ExitProgram = "閉じる";
        public static readonly string CutObject = "切り取り";
        public static readonly string CopyObject = "コピー";
        public static readonly string PasteObject = "ペースト";
        public static readonly string DeleteObject = "削除";
        public static readonly string CloneObject = "複製";
        public static readonly string DivideObject = "レイヤーを分割";
        public static readonly string SelectAll = "全て選択";
        public static readonly string RemoveSelectAll = "全て選択の解除";
        public static readonly string Undo = "元に戻す";
        public static readonly string Redo = "やり直し";
        public static readonly string Automation = "オートメーション";
        public static readonly string NextFrame = "次のフレーム";
        public static readonly string PreviousFrame = "前のフレーム";
        public static readonly string GotoFirstFrame = "最初のフレーム";
        public static readonly string GotoLastFrame = "最後のフレーム";
        public static readonly string PlayAndStop = "再生/停止";
        public static readonly string RamPreview = "RAMプレビュー";
        public static readonly string SettingComposition = "コンポジションの設定";
        public static readonly string SettingRenderer = "レンダラの設定";
        public static readonly string SettingEnvironment = "環境設定";
        public static readonly string TrustAssemblyList = "信頼済みアセンブリリストの編集";
        public static readonly string SettingShortcutKey = "ショートカットキーの設定";
        public static readonly string AddText = "テキストレイヤーの追加";
        public static readonly string AddShape = "シェイプレイヤーの追加";
        public static readonly string AddNullObject = "Nullオブジェクトレイヤーの追加";
        public static readonly string AddCamera = "カメラレイヤーの追加";
        public static readonly string AddLight = "ライトレイヤーの追加";

        /// <summary>
        /// A public field keyed by command name. Each value is a Keys combination built by bitwise
        /// OR of a key and modifier flags.
        /// </summary>
        public Dictionary<string, Keys> ShortcutKeys;

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each command constant here must be distinct
        /// and added only once.
        /// </summary>
        public ShortcutKeySetting()
        {
            this.ShortcutKeys = new Dictionary<string, Keys>();

            this.ShortcutKeys.Add(NewProject, Keys.N | Keys.Control);
            this.ShortcutKeys.Add(OpenProject, Keys.O | Keys.Control);
            this.ShortcutKeys.Add(SaveProject, Keys.S | Keys.Control);
            this.ShortcutKeys.Add(SaveProjectOtherName, Keys.S | Keys.Shift | Keys.Control);
            this.ShortcutKeys.Add(MakeComposition, Keys.P | Keys.Control | Keys.Alt);
            this.ShortcutKeys.Add(MakeColorImage, Keys.C | Keys.Control | Keys.Alt);
            this.ShortcutKeys.Add(MakeFolder, Keys.F | Keys.Control | Keys.Alt);
            this.ShortcutKeys.Add(SaveNowFrame, Keys.F | Keys.Control);
            this.ShortcutKeys.Add(ExitProgram, Keys.F4 | Keys.Alt);
            this.ShortcutKeys.Add(CutObject, Keys.X | Keys.Control);
            this.ShortcutKeys.Add(CopyObject, Keys.C | Keys.Control);
            this.ShortcutKeys.Add(PasteObject, Keys.V | Keys.Control);
            this.ShortcutKeys.Add(DeleteObject, Keys.Delete);
            this.ShortcutKeys.Add(CloneObject, Keys.D | Keys.Control);
            this.ShortcutKeys.Add(DivideObject, Keys.D | Keys.Shift | Keys.Control);
            this.ShortcutKeys.Add(SelectAll, Keys.A | Keys.Control);
            this.ShortcutKeys.Add(RemoveSelectAll, Keys.A | Keys.Shift | Keys.Control);
            this.ShortcutKeys.Add(Undo, Keys.Z | Keys.Control);
            this.ShortcutKeys.Add(Redo, Keys.Y | Keys.Control);
            this.ShortcutKeys.Add(Automation, Keys.M | Keys.Control);
            // The Keys values combine bitwise: RButton (0x02) | Space (0x20) is 0x22, which is
            // PageDown, so this entry is Ctrl+PageDown. By the same sum, the next three entries
            // are Ctrl+PageUp (0x21), Ctrl+Home (0x24) and Ctrl+End (0x23).
            this.ShortcutKeys.Add(NextFrame, Keys.RButton | Keys.Space | Keys.Control);
            this.ShortcutKeys.Add(PreviousFrame, Keys.LButton | Keys.Space | Keys.Control);
            this.ShortcutKeys.Add(GotoFirstFrame, Keys.MButton | Keys.Space | Keys.Control);
            this.ShortcutKeys.Add(GotoLastFrame, Keys.LButton | Keys.RButton | Keys.Space | Keys.Control);
            this.ShortcutKeys.Add(PlayAndStop, Keys.Space | Keys.Control);
            this.ShortcutKeys.Add(RamPreview, Keys.NumPad0 | Keys.Control);
            this.ShortcutKeys.Add(SettingComposition, Keys.Q | Keys.Control);
            this.ShortcutKeys.Add(SettingRenderer, Keys.R | Keys.Control);
            this.ShortcutKeys.Add(SettingEnvironment, Keys.E | Keys.Control);
            this.ShortcutKeys.Add(TrustAssemblyList, Keys.T | Keys.Control);
            this.ShortcutKeys.Add(SettingShortcutKey, Keys.K | Keys.Control);
            this.ShortcutKeys.Add(AddText, Keys.T | Keys.Shift | Keys.Control);
            this.ShortcutKeys.Add(AddNullObject, Keys.N | Keys.Shift | Keys.Control);
            this.ShortcutKeys.Add(AddCamera, Keys.C | Keys.Shift | Keys.Control);
            this.ShortcutKeys.Add(AddShape, Keys.L | Keys.Shift | Keys.Control);
            this.ShortcutKeys.Add(AddLight, Keys.P | Keys.Shift | Keys.Control);
        }

        /// <summary>
        /// Unlike SettingManager.SaveSetting, this method catches nothing, so I/O and serialization
        /// errors reach the caller.
        /// </summary>
        public void SaveSetting(string path)
        {
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
            {
                BinaryFormatter b = new BinaryFormatter();
                b.Serialize(fs, this);
            }
        }

        /// <summary>
        /// Any failure, including a missing file, returns a fresh default set without a message.
        /// Deserialization skips the constructor, so entries for commands absent from the saved
        /// file are filled in afterwards.
        /// </summary>
        public static ShortcutKeySetting LoadSetting(string path)
        {
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    BinaryFormatter b = new BinaryFormatter();
                    ShortcutKeySetting skSetting = (ShortcutKeySetting)b.Deserialize(fs);
                    skSetting.InitializeAddedShortcutKey();

                    return skSetting;
                }
            }
            catch
            {
                return new ShortcutKeySetting();
            }
        }

        /// <summary>
        /// Adds the five layer-adding commands with their default keys when a loaded file has no
        /// entry for them.
        /// </summary>
        private void InitializeAddedShortcutKey()
        {
            this.AddCheckValue(AddText, Keys.T | Keys.Shift | Keys.Control);
            this.AddCheckValue(AddNullObject, Keys.N | Keys.Shift | Keys.Control);
            this.AddCheckValue(AddCamera, Keys.C | Keys.Shift | Keys.Control);
            this.AddCheckValue(AddShape, Keys.L | Keys.Shift | Keys.Control);
            this.AddCheckValue(AddLight, Keys.P | Keys.Shift | Keys.Control);
        }

        /// <summary>
        /// Leaves an existing entry untouched. A missing command gets its default combination
        /// unless another command already uses that combination, in which case it gets Keys.None.
        /// For example, if a saved file binds Ctrl+Shift+T elsewhere, AddText ends up with no key.
        /// </summary>
        private void AddCheckValue(string key, Keys code)
        {
            if (!this.ShortcutKeys.ContainsKey(key))
            {
                if (!this.ShortcutKeys.ContainsValue(code))
                {
                    this.ShortcutKeys.Add(key, code);
                }
                else
                {
                    this.ShortcutKeys.Add(key, Keys.None);
                }
            }
        }
    }
}
