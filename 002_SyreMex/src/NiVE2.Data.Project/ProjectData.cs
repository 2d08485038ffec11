using System;
using NiVE2.Core.Input;

namespace NiVE2.Data.Project
{
    /// <summary>
    /// プロジェクトファイル (.nvp2) の中身
    /// </summary>
    [Serializable]
    class ProjectData
    {
        /// <summary>
        /// ファイルから読み込んだ入力を取得または設定します
        /// </summary>
        public InputData[] Inputs { get; set; }

        /// <summary>
        /// コンポジションを取得または設定します
        /// </summary>
        public CompositionData[] Compositions { get; set; }

        /// <summary>
        /// ウインドウの状態 (<see cref="NiVE2.Data.UI.UIData"/> を直列化したもの) を取得または設定します
        /// </summary>
        public DataBox UIData { get; set; }
    }
}
