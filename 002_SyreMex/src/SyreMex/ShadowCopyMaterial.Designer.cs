namespace syreMex
{
    using System.ComponentModel;

    partial class ShadowCopyMaterial
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private IContainer components = null;
    }
}
