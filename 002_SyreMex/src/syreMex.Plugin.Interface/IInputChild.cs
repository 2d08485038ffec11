namespace syreMex.Plugin.Interface {
	/// <summary>
	/// IMediaInput2 が返す子のメディアのインターフェースです
	/// </summary>
	public interface IInputChild {
		/// <summary>
		/// 親のメディアを取得します
		/// </summary>
		IMediaInput Parent {
			get;
		}

		/// <summary>
		/// 親の中でこのメディアを識別するコードを取得します
		/// </summary>
		long InputCode {
			get;
		}
	}
}
