using System;
using System.Drawing;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Interface;

namespace syreMex.InOut{
	/// <summary>
	/// カメラインプット
	/// </summary>
	internal class CameraInput:IMediaInput{
		#region IMediaInput メンバ
		/// <summary>
		/// プラグインネーム
		/// </summary>
		public string PluginName{
			get{
				return "CameraInput";
			}
		}
		
		/// <summary>
		/// ファイルパス
		/// </summary>
		public string FileName{
			get{
				// A fixed label, not a path. It never changes with what LoadFile is given.
				return "カメラ";
			}
		}

		/// <summary>
		/// 対応ファイルのパターン
		/// </summary>
		public string CorrespondingType{
			get{
				return "";
			}
		}
		#endregion

		#region IPlugin メンバ

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="host">ホスト</param>
		public void Initialize(IHost host){
		}

		#endregion

		#region IInput メンバ
		/// <summary>
		/// ファイルをロードする
		/// </summary>
		/// <param name="file">ファイル名</param>
		public bool LoadFile(string file){
			// Accepts any argument, null included, and never reports failure.
			return true;
		}

		/// <summary>
		/// メディアの情報を取得
		/// </summary>
		/// <returns>メディアの情報</returns>
		public MediaInfo GetMediaInfo(){
			return new MediaInfo(600,new Size(1,1),MediaType.Camera,30.0);
		}

		/// <summary>
		/// メディアの長さを取得する
		/// </summary>
		public int GetLength(){
			return 600;
		}

		/// <summary>
		/// 指定したフレームのビットマップを取得する
		/// </summary>
		/// <param name="index">位置</param>
		/// <returns>ビットマップ</returns>
		public Bitmap GetFrame(int index){
			// index is ignored. Every frame is PluginUtils.NullImage(1,1).
			return PluginUtils.NullImage(1,1);
		}

		/// <summary>
		/// メディア再生に必要な音声を取得する
		/// </summary>
		public byte[] GetAudio(){
			// No audio. Callers get null, not an empty array.
			return null;
		}

		/// <summary>
		/// メディアの指定されたフレームで再生される音声を取得する
		/// </summary>
		/// <param name="index">フレーム位置</param>
		public byte[] GetFrameAudio(int index){
			// Throws on every call, unlike GetAudio, which returns null.
			throw new NotImplementedException();
		}
		#endregion

		#region IDisposable メンバ
		/// <summary>
		/// プラグインが使用したリソースを解放する
		/// </summary>
		public void Dispose(){
		}
		#endregion
	}
}
