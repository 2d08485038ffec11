/*
 * Event arguments that carry the PropertyBase array given to the constructor. Properties returns
 * that same array reference.
 */
using System;
using NiVE2.Plugin.Interface;

namespace NiVE2.Core
{
    /// <summary>
    /// エクスプレッションが参照したプロパティを知らせるイベントの引数
    /// </summary>
    class PropertyMonitorEventArgs : EventArgs
    {
        private PropertyBase[] properties;

        /// <summary>
        /// 引数を作成します
        /// </summary>
        /// <param name="properties">参照したプロパティ</param>
        public PropertyMonitorEventArgs(PropertyBase[] properties)
        {
            this.properties = properties;
        }

        /// <summary>
        /// 参照したプロパティを取得します
        /// </summary>
        public PropertyBase[] Properties
        {
            get { return properties; }
        }
    }
}
