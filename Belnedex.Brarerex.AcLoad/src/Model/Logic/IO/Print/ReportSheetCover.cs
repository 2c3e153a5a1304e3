/*
 * Fills the cover sheet of a report from BM.DocData. The subject, a labelled location, a print
 * date and the writer go into cells 1 to 4 of the given ExSheet. The date is either the current
 * time or a user-specified year, month and day, and it is rendered in the Japanese era calendar.
 */
using AlriDex.Common;
using log4net;
using Belnedex.ExBook.AS;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad6.Model;
using System;
using System.Reflection;
using System.Globalization;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.IO.Print
{
  public class ReportSheetCover : ReportSheet
  {
    private enum xlCell
    {
      件名 = 1,
      所在地 = 2,
      日付 = 3,
      帳票作成者 = 4
    }

    private static ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().ReflectedType);

    public ReportSheetCover(PageNumber pageNumber)
      : base(pageNumber)
    {
      this._sheetName = Constant.ExcelSheetName(Belnedex.Brarerex.AcLoad6.Model.ExcelSheet.Cover);
    }

        public override bool UpdateSheet(ExSheet sheet)
    {
      ReportSheetCover.logger.Info((object) LogUtility.GetStartLog(""));
      this.sheetNames.Add(this._sheetName);
      sheet.SetValue(1, (object) BM.DocData.BuildingInfo.Subject);
      string str1 = BM.DocData.BuildingInfo.Location ?? "";
      // A null or empty location leaves cell 2 untouched, so a bare label is never written.
      if (str1 != "")
        sheet.SetValue(2, (object) ("所在地: " + str1));
      DateTime? nullable1 = new DateTime?();
      switch (BM.DocData.DocumentProperty.PrintDateKind)
      {
        case PrintDateType.Now:
          nullable1 = new DateTime?(DateTime.Now);
          break;
        case PrintDateType.Specify:
          // If the year, month or day is null (.Value throws) or the three do not form a real date
          // (for example month 2, day 30), the catch writes the raw parts joined by slashes. It
          // leaves nullable1 null, so the era formatting below is skipped and this text stays in
          // cell 3.
          try
          {
            nullable1 = new DateTime?(new DateTime(BM.DocData.DocumentProperty.PrintYear.Value, BM.DocData.DocumentProperty.PrintMonth.Value, BM.DocData.DocumentProperty.PrintDay.Value));
            break;
          }
          catch
          {
            string str2 = BM.DocData.DocumentProperty.PrintYear.ToString() + "/" + (object) BM.DocData.DocumentProperty.PrintMonth + "/" + (object) BM.DocData.DocumentProperty.PrintDay;
            sheet.SetValue(3, (object) str2);
            break;
          }
      }
      DateTime? nullable2 = nullable1;
      // nullable1 stays null for any PrintDateKind other than Now or Specify, so cell 3 is then
      // left as it was.
      if (nullable2.HasValue)
      {
        // In the pattern, "g" prints the era name and "y" prints the year within that era. For
        // example, the first year of an era comes out as the era name followed by "1 年".
        JapaneseCalendar japaneseCalendar = new JapaneseCalendar();
        CultureInfo cultureInfo = new CultureInfo("ja-JP");
        cultureInfo.DateTimeFormat.Calendar = (Calendar) japaneseCalendar;
        sheet.SetValue(3, (object) nullable2.Value.ToString("g y 年 M 月 d 日", (IFormatProvider) cultureInfo));
      }
      sheet.SetValue(4, (object) BM.DocData.BuildingInfo.Writer);
      ReportSheetCover.logger.Info((object) LogUtility.GetEndLog(""));
      return true;
    }
  }
}
