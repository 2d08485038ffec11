using System;
using syreMex.History;
using syreMex.Plugin.Utils;

namespace syreMex.Plugin.Interface {
	/// <summary>
	/// タイムラインのトラックに並べてプロパティを編集するコントロールのインターフェースです
	/// </summary>
	public interface IPropertyEditControl {
		/// <summary>
		/// 編集するプロパティの名前を取得します
		/// </summary>
		string PropertyName {
			get;
		}

		/// <summary>
		/// タイムラインの長さ(フレーム数)を取得又は設定します
		/// </summary>
		int Length {
			get;
			set;
		}

		/// <summary>
		/// タイムラインの表示を始めるフレームを取得又は設定します
		/// </summary>
		int Position {
			get;
			set;
		}

		/// <summary>
		/// カーソルのあるフレームを取得又は設定します
		/// </summary>
		int CursorPoint {
			get;
			set;
		}

		/// <summary>
		/// タイムライン部分が始まる横位置を取得又は設定します
		/// </summary>
		int SplitterDistance {
			get;
			set;
		}

		/// <summary>
		/// プロパティが変更され、ヒストリの追加を要求するときに発生します
		/// </summary>
		event EventHandler<HistoryEventArgs> HistoryRequest;

		/// <summary>
		/// 指定したフレームでのプロパティを取得します
		/// </summary>
		/// <param name="index">フレーム番号</param>
		/// <returns>プロパティ</returns>
		IEffectProperty GetProperty(int index);

		/// <summary>
		/// 初期値のプロパティを設定します
		/// </summary>
		/// <param name="property">プロパティ</param>
		void SetDefaultProperty(IEffectProperty property);

		/// <summary>
		/// 保存するキーフレームを取得します
		/// </summary>
		/// <returns>キーフレーム</returns>
		KeyFrame[] GetKeyFrames();

		/// <summary>
		/// 読み込んだキーフレームを設定します
		/// </summary>
		/// <param name="frames">キーフレーム</param>
		void SetKeyFrames(KeyFrame[] frames);
	}
}
