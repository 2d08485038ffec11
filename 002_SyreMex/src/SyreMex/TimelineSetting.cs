/*
 * Holds serializable settings for timeline items: the source pieces of an expression, whether a
 * material uses it along with the material's parent index, and the background colour for GDI
 * rendering.
 */
using System;
using System.Drawing;

namespace syreMex
{
    [Serializable]
    internal class ExpressionData
    {
        public string Main = "";

        public string Method = "";

        public string UsingNamespace = "";

        public string Reference = "";

        public ExpressionData(string main, string method, string usingNamespace, string reference)
        {
            Main = main;
            Method = method;
            UsingNamespace = usingNamespace;
            Reference = reference;
        }
    }

    [Serializable]
    internal class MaterialData
    {
        public bool EnableExpression;

        public ExpressionData Expression;

        public int Parent = -1;
    }

    [Serializable]
    internal class GDIRendererSetting
    {
        public Color BackColor = Color.Transparent;

        public GDIRendererSetting(Color backColor)
        {
            // The constructor always overwrites the Transparent field default.
            BackColor = backColor;
        }
    }
}
