/*
 * Fills the cover sheet of the load calculation report by writing the subject, location, print
 * date and writer from BM.DocData into fixed cells of the given sheet. The date comes from the
 * system clock or from a directly entered year, month and day, and is formatted with the Japanese
 * era calendar.
 */
using Belnedex.ExBook.AS;
using Belnedex.Brarerex.AcLoad7.Common;

using System;
using System.Globalization;

using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Print
{
    /// <summary>
    /// 負荷計算書_表紙
    /// </summary>
    public class ReportSheetCover : ReportSheet
    {
        private static AlriDex.Common.Logging.Microsoft.Extensions.Logging.ILogger logger =
            CustomLogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name) ;

        /// <summary>
        /// Integer keys handed to sheet.SetValue, one for each item on the cover.
        /// </summary>
        private enum xlCell : int
        {
            件名 = 1,
            所在地 = 2,
            日付 = 3,
            帳票作成者 = 4,
        }

        #region 初期化
        public ReportSheetCover(PageNumber pageNumber)
            : base(pageNumber)
        {
            // UpdateSheet records this name in sheetNames.
            _sheetName = Constant.ExcelSheetName(ExcelSheet.表紙);
        }
        #endregion

        #region オーバーライド
        public override bool UpdateSheet(ExSheet sheet)
        {
            logger.LogInformation(LogUtility.GetStartLog(""));

            // The name is added on every call to UpdateSheet.
            this.sheetNames.Add(_sheetName);

            // 件名
            sheet.SetValue((int)xlCell.件名, BM.DocData.BuildingInfo.Subject);

            // 所在地
            string location = BM.DocData.BuildingInfo.Location ?? "";
            // A null location counts as empty, and an empty one leaves the cell unwritten so no
            // bare "所在地: " label is printed.
            if (location != "")
            {
                sheet.SetValue((int)xlCell.所在地, "所在地: " + location);
            }

            // 日付
            DateTime? printDate = null;
            // Any other PrintDateKind leaves printDate null, so no date is written.
            switch (BM.DocData.DocumentProperty.PrintDateKind)
            {
                case PrintDateType.システム日付:
                    printDate = DateTime.Now;
                    break;
                case PrintDateType.直接入力:
                    try
                    {
                        // A null part makes .Value throw, and an impossible date such as month 13
                        // makes the constructor throw; both cases land in the catch.
                        printDate = new DateTime(BM.DocData.DocumentProperty.PrintYear.Value, BM.DocData.DocumentProperty.PrintMonth.Value, BM.DocData.DocumentProperty.PrintDay.Value);
                    }
                    catch
                    {
                        // Writes the raw parts joined by slashes, e.g. 5, 13, 1 gives "5/13/1"; a
                        // null part prints as an empty string.
                        string VariableNameToString = BM.DocData.DocumentProperty.PrintYear.ToString() + "/" +
                                                      BM.DocData.DocumentProperty.PrintMonth.ToString() + "/" +
                                                      BM.DocData.DocumentProperty.PrintDay.ToString();

                        sheet.SetValue((int)xlCell.日付, VariableNameToString);
                    }
                    break;
            }

            // After the catch printDate is still null, so the raw text written there is not
            // overwritten.
            if (printDate != null)
            {
                // 新元号への対応
                JapaneseCalendar japC = new JapaneseCalendar();
                CultureInfo ci = new CultureInfo("ja-JP");
                // With this calendar set, "g" prints the era name and "y" the year within that
                // era.
                ci.DateTimeFormat.Calendar = japC;
                sheet.SetValue((int)xlCell.日付, printDate.Value.ToString("g y 年 M 月 d 日", ci) );
            }

            // 作成者
            sheet.SetValue((int)xlCell.帳票作成者, BM.DocData.BuildingInfo.Writer);

            logger.LogInformation(LogUtility.GetEndLog(""));

            return true;
        }
        #endregion
    }
}
