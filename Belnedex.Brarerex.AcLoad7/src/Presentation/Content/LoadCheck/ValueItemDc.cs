/*
 * Wraps a ValueItemType for binding. Name is recomputed from Value through
 * Constant.ValueItemTypeName on every read and is skipped by JavaScriptSerializer and DataContract
 * serialization, so only Value is stored.
 */
using System.Runtime.Serialization;
using System.Web.Script.Serialization;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using AlriDex.WPF;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.LoadCheck
{
    /// <summary>
    /// 負荷値項目種別クラス
    /// </summary>
    public class ValueItemDc
    {
        /// <summary>
        /// 負荷値項目種別
        /// </summary>
        public ValueItemType Value { get; set; }
        /// <summary>
        /// データ取得用項目種別名
        /// </summary>
        [ScriptIgnore]
        [IgnoreDataMember]
        public string Name
        {
            get
            {
                return Constant.ValueItemTypeName(Value);
            }
        }
    }
}
