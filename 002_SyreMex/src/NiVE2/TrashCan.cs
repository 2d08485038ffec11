/*
 * Holds weak references to dumped objects, so holding them here does not keep them alive. Clear
 * disposes each dumped object that is still alive and IDisposable, and skips those already
 * collected. Any exception from a Dispose is swallowed, so the rest are still handled. The list is
 * then emptied.
 */
using System;
using System.Collections.Generic;

namespace NiVE2
{
	/// <summary>
	/// ごみ箱。システムから参照をもらえないオブジェクトを入れることでDisposeを要求できます。
	/// </summary>
	class TrashCan : IDisposable
	{
		#region フィールド
		private List<WeakReference> trashList = new List<WeakReference>();
		#endregion

		#region メソッド
		/// <summary>
		/// ごみ箱にオブジェクトを入れます
		/// </summary>
		/// <param name="garbage">ごみ（Disposable限定）</param>
		public void Dump(object garbage)
		{
			this.trashList.Add(new WeakReference(garbage));
		}

		/// <summary>
		/// ごみ箱を捨てます
		/// </summary>
		public void Clear()
		{
			for (int i = 0; i < this.trashList.Count; i++)
			{
				try
				{
					if (this.trashList[i].IsAlive && (this.trashList[i].Target is IDisposable))
					{
						// Target is read again here; the null check covers the object being
						// collected after the IsAlive test.
						IDisposable disp = this.trashList[i].Target as IDisposable;
						if (disp != null)
						{
							disp.Dispose();
						}
					}
				}
				catch { }
			}
			this.trashList.Clear();
		}
		#endregion
		#region IDisposable メンバー

		/// <summary>ごみを捨てます</summary>
		public void Dispose()
		{
			this.Clear();
		}

		#endregion
	}
}
