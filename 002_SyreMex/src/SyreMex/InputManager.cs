/*
 * Tracks the media inputs loaded into one project and rebuilds them from saved project data. Load
 * turns saved InputData into real or placeholder inputs, resolving moved files and asking the user
 * when needed. LoadInput then registers each input, or its children, through AddChild before
 * handing CompositionData to the matching CompositionHost objects. AddChild and RemoveChild keep
 * three indexes in step: parents with their children and saved data, open file names per input
 * type, and inputs per source path. GetInput, Contains and the GetInputs family read those
 * indexes, and Dispose releases compositions and inputs and empties every index.
 */
using System;
using System.Collections.Generic;
using syreMex.Data;
using System.IO;
using syreMex.Plugin.Interface;
using System.Windows.Forms;
using syreMex.Plugin.Utils;
using System.Web;
using syreMex.InOut;

namespace syreMex
{
    /// <summary>
    /// 動画入力を管理します。
    /// インスタンスはBaseHostと1対1の関係にあります。
    /// </summary>
    class InputManager : IDisposable
    {
        /// <summary>
        /// Maps each parent medium to its pairs of input and saved child data. An input that is not
        /// an IInputChild is its own parent and is the only entry of its own list. A parent key
        /// lives only while its list has an entry, because RemoveChild drops emptied lists.
        /// </summary>
        Dictionary<IMediaInput, List<KeyValuePair<IMediaInput,InputChildData>>> parentInput;
        /// <summary>
        /// Open file names grouped by the exact runtime type of the parent input, read by Contains.
        /// One name is added whenever AddChild creates a parent key and one occurrence is removed
        /// when that key goes away, so a list can hold a name twice if two parents of one type
        /// share a file.
        /// </summary>
        Dictionary<Type, List<string>> openFile;
        /// <summary>
        /// Inputs grouped by the path string given to AddChild. During LoadInput that string is the
        /// file name written in the saved data, not the resolved path. RefreshPath replaces these
        /// keys with each parent's FileName, and GetInput searches only this index.
        /// </summary>
        Dictionary<string, List<IMediaInput>> inputPath;
        /// <summary>
        /// This same list instance is passed into each CompositionHost built in LoadInput, so those
        /// hosts see the manager's list rather than a copy.
        /// </summary>
        List<CompositionHost> compositions;
        /// <summary>
        /// Host given to every input created here through Initialize; its project settings also
        /// seed each CompositionHost built in LoadInput.
        /// </summary>
        BaseHost ho;
        bool multi;

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="host"><see cref="BaseHost"/>のインスタンス</param>
        public InputManager(BaseHost host)
        {
            // Every index starts empty. The multi-thread flag starts false and is not read from
            // the host here.
            ho = host;
            parentInput = new Dictionary<IMediaInput, List<KeyValuePair<IMediaInput, InputChildData>>>();
            openFile = new Dictionary<Type, List<string>>();
            inputPath = new Dictionary<string, List<IMediaInput>>();
            compositions = new List<CompositionHost>();
        }

        /// <summary>
        /// マルチスレッド処理を行う場合はtrue。
        /// </summary>
        public bool MultiThread
        {
            get { return multi; }
            set
            {
                // The new value is pushed only to compositions already in the list. Compositions
                // built later in LoadInput take ho.MultiThread instead of this field.
                multi = value;
                for (int i = 0; i < compositions.Count; i++)
                {
                    compositions[i].MultiThread = value;
                }
            }
        }

        /// <summary>
        /// ロードしたコンポジションを取得します。
        /// </summary>
        public List<CompositionHost> Compositions
        {
            // Returns the live list, not a copy, so callers that add or remove entries change what
            // this manager saves, resets and disposes.
            get { return compositions; }
        }

        /// <summary>
        /// ロードしたメディアの一覧を取得します。
        /// </summary>
        public Dictionary<IMediaInput, List<KeyValuePair<IMediaInput,InputChildData>>> Parents
        {
            // Returns the live dictionary; editing it directly bypasses the openFile and inputPath
            // indexes that AddChild and RemoveChild keep in step with it.
            get { return parentInput; }
        }

        /// <summary>
        /// プラグインが使用するための情報を取得/設定します。
        /// 自身がプラグインにわたしたインスタンスは使いまわさないでください。(<see cref="BaseHost"/>)
        /// </summary>
        public BaseHost Host
        {
            get { return ho; }
            // The setter only swaps the reference. Inputs and compositions already created are not
            // re-initialised with the new host.
            set { ho = value; }
        }
        
