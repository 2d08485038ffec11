/*
 * Fixed operation names shown in the history list, one string constant for each kind of editing
 * action. The English names follow verbs such as Add, Change, Move, Clone, Cut, Paste and Remove,
 * and each Japanese text says the same thing. Being const, each value is embedded wherever it is
 * used instead of being looked up at run time.
 */
namespace NiVE2.Utils.History
{
    /// <summary>
    /// ヒストリーに表示する操作名
    /// </summary>
    static class HistoryMessage
    {
        public const string AddEffect = "エフェクトの追加";
        public const string AddItem = "アイテムの追加";
        public const string AddKeyFrame = "キーフレームの追加";
        public const string AddLayer = "レイヤーの追加";
        public const string ChangeCompositionSetting = "コンポジション設定の変更";
        public const string ChangeDuration = "デュレーションの変更";
        public const string ChangeEffectName = "エフェクト名の変更";
        public const string ChangeEffectTurn = "エフェクトの順序の変更";
        public const string ChangeEnableEffect = "エフェクトの有効・無効の切り替え";
        public const string ChangeEnableExpression = "エクスプレッションの有効・無効の切り替え";
        public const string ChangeEnableShy = "シャイの切り替え";
        public const string ChangeExpressionCode = "エクスプレッションの変更";
        public const string ChangeInput = "ソースの置き換え";
        public const string ChangeLayerName = "レイヤー名の変更";
        public const string ChangeLayerSwitch = "レイヤースイッチの変更";
        public const string ChangeLayerTurn = "レイヤーの順序の変更";
        public const string ChangeParentLayer = "親レイヤーの変更";
        public const string ChangeProperty = "プロパティの変更";
        public const string ChangePropertyScriptCode = "プロパティスクリプトの変更";
        public const string ChangeRendererSetting = "レンダラ設定の変更";
        public const string ChangeResolutionRate = "解像度の変更";
        public const string CloneEffect = "エフェクトの複製";
        public const string CloneLayer = "レイヤーの複製";
        public const string CutEffect = "エフェクトの切り取り";
        public const string CutLayer = "レイヤーの切り取り";
        public const string DivideLayer = "レイヤーの分割";
        public const string LoadEffectPreset = "エフェクトプリセットの読み込み";
        public const string MoveInPoint = "インポイントの移動";
        /// <summary>
        /// Moves an item between folders, unlike MoveLayerTime, MoveInPoint and MoveOutPoint, which
        /// shift a layer or its ends in time.
        /// </summary>
        public const string MoveItemDirectory = "アイテムのフォルダ移動";
        public const string MoveLayerTime = "レイヤーの時間移動";
        public const string MoveOutPoint = "アウトポイントの移動";
        /// <summary>
        /// Label for creating a composition, as opposed to NewProject below, which covers a whole
        /// new project.
        /// </summary>
        public const string NewComposition = "新規コンポジション";
        public const string NewProject = "新規プロジェクト";
        public const string PasteEffect = "エフェクトの貼り付け";
        public const string PasteLayer = "レイヤーの貼り付け";
        public const string Precompose = "プリコンポーズ";
        public const string RemoveEffect = "エフェクトの削除";
        public const string RemoveItem = "アイテムの削除";
        public const string RemoveKeyFrame = "キーフレームの削除";
        public const string RemoveLayer = "レイヤーの削除";
        /// <summary>
        /// Unlike plain RemoveLayer, this text names deleting an item as the cause of the layer
        /// removal.
        /// </summary>
        public const string RemoveLayerForItemRemove = "アイテム削除に伴うレイヤーの削除";
        /// <summary>
        /// Likewise names precomposing as the cause of the layer removal, apart from the Precompose
        /// entry itself.
        /// </summary>
        public const string RemoveLayerForPrecompose = "プリコンポーズに伴うレイヤーの削除";
    }
}
