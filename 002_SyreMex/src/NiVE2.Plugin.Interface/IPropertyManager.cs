using System;
using NiVE2.CodeDom.PropertyScript;
using NiVE2.Plugin.Utils;

namespace NiVE2.Plugin.Interface
{
    /// <summary>
    /// 1 つのプロパティのキーフレームと既定値を管理します
    /// </summary>
    /// <remarks>
    /// キーフレームがあるときはある時間の値をキーフレームから補間して求め、
    /// ないときは既定値 (<see cref="DefaultProperty"/>) を使います。
    /// 変更は <see cref="StartLoad"/> と <see cref="EndLoad"/> の間で行い、
    /// <see cref="EndLoad"/> で編集コントロールに知らせます。
    /// </remarks>
    public interface IPropertyManager
    {
        /// <summary>
        /// プロパティの名前を取得します
        /// </summary>
        string PropertyName { get; }

        /// <summary>
        /// キーフレームがないときのプロパティを取得または設定します
        /// </summary>
        PropertyBase DefaultProperty { get; set; }

        /// <summary>
        /// キーフレームの数を取得します
        /// </summary>
        int Count { get; }

        /// <summary>
        /// 時間順で指定した位置のキーフレームを取得または設定します
        /// </summary>
        /// <param name="index">位置</param>
        KeyFrame this[int index] { get; set; }

        /// <summary>
        /// 指定した時間のプロパティを取得します
        /// </summary>
        /// <param name="time">時間</param>
        /// <returns>その時間の値を持つ新しいプロパティ</returns>
        PropertyBase GetProperty(double time);

        /// <summary>
        /// キーフレームを追加します
        /// </summary>
        /// <param name="keyFrame">追加するキーフレーム</param>
        void Add(KeyFrame keyFrame);

        /// <summary>
        /// キーフレームを削除します
        /// </summary>
        /// <param name="keyFrame">削除するキーフレーム</param>
        void Remove(KeyFrame keyFrame);

        /// <summary>
        /// 指定した時間のキーフレームを削除します
        /// </summary>
        /// <param name="time">時間</param>
        void Remove(double time);

        /// <summary>
        /// すべてのキーフレームを削除します
        /// </summary>
        void ClearKeyFrame();

        /// <summary>
        /// 指定した時間のキーフレームの位置を取得します
        /// </summary>
        /// <param name="time">時間</param>
        /// <returns>位置 (その時間のキーフレームがない場合は -1)</returns>
        int IndexOf(double time);

        /// <summary>
        /// 条件に合う最初のキーフレームを取得します
        /// </summary>
        /// <param name="match">条件</param>
        /// <returns>キーフレーム (ない場合は null)</returns>
        KeyFrame Find(Predicate<KeyFrame> match);

        /// <summary>
        /// 条件に合う最後のキーフレームを取得します
        /// </summary>
        /// <param name="match">条件</param>
        /// <returns>キーフレーム (ない場合は null)</returns>
        KeyFrame FindLast(Predicate<KeyFrame> match);

        /// <summary>
        /// すべてのキーフレームを時間順で取得します
        /// </summary>
        KeyFrame[] GetKeyFrames();

        /// <summary>
        /// キーフレームをすべて置き換えます
        /// </summary>
        /// <param name="keyFrames">新しいキーフレーム</param>
        void SetKeyFrames(KeyFrame[] keyFrames);

        /// <summary>
        /// プロパティスクリプトを取得します
        /// </summary>
        string GetScript();

        /// <summary>
        /// プロパティスクリプトを設定します
        /// </summary>
        /// <param name="script">スクリプト</param>
        void SetScript(string script);

        /// <summary>
        /// プロパティスクリプトのコンパイルと実行を受け持つオブジェクトを取得します
        /// </summary>
        ScriptManager ScriptManager { get; }

        /// <summary>
        /// このプロパティを編集するコントロールを登録します
        /// </summary>
        /// <param name="control">編集コントロール</param>
        void AddControl(PropertyEditControlBase control);

        /// <summary>
        /// 編集コントロールに指定した時間のプロパティを表示させます
        /// </summary>
        /// <param name="time">時間</param>
        void ChangeProperty(double time);

        /// <summary>
        /// 変更を始めます
        /// </summary>
        void StartLoad();

        /// <summary>
        /// 変更を終え、編集コントロールに知らせます
        /// </summary>
        void EndLoad();
    }
}
