using System;
using System.Drawing;
using syreMex.Plugin.Utils;

namespace syreMex.Plugin.Interface {
	/// <summary>
	/// エフェクトプラグインのインターフェースです
	/// </summary>
	public interface IEffect : IDisposable {
		/// <summary>
		/// プラグイン名を取得します
		/// </summary>
		string PluginName {
			get;
		}

		/// <summary>
		/// エフェクトメニューでの分類を取得します
		/// </summary>
		string Category {
			get;
		}

		/// <summary>
		/// プリセットのプロパティを持つかどうかを取得します
		/// </summary>
		bool PresetProperty {
			get;
		}

		/// <summary>
		/// 対応するメディアの種類を取得します
		/// </summary>
		MediaType CorrespondingType {
			get;
		}

		/// <summary>
		/// ホストと適用するメディアの情報を設定して初期化します
		/// </summary>
		/// <param name="host">ホスト</param>
		/// <param name="info">適用するメディアの情報</param>
		void Initialize(IHost host, MediaInfo info);

		/// <summary>
		/// プロパティを編集するコントロールを取得します
		/// </summary>
		/// <returns>編集コントロールの配列</returns>
		IPropertyEditControl[] GetControls();

		/// <summary>
		/// プロパティの既定値を取得します
		/// </summary>
		/// <returns>プロパティの配列</returns>
		IEffectProperty[] GetDefaultProperty();

		/// <summary>
		/// プリセットのキーフレームを取得します
		/// </summary>
		/// <param name="index">プリセットの番号</param>
		/// <param name="propertyName">プロパティ名</param>
		/// <returns>キーフレームの配列</returns>
		KeyFrame[] GetPresetProperty(int index, string propertyName);

		/// <summary>
		/// 画像にエフェクトを適用します
		/// </summary>
		/// <param name="image">画像</param>
		/// <param name="property">現在のフレームのプロパティ</param>
		/// <returns>処理した画像</returns>
		Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property);

		/// <summary>
		/// 音声にエフェクトを適用します
		/// </summary>
		/// <param name="audio">PCMデータ</param>
		/// <param name="property">現在のフレームのプロパティ</param>
		/// <returns>処理した音声</returns>
		byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property);
	}
}
