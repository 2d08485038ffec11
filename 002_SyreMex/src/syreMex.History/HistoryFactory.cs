using System;

namespace syreMex.History {
	/// <summary>
	/// デリゲートと引数からヒストリを作成します
	/// </summary>
	public static class HistoryFactory {
		/// <summary>
		/// 元に戻す・やり直しで何もしないヒストリを作成します
		/// </summary>
		/// <param name="method">null、又は引数のないデリゲート</param>
		public static HistoryRange MakeSingle(Delegate method) {
			return MakeSingle(method, null, null, default(HistoryType));
		}

		/// <summary>
		/// ひとつのデリゲートを引数を変えて呼び出すヒストリを作成します
		/// </summary>
		/// <param name="method">元に戻す・やり直しで呼び出すデリゲート</param>
		/// <param name="undoArgs">元に戻すときの引数</param>
		/// <param name="redoArgs">やり直すときの引数</param>
		public static HistoryRange MakeSingle(Delegate method, object[] undoArgs, object[] redoArgs) {
			return MakeSingle(method, undoArgs, redoArgs, default(HistoryType));
		}

		/// <summary>
		/// ひとつのデリゲートを引数を変えて呼び出すヒストリを作成します
		/// </summary>
		/// <param name="method">元に戻す・やり直しで呼び出すデリゲート</param>
		/// <param name="undoArgs">元に戻すときの引数</param>
		/// <param name="redoArgs">やり直すときの引数</param>
		/// <param name="type">ヒストリの種類</param>
		public static HistoryRange MakeSingle(Delegate method, object[] undoArgs, object[] redoArgs, HistoryType type) {
			return new HistoryRange(method, method, undoArgs, redoArgs, type);
		}

		/// <summary>
		/// 元に戻すときとやり直すときで別のデリゲートを呼び出すヒストリを作成します
		/// </summary>
		/// <param name="undo">元に戻すときに呼び出すデリゲート</param>
		/// <param name="redo">やり直すときに呼び出すデリゲート</param>
		/// <param name="undoArgs">元に戻すときの引数</param>
		/// <param name="redoArgs">やり直すときの引数</param>
		public static HistoryRange MakeDual(Delegate undo, Delegate redo, object[] undoArgs, object[] redoArgs) {
			return MakeDual(undo, redo, undoArgs, redoArgs, default(HistoryType));
		}

		/// <summary>
		/// 元に戻すときとやり直すときで別のデリゲートを呼び出すヒストリを作成します
		/// </summary>
		/// <param name="undo">元に戻すときに呼び出すデリゲート</param>
		/// <param name="redo">やり直すときに呼び出すデリゲート</param>
		/// <param name="undoArgs">元に戻すときの引数</param>
		/// <param name="redoArgs">やり直すときの引数</param>
		/// <param name="type">ヒストリの種類</param>
		public static HistoryRange MakeDual(Delegate undo, Delegate redo, object[] undoArgs, object[] redoArgs, HistoryType type) {
			return new HistoryRange(undo, redo, undoArgs, redoArgs, type);
		}
	}
}
