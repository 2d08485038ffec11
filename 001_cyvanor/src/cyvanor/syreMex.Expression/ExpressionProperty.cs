using System;
using syreMex.Plugin.Interface;

namespace syreMex.Expression
{
    /// <summary>
    /// エクスプレッション用エフェクト・トラック情報クラスです
    /// </summary>
    public class ExpressionProperty
    {
        private string nm = "";
        private int cd;
        private int ind;
        private IExpressionItem th;
        private IHost ho;
        private ITimeline[] ts;
        private IEffectProperty[] props;

        /// <summary>
        /// ExpressionPropertyクラスを初期化します
        /// </summary>
        /// <param name="name">エフェクト名</param>
        /// <param name="code">エフェクトコード</param>
        /// <param name="index">エフェクトインデックス</param>
        /// <param name="tracks">タイムラインのトラック配列情報</param>
        /// <param name="host">ホストアプリケーション情報</param>
        /// <param name="property">プロパティ情報</param>
        /// <param name="thisItem">このオブジェクト自身</param>
        public ExpressionProperty(string name, int code, int index, ITimeline[] tracks, IHost host, IEffectProperty[] property, IExpressionItem thisItem)
        {
            // Every argument is stored as given, with no null check.
            nm = name;
            cd = code;
            ind = index;
            // The arrays are kept by reference rather than copied, so later changes to them by the
            // caller show through TimelineTracks and ThisProperty. Writes made through those
            // getters reach every holder of the same array.
            ts = tracks;
            ho = host;
            props = property;
            th = thisItem;
        }

        /// <summary>
        /// このエフェクトの名前を取得します
        /// </summary>
        public string ThisName { get { return nm; } }

        /// <summary>
        /// このエフェクトコードを取得します
        /// </summary>
        public int ThisCode { get { return cd; } }

        /// <summary>
        /// このエフェクトのインデックスを取得します
        /// </summary>
        public int Index { get { return ind; } }

        /// <summary>
        /// タイムラインのトラック配列情報を取得します
        /// </summary>
        public ITimeline[] TimelineTracks { get { return ts; } }

        /// <summary>
        /// ホストアプリケーション情報を取得します
        /// </summary>
        public IHost Host { get { return ho; } }

        /// <summary>
        /// このエフェクトのプロパティ配列を取得します
        /// </summary>
        public IEffectProperty[] ThisProperty { get { return props; } }

        /// <summary>
        /// このオブジェクト自身を取得します
        /// </summary>
        public IExpressionItem This { get { return th; } }
    }
}
