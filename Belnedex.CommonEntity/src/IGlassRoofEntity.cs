namespace Belnedex.CommonEntity
{
    /// <summary>
    /// <see cref="GlassRoofEntity"/>クラスが実装するインターフェイス。
    /// </summary>
    public interface IGlassRoofEntity
    {
        /// <summary>
        /// 名称を取得または設定する。
        /// </summary>
        string Name { get; set; }
    }
}
