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

        public ExpressionData(string main, string method, string usename, string reference)
        {
            Main = main;
            Method = method;
            UsingNamespace = usename;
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
            BackColor = backColor;
        }
    }
}
