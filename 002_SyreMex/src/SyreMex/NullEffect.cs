using System;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Interface;

namespace syreMex{
	/// <summary>
	/// ヌルエフェクト
	/// </summary>
	internal class NullEffect:IEffect{
		#region IEffect メンバ
		/// <summary>
		/// プラグインネーム
		/// </summary>
		public string PluginName{
			// Every member of this class, Dispose included, throws NotImplementedException. An
			// instance can fill an IEffect slot, but no member may be called on it.
			get{
				throw new System.NotImplementedException();
			}
		}
		/// <summary>
		/// エフェクトのカテゴリ名
		/// </summary>
		public string Category{
			get{
				throw new System.NotImplementedException();
			}
		}
		/// <summary>
		/// プリセットの使用
		/// </summary>
		public bool PresetProperty{
			get{
				throw new System.NotImplementedException();
			}
		}
		/// <summary>
		/// 対応するメディアのタイプ
		/// </summary>
		public MediaType CorrespondingType{
			get{
				throw new System.NotImplementedException();
			}
		}
		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="host">ホスト</param>
		/// <param name="info">対応するメディアの情報</param>
		public void Initialize(IHost host, MediaInfo info){
			// Initialize throws too, so anything that initializes each effect it holds must skip
			// this type.
			throw new System.NotImplementedException();
		}
		/// <summary>
		/// 編集コントロールを取得する
		/// </summary>
		/// <returns>エフェクトのプロパティを設定するコントロール</returns>
		public IPropertyEditControl[] GetControls(){
			throw new System.NotImplementedException();
		}
		/// <summary>
		/// エフェクトの初期プロパティを取得する
		/// </summary>
		/// <returns>プロパティ</returns>
		public IEffectProperty[] GetDefaultProperty(){
			throw new System.NotImplementedException();
		}
		/// <summary>
		/// エフェクトのプリセットプロパティを取得する
		/// </summary>
		/// <param name="index">プリセットのインデックス</param>
		/// <param name="propertyName">プロパティ名</param>
		/// <returns>キーフレーム</returns>
		public KeyFrame[] GetPresetProperty(int index, string propertyName){
			throw new System.NotImplementedException();
		}
		/// <summary>
		/// エフェクトの効果をイメージに追加する
		/// </summary>
		/// <param name="image">画像</param>
		/// <param name="property">エフェクトのプロパティ</param>
		/// <returns>プロパティを適用した画像</returns>
		public System.Drawing.Bitmap ProcessingImage(System.Drawing.Bitmap image, IEffectProperty[] property){
			// Returns no image. A render pass that calls this throws here.
			throw new System.NotImplementedException();
		}
		/// <summary>
		/// エフェクトの効果を音声に追加する
		/// </summary>
		/// <param name="audio">サウンドデータ</param>
		/// <param name="property">エフェクトのプロパティ</param>
		/// <returns>プロパティを適用した音声データ</returns>
		public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property){
			throw new System.NotImplementedException();
		}
		#endregion

		#region IDisposable メンバ
		/// <summary>
		/// プラグインが使用したリソースを解放する
		/// </summary>
		public void Dispose(){
			// Dispose throws as well, so a using block or a disposal loop fails when it reaches an
			// instance of this class.
			throw new System.NotImplementedException();
		}
		#endregion
	}
}
