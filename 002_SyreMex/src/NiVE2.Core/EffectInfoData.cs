using System;

namespace NiVE2.Core
{
    /// <summary>
    /// 読み込んだエフェクトプラグインの情報
    /// </summary>
    class EffectInfoData : PluginInfoData
    {
        private string category;

        /// <summary>
        /// エフェクトプラグインの情報を作成します
        /// </summary>
        /// <param name="pluginName">プラグインの名前</param>
        /// <param name="category">エフェクトメニューでの分類</param>
        public EffectInfoData(string pluginName, string category)
            : base(pluginName)
        {
            this.category = category;
        }

        /// <summary>
        /// エフェクトメニューでの分類を取得します
        /// </summary>
        public string Category
        {
            get { return category; }
        }
    }
}
