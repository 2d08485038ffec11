namespace syreMex.History {
	/// <summary>
	/// ヒストリの種類
	/// </summary>
	public enum HistoryType {
		/// <summary>新規/開く</summary>
		NewOpen,
		/// <summary>プロジェクトの設定変更</summary>
		SettingChanged,
		/// <summary>アイテムの読み込み</summary>
		InputItem,
		/// <summary>アイテムの削除</summary>
		RemoveItem,
		/// <summary>トラックの位置変更</summary>
		MoveTimeline,
		/// <summary>トラックの開始位置の変更</summary>
		StartChange,
		/// <summary>トラックの終了位置の変更</summary>
		EndChange,
		/// <summary>トラックの追加</summary>
		AddTimeline,
		/// <summary>トラックの削除</summary>
		RemoveTimeline,
		/// <summary>アイテムの削除に伴うトラックの削除</summary>
		ItemRemove,
		/// <summary>トラックのデュレーションの変更</summary>
		DurationChanged,
		/// <summary>トラックの順番の変更</summary>
		TimelineNumberChange,
		/// <summary>プロジェクト設定変更に伴うプロパティ変更</summary>
		PropertyTrans,
		/// <summary>トラックの切り取り</summary>
		TimelineCut,
		/// <summary>トラックの貼り付け</summary>
		TimelinePaste,
		/// <summary>トラックの有効・無効の変更</summary>
		TimelineEnableChange,
		/// <summary>マテリアルのプロパティの変更</summary>
		MaterialProperty,
		/// <summary>トラック削除に伴うマテリアルのプロパティの変更</summary>
		MaterialPropertyTrans,
		/// <summary>トラックのリネーム</summary>
		TimelineRename,
		/// <summary>トラックのアイテムの入れ替え</summary>
		TimelineChangeItem,
		/// <summary>エフェクトの追加</summary>
		AddEffect,
		/// <summary>エフェクトの削除</summary>
		RemoveEffect,
		/// <summary>エフェクトのプロパティの変更</summary>
		EffectProperty,
		/// <summary>エフェクトの順番の変更</summary>
		EffectTurnChange,
		/// <summary>エフェクトの切り取り</summary>
		EffectCut,
		/// <summary>エフェクトの貼り付け</summary>
		EffectPaste,
		/// <summary>エフェクトの有効・無効の変更</summary>
		EffectEnableChange,
		/// <summary>キーフレームの追加</summary>
		AddKeyFrame,
		/// <summary>キーフレームの削除</summary>
		RemoveKeyFrame,
		/// <summary>キーフレームタイプの変更</summary>
		KeyFrameTypeChange,
		/// <summary>キーフレームの位置の変更</summary>
		MoveKeyFrame,
		/// <summary>エクスプレッションの変更</summary>
		ExpressionChange,
		/// <summary>エクスプレッションの有効・無効の変更</summary>
		ExpressionEnableChange,

		/// <summary>トラックの追加</summary>
		Timeline_AddTimeline = AddTimeline,
		/// <summary>トラックの削除</summary>
		Timeline_RemoveTimeline = RemoveTimeline,
		/// <summary>すべてのトラックの削除</summary>
		Timeline_RemoveAllTimeline = ItemRemove,
		/// <summary>トラックの切り取り</summary>
		Timeline_TrackCut = TimelineCut,
		/// <summary>トラックの貼り付け</summary>
		Timeline_TrackPaste = TimelinePaste,
		/// <summary>トラックの順番の変更</summary>
		Timeline_TrackMove = TimelineNumberChange,
		/// <summary>トラックの有効・無効の変更</summary>
		Timeline_TrackEnabled = TimelineEnableChange,
		/// <summary>トラックのメディアの入れ替え</summary>
		Timeline_ChangeMedia = TimelineChangeItem,
		/// <summary>親トラックの削除に伴う変更</summary>
		Timeline_ParentRemove = MaterialPropertyTrans,
		/// <summary>エクスプレッションの対象(エフェクト・マテリアル)の項目の変更</summary>
		ExpressionItemType = ExpressionEnableChange + 1,
		/// <summary>チェックボックスの変更</summary>
		CheckBoxType,
		/// <summary>テキストマテリアルの変更</summary>
		TextMaterialData,
		/// <summary>3Dマテリアルの変更</summary>
		Change3DMaterial
	}
}
