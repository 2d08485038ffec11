using System;

namespace syreMex.History {
	/// <summary>
	/// 変更前と変更後の状態をデリゲートと引数で持つヒストリ
	/// </summary>
	/// <remarks>
	/// 元に戻すときは変更前のデリゲートを変更前の引数で、やり直すときは変更後のデリゲートを変更後の引数で呼び出します。
	/// ヒストリの追加を要求するイベントのデータとしてそのまま使えます。
	/// </remarks>
	public class HistoryRange : HistoryEventArgs, IHistory {
		private HistoryType type;
		private Delegate undo;
		private Delegate redo;
		private object[] undoArgs;
		private object[] redoArgs;

		/// <summary>
		/// HistoryRangeを初期化します
		/// </summary>
		/// <param name="undo">元に戻すときに呼び出すデリゲート(nullなら何もしない)</param>
		/// <param name="redo">やり直すときに呼び出すデリゲート(nullなら何もしない)</param>
		/// <param name="undoArgs">元に戻すときの引数</param>
		/// <param name="redoArgs">やり直すときの引数</param>
		/// <param name="type">ヒストリの種類</param>
		public HistoryRange(Delegate undo, Delegate redo, object[] undoArgs, object[] redoArgs, HistoryType type)
			: base(null) {
			this.undo = undo;
			this.redo = redo;
			this.undoArgs = undoArgs;
			this.redoArgs = redoArgs;
			this.type = type;
		}

		/// <summary>
		/// このヒストリ自身を取得します
		/// </summary>
		public override IHistory History {
			get { return this; }
		}

		/// <summary>
		/// ヒストリの種類を取得します
		/// </summary>
		public HistoryType Type {
			get { return type; }
		}

		/// <summary>
		/// 変更を元に戻します
		/// </summary>
		public void Undo() {
			if (undo != null) undo.DynamicInvoke(undoArgs);
		}

		/// <summary>
		/// 元に戻した変更をやり直します
		/// </summary>
		public void Redo() {
			if (redo != null) redo.DynamicInvoke(redoArgs);
		}

		/// <summary>
		/// デリゲートと引数への参照を解放します。以後、元に戻す・やり直しは何もしません
		/// </summary>
		public void Dispose() {
			undo = null;
			redo = null;
			undoArgs = null;
			redoArgs = null;
		}
	}
}
