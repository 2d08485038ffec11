using System;
using NiVE2.Plugin.Interface;

namespace NiVE2.Core.Input
{
    /// <summary>
    /// プロジェクトに読み込んだ入力を管理します
    /// </summary>
    interface IInputManager
    {
        /// <summary>
        /// 入力を登録します
        /// </summary>
        /// <param name="input">入力</param>
        /// <returns>入力の素材</returns>
        InputChild[] AddInput(InputBase input);

        /// <summary>
        /// 入力プラグインでファイルを読み込んで登録します
        /// </summary>
        /// <param name="fileName">ファイル</param>
        /// <param name="plugin">入力プラグインの型</param>
        /// <returns>入力の素材 (読み込めない場合は null)</returns>
        InputChild[] AddInput(string fileName, Type plugin);

        /// <summary>
        /// 登録を取り消します
        /// </summary>
        /// <param name="input">入力</param>
        void RemoveInput(InputBase input);

        /// <summary>
        /// 同じファイルを同じプラグインで読み込んだ入力を探します
        /// </summary>
        /// <param name="fileName">ファイル</param>
        /// <param name="plugin">入力プラグインの型</param>
        /// <returns>入力 (ない場合は null)</returns>
        InputBase FindInputBase(string fileName, Type plugin);

        /// <summary>
        /// 登録されているすべての入力の素材を取得します
        /// </summary>
        InputChild[] GetAllInputChild();

        /// <summary>
        /// テキストレイヤーの素材を取得します
        /// </summary>
        InputChild GetText();

        /// <summary>
        /// シェイプレイヤーの素材を取得します
        /// </summary>
        InputChild GetShape();
    }
}
