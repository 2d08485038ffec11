namespace NiVE2.CodeDom.Automation
{
    /// <summary>
    /// オートメーションのコード (AutomationCode のテンプレートから作られるクラス)
    /// </summary>
    public interface IAutomation
    {
        /// <summary>
        /// オートメーションを実行します
        /// </summary>
        /// <param name="manager">プロジェクトを操作するオートメーションマネージャ</param>
        void Execute(IAutomationManager manager);
    }
}
