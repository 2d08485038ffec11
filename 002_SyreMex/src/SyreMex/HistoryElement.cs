/*
 * A one-line list entry showing one history item: the constructor turns the item's HistoryType
 * into a fixed Japanese caption, Status recolours the caption, and clicks on the caption are
 * raised as the control's own Click. Disposing the entry also decides what happens to its history
 * object. Types that add or open something have their history disposed outright, and every other
 * type goes to the TrashCan given at construction. The history and trash can are held from
 * construction until Dispose, so the trash can must not be null for any type outside the disposed
 * group.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using syreMex.History;

namespace syreMex{
	/// <summary>
	/// ヒストリ表示用の要素
	/// </summary>
	internal class HistoryElement:UserControl,IDisposable{
		// ごみ箱
		private TrashCan trashCan;
		/// <summary>
		/// Never assigned in the code shown, so Dispose(bool) finds it null and skips it.
		/// </summary>
		private IContainer components=null;
		private Label label1;

		// ヒストリ
		private IHistory his;

		// ステータス
		private int status=0;

		/// <summary>
		/// パラメタがセットされたコンストラクタ
		/// </summary>
		/// <param name="history">ヒストリ</param>
		/// <param name="trash">ごみ箱</param>
		public HistoryElement(IHistory history,TrashCan trash){
			// Must run before the switch below, because label1 is created here and the switch
			// writes label1.Text.
			InitializeComponent();
			his=history;

			// タイプの設定
			switch(history.Type){
				// Each known HistoryType gets its own caption; any value not listed, including one
				// added to the enum later, falls to default and shows "NoData".
				case HistoryType.NewOpen:
					label1.Text="新規/開く";break;
				case HistoryType.SettingChanged:
					label1.Text="プロジェクトの設定変更";break;
				case HistoryType.InputItem:
					label1.Text="アイテムの読み込み";break;
				case HistoryType.RemoveItem:
					label1.Text="アイテムの削除";break;
				case HistoryType.MoveTimeline:
					label1.Text="トラックの位置変更";break;
				case HistoryType.StartChange:
					label1.Text="トラックの開始位置の変更";break;
				case HistoryType.EndChange:
					label1.Text="トラックの終了位置の変更";break;
				case HistoryType.AddTimeline:
					label1.Text="トラックの追加";break;
				case HistoryType.RemoveTimeline:
					label1.Text="トラックの削除";break;
				case HistoryType.ItemRemove:
					label1.Text="アイテムの削除に伴うトラックの削除";break;
				case HistoryType.DurationChanged:
					label1.Text="トラックのデュレーションの変更";break;
				case HistoryType.TimelineNumberChange:
					label1.Text="トラックの順番の変更";break;
				case HistoryType.PropertyTrans:
					label1.Text="プロジェクト設定変更に伴うプロパティ変更";break;
				case HistoryType.TimelineCut:
					label1.Text="トラックの切り取り";break;
				case HistoryType.TimelinePaste:
					label1.Text="トラックの貼り付け";break;
				case HistoryType.TimelineEnableChange:
					label1.Text="トラックの有効・無効の変更";break;
				case HistoryType.MaterialProperty:
					label1.Text="マテリアルのプロパティの変更";break;
				case HistoryType.MaterialPropertyTrans:
					label1.Text="トラック削除に伴うマテリアルのプロパティの変更";break;
				case HistoryType.TimelineRename:
					label1.Text="トラックのリネーム";break;
				case HistoryType.TimelineChangeItem:
					label1.Text="トラックのアイテムの入れ替え";break;
				case HistoryType.AddEffect:
					label1.Text="エフェクトの追加";break;
				case HistoryType.RemoveEffect:
					label1.Text="エフェクトの削除";break;
				case HistoryType.EffectProperty:
					label1.Text="エフェクトのプロパティの変更";break;
				case HistoryType.EffectTurnChange:
					label1.Text="エフェクトの順番の変更";break;
				case HistoryType.EffectCut:
					label1.Text="エフェクトの切り取り";break;
				case HistoryType.EffectPaste:
					label1.Text="エフェクトの貼り付け";break;
				case HistoryType.EffectEnableChange:
					label1.Text="エフェクトの有効・無効の変更";break;
				case HistoryType.AddKeyFrame:
					label1.Text="キーフレームの追加";break;
				case HistoryType.RemoveKeyFrame:
					label1.Text="キーフレームの削除";break;
				case HistoryType.KeyFrameTypeChange:
					label1.Text="キーフレームタイプの変更";break;
				case HistoryType.MoveKeyFrame:
					label1.Text="キーフレームの位置の変更";break;
				case HistoryType.ExpressionChange:
					label1.Text="エクスプレッションの変更";break;
				case HistoryType.ExpressionEnableChange:
					label1.Text="エクスプレッションの有効・無効の変更";break;
				default:
					label1.Text="NoData";break;
			}
			// Kept only for Dispose, which hands non-disposed history items to it.
			trashCan=trash;
		}

		/// <summary>
		/// ヒストリ
		/// </summary>
		public IHistory History{
			get{
				return his;
			}
		}

		/// <summary>
		/// 表示状態を<see cref="syreMex.HistoryStatus"/>の値で取得/設定します
		/// </summary>
		public int Status{
			get{
				return status;
			}
			// Only 0, 1 and 2 are accepted; any other value matches no case, so both the colours
			// and the stored status stay as they were (Status=5 after Status=1 still reads 1).
			set{
				switch(value){
					// Default look: normal background and text.
					case(0):
						label1.BackColor=SystemColors.Control;
						label1.ForeColor=SystemColors.ControlText;
						status=value;
						return;
					// Darker background with normal text.
					case(1):
						label1.BackColor=SystemColors.ControlDark;
						label1.ForeColor=SystemColors.ControlText;
						status=value;
						return;
					// Normal background with greyed text.
					case(2):
						label1.BackColor=SystemColors.Control;
						label1.ForeColor=SystemColors.GrayText;
						status=value;
						return;
				}
			}
		}

		/// <summary>
		/// The label is docked to fill the whole control and so receives every click; re-raising it
		/// as this control's Click lets owners subscribe on the element itself.
		/// </summary>
		private void label1_Click(object sender,EventArgs e){
			// クリック
			OnClick(e);
		}

		/// <summary>
		/// オブジェクトを破棄
		/// </summary>
		public new void Dispose(){
			// 復元させないヒストリは破棄
			switch(his.Type){
				// These seven types have their history object disposed here; every other type,
				// listed or not, is passed to the trash can instead.
				case HistoryType.NewOpen:
				case HistoryType.SettingChanged:
				case HistoryType.InputItem:
				case HistoryType.AddTimeline:
				case HistoryType.PropertyTrans:
				case HistoryType.AddEffect:
				case HistoryType.AddKeyFrame:
					his.Dispose();
					break;
				default:
					// その他はゴミ箱に捨てる
					trashCan.Dump(his);
					break;
			}
			// Runs after the history is dealt with, so his is still usable in the switch above.
			base.Dispose();
		}

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true を、破棄しない場合は false を指定します。</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		#region コンポーネント デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			label1=new Label();
			SuspendLayout();
			// 
			// label1
			// 
			label1.BackColor=SystemColors.Control;
			label1.BorderStyle=BorderStyle.Fixed3D;
			label1.Dock=DockStyle.Fill;
			label1.Font=new Font("MS UI Gothic",9.75F,FontStyle.Regular,GraphicsUnit.Point,128);
			label1.ForeColor=SystemColors.ControlText;
			label1.Location=new Point(0,0);
			label1.Name="label1";
			label1.Size=new Size(165,19);
			label1.TabIndex=0;
			label1.Text="History";
			label1.TextAlign=ContentAlignment.MiddleLeft;
			label1.Click+=new EventHandler(label1_Click);
			// 
			// HistoryElement
			// 
			AutoScaleDimensions=new SizeF(6F,12F);
			AutoScaleMode=AutoScaleMode.Font;
			Controls.Add(label1);
			DoubleBuffered=true;
			ForeColor=SystemColors.ControlText;
			Name="HistoryElement";
			Size=new Size(165,19);
			ResumeLayout(false);
		}
		#endregion
	}
}
