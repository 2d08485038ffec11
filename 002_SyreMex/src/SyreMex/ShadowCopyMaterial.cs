/*
 * A single-property input material built on InputMaterial: one timeline selector for a 3D video
 * source. Its history entries are tagged Change3DMaterial, and its saved form is re-wrapped as
 * ShadowCopyMaterialData.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using syreMex.Data;
using syreMex.Plugin.Property;
using syreMex.Expression;
using syreMex.Plugin.Controls;
using syreMex.History;

namespace syreMex
{
    partial class ShadowCopyMaterial : InputMaterial
    {
        #region コンストラクタ
        
        public ShadowCopyMaterial(IHost host, TimelineTrack parent)
            :base(host,parent,HistoryType.Change3DMaterial)
        {
            // This calls this partial's own private InitializeComponent; the base constructor has
            // already built the header row.
            InitializeComponent();
            TimelineEditControl item1 = new TimelineEditControl("コピー元", MediaType.Video3D);
            item1.SetDefaultProperty(new TimelineProperty("コピー元",host));
            // Adding the editor runs the base ReLayout, so the collapsed row gains an expanded
            // height.
            AddEditControl(item1);
            this.Text = "シャドウコピー";
        }

        #endregion

        #region IExpressionItem メンバ

        public override String ItemName
        {
            get
            {
                return "ShadowCopyMaterial";
            }
        }

        #endregion

        /// <summary>
        /// Reads from the expProp snapshot, not the live editor, so the value is from the last
        /// Expression or PreLoadProperty call.
        /// </summary>
        public TimelineProperty GetProperty()
        {
            return (TimelineProperty)ExpressionUtils.GetProperty(expProp, "コピー元");
        }

        public override InputMaterialData SaveMaterial()
        {
            InputMaterialData data = base.SaveMaterial();
            // The fields are copied into the subclass data type so that the saved form records
            // which material kind it came from.
            return new ShadowCopyMaterialData(
                data.EnableExpression,
                data.Expression,
                data.Property);
        }

        public override void LoadMaterial(InputMaterialData data) { base.LoadMaterial(data); }

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion
    }
}
