using System;

namespace syreMex.Plugin.Utils {
	/// <summary>
	/// メディアの種類を表します
	/// </summary>
	[Flags]
	public enum MediaType {
		/// <summary>
		/// なし
		/// </summary>
		Empty = 0,
		/// <summary>
		/// 画像
		/// </summary>
		Image = 1,
		/// <summary>
		/// 画像 (Image と同じ)
		/// </summary>
		IMAGE = Image,
		/// <summary>
		/// 動画
		/// </summary>
		Movie = 1 << 1,
		/// <summary>
		/// 動画 (Movie と同じ)
		/// </summary>
		Video = Movie,
		/// <summary>
		/// 音声
		/// </summary>
		Sound = 1 << 2,
		/// <summary>
		/// 音声 (Sound と同じ)
		/// </summary>
		Music = Sound,
		/// <summary>
		/// 音声 (Sound と同じ)
		/// </summary>
		Audio = Sound,
		/// <summary>
		/// カメラ
		/// </summary>
		Camera = 1 << 3,
		/// <summary>
		/// 映像と音声を合成したもの (コンポジション等)
		/// </summary>
		AVMix = 1 << 4,
		/// <summary>
		/// タイムラインから生成されるもの
		/// </summary>
		Timeline = 1 << 5,
		/// <summary>
		/// フレーム毎に内容が更新されるレイヤー
		/// </summary>
		UpdateLayer = 1 << 6,
		/// <summary>
		/// OpenGL で描画されるもの
		/// </summary>
		OpenGL = 1 << 7,
		/// <summary>
		/// ファイルを持たない生成画像 (単色画像等)
		/// </summary>
		HasImage = 1 << 8,
		/// <summary>
		/// 複数の画像
		/// </summary>
		MultiImage = 1 << 9,
		/// <summary>
		/// コンポジションの子
		/// </summary>
		CompositionChild = 1 << 10,
		/// <summary>
		/// 自分自身を子に持つもの
		/// </summary>
		SelfChild = 1 << 11,
		/// <summary>
		/// 画像と音声を出力するもの (出力では Movie と同じ)
		/// </summary>
		ImageSoundAudio = Movie,
		/// <summary>
		/// 画像を持つ全てのメディア (エフェクトの対応形式)
		/// </summary>
		VideoCoverable = Image | Movie | AVMix | HasImage,
		/// <summary>
		/// 3D を含む画像を持つ全てのメディア
		/// </summary>
		Video3D = VideoCoverable | OpenGL
	}
}
