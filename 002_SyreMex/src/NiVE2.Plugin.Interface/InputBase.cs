using System;
using NiVE2.Core;

namespace NiVE2.Plugin.Interface
{
    /// <summary>
    /// 入力プラグインの基本クラス
    /// </summary>
    /// <remarks>
    /// 1 つのファイルを読み込み、そこに含まれる素材 (<see cref="InputChild"/>) を
    /// <see cref="GetChildInput"/> で渡します。素材が 1 つだけの入力は、<see cref="InputChild"/> から派生して
    /// 自分自身を素材にできます。
    /// </remarks>
    public abstract class InputBase : IDisposable
    {
        private string fileName = "";

        /// <summary>
        /// プラグインの名前を取得します
        /// </summary>
        public abstract string PluginName { get; }

        /// <summary>
        /// 対応するファイルの種類を取得します (ファイルを開くダイアログのフィルタの形式。ファイルを使わない入力では null)
        /// </summary>
        public abstract string CorrespondingType { get; }

        /// <summary>
        /// 読み込んだファイルの名前を取得します
        /// </summary>
        public virtual string FileName
        {
            get { return fileName; }
        }

        /// <summary>
        /// ファイルを読み込みます
        /// </summary>
        /// <param name="fileName">ファイルの名前</param>
        /// <returns>読み込めたかどうか</returns>
        public bool LoadFile(string fileName)
        {
            if (!Load(fileName))
            {
                return false;
            }
            this.fileName = fileName;
            return true;
        }

        /// <summary>
        /// ファイルを読み込みます
        /// </summary>
        /// <param name="fileName">ファイルの名前</param>
        /// <returns>読み込めたかどうか</returns>
        protected abstract bool Load(string fileName);

        /// <summary>
        /// 読み込んだ素材を取得します
        /// </summary>
        public abstract InputChild[] GetChildInput();

        /// <summary>
        /// 読み込んだファイルを閉じます
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
