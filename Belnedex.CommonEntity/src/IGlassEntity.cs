namespace Belnedex.CommonEntity
{
    /// <summary>
    /// <see cref="GlassEntity"/>クラスが実装するインターフェイス。
    /// </summary>
    public interface IGlassEntity
    {
        /// <summary>
        /// 名称を取得または設定する。
        /// </summary>
        string Name { get; set; }
    }
}
