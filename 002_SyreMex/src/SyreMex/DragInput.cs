namespace syreMex
{
	/// <summary>
	/// アイテムウインドウからドラッグされるアイテムです ("syreMex.DragInput" の形式で渡されます)
	/// </summary>
	class DragInput
	{
		InputElementBase[] items;
		string directory;

		/// <summary>
		/// 同じフォルダにあるアイテムで初期化します
		/// </summary>
		/// <param name="items">ドラッグするアイテム</param>
		/// <param name="directory">アイテムのあるフォルダのパス</param>
		public DragInput(InputElementBase[] items, string directory)
		{
			this.items = items;
			this.directory = directory;
		}

		/// <summary>
		/// ドラッグするアイテム
		/// </summary>
		public InputElementBase[] Items
		{
			get { return items; }
		}

		/// <summary>
		/// アイテムの数
		/// </summary>
		public int Length
		{
			get { return items.Length; }
		}

		/// <summary>
		/// アイテムのあるフォルダのパス
		/// </summary>
		public string Directory
		{
			get { return directory; }
		}
	}
}
