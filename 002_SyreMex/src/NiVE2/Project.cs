/*
 * Keeps a static registry of plugin classes found in the plugins folder, keyed by full type name.
 * Each instance holds the state of one project: an input manager, its compositions and the inputs
 * opened while loading. Initialize fills the registry by loading each DLL and creating an instance
 * of each plugin class to read its name; it should run before LoadData, whose input and renderer
 * lookups go through that registry. SaveData turns inputs and compositions into ProjectData.
 * LoadData opens inputs first, then creates all compositions, then restores their layers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using NiVE2.Core;
using NiVE2.Core.Input;
using NiVE2.Data;
using NiVE2.Data.Project;
using NiVE2.Plugin.Interface;
using NiVE2.Utils;

namespace NiVE2
{
    /// <summary>
    /// プロジェクト (読み込んだ入力とコンポジション) と、読み込んだプラグインの一覧
    /// </summary>
    /// <remarks>
    /// プラグインはプログラムと同じ場所 (アプリケーションの基本ディレクトリ) の plugins フォルダにある DLL から読み込み、型の完全名で登録します。
    /// </remarks>
    class Project : IDisposable
    {
        #region プラグイン

        /// <summary>
        /// These static maps are shared by every Project instance and rebuilt by Initialize; keys
        /// are Type.FullName.
        /// </summary>
        private static readonly Dictionary<string, Type> inputPlugin = new Dictionary<string, Type>();
        private static readonly Dictionary<string, Type> outputPlugin = new Dictionary<string, Type>();
        private static readonly Dictionary<string, Type> effectPlugin = new Dictionary<string, Type>();
        private static readonly Dictionary<string, Type> rendererPlugin = new Dictionary<string, Type>();
        /// <summary>
        /// The info maps use the same keys as the type maps; Register writes both entries for each
        /// plugin it accepts.
        /// </summary>
        private static readonly Dictionary<string, PluginInfoData> inputInfo = new Dictionary<string, PluginInfoData>();
        private static readonly Dictionary<string, PluginInfoData> outputInfo = new Dictionary<string, PluginInfoData>();
        private static readonly Dictionary<string, EffectInfoData> effectInfo = new Dictionary<string, EffectInfoData>();
        private static readonly Dictionary<string, RendererInfoData> rendererInfo = new Dictionary<string, RendererInfoData>();
        private static readonly Dictionary<string, Type> obsoletePlugin = new Dictionary<string, Type>();
        /// <summary>
        /// Holds every DLL whose exported types could be listed, even if none of its types became a
        /// plugin; FindAssembly searches this list.
        /// </summary>
        private static readonly List<Assembly> assemblies = new List<Assembly>();

        /// <summary>
        /// 入力プラグインを取得します
        /// </summary>
        public static ReadOnlyDictionary<string, Type> InputPlugin
        {
            // Each call wraps the live dictionary in a new ReadOnlyDictionary instance, so callers
            // cannot add or remove registry entries through it.
            get { return new ReadOnlyDictionary<string, Type>(inputPlugin); }
        }

        /// <summary>
        /// 出力プラグインを取得します
        /// </summary>
        public static ReadOnlyDictionary<string, Type> OutputPlugin
        {
            get { return new ReadOnlyDictionary<string, Type>(outputPlugin); }
        }

        /// <summary>
        /// エフェクトプラグインを取得します
        /// </summary>
        public static ReadOnlyDictionary<string, Type> EffectPlugin
        {
            get { return new ReadOnlyDictionary<string, Type>(effectPlugin); }
        }

        /// <summary>
        /// レンダラプラグインを取得します
        /// </summary>
        public static ReadOnlyDictionary<string, Type> RendererPlugin
        {
            get { return new ReadOnlyDictionary<string, Type>(rendererPlugin); }
        }

        /// <summary>
        /// 入力プラグインの情報を取得します
        /// </summary>
        public static ReadOnlyDictionary<string, PluginInfoData> InputInfo
        {
            get { return new ReadOnlyDictionary<string, PluginInfoData>(inputInfo); }
        }

        /// <summary>
        /// 出力プラグインの情報を取得します
        /// </summary>
        public static ReadOnlyDictionary<string, PluginInfoData> OutputInfo
        {
            get { return new ReadOnlyDictionary<string, PluginInfoData>(outputInfo); }
        }

        /// <summary>
        /// エフェクトプラグインの情報を取得します
        /// </summary>
        public static ReadOnlyDictionary<string, EffectInfoData> EffectInfo
        {
            get { return new ReadOnlyDictionary<string, EffectInfoData>(effectInfo); }
        }

        /// <summary>
        /// レンダラプラグインの情報を取得します
        /// </summary>
        public static ReadOnlyDictionary<string, RendererInfoData> RendererInfo
        {
            get { return new ReadOnlyDictionary<string, RendererInfoData>(rendererInfo); }
        }

        /// <summary>
        /// 使用しないことが推奨されている ([Obsolete] の付いた) プラグインを取得します
        /// </summary>
        public static ReadOnlyDictionary<string, Type> ObsoletePlugin
        {
            get { return new ReadOnlyDictionary<string, Type>(obsoletePlugin); }
        }

        /// <summary>
        /// エクスプレッションを使うかどうかを取得または設定します
        /// </summary>
        public static bool EnableExpression { get; set; }

        /// <summary>
        /// エクスプレッションのアセンブリの確認を省くかどうかを取得または設定します
        /// </summary>
        public static bool SkipAssemblyCheck { get; set; }

        /// <summary>
        /// plugins フォルダの DLL からプラグインを読み込み直します
        /// </summary>
        /// <remarks>
        /// 公開されている抽象でないクラスのうち、入力・出力・エフェクト・レンダラの基本クラスから派生したものを登録します。
        /// 読み込めない DLL と、引数のないコンストラクタで作成できないクラスは読み飛ばします。
        /// </remarks>
        public static void Initialize()
        {
            // All nine maps are cleared so that a repeated call starts from an empty registry; the
            // non-generic IDictionary lets one loop clear maps with different value types.
            foreach (System.Collections.IDictionary dictionary in new System.Collections.IDictionary[] {
                inputPlugin, outputPlugin, effectPlugin, rendererPlugin, inputInfo, outputInfo, effectInfo, rendererInfo, obsoletePlugin })
            {
                dictionary.Clear();
            }
            assemblies.Clear();

            // The folder is resolved against the application's base directory, not the current
            // working directory.
            string directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins");
            if (!Directory.Exists(directory))
            {
                // With no plugins folder, the registry stays empty and only the built-in inputs
                // resolve.
                return;
            }
            foreach (string file in Directory.GetFiles(directory, "*.dll"))
            {
                Type[] types;
                try
                {
                    Assembly assembly = Assembly.LoadFrom(file);
                    types = assembly.GetExportedTypes();
                    // The assembly is recorded only after its exported types are listed, so a DLL
                    // that loads but cannot list its types is skipped and not recorded.
                    assemblies.Add(assembly);
                }
                catch (Exception)
                {
                    continue;
                }
                foreach (Type type in types)
                {
                    if (type.IsClass && !type.IsAbstract)
                    {
                        try
                        {
                            // Any exception from one type, such as a missing parameterless
                            // constructor or a throwing PluginName, is swallowed, so the remaining
                            // types and files still load.
                            Register(type);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// プラグインのクラスを種類ごとに登録します
        /// </summary>
        private static void Register(Type type)
        {
            // The key is the full type name; a later DLL with a class of the same full name
            // overwrites the earlier entry.
            string key = type.FullName;
            // The base types are tested in the order input, output, effect, renderer, and only the
            // first match is registered.
            if (typeof(InputBase).IsAssignableFrom(type))
            {
                // Input and output plugins are created only to read their names and are disposed
                // at once; the registry keeps the Type, not the instance.
                using (InputBase plugin = (InputBase)Activator.CreateInstance(type))
                {
                    inputInfo[key] = new PluginInfoData(plugin.PluginName);
                }
                inputPlugin[key] = type;
            }
            else if (typeof(OutputBase).IsAssignableFrom(type))
            {
                using (OutputBase plugin = (OutputBase)Activator.CreateInstance(type))
                {
                    outputInfo[key] = new PluginInfoData(plugin.PluginName);
                }
                outputPlugin[key] = type;
            }
            else if (typeof(EffectBase).IsAssignableFrom(type))
            {
                EffectBase plugin = (EffectBase)Activator.CreateInstance(type);
                // Effects also record their Category alongside the name.
                effectInfo[key] = new EffectInfoData(plugin.PluginName, plugin.Category);
                effectPlugin[key] = type;
            }
            else if (typeof(RendererBase).IsAssignableFrom(type))
            {
                RendererBase plugin = (RendererBase)Activator.CreateInstance(type);
                rendererInfo[key] = new RendererInfoData(plugin.PluginName);
                rendererPlugin[key] = type;
            }
            else
            {
                // A class with none of the four bases returns here, so obsoletePlugin only ever
                // holds registered plugins.
                return;
            }
            // With inherit set to false, only an Obsolete attribute declared on the class itself
            // counts, not one inherited from a base.
            if (type.IsDefined(typeof(ObsoleteAttribute), false))
            {
                obsoletePlugin[key] = type;
            }
        }

        /// <summary>
        /// 読み込んだプラグインのアセンブリから、指定した名前のものを探します
        /// </summary>
        /// <param name="name">アセンブリの名前</param>
        /// <returns>アセンブリ (ない場合は null)</returns>
        public static Assembly FindAssembly(AssemblyName name)
        {
            // List.Find returns the first matching assembly or null when none matches.
            return assemblies.Find(x => AssemblyName.ReferenceMatchesDefinition(name, x.GetName()));
        }

        /// <summary>
        /// 素材の入力の識別情報を作成します
        /// </summary>
        /// <param name="input">素材</param>
        public static InputData GetInputData(InputChild input)
        {
            InputData data = new InputData();
            data.FileName = input.Parent.FileName;
            UnknownFileInput unknown = input as UnknownFileInput;
            // For an UnknownFileInput, the plugin name it was saved with is kept, so saving an
            // unresolved input again preserves its original plugin name.
            data.PluginName = unknown == null ? input.Parent.GetType().FullName : unknown.PluginTypeName;
            return data;
        }

        /// <summary>
        /// 入力プラグインの型を名前から探します (本体の入力も含みます)
        /// </summary>
        private static Type GetInputType(string pluginName)
        {
            // The two built-in inputs resolve without being registered; any other name resolves
            // only after Initialize has registered it, and an unknown name gives null.
            if (pluginName == typeof(ColorImageInput).FullName)
            {
                return typeof(ColorImageInput);
            }
            if (pluginName == typeof(CompositionInput).FullName)
            {
                return typeof(CompositionInput);
            }
            Type type;
            return inputPlugin.TryGetValue(pluginName, out type) ? type : null;
        }

        #endregion

        /// <summary>
        /// The input manager is owned by this project and disposed in Dispose.
        /// </summary>
        private InputManager input = new InputManager();
        private List<CompositionProperty> compositions = new List<CompositionProperty>();
        /// <summary>
        /// Maps GetKey of each saved InputData to the parent input that LoadData opened for it.
        /// </summary>
        private Dictionary<string, InputBase> loaded = new Dictionary<string, InputBase>();
        /// <summary>
        /// Numbers new compositions; LoadData raises it past the largest loaded ItemCode.
        /// </summary>
        private int nextCompositionCode = 1;

        /// <summary>
        /// 保存されていたファイルが見つからないときに発生します
        /// </summary>
        public event EventHandler<FindFileEventArgs> RequestFindFile;

        /// <summary>
        /// 読み込んだ入力を取得します
        /// </summary>
        public IInputManager Input
        {
            get { return input; }
        }

        #region コンポジション

        /// <summary>
        /// 新しいコンポジションを作成します
        /// </summary>
        /// <param name="renderer">レンダラプラグインの型</param>
        /// <param name="setting">設定</param>
        /// <returns>コンポジションの素材 (<see cref="CompositionInput"/>、入力への登録は呼び出し側で行います)</returns>
        public InputBase AddComposition(Type renderer, CompositionSetting setting)
        {
            // Post-increment gives the first composition code 1 and the next 2; after loading
            // codes 3 and 7, the next new composition gets 8.
            CompositionProperty composition = new CompositionProperty(this, nextCompositionCode++, setting, renderer);
            compositions.Add(composition);
            return composition.Input;
        }

        /// <summary>
        /// 取り除いたコンポジションを戻します
        /// </summary>
        /// <param name="composition">コンポジション</param>
        public void AddComposition(ICompositionProperty composition)
        {
            // The argument must be a CompositionProperty or the cast throws; the Contains check
            // keeps one entry per composition when it is restored more than once.
            if (!compositions.Contains((CompositionProperty)composition))
            {
                compositions.Add((CompositionProperty)composition);
            }
        }

        /// <summary>
        /// コンポジションを取り除きます
        /// </summary>
        /// <param name="composition">コンポジション</param>
        public void RemoveComposition(ICompositionProperty composition)
        {
            // Removing a composition that is not in the list does nothing.
            compositions.Remove((CompositionProperty)composition);
        }

        /// <summary>
        /// コンポジションを取得します
        /// </summary>
        public ICompositionProperty[] GetComposition()
        {
            // ToArray returns a new array, so later list changes do not alter what callers hold.
            return compositions.ToArray();
        }

        #endregion

        #region 入力

        /// <summary>
        /// 保存された識別情報の素材を取得します
        /// </summary>
        /// <remarks>
        /// 読み込めなかった入力の素材は <see cref="UnknownFileInput"/> として作成し、入力に登録します。
        /// </remarks>
        /// <param name="data">入力の識別情報</param>
        /// <param name="childCode">入力の中の素材の番号</param>
        /// <param name="haveVideo">素材が映像を持っていたかどうか</param>
        /// <param name="haveAudio">素材が音声を持っていたかどうか</param>
        /// <param name="isImage">素材が静止画だったかどうか</param>
        public InputChild GetInput(InputData data, int childCode, bool haveVideo, bool haveAudio, bool isImage)
        {
            // The lookup has three steps: the really opened input, then an existing placeholder,
            // then a new placeholder, so the result is never null.
            InputChild child = FindInput(data, childCode);
            if (child == null)
            {
                // An existing placeholder with the same file, plugin name and child code is
                // reused, so every layer that refers to one missing file shares a single
                // UnknownFileInput.
                child = Array.Find(input.GetAllInputChild(), x => x is UnknownFileInput && x.FileName == data.FileName &&
                    ((UnknownFileInput)x).PluginTypeName == data.PluginName && x.ChildCode == childCode);
            }
            if (child == null)
            {
                // haveVideo, haveAudio and isImage are used only when a new placeholder is
                // created; a reused one keeps its own values.
                child = new UnknownFileInput(data, childCode, haveVideo, haveAudio, isImage);
                input.AddInput(child);
            }
            return child;
        }

        /// <summary>
        /// 保存された識別情報の素材を、読み込んだ入力から探します
        /// </summary>
        /// <param name="data">入力の識別情報</param>
        /// <param name="childCode">入力の中の素材の番号</param>
        /// <returns>素材 (ない場合は null)</returns>
        public InputChild FindInput(InputData data, int childCode)
        {
            InputBase parent;
            // Inputs opened by LoadData are found first under their saved key; only otherwise is
            // the input manager searched by file name and resolved type.
            if (!loaded.TryGetValue(GetKey(data), out parent))
            {
                Type type = GetInputType(data.PluginName);
                parent = type == null ? null : input.FindInputBase(data.FileName, type);
            }
            // Returns the child whose ChildCode matches, or null when the parent or the child is
            // missing.
            return parent == null ? null : Array.Find(parent.GetChildInput(), x => x.ChildCode == childCode);
        }

        private static string GetKey(InputData data)
        {
            // Plugin name and file name form one key; plugin "A.Input" and file "clip.avi" give
            // "A.Input|clip.avi", and the same file under another plugin gives a different key.
            return data.PluginName + "|" + data.FileName;
        }

        #endregion

        #region 保存・読み込み

        /// <summary>
        /// プロジェクトの保存データを作成します
        /// </summary>
        /// <param name="directory">プロジェクトファイルを置くフォルダ (ファイルの場所をここからの相対パスでも記録します)</param>
        public ProjectData SaveData(string directory)
        {
            // Layer inputs are added to the manager's list so that inputs used by layers are also
            // recorded.
            List<InputChild> children = new List<InputChild>(input.GetAllInputChild());
            foreach (CompositionProperty composition in compositions)
            {
                foreach (ILayerProperty layer in composition.GetLayerProperty())
                {
                    if (!layer.IsSpecialItem)
                    {
                        children.Add(layer.Input);
                    }
                }
            }

            Dictionary<string, InputData> inputs = new Dictionary<string, InputData>();
            foreach (InputChild child in children)
            {
                if (child is CompositionInput)
                {
                    // Compositions are saved separately through their own SaveData, not as input
                    // entries.
                    continue;
                }
                InputData data = GetInputData(child);
                // RelativeFileName is null when no relative path can be formed, for example with
                // no directory or a non-rooted file name.
                data.RelativeFileName = GetRelativePath(directory, data.FileName);
                // Keying by plugin and file keeps one InputData per file, however many children or
                // layers refer to it.
                inputs[GetKey(data)] = data;
            }

            ProjectData result = new ProjectData();
            result.Inputs = new InputData[inputs.Count];
            inputs.Values.CopyTo(result.Inputs, 0);
            // Compositions are saved in list order.
            result.Compositions = compositions.ConvertAll(x => x.SaveData()).ToArray();
            return result;
        }

        /// <summary>
        /// プロジェクトの保存データを読み込みます
        /// </summary>
        /// <remarks>
        /// ファイルは記録した場所、プロジェクトファイルからの相対パス、<see cref="RequestFindFile"/> で尋ねた場所の順に探します。
        /// </remarks>
        /// <param name="data">保存データ</param>
        /// <param name="directory">プロジェクトファイルのあるフォルダ</param>
        public void LoadData(ProjectData data, string directory)
        {
            foreach (InputData d in data.Inputs)
            {
                Type type = GetInputType(d.PluginName);
                if (type == null)
                {
                    // An input whose plugin is not registered is not opened; layers that refer to
                    // it later become UnknownFileInput placeholders through GetInput.
                    continue;
                }
                // A colour image's FileName is used as saved without any file search; every other
                // input must be located by FindFile, or it is skipped.
                string file = type == typeof(ColorImageInput) ? d.FileName : FindFile(d, directory);
                InputChild[] children = file == null ? null : input.AddInput(file, type);
                if (children != null && children.Length > 0)
                {
                    // The saved key maps to the opened parent even when the file was found at a
                    // relative or user-chosen path, so FindInput still resolves layers that use
                    // the saved name.
                    loaded[GetKey(d)] = children[0].Parent;
                }
            }

            // 入れ子のコンポジションを探せるように、すべて作ってからレイヤーを読み込む
            CompositionProperty[] created = new CompositionProperty[data.Compositions.Length];
            for (int i = 0; i < created.Length; i++)
            {
                CompositionData d = data.Compositions[i];
                Type type;
                // The type stays null when the saved renderer name is not registered, and that
                // null is passed to the composition.
                rendererPlugin.TryGetValue(d.Setting.Renderer, out type);
                created[i] = new CompositionProperty(this, d.ItemCode, d.Setting, type);
                created[i].LoadSetting(d);
                compositions.Add(created[i]);
                input.AddInput(created[i].Input);
                // This keeps codes given by AddComposition from colliding with loaded ones;
                // ItemCodes 2 and 5 leave the next code at 6 or higher.
                nextCompositionCode = Math.Max(nextCompositionCode, d.ItemCode + 1);
            }
            for (int i = 0; i < created.Length; i++)
            {
                // This second pass runs only after every composition exists, so layers that refer
                // to another composition can find it.
                created[i].Restore(data.Compositions[i].Layers, true);
            }
        }

        /// <summary>
        /// 保存された入力のファイルを探します (見つからない場合は null)
        /// </summary>
        private string FindFile(InputData data, string directory)
        {
            // The search order is the saved absolute path, then the saved relative path from the
            // project folder, then a RequestFindFile handler.
            if (File.Exists(data.FileName))
            {
                return data.FileName;
            }
            if (data.RelativeFileName != null && directory != null)
            {
                string relative = Path.GetFullPath(Path.Combine(directory, data.RelativeFileName));
                if (File.Exists(relative))
                {
                    return relative;
                }
            }
            if (RequestFindFile != null)
            {
                // Handlers receive only the file name, and their answer is used only if that file
                // exists on disk.
                FindFileEventArgs e = new FindFileEventArgs(Path.GetFileName(data.FileName));
                RequestFindFile(this, e);
                if (e.FindFile != null && File.Exists(e.FindFile))
                {
                    return e.FindFile;
                }
            }
            return null;
        }

        /// <summary>
        /// フォルダから見たファイルの相対パスを求めます (求められない場合は null)
        /// </summary>
        private static string GetRelativePath(string directory, string fileName)
        {
            // Returns null for an empty directory or a file name that is not rooted; a null file
            // name is treated as empty.
            if (string.IsNullOrEmpty(directory) || !Path.IsPathRooted(fileName ?? ""))
            {
                return null;
            }
            // The trailing separator makes MakeRelativeUri treat the directory as a folder:
            // directory C:\proj and file C:\proj\media\a.avi give media\a.avi, and C:\other\b.avi
            // gives ..\other\b.avi.
            Uri from = new Uri(Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
            Uri to = new Uri(Path.GetFullPath(fileName));
            if (from.Scheme != to.Scheme)
            {
                return null;
            }
            // Unescaping turns URI escapes such as %20 back into characters, and forward slashes
            // become the platform's directory separator.
            return Uri.UnescapeDataString(from.MakeRelativeUri(to).ToString()).Replace('/', Path.DirectorySeparatorChar);
        }

        #endregion

        /// <summary>
        /// 読み込んだ入力をすべて破棄します
        /// </summary>
        public void Dispose()
        {
            // Only this project's state is released; the static plugin registry is unchanged.
            input.Dispose();
            compositions.Clear();
            loaded.Clear();
        }
    }
}
