/*
 * Holds one process-wide processor count for parallel work. It starts at
 * Environment.ProcessorCount, and the setter stores any value as given.
 */
namespace NiVE2.Utils.Threading
{
    /// <summary>
    /// 並列処理の設定
    /// </summary>
    static class Parallel
    {
        private static int useProcessorCount = System.Environment.ProcessorCount;

        /// <summary>
        /// 並列処理で使うプロセッサの数
        /// </summary>
        public static int UseProcessorCount
        {
            get { return useProcessorCount; }
            set { useProcessorCount = value; }
        }
    }
}
