/*
 * Gives every property edit control added to it one shared right-click menu, and turns the menu's
 * two item clicks into the AddExpressionCode and CopyExpressionCode events. Each event carries the
 * PropertyName of the control the menu was opened on. The constructor must build the menu before
 * any AddControl call, because AddControl hands that menu to each control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using syreMex.Plugin;
using syreMex.Plugin.Interface;
using syreMex._3DUtils;

namespace syreMex
{
    /// <summary>
    /// 合成素材を構成するすべての素材要素の基底クラスです。
    /// </summary>
    class CompositionMaterialElementBase : ExtendableEditControl, ICompositionMaterialElement
    {
        private IContainer components;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem エクスプレッションにコピーPToolStripMenuItem;
        private ToolStripMenuItem クリップボードに厳密コピーCToolStripMenuItem;

        public CompositionMaterialElementBase()
        {
            this.InitializeComponent();
        }

        #region ICompositionMaterialElement Members
        
        public event EventHandler<MaterialElementExpressionEventArgs> AddExpressionCode;
        public event EventHandler<MaterialElementExpressionEventArgs> CopyExpressionCode;

        /// <summary>
        /// The cast to Control throws for an IPropertyEditControl that is not a Control. The menu
        /// is set before the base call, so the control carries it from the moment it is added.
        /// </summary>
        public override void AddControl(IPropertyEditControl control)
        {
            ((Control)control).ContextMenuStrip = this.contextMenuStrip1;
            base.AddControl(control);
        }

        #endregion

        /// <summary>
        /// The null check skips raising the event when nothing is subscribed; OnCopyExpressionCode
        /// below does the same for the copy event.
        /// </summary>
        private void OnAddExpressionCode(string property)
        {
            if (AddExpressionCode != null)
                AddExpressionCode(this, new MaterialElementExpressionEventArgs(property));
        }
        private void OnCopyExpressionCode(string property)
        {
            if (CopyExpressionCode != null)
                CopyExpressionCode(this, new MaterialElementExpressionEventArgs(property));
        }

        private void エクスプレッションにコピーPToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Owner is contextMenuStrip1, and its SourceControl is the control the menu was opened
            // on; only controls passed through AddControl carry this menu, so the cast to
            // IPropertyEditControl matches them.
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            OnAddExpressionCode(((IPropertyEditControl)((ContextMenuStrip)item.Owner).SourceControl).PropertyName);
        }

        private void クリップボードに厳密コピーCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            OnCopyExpressionCode(((IPropertyEditControl)((ContextMenuStrip)item.Owner).SourceControl).PropertyName);
        }

        #region Component Designer generated code
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.エクスプレッションにコピーPToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.クリップボードに厳密コピーCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.エクスプレッションにコピーPToolStripMenuItem,
            this.クリップボードに厳密コピーCToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(207, 70);
            // 
            // エクスプレッションにコピーPToolStripMenuItem
            // 
            this.エクスプレッションにコピーPToolStripMenuItem.Name = "エクスプレッションにコピーPToolStripMenuItem";
            this.エクスプレッションにコピーPToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
            this.エクスプレッションにコピーPToolStripMenuItem.Text = "エクスプレッションにコピー(&P)";
            this.エクスプレッションにコピーPToolStripMenuItem.Click += new System.EventHandler(this.エクスプレッションにコピーPToolStripMenuItem_Click);
            // 
            // クリップボードに厳密コピーCToolStripMenuItem
            // 
            this.クリップボードに厳密コピーCToolStripMenuItem.Name = "クリップボードに厳密コピーCToolStripMenuItem";
            this.クリップボードに厳密コピーCToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
            this.クリップボードに厳密コピーCToolStripMenuItem.Text = "クリップボードに厳密コピー(&C)";
            this.クリップボードに厳密コピーCToolStripMenuItem.Click += new System.EventHandler(this.クリップボードに厳密コピーCToolStripMenuItem_Click);
            // 
            // CompositionMaterialElementBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "CompositionMaterialElementBase";
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
