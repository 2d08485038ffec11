/*
 * Strongly typed access to bitmaps embedded in the assembly. A single ResourceManager is created
 * on first use and cached in a static field, and Culture can override the UI culture for every
 * lookup. Each bitmap property asks that manager for the object stored under its own key and casts
 * it to Bitmap. Nothing caches the returned bitmaps, so every property read performs a fresh
 * lookup.
 */
namespace syreMex.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバを追加または削除するには、.ResX ファイルを編集して、  ResGen を実行し直すか、
    // または VS プロジェクトをビルドし直します。
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        /// <summary>
        /// Stays null until the ResourceManager property is first read, then holds the manager for
        /// the lifetime of the process.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Null means lookups use the current thread's CurrentUICulture, because GetObject treats a
        /// null culture that way.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// All members are static, so an instance is not needed to use this class.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Lazy creation without a lock: two threads reading at once may each build a
                // manager, and the later assignment is the one kept.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resources manifest name; otherwise the
                    // first lookup throws MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("syreMex.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                // Every bitmap getter reaches the manager through this property, so whichever
                // getter runs first triggers creation.
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースに対し、
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            // Setting this changes the culture used by every later property read, on all threads,
            // because the field is static.
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Looks up key "audio" with the current resourceCulture; the same lookup-then-cast pattern
        /// repeats in each property below.
        /// </summary>
        internal static global::System.Drawing.Bitmap audio {
            get {
                // GetObject returns null when no resource has this key for the culture or its
                // fallbacks, and the cast then passes that null on.
                object obj = ResourceManager.GetObject("audio", resourceCulture);
                // A resource stored under this key that is not a Bitmap makes this cast throw
                // InvalidCastException.
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// The lookup key "e1" is a literal string, so renaming only the property leaves the lookup
        /// unchanged.
        /// </summary>
        internal static global::System.Drawing.Bitmap e1 {
            get {
                object obj = ResourceManager.GetObject("e1", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// Looked up under key "e2" independently of "e1"; the two properties share no state.
        /// </summary>
        internal static global::System.Drawing.Bitmap e2 {
            get {
                object obj = ResourceManager.GetObject("e2", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// Returns the object stored under key "err", cast to Bitmap.
        /// </summary>
        internal static global::System.Drawing.Bitmap err {
            get {
                object obj = ResourceManager.GetObject("err", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// Returns the object stored under key "fcur", cast to Bitmap.
        /// </summary>
        internal static global::System.Drawing.Bitmap fcur {
            get {
                object obj = ResourceManager.GetObject("fcur", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// Returns the object stored under key "image", cast to Bitmap.
        /// </summary>
        internal static global::System.Drawing.Bitmap image {
            get {
                object obj = ResourceManager.GetObject("image", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// Keys "sc1" and "sc2" are fetched separately; each read is its own lookup.
        /// </summary>
        internal static global::System.Drawing.Bitmap sc1 {
            get {
                object obj = ResourceManager.GetObject("sc1", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap sc2 {
            get {
                object obj = ResourceManager.GetObject("sc2", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// Keys "sh1" through "sh4" are four separate entries, each fetched only when its own
        /// property is read.
        /// </summary>
        internal static global::System.Drawing.Bitmap sh1 {
            get {
                object obj = ResourceManager.GetObject("sh1", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap sh2 {
            get {
                object obj = ResourceManager.GetObject("sh2", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap sh3 {
            get {
                object obj = ResourceManager.GetObject("sh3", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap sh4 {
            get {
                object obj = ResourceManager.GetObject("sh4", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// Returns the object stored under key "splash", cast to Bitmap.
        /// </summary>
        internal static global::System.Drawing.Bitmap splash {
            get {
                object obj = ResourceManager.GetObject("splash", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// Returns the object stored under key "video", cast to Bitmap.
        /// </summary>
        internal static global::System.Drawing.Bitmap video {
            get {
                object obj = ResourceManager.GetObject("video", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   一時停止 に類似した型 System.Drawing.Bitmap のローカライズされたリソースを検索します。
        /// </summary>
        internal static global::System.Drawing.Bitmap 一時停止 {
            // The key is non-ASCII; ResourceManager matches names case-sensitively unless
            // IgnoreCase is set, so the entry must keep exactly these characters.
            get {
                object obj = ResourceManager.GetObject("一時停止", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   再生 に類似した型 System.Drawing.Bitmap のローカライズされたリソースを検索します。
        /// </summary>
        internal static global::System.Drawing.Bitmap 再生 {
            // Uses the same exact-name lookup as the other Japanese-keyed properties here.
            get {
                object obj = ResourceManager.GetObject("再生", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   前のフレーム に類似した型 System.Drawing.Bitmap のローカライズされたリソースを検索します。
        /// </summary>
        internal static global::System.Drawing.Bitmap 前のフレーム {
            // The key must equal the property name character for character, or the getter yields
            // null.
            get {
                object obj = ResourceManager.GetObject("前のフレーム", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   最初のフレーム に類似した型 System.Drawing.Bitmap のローカライズされたリソースを検索します。
        /// </summary>
        internal static global::System.Drawing.Bitmap 最初のフレーム {
            // Returns the object stored under the Japanese key matching this property's name, cast
            // to Bitmap.
            get {
                object obj = ResourceManager.GetObject("最初のフレーム", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   最後のフレーム に類似した型 System.Drawing.Bitmap のローカライズされたリソースを検索します。
        /// </summary>
        internal static global::System.Drawing.Bitmap 最後のフレーム {
            // Returns the object stored under the Japanese key matching this property's name, cast
            // to Bitmap.
            get {
                object obj = ResourceManager.GetObject("最後のフレーム", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   次のフレーム に類似した型 System.Drawing.Bitmap のローカライズされたリソースを検索します。
        /// </summary>
        internal static global::System.Drawing.Bitmap 次のフレーム {
            // Returns the object stored under the Japanese key matching this property's name, cast
            // to Bitmap.
            get {
                object obj = ResourceManager.GetObject("次のフレーム", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   音声OFF に類似した型 System.Drawing.Bitmap のローカライズされたリソースを検索します。
        /// </summary>
        internal static global::System.Drawing.Bitmap 音声OFF {
            // Key mixes Japanese and ASCII characters; the suffix "OFF" must keep its upper case
            // for the lookup to match.
            get {
                object obj = ResourceManager.GetObject("音声OFF", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   音声ON に類似した型 System.Drawing.Bitmap のローカライズされたリソースを検索します。
        /// </summary>
        internal static global::System.Drawing.Bitmap 音声ON {
            // Differs from the previous key only in its ASCII suffix, so the two resources are
            // told apart by "ON" and "OFF" alone.
            get {
                object obj = ResourceManager.GetObject("音声ON", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
    }
}
