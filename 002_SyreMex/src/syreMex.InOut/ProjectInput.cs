using System;
using System.Xml.Serialization;
using System.Drawing;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Interface;

namespace syreMex.InOut{
	/// <summary>
	/// nvpプロジェクトファイルのインプット
	/// </summary>
	internal class ProjectInput:IMediaInput{
		private string path="";
		private InternalIHost ho;
		private ProjectReader reader;

		#region IMediaInput メンバ
		/// <summary>
		/// プラグインネーム
		/// </summary>
		public string PluginName{
			get{
				return "ProjectInput";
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
				return "プロジェクトファイル(*.nvp)|*.nvp";
			}
		}
		#endregion

		#region IPlugin メンバ

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="host">ホスト</param>
		public void Initialize(IHost host){
			// The host must be an InternalIHost, or this throws InvalidCastException.
			ho=(InternalIHost)host;
		}

		#endregion

		#region IInput メンバ
		/// <summary>
		/// ファイルをロードする
		/// </summary>
		/// <param name="file">ファイル名</param>
		public bool LoadFile(string file){
			// Must run before the other members, which all use reader.
			path=file;
			reader=new ProjectReader(ho);
			return reader.Load(file,ho.ProjectCode);
		}

		/// <summary>
		/// メディアの情報を取得
		/// </summary>
		/// <returns>メディア情報</returns>
		public MediaInfo GetMediaInfo(){
			return new syreMex.Plugin.Utils.MediaInfo(reader.ProjectLength,reader.ProjectSize,MediaType.Video,reader.ProjectFrameRate);
		}

		/// <summary>
		/// メディアの長さを取得する
		/// </summary>
		public int GetLength(){
			// Project time times the project frame rate, rounded away from zero. For example, 12.5
			// s at 30 fps gives 375.
			return (int)Math.Round(reader.Time*ho.ProjectFrameRate,0,MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// 指定したフレームのビットマップを取得する
		/// </summary>
		/// <param name="index">位置</param>
		/// <returns>ビットマップ</returns>
		public Bitmap GetFrame(int index){
			// レートを考慮
			return reader.GetImage(Plugin.Utils.PluginUtils.FrameIndex(reader.ProjectFrameRate,ho.ProjectFrameRate,index));
		}

		/// <summary>
		/// メディア再生に必要な音声を取得する
		/// </summary>
		public byte[] GetAudio(){
			// Returns null when the project has no audio.
			if(reader.CheckAudio()){
				return reader.GetAudio();
			}else{
				return null;
			}
		}

		/// <summary>
		/// メディアの指定されたフレームで再生される音声を取得する
		/// </summary>
		/// <param name="index">フレーム位置</param>
		public byte[] GetFrameAudio(int index){
			// Always throws; use GetAudio.
			throw new NotImplementedException();
		}
		#endregion

		#region IDisposable メンバ
		/// <summary>
		/// プラグインが使用したリソースを解放する
		/// </summary>
		public void Dispose(){
			// Does nothing if LoadFile never ran.
			if(reader!=null)
				reader.Dispose();
		}
		#endregion
	}
}
