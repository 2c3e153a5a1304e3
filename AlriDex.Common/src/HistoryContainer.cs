/*
 * Key–value record for history entries, with equality over Key and Value so duplicate entries can
 * be detected. It also keeps an optional snapshot of the System.Transactions transaction taken at
 * construction. The == and != operators route through Equals after null checks, and GetHashCode
 * combines the runtime type with Value.
 */
using System.Transactions;

namespace AlriDex.Common
{
    /// <summary>
    /// 履歴を保管するための保管ボックス
    /// バッファー数記録数制御において
    /// キーとバリューが一致する場合上書きするのに使用する
    /// </summary>
    public class HistoryContainer
    {
        /// <summary>
        /// 履歴キー
        /// </summary>
        public object Key { get; set; }

        /// <summary>
        /// 履歴の値
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Transactionかどうか検査する
        /// </summary>
        /// <value><Transactionかどうか検査する/value>
        public Transaction Transaction { get; set; }
        /// <summary>
        /// バッファー数記録数制御において
        /// キーとバリューが一致する場合上書きするのに使用する
        /// falseにすることでキーとバリューが同じ値の場合「現在の値」に上書きできる
        /// </summary>
        /// <value>true</value>
        public virtual bool CanAddBuffer { get; set; } = true;
        /// <summary>
        /// 引数によって生成する
        /// </summary>
        /// <param name="key">履歴キー</param>
        /// <param name="value">履歴の値</param>
        /// <param name="transaction">トランザクション履歴化する必要がある場合使用</param>
        public HistoryContainer(object key, object value, Transaction transaction = null)
        {
            this.Key = key;
            this.Value = value;
            // An explicit transaction wins over Transaction.Current. Clone gives a separate
            // Transaction object tied to the same transaction, and with neither present the
            // property stays null.
            Transaction currTransaction = transaction ?? Transaction.Current;
            Transaction = currTransaction?.Clone();
        }
        /// <summary>
        /// ハッシュ値取得
        /// 同じ値はこれを元にユニケークか判断する
        /// </summary>
        /// <returns>ハッシュ</returns>
        public override int GetHashCode()
        {
            // Key is not part of the hash, so containers with equal Values share a hash code even
            // when their Keys differ.
            return this.GetType().GetHashCode() ^ this.Value.GetHashCode();
        }

        /// <summary>
        /// HistoryContainer同士の比較をした場合はこれを実行する
        /// </summary>
        /// <param name="obj">HistoryContainer</param>
        /// <returns><在value一致>bool</returns>
        public override bool Equals(object obj)
        {
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }
            HistoryContainer other = (HistoryContainer)obj;
            // Keys are compared by reference through object !=, values through Equals. When the
            // Keys are the same reference and a non-null Value equals the other's, the result is
            // true; otherwise the result is whether the two Values are the same reference or both
            // null.
            if (this.Key != other.Key || this.Value != null && !this.Value.Equals(other.Value) || this.Value == null)
            {
                return this.Value == other.Value;
            }
            return true;
        }
        /// <summary>
        /// HistoryContainer同士の比較をした場合はこれを実行する
        /// HistoryContainerが等しい場合true
        /// </summary>
        /// <param name="c1">HistoryContainer1</param>
        /// <param name="c2">HistoryContainer2</param>
        /// <returns><在value一致>bool</returns>
        public static bool operator ==(HistoryContainer c1, HistoryContainer c2)
        {
            // Reference checks come first, so comparing with null never calls Equals on a null
            // instance; two nulls are equal.
            if (object.ReferenceEquals(c1, null))
            {
                return object.ReferenceEquals(c2, null);
            }
            if (object.ReferenceEquals(c2, null))
            {
                return false;
            }
            return c1.Equals(c2);
        }
        /// <summary>
        /// HistoryContainer同士の比較をした場合はこれを実行する
        /// HistoryContainerが等しくない場合true
        /// </summary>
        /// <param name="c1">HistoryContainer1</param>
        /// <param name="c2">HistoryContainer2</param>
        /// <returns><在value不一致true/returns>bool</returns>
        public static bool operator !=(HistoryContainer c1, HistoryContainer c2)
        {
            return !(c1 == c2);
        }
    }
}
