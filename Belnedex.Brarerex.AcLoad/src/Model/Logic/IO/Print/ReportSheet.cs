/*
 * Provides the shared helpers for report sheet writers: underlining title cells, clearing those
 * underlines when a page is added, and copying a sheet next to another. SetULine turns a cell key
 * into a row and column on the active page and underlines that cell. While the sheet still has a
 * single vertical page, it also records the address. AddPage relies on that list, so SetULine
 * calls meant to be undone on later pages must happen before the first AddPage.
 */
using Aspose.Cells;
using Belnedex.ExBook.AS;
using Belnedex.Brarerex.AcLoad.Presentation.Content;
using System.Collections.Generic;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.IO.Print
{
    /// <summary>
    /// 報告書用Excelシートクラス
    /// </summary>
    public abstract class ReportSheet : ReportSheetBase
    {
        /// <summary>
        /// 印刷したシートの名前のリスト
        /// </summary>
        public List<string> sheetNames = new List<string>();

        /// <summary>
        /// タイトルページの位置
        /// </summary>
        private List<Belnedex.ExBook.AS.ExSheet.CellAddress> _cellUlineAddressesOfPage1 = new List<ExSheet.CellAddress>();

        /// <summary>
        /// 参照
        /// </summary>
        public BindManager BM { get; set; } = BindManager.Get("");

        #region 基本メソッド

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public ReportSheet(PageNumber pageNumber)
        : base(pageNumber)
        {
        }

        /// <summary>
        /// 印刷タイトルセルへの下線付け
        /// </summary>
        /// <param name="sheet">Excelシート</param>
        /// <param name="cellKey">セルキー</param>
        public void SetULine(ExSheet sheet, int cellKey)
        {
            // Uses zero offsets, so the underline goes on the key's own cell, shifted only by the
            // active page's row offset.
            SetULine(sheet, cellKey, 0, 0);
        }
        /// <summary>
        /// 印刷タイトルセルへの下線付け
        /// </summary>
        /// <param name="sheet">Excelシート</param>
        /// <param name="cellKey">セルキー</param>
        /// <param name="offsetRow">オフセット行</param>
        /// <param name="offsetCol">オフセット列</param>
        public void SetULine(ExSheet sheet, int cellKey, int offsetRow, int offsetCol)
        {
            int rowIndex = sheet.GetRow(cellKey);
            int colIndex = sheet.GetCol(cellKey);
            // Pages are offset by row only, so ActivePageOffsetRow is added to the row and not to
            // the column; e.g. key row 3, offsetRow 1 and page offset 60 give row 64.
            int row = rowIndex + offsetRow + sheet.ActivePageOffsetRow;
            int col = colIndex + offsetCol;
            SetULineByAddress(sheet, row, col);
            // Addresses are recorded only while the sheet has one vertical page. Cells underlined
            // after a page was added are not recorded, so AddPage never clears them.
            if(sheet.PageCountOfVertical == 1)
            {
                _cellUlineAddressesOfPage1.Add(new Belnedex.ExBook.AS.ExSheet.CellAddress(row, col));
            }
        }
        /// <summary>
        /// アドレスを指定して、印刷タイトルセルへの下線付け
        /// </summary>
        /// <param name="sheet">Excelシート</param>
        /// <param name="rowIndex">行</param>
        /// <param name="colIndex">列</param>
        public void SetULineByAddress(ExSheet sheet, int rowIndex, int colIndex)
        {
            // スタイルの取得
            var style = sheet.GetStyle(rowIndex, colIndex);
            // 下線を付ける
            style.Font.Underline = FontUnderlineType.Single;
            // スタイルの設定
            sheet.SetStyle(rowIndex, colIndex, style);
        }
        /// <summary>
        /// アドレスを指定して、印刷タイトルセルへの下線を解除
        /// </summary>
        /// <param name="sheet">Excelシート</param>
        /// <param name="rowIndex">行</param>
        /// <param name="colIndex">列</param>
        public void ClearULineByAddress(ExSheet sheet, int rowIndex, int colIndex)
        {
            // スタイルの取得
            var style = sheet.GetStyle(rowIndex, colIndex);
            // 下線を解除
            style.Font.Underline = FontUnderlineType.None;
            // スタイルの設定
            sheet.SetStyle(rowIndex, colIndex, style);
        }
        /// <summary>
        /// タイトルページの切り替え
        /// </summary>
        /// <param name="sheet">Excelシート</param>
        public void AddPage(ExSheet sheet)
        {
            // The page is added first so that ActivePageOffsetRow already points at the new page
            // when the recorded addresses are shifted below.
            sheet.AddPage();
            //前ページに出力したタイトルセルにつけた下線を下線を解除
            foreach (var cellAddress in _cellUlineAddressesOfPage1)
            {
                // A recorded row is moved by the new page's offset; e.g. recorded row 4 with
                // offset 60 clears the underline on row 64 and leaves the earlier page untouched.
                ClearULineByAddress(sheet, cellAddress.Row + sheet.ActivePageOffsetRow, cellAddress.Column);
            }
        }
        #endregion
        #region Excelシート操作

        /// <summary>
        /// 指定シートの直後へシートをコピー
        /// </summary>
        /// <param name="sourceSheet">コピー元シート</param>
        /// <param name="newSheetName">新しいシート名</param>
        /// <returns>コピーしたシート</returns>
        public ExSheet CopySheetAfter(ExSheet sourceSheet, string newSheetName)
        {
            int index = sourceSheet.Book.Sheets.IndexOf(sourceSheet);
            // Where the source sits in its book decides how Copy is called.
            if(index == sourceSheet.Book.Sheets.Count - 1)
            {
                // The source is the last sheet, so there is no following sheet to pass and Copy
                // gets no position argument.
                return sourceSheet.OwnerCollection.Copy(sourceSheet, newSheetName);
            }
            else
            {
                // Otherwise the sheet right after the source is passed as Copy's position
                // argument.
                return sourceSheet.OwnerCollection.Copy(sourceSheet, newSheetName, sourceSheet.Book.Sheets[index + 1]);
            }
        }
        #endregion


    }
}