        /// <summary>
        /// 指定されたデータからメディアを復元します。
        /// </summary>
        /// <param name="data"><see cref="InputData"/>配列</param>
        /// <param name="compData">メディアデータを復元後に読み込む<see cref="CompositionData"/>配列</param>
        /// <param name="basePath">復元元プロジェクトのフォルダパス</param>
        public void LoadInput(InputData[] data,CompositionData[] compData,string basePath)
        {
            // Load returns each rebuilt parent input, paired with its file name from the saved
            // data and mapped to the saved child records that belonged to it.
            Dictionary<KeyValuePair<IMediaInput, string>, List<InputChildData>> dif = Load(data, ho, basePath);
            KeyValuePair<IMediaInput, string>[] file = new KeyValuePair<IMediaInput, string>[dif.Count];
            // The keys are copied into an array so the loop can index them.
            dif.Keys.CopyTo(file, 0);
            for (int i = 0; i < file.Length; i++)
            {
                // A saved composition comes back from Load as a bare CompositionInput that only
                // holds a name. It is swapped for a real one once matching CompositionData is
                // found.
                if (file[i].Key is CompositionInput)
                {
                    KeyValuePair<IMediaInput, string> f = file[i];
                    InputChildData parent = null;
                    // The first saved child record, if there is one, becomes the data attached to
                    // the rebuilt composition; any further records are ignored.
                    if (dif[f] != null && dif[f].Count > 0)
                    {
                        parent = dif[f][0];
                    }
                    for (int j = 0; j < compData.Length; j++)
                    {
                        // Both name and code must match. If no CompositionData matches, this
                        // placeholder is neither disposed nor registered.
                        if (f.Key.FileName.Equals(compData[j].Setting.CompositionName) && ((CompositionInput)f.Key).Code.Equals(compData[j].Setting.CompositionCode))
                        {
                            // The placeholder is disposed before its replacement is built. The new
                            // host receives the shared compositions list and this manager.
                            f.Key.Dispose();
                            CompositionHost host = new CompositionHost(ho.ProjectName, ho.ProjectPath, ho.ProjectCode,ho.MultiThread,ho.SnippetElements, compData[j].Setting, compositions,this);
                            // CompositionAdd appends the host to compositions and returns an
                            // initialised CompositionInput, which is then registered under the
                            // saved file name.
                            AddChild(CompositionAdd(host), parent, f.Value);
                            break;
                        }
                    }
                }
                else if (file[i].Key is IMediaInput2)
                {
                    // Container media expose several child inputs, and every saved child record
                    // must be tied to one of them.
                    List<InputChildData> chd = dif[file[i]];
                    // The container itself failed to load, so each saved child becomes an
                    // UnknownChildInput. It carries the container's error and the saved plugin
                    // name, type and code, so the project entry is kept.
                    if (file[i].Key is UnknownInput)
                    {
                        UnknownInput key = (UnknownInput)file[i].Key;
                        for (int j = 0; j < chd.Count; j++)
                        {
                            IMediaInput child = new UnknownChildInput(key.Error, chd[j].PluginName, chd[j].Type, chd[j].InputCode, file[i].Key);
                            child.Initialize(ho);
                            child.LoadFile(file[i].Key.FileName);
                            AddChild(child, chd[j], file[i].Value);
                        }
                    }
                    else
                    {
                        // Live children are matched to saved records by InputCode alone. For
                        // example, saved codes 1 and 3 against live children with codes 1 and 2
                        // give the live child for 1 and a placeholder for 3. Every element of
                        // GetInputs must be an IInputChild, or the cast throws.
                        IMediaInput[] input_ = ((IMediaInput2)file[i].Key).GetInputs();
                        for (int j = 0; j < chd.Count; j++)
                        {
                            bool f = false;
                            for (int k = 0; k < input_.Length; k++)
                            {
                                if (chd[j].InputCode == ((IInputChild)input_[k]).InputCode)
                                {
                                    f = true;
                                    AddChild(input_[k], chd[j], file[i].Value);
                                    break;
                                }
                            }
                            // No live child carried the saved code, so a placeholder marked as a
                            // missing child takes its place under the same parent.
                            if (!f)
                            {
                                IMediaInput input = new UnknownChildInput("Not Child Error", chd[j].PluginName, chd[j].Type, chd[j].InputCode, file[i].Key);
                                input.Initialize(ho); 
                                input.LoadFile(file[i].Key.FileName);
                                AddChild(input, chd[j], file[i].Value);
                            }
                        }
                    }
                }
                else
                {
                    // Plain media carry one record and only the first is used. A null or empty
                    // record list for such an entry makes this indexing throw.
                    AddChild(file[i].Key, dif[file[i]][0], file[i].Value);
                }
            }
            // Compositions are loaded only after every input above has been registered. Each
            // CompositionData is compared with all compositions by name and code. Every match
            // becomes SelectedComposition in turn, so the last match in compData order stays
            // selected.
            List<CompositionHost> com = new List<CompositionHost>();
            for (int i = 0; i < compData.Length; i++)
            {
                for (int j = 0; j < compositions.Count; j++)
                {
                    if (compositions[j].CompositionName.Equals(compData[i].Setting.CompositionName) && compositions[j].CompositionCode.Equals(compData[i].Setting.CompositionCode))
                    {
                        ho.SelectedComposition = compositions[j];
                        compositions[j].LoadComposition(compData[i], basePath);
                        com.Add(compositions[j]);
                    }
                }
            }
        }

