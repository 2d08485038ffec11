/*
 * Holds one layer of a composition: its source item, timing, switches, keyframed transform
 * properties, parent link and ordered effects, and turns them into frames, audio and matrices for
 * a composition time. Composition time is made layer-local by subtracting the position, then
 * mapped to source time through duration and reverse. Matrices come from property values, passed
 * through the layer expression when enabled, and are chained up through parent layers. Effect Turn
 * values are renumbered 0..n-1 after every reorder, and SaveData snapshots the whole state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using NiVE2.CodeDom.Expression;
using NiVE2.Core.Input;
using NiVE2.Data;
using NiVE2.Data.Project;
using NiVE2.Drawing;
using NiVE2.Plugin.Controls;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Property;
using NiVE2.Plugin.Utils;
using NiVE2.Utils;

namespace NiVE2.Core
{
    /// <summary>
    /// コンポジションに置いたレイヤー (<see cref="ILayerProperty"/> の実装)
    /// </summary>
    /// <remarks>
    /// 変換は「アンカーポイントを原点へ移す → スケール → X・Y・Z 回転 (度) → 位置へ移す」の順で、
    /// 3D でないレイヤーは Z 成分と X・Y 回転を使いません。
    /// 素材の時間は、位置からの時間に (素材の長さ / デュレーション) を掛けたものです (逆再生では素材の終わりから数えます)。
    /// </remarks>
    class LayerProperty : ILayerProperty, ILayer, IExpressionItem
    {
        /// <summary>
        /// These names are both the property names shown to the user and the keys GetLocalMatrix
        /// and GetViewMatrix look up in the dictionary built by GetLayerProperties.
        /// </summary>
        private const string AnchorPoint = "アンカーポイント";
        private const string PositionName = "位置";
        private const string ScaleName = "スケール";
        private const string RotationX = "X回転";
        private const string RotationY = "Y回転";
        private const string RotationZ = "Z回転";
        private const string Target = "目標点";

        private CompositionProperty composition;
        private int itemCode;
        private string itemName;
        private string baseItemName;
        /// <summary>
        /// Order of this layer within the composition; only stored and saved here.
        /// </summary>
        private int turn;
        private InputChild input;
        private SpecialItemType specialItemType;

        private double position;
        private double inPoint;
        private double outPoint;
        private double duration;
        private bool enableReverse;

        // 映像・音声・シャイ・高画質・エフェクト・モーションブラー・3D・エクスプレッション
        private bool[] switches = new bool[] { true, true, false, false, true, false, false, false };
        private FrameBlendMode frameBlendMode = FrameBlendMode.None;

        private LayerProperty parent;
        /// <summary>
        /// -1 means no parent properties were captured; SetParent keeps a set time only when a
        /// property dictionary is given.
        /// </summary>
        private double parentSetTime = -1;
        /// <summary>
        /// Parent's property values frozen at the set time; GetMatrix applies the inverse of the
        /// matrix they produce.
        /// </summary>
        private Dictionary<string, PropertyBase> parentProperty;

        private PropertyManager[] layerMaterial;
        private Expression layerExpression = new Expression();
        private Expression inputExpression = new Expression();
        private List<EffectProperty> effects = new List<EffectProperty>();
        /// <summary>
        /// Starts at 1 and only grows, so effect codes within this layer stay distinct even after
        /// removals.
        /// </summary>
        private int nextEffectCode = 1;

        #region コンストラクタ

        /// <summary>
        /// 素材全体を置いたレイヤーを作成します
        /// </summary>
        /// <param name="composition">コンポジション</param>
        /// <param name="itemCode">識別番号</param>
        /// <param name="input">素材</param>
        /// <param name="sourceName">素材の名前</param>
        public LayerProperty(CompositionProperty composition, int itemCode, InputChild input, string sourceName)
        {
            this.composition = composition;
            this.itemCode = itemCode;
            this.input = input;
            this.itemName = this.baseItemName = sourceName;
            SpecialInput special = input as SpecialInput;
            // Special items such as the camera take their type from the input; everything else is
            // None.
            this.specialItemType = special == null ? SpecialItemType.None : special.Type;
            // Still images have length 0, so they get the composition length as their duration
            // instead.
            this.duration = input.Length > 0 ? input.Length : composition.Length;
            this.outPoint = this.duration;
            this.layerMaterial = CreateLayerMaterial();
        }

        /// <summary>
        /// 保存データからレイヤーを作成します (親レイヤーはコンポジションが結び直します)
        /// </summary>
        /// <param name="composition">コンポジション</param>
        /// <param name="itemCode">識別番号</param>
        /// <param name="input">素材</param>
        /// <param name="data">保存データ (プロパティは複製して使います)</param>
        /// <param name="keepEffectCode">エフェクトの識別番号を保存データのまま使うかどうか</param>
        public LayerProperty(CompositionProperty composition, int itemCode, InputChild input, LayerData data, bool keepEffectCode)
        {
            this.composition = composition;
            this.itemCode = itemCode;
            this.input = input;
            this.itemName = data.ItemName;
            this.baseItemName = data.BaseItemName;
            this.turn = data.Turn;
            this.specialItemType = data.SpecialItemType;
            this.position = data.Position;
            this.inPoint = data.InPoint;
            this.outPoint = data.OutPoint;
            this.duration = data.Duration;
            this.enableReverse = data.EnableReverse;
            // The switch array is cloned so later switch changes on this layer don't write into
            // the saved data.
            this.switches = (bool[])data.Switches.Clone();
            this.frameBlendMode = data.FrameBlendMode;
            // Deep copy keeps keyframe edits on this layer from changing the saved data it was
            // loaded from.
            this.layerMaterial = (PropertyManager[])DataController.DeepCopy(data.LayerMaterial);
            if (data.LayerMaterialExpression != null)
            {
                layerExpression.LoadData(data.LayerMaterialExpression, true);
            }
            if (data.InputMaterialExpression != null)
            {
                inputExpression.LoadData(data.InputMaterialExpression, true);
            }

            foreach (EffectData effect in data.Effects)
            {
                // Effects whose plugin is not registered in the project are dropped without error.
                if (Project.EffectPlugin.ContainsKey(effect.PluginName))
                {
                    EffectBase plugin = (EffectBase)Activator.CreateInstance(Project.EffectPlugin[effect.PluginName]);
                    // When codes are not kept, effects get 1, 2, 3… in saved order; either way
                    // nextEffectCode ends above the largest code used.
                    int code = keepEffectCode ? effect.ItemCode : nextEffectCode;
                    effects.Add(new EffectProperty(this, code, plugin, effect));
                    nextEffectCode = Math.Max(nextEffectCode, code + 1);
                }
            }
            // Orders effects by their saved Turn values and renumbers them from 0.
            SortEffect();
        }

        /// <summary>
        /// レイヤーの種類に合わせてプロパティを作成します
        /// </summary>
        private PropertyManager[] CreateLayerMaterial()
        {
            Size size = composition.Size;
            Vertex center = new Vertex(size.Width / 2F, size.Height / 2F, 0);
            switch (specialItemType)
            {
                // A camera has only a position and a target; for a 1920x1080 composition it sits
                // at (960, 540, -1920) looking at (960, 540, 0).
                case SpecialItemType.Camera:
                    return new PropertyManager[] {
                        new PropertyManager(new VertexProperty(PositionName, new Vertex(center.X, center.Y, -size.Width))),
                        new PropertyManager(new VertexProperty(Target, center)) };
                default:
                    // Anchor at the centre of the source and position at the centre of the
                    // composition, so the source starts centred at 100% scale with no rotation.
                    return new PropertyManager[] {
                        new PropertyManager(new VertexProperty(AnchorPoint, new Vertex(input.Size.Width / 2F, input.Size.Height / 2F, 0))),
                        new PropertyManager(new VertexProperty(PositionName, center)),
                        new PropertyManager(new VertexProperty(ScaleName, new Vertex(100, 100, 100))),
                        new PropertyManager(new RadianProperty(RotationX, 0)),
                        new PropertyManager(new RadianProperty(RotationY, 0)),
                        new PropertyManager(new RadianProperty(RotationZ, 0)) };
            }
        }

        #endregion

        #region 識別・素材

        public int ItemCode
        {
            get { return itemCode; }
        }

        public string ItemName
        {
            get { return itemName; }
            set { itemName = value; }
        }

        public string BaseItemName
        {
            get { return baseItemName; }
        }

        public int Turn
        {
            get { return turn; }
            set { turn = value; }
        }

        public ICompositionProperty CompositionProperty
        {
            get { return composition; }
        }

        public InputChild Input
        {
            get { return input; }
        }

        public SpecialItemType SpecialItemType
        {
            get { return specialItemType; }
        }

        public bool IsSpecialItem
        {
            get { return specialItemType != SpecialItemType.None; }
        }

        public bool HaveVideo
        {
            get { return input.HaveVideo; }
        }

        public bool HaveAudio
        {
            get { return input.HaveAudio; }
        }

        public bool IsImage
        {
            get { return input.IsImage; }
        }

        #endregion

        #region 時間

        public double Position
        {
            get { return position; }
            set { position = value; }
        }

        public double InPoint
        {
            get { return inPoint; }
            // Clamped to at most outPoint, and to at least 0 only when the source has a length;
            // e.g. with outPoint 8, setting -2 gives 0 and 9 gives 8.
            set { inPoint = Math.Min(Math.Max(value, HasLength ? 0 : double.MinValue), outPoint); }
        }

        public double OutPoint
        {
            get { return outPoint; }
            // Clamped to at least inPoint, and to at most the duration only when the source has a
            // length.
            set { outPoint = Math.Max(Math.Min(value, HasLength ? duration : double.MaxValue), inPoint); }
        }

        public double Duration
        {
            get { return duration; }
            set
            {
                // In and out points scale with the duration: duration 10, in 2, out 8 set to 20
                // gives in 4, out 16; a zero duration skips scaling.
                if (duration > 0)
                {
                    inPoint *= value / duration;
                    outPoint *= value / duration;
                }
                duration = value;
            }
        }

        public bool EnableReverse
        {
            get { return enableReverse; }
            set { enableReverse = value; }
        }

        public void MoveSlip(double time)
        {
            // The shift is held between outPoint - duration and inPoint so inPoint stays ≥ 0 and
            // outPoint ≤ duration; e.g. in 2, out 8, duration 10 allows -2..2.
            if (HasLength)
            {
                time = Math.Max(Math.Min(time, inPoint), outPoint - duration);
            }
            // Position moves one way and in/out points the other, so the visible span stays at the
            // same composition time while different source content shows through it.
            position += time;
            inPoint -= time;
            outPoint -= time;
        }

        /// <summary>
        /// 素材に長さがある (動画・音声・コンポジション) かどうか
        /// </summary>
        private bool HasLength
        {
            get { return input.Length > 0; }
        }

        /// <summary>
        /// 指定したコンポジションの時間に開始点と終了点の間にあるかどうかを取得します
        /// </summary>
        public bool IsActive(double time)
        {
            double local = time - position;
            // Half-open range: the frame at exactly the out point is already inactive.
            return inPoint <= local && local < outPoint;
        }

        /// <summary>
        /// コンポジションの時間を素材の時間に変えます
        /// </summary>
        private double GetSourceTime(double time)
        {
            double source = time - position;
            if (HasLength)
            {
                // Stretches by source length / duration: length 10, duration 20, position 5, time
                // 15 gives local 10 and source 5; without length the local time is returned
                // unchanged.
                source *= input.Length / duration;
                if (enableReverse)
                {
                    // Reverse counts back from the source end: source 2 becomes 10 - 2 = 8 for a
                    // length of 10.
                    source = input.Length - source;
                }
            }
            return source;
        }

        #endregion

        #region スイッチ

        public bool EnableVideo
        {
            get { return switches[0]; }
            set { switches[0] = value; }
        }

        public bool EnableAudio
        {
            get { return switches[1]; }
            set { switches[1] = value; }
        }

        public bool Shy
        {
            get { return switches[2]; }
            set { switches[2] = value; }
        }

        public bool EnableHighRenderingQuality
        {
            get { return switches[3]; }
            set { switches[3] = value; }
        }

        public bool EnableEffect
        {
            get { return switches[4]; }
            set { switches[4] = value; }
        }

        public bool EnableMotionBlur
        {
            get { return switches[5]; }
            set { switches[5] = value; }
        }

        public bool Enable3D
        {
            get { return switches[6]; }
            set { switches[6] = value; }
        }

        public bool EnableLayerExpression
        {
            get { return switches[7]; }
            set { switches[7] = value; }
        }

        public FrameBlendMode FrameBlendMode
        {
            get { return frameBlendMode; }
            set { frameBlendMode = value; }
        }

        #endregion

        #region 親子関係

        public ILayerProperty Parent
        {
            get { return parent; }
            // Setting the parent this way drops any captured parent properties, so the child
            // follows the parent's full transform.
            set { SetParent((LayerProperty)value, -1, null); }
        }

        public double ParentMatrixSetTime
        {
            get { return parentSetTime; }
        }

        public ReadOnlyDictionary<string, PropertyBase> ParentProperty
        {
            get { return parentProperty == null ? null : new ReadOnlyDictionary<string, PropertyBase>(parentProperty); }
        }

        public void SetParentSetTime(double time)
        {
            // A negative time or missing parent clears the captured properties while keeping the
            // parent link.
            if (time < 0 || parent == null)
            {
                SetParent(parent, -1, null);
            }
            else
            {
                // The parent's properties are evaluated at the parent's own local time, i.e.
                // composition time minus the parent's position.
                SetParent(parent, time, parent.GetLayerProperties(time - parent.position));
            }
        }

        public void SetParentSetTime(double time, ReadOnlyDictionary<string, PropertyBase> property)
        {
            Dictionary<string, PropertyBase> copy = null;
            if (property != null)
            {
                // Only the dictionary is new; the PropertyBase objects in it are the same
                // instances as in the given dictionary.
                copy = new Dictionary<string, PropertyBase>();
                foreach (KeyValuePair<string, PropertyBase> pair in property)
                {
                    copy.Add(pair.Key, pair.Value);
                }
            }
            SetParent(parent, time, copy);
        }

        /// <summary>
        /// 親レイヤーと、位置の補正に使う親のプロパティを設定します
        /// </summary>
        public void SetParent(LayerProperty layer, double setTime, Dictionary<string, PropertyBase> property)
        {
            parent = layer;
            parentSetTime = property == null ? -1 : setTime;
            parentProperty = property;
        }

        public bool CheckParent(ILayerProperty layer)
        {
            // Walks from this layer up through every ancestor; false means the given layer is this
            // layer or an ancestor, so making it the parent would form a loop. A null layer never
            // matches and gives true.
            for (ILayerProperty l = this; l != null; l = l.Parent)
            {
                if (l == layer)
                {
                    return false;
                }
            }
            return true;
        }

        public ILayerProperty[] GetChildren()
        {
            // Found by scanning every layer of the composition for ones whose Parent is this
            // layer.
            return Array.FindAll(composition.GetLayerProperty(), x => x.Parent == this);
        }

        #endregion

        #region プロパティ・変換

        public IPropertyManager[] GetLayerMaterialManager()
        {
            return layerMaterial;
        }

        public IPropertyManager[] GetInputMaterialManager()
        {
            return new IPropertyManager[0];
        }

        public PropertyEditControlBase[] GetLayerMaterialControl()
        {
            // Each call creates new controls and registers them on the managers; properties that
            // are not VertexProperty are cast to RadianProperty.
            return Array.ConvertAll(layerMaterial, manager =>
            {
                PropertyBase property = manager.DefaultProperty;
                PropertyEditControlBase control = property is VertexProperty ?
                    (PropertyEditControlBase)new VertexPropertyEditControl((VertexProperty)property) :
                    new RadianPropertyEditControl((RadianProperty)property);
                manager.AddControl(control);
                return control;
            });
        }

        public PropertyEditControlBase[] GetInputMaterialControl()
        {
            return new PropertyEditControlBase[0];
        }

        public Expression LayerMaterialExpression
        {
            get { return layerExpression; }
        }

        public Expression InputMaterialExpression
        {
            get { return inputExpression; }
        }

        /// <summary>
        /// レイヤーのプロパティを指定した時間の値で取得します (レイヤーのエクスプレッションが有効ならかけます)
        /// </summary>
        /// <param name="time">レイヤーの位置からの時間</param>
        private Dictionary<string, PropertyBase> GetLayerProperties(double time)
        {
            // Each manager gives its value at the layer-local time; the expression only runs when
            // both this layer's switch and the project-wide setting are on.
            PropertyBase[] property = Array.ConvertAll(layerMaterial, x => x.GetProperty(time));
            if (EnableLayerExpression && Project.EnableExpression)
            {
                property = layerExpression.Execute(property, time);
            }
            Dictionary<string, PropertyBase> result = new Dictionary<string, PropertyBase>();
            foreach (PropertyBase p in property)
            {
                // Property names must be unique, since Dictionary.Add throws on a repeated key.
                result.Add(p.PropertyName, p);
            }
            return result;
        }

        /// <summary>
        /// レイヤーのプロパティから変換行列を作成します
        /// </summary>
        private Matrix4D GetLocalMatrix(Dictionary<string, PropertyBase> property)
        {
            bool use3D = Enable3D;
            // Missing properties fall back to neutral values, so a camera (no anchor or scale)
            // gets anchor 0 and scale 100%.
            Vertex anchor = GetVertex(property, AnchorPoint, new Vertex(0, 0, 0));
            Vertex scale = GetVertex(property, ScaleName, new Vertex(100, 100, 100));
            Vertex point = GetVertex(property, PositionName, new Vertex(0, 0, 0));

            Matrix4D matrix = new Matrix4D();
            // For 2D layers the Z translation is 0, Z scale is 1 and X/Y rotation is 0, leaving
            // only the Z rotation in the plane.
            matrix.Translate(-anchor.X, -anchor.Y, use3D ? -anchor.Z : 0);
            matrix.Scale(scale.X / 100F, scale.Y / 100F, use3D ? scale.Z / 100F : 1);
            matrix.Rotate(use3D ? GetAngle(property, RotationX) : 0, use3D ? GetAngle(property, RotationY) : 0, GetAngle(property, RotationZ), true);
            matrix.Translate(point.X, point.Y, use3D ? point.Z : 0);
            return matrix;
        }

        private static Vertex GetVertex(Dictionary<string, PropertyBase> property, string name, Vertex value)
        {
            PropertyBase result;
            // A property found under this name must be a VertexProperty, or the cast throws.
            return property.TryGetValue(name, out result) ? ((VertexProperty)result).VertexValue : value;
        }

        private static float GetAngle(Dictionary<string, PropertyBase> property, string name)
        {
            PropertyBase result;
            return property.TryGetValue(name, out result) ? ((RadianProperty)result).Angle : 0;
        }

        public Matrix4D GetMatrix(double time)
        {
            // The layer's own properties are read at its local time.
            Matrix4D matrix = GetLocalMatrix(GetLayerProperties(time - position));
            if (parent != null)
            {
                if (parentProperty != null)
                {
                    // The inverse of the parent's matrix at the set time cancels the parent's
                    // transform as it was then, so the child only follows the parent's changes
                    // after that moment.
                    Matrix4D set = parent.GetLocalMatrix(parentProperty);
                    set.Invert();
                    matrix.Append(set);
                }
                // Recurses up the parent chain with the same composition time; each ancestor uses
                // its own position to find its local time.
                matrix.Append(parent.GetMatrix(time));
            }
            return matrix;
        }

        /// <summary>
        /// 素材の四隅をコンポジションの座標 (Z を除く) で取得します
        /// </summary>
        /// <param name="time">コンポジションの時間</param>
        public PointF[] GetCorners(double time)
        {
            Matrix4D matrix = GetMatrix(time);
            Size size = input.Size;
            Vertex[] corners = new Vertex[] {
                new Vertex(0, 0, 0), new Vertex(size.Width, 0, 0), new Vertex(size.Width, size.Height, 0), new Vertex(0, size.Height, 0) };
            return Array.ConvertAll(corners, x =>
            {
                Vertex v = matrix.Transform(x);
                return new PointF(v.X, v.Y);
            });
        }

        /// <summary>
        /// コンポジションの座標の点が素材の範囲にあるかどうかを取得します (Z を除いて判定します)
        /// </summary>
        /// <param name="x">X 座標</param>
        /// <param name="y">Y 座標</param>
        /// <param name="time">コンポジションの時間</param>
        public bool HitTest(float x, float y, double time)
        {
            Matrix4D m = GetMatrix(time);
            // Determinant of the 2x2 part of the matrix; it is 0 when the layer is squashed flat,
            // e.g. a scale of 0, and then nothing is hit.
            float det = m[0, 0] * m[1, 1] - m[0, 1] * m[1, 0];
            if (det == 0)
            {
                return false;
            }
            // The translation sits in row 3, so the point is first moved back by it, then
            // multiplied by the inverse 2x2 part.
            float dx = x - m[3, 0];
            float dy = y - m[3, 1];
            // Example: 200% scale, no rotation, translation (100, 50): det 4, point (300, 250)
            // gives u = 100, v = 100 in source pixels.
            float u = (dx * m[1, 1] - dy * m[1, 0]) / det;
            float v = (dy * m[0, 0] - dx * m[0, 1]) / det;
            // Inside means within the source pixel rectangle, left and top edges included, right
            // and bottom excluded.
            return u >= 0 && v >= 0 && u < input.Size.Width && v < input.Size.Height;
        }

        /// <summary>
        /// カメラの位置から目標点を見るビュー行列を取得します
        /// </summary>
        /// <param name="time">コンポジションの時間</param>
        public Matrix4D GetViewMatrix(double time)
        {
            Dictionary<string, PropertyBase> property = GetLayerProperties(time - position);
            // Uses (0, 1, 0) as the up vector; layers without a target property look at the
            // origin.
            return Matrix4D.View(GetVertex(property, PositionName, new Vertex(0, 0, 0)), GetVertex(property, Target, new Vertex(0, 0, 0)), new Vertex(0, 1, 0));
        }

        #endregion

        #region 画像・音声

        public NBitmap GetImage(double time)
        {
            if (!IsActive(time))
            {
                return null;
            }
            // Returns null for an inactive time, and GetFrame returns null when there is no video,
            // in which case effects are skipped.
            NBitmap image = input.GetFrame(GetSourceTime(time));
            if (image != null && EnableEffect)
            {
                foreach (EffectProperty effect in effects)
                {
                    if (effect.EnableEffect)
                    {
                        // Each enabled effect receives the previous effect's output, in list
                        // order, with the layer-local time.
                        image = effect.ProcessingImage(image, time - position);
                    }
                }
            }
            return image;
        }

        /// <summary>
        /// 指定した範囲の素材の音声を、レイヤーの伸縮と逆再生に合わせて取得します
        /// </summary>
        /// <param name="time">開始時間 (コンポジションの時間)</param>
        /// <param name="samples">サンプル数 (44.1kHz)</param>
        /// <returns>16bit ステレオの PCM (音声がない場合は null)</returns>
        public byte[] GetAudio(double time, int samples)
        {
            const double Rate = 44100;
            // Source times of the range start and end; with reverse playback last is before first,
            // so the smaller one is the fetch start, clamped at 0.
            double first = GetSourceTime(time);
            double last = GetSourceTime(time + samples / Rate);
            double start = Math.Max(Math.Min(first, last), 0);
            // One extra sample is requested so rounding at the end of the span still finds data.
            byte[] source = input.GetAudio(start, Math.Abs(last - first) + 1 / Rate);
            // Fewer than 4 bytes is not even one 16-bit stereo frame, so there is nothing to
            // resample.
            if (source == null || source.Length < 4)
            {
                return null;
            }

            byte[] result = new byte[samples * 4];
            int count = source.Length / 4;
            for (int i = 0; i < samples; i++)
            {
                // Each output frame is taken from the source frame nearest its own source time, so
                // a layer stretched to twice the source length repeats each frame twice and a
                // reversed layer reads indices downward.
                int index = (int)Math.Round((GetSourceTime(time + i / Rate) - start) * Rate);
                // Indices are clamped to the fetched buffer, so times past either end repeat the
                // first or last frame.
                Array.Copy(source, Math.Max(Math.Min(index, count - 1), 0) * 4, result, i * 4, 4);
            }
            return result;
        }

        #endregion

        #region エフェクト

        public int Count
        {
            get { return effects.Count; }
        }

        public IEffectProperty AddEffect(Type plugin)
        {
            EffectProperty effect = new EffectProperty(this, nextEffectCode++, (EffectBase)Activator.CreateInstance(plugin));
            // New effects go last, with Turn equal to their list index.
            effect.Turn = effects.Count;
            effects.Add(effect);
            return effect;
        }

        public IEffectProperty AddEffect(IEffectProperty effect)
        {
            EffectProperty e = (EffectProperty)effect;
            // The effect keeps its code and is inserted at its own Turn, clamped to 0..count.
            effects.Insert(Math.Max(Math.Min(e.Turn, effects.Count), 0), e);
            Renumber();
            return e;
        }

        public void AddEffectRange(IEffectProperty[] effect)
        {
            IEffectProperty[] sorted = (IEffectProperty[])effect.Clone();
            // Inserting in ascending Turn lets each effect land at its intended index: Turns 1 and
            // 3 into 3 effects go to index 1, then index 3 of the 4. The array is cloned so the
            // caller's order stays unchanged.
            Array.Sort(sorted, (x, y) => x.Turn.CompareTo(y.Turn));
            foreach (IEffectProperty e in sorted)
            {
                AddEffect(e);
            }
        }

        public void RemoveEffect(IEffectProperty effect)
        {
            effects.Remove((EffectProperty)effect);
            Renumber();
        }

        public void RemoveEffectRange(IEffectProperty[] effect)
        {
            foreach (IEffectProperty e in effect)
            {
                effects.Remove((EffectProperty)e);
            }
            // Renumbering runs once after all removals.
            Renumber();
        }

        public IEffectProperty FindEffect(int code)
        {
            return effects.Find(x => x.ItemCode == code);
        }

        public IEffectProperty[] GetEffectProperty()
        {
            return effects.ToArray();
        }

        public void TurnChange(IEffectProperty effect, int turn)
        {
            EffectProperty e = (EffectProperty)effect;
            effects.Remove(e);
            // The index is counted in the list without the effect, clamped to 0..count.
            effects.Insert(Math.Max(Math.Min(turn, effects.Count), 0), e);
            Renumber();
        }

        public void SortEffect()
        {
            // 並び順が同じものは今の順を保つ
            List<EffectProperty> sorted = new List<EffectProperty>(effects);
            effects.Sort((x, y) =>
            {
                int c = x.Turn.CompareTo(y.Turn);
                // List.Sort is not stable, so ties on Turn are broken by position in the snapshot
                // taken before sorting.
                return c != 0 ? c : sorted.IndexOf(x).CompareTo(sorted.IndexOf(y));
            });
            // Renumbering closes gaps and ties: Turns 0, 5, 5 become 0, 1, 2.
            Renumber();
        }

        /// <summary>
        /// エフェクトの並び順を今の順の 0 からの連番にします
        /// </summary>
        private void Renumber()
        {
            for (int i = 0; i < effects.Count; i++)
            {
                effects[i].Turn = i;
            }
        }

        public EffectData[] CopyEffect(IEffectProperty[] effect)
        {
            return Array.ConvertAll(effect, x => x.SaveData());
        }

        public EffectData[] CutEffect(IEffectProperty[] effect)
        {
            // The data is copied before removal so the result still describes the removed effects.
            EffectData[] result = CopyEffect(effect);
            RemoveEffectRange(effect);
            return result;
        }

        public IEffectProperty[] PasteEffect(EffectData[] data)
        {
            List<IEffectProperty> result = new List<IEffectProperty>();
            foreach (EffectData d in data)
            {
                if (Project.EffectPlugin.ContainsKey(d.PluginName))
                {
                    // Pasted effects always get new codes and go to the end; entries with an
                    // unregistered plugin are skipped and left out of the result.
                    EffectProperty effect = new EffectProperty(this, nextEffectCode++, (EffectBase)Activator.CreateInstance(Project.EffectPlugin[d.PluginName]), d);
                    effect.Turn = effects.Count;
                    effects.Add(effect);
                    result.Add(effect);
                }
            }
            return result.ToArray();
        }

        #endregion

        public LayerData SaveData()
        {
            LayerData data = new LayerData();
            data.ItemCode = itemCode;
            data.CompositionCode = composition.ItemCode;
            data.ItemName = itemName;
            data.BaseItemName = baseItemName;
            data.Turn = turn;
            // Special items such as the camera have no input data to save.
            if (!IsSpecialItem)
            {
                data.Input = Project.GetInputData(input);
            }
            data.ChildCode = input.ChildCode;
            data.HaveVideo = input.HaveVideo;
            data.HaveAudio = input.HaveAudio;
            data.IsImage = input.IsImage;
            data.SpecialItemType = specialItemType;
            data.Position = position;
            data.InPoint = inPoint;
            data.OutPoint = outPoint;
            data.Duration = duration;
            data.EnableReverse = enableReverse;
            data.Switches = (bool[])switches.Clone();
            data.FrameBlendMode = frameBlendMode;
            // The parent is saved by its item code, with 0 meaning no parent.
            data.ParentCode = parent == null ? 0 : parent.itemCode;
            data.ParentMatrixSetTime = parentSetTime;
            // Only the dictionary is copied; the PropertyBase values are shared with this layer.
            data.ParentProperty = parentProperty == null ? null : new Dictionary<string, PropertyBase>(parentProperty);
            data.LayerMaterial = (PropertyManager[])DataController.DeepCopy(layerMaterial);
            data.Effects = CopyEffect(GetEffectProperty());
            data.LayerMaterialExpression = layerExpression.SaveData();
            data.InputMaterialExpression = inputExpression.SaveData();
            return data;
        }
    }
}
