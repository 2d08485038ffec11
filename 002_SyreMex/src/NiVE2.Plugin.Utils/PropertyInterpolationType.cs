using System;

namespace NiVE2.Plugin.Utils
{
    /// <summary>
    /// キーフレーム間の補間の種類
    /// </summary>
    /// <remarks>
    /// プロパティが対応する補間の種類 (<see cref="NiVE2.Plugin.Interface.PropertyBase.SupportInterpolationType"/>) は組み合わせで表します。
    /// </remarks>
    [Serializable]
    [Flags]
    public enum PropertyInterpolationType
    {
        /// <summary>
        /// 補間しない (次のキーフレームまで値をそのまま保持)
        /// </summary>
        None = 0,

        /// <summary>
        /// 停止 (次のキーフレームまで値をそのまま保持)
        /// </summary>
        Step = 1,

        /// <summary>
        /// 線形補間
        /// </summary>
        Linear = 2,

        /// <summary>
        /// プロパティ定義の補間 (前後のキーフレームを通る曲線、Catmull-Rom スプライン)
        /// </summary>
        UserDefined = 4
    }
}
