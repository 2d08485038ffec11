/*
 * Edits a layer's source property group through LayerPropertyControl and attaches an expression
 * editor to its first collection, passing the layer as IExpressionItem.
 */
using System;
using NiVE2.CodeDom.Expression;
using NiVE2.Core;
using NiVE2.Data;
using NiVE2.Plugin.Interface;

namespace NiVE2
{
    /// <summary>
    /// レイヤーの素材のプロパティと、そのエクスプレッションを編集するコントロール
    /// </summary>
    class InputPropertyControl : LayerPropertyControl
    {
        public InputPropertyControl(ScalableControlRenderer scRender, LastSelectObject lastSelect, PropertyEditControlBase[] controls, ILayerProperty layer, Expression expression)
            : base(scRender, lastSelect, controls, layer, "素材")
        {
            // The layer must also implement IExpressionItem, or this cast throws.
            Collections[0].AddExpressionControl(expression, (IExpressionItem)layer);
        }

        /// <summary>
        /// 素材のエクスプレッションを表示するか
        /// </summary>
        public bool EnableExpression
        {
            get { return Collections[0].EnableExpression; }
            // Forwards to the same first collection that received the expression control.
            set { Collections[0].EnableExpression = value; }
        }
    }
}
