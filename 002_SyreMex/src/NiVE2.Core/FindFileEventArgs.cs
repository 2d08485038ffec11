using System;

namespace NiVE2.Core
{
    /// <summary>
    /// 見つからないファイルの場所を尋ねるイベントの引数
    /// </summary>
    class FindFileEventArgs : EventArgs
    {
        private string fileName;

        /// <summary>
        /// 引数を作成します
        /// </summary>
        /// <param name="fileName">見つからないファイルの名前 (フォルダを含まない)</param>
        public FindFileEventArgs(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// 見つからないファイルの名前 (フォルダを含まない) を取得します
        /// </summary>
        public string FileName
        {
            get { return fileName; }
        }

        /// <summary>
        /// 見つかったファイルの場所を取得または設定します (見つからない場合は null)
        /// </summary>
        public string FindFile { get; set; }
    }
}
