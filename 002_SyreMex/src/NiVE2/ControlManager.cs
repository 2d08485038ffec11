using System;
using System.Collections.Generic;
using NiVE2.Data;

namespace NiVE2
{
	/// <summary>
	/// 表示しているコントロールを管理します。
	/// </summary>
	class ControlManager : IDisposable
	{
		#region Variable...

		/// <summary>
		/// Managerのインスタンス
		/// </summary>
		private static readonly ControlManager manager = new ControlManager();

		/// <summary>
		/// 初期化されたかどうか
		/// </summary>
		private static bool initialized = false;

		/// <summary>
		/// コントロール
		/// </summary>
		private Dictionary<int, IManagedControl>	controls;
		#endregion

		#region Constructor...

		/// <summary>
		/// Managerクラスの新しいインスタンスを作成します。
		/// </summary>
		private ControlManager()
		{
			// Keys are ItemCode values, so only one control per code can be registered at a time.
			this.controls = new Dictionary<int, IManagedControl>();
			initialized = true;
		}
		#endregion
		
		#region Property...

		/// <summary>
		/// ControlManagerのインスタンスを取得します。
		/// </summary>
		public static ControlManager Manager
		{
			get
			{
				return manager;
			}
		}
		#endregion

		#region Process...

		/// <summary>
		/// 初期化されたかどうかを返します。
		/// </summary>
		/// <returns></returns>
		public static bool Initialize()
		{
			return initialized;
		}

		/// <summary>
		/// コントロールを管理対象に追加します。
		/// </summary>
		/// <param name="control">コントロール</param>
		public void AddControl(IManagedControl control)
		{
			// Dictionary.Add throws ArgumentException when another control already holds this
			// ItemCode, and then the Disposed handler is never attached.
			this.controls.Add(control.ItemCode, control);
			control.Disposed += new EventHandler(control_Disposed);
		}

		/// <summary>
		/// コントロールを管理対象外にします。この操作は、コントロールが破棄される時に自動的に行われます。
		/// </summary>
		/// <param name="control">コントロール</param>
		public void RemoveControl(IManagedControl control)
		{
			// Removing a handler that was never attached and removing an absent key both do
			// nothing, so this is a no-op for an unregistered control.
			control.Disposed -= new EventHandler(control_Disposed);
			this.controls.Remove(control.ItemCode);
		}

		/// <summary>
		/// 指定したコード番号を参照するキーを保持するコントロールを取得します。
		/// </summary>
		/// <param name="code">一意なコード番号</param>
		/// <returns></returns>
		public IManagedControl GetCompositionControl(int code)
		{
			// Returns null rather than throwing when no control is registered under the code.
			if (controls.ContainsKey(code))
				return controls[code];
			return null;
		}

		/// <summary>
		/// コントロールが破棄された時に、再び破棄されないようにイベントを削除します。
		/// </summary>
		/// <param name="sender">コントロール</param>
		/// <param name="e">イベント引数</param>
		private void control_Disposed(object sender, EventArgs e)
		{
			IManagedControl control = (IManagedControl)sender;
			control.Disposed -= new EventHandler(control_Disposed);
			this.controls.Remove(control.ItemCode);
		}

		/// <summary>
		/// このクラス使用したすべてのリソースを破棄します
		/// </summary>
		public void Dispose()
		{
			if (initialized)
			{
				// Keys are copied first because disposing a control raises Disposed, and its
				// handler removes the entry. Enumerating the dictionary directly while that
				// happens would throw.
				int[] keys = new int[this.controls.Count];
				this.controls.Keys.CopyTo(keys, 0);
				for (int i = 0; i < keys.Length; ++i)
					this.controls[keys[i]].Dispose();
			}
		}
		#endregion
	}
}
