using System;
using System.Collections.Generic;

namespace syreMex.History {
	/// <summary>
	/// キー(順番)で並べた値を、インデックスでも取り出せるリスト
	/// </summary>
	/// <typeparam name="K">キーの型</typeparam>
	/// <typeparam name="V">値の型</typeparam>
	public class IndexSortedList<K, V> {
		private SortedList<K, V> list = new SortedList<K, V>();
		// 追加された順番
		private List<V> order = new List<V>();
		private bool refreshing = false;

		/// <summary>
		/// 持っているキーが古くなり、キーを振り直してほしいときに発生します
		/// </summary>
		public event EventHandler RequestRefresh;

		/// <summary>
		/// 値の数を取得します
		/// </summary>
		public int Count {
			get { return list.Count; }
		}

		/// <summary>
		/// 一番最初に追加された値を取得します(空のときは既定値)
		/// </summary>
		public V Oldest {
			get { return order.Count > 0 ? order[0] : default(V); }
		}

		/// <summary>
		/// キーの順に並べた値を取得します
		/// </summary>
		public IList<V> Values {
			get { return list.Values; }
		}

		/// <summary>
		/// すべての値を取り除きます
		/// </summary>
		public void Clear() {
			list.Clear();
			order.Clear();
		}

		/// <summary>
		/// キーと値を追加します。キーが別の値に使われているときは、キーの振り直しを要求してから追加します
		/// </summary>
		/// <param name="key">キー</param>
		/// <param name="value">値</param>
		public void Add(K key, V value) {
			V old;
			if (list.TryGetValue(key, out old)) {
				if (EqualityComparer<V>.Default.Equals(old, value)) return;
				if (!refreshing) {
					refreshing = true;
					try {
						if (RequestRefresh != null) RequestRefresh(this, EventArgs.Empty);
					} finally {
						refreshing = false;
					}
				}
			}
			int index = list.IndexOfValue(value);
			if (index > -1) {
				list.RemoveAt(index);
				order.Remove(value);
			}
			if (list.TryGetValue(key, out old)) order.Remove(old);
			list[key] = value;
			order.Add(value);
		}

		/// <summary>
		/// 指定したキーの値を取り除きます
		/// </summary>
		/// <param name="key">キー</param>
		/// <returns>取り除いた場合はtrue</returns>
		public bool Remove(K key) {
			V value;
			if (!list.TryGetValue(key, out value)) return false;
			list.Remove(key);
			order.Remove(value);
			return true;
		}

		/// <summary>
		/// 値を持っているかどうかを取得します
		/// </summary>
		public bool ContainsValue(V value) {
			return list.ContainsValue(value);
		}

		/// <summary>
		/// キーの順でindex番目の値を取得します
		/// </summary>
		public V GetValue(int index) {
			return list.Values[index];
		}

		/// <summary>
		/// 値のキーの順でのインデックスを取得します(ない場合は-1)
		/// </summary>
		public int IndexOfValue(V value) {
			return list.IndexOfValue(value);
		}
	}
}
