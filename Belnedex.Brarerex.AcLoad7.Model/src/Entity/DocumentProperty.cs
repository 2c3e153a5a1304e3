/*
 * Holds the report printing settings: how the date is chosen and its year, month and day, the six
 * page margins, whether the title is printed, and the unit for the structure list. The constructor
 * gives every setting a default, so a new instance can be printed without any other setup. The
 * property comments tie the year and the month and day to the date kind.
 */
using static Belnedex.CommonEntity.Building;
using Belnedex.CommonEntity;
using System.Runtime.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 帳票条件クラス
    /// </summary>
    [DataContract()]
    public class DocumentProperty : EntityBase
    {
        #region プロパティ定義
        /// <summary>
        /// 日付出力設定区分
        /// </summary>
        [DataMember()]
        public PrintDateType PrintDateKind { get; set; }
        
        /// <summary>
        /// 記載年（日付の設定区分が「任意」の場合有効）
        /// </summary>
        [DataMember()]
        public int? PrintYear { get; set; }
        /// <summary>
        /// 記載月（日付の設定区分が「システム日付」以外の場合有効）
        /// </summary>
        [DataMember()]
        public int? PrintMonth { get; set; }
        /// <summary>
        /// 記載日（日付の設定区分が「システム日付」以外の場合有効）
        /// </summary>
        [DataMember()]
        public int? PrintDay { get; set; }
        /// <summary>
        /// 印刷余白上
        /// </summary>
        [DataMember()]
        public int? PrintMarginTop { get; set; }
        /// <summary>
        /// 印刷余白下
        /// </summary>
        [DataMember()]
        public int? PrintMarginBottom { get; set; }
        /// <summary>
        /// 印刷余白左
        /// </summary>
        [DataMember()]
        public int? PrintMarginLeft { get; set; }
        /// <summary>
        /// 印刷余白右
        /// </summary>
        [DataMember()]
        public int? PrintMarginRight { get; set; }
        /// <summary>
        /// 印刷ヘッダ余白
        /// </summary>
        [DataMember()]
        public int? PrintMarginHeader { get; set; }
        /// <summary>
        /// 印刷フッタ余白
        /// </summary>
        [DataMember()]
        public int? PrintMarginFooter { get; set; }
        /// <summary>
        /// 表題を印刷するか
        /// </summary>
        [DataMember()]
        public bool PrintSubjectPrintFlg { get; set; }
        /// <summary>
        /// 構造体一覧表の単位の設定区分
        /// </summary>
        [DataMember()]
        public PrintUnitType PrintStructureListUnit { get; set; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// プロパティ データ クラスのインスタンスを初期化します。
        /// </summary>
        public DocumentProperty()
        {
            // デフォルト値を設定
            this.PrintDateKind = PrintDateType.システム日付;
            // The year, month and day start at 0 rather than null. They only matter when the date
            // kind is not the system date.
            this.PrintYear = 0;
            this.PrintMonth = 0;
            this.PrintDay = 0;
            // Default top margin.
            this.PrintMarginTop = 12;
            // Default bottom margin, the same as the top.
            this.PrintMarginBottom = 12;
            // The left margin default is wider than the right.
            this.PrintMarginLeft = 21;
            this.PrintMarginRight = 9;
            // Default header margin.
            this.PrintMarginHeader = 13;
            // Default footer margin.
            this.PrintMarginFooter = 12;
            // The title is printed by default.
            this.PrintSubjectPrintFlg = true;
            // The structure list unit defaults to m.
            this.PrintStructureListUnit = PrintUnitType.m;
        }
        #endregion
    }
}
