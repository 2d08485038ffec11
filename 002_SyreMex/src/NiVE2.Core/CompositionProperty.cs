/*
 * Holds one composition and exposes it through ICompositionProperty and IComposition: its setting,
 * a renderer plugin instance with that renderer's setting, an ordered list of layers, and three
 * display switches. Insert, layer removal and sorting all end in Renumber, which sets each layer's
 * Turn to its list index. Adding, pasting and loading layers all go through Insert, and Restore
 * rebuilds parent links only after the whole batch exists. Images come from the renderer, drawn
 * smaller when the resolution rate is below 1 and scaled back up by nearest neighbour. Audio is
 * mixed from the layers into two 16-bit values per sample frame at a fixed rate.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using NiVE2.Core.Input;
using NiVE2.Data.Project;
using NiVE2.Drawing;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Utils;
using NiVE2.Utils;

namespace NiVE2.Core
{
    /// <summary>
    /// コンポジション (<see cref="ICompositionProperty"/> の実装)
    /// </summary>
    /// <remarks>
    /// 画像は設定のレンダラプラグインで描きます。解像度の比率が 1 より小さいときは縮小して描き、コンポジションの大きさに拡大して返します。
    /// </remarks>
    class CompositionProperty : ICompositionProperty, IComposition
    {
        /// <summary>
        /// Fixes the audio mixing rate: each second of requested length is 44100 sample frames, and
        /// each frame holds two 16-bit values.
        /// </summary>
        private const int SampleRate = 44100;

        private Project project;
        private int itemCode;
        private CompositionSetting setting;
        private RendererBase renderer;
        private RendererSetting rendererSetting;
        private CompositionInput input;
        /// <summary>
        /// Index 0 is the first layer that PickLayer tests and the last one passed to the renderer.
        /// </summary>
        private List<LayerProperty> layers = new List<LayerProperty>();
        /// <summary>
        /// Layer codes start at 1, which leaves 0 free; Restore reads a ParentCode of 0 as "no
        /// parent".
        /// </summary>
        private int nextLayerCode = 1;
        private double resolutionRate = 1;
        private CompositionState state = CompositionState.Normal;
        // シャイ・フレームブレンド・モーションブラー
        private bool[] switches = new bool[3];

        /// <summary>
        /// コンポジションを作成します
        /// </summary>
        /// <param name="project">プロジェクト</param>
        /// <param name="itemCode">識別番号</param>
        /// <param name="setting">設定</param>
        /// <param name="renderer">レンダラプラグインの型 (ない場合は null)</param>
        public CompositionProperty(Project project, int itemCode, CompositionSetting setting, Type renderer)
        {
            this.project = project;
            this.itemCode = itemCode;
            this.setting = setting;
            // The input wrapper lets this composition be used as a layer source; CanContain
            // reaches back to this object through its Composition property.
            this.input = new CompositionInput(this);
            CreateRenderer(renderer);
        }

        /// <summary>
        /// アイテムとして使うときの素材を取得します
        /// </summary>
        public CompositionInput Input
        {
            get { return input; }
        }

        /// <summary>
        /// レンダラを作成し、設定を初期値にします
        /// </summary>
        private void CreateRenderer(Type type)
        {
            // A null type leaves both the renderer and its setting null. Otherwise the renderer is
            // created through its parameterless constructor and supplies its own default setting.
            renderer = type == null ? null : (RendererBase)Activator.CreateInstance(type);
            rendererSetting = renderer == null ? null : renderer.CreateSetting();
        }

        #region 設定

        public int ItemCode
        {
            get { return itemCode; }
        }

        public string ItemName
        {
            get { return setting.Name; }
        }

        public CompositionSetting Setting
        {
            get { return setting; }
            set
            {
                // The renderer is rebuilt only when the renderer name changes. A name not found in
                // Project.RendererPlugin leaves no renderer. In either case the previous renderer
                // setting is replaced, with defaults or with null.
                bool change = value.Renderer != setting.Renderer;
                setting = value;
                if (change)
                {
                    CreateRenderer(Project.RendererPlugin.ContainsKey(value.Renderer) ? Project.RendererPlugin[value.Renderer] : null);
                }
            }
        }

        public Size Size
        {
            get { return setting.Size; }
        }

        public double FrameRate
        {
            get { return setting.FrameRate; }
        }

        public double Length
        {
            get { return setting.Length; }
        }

        public double ResolutionRate
        {
            get { return resolutionRate; }
            set { resolutionRate = value; }
        }

        public CompositionState State
        {
            get { return state; }
            set { state = value; }
        }

        public bool EnableShy
        {
            get { return switches[0]; }
            set { switches[0] = value; }
        }

        public bool EnableFrameBlend
        {
            get { return switches[1]; }
            set { switches[1] = value; }
        }

        public bool EnableMotionBlur
        {
            get { return switches[2]; }
            set { switches[2] = value; }
        }

        #endregion

        #region レンダラ

        public LayerSwitch GetSupport()
        {
            // With no renderer, an empty LayerSwitch is returned.
            return renderer == null ? new LayerSwitch() : renderer.GetSupport();
        }

        public RendererSetting GetRendererSetting()
        {
            // The getter and the setter both clone, so an object passed through them is never the
            // stored instance.
            return rendererSetting == null ? null : rendererSetting.Clone();
        }

        public void SetRendererSetting(RendererSetting setting)
        {
            rendererSetting = setting == null ? null : setting.Clone();
        }

        public bool ShowRendererSettingWindow()
        {
            if (renderer == null || rendererSetting == null)
            {
                return false;
            }
            // The window edits a clone, and the stored setting is replaced only when the window
            // returns true, so a cancelled edit leaves it untouched.
            RendererSetting edit = rendererSetting.Clone();
            if (!renderer.ShowSettingWindow(edit))
            {
                return false;
            }
            rendererSetting = edit;
            return true;
        }

        #endregion

        #region レイヤー

        public int Count
        {
            get { return layers.Count; }
        }

        public ILayerProperty[] GetLayerProperty()
        {
            return layers.ToArray();
        }

        public ILayerProperty FindLayer(int code)
        {
            // Returns null when no layer has the given code.
            return layers.Find(x => x.ItemCode == code);
        }

        public IEnumerable<ILayerProperty> FindInput(InputChild input)
        {
            // Compares inputs with == and copies the matches into an array, so later changes to
            // the layer list do not change the result.
            return layers.FindAll(x => x.Input == input).ToArray();
        }

        public ILayerProperty AddLayer(InputChild input, string sourceName)
        {
            // Returns null when the input is a composition that is this one or already contains
            // it, since adding it would nest the composition inside itself.
            if (!CanContain(input))
            {
                return null;
            }
            // A new layer takes the next code and goes to index 0, ahead of every existing layer.
            LayerProperty layer = new LayerProperty(this, nextLayerCode++, input, sourceName);
            Insert(layer, 0);
            return layer;
        }

        public ILayerProperty AddLayer(ILayerProperty layer)
        {
            // The layer is inserted at its own Turn, which Insert clamps to the current list
            // range.
            Insert((LayerProperty)layer, layer.Turn);
            return layer;
        }

        public ILayerProperty[] AddLayerRange(ILayerProperty[] layer)
        {
            // Sorting a copy by Turn means lower positions are inserted first, so each later
            // insert lands at its intended index. For example, turns 2 and 0 go in as 0, then 2.
            // The caller's array is returned in its original order.
            ILayerProperty[] sorted = (ILayerProperty[])layer.Clone();
            Array.Sort(sorted, (x, y) => x.Turn.CompareTo(y.Turn));
            foreach (ILayerProperty l in sorted)
            {
                AddLayer(l);
            }
            return layer;
        }

        public ILayerProperty AddText()
        {
            // GetText is called twice: once for the input and once for its name.
            return AddLayer(project.Input.GetText(), project.Input.GetText().MediaName);
        }

        public ILayerProperty AddShape()
        {
            return AddLayer(project.Input.GetShape(), project.Input.GetShape().MediaName);
        }

        public ILayerProperty AddNullObject()
        {
            return AddSpecial(SpecialItemType.Empty);
        }

        public ILayerProperty AddCamera()
        {
            return AddSpecial(SpecialItemType.Camera);
        }

        public ILayerProperty AddLight()
        {
            return AddSpecial(SpecialItemType.Light);
        }

        private ILayerProperty AddSpecial(SpecialItemType type)
        {
            // Each null object, camera or light gets its own new SpecialInput.
            SpecialInput special = new SpecialInput(type);
            return AddLayer(special, special.MediaName);
        }

        public void RemoveLayer(ILayerProperty layer)
        {
            RemoveLayerRange(new ILayerProperty[] { layer });
        }

        public void RemoveLayerRange(ILayerProperty[] layer)
        {
            foreach (ILayerProperty l in layer)
            {
                // Layers are removed by reference; entries that are not in the list are ignored.
                layers.Remove((LayerProperty)l);
            }
            // Remaining layers whose parent was just removed lose their parent link before the
            // turns are renumbered.
            foreach (LayerProperty l in layers)
            {
                if (Array.IndexOf(layer, l.Parent) > -1)
                {
                    l.Parent = null;
                }
            }
            Renumber();
        }

        public ILayerProperty ChangeInput(ILayerProperty layer, InputChild input, string sourceName)
        {
            if (!CanContain(input))
            {
                return null;
            }
            LayerData data = layer.SaveData();
            // A layer that was never renamed keeps following its source name. A renamed layer
            // keeps its own name.
            if (data.ItemName == data.BaseItemName)
            {
                data.ItemName = sourceName;
            }
            data.BaseItemName = sourceName;
            data.SpecialItemType = input is SpecialInput ? ((SpecialInput)input).Type : SpecialItemType.None;

            // The replacement gets a new code. Its turn and its other values come from the old
            // layer's saved data.
            LayerProperty changed = new LayerProperty(this, nextLayerCode++, input, data, true);
            changed.Parent = layer.Parent;
            // The replacement inherits the old layer's parent and its parent-set time and
            // property.
            changed.SetParentSetTime(layer.ParentMatrixSetTime, layer.ParentProperty);
            foreach (ILayerProperty child in layer.GetChildren())
            {
                // Each child's parent-set time and property are read before its Parent changes,
                // then applied again after the change.
                double setTime = child.ParentMatrixSetTime;
                ReadOnlyDictionary<string, PropertyBase> property = child.ParentProperty;
                child.Parent = changed;
                child.SetParentSetTime(setTime, property);
            }
            // The new layer takes the old layer's index in the list.
            layers[layers.IndexOf((LayerProperty)layer)] = changed;
            return changed;
        }

        public LayerData[] CopyLayer(ILayerProperty[] layer)
        {
            return Array.ConvertAll(layer, x => x.SaveData());
        }

        public LayerData[] CutLayer(ILayerProperty[] layer)
        {
            LayerData[] result = CopyLayer(layer);
            // The data is saved before removal, so the copies still carry the turns and parent
            // codes the layers had.
            RemoveLayerRange(layer);
            return result;
        }

        public ILayerProperty[] PasteLayer(LayerData[] data)
        {
            // Pasting never reuses saved codes, and it looks up media with FindInput instead of
            // creating placeholders.
            return Restore(data, false);
        }

        /// <summary>
        /// 保存データからレイヤーを作成し、並び順に挿入して親レイヤーを結び直します
        /// </summary>
        /// <param name="data">保存データ</param>
        /// <param name="load">プロジェクトの読み込みかどうか (識別番号をそのまま使い、見つからない素材は <see cref="UnknownFileInput"/> にします)</param>
        /// <returns>作成したレイヤー</returns>
        public ILayerProperty[] Restore(LayerData[] data, bool load)
        {
            // Sorting a clone by Turn leaves the caller's array in its order and inserts lower
            // turns first, so each one lands at its own position.
            LayerData[] sorted = (LayerData[])data.Clone();
            Array.Sort(sorted, (x, y) => x.Turn.CompareTo(y.Turn));

            List<LayerProperty> result = new List<LayerProperty>();
            Dictionary<int, LayerProperty> created = new Dictionary<int, LayerProperty>();
            foreach (LayerData d in sorted)
            {
                InputChild child = GetInput(d, load);
                // Entries whose input cannot be found, or that would nest this composition in
                // itself, are skipped and produce no layer.
                if (child == null || !CanContain(child))
                {
                    continue;
                }
                // Loading keeps the saved codes; pasting takes fresh ones. Either way,
                // nextLayerCode moves past the code used: loading codes 3, 7 and 5 from a start of
                // 1 leaves it at 8.
                int code = load ? d.ItemCode : nextLayerCode;
                nextLayerCode = Math.Max(nextLayerCode, code + 1);
                LayerProperty layer = new LayerProperty(this, code, child, d, load);
                Insert(layer, d.Turn);
                // The map is keyed by the saved code, so the parent codes in the data can be
                // resolved to the new layers in the second pass.
                created[d.ItemCode] = layer;
                result.Add(layer);
            }

            foreach (LayerData d in sorted)
            {
                LayerProperty layer;
                // Parent links are set only once every layer in the batch exists, because a parent
                // can come later in turn order than its child.
                if (d.ParentCode == 0 || !created.TryGetValue(d.ItemCode, out layer))
                {
                    continue;
                }
                LayerProperty parent;
                // A parent that was not restored in this batch is looked up among the existing
                // layers, but only when the data came from this same composition. Data from
                // another composition never links to a layer already here.
                if (!created.TryGetValue(d.ParentCode, out parent) && d.CompositionCode == itemCode)
                {
                    parent = (LayerProperty)FindLayer(d.ParentCode);
                }
                // The link is made only when CheckParent accepts this child.
                if (parent != null && parent.CheckParent(layer))
                {
                    layer.SetParent(parent, d.ParentMatrixSetTime, d.ParentProperty);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// 保存データの素材をプロジェクトから探します
        /// </summary>
        private InputChild GetInput(LayerData data, bool load)
        {
            // When loading, ordinary media comes from project.GetInput, which is given the saved
            // media flags; when pasting, it comes from FindInput. Text and shape layers use the
            // project's shared inputs, and other special kinds get a new SpecialInput.
            switch (data.SpecialItemType)
            {
                case SpecialItemType.None:
                    return load ? project.GetInput(data.Input, data.ChildCode, data.HaveVideo, data.HaveAudio, data.IsImage)
                        : project.FindInput(data.Input, data.ChildCode);
                case SpecialItemType.Text:
                    return project.Input.GetText();
                case SpecialItemType.Shape:
                    return project.Input.GetShape();
                default:
                    return new SpecialInput(data.SpecialItemType);
            }
        }

        public void TurnChange(ILayerProperty layer, int turn)
        {
            // Because the layer is removed first, turn is read as an index into the list without
            // it; Insert then clamps it and renumbers.
            layers.Remove((LayerProperty)layer);
            Insert((LayerProperty)layer, turn);
        }

        public void SortLayer()
        {
            // 並び順が同じものは今の順を保つ
            List<LayerProperty> current = new List<LayerProperty>(layers);
            // List.Sort is not stable, so a tie on Turn falls back to the index in the copy taken
            // before sorting.
            layers.Sort((x, y) =>
            {
                int c = x.Turn.CompareTo(y.Turn);
                return c != 0 ? c : current.IndexOf(x).CompareTo(current.IndexOf(y));
            });
            Renumber();
        }

        /// <summary>
        /// レイヤーを指定した並び順に挿入し、並び順を連番にします
        /// </summary>
        private void Insert(LayerProperty layer, int turn)
        {
            // Clamps turn to the range 0..Count: with three layers, a turn of 10 appends at index
            // 3 and a turn of -2 inserts at 0.
            layers.Insert(Math.Max(Math.Min(turn, layers.Count), 0), layer);
            Renumber();
        }

        private void Renumber()
        {
            for (int i = 0; i < layers.Count; i++)
            {
                // Afterwards each layer's Turn equals its index, starting from 0.
                layers[i].Turn = i;
            }
        }

        /// <summary>
        /// 素材をこのコンポジションのレイヤーにできるかどうか (自分自身を含むコンポジションでないか) を取得します
        /// </summary>
        /// <param name="input">素材</param>
        public bool CanContain(InputChild input)
        {
            CompositionInput nested = input as CompositionInput;
            // An input that is not a composition is always accepted. A composition input is
            // refused when it is this composition or contains it at any depth.
            return nested == null || !((CompositionProperty)nested.Composition).Contains(this);
        }

        /// <summary>
        /// このコンポジションが指定したコンポジション自身か、それをレイヤーとして (入れ子で) 含むかどうかを取得します
        /// </summary>
        private bool Contains(CompositionProperty composition)
        {
            if (composition == this)
            {
                return true;
            }
            // Recurses into every layer whose input is a composition and returns true at the first
            // match.
            foreach (LayerProperty layer in layers)
            {
                CompositionInput nested = layer.Input as CompositionInput;
                if (nested != null && ((CompositionProperty)nested.Composition).Contains(composition))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region 描画

        public ILayerProperty GetActiveCamera(double time)
        {
            // The first camera in list order that has video enabled and is active at the given
            // time is chosen.
            return layers.Find(x => x.SpecialItemType == SpecialItemType.Camera && x.EnableVideo && x.IsActive(time));
        }

        ILayer IComposition.GetActiveCamera(double time)
        {
            return (ILayer)GetActiveCamera(time);
        }

        public Matrix4D GetCameraMatrix(double time)
        {
            LayerProperty camera = (LayerProperty)GetActiveCamera(time);
            if (camera != null)
            {
                return camera.GetViewMatrix(time);
            }
            // 既定のカメラは画面の中心を幅と同じ距離から見る
            Vertex center = new Vertex(Size.Width / 2F, Size.Height / 2F, 0);
            // For a 640×480 composition, the eye is at (320, 240, -640), looking at (320, 240, 0)
            // with up along +Y.
            return Matrix4D.View(new Vertex(center.X, center.Y, -Size.Width), center, new Vertex(0, 1, 0));
        }

        public ILayerProperty PickLayer(float x, float y, double time)
        {
            // Tests layers from index 0 upward and returns the first visible layer that is hit, or
            // null.
            return layers.Find(l => IsVisible(l, time) && l.HitTest(x, y, time));
        }

        /// <summary>
        /// レイヤーの映像がその時間に描画されるかどうか
        /// </summary>
        private static bool IsVisible(LayerProperty layer, double time)
        {
            // Text and shape layers count as drawable even when they report neither video nor a
            // still image.
            return layer.EnableVideo && (layer.HaveVideo || layer.IsImage ||
                layer.SpecialItemType == SpecialItemType.Text || layer.SpecialItemType == SpecialItemType.Shape) && layer.IsActive(time);
        }

        public NBitmap RenderingImage(double time)
        {
            // The Rendering state always draws at full size; every other state uses
            // resolutionRate.
            double rate = state == CompositionState.Rendering ? 1 : resolutionRate;
            Size size = Size;
            // At rate 0.5, a 641×480 composition gets a 321×240 image. Math.Max keeps the image at
            // least 1×1 for very small rates.
            NBitmap image = new NBitmap(Math.Max((int)Math.Ceiling(size.Width * rate), 1), Math.Max((int)Math.Ceiling(size.Height * rate), 1));
            // With no renderer, the image is returned blank at whatever size was created.
            if (renderer != null)
            {
                List<ILayer> visible = new List<ILayer>();
                // Visible layers are collected from the last index back to 0, so the renderer
                // receives them in reverse list order.
                for (int i = layers.Count - 1; i > -1; i--)
                {
                    if (IsVisible(layers[i], time))
                    {
                        visible.Add(layers[i]);
                    }
                }
                renderer.Rendering(image, this, visible.ToArray(), time, rendererSetting);
            }
            // An image already at full size is returned as is.
            if (image.Width == size.Width && image.Height == size.Height)
            {
                return image;
            }

            // 縮小して描いた画像を最近傍で拡大する
            NBitmap result = new NBitmap(size.Width, size.Height);
            byte[] src = image.GetData();
            byte[] dst = result.GetData();
            for (int y = 0; y < size.Height; y++)
            {
                // Each target row y reads source row y·h/H. Scaling 240 rows up to 480, row 479
                // reads row 239.
                int sy = Math.Min(y * image.Height / size.Height, image.Height - 1);
                for (int x = 0; x < size.Width; x++)
                {
                    int sx = Math.Min(x * image.Width / size.Width, image.Width - 1);
                    // Each pixel is 4 bytes and is copied as one block.
                    Buffer.BlockCopy(src, (sy * image.Width + sx) * 4, dst, (y * size.Width + x) * 4, 4);
                }
            }
            // The reduced image is disposed once its pixels have been copied.
            image.Dispose();
            return result;
        }

        public NBitmap RenderingBoundingBox(NBitmap image, ILayerProperty layer, double time, Color color)
        {
            PointF[] corners = ((LayerProperty)layer).GetCorners(time);
            // Corners are in composition coordinates and are scaled to the image, which may be
            // smaller at a reduced resolution rate.
            float sx = (float)image.Width / Size.Width;
            float sy = (float)image.Height / Size.Height;
            for (int i = 0; i < corners.Length; i++)
            {
                PointF a = corners[i];
                // The modulo joins the last corner back to the first, which closes the outline.
                PointF b = corners[(i + 1) % corners.Length];
                DrawLine(image, a.X * sx, a.Y * sy, b.X * sx, b.Y * sy, color);
            }
            return image;
        }

        /// <summary>
        /// 画像に 1 画素幅の線を描きます
        /// </summary>
        private static void DrawLine(NBitmap image, float x0, float y0, float x1, float y1, Color color)
        {
            byte[] data = image.GetData();
            // Takes one step per pixel along the longer axis. From (0,0) to (3,1) this is 3 steps,
            // plotting (0,0), (1,0), (2,1) and (3,1); identical ends plot a single point.
            int steps = (int)Math.Ceiling(Math.Max(Math.Abs(x1 - x0), Math.Abs(y1 - y0)));
            for (int i = 0; i <= steps; i++)
            {
                float t = steps == 0 ? 0 : (float)i / steps;
                int x = (int)Math.Round(x0 + (x1 - x0) * t);
                int y = (int)Math.Round(y0 + (y1 - y0) * t);
                // Points that fall outside the image are skipped one by one.
                if (x >= 0 && y >= 0 && x < image.Width && y < image.Height)
                {
                    int p = (y * image.Width + x) * 4;
                    // Bytes are written in B, G, R, A order, matching the 4-byte pixel layout.
                    data[p] = color.B;
                    data[p + 1] = color.G;
                    data[p + 2] = color.R;
                    data[p + 3] = color.A;
                }
            }
        }

        public bool CheckAudio()
        {
            return layers.Exists(x => x.HaveAudio && x.EnableAudio);
        }

        public byte[] RenderingAudio(double time, double length)
        {
            // Half a second gives 22050 sample frames, 44100 mix entries and 88200 output bytes.
            int samples = (int)Math.Round(length * SampleRate);
            // Sums are kept in ints, so several layers can add up beyond the 16-bit range until
            // the final clamp.
            int[] mix = new int[samples * 2];
            foreach (LayerProperty layer in layers)
            {
                if (!layer.HaveAudio || !layer.EnableAudio)
                {
                    continue;
                }
                // A layer contributes only where its in-to-out span, shifted by Position, overlaps
                // the requested window.
                double start = Math.Max(time, layer.Position + layer.InPoint);
                double end = Math.Min(time + length, layer.Position + layer.OutPoint);
                // A request for 1.0 s starting at time 1.0, from a layer whose span runs from 1.5
                // to beyond 2.0, gives an offset of 22050 and a count of 22050.
                int offset = (int)Math.Round((start - time) * SampleRate);
                // The count is also capped at the frames left after offset, so rounding cannot
                // write past the mix buffer.
                int count = Math.Min((int)Math.Round((end - start) * SampleRate), samples - offset);
                // No overlap gives a zero or negative count, and the layer is skipped.
                if (count <= 0)
                {
                    continue;
                }
                byte[] audio = layer.GetAudio(start, count);
                if (audio == null)
                {
                    continue;
                }
                for (int i = 0; i < count * 2; i++)
                {
                    // Reads count·2 16-bit values from the layer's bytes and adds each one into
                    // the matching mix slot.
                    mix[offset * 2 + i] += BitConverter.ToInt16(audio, i * 2);
                }
            }

            byte[] result = new byte[samples * 4];
            for (int i = 0; i < mix.Length; i++)
            {
                // Each sum is clamped to the short range and then written low byte first.
                short value = (short)Math.Max(Math.Min(mix[i], short.MaxValue), short.MinValue);
                result[i * 2] = (byte)value;
                result[i * 2 + 1] = (byte)(value >> 8);
            }
            return result;
        }

        #endregion

        /// <summary>
        /// 保存データを作成します
        /// </summary>
        public CompositionData SaveData()
        {
            CompositionData data = new CompositionData();
            data.ItemCode = itemCode;
            // The setting and the switches are cloned, so the saved data does not change along
            // with this composition.
            data.Setting = (CompositionSetting)setting.Clone();
            data.RendererSetting = GetRendererSetting();
            data.ResolutionRate = resolutionRate;
            data.Switches = (bool[])switches.Clone();
            // Layers are saved in list order through CopyLayer.
            data.Layers = CopyLayer(GetLayerProperty());
            return data;
        }

        /// <summary>
        /// 保存データの設定を読み込みます (レイヤーは <see cref="Restore"/> で読み込みます)
        /// </summary>
        /// <param name="data">保存データ</param>
        public void LoadSetting(CompositionData data)
        {
            // When the data has no renderer setting, the current one is kept.
            if (data.RendererSetting != null)
            {
                rendererSetting = data.RendererSetting;
            }
            resolutionRate = data.ResolutionRate;
            switches = (bool[])data.Switches.Clone();
        }
    }
}
