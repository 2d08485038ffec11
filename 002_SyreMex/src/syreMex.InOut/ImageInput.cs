using System;
using System.Drawing;
using System.Drawing.Imaging;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Interface;

namespace syreMex.InOut{
	/// <summary>
	/// イメージファイルインプット
	/// </summary>
	internal class ImageInput:IMediaInput{
		private Bitmap image;
		private string path="";
		private IHost ho;

		#region IMediaInput メンバ
		/// <summary>
		/// プラグインネーム
		/// </summary>
		public string PluginName{
			get{
				return "ImageInput";
			}
		}
		
		/// <summary>
		/// ファイルパス
		/// </summary>
		public string FileName{
			get{
				return path;
			}
		}

		/// <summary>
		/// 対応ファイルのパターン
		/// </summary>
		public string CorrespondingType{
			get{
				return "イメージファイル(*.bmp,*.gif,*.jpg,*.png,*.tiff,*.emf)|*.bmp;*.gif;*.jpg;*.png;*.tiff;*.emf|ビットマップ(*.bmp)|*.bmp|GIF(*.gif)|*.gif|JPEG(*.jpg)|*.jpg|PNG(*.png)|*.png|TIFF(*.tiff)|*.tiff|拡張メタファイル(*.emf)|*.emf";
			}
		}
		#endregion

		#region IPlugin メンバ

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="host">ホスト</param>
		public void Initialize(IHost host){
			ho=host;
		}

		#endregion

		#region IInput メンバ
		/// <summary>
		/// ファイルをロードする
		/// </summary>
		/// <param name="file">ファイル名</param>
		public bool LoadFile(string file){
			try{
				// Set before the load, so FileName reports the path even when loading fails. The
				// catch turns every exception into false.
				path=file;
				image=new Bitmap(file);
				// Resolution is forced to 72 dpi whatever the file stores.
				image.SetResolution(72,72);
				image=PluginUtils.ConvertBitmap(image);
				return true;
			}catch{
				return false;
			}
		}

		/// <summary>
		/// メディアの情報を取得
		/// </summary>
		public MediaInfo GetMediaInfo(){
			// Needs a successful LoadFile first. With image still null, this throws
			// NullReferenceException.
			return new MediaInfo(2,image.Size,MediaType.Image,0.0);
		}

		/// <summary>
		/// メディアの長さを取得する
		/// </summary>
		public int GetLength(){
			// 5.0 times the project frame rate, rounded half to even. 29.97 gives 149.85, which
			// becomes 150. 12.5 gives 62.5, which becomes 62. Initialize must have set ho first.
			return (int)Math.Round(5.0*ho.ProjectFrameRate,0,MidpointRounding.ToEven);
		}

		/// <summary>
		/// 指定したフレームのビットマップを取得する
		/// </summary>
		/// <param name="index">位置</param>
		/// <returns>ビットマップ</returns>
		public Bitmap GetFrame(int index){
			// index is ignored. Each call returns a new clone that the caller owns and disposes,
			// so the cached image is never handed out.
			return (Bitmap)image.Clone();
		}

		/// <summary>
		/// メディア再生に必要な音声を取得する
		/// </summary>
		public byte[] GetAudio(){
			throw new NotImplementedException();
		}

		/// <summary>
		/// メディアの指定されたフレームで再生される音声を取得する
		/// </summary>
		/// <param name="index">フレーム位置</param>
		public byte[] GetFrameAudio(int index){
			throw new NotImplementedException();
		}
		#endregion

		#region IDisposable メンバ
		/// <summary>
		/// プラグインが使用したリソースを解放する
		/// </summary>
		public void Dispose(){
			// The null check covers Dispose being called before any successful LoadFile.
			if(image!=null)
				image.Dispose();
		}
		#endregion
	}
}
