using System;

namespace NiVE2.Plugin.Controls
{
    /// <summary>
    /// 頂点プロパティの編集コントロールが編集する成分
    /// </summary>
    public enum VertexPropertyEditControlType
    {
        /// <summary>
        /// X, Y を編集
        /// </summary>
        _2D,

        /// <summary>
        /// X, Y, Z を編集
        /// </summary>
        _3D
    }
}
