/*
 * Event-argument containers for buffer resets, precompose requests, plugin read requests, effect
 * additions and material property expressions. Most store their constructor arguments as given and
 * expose them read-only. PrecomposeRequestEventArgs instead takes an independent copy of the
 * timeline data. Its Success and ComposedComposition properties, along with
 * MaterialElementExpressionEventArgs.PropertyName, are writable so a handler can change them.
 */
using System;

using syreMex.Plugin.Interface;

namespace syreMex
{
    internal class ResetBufferRequestEventArgs : EventArgs
    {
        private bool rb;

        public ResetBufferRequestEventArgs(bool resetBuffer)
        {
            rb = resetBuffer;
        }

        public bool ResetBuffer { get { return rb; } }
    }

    /// <summary>
    /// コンポジション再合成のイベントデータを提供します。
    /// </summary>
    internal class PrecomposeRequestEventArgs : EventArgs
    {
        private TimeLineData[] ts;
        private Data.CompositionSetting set;
        /// <summary>
        /// False until a handler sets it.
        /// </summary>
        private bool success;
        private IMediaInput composition;

        /// <summary>
        /// 再合成ダイアログ表示のイベントにデータを設定して初期化します。
        /// </summary>
        /// <param name="track">タイムラインデータ</param>
        /// <param name="setting">コンポジションデータ</param>
        public PrecomposeRequestEventArgs(TimeLineData[] track, Data.CompositionSetting setting)
        {
            // The BinaryFormatter round trip builds a copy of the track array and of every object
            // reachable from it. Handlers can therefore change TrackData without touching the
            // caller's timeline. TimeLineData and its contents must be serializable, or Serialize
            // throws.
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter f = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            f.Serialize(ms, track);
            // After Serialize the stream sits at its end, so it must be rewound before Deserialize
            // can read the data back.
            ms.Position = 0;
            ts = (TimeLineData[])f.Deserialize(ms);
            // Unlike the track array, the setting is kept by reference, not copied.
            set = setting;
            ms.Dispose();
        }

        /// <summary>
        /// タイムラインのデータを取得します。
        /// </summary>
        public TimeLineData[] TrackData
        {
            get { return ts; }
        }

        /// <summary>
        /// コンポジションのデータを返します。
        /// </summary>
        public Data.CompositionSetting Setting
        {
            get { return set; }
        }

        /// <summary>
        /// 再合成ダイアログの結果を取得または設定します。
        /// </summary>
        public bool Success
        {
            get { return success; }
            set { success = value; }
        }

        public IMediaInput ComposedComposition
        {
            get { return composition; }
            // Left null unless a handler assigns a composed input.
            set { composition = value; }
        }
    }

    /// <summary>
    /// プラグイン読み込みの要求のイベントを保持します。
    /// </summary>
    internal class ReadRequestEventArgs : EventArgs
    {
        private Type t;
        private InputDirectoryElement dir;

        /// <summary>
        /// プラグインの情報を受け取って初期化します。
        /// </summary>
        /// <param name="type">新しいプラグイン</param>
        /// <param name="directory">マテリアルディレクトリ</param>
        public ReadRequestEventArgs(Type type, InputDirectoryElement directory)
        {
            // Both the plugin type and the directory element are kept as given, without
            // validation.
            t = type;
            dir = directory;
        }

        /// <summary>
        /// 取得するプラグインを取得します。
        /// </summary>
        public Type Plugin
        {
            get { return t; }
        }

        public InputDirectoryElement Directory
        {
            get { return dir; }
        }
    }

    /// <summary>
    /// エフェクト追加要求のイベントデータを提供します。
    /// </summary>
    internal class AddEffectEventArgs : EventArgs
    {
        private Type[] e;

        /// <summary>
        /// 初期化進めて追加を希望するエフェクトを設定します。
        /// </summary>
        /// <param name="effect">ユーザーによって選択されたエフェクト</param>
        public AddEffectEventArgs(Type[] effect)
        {
            // The array is stored by reference, so later changes to the caller's array show
            // through Effect.
            e = effect;
        }

        /// <summary>
        /// ユーザーによって選択されたエフェクトを取得します。
        /// </summary>
        public Type[] Effect
        {
            get { return e; }
        }
    }

    /// <summary>
    /// 素材の式サポートのイベントハンドラに必要な情報を提供するコンテナです。
    /// </summary>
    internal class MaterialElementExpressionEventArgs : EventArgs
    {
        /// <summary>
        /// The empty default is replaced in the constructor, including by null if null is passed.
        /// </summary>
        private string pn = "";

        /// <summary>
        /// コンボボックスの名前によって初期化します。
        /// </summary>
        /// <param name="property">コンボボックスの名前</param>
        public MaterialElementExpressionEventArgs(string property)
        {
            pn = property;
        }

        /// <summary>
        /// ユーザーにより変更可能な素材ノードのプロパティ名を取得したり設定します。
        /// </summary>
        public string PropertyName
        {
            get { return pn; }
            set { pn = value; }
        }
    }
}
