namespace Belnedex.CommonEntity
{
    /// <summary>
    /// <see cref="IWallStructureEntity"/>クラスが実装するインターフェイス。
    /// </summary>
    public interface IWallStructureEntity
    {
        /// <summary>
        /// 名称を取得または設定します。
        /// </summary>
        string Name { get; set; }

    }
}
