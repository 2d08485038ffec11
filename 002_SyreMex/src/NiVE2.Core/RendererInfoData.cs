using System;

namespace NiVE2.Core
{
    /// <summary>
    /// 読み込んだレンダラプラグインの情報
    /// </summary>
    class RendererInfoData : PluginInfoData
    {
        /// <summary>
        /// レンダラプラグインの情報を作成します
        /// </summary>
        /// <param name="pluginName">プラグインの名前</param>
        public RendererInfoData(string pluginName)
            : base(pluginName)
        {
        }
    }
}
