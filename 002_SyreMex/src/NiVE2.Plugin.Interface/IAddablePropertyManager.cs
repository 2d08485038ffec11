using System;
using NiVE2.Utils;

namespace NiVE2.Plugin.Interface
{
    /// <summary>
    /// <see cref="AddablePropertyBase"/> に追加されたプロパティセットを管理します
    /// </summary>
    /// <remarks>
    /// プロパティセットは識別番号 (<see cref="PropertySetBase.PropertyCode"/>) と並び順で管理されます。
    /// </remarks>
    internal interface IAddablePropertyManager : IPropertyManager
    {
        /// <summary>
        /// プロパティセットの並びが変わったときに発生します
        /// </summary>
        event EventHandler PropertySetLayoutChanged;

        /// <summary>
        /// 追加されているプロパティセットを取得します
        /// </summary>
        PropertySetBase[] GetPropertySet();

        /// <summary>
        /// プロパティセットの各プロパティのマネージャを取得します
        /// </summary>
        /// <param name="property">プロパティセット</param>
        IPropertyManager[] GetPropertyManager(PropertySetBase property);

        /// <summary>
        /// プロパティセットを追加します
        /// </summary>
        /// <param name="property">追加するプロパティセット</param>
        /// <param name="initialize">プロパティを初期値にするかどうか (プリセットから追加するときは false)</param>
        void AddProperty(PropertySetBase property, bool initialize);

        /// <summary>
        /// 指定した識別番号のプロパティセットを削除します
        /// </summary>
        /// <param name="propertyCode">識別番号</param>
        void RemoveProperty(int propertyCode);

        /// <summary>
        /// プロパティセットを削除します
        /// </summary>
        /// <param name="property">削除するプロパティセット</param>
        void RemoveProperty(PropertySetBase property);

        /// <summary>
        /// プロパティセットをキーフレームごと保存したデータを作成します
        /// </summary>
        /// <param name="propertyCode">識別番号</param>
        object SavePropertySet(int propertyCode);

        /// <summary>
        /// 保存したデータからプロパティセットを追加します
        /// </summary>
        /// <param name="data"><see cref="SavePropertySet"/> で作成したデータ</param>
        /// <returns>追加したプロパティセットの識別番号 (追加できなかった場合は 0)</returns>
        int LoadPropertySet(object data);

        /// <summary>
        /// プロパティセットの並び順を取得します
        /// </summary>
        /// <param name="propertyCode">識別番号</param>
        int GetTurn(int propertyCode);

        /// <summary>
        /// プロパティセットの並び順を変更します
        /// </summary>
        /// <param name="propertyCode">識別番号</param>
        /// <param name="turn">新しい並び順</param>
        void TurnChange(int propertyCode, int turn);

        /// <summary>
        /// 複数のプロパティセットの並び順を変更します
        /// </summary>
        /// <param name="turns">識別番号と並び順の組</param>
        void TurnChange(ReadOnlyDictionary<int, int> turns);

        /// <summary>
        /// 指定した相手に <see cref="PropertySetLayoutChanged"/> を発生させないようにします
        /// </summary>
        /// <param name="listener">知らせない相手</param>
        void AddSuppressFireEvent(object listener);

        /// <summary>
        /// <see cref="AddSuppressFireEvent"/> で止めた相手への通知を元に戻します
        /// </summary>
        /// <param name="listener">知らせない相手</param>
        void RemoveSuppressFireEvent(object listener);
    }
}