        /// <summary>
        /// コンポジションを新規で読み込みます。
        /// </summary>
        /// <param name="comp">新規で読み込むコンポジション</param>
        public IMediaInput CompositionAdd(CompositionHost comp)
        {
            // The host joins compositions before its wrapping input is built. The caller must
            // still pass the returned input to AddChild for it to appear in the indexes.
            compositions.Add(comp);
            CompositionInput input = new CompositionInput(comp);
            input.Initialize(ho);
            return input;
        }

        /// <summary>
        /// 指定されたコンポジションを削除します。
        /// </summary>
        /// <param name="comp">削除するコンポジション</param>
        public void CompositionRemove(CompositionHost comp)
        {
            // Only removes the host from the list. The host is not disposed here, and a
            // CompositionInput wrapping it stays registered until RemoveChild is called for it.
            compositions.Remove(comp);
        }

        /// <summary>
        /// メディアの子供を追加します。
        /// </summary>
        /// <param name="child">子供</param>
        /// <param name="data">追加する際の付加情報</param>
        /// <param name="path">追加元のパス</param>
        public void AddChild(IMediaInput child, InputChildData data, string path)
        {
            // A child input is filed under its Parent, so the children of one file share a single
            // parentInput entry.
            if (child is IInputChild)
            {
                IInputChild c = (IInputChild)child;
                if (parentInput.ContainsKey(c.Parent))
                {
                    parentInput[c.Parent].Add(new KeyValuePair<IMediaInput, InputChildData>(child, data));
                }
                else
                {
                    // This is the first child of this parent: a list is created and the parent's
                    // file name is recorded as open under the parent's runtime type.
                    parentInput.Add(c.Parent, new List<KeyValuePair<IMediaInput, InputChildData>>(new KeyValuePair<IMediaInput, InputChildData>[] { new KeyValuePair<IMediaInput, InputChildData>(child, data) }));
                    if (openFile.ContainsKey(c.Parent.GetType()))
                    {
                        openFile[c.Parent.GetType()].Add(c.Parent.FileName);
                    }
                    else
                    {
                        openFile.Add(c.Parent.GetType(), new List<string>(new string[] { c.Parent.FileName }));
                    }
                }
            }
            else
            {
                // A standalone input acts as its own parent. Dictionary.Add throws
                // ArgumentException if the same input is already registered as a parent.
                parentInput.Add(child, new List<KeyValuePair<IMediaInput, InputChildData>>(new KeyValuePair<IMediaInput, InputChildData>[] { new KeyValuePair<IMediaInput, InputChildData>(child, data) }));
                if (openFile.ContainsKey(child.GetType()))
                {
                    openFile[child.GetType()].Add(child.FileName);
                }
                else
                {
                    openFile.Add(child.GetType(), new List<string>(new string[] { child.FileName }));
                }
            }
            // Children and standalone inputs alike are indexed by path. The same input added twice
            // under one path appears twice in its list.
            if (inputPath.ContainsKey(path))
            {
                inputPath[path].Add(child);
            }
            else
            {
                inputPath.Add(path, new List<IMediaInput>(new IMediaInput[] { child }));
            }
        }

        /// <summary>
        /// メディアの子供を削除します。
        /// </summary>
        /// <param name="child">削除する子供</param>
        public void RemoveChild(IMediaInput child)
        {
            if (child is IInputChild)
            {
                IInputChild c = (IInputChild)child;
                // Indexing throws KeyNotFoundException if the parent was never registered, so only
                // children added through AddChild should be passed here.
                List<KeyValuePair<IMediaInput, InputChildData>> ll = parentInput[c.Parent];
                for (int i = 0; i < ll.Count; i++)
                {
                    // Only the first pair whose key equals the child is removed. The loop stops
                    // right after, so it never goes on through a list it has just changed.
                    if (child.Equals(ll[i].Key))
                    {
                        parentInput[c.Parent].Remove(ll[i]);
                        // Removing the last child drops the parent entry and one occurrence of its
                        // file name, so Contains then reports that file as closed for that type.
                        if (parentInput[c.Parent].Count <= 0)
                        {
                            parentInput.Remove(c.Parent);
                            openFile[c.Parent.GetType()].Remove(c.Parent.FileName);
                        }
                        break;
                    }
                }
            }
            else
            {
                // A standalone input is removed together with its whole list. The openFile lookup
                // throws if no input of this exact type was ever registered.
                parentInput.Remove(child);
                openFile[child.GetType()].Remove(child.FileName);
            }
            // The keys are copied first because the loop can remove entries from inputPath, and a
            // dictionary cannot be changed while its keys are being enumerated.
            string[] paths = new string[inputPath.Count];
            inputPath.Keys.CopyTo(paths, 0);
            for (int i = 0; i < paths.Length; i++)
            {
                List<IMediaInput> inputs = inputPath[paths[i]];
                if (inputs.Contains(child))
                {
                    // A list holding only this input is deleted rather than left empty. For
                    // example, [a] loses its key and [a, b] becomes [b]. If the input appears
                    // twice under one key, only one copy is removed.
                    if (inputs.Count < 2)
                    {
                        inputPath.Remove(paths[i]);
                    }
                    else
                    {
                        inputs.Remove(child);
                    }
                }
            }
        }

