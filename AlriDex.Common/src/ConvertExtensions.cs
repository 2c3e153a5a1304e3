namespace AlriDex.Common
{
    /// <summary>
    /// 変換の拡張メソッド。
    /// ConvertUtility.ToDecimal は using static で単純名としても呼ばれるため、拡張メソッドの形はここに置く。
    /// </summary>
    public static class ConvertExtensions
    {
        /// <summary>
        /// オブジェクトをdecimalに変換(ConvertUtility.ToDecimal)
        /// </summary>
        /// <param name="value">オブジェクト</param>
        /// <returns>decimalに変換された値</returns>
        public static decimal ToDecimal(this object value)
        {
            return ConvertUtility.ToDecimal(value);
        }
    }
}
