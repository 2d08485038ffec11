using System;
using System.Drawing;
using syreMex.History;
using syreMex.Plugin.Utils;

namespace syreMex{
	/// <summary>
	/// プレビューウィンドウのレンダラーインターフェース
	/// </summary>
	internal interface IRenderer:IDisposable{
		/// <summary>
		/// ヒストリ登録リクエストイベント
		/// </summary>
		event EventHandler<HistoryEventArgs> HistoryRequest;

		/// <summary>
		/// 画像の描写
		/// </summary>
		/// <param name="image">描写する画像</param>
		/// <param name="material">マテリアル</param>
		/// <param name="index">インデックス</param>
		void RenderingImage(AnchorImage image,MaterialTimeline material,int index);

		/// <summary>
		/// イメージの取得
		/// </summary>
		Bitmap GetImage();

		/// <summary>
		/// イメージのクリア
		/// </summary>
		void ClearImage();

		/// <summary>
		/// プロジェクトサイズ
		/// </summary>
		/// <param name="size">プロジェクトサイズ</param>
		void SetProjectSize(Size size);
		
		/// <summary>
		/// カメラを設定する
		/// </summary>
		/// <param name="cam">カメラマテリアル</param>
		void SetCamera(MaterialTimeline cam);

		/// <summary>
		/// レンダラー設定を開く
		/// </summary>
		void Setting();

		/// <summary>
		/// レンダラー設定の取得
		/// </summary>
		object GetSetting();

		/// <summary>
		/// レンダラー設定の復元
		/// </summary>
		/// <param name="setting">レンダラー設定</param>
		void SetSetting(object setting);
	}
}
