namespace AlriDex.Common
{
    /// <summary>
    /// 連携方式
    /// </summary>
    public enum RelationMode
    {
        OneWay,
    }
}