        /// <summary>
        /// 指定したプラグインから指定したファイルが開かれているか調べます。
        /// </summary>
        /// <param name="input">プラグインの型</param>
        /// <param name="file">ファイルのパス</param>
        /// <returns>開かれている場合はtrue</returns>
        public bool Contains(Type input, string file)
        {
            // The type is matched exactly as a dictionary key, so a base type or subtype of the
            // registered parent type gives false. The file must equal the parent's FileName string
            // exactly.
            if (openFile.ContainsKey(input))
            {
                if (openFile[input].Contains(file))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// メディアファイルのパスのキャッシュを更新します。
        /// </summary>
        public void RefreshPath()
        {
            // Drops every path given to AddChild and rebuilds the index from parentInput, keying
            // each parent's children by the parent's FileName. Parents that share a FileName end
            // up merged into one list.
            inputPath.Clear();
            IMediaInput[] keys = new IMediaInput[parentInput.Count];
            parentInput.Keys.CopyTo(keys, 0);
            for (int i = 0; i < keys.Length; i++)
            {
                List<KeyValuePair<IMediaInput, InputChildData>> data = parentInput[keys[i]];
                List<IMediaInput> list = new List<IMediaInput>();
                for (int j = 0; j < data.Count; j++)
                {
                    list.Add(data[j].Key);
                }
                if (inputPath.ContainsKey(keys[i].FileName))
                {
                    inputPath[keys[i].FileName].AddRange(list.ToArray());
                }
                else
                {
                    inputPath.Add(keys[i].FileName, list);
                }
            }
        }

        /// <summary>
        /// 指定したパスからメディアを取得します。
        /// </summary>
        /// <param name="plugin">プラグイン名</param>
        /// <param name="pplugin">親プラグイン名</param>
        /// <param name="file">ファイルのパス</param>
        /// <param name="code">メディアコード</param>
        /// <returns>メディア</returns>
        public IMediaInput GetInput(string plugin,string pplugin, string file, long code)
        {
            // Returns null when the path is not indexed or nothing in its list matches.
            if (inputPath.ContainsKey(file))
            {
                List<IMediaInput> list = inputPath[file];
                // A code of zero or more asks for a child input; both its own code and its
                // parent's plugin must match.
                if (code > -1)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        // Placeholders are matched by the plugin names they stored from the saved
                        // data, because their own types are the placeholder classes.
                        if (list[i] is UnknownChildInput && plugin.Equals(list[i].PluginName))
                        {
                            UnknownChildInput input = (UnknownChildInput)list[i];
                            if (input.InputCode == code && pplugin.Equals(input.Parent.PluginName))
                            {
                                return list[i];
                            }
                        }
                        else if(list[i] is IInputChild && plugin.Equals(list[i].GetType().FullName))
                        {
                            IInputChild ch = (IInputChild)list[i];
                            if (ch.InputCode == code && pplugin.Equals(ch.Parent.GetType().FullName))
                            {
                                return list[i];
                            }
                        }
                    }
                }
                else
                {
                    // A negative code asks for a standalone input, and pplugin is not used. The
                    // first entry whose stored plugin name (for placeholders) or full type name
                    // equals plugin wins.
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i] is UnknownInput || list[i] is UnknownChildInput)
                        {
                            if (plugin.Equals(list[i].PluginName))
                            {
                                return list[i];
                            }
                        }
                        if (plugin.Equals(list[i].GetType().FullName))
                        {
                            return list[i];
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// ロードしたメディアの一覧を取得します。
        /// </summary>
        /// <returns>インプット配列</returns>
        public IMediaInput[] GetInputs()
        {
            // Flattens every parent's list into one array. Standalone inputs appear once, as the
            // only entry of their own list; parents of child inputs do not appear themselves.
            List<IMediaInput> i = new List<IMediaInput>();
            IMediaInput[] keys = new IMediaInput[parentInput.Count];
            parentInput.Keys.CopyTo(keys, 0);
            for (int j = 0; j < keys.Length; j++)
            {
                List<KeyValuePair<IMediaInput, InputChildData>> data = parentInput[keys[j]];
                for (int k = 0; k < data.Count; k++)
                {
                    i.Add(data[k].Key);
                }
            }
            return i.ToArray();
        }

        /// <summary>
        /// メディアからロードしたメディアの一覧を取得します。
        /// </summary>
        /// <param name="key">メディア</param>
        /// <returns>インプット配列</returns>
        public IMediaInput[] GetInputs(IMediaInput key)
        {
            // Throws KeyNotFoundException when key is not a registered parent. For a standalone
            // input the result holds only that input.
            List<KeyValuePair<IMediaInput, InputChildData>> data = parentInput[key];
            IMediaInput[] i = new IMediaInput[data.Count];
            for (int j = 0; j < data.Count; j++)
            {
                i[j] = data[j].Key;
            }
            return i;
        }

        /// <summary>
        /// ロードしたメディアの親メディアの一覧を取得します。
        /// </summary>
        /// <returns>親インプット配列</returns>
        public IMediaInput[] GetParents()
        {
            // Only the keys: parents of child inputs and standalone inputs, each once.
            IMediaInput[] inputs = new IMediaInput[parentInput.Count];
            parentInput.Keys.CopyTo(inputs, 0);
            return inputs;
        }

        /// <summary>
        /// ロードしたメディアの一覧を取得します。
        /// </summary>
        /// <returns><see cref="IMediaInput"/>と<see cref="InputChildData"/>のペア配列</returns>
        public KeyValuePair<IMediaInput, InputChildData>[] GetInputAndData()
        {
            // Same content and order as GetInputs(), but each input keeps its saved InputChildData
            // alongside it.
            List<KeyValuePair<IMediaInput, InputChildData>> inputs = new List<KeyValuePair<IMediaInput, InputChildData>>();
            IMediaInput[] keys = new IMediaInput[parentInput.Count];
            parentInput.Keys.CopyTo(keys, 0);
            for (int i = 0; i < keys.Length; i++)
            {
                List<KeyValuePair<IMediaInput, InputChildData>> data = parentInput[keys[i]];
                inputs.AddRange(data);
            }
            return inputs.ToArray();
        }

        /// <summary>
        /// 読み込んだコンポジションをデータ配列に復元します。
        /// </summary>
        /// <returns>コンポジションデータ</returns>
        public CompositionData[] SaveComposition()
        {
            // One CompositionData per loaded composition, in list order. LoadInput later matches
            // them back by name and code, not by position.
            List<CompositionData> cd = new List<CompositionData>();
            for (int i = 0; i < compositions.Count; i++)
            {
                cd.Add(compositions[i].SaveComposition());
            }
            return cd.ToArray();
        }

        /// <summary>
        /// プレビューで表示した画像のキャッシュを削除します。
        /// </summary>
        public void ResetBuffer()
        {
            // Clears the cached preview images held by each composition's timeline.
            for (int i = 0; i < compositions.Count; i++)
            {
                compositions[i].Timeline.ResetBuffer();
            }
        }

        /// <summary>
        /// プロジェクトの保存先のパスを変更します。
        /// </summary>
        /// <param name="name">変更後のプロジェクト名</param>
        /// <param name="path">変更後のパス</param>
        public void ChangeProject(string name, string path)
        {
            // Only compositions are told about the new project name and folder; loaded inputs are
            // not touched here.
            for (int i = 0; i < compositions.Count; i++)
            {
                compositions[i].ChangeProject(name, path);
            }
        }
        

        /// <summary>
        /// 指定されたデータからメディアを復元します。(親、子供のみ)
        /// </summary>
        /// <param name="data">読み込むメディアのデータ配列</param>
        /// <param name="host"><see cref="IHost"/>のインスタンス</param>
        /// <param name="basePath">親データへのパス</param>
        /// <returns><see cref="IMediaInput"/>とファイルパスのペアと対応する<see cref="InputChildData"/>配列</returns>
        Dictionary<KeyValuePair<IMediaInput, string>, List<InputChildData>> Load(InputData[] data, IHost host, string basePath)
        {
            // Types of the input plugins available to the program. A saved entry whose plugin name
            // matches none of them, and is not audio or a composition, produces nothing in the
            // result.
            Type[] dllChk = Program.InputPlugin.ToArray();
            Dictionary<KeyValuePair<IMediaInput, string>, List<InputChildData>> dif = new Dictionary<KeyValuePair<IMediaInput, string>, List<InputChildData>>();

            // Ordering false before true moves every AudioWrapper entry after all other entries.
            // This puts the medium that an audio track comes from into dif before the audio entry
            // is handled. Array.Sort reorders the caller's array in place.
            Array.Sort(data, (x, y) => {
                bool xAudio = x.PluginName.Equals(typeof(AudioWrapper).FullName);
                bool yAudio = y.PluginName.Equals(typeof(AudioWrapper).FullName);
                return xAudio.CompareTo(yAudio);
            });

            for (int i = 0; i < data.Length; i++)
            {
                // Audio is rebuilt from an already loaded input whose FileName or saved file name
                // equals the saved name. If there is none, a File Not Found placeholder is made
                // instead.
                if (data[i].PluginName.Equals(typeof(AudioWrapper).FullName))
                {
                    bool f = false;
                    KeyValuePair<IMediaInput, string>[] keys = new KeyValuePair<IMediaInput, string>[dif.Count];
                    dif.Keys.CopyTo(keys, 0);
                    for (int j = 0; j < keys.Length; j++)
                    {
                        IMediaInput key = keys[j].Key;
                        if (key.FileName.Equals(data[i].Filename) || data[i].Filename.Equals(keys[j].Value))
                        {
                            byte[] audio = key.GetAudio();
                            AudioWrapper input = new AudioWrapper(audio, key);
                            input.Initialize(host);
                            dif.Add(new KeyValuePair<IMediaInput, string>(input, data[i].Filename), data[i].ChildrenData);
                            f = true;
                            break;
                        }
                    }
                    if (!f)
                    {
                        IMediaInput input = new UnknownInput("File Not Found", data[i].PluginName, MediaType.SelfChild);
                        input.Initialize(host);
                        input.LoadFile(data[i].Filename);
                        dif.Add(new KeyValuePair<IMediaInput, string>(input, data[i].Filename), data[i].ChildrenData);
                    }
                }
                else if (data[i].PluginName.Equals(typeof(CompositionInput).FullName))
                {
                    // Only a named shell is created here; LoadInput swaps it for a real
                    // composition.
                    CompositionInput input = new CompositionInput(data[i].Filename);
                    input.Initialize(host);
                    dif.Add(new KeyValuePair<IMediaInput, string>(input, input.FileName), data[i].ChildrenData);
                }
                else
                {
                    for (int j = 0; j < dllChk.Length; j++)
                    {
                        if (dllChk[j].FullName.Equals(data[i].PluginName))
                        {
                            // Color images, null objects, cameras, text and shadow copies are
                            // created directly instead of through Activator. The break after each
                            // case leaves the plugin search loop.
                            if (data[i].PluginName.Equals(typeof(ColorImage).FullName))
                            {
                                // If a ColorImage with the same file name was already loaded, this
                                // entry is dropped along with its child records.
                                bool cont = false;
                                foreach(var kvp in dif.Keys)
                                {
                                    if(kvp.Key is ColorImage && data[i].Filename.Equals(kvp.Key.FileName))
                                    {
                                        cont = true;
                                        break;
                                    }
                                }
                                if(cont)
                                {
                                    break;
                                }
                                IMediaInput input = new ColorImage();
                                input.Initialize(host);
                                if (input.LoadFile(data[i].Filename))
                                {
                                    dif.Add(new KeyValuePair<IMediaInput, string>(input, data[i].Filename), data[i].ChildrenData);
                                    break;
                                }
                                else
                                {
                                    // A failed load is shown to the user, and the input is
                                    // replaced by a placeholder that keeps the saved plugin name
                                    // and file name, so the entry is not lost.
                                    MessageBox.Show("カラーイメージ:" + data[i].Filename + "の読み込みに失敗しました。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    try
                                    {
                                        input.Dispose();
                                    }
                                    catch { }
                                    input = new UnknownInput("Image Load Error", data[i].PluginName);
                                    input.Initialize(host);
                                    input.LoadFile(data[i].Filename);
                                    dif.Add(new KeyValuePair<IMediaInput, string>(input, data[i].Filename), data[i].ChildrenData);
                                    break;
                                }
                            }
                            else if (data[i].PluginName.Equals(typeof(NullObject).FullName))
                            {
                                // Only one NullObject is kept whatever its file name; every later
                                // one is dropped.
                                bool cont = false;
                                foreach (var kvp in dif.Keys)
                                {
                                    if (kvp.Key is NullObject)
                                    {
                                        cont = true;
                                        break;
                                    }
                                }
                                if (cont)
                                {
                                    break;
                                }
                                IMediaInput input = new NullObject();
                                input.Initialize(host);
                                dif.Add(new KeyValuePair<IMediaInput, string>(input, data[i].Filename), data[i].ChildrenData);
                                break;
                            }
                            else if (data[i].PluginName.Equals(typeof(CameraInput).FullName))
                            {
                                // Only one CameraInput is kept whatever its file name; every later
                                // one is dropped.
                                bool cont = false;
                                foreach (var kvp in dif.Keys)
                                {
                                    if (kvp.Key is CameraInput)
                                    {
                                        cont = true;
                                        break;
                                    }
                                }
                                if (cont)
                                {
                                    break;
                                }
                                IMediaInput input = new CameraInput();
                                input.Initialize(host);
                                dif.Add(new KeyValuePair<IMediaInput, string>(input, data[i].Filename), data[i].ChildrenData);
                                break;
                            }
                            else if (data[i].PluginName.Equals(typeof(TextInput).FullName))
                            {
                                // A TextInput with a file name already loaded is dropped, as with
                                // color images.
                                bool cont = false;
                                foreach (var kvp in dif.Keys)
                                {
                                    if (kvp.Key is TextInput && data[i].Filename.Equals(kvp.Key.FileName))
                                    {
                                        cont = true;
                                        break;
                                    }
                                }
                                if (cont)
                                {
                                    break;
                                }
                                IMediaInput input = new TextInput();
                                input.Initialize(host);
                                if (input.LoadFile(data[i].Filename))
                                {
                                    dif.Add(new KeyValuePair<IMediaInput, string>(input, data[i].Filename), data[i].ChildrenData);
                                    break;
                                }
                                else
                                {
                                    MessageBox.Show("テキスト:" + data[i].Filename + "の読み込みに失敗しました。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    try
                                    {
                                        input.Dispose();
                                    }
                                    catch { }
                                    input = new UnknownInput("Image Load Error", data[i].PluginName);
                                    input.Initialize(host);
                                    input.LoadFile(data[i].Filename);
                                    dif.Add(new KeyValuePair<IMediaInput, string>(input, data[i].Filename), data[i].ChildrenData);
                                    break;
                                }
                            }
                            else if (data[i].PluginName.Equals(typeof(ShadowCopyInput).FullName))
                            {
                                // A ShadowCopyInput with a file name already loaded is dropped, as
                                // with color images.
                                bool cont = false;
                                foreach (var kvp in dif.Keys)
                                {
                                    if (kvp.Key is ShadowCopyInput && data[i].Filename.Equals(kvp.Key.FileName))
                                    {
                                        cont = true;
                                        break;
                                    }
                                }
                                if (cont)
                                {
                                    break;
                                }
                                IMediaInput input = new ShadowCopyInput();
                                input.Initialize(host);
                                if (input.LoadFile(data[i].Filename))
                                {
                                    dif.Add(new KeyValuePair<IMediaInput, string>(input, data[i].Filename), data[i].ChildrenData);
                                    break;
                                }
                                else
                                {
                                    MessageBox.Show("シャドウコピー:" + data[i].Filename + "の読み込みに失敗しました。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    try
                                    {
                                        input.Dispose();
                                    }
                                    catch { }
                                    input = new UnknownInput("Image Load Error", data[i].PluginName);
                                    input.Initialize(host);
                                    input.LoadFile(data[i].Filename);
                                    dif.Add(new KeyValuePair<IMediaInput, string>(input, data[i].Filename), data[i].ChildrenData);
                                    break;
                                }
                            }
                            else
                            {
                                // All other plugins are file-backed, and the saved path may be out
                                // of date. The path is resolved in stages before the plugin is
                                // created.
                                string file = data[i].Filename;
                                bool f = false;
                                if (File.Exists(file))
                                {
                                    f = true;
                                }
                                else
                                {
                                    //データ自体にドライブ名が含まれているバージョン
                                    try
                                    {
                                        // Rebases the saved absolute path from the old project
                                        // folder onto the current one. For example, basePath
                                        // C:\old, saved C:\old\media\a.avi and ProjectPath D:\new
                                        // give media\a.avi, then D:\new\media\a.avi. The trailing
                                        // backslash makes each Uri a folder; without it, the last
                                        // folder name would be dropped when resolving against it.
                                        Uri baseFile = new Uri(host.ProjectPath.TrimEnd('\\') + "\\");
                                        Uri projPath = new Uri(basePath.TrimEnd('\\') + "\\");
                                        file = new Uri(baseFile, Uri.UnescapeDataString(projPath.MakeRelativeUri(new Uri(data[i].Filename)).ToString()).Replace('/', '\\')).LocalPath;
                                    }
                                    catch
                                    {
                                        //データ自体に相対パスが含まれているようにみえるバージョン
                                        file = new Uri(new Uri(host.ProjectPath.TrimEnd('\\') + "\\"), data[i].Filename).LocalPath;
                                    }
                                    // Still missing: look for a file with the same name in folders
                                    // used by media already loaded in this call.
                                    if (File.Exists(file))
                                    {
                                        f = true;
                                    }
                                    else
                                    {
                                        //あてずっぽ
                                        string name = Path.GetFileName(data[i].Filename);
                                        // The first pass tries the folders of earlier entries'
                                        // saved paths. The second pass tries the folders of those
                                        // inputs' actual FileName values. In both passes each
                                        // folder is tried as it is and then rebased onto the
                                        // current project folder.
                                        if (dif.Count > 0)
                                        {
                                            KeyValuePair<IMediaInput, string>[] paths = new KeyValuePair<IMediaInput, string>[dif.Count];
                                            dif.Keys.CopyTo(paths, 0);
                                            for (int k = 0; !f && k < paths.Length; k++)
                                            {
                                                file = Path.Combine(Path.GetDirectoryName(paths[k].Value), name);
                                                if (File.Exists(file))
                                                {
                                                    f = true;
                                                    break;
                                                }
                                                else
                                                {
                                                    try
                                                    {
                                                        Uri baseFile = new Uri(host.ProjectPath.TrimEnd('\\') + "\\");
                                                        Uri projPath = new Uri(basePath.TrimEnd('\\') + "\\");
                                                        // A hit here sets f without break, and the loop
                                                        // condition !f ends the search on the next check.
                                                        file = new Uri(baseFile, Uri.UnescapeDataString(projPath.MakeRelativeUri(new Uri(file)).ToString()).Replace('/', '\\')).LocalPath;
                                                        if (File.Exists(file))
                                                        {
                                                            f = true;
                                                        }
                                                    }
                                                    catch
                                                    {

                                                    }
                                                }
                                            }
                                            if (!f)
                                            {
                                                for (int k = 0; !f && k < paths.Length; k++)
                                                {
                                                    file = Path.Combine(Path.GetDirectoryName(paths[k].Key.FileName), name);
                                                    if (File.Exists(file))
                                                    {
                                                        f = true;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        try
                                                        {
                                                            Uri baseFile = new Uri(host.ProjectPath.TrimEnd('\\') + "\\");
                                                            Uri projPath = new Uri(basePath.TrimEnd('\\') + "\\");
                                                            file = new Uri(baseFile, Uri.UnescapeDataString(projPath.MakeRelativeUri(new Uri(file)).ToString()).Replace('/', '\\')).LocalPath;
                                                            if (File.Exists(file))
                                                            {
                                                                f = true;
                                                            }
                                                        }
                                                        catch
                                                        {

                                                        }
                                                    }
                                                }
                                                if (!f)
                                                {
                                                    // As a last resort the user is asked to find the
                                                    // file. The filter accepts only that exact file
                                                    // name, and cancelling leaves f false.
                                                    OpenFileDialog open = new OpenFileDialog();
                                                    open.Title = name + "はどこにありますか";
                                                    open.Filter = name + "|" + name;
                                                    if (open.ShowDialog() == DialogResult.OK)
                                                    {
                                                        file = open.FileName;
                                                        f = File.Exists(file);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // There are no earlier entries to search near, so the
                                            // user is asked straight away.
                                            OpenFileDialog open = new OpenFileDialog();
                                            open.Title = name + "はどこにありますか";
                                            open.Filter = name + "|" + name;
                                            if (open.ShowDialog() == DialogResult.OK)
                                            {
                                                file = open.FileName;
                                                f = File.Exists(file);
                                            }
                                        }
                                    }
                                }
                                if (f)
                                {
                                    // The plugin loads the resolved path, but dif records the file
                                    // name from the saved data. This keeps the later path index
                                    // keyed by the name the project uses.
                                    if (data[i].PluginName.Equals(typeof(ProjectInput).FullName) || data[i].PluginName.Equals(typeof(ProjectInput2).FullName))
                                    {
                                        IMediaInput input = (IMediaInput)Activator.CreateInstance(dllChk[j]);
                                        input.Initialize(host);
                                        if(input.LoadFile(file))
                                        {
                                            dif.Add(new KeyValuePair<IMediaInput, string>(input, data[i].Filename), data[i].ChildrenData);
                                            break;
                                        }
                                        else
                                        {
                                            MessageBox.Show("ファイル:" + Path.GetFileName(file) + "の読み込みに失敗しました。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            try
                                            {
                                                input.Dispose();
                                            }
                                            catch { }
                                            // On failure the placeholder records the saved file
                                            // name, not the resolved one.
                                            input = new UnknownInput(data[i].PluginName);
                                            input.Initialize(host);
                                            input.LoadFile(data[i].Filename);
                                            dif.Add(new KeyValuePair<IMediaInput, string>(input, data[i].Filename), data[i].ChildrenData);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        IMediaInput input = (IMediaInput)Activator.CreateInstance(dllChk[j]);
                                        input.Initialize(host);
                                        if(input.LoadFile(file))
                                        {
                                            dif.Add(new KeyValuePair<IMediaInput, string>(input, data[i].Filename), data[i].ChildrenData);
                                            break;
                                        }
                                        else
                                        {
                                            MessageBox.Show("ファイル:" + Path.GetFileName(file) + "の読み込みに失敗しました。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            try
                                            {
                                                input.Dispose();
                                            }
                                            catch { }
                                            input = new UnknownInput(data[i].PluginName);
                                            input.Initialize(host);
                                            input.LoadFile(data[i].Filename);
                                            dif.Add(new KeyValuePair<IMediaInput, string>(input, data[i].Filename), data[i].ChildrenData);
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // Every stage failed to find the file, so it is reported and
                                    // replaced by a placeholder under the saved name.
                                    MessageBox.Show("ファイル:" + Path.GetFileName(data[i].Filename) + "が見つかりませんでした。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    IMediaInput input = new UnknownInput("File Not Found", data[i].PluginName);
                                    input.Initialize(host);
                                    input.LoadFile(data[i].Filename);
                                    dif.Add(new KeyValuePair<IMediaInput, string>(input, data[i].Filename), data[i].ChildrenData);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return dif;
        }
        #region IDisposable メンバ

        /// <summary>
        /// リソースを破棄します。
        /// </summary>
        public void Dispose()
        {
            // Compositions are disposed first, then each registered child and its parent key.
            // Afterwards all four collections are emptied, so the manager holds no more
            // references.
            for (int i = 0; i < compositions.Count; i++)
            {
                compositions[i].Dispose();
            }
            IMediaInput[] keys = new IMediaInput[parentInput.Count];
            parentInput.Keys.CopyTo(keys, 0);
            for (int j = 0; j < keys.Length; j++)
            {
                List<KeyValuePair<IMediaInput, InputChildData>> data = parentInput[keys[j]];
                for (int i = 0; i < data.Count; i++)
                {
                    data[i].Key.Dispose();
                }
                keys[j].Dispose();
            }
            parentInput.Clear();
            openFile.Clear();
            compositions.Clear();
            inputPath.Clear();
        }
        #endregion
    }
}
