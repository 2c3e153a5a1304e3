/*
 * Stores entity identifiers as strings in a dictionary keyed by the decimal text of a KeyTypes
 * value, so KeyTypes.Excel lives under "100". EntityBase's identifier properties read and write
 * only through these methods.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Belnedex.CommonEntity
{
    /// <summary>エンティティ識別子リスト</summary>
    [Serializable]
    public class EntityKeys : Dictionary<string, string>
    {
        #region コンストラクタ

        /// <summary>新規作成</summary>
        public EntityKeys()
            : base()
        { }

        /// <summary>新規作成</summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected EntityKeys(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        #endregion

        #region メソッド

        /// <summary>値を返す</summary>
        /// <param name="keyType">キータイプ</param>
        /// <returns>値、値がない場合はnull</returns>
        public string GetValue(EntityBase.KeyTypes keyType)
        {
            string value = null;
            // TryGetValue leaves value null when the key is absent; a key stored with a null value
            // also gives null.
            this.TryGetValue(((int)keyType).ToString(), out value);
            return value;
        }

        /// <summary>値を返す</summary>
        /// <param name="keyType">キータイプ</param>
        /// <returns>値、値がない場合はnull</returns>
        public int? GetValueIntNullable(EntityBase.KeyTypes keyType)
        {
            int? intNullable = null;

            string stringValue = null;
            this.TryGetValue(((int)keyType).ToString(), out stringValue);
            if (stringValue != null)
            {
                int outValue = 0;
                // A present but non-numeric value gives 0, not null, because TryParse sets
                // outValue to 0 on failure; "abc" reads as 0, while an absent key or a null value
                // reads as null.
                int.TryParse(stringValue, out outValue);
                intNullable = outValue;
            }
            return intNullable;
        }

        /// <summary>値を設定する</summary>
        /// <param name="keyType">キータイプ</param>
        /// <param name="value">値</param>
        public void SetValue(EntityBase.KeyTypes keyType, string value)
        {
            // The key is replaced or added; a null value is stored as an entry rather than
            // removing the key.
            if (this.ContainsKey(((int)keyType).ToString()))
            {
                this[((int)keyType).ToString()] = value;
            }
            else
            {
                this.Add(((int)keyType).ToString(), value);
            }
        }

        /// <summary>値を設定する</summary>
        /// <param name="keyType">キータイプ</param>
        /// <param name="value">値</param>
        public void SetValue(EntityBase.KeyTypes keyType, int? value)
        {
            // null becomes a null string, and any other value becomes its ToString text, so 42 is
            // stored as "42".
            string stringValue = (value == null) ? null : value.ToString();
            this.SetValue(keyType, stringValue);
        }

        #endregion
    }
}
