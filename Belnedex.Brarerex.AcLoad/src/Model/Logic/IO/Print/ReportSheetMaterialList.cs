/*
 * Fills the material list sheet with one row per material, ordered by material ID, and adds pages
 * when the template rows run out. Each page starts with a title, and the title carries
 * "[page/total]" whenever more than one page is needed. An empty file name is shown as "-".
 */
using Belnedex.CommonEntity;
using Belnedex.ExBook.AS;
using System;
using System.Linq;
using System.Reflection;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad6.Model;
using log4net;
using AlriDex.Common;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.IO.Print
{
    /// <summary>
    /// 報告書用Excelシート クラス
    /// </summary>
    public class ReportSheetMaterialList : ReportSheet
    {
        /// <summary>
        /// Template cell keys. 番号 is 1 and the next five follow as 2 to 6; 最終行 marks the last
        /// usable row and タイトル the page title cell.
        /// </summary>
        private enum xlCell
        {
            //ヘッダ行
            番号 = 1,
            材料名,
            λ,
            γ,
            材料図番号,
            備考,
            最終行 = 100,
            //出力文字列
            タイトル = 200,
        }

        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pageNumber">ページ番号</param>
        public ReportSheetMaterialList(PageNumber pageNumber)
            : base(pageNumber)
        {
            _sheetName = Constant.ExcelSheetName(ExcelSheet.材料一覧表);
        }

        /// <summary>
        /// 部材シートの更新
        /// </summary>
        /// <param name="sheet">Excelシート</param>
        public override bool UpdateSheet(ExSheet sheet)
        {
            logger.Info(LogUtility.GetStartLog());

            // Only one sheet name is registered, since this list never switches sheets.
            sheetNames.Add(_sheetName);

            int startRowIndex = sheet.GetRow((int)xlCell.番号);
            int endRowIndex = sheet.GetRow((int)xlCell.最終行);

            // Count is cast to decimal so the division is not truncated before Ceiling; e.g. 45
            // materials with 20 rows per page give 2.25, rounded up to 3 pages.
            int pageCountMax = (int)Math.Ceiling((decimal)BM.DocData.Materials.Count / (endRowIndex - startRowIndex + 1));


            int rowIndex = 0;
            // Materials are printed in ascending ID order. With no materials the loop body never
            // runs, so not even the title is written.
            foreach (var item in from f in BM.DocData.Materials orderby f.ID select f)
            {
                //最下行を超えて出力するときは、ページを切替える
                if (startRowIndex + rowIndex > endRowIndex)
                {
                    rowIndex = 0;
                    AddPage(sheet);
                }
                // The title is written on the first row of each page, using the sheet's current
                // PageCount as the page number.
                if (rowIndex == 0)
                {
                    if (pageCountMax > 1)
                    {
                        sheet.SetValue((int)xlCell.タイトル, _sheetName + string.Format(" [{0}/{1}]", sheet.PageCount, pageCountMax));
                    }
                    else
                    {
                        sheet.SetValue((int)xlCell.タイトル, _sheetName);
                    }
                }
                //各値の出力
                sheet.SetValue((int)xlCell.番号, rowIndex, 0, (decimal)item.ID);
                sheet.SetValue((int)xlCell.材料名, rowIndex, 0, ((WallMaterialEntity)item).Name);
                sheet.SetValue((int)xlCell.λ, rowIndex, 0, ((WallMaterialEntity)item).Lambda);
                sheet.SetValue((int)xlCell.γ, rowIndex, 0, item.Gamma);
                // Both null and empty file names print as "-".
                if (string.IsNullOrEmpty(item.FileName))
                {
                    sheet.SetValue((int)xlCell.材料図番号, rowIndex, 0, "-");
                }
                else
                {
                    sheet.SetValue((int)xlCell.材料図番号, rowIndex, 0, item.FileName);
                }
                sheet.SetValue((int)xlCell.備考, rowIndex, 0, item.Note);
                    rowIndex++;
            }
            logger.Info(LogUtility.GetEndLog());
            return true;
        }
    }
}
