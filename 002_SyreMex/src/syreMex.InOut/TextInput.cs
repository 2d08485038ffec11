using System.Drawing;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;

namespace syreMex.InOut{
	/// <summary>
	/// テキストインプット。
	/// 文字はトラックのテキストマテリアル(TextAnimatorMaterial)が描画するので、このインプットはプロジェクトの大きさと長さだけを持ちます
	/// </summary>
	internal class TextInput:IMediaInput{
		private IHost host;
		private string name="";

		#region IMediaInput メンバ
		/// <summary>
		/// プラグインネーム
		/// </summary>
		public string PluginName{
			get{
				return "テキスト";
			}
		}

		/// <summary>
		/// テキストアイテムの名前
		/// </summary>
		public string FileName{
			get{
				return name;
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

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="host">ホスト</param>
		public void Initialize(IHost host){
			this.host=host;
		}

		/// <summary>
		/// テキストアイテムの名前を設定する
		/// </summary>
		/// <param name="file">テキストアイテムの名前</param>
		public bool LoadFile(string file){
			name=file;
			return true;
		}

		/// <summary>
		/// メディアの情報を取得(プロジェクトの大きさ・長さ・フレームレートの画像)
		/// </summary>
		/// <returns>メディアの情報</returns>
		public MediaInfo GetMediaInfo(){
			return new MediaInfo(host.ProjectLength,host.ProjectSize,MediaType.Image,host.ProjectFrameRate);
		}

		/// <summary>
		/// メディアの長さを取得する
		/// </summary>
		public int GetLength(){
			return host.ProjectLength;
		}

		/// <summary>
		/// 指定したフレームのビットマップを取得する(透明な画像。文字はマテリアルが描画する)
		/// </summary>
		/// <param name="index">位置</param>
		/// <returns>ビットマップ</returns>
		public Bitmap GetFrame(int index){
			return PluginUtils.NullImage(host.ProjectSize);
		}

		/// <summary>
		/// メディア再生に必要な音声を取得する(音声はない)
		/// </summary>
		public byte[] GetAudio(){
			return null;
		}

		/// <summary>
		/// メディアの指定されたフレームで再生される音声を取得する(音声はない)
		/// </summary>
		/// <param name="index">フレーム位置</param>
		public byte[] GetFrameAudio(int index){
			return null;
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
