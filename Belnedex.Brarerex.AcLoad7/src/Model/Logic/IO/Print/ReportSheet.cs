/*
 * Supplies shared helpers for one-page Excel report classes. They set and clear underlines on
 * single cells, add a page that removes page-one underlines from the new page, and copy a sheet so
 * the copy sits right after its source. SetULine turns a cell key plus offsets into an absolute
 * row and column and applies the underline. While the sheet has one vertical page, it also records
 * that address, and AddPage later replays the recorded addresses to clear them. sheetNames
 * collects the names of the sheets a report wrote to, for the caller to print.
 */
using Aspose.Cells;
using Belnedex.ExBook.AS;
using static Belnedex.ExBook.AS.ExSheet;
using AlriDex.Common.Logging;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Presentation.Content;
using System;
using System.Collections.Generic;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Print
{
    /// <summary>
    /// Excel帳票1ページ分を扱うクラスの抽象クラス。各帳票のクラスへの継承専用。
    /// </summary>
    public abstract class ReportSheet : ReportSheetBase
    {
        /// <summary>
        /// 印刷で出力したシート名のリスト
        /// </summary>
        public List<string> sheetNames = new List<string>();

        // 【MOD】2020/08/21 1ページ目のアンダーライン設定を記録しておく
        /// <summary>
        /// 1ページ目にセットしたアンダーラインのAddress
        /// </summary>
        List<CellAddress> _cellUlineAddressesOfPage1 = new List<CellAddress>();

        /// <summary>
        /// AC業務データへのアクセスマネージャ
        /// </summary>
        public BindManager BM { get; set; } = BindManager.Get();

        /// <summary>
        /// Excel帳票1ページ分を扱うクラスの抽象クラスコンストラクタ
        /// </summary>
        /// <param name="pageNumber">ページ番号</param>
        public ReportSheet(PageNumber pageNumber) : base(pageNumber)
        {
        }

        /// <summary>
        /// 指定のセルに下線を設定する
        /// 項目名と同じExcel帳票でのみ実行可能です。
        /// </summary>
        /// <param name="sheet">Excel帳票シート</param>
        /// <param name="cellKey">セルキー</param>
        public void SetULine(ExSheet sheet, int cellKey)
        {
            // Delegates with both offsets zero, so the underline lands on the cell key's own
            // position on the active page.
            SetULine(sheet, cellKey, 0, 0);
        }
        /// <summary>
        /// 指定のセルに下線を設定する
        /// 項目名と同じExcel帳票でのみ実行可能です。
        /// </summary>
        /// <param name="sheet">Excel帳票シート</param>
        /// <param name="cellKey">セルキー</param>
        /// <param name="offsetRow">行オフセット</param>
        /// <param name="offsetCol">列オフセット</param>
        public void SetULine(ExSheet sheet, int cellKey, int offsetRow, int offsetCol = 0)
        {
            // セルの座標を取得
            var rowIndex = sheet.GetRow(cellKey);
            // Row and column come from where the cell key is defined in the sheet template; the
            // offsets below are added to them.
            var colIndex = sheet.GetCol(cellKey);

            // オフセット値を加算
            var rpRow = rowIndex + offsetRow + sheet.ActivePageOffsetRow;
            // Only the row gets the active page's row offset, because columns are the same on
            // every page. Example: a key on row 12 with offsetRow 2 and a page offset of 60 gives
            // row 74.
            var rpCol = colIndex + offsetCol;

            // The underline is applied before recording, so it is set whatever the page count;
            // recording only decides whether AddPage will later clear it.
            SetULineByAddress(sheet, rpRow, rpCol);

            // 【MOD】2020/08/21 1ページ目のアンダーライン設定を記録しておく
            // （但し、今はパーツ表1pだけに対応しているので。「１ページしかないならば」の条件をつけておく
            //   もし２ページ目も対応する場合は、本処理は手を入れる必要がある。）
            if (sheet.PageCountOfVertical == 1)
            {
                // Addresses are recorded only while the sheet has a single vertical page, so
                // AddPage clears only underlines set on page one. Underlines set after a page has
                // been added are not recorded.
                _cellUlineAddressesOfPage1.Add(new CellAddress(rpRow,rpCol));
            }

        }
        /// <summary>
        /// 指定のセルに下線を設定する（座標で指定）
        /// アドレスを直接指定して、アンダーラインを設ける処理（ページハンドリング）
        /// </summary>
        /// <param name="sheet">Excel帳票シート</param>
        /// <param name="rowIndex">行番号</param>
        /// <param name="colIndex">列番号</param>
        public  void SetULineByAddress(ExSheet sheet, int rowIndex, int colIndex)
        {
            // The cell's style is read and only its font underline is changed before the style is
            // written back, so other formatting on the cell is kept.
            Style style = sheet.GetStyle(rowIndex, colIndex);
            style.Font.Underline = FontUnderlineType.Single;
            sheet.SetStyle(rowIndex, colIndex, style);
        }

        /// <summary>
        /// 【MOD】2020/08/21 ２p以降でパーツ表左下のアンダーラインを消す
        /// 指定のセルの下線を解除する（座標で指定）
        /// アドレスを直接指定して、アンダーラインを消す処理（ページハンドリング）
        /// </summary>
        /// <param name="sheet">Excel帳票シート</param>
        /// <param name="rowIndex">行番号</param>
        /// <param name="colIndex">列番号</param>
        public void ClearULineByAddress(ExSheet sheet, int rowIndex, int colIndex)
        {
            // Same read-modify-write of the cell style as SetULineByAddress, with the underline
            // set to none.
            Style style = sheet.GetStyle(rowIndex, colIndex);
            style.Font.Underline = FontUnderlineType.None;
            sheet.SetStyle(rowIndex, colIndex, style);
        }

        /// <summary>
        /// 【MOD】2020/08/21 ページ追加処理を上書きして、次ページの罫線を調整する。
        /// </summary>
        /// <param name="sheet"></param>
        public void AddPage(ExSheet sheet)
        {
            // 追加
            sheet.AddPage();

                // ２ページ目以降を編集。アンダーライン消去（座標は記録しているやり方でやる・・間違いやすそうだから。）
            foreach (var itemAdress in _cellUlineAddressesOfPage1)
            {
                // Each recorded page-one address is shifted by ActivePageOffsetRow as read after
                // sheet.AddPage, so the underline is removed at the same relative row on the newly
                // added page; the column needs no shift.
                ClearULineByAddress(sheet, itemAdress.Row + sheet.ActivePageOffsetRow, itemAdress.Column);
            }
        }

        /// <summary>
        /// sourceSheet の次にあるシートにコピーしたNewシートを作る
        /// </summary>
        /// <param name="sourceSheet"></param>
        /// <param name="newSheetName"></param>
        /// <returns></returns>
        public ExSheet CopySheetAfter(ExSheet sourceSheet, string newSheetName)
        {
            // The source sheet's position in its book decides which Copy overload is used.
            int pos = sourceSheet.Book.Sheets.IndexOf(sourceSheet);
            // A last sheet has no following sheet to pass as the insert position, so the
            // two-argument Copy is used there.
            if (pos == sourceSheet.Book.Sheets.Count - 1)
            {
                // sourceSheetが最終シートのときには、末尾にコピーされる。
                return sourceSheet.OwnerCollection.Copy(sourceSheet, newSheetName);

            }
            else
            {
                // sourceSheetの次のシート位置にコピーされる。
                return sourceSheet.OwnerCollection.Copy(sourceSheet, newSheetName, sourceSheet.Book.Sheets[pos + 1]);
            }
        }
    }
}
