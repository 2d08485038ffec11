/*
 * Two generic event data types. HaveValueEventArgs carries one read-only value.
 * RequestValueEventArgs also has a writable Result, which a handler sets and the raiser reads back
 * once the event returns.
 */
using System;

namespace NiVE2
{
	/// <summary>単一の値を格納するのに使うイベント引数クラス</summary>
	/// <typeparam name="T">値の型</typeparam>
	internal class HaveValueEventArgs<T> : EventArgs
	{
		#region フィールド
		private T v = default(T);
		#endregion
		#region メソッド
		/// <summary>値を格納する</summary>
		/// <param name="value">格納する値</param>
		public HaveValueEventArgs(T value)
		{
			this.v = value;
		}
		#endregion
		#region プロパティ
		/// <summary>格納している値</summary>
		public T Value
		{
			get { return this.v; }
		}
		#endregion
	}

	/// <summary>単一の値を格納し、指定されたものを返すのに使うイベント引数クラス</summary>
	/// <typeparam name="T">値の型</typeparam>
	/// <typeparam name="TResult">返す値の型</typeparam>
	internal class RequestValueEventArgs<T, TResult> : EventArgs
	{
		#region フィールド
		private T v = default(T);
		/// <summary>
		/// If no handler sets Result, the raiser reads default(TResult), such as null or zero.
		/// </summary>
		private TResult result = default(TResult);
		#endregion
		#region メソッド
		/// <summary>値を格納する</summary>
		/// <param name="value">格納する値</param>
		public RequestValueEventArgs(T value)
		{
			this.v = value;
		}
		#endregion
		#region プロパティ
		/// <summary>格納している値</summary>
		public T Value
		{
			get { return this.v; }
		}

		/// <summary>返す値</summary>
		public TResult Result
		{
			get { return this.result; }
			set { this.result = value; }
		}
		#endregion
	}
}
