/*
 * Wraps a Dictionary and offers only lookup, count, key and value views, and enumeration, with no
 * member that adds or removes. It keeps a reference to the dictionary rather than a copy, so
 * changes made through other references show through.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace NiVE2.Utils
{
    /// <summary>
    /// 読み取り専用の辞書
    /// </summary>
    /// <typeparam name="TKey">キーの型</typeparam>
    /// <typeparam name="TValue">値の型</typeparam>
    public class ReadOnlyDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        private Dictionary<TKey, TValue> dictionary;

        /// <summary>
        /// 辞書を包んで作成します
        /// </summary>
        /// <param name="dictionary">元の辞書</param>
        public ReadOnlyDictionary(Dictionary<TKey, TValue> dictionary)
        {
            this.dictionary = dictionary;
        }

        /// <summary>
        /// キーに対応する値
        /// </summary>
        public TValue this[TKey key]
        {
            // Throws KeyNotFoundException for an absent key, so check ContainsKey first when the
            // key may be missing.
            get { return dictionary[key]; }
        }

        /// <summary>
        /// 要素数
        /// </summary>
        public int Count
        {
            get { return dictionary.Count; }
        }

        /// <summary>
        /// キーの一覧
        /// </summary>
        public ICollection<TKey> Keys
        {
            // The dictionary's own live key collection; its ICollection Add and Remove throw
            // NotSupportedException.
            get { return dictionary.Keys; }
        }

        /// <summary>
        /// 値の一覧
        /// </summary>
        public ICollection<TValue> Values
        {
            get { return dictionary.Values; }
        }

        /// <summary>
        /// キーが含まれているかどうか
        /// </summary>
        public bool ContainsKey(TKey key)
        {
            return dictionary.ContainsKey(key);
        }

        /// <summary>
        /// 値が含まれているかどうか
        /// </summary>
        public bool Contains(TValue value)
        {
            // ContainsValue scans every entry, so its cost grows with Count, unlike the hashed
            // ContainsKey.
            return dictionary.ContainsValue(value);
        }

        /// <summary>
        /// キーを配列で返す
        /// </summary>
        public TKey[] GetKeyArray()
        {
            // Copies the keys into a new array, a snapshot that later changes to the dictionary do
            // not affect, unlike Keys.
            TKey[] keys = new TKey[dictionary.Count];
            dictionary.Keys.CopyTo(keys, 0);
            return keys;
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // Changing the wrapped dictionary while this enumerator is in use makes the next
            // MoveNext throw InvalidOperationException.
            return dictionary.GetEnumerator();
        }

        /// <summary>
        /// Non-generic form for callers using plain IEnumerable; it returns the same dictionary
        /// enumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return dictionary.GetEnumerator();
        }
    }
}
