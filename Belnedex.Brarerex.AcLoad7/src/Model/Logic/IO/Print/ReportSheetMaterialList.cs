/*
 * Prints the structural materials list in ID order, one material per row, and adds a page whenever
 * the rows pass the last-row marker. The page total is computed up front from the material count
 * and the rows per page. The title on each page shows the current and total page numbers when more
 * than one page is needed.
 */
using Aspose.Cells;
using Belnedex.ExBook.AS;
using static Belnedex.ExBook.AS.ExSheet;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using System;
using System.Linq;
using System.Reflection;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Print
{
    /// <summary>
    /// 材料表クラス
    /// </summary>
    public class ReportSheetMaterialList : ReportSheet
    {
        // Excel帳票のセル定義は、型定数にしておく。
        /// <summary>
        /// 列セル定義
        /// </summary>
        private enum xlCell : int
        {
            /// <summary>
            /// Template cell keys: 1 to 6 are columns of the repeating row, 100 marks the last data
            /// row, and 200 is the title cell, which is written without an offset.
            /// </summary>
            番号 = 1,
            材料名,
            λ,
            γ,
            材料図番号,
            備考,
            最終行 = 100,
            /// <summary>
            /// タイトル行
            /// </summary>
            タイトル = 200

        };

        /// <summary>
        /// ロガー
        /// </summary>
        private static ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pageNumber">ページ番号</param>
        public ReportSheetMaterialList(PageNumber pageNumber) : base(pageNumber)
        {
            // シート名
            _sheetName = Constant.ExcelSheetName(ExcelSheet.構造体材料一覧);
        }

        /// <summary>
        /// 材料を番号順に一覧印刷します。
        /// 最終行を超えたときはページを追加します。
        /// </summary>
        /// <param name="sheet"></param>
        /// <returns></returns>
        public override bool UpdateSheet(ExSheet sheet)
        {

            logger.LogInformation(LogUtility.GetStartLog());


            // The sheet name is recorded even when there are no materials.
            sheetNames.Add(_sheetName);

            int tempRow1 = sheet.GetRow((int)xlCell.番号);
            int tempRow2 = sheet.GetRow((int)xlCell.最終行);
            // Example: 番号 on row 5 and 最終行 on row 54 give 50 rows per page, so 120 materials give
            // Ceiling(2.4) = 3 pages. The decimal cast keeps integer division from truncating
            // before the ceiling. With no materials pageCount is 0, and the loop below writes
            // nothing.
            int pageCount = (int)Math.Ceiling(BM.DocData.Materials.Count / (decimal)(tempRow2 - tempRow1 + 1));
            int rowCount = 0;

            var materials = BM.DocData.Materials.OrderBy(f => f.ID);

            foreach (var material in materials)
            {
                // Checked before writing: a full page resets rowCount and adds a page through the
                // base class, which also clears recorded page-one underlines.
                if (tempRow1 + rowCount > tempRow2)
                {
                    rowCount = 0;
                    AddPage(sheet);

                }
                // The title is rewritten at the top of every page. With 3 pages, the second page's
                // title is the sheet name followed by " [2/3]", using the sheet's PageCount as the
                // current page number.
                if (rowCount == 0)
                {
                    // 帳票のタイトル名を変更
                    if (pageCount > 1)
                    {
                        sheet.SetValue((int)xlCell.タイトル, _sheetName + String.Format(" [{0}/{1}]", sheet.PageCount, pageCount));
                    }
                    else
                    {
                        sheet.SetValue((int)xlCell.タイトル, _sheetName);
                    }
                }

                sheet.SetValue((int)xlCell.番号, rowCount, 0, material.ID);                              //材料番号
                sheet.SetValue((int)xlCell.材料名, rowCount, 0, material.Name);                          //材料名
                sheet.SetValue((int)xlCell.λ, rowCount, 0, material.Lambda);                            //λ
                sheet.SetValue((int)xlCell.γ, rowCount, 0, material.Gamma);                             //γ
                // A null or empty file name prints as a hyphen.
                if (String.IsNullOrEmpty(material.FileName))
                {
                    sheet.SetValue((int)xlCell.材料図番号, rowCount, 0, "-");                              //材料図番号
                }
                else
                {
                    sheet.SetValue((int)xlCell.材料図番号, rowCount, 0, material.FileName);                              //材料図番号
                }
                
                sheet.SetValue((int)xlCell.備考, rowCount, 0, material.Note);                           //備考

                //次の行へ
                rowCount += 1;

            }


            
            logger.LogInformation(LogUtility.GetEndLog());


            return true;
        }

    }
}
