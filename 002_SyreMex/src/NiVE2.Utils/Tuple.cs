namespace NiVE2.Utils
{
    /// <summary>
    /// 2つの値の組
    /// </summary>
    /// <typeparam name="T1">1つめの値の型</typeparam>
    /// <typeparam name="T2">2つめの値の型</typeparam>
    class Tuple<T1, T2>
    {
        private T1 value1;
        private T2 value2;

        /// <summary>
        /// 値を指定して作成します
        /// </summary>
        /// <param name="value1">1つめの値</param>
        /// <param name="value2">2つめの値</param>
        public Tuple(T1 value1, T2 value2)
        {
            this.value1 = value1;
            this.value2 = value2;
        }

        /// <summary>
        /// 1つめの値
        /// </summary>
        public T1 Value1
        {
            get { return value1; }
        }

        /// <summary>
        /// 2つめの値
        /// </summary>
        public T2 Value2
        {
            get { return value2; }
        }
    }

    /// <summary>
    /// 4つの値の組
    /// </summary>
    /// <typeparam name="T1">1つめの値の型</typeparam>
    /// <typeparam name="T2">2つめの値の型</typeparam>
    /// <typeparam name="T3">3つめの値の型</typeparam>
    /// <typeparam name="T4">4つめの値の型</typeparam>
    class Tuple<T1, T2, T3, T4>
    {
        private T1 value1;
        private T2 value2;
        private T3 value3;
        private T4 value4;

        /// <summary>
        /// 値を指定して作成します
        /// </summary>
        /// <param name="value1">1つめの値</param>
        /// <param name="value2">2つめの値</param>
        /// <param name="value3">3つめの値</param>
        /// <param name="value4">4つめの値</param>
        public Tuple(T1 value1, T2 value2, T3 value3, T4 value4)
        {
            this.value1 = value1;
            this.value2 = value2;
            this.value3 = value3;
            this.value4 = value4;
        }

        /// <summary>
        /// 1つめの値
        /// </summary>
        public T1 Value1
        {
            get { return value1; }
        }

        /// <summary>
        /// 2つめの値
        /// </summary>
        public T2 Value2
        {
            get { return value2; }
        }

        /// <summary>
        /// 3つめの値
        /// </summary>
        public T3 Value3
        {
            get { return value3; }
        }

        /// <summary>
        /// 4つめの値
        /// </summary>
        public T4 Value4
        {
            get { return value4; }
        }
    }
}
