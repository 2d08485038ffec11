using System;

namespace NiVE2.Core.Input
{
    /// <summary>
    /// 保存された入力の識別情報 (ファイルと入力プラグイン)
    /// </summary>
    [Serializable]
    class InputData
    {
        /// <summary>
        /// 入力のファイル名 (ファイルを使わない入力ではその入力を識別する名前) を取得または設定します
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 入力プラグインの型の完全名を取得または設定します
        /// </summary>
        public string PluginName { get; set; }

        /// <summary>
        /// 保存したときのプロジェクトファイルの場所から見たファイル名を取得または設定します (求められない場合は null)
        /// </summary>
        public string RelativeFileName { get; set; }
    }
}
