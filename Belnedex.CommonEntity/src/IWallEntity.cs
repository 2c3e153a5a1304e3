namespace Belnedex.CommonEntity
{
    /// <summary>
    /// <see cref="IWallEntity"/>クラスが実装するインターフェイス。
    /// </summary>
    public interface IWallEntity
    {
        /// <summary>
        /// 名称を取得または設定する。
        /// </summary>
        string Name { get; set; }
    }
}
