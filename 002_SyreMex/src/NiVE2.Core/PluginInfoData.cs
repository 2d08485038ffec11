using System;

namespace NiVE2.Core
{
    /// <summary>
    /// 読み込んだプラグインの情報
    /// </summary>
    class PluginInfoData
    {
        private string pluginName;

        /// <summary>
        /// プラグインの情報を作成します
        /// </summary>
        /// <param name="pluginName">プラグインの名前</param>
        public PluginInfoData(string pluginName)
        {
            this.pluginName = pluginName;
        }

        /// <summary>
        /// プラグインの名前を取得します
        /// </summary>
        public string PluginName
        {
            get { return pluginName; }
        }
    }
}
