/*
 * Holds one effect applied to a layer: the effect plugin, one property manager per plugin
 * property, on/off switches and an expression. It is built either from the plugin's defaults or
 * from saved EffectData, and SaveData produces that saved form again with deep-copied managers. To
 * draw, ProcessingImage samples every manager at the given time. It lets the expression rewrite
 * the values when enabled, then hands them to the plugin.
 */
using System;
using NiVE2.CodeDom.Expression;
using NiVE2.Data;
using NiVE2.Data.Project;
using NiVE2.Drawing;
using NiVE2.Plugin.Interface;

namespace NiVE2.Core
{
    /// <summary>
    /// レイヤーにかけたエフェクト (<see cref="IEffectProperty"/> の実装)
    /// </summary>
    class EffectProperty : IEffectProperty, IEffect, IExpressionItem
    {
        private LayerProperty layer;
        private int itemCode;
        private string itemName;
        private int turn;
        private EffectBase effectBase;
        private PropertyManager[] managers;
        private bool enableEffect = true;
        private bool enableExpression;
        private Expression expression = new Expression();

        /// <summary>
        /// プラグインのプロパティの初期値でエフェクトを作成します
        /// </summary>
        /// <param name="layer">エフェクトをかけるレイヤー</param>
        /// <param name="itemCode">識別番号</param>
        /// <param name="effectBase">エフェクトプラグイン</param>
        public EffectProperty(LayerProperty layer, int itemCode, EffectBase effectBase)
        {
            this.layer = layer;
            this.itemCode = itemCode;
            this.effectBase = effectBase;
            this.itemName = effectBase.PluginName;
            // Each default property gets its own manager: an AddablePropertyManager for
            // AddablePropertyBase, a plain PropertyManager for all others.
            this.managers = Array.ConvertAll(effectBase.GetDefaultProperty(), x => x is AddablePropertyBase ? new AddablePropertyManager((AddablePropertyBase)x) : new PropertyManager(x));
        }

        /// <summary>
        /// 保存データからエフェクトを作成します
        /// </summary>
        /// <param name="layer">エフェクトをかけるレイヤー</param>
        /// <param name="itemCode">識別番号</param>
        /// <param name="effectBase">エフェクトプラグイン</param>
        /// <param name="data">保存データ (プロパティは複製して使います)</param>
        public EffectProperty(LayerProperty layer, int itemCode, EffectBase effectBase, EffectData data)
        {
            this.layer = layer;
            this.itemCode = itemCode;
            this.effectBase = effectBase;
            this.itemName = data.ItemName;
            this.turn = data.Turn;
            this.enableEffect = data.EnableEffect;
            this.enableExpression = data.EnableExpression;
            // The managers are deep-copied, so later edits to this effect do not reach the
            // EffectData it came from, and the same data can build several independent effects.
            this.managers = (PropertyManager[])DataController.DeepCopy(data.Properties);
            // An expression is loaded only when one was saved; otherwise the empty Expression from
            // the field initializer stays.
            if (data.Expression != null)
            {
                this.expression.LoadData(data.Expression, true);
            }
        }

        public int ItemCode
        {
            get { return itemCode; }
        }

        public string ItemName
        {
            get { return itemName; }
            set { itemName = value; }
        }

        public int Turn
        {
            get { return turn; }
            set { turn = value; }
        }

        public ILayerProperty Layer
        {
            get { return layer; }
        }

        public EffectBase EffectBase
        {
            get { return effectBase; }
        }

        public bool EnableEffect
        {
            get { return enableEffect; }
            set { enableEffect = value; }
        }

        public bool EnableExpression
        {
            get { return enableExpression; }
            set { enableExpression = value; }
        }

        public Expression Expression
        {
            get { return expression; }
        }

        public IPropertyManager[] GetPropertyManager()
        {
            // Returns the stored array itself, so changes to its elements affect this effect.
            return managers;
        }

        public PropertyEditControlBase[] GetPropertyControl()
        {
            PropertyEditControlBase[] controls = effectBase.GetControl();
            foreach (PropertyEditControlBase control in controls)
            {
                // Controls are matched to managers by property name. A control with no matching
                // manager is still returned but is not linked.
                PropertyManager manager = Array.Find(managers, x => x.PropertyName == control.PropertyName);
                if (manager != null)
                {
                    manager.AddControl(control);
                }
            }
            return controls;
        }

        public EffectData SaveData()
        {
            EffectData data = new EffectData();
            data.ItemCode = itemCode;
            // Stores the full type name of the plugin instance, not the display name kept in
            // itemName.
            data.PluginName = effectBase.GetType().FullName;
            data.ItemName = itemName;
            data.Turn = turn;
            data.EnableEffect = enableEffect;
            data.EnableExpression = enableExpression;
            data.Properties = (PropertyManager[])DataController.DeepCopy(managers);
            data.Expression = expression.SaveData();
            return data;
        }

        /// <summary>
        /// 画像にエフェクトをかけます
        /// </summary>
        /// <param name="image">レイヤーの画像</param>
        /// <param name="time">レイヤーの位置からの時間</param>
        public NBitmap ProcessingImage(NBitmap image, double time)
        {
            PropertyBase[] property = Array.ConvertAll(managers, x => x.GetProperty(time));
            // The expression runs only when it is enabled on this effect and
            // Project.EnableExpression is also true.
            if (enableExpression && Project.EnableExpression)
            {
                property = expression.Execute(property, time);
            }
            return effectBase.ProcessingImage(image, property);
        }
    }
}
