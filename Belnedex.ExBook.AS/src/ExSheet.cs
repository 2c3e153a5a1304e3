/*
 * Fills a worksheet template through numbered placeholder cells and grows it into a multi-page
 * report. When the sheet is attached, every cell whose text is "#" followed by digits is recorded
 * under that number as a key. The cell is then emptied. Later writes by key land at the recorded
 * row plus an active-page row offset. AddPage copies the first page's rows below the existing
 * pages, moves that offset down one page and clears the keyed cells on the new page. Values,
 * styles, images, borders, margins and headers go straight to the Aspose.Cells worksheet.
 * SaveWorkSheetImage and DisposeSaveImage own a list of temporary image files that stays until
 * disposal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Aspose.Cells;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using Aspose.Cells.Rendering;
using Belnedex.Utilities;

namespace Belnedex.ExBook.AS
{
    /// <summary>
    ///ExSheet の概要の説明です
    /// </summary>
    public class ExSheet : IDisposable
    {


        /// <summary>
        /// 印刷ページ作成イベントプロパティ
        /// </summary>
        public PrintPageEventHandler PrintPageEvent;

        /// <summary>
        /// クエリ　ページ　セットイベントプロパティ
        /// </summary>
        public QueryPageSettingsEventHandler QueryPageSettingsEvent;

        /// <summary>
        /// 罫線、線、画像などの描画の前処理を行うイベントプロパティ
        /// 画像の場合はファイルライタースレッドに送る前にファイル名をここで書き換える。
        /// </summary>
        public DrawObjectEventHandler DrawObjectEvent;

        /// <summary>
        /// Every workbook access (XlBook, Book, XlSheet) goes through this owner, so it must be set
        /// before AttachSheet runs in the constructor.
        /// </summary>
        protected ExSheetCollection _ownerCollection;

        /// <summary>
        /// Worksheet name, used as the lookup key into XlBook.Worksheets on every access, so it
        /// must always match the worksheet's current name.
        /// </summary>
        protected string _text = "";

        //タグとセルのアドレスの関係
        private Dictionary<int, CellAddress> _cellAddresses = new Dictionary<int, CellAddress>();

        //DataIO系の値はここに格納する。
        private List<CellAddress> _cellAddressesOfPage1 = new List<CellAddress>();

        //ページごとの行数
        private int _pageRows;

        //ページごとの列数
        private int _pageCols;

        /// <summary>
        /// オフセット行数
        /// </summary>
        private int _activePageOffsetRow;

        /// <summary>
        /// 改ページコレクション
        /// </summary>
        private BreakColCollection _breakCols;

        /// <summary>
        /// ページを横向きにして印刷するフラグ
        /// </summary>
        private PageOrientations _pageOrientation;

        //横方向ページ数コレクション
        private int _pageCountOfHorizon = 1;

        //縦方向ページ数コレクション
        private int _pageCountOfVertical = 1;

        //一時保存の画像情報リスト
        private List<TempSaveImage> _tempImageList;

        /// <summary>
        /// Markers recognised in template cell text.
        /// </summary>
        protected static class Constants
        {
            /// <summary>
            /// Prefix that marks a placeholder cell; CreateCellAddresses only accepts it followed
            /// by one or more digits.
            /// </summary>
            public static readonly string CellDataChar = "#";
        }

        /// <summary>
        /// The owner must already expose the workbook, because AttachSheet reads it by name
        /// straight away.
        /// </summary>
        public ExSheet(ExSheetCollection ownerCollection, string text)
        {
            _ownerCollection = ownerCollection;

            _text = text;
            // If the workbook has no worksheet with this name, AttachSheet does nothing, so the
            // page size stays 0 and no keys are registered.
            AttachSheet(text);
        }

        /// <summary>
        /// 所属BOOKコレクションプロパティ
        /// </summary>
        public ExSheetCollection OwnerCollection
        {
            get
            {
                return this._ownerCollection;
            }
        }

        /// <summary>
        /// 所属BOOKプロパティ
        /// </summary>
        public ExBook Book
        {
            get
            {
                return this._ownerCollection.Book;
            }
        }

        /// <summary>
        /// XL BOOKプロパティ
        /// </summary>
        public Workbook XlBook
        {
            get
            {
                return this._ownerCollection.XlBook;
            }
        }

        /// <summary>
        /// XL　SHEETプロパティ
        /// </summary>
        public Worksheet XlSheet
        {
            get
            {
                // Looked up by name on each call rather than cached, so a rename through Text is
                // picked up as long as the worksheet is renamed too.
                return this.XlBook.Worksheets[_text];
            }
        }

        /// <summary>
        /// 一時保存の画像情報リストプロパティ
        /// </summary>
        public List<TempSaveImage> TempImageList
        {
            get
            {
                // Null until SaveWorkSheetImage builds it, and null again after DisposeSaveImage
                // or Dispose.
                return this._tempImageList;
            }
        }

        /// <summary>
        /// セルのアドレス情報プロパティ
        /// </summary>
        public struct CellAddress
        {
            private int _row;

            private int _column;

            /// <summary>
            /// CellAddress型のコンストラクタ
            /// </summary>
            /// <param name="row"></param>
            /// <param name="col"></param>
            public CellAddress(int row, int col)
            {
                this._row = row;
                this._column = col;
            }

            /// <summary>
            /// CellAddress型のコンストラクタ
            /// </summary>
            /// <param name="item"></param>
            public CellAddress(CellAddress item)
            {
                this._row = item.Row;
                this._column = item.Column;
            }

            /// <summary>
            /// 行
            /// </summary>
            public int Row
            {
                set
                {
                    this._row = value;
                }
                get
                {
                    return this._row;
                }
            }

            /// <summary>
            /// 列
            /// </summary>
            public int Column
            {
                set
                {
                    this._column = value;
                }
                get
                {
                    return this._column;
                }
            }
        }

        /// <summary>
        /// ページ改に切ページ列コレクションプロパティ
        /// </summary>
        public class BreakColCollection : List<int>
        {
            /// <summary>
            /// Owning sheet, used to turn placeholder keys into column numbers.
            /// </summary>
            private ExSheet _exSheet;

            /// <summary>
            /// BreakColCollectionのコンストラクタ
            /// </summary>
            /// <param name="exSheet"></param>
            public BreakColCollection(ExSheet exSheet)
            {
                _exSheet = exSheet;
            }

            /// <summary>
            /// 改ページ列をリストに含める
            /// </summary>
            /// <param name="col"></param>
            public new void Add(int col)
            {
                // Declared with new, so it only hides List<int>.Add; a call through a List<int>
                // reference goes to the base method directly, and both append the same value
                // anyway.
                base.Add(col);
            }

            /// <summary>
            /// Key情報から列を割り出しリストに含める
            /// </summary>
            /// <param name="cellKey"></param>
            public void AddCellKey(int cellKey)
            {
                // Uses the template column, with no page offset. An unknown key gives 0 from
                // GetCol, so column 0 is added.
                this.Add(_exSheet.GetCol(cellKey));
            }
        }

        /// <summary>
        /// 一次保存画像プロパティ
        /// </summary>
        public struct TempSaveImage
        {
            /// <summary>
            /// SaveWorkSheetImage stores the left and top position in the first pair and
            /// left+width, top+height in the second pair.
            /// </summary>
            public readonly string ImagePath;
            public readonly float LowerLeftX;
            public readonly float LowerLeftY;
            public readonly float UpperRightX;
            public readonly float UpperRightY;

            public TempSaveImage(string imagePath, float lowerLeftX, float lowerLeftY, float upperRightX, float upperRightY)
            {
                ImagePath = imagePath;
                LowerLeftX = lowerLeftX;
                LowerLeftY = lowerLeftY;
                UpperRightX = upperRightX;
                UpperRightY = upperRightY;
            }
        }

        /// <summary>
        /// Absolute zero-based row and column, with no page offset applied.
        /// </summary>
        public Cell Cell(int rowIndex, int colIndex)
        {
            return this.XlBook.Worksheets[this.Text].Cells[rowIndex, colIndex];
        }

        public Cell Cell(int cellKey)
        {
            // Resolves to the three-int overload, so the argument is a placeholder key, not a row
            // index.
            return Cell(cellKey, 0, 0);
        }

        /// <summary>
        /// Unlike SetValue, an unknown key just returns null and writes nothing to Book.Errors.
        /// </summary>
        public Cell Cell(int cellKey, int offsetRow, int offsetCol)
        {
            Cell cell = null;
            CellAddress address;
            if (_cellAddresses.TryGetValue(cellKey, out address))
            {
                // Example: key at template row 3 on the third page of 40-row pages (offset 80)
                // with offsetRow 2 gives row 85.
                cell = this.Cell(address.Row + offsetRow + _activePageOffsetRow, address.Column + offsetCol);
            }
            return cell;
        }

        protected Dictionary<int, CellAddress> CellAddresses
        {
            get
            {
                return _cellAddresses;
            }
        }

        protected List<CellAddress> CellAddressesOfPage1
        {
            get
            {
                return _cellAddressesOfPage1;
            }
        }

        /// <summary>
        /// Treats the worksheet's whole used range as one page's size, then turns the template's
        /// placeholders into keys.
        /// </summary>
        private void AttachSheet(string text)
        {
            if (this.XlBook.Worksheets[text] != null)
            {
                Worksheet xlSheet = this.XlBook.Worksheets[text];
                // MaxRow and MaxColumn are zero-based, hence +1. A template last used at row 39
                // gives 40 rows per page.
                this.PageRows = xlSheet.Cells.MaxRow + 1;
                this.PageCols = xlSheet.Cells.MaxColumn + 1;

                // Keys must be collected while the "#n" text is still present; ClearPageValues
                // then nulls those same cells at offset 0, so the template starts blank.
                this.CreateCellAddresses();//セルアドレスを作り直す
                this.ClearPageValues();
            }
        }

        /// <summary>
        /// Scans every existing cell and maps each placeholder number to its row and column in the
        /// template.
        /// </summary>
        protected void CreateCellAddresses()
        {
            CellAddresses.Clear();
            Worksheet sheet = this.XlSheet;
            System.Collections.IEnumerator cellEnumerator = (sheet.Cells.GetEnumerator());
            Cell cell;
            while (cellEnumerator.MoveNext())
            {
                cell = cellEnumerator.Current as Cell;
                string value = cell.StringValue;
                // Text shorter than two characters can't hold both the marker and a digit, so a
                // lone "#" is skipped.
                if (value != null && value.Length >= 2)
                {
                    // Only the marker followed by digits alone counts. "#12" gives key 12, while
                    // "#1a" or "##1" are ignored.
                    if (value.Substring(0, 1) == Constants.CellDataChar && System.Text.RegularExpressions.Regex.IsMatch(value.Substring(1), @"^[0-9]+$"))
                    {
                        int key = ConvertValue.ToInt(value.Substring(1));
                        // If a number appears in more than one cell, only the first cell the
                        // enumerator returns is kept.
                        if (!_cellAddresses.ContainsKey(key))
                        {
                            _cellAddresses.Add(key, new CellAddress(cell.Row, cell.Column));
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Renaming changes both this object's name and the worksheet at the same index.
        /// </summary>
        public string Text
        {
            get
            {
                return this._text;
            }
            set
            {
                // Nothing happens when the name is unchanged, the sheet has no owner, or the new
                // name is already present in the owner collection.
                if (value != this._text && _ownerCollection != null && !_ownerCollection.Contains(value))
                {
                    if (_ownerCollection.Contains(_text))
                    {
                        this._text = value;//シートコレクションの場合、 ownerCollection.Add()処理中にここに来てしまうので、ページコレクションでは持たない。
                        // The sheet is stored back at its own index through the base Collection
                        // indexer. This assumes its index in the owner matches the worksheet's
                        // index in the workbook, because that index is used on the next line.
                        int idx = _ownerCollection.IndexOf(this);
                        ((System.Collections.ObjectModel.Collection<ExSheet>)_ownerCollection)[idx] = this;
                        this.XlBook.Worksheets[idx].Name = this._text;
                    }
                }
            }

        }

        /// <summary>
        /// 改ページ列コレクションプロパティ
        /// </summary>
        public BreakColCollection BreakCols
        {
            get
            {
                // Created on first use, so BreakCols never returns null.
                if (_breakCols == null)
                {
                    _breakCols = new BreakColCollection(this);
                }
                return _breakCols;
            }
        }

        /// <summary>
        /// ページ現状コピー
        /// </summary>
        public void AddPage()
        {
            // Requires PageRows and PageCols from AttachSheet. Each call appends one page
            // vertically; the horizontal page count is not touched.
            Workbook book = this.XlBook;
            Worksheet sheet = book.Worksheets[this._text];

            // Inserts PageRows blank rows after the last page and copies rows 0..PageRows-1 into
            // them. With 40-row pages and one page, rows 0-39 are copied to 40-79, including any
            // values written on page 1.
            this.CopyRow(0, this._pageRows, this._pageRows * this._pageCountOfVertical, true);//ページ状態確定

            //修正済ページ下のPageBreak修正
            sheet.HorizontalPageBreaks.Add(this._pageRows * this._pageCountOfVertical);//縦方向には1ページ

            // The count is raised only after the copy and break, because both use the
            // pre-increment count to find the end of the existing pages.
            this._pageCountOfVertical++;

            // From here on every keyed read or write targets the new page. For 40-row pages the
            // offset becomes 40, then 80.
            this._activePageOffsetRow = this._pageRows * (this._pageCountOfVertical - 1);//書込み位置をページを作ったあとに,位置合わせ

            // Writes an empty string to the bottom-right cell of the new page when GetCell reports
            // no cell there, so the next lines can read its Name.
            if (sheet.Cells.GetCell(_pageRows * this._pageCountOfVertical - 1, this._pageCols - 1) == null)
            {
                this.SetValueByAddress(_pageRows * this._pageCountOfVertical - 1, this._pageCols - 1, "");
            }

            // Print area runs from A1 to the last row and column of the last page, so it grows
            // with each added page.
            string startCell = sheet.Cells[0, 0].Name;
            string endCell = sheet.Cells.GetCell(this._pageRows * this._pageCountOfVertical - 1, this._pageCols - 1).Name;
            sheet.PageSetup.PrintArea = startCell + ":" + endCell;

            //ページの値クリア
            this.ClearPageValues();
        }

        /// <summary>
        /// 横方向のページ数プロパティ
        /// </summary>
        public int PageCountOfHorizon
        {
            get
            {
                return this._pageCountOfHorizon;
            }
            set
            {
                this._pageCountOfHorizon = value;
            }
        }

        /// <summary>
        /// 縦方向のページ数プロパティ
        /// </summary>
        public int PageCountOfVertical
        {
            get
            {
                return this._pageCountOfVertical;
            }
            set
            {
                this._pageCountOfVertical = value;
            }
        }

        /// <summary>
        /// ページ合計数プロパティ
        /// </summary>
        public int PageCount
        {
            get
            {
                // Product of the two directions. Two horizontal by three vertical pages gives 6.
                return this._pageCountOfHorizon * this._pageCountOfVertical;
            }
        }

        /// <summary>
        /// Nulls the keyed cells and the recorded page-1 cells, shifted by the current offset.
        /// After AddPage this wipes the values copied over from page 1.
        /// </summary>
        protected void ClearPageValues()
        {
            Worksheet sheet = this.XlSheet;

            // Keyed addresses are page-relative, so the offset is added here.
            foreach (CellAddress address in _cellAddresses.Values)
            {
                sheet.Cells[address.Row + this._activePageOffsetRow, address.Column].Value = null;
            }
            // These addresses were recorded while the offset was 0, so here they act as
            // page-relative positions as well.
            foreach (CellAddress address in _cellAddressesOfPage1)
            {
                sheet.Cells[address.Row + this._activePageOffsetRow, address.Column].Value = null;
            }
        }

        /// <summary>
        /// 行コピー処理
        /// </summary>
        /// <param name="sourceRowIndex">コピー元行</param>
        /// <param name="sourceRowCount">コピー行数</param>
        /// <param name="destRowIndex">コピー先行</param>
        /// <param name="isInsert">行Insert flag</param>
        public void CopyRow(int sourceRowIndex, int sourceRowCount, int destRowIndex, bool isInsert) //行コピー
        {
            // Copies within this worksheet only.
            Workbook book = this.XlBook;
            Worksheet sheet = book.Worksheets[this._text];

            // Inserting first pushes existing rows down, so the copy doesn't overwrite them. The
            // inserted count equals the copied count.
            if (isInsert) this.InsertRow(destRowIndex, sourceRowCount);
            // One row uses CopyRow, several rows use CopyRows, and a count of zero or less copies
            // nothing.
            if (sourceRowCount == 1)
            {
                sheet.Cells.CopyRow(sheet.Cells, sourceRowIndex, destRowIndex);
            }
            else if (sourceRowCount > 1)
            {
                sheet.Cells.CopyRows(sheet.Cells, sourceRowIndex, destRowIndex, sourceRowCount);
            }
        }

        /// <summary>
        /// ページブレイク設置処理
        /// </summary>
        /// <param name="row">改ページ行</param>
        public void SetPageBreak(int row, int col)
        {
            // Adds a horizontal and a vertical break at the given row and column. It then removes
            // the top border along that row, across columns 0..PageCols-1.
            XlBook.Worksheets[this._text].HorizontalPageBreaks.Add(row);
            XlBook.Worksheets[this._text].VerticalPageBreaks.Add(col);

            // SetLineStyle skips the top border when the row is past the sheet's MaxRow, so rows
            // beyond the used range are left as they are.
            for (int icol = 0; icol < this._pageCols; icol++)
            {
                this.SetLineStyle(row, icol, Borders.Top, BorderStyles.None, Color.Black);
            }
        }

        /// <summary>
        /// 挿入行処理
        /// </summary>
        /// <param name="insertRowIndex">挿入行</param>
        /// <param name="insertRowCount">挿入行数</param>
        public void InsertRow(int insertRowIndex, int insertRowCount)
        {
            // Keyed template addresses are not updated, so inserting above a placeholder makes
            // later key writes land on the shifted-away row.
            this.XlSheet.Cells.InsertRows(insertRowIndex, insertRowCount);
        }

        /// <summary>
        /// 削除行処理
        /// </summary>
        /// <param name="deleteRowIndex">削除行</param>
        /// <param name="deleteRowCnt">削除行数</param>
        public void DeleteRow(int deleteRowIndex, int deleteRowCnt)
        {
            // As with InsertRow, registered key addresses are not adjusted.
            this.XlSheet.Cells.DeleteRows(deleteRowIndex, deleteRowCnt);
        }

        /// <summary>
        /// 挿入列処理
        /// </summary>
        /// <param name="insertColIndex">挿入列</param>
        /// <param name="insertColCount">挿入列数</param>
        public void InsertColumn(int insertColIndex, int insertColCount)
        {
            // Registered key columns are not adjusted after insertion.
            this.XlSheet.Cells.InsertColumns(insertColIndex, insertColCount);
        }

        /// <summary>
        /// 削除列処理
        /// </summary>
        /// <param name="deleteColIndex">削除列</param>
        /// <param name="deleteColCnt">削除列数</param>
        public void DeleteColumn(int deleteColIndex, int deleteColCnt)
        {
            this.XlSheet.Cells.DeleteColumns(deleteColIndex, deleteColCnt, false);
        }

        /// <summary>
        /// セル結合処理
        /// </summary>
        /// <param name="startColIndex">開始列</param>
        /// <param name="startRowIndex">開始行</param>
        /// <param name="endColIndex">終了列</param>
        /// <param name="endRowIndex">終了行</param>
        public void JointCell(int startColIndex, int startRowIndex, int endColIndex, int endRowIndex)
        {
            // Arguments come column first, while Merge takes row, column, height and width.
            // (1,2,3,5) merges from row 2, column 1, covering 4 rows by 3 columns.
            this.XlSheet.Cells.Merge(startRowIndex, startColIndex, endRowIndex - startRowIndex + 1, endColIndex - startColIndex + 1);
        }

        /// <summary>
        /// キー情報から列番号を取得する。
        /// テンプレートの番号と合わせること、ページの行数を足したりしないこと。
        /// Cellの位置が変わってくる。
        /// </summary>
        public int GetCol(int cellKey)
        {
            CellAddress address;

            // An unknown key returns 0, the same value as a placeholder really in column 0.
            int ret = 0;

            if (_cellAddresses.TryGetValue(cellKey, out address))
            {
                ret = address.Column;
            }
            return ret;
        }

        /// <summary>
        /// キー情報から行番号を取得する。
        /// テンプレートの番号と合わせること、ページの行数を足したりしないこと。
        /// Cellの位置が変わってくる。
        /// </summary>
        public int GetRow(int cellKey)
        {
            CellAddress address;

            // An unknown key returns 0, the same value as a placeholder in row 0. No page offset
            // is included.
            int ret = 0;

            if (_cellAddresses.TryGetValue(cellKey, out address))
            {
                ret = address.Row;
            }
            return ret;
        }

        /// <summary>
        /// アクティブページのキー情報から行番号を取得する。
        /// </summary>
        public int GetRowOfActivePage(int cellKey)
        {
            // Example: key at template row 5 on the second 40-row page gives 45. An unknown key
            // gives just the offset.
            return this._activePageOffsetRow + this.GetRow(cellKey);
        }

        /// <summary>
        /// アクティブページ裏の行オフセット値
        /// </summary>
        public int ActivePageOffsetRow
        {
            get
            {
                return this._activePageOffsetRow;
            }

            // Set by AddPage and Import; callers outside the class hierarchy can only read it.
            protected set
            {
                this._activePageOffsetRow = value;
            }
        }

        /// <summary>
        /// ページあたり行数プロパティ
        /// </summary>
        public int PageRows
        {
            get
            {
                return this._pageRows;
            }
            protected set
            {
                this._pageRows = value;
            }
        }

        /// <summary>
        /// ページあたり列数プロパティ
        /// </summary>
        public int PageCols
        {
            get
            {
                return this._pageCols;
            }
            protected set
            {
                this._pageCols = value;
            }
        }

        /// <summary>
        /// Objectの値取得プロパティ
        /// </summary>
        public Object GetValue(int cellKey)
        {
            // Reads the value of the key's cell on the active page.
            return this.GetValue(cellKey, 0, 0);
        }

        /// <summary>
        /// オフセット付Objectの値取得プロパティ
        /// </summary>
        public Object GetValue(int cellKey, int offsetRow, int offsetCol)//行、列オフセット機能付き
        {
            // Returns null for an unknown key, the same result as an empty cell; no error is
            // logged.
            CellAddress address;
            Object ret = null;

            if (_cellAddresses.TryGetValue(cellKey, out address))
            {
                // The offsets move from the key's cell, and the active page offset is added only
                // to the row.
                ret = this.GetValueByAddress(address.Row + offsetRow + _activePageOffsetRow, address.Column + offsetCol);
            }
            return ret;
        }

        /// <summary>
        /// Objectの値設定プロパティ
        /// </summary>
        public void SetValue(int cellKey, object newValue)
        {
            // Writes to the key's own cell on the active page.
            this.SetValue(cellKey, 0, 0, newValue);
        }

        /// <summary>
        /// decimal型の値設定プロパティ
        /// </summary>
        public void SetValue(int cellKey, decimal newValue)
        {
            // Decimals are converted to double before they are stored in the cell.
            this.SetValue(cellKey, 0, 0, System.Convert.ToDouble(newValue));
        }

        /// <summary>
        /// オフセット付Decimal型の値設定プロパティ
        /// </summary>
        public void SetValue(int cellKey, int offsetRow, int offsetCol, decimal newValue)
        {
            this.SetValue(cellKey, offsetRow, offsetCol, System.Convert.ToDouble(newValue));
        }

        /// <summary>
        /// オフセット付Objectの値設定プロパティ
        /// </summary>
        public void SetValue(int cellKey, int offsetRow, int offsetCol, object newValue)
        {
            // Writes the value and, while there is still a single page, records the absolute
            // address so AddPage can clear it from copied pages.
            CellAddress address;
            if (_cellAddresses.TryGetValue(cellKey, out address))
            {
                int rowIndex = address.Row + offsetRow + _activePageOffsetRow;
                int colIndex = address.Column + offsetCol;
                this.SetValueByAddress(rowIndex, colIndex, newValue);
                // Every write on page 1 appends an entry, so writing the same cell twice adds it
                // twice. Clearing it twice is harmless.
                if (this._pageCountOfVertical == 1)//ページ作成フォーマットの記入の場合
                {
                    this._cellAddressesOfPage1.Add(new CellAddress(rowIndex, colIndex));
                }
            }
            else//指定したセルが見つからなかった場合
            {
                // An unknown key is reported by appending a message to the book's Errors list
                // instead of throwing; nothing is written.
                string err = "[" + this._text + "] 登録されていないセルKeyが指定されました。セルKey=" + cellKey.ToString();
                this._ownerCollection.Book.Errors.Add(err);
            }
        }

        /// <summary>
        /// セルアドレスの値取得
        /// </summary>
        public object GetValueByAddress(int rowIndex, int colIndex)//同上
        {
            // Absolute address; no page offset is applied.
            return this.XlBook.Worksheets[this._text].Cells[rowIndex, colIndex].Value;
        }

        /// <summary>
        /// セルアドレスの値取得
        /// </summary>
        public string GetValueByAddressString(int rowIndex, int colIndex)//ワーク型で取得
        {
            // A null value gives "", and any other value gives its ToString() text.
            string ret = "";

            if (this.XlBook.Worksheets[this._text].Cells[rowIndex, colIndex].Value != null)
                ret = this.XlBook.Worksheets[this._text].Cells[rowIndex, colIndex].Value.ToString();

            return ret;
        }

        /// <summary>
        /// セルアドレスの値設定
        /// </summary>
        public void SetValueByAddress(int rowIndex, int colIndex, object newValue)
        {

            // A value whose text contains Environment.NewLine turns on wrapping for the cell, so
            // the line breaks show.
            if (newValue != null && newValue.ToString().Contains(Environment.NewLine))
            {
                Style style = this.XlBook.Worksheets[this._text].Cells[rowIndex, colIndex].GetStyle();
                // Falls back to the workbook default style when the cell returns none.
                if (style == null)
                {
                    style = this.XlBook.DefaultStyle;
                }

                // The style is written back only when wrapping was off, which keeps the cell's
                // other formatting.
                if (!style.IsTextWrapped)
                {
                    style.IsTextWrapped = true;
                    this.XlBook.Worksheets[this._text].Cells[rowIndex, colIndex].SetStyle(style);
                }
            }

            // The value is set after the style, whether or not it contains a line break.
            this.XlBook.Worksheets[this._text].Cells[rowIndex, colIndex].Value = newValue;//同上
        }

        public void SetValueDblStrByAddress(int rowIndex, int colIndex, string newValue)
        {
            if (newValue != null && newValue.Length > 0)
            {
                this.SetValueByAddress(rowIndex, colIndex, ConvertValue.ToDouble(newValue));//同上
            }
            else
            {
                this.SetValueByAddress(rowIndex, colIndex, "");
            }
        }

        public void SetValueDblStr(int cellKey, string newValue)
        {
            this.SetValueDblStr(cellKey, 0, 0, newValue);
        }

        public void SetValueDblStr(int cellKey, int offsetRow, int offsetCol, string newValue)
        {
            // Same rule as SetValueDblStrByAddress, but by key, so page-1 tracking and the
            // unknown-key error come from SetValue.
            if (newValue != null && newValue.Length > 0)
            {
                this.SetValue(cellKey, offsetRow, offsetCol, ConvertValue.ToDouble(newValue));
            }
            else
            {
                this.SetValue(cellKey, offsetRow, offsetCol, "");
            }
        }

        /// <summary>
        /// 印刷する時のページの方向を指定します
        /// </summary>
        public PageOrientations PageOrientation
        {
            get
            {
                return this._pageOrientation;
            }
            set
            {
                this._pageOrientation = value;
            }
        }

        public void Import(ExSheet item)
        {
            // Copies keys, page-1 addresses, page counts, sizes, offset, break columns and
            // orientation from another sheet. Worksheet content, the name and the temp images are
            // not copied.
            this.CellAddresses.Clear();
            foreach (KeyValuePair<int, CellAddress> keyValuePair in item.CellAddresses)
            {
                // Each address is rebuilt through the copy constructor.
                this.CellAddresses.Add(keyValuePair.Key, new CellAddress(keyValuePair.Value));
            }

            this.CellAddressesOfPage1.Clear();
            foreach (CellAddress addres in item.CellAddressesOfPage1)
            {
                this.CellAddressesOfPage1.Add(new CellAddress(addres));
            }

            this.PageCountOfHorizon = item.PageCountOfHorizon;
            this.PageCountOfVertical = item.PageCountOfVertical;
            this.PageRows = item.PageRows;
            this.PageCols = item.PageCols;
            // Import may set the offset directly without calling AddPage, so the offset and page
            // counts should come from the same source sheet.
            this.ActivePageOffsetRow = item.ActivePageOffsetRow;
            this.BreakCols.Clear();
            this.BreakCols.AddRange(item.BreakCols);
            this.PageOrientation = item.PageOrientation;
        }

        /// <summary>
        /// 印刷の余白を設定する。
        /// </summary>
        public void SetMargin(PrintPageMargin margin)
        {
            // m starts from margin.Clone() and is only changed for landscape, so portrait writes
            // the given margins as they are.
            PrintPageMargin m = margin.Clone();
            // For landscape, top and left swap, and bottom and right swap. Example: Top 1.0, Left
            // 2.0, Header 0.5 gives Left 1.0, Top 2.0 and Header 0.5+(2.0-1.0)=1.5. The gap
            // between the top margin and the header stays 0.5.
            if (this._pageOrientation == PageOrientations.Landscape)
            {
                m.Left = margin.Top;
                m.Top = margin.Left;
                m.Right = margin.Bottom;
                m.Bottom = margin.Right;
                m.Header = margin.Header + (margin.Left - margin.Top);
                m.Footer = margin.Footer + (margin.Right - margin.Bottom);
            }

            // The worksheet's page setup receives the _cm values of the adjusted m.
            PageSetup pageSetup = this.XlBook.Worksheets[this._text].PageSetup;
            pageSetup.LeftMargin = (double)m.Left_cm;
            pageSetup.RightMargin = (double)m.Right_cm;
            pageSetup.TopMargin = (double)m.Top_cm;
            pageSetup.BottomMargin = (double)m.Bottom_cm;
            pageSetup.HeaderMargin = (double)m.Header_cm;
            pageSetup.FooterMargin = (double)m.Footer_cm;
        }

        /// <summary>
        /// Styleを取得するプロパティ
        /// </summary>
        public Style GetStyle(int cellKey)
        {
            return this.GetStyle(cellKey, 0, 0);
        }

        /// <summary>
        /// オフセット付Styleを取得するプロパティ
        /// </summary>
        public Style GetStyle(int cellKey, int offsetRow, int offsetCol)
        {
            // Resolves the key on the active page; for an unknown key it logs to Book.Errors and
            // returns null.
            CellAddress address;
            int rowIndex;
            int colIndex;

            if (_cellAddresses.TryGetValue(cellKey, out address))
            {
                rowIndex = address.Row + offsetRow + _activePageOffsetRow;
                colIndex = address.Column + offsetCol;
                return this.GetStyle(rowIndex, colIndex);
            }
            else//指定したセルが見つからなかった場合
            {
                string err = "[" + this._text + "] 登録されていないセルKeyが指定されました。セルKey=" + cellKey.ToString();
                this._ownerCollection.Book.Errors.Add(err);
                return null;
            }
        }

        /// <summary>
        /// 行列指定でStyleを取得するプロパティ
        /// </summary>
        public Style GetStyle(int rowIndex, int colIndex)
        {
            // Never returns null; a cell without a style is first given the workbook default
            // style.
            Cell cell = this.Cell(rowIndex, colIndex);

            if (cell.GetStyle() == null)
            {
                cell.SetStyle(this.XlBook.DefaultStyle);
            }
            return cell.GetStyle();
        }

        /// <summary>
        /// 行列の範囲指定でStyleを設定するプロパティ
        /// </summary>
        public void SetStyle(int startRowIndex, int startColIndex, int endRowIndex, int endColIndex, Style style)
        {
            // The range is built from the A1-style names of the two corner cells and covers every
            // cell between them.
            Range range = this.XlSheet.Cells.CreateRange(this.XlSheet.Cells[startRowIndex, startColIndex].Name, this.XlSheet.Cells[endRowIndex, endColIndex].Name);
            range.SetStyle(style);
        }

        /// <summary>
        /// Styleを設定するプロパティ
        /// </summary>
        public void SetStyle(int cellKey, int offsetRow, int offsetCol, Style style)
        {
            CellAddress address;
            int rowIndex;
            int colIndex;
            // An unknown key is logged to Book.Errors and no style is set.
            if (_cellAddresses.TryGetValue(cellKey, out address))
            {
                rowIndex = address.Row + offsetRow + _activePageOffsetRow;
                colIndex = address.Column + offsetCol;
                this.SetStyle(rowIndex, colIndex, style);
            }
            else//指定したセルが見つからなかった場合
            {
                string err = "[" + this._text + "] 登録されていないセルKeyが指定されました。セルKey=" + cellKey.ToString();
                this._ownerCollection.Book.Errors.Add(err);
            }
        }
        /// <summary>
        ///  Styleを設定するプロパティ
        /// </summary>
        public void SetStyle(int rowIndex, int colIndex, Style style)
        {
            // Absolute address, with no page offset.
            this.Cell(rowIndex, colIndex).SetStyle(style);
        }

        /// <summary>
        ///  ヘッダーを設定するプロパティ
        /// </summary>
        public void SetHeader(string left, string center, string right)
        {
            // Sections 0, 1 and 2 are the left, centre and right header. A null or empty argument
            // leaves that section unchanged.
            if (left != null && left.Length > 0)
            {
                this.XlSheet.PageSetup.SetHeader(0, left);
            }

            if (center != null && center.Length > 0)
            {
                this.XlSheet.PageSetup.SetHeader(1, center);
            }

            if (right != null && right.Length > 0)
            {
                this.XlSheet.PageSetup.SetHeader(2, right);
            }
        }

        /// <summary>
        /// Fits the image into the single cell for the key on the active page.
        /// </summary>
        public void SetImage(int cellKey, Image newValue)
        {
            this.SetImage(cellKey, 0, 0, newValue);
        }

        public void SetImage(int cellKey, int offsetRow, int offsetCol, Image newValue)
        {
            // Page-1 tracking here records only the cell's address; ClearPageValues nulls that
            // cell's value and does not remove the picture.
            CellAddress address;
            if (_cellAddresses.TryGetValue(cellKey, out address))
            {
                int rowIndex = address.Row + offsetRow + _activePageOffsetRow;
                int colIndex = address.Column + offsetCol;
                this.SetImageByAddress(rowIndex, colIndex, newValue);
                if (this._pageCountOfVertical == 1)//ページ作成フォーマットの記入の場合
                {
                    this._cellAddressesOfPage1.Add(new CellAddress(rowIndex, colIndex));
                }
            }
            else//指定したセルが見つからなかった場合
            {
                string err = "[" + this._text + "] 登録されていないセルKeyが指定されました。セルKey=" + cellKey.ToString();
                this._ownerCollection.Book.Errors.Add(err);
            }
        }

        public void SetRangeImage(int startCellKey, int endCellKey, Image newValue)
        {
            // Both keys must be registered; if either is missing, both key numbers go into one
            // error message.
            CellAddress start, end;
            if (_cellAddresses.TryGetValue(startCellKey, out start) && _cellAddresses.TryGetValue(endCellKey, out end))
            {
                // These offsets apply only to rows; columns are taken straight from the template.
                int startRowIndex = start.Row + _activePageOffsetRow;
                int startColIndex = start.Column;
                int endRowIndex = end.Row + _activePageOffsetRow;
                int endColIndex = end.Column;

                this.SetImageByAddress(startRowIndex, startColIndex, endRowIndex, endColIndex, newValue);
                if (this._pageCountOfVertical == 1)//ページ作成フォーマットの記入の場合
                {
                    // Both corner addresses are recorded while there is still only one page.
                    this._cellAddressesOfPage1.Add(new CellAddress(startRowIndex, startColIndex));
                    this._cellAddressesOfPage1.Add(new CellAddress(endRowIndex, endColIndex));
                }
            }
            else//指定したセルが見つからなかった場合
            {
                string err = "[" + this._text + "] 登録されていないセルKeyが指定されました。セルKey=" + startCellKey.ToString();
                err = err + "[" + this._text + "] 登録されていないセルKeyが指定されました。セルKey=" + endCellKey.ToString();
                this._ownerCollection.Book.Errors.Add(err);
            }
        }

        public void SetRangeImage(int startCellKey, int endCellKey, int offsetRow, int offsetCol, Image newValue)
        {
            CellAddress start, end;
            if (_cellAddresses.TryGetValue(startCellKey, out start) && _cellAddresses.TryGetValue(endCellKey, out end))
            {
                // The same offset is added to both corners, so the area keeps its size.
                int startRowIndex = start.Row + offsetRow + _activePageOffsetRow;
                int startColIndex = start.Column + offsetCol;
                int endRowIndex = end.Row + offsetRow + _activePageOffsetRow;
                int endColIndex = end.Column + offsetCol;

                this.SetImageByAddress(startRowIndex, startColIndex, endRowIndex, endColIndex, newValue);
                if (this._pageCountOfVertical == 1)//ページ作成フォーマットの記入の場合
                {
                    this._cellAddressesOfPage1.Add(new CellAddress(startRowIndex, startColIndex));
                    this._cellAddressesOfPage1.Add(new CellAddress(endRowIndex, endColIndex));
                }
            }
            else//指定したセルが見つからなかった場合
            {
                string err = "[" + this._text + "] 登録されていないセルKeyが指定されました。セルKey=" + startCellKey.ToString();
                err = err + "[" + this._text + "] 登録されていないセルKeyが指定されました。セルKey=" + endCellKey.ToString();
                this._ownerCollection.Book.Errors.Add(err);
            }
        }



        /// <summary>
        /// Height and width count cells, starting at the key's cell.
        /// </summary>
        public void SetRangeImage(int cellKey, int heightRow, int widthCol, Image newValue)
        {
            CellAddress address;
            if (_cellAddresses.TryGetValue(cellKey, out address))
            {
                int startRowIndex = address.Row + _activePageOffsetRow;
                int startColIndex = address.Column;

                // Example: key at row 5, column 4 with height 3 and width 2 covers rows 5-7 and
                // columns 4-5.
                this.SetImageByAddress(startRowIndex, startColIndex, startRowIndex + heightRow - 1, startColIndex + widthCol - 1, newValue);
                if (this._pageCountOfVertical == 1)//ページ作成フォーマットの記入の場合
                {
                    // Only the top-left cell is recorded for clearing.
                    this._cellAddressesOfPage1.Add(new CellAddress(startRowIndex, startColIndex));
                }
            }
            else//指定したセルが見つからなかった場合
            {
                string err = "[" + this._text + "] 登録されていないセルKeyが指定されました。セルKey=" + cellKey.ToString();
                this._ownerCollection.Book.Errors.Add(err);
            }
        }

        public void SetImageByAddress(int rowIndex, int colIndex, Image imageFile)
        {
            // A single-cell area, so the image is fitted into that one cell.
            this.SetImageByAddress(rowIndex, colIndex, rowIndex, colIndex, imageFile);
        }

        public void SetImageByAddress(int startRowIndex, int startColIndex, int endRowIndex, int endColIndex, Image imageFile)
        {
            // Scales the image to fit the cell area, keeping its aspect ratio, and centres it.
            double col_width = 0.0;
            double row_width = 0.0;

            //セルサイズを計算する
            for (int iCol = startColIndex; iCol <= endColIndex; iCol++)
            {
                // Widths of every column in the inclusive range are summed.
                col_width += this.XlBook.Worksheets[this._text].Cells.GetColumnWidth(iCol);
            }
            for (int iRow = startRowIndex; iRow <= endRowIndex; iRow++)
            {
                // Heights of every row in the inclusive range are summed.
                row_width += this.XlBook.Worksheets[this._text].Cells.GetRowHeight(iRow);
            }

            //単位変換
            row_width = row_width / 0.75;
            // The row sum is divided by 0.75 and the column sum by 0.0968, so both are in the
            // units used against the image's pixel size.
            col_width = col_width / 0.0968;

            //  倍率の算出
            double rate = Math.Min(col_width / (double)imageFile.Width, row_width / (double)imageFile.Height);

            //  座標の算出 
            double seiki_width = imageFile.Width * rate;
            // The smaller of the two ratios keeps the whole image inside the area. Example: area
            // 200x100 and image 400x100 give rate 0.5, so the image becomes 200x50.
            double seiki_height = imageFile.Height * rate;
            // The leftover space is split evenly. In the example, startX is 0 and startY is
            // (100-50)/2 = 25.
            double startX = (col_width - seiki_width) / 2.0;
            double startY = (row_width - seiki_height) / 2.0;

            //画像の設置
            this.SetImageByAddress(startRowIndex, startColIndex, endRowIndex, endColIndex, imageFile, startX, startY, seiki_width, seiki_height);
        }

        public void SetImageByAddress(int rowIndex, int colIndex, Image imageFile, double startX, double startY, double scalingValue)
        {
            // Scales the image by a caller-given factor, with no fitting. Example: 300x200 at 0.5
            // gives 150x100.
            double iw = imageFile.Width * scalingValue;
            double ih = imageFile.Height * scalingValue;

            this.SetImageByAddress(rowIndex, colIndex, rowIndex, colIndex, imageFile, startX, startY, iw, ih);
        }

        public void SetImageByAddress(int startRowIndex, int startColIndex, int endRowIndex, int endColIndex, Image imageFile, double xOffset, double yOffset, double imageWidth, double imageHeight)
        {
            //ファイル保存
            string fileName = Path.GetTempFileName();
            // GetTempFileName creates an empty file. The image goes into a sibling path with a
            // .bmp extension, and both files are deleted below.
            string extension = ".bmp";
            string path = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + extension);

            // Save is called with a path only, so the file's format comes from the Image and not
            // from the .bmp extension.
            imageFile.Save(path);

            //  画像の設置
            int picIndex;
            // A single cell uses the one-cell Add overload; any larger area uses the overload that
            // takes both corners.
            if (startRowIndex == endRowIndex && startColIndex == endColIndex)
            {
                picIndex = this.XlBook.Worksheets[this._text].Pictures.Add(startRowIndex, startColIndex, path);
            }
            else
            {
                picIndex = this.XlBook.Worksheets[this._text].Pictures.Add(startRowIndex, startColIndex, endRowIndex, endColIndex, path);
            }

            //  ファイルの削除
            if (File.Exists(fileName))
                File.Delete(fileName);
            // The temp files are deleted only after Pictures.Add has returned with the picture's
            // index.
            if (File.Exists(path))
                File.Delete(path);

            //  画像設置後のレイアウト調整
            Aspose.Cells.Drawing.Picture pic = this.XlBook.Worksheets[this._text].Pictures[picIndex];

            // Position and size are truncated to whole numbers.
            pic.Left = (int)xOffset;
            pic.Top = (int)yOffset;
            pic.Width = (int)imageWidth;
            pic.Height = (int)imageHeight;
            // MoveAndSize ties the picture to its cells, so it moves and resizes with them.
            pic.Placement = Aspose.Cells.Drawing.PlacementType.MoveAndSize;
        }

        public void SetLineStyle(int rowIndex, int colIndex, Borders border, BorderStyles line, Color color)
        {
            // The used-range limits are read once, before any style change.
            int maxRow = this.XlBook.Worksheets[this._text].Cells.MaxRow;
            int maxCol = this.XlBook.Worksheets[this._text].Cells.MaxColumn;

            // 参照結果格納用変数
            Style style = null;

            // Top borders are set only when the row is within MaxRow, and left borders only when
            // the column is within MaxColumn. Bottom and right borders are set at any address.
            switch (border)
            {
                // Each case reads the cell style, changes one border and writes the style back, so
                // other formatting is kept.
                case Borders.Bottom:
                    style = this.XlBook.Worksheets[this._text].Cells[rowIndex, colIndex].GetStyle();
                    if (style != null)
                    {
                        style.SetBorder(BorderType.BottomBorder, this.GetBorderStyle(line), color);
                        this.XlBook.Worksheets[this._text].Cells[rowIndex, colIndex].SetStyle(style);
                    }
                    break;
                case Borders.Top:
                    if (maxRow >= rowIndex)
                    {
                        style = this.XlBook.Worksheets[this._text].Cells[rowIndex, colIndex].GetStyle();
                        if (style != null)
                        {
                            style.SetBorder(BorderType.TopBorder, this.GetBorderStyle(line), color);
                            this.XlBook.Worksheets[this._text].Cells[rowIndex, colIndex].SetStyle(style);
                        }
                    }
                    break;
                case Borders.Right:
                    style = this.XlBook.Worksheets[this._text].Cells[rowIndex, colIndex].GetStyle();
                    if (style != null)
                    {
                        style.SetBorder(BorderType.RightBorder, this.GetBorderStyle(line), color);
                        this.XlBook.Worksheets[this._text].Cells[rowIndex, colIndex].SetStyle(style);
                    }
                    break;
                case Borders.Left:
                    if (maxCol >= colIndex)
                    {
                        style = this.XlBook.Worksheets[this._text].Cells[rowIndex, colIndex].GetStyle();
                        if (style != null)
                        {
                            style.SetBorder(BorderType.LeftBorder, this.GetBorderStyle(line), color);
                            this.XlBook.Worksheets[this._text].Cells[rowIndex, colIndex].SetStyle(style);
                        }
                    }
                    break;
            }
        }

        public Bitmap OutputWorkSheetImage(int pageIndex, int resolution)
        {
            Bitmap bitmap;

            try
            {
                // Each call renders the page with fresh BMP options at the given horizontal and
                // vertical resolution.
                ImageOrPrintOptions imageOrPrintOptions = new ImageOrPrintOptions();
                imageOrPrintOptions.ImageFormat = ImageFormat.Bmp;
                imageOrPrintOptions.PrintingPage = PrintingPageType.Default;
                imageOrPrintOptions.HorizontalResolution = resolution;
                imageOrPrintOptions.VerticalResolution = resolution;

                // pageIndex is the zero-based page number passed to SheetRender.ToImage. Any
                // exception is rethrown.
                SheetRender sheetRender = new SheetRender(this.XlSheet, imageOrPrintOptions);
                bitmap = sheetRender.ToImage(pageIndex);
            }
            catch (Exception e)
            {
                throw e;
            }
            return bitmap;
        }

        public void SaveWorkSheetImage()
        {
            // Files from an earlier call are deleted first, and the list starts empty.
            DisposeSaveImage();
            this._tempImageList = new List<TempSaveImage>();
            // Walks backwards because each picture is removed at the end of its pass, which keeps
            // the lower indices still to be visited valid.
            for (int iInx = this.XlSheet.Pictures.Count - 1; iInx >= 0; iInx--)
            {
                Aspose.Cells.Drawing.Picture pic = this.XlSheet.Pictures[iInx];

                string fileName = Path.GetTempFileName();
                string extension = ".bmp";
                string path = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + extension);

                // Each picture is rendered to its own temp BMP at 300 dpi in 24-bit RGB.
                ImageOrPrintOptions imageOrPrintOptions = new ImageOrPrintOptions();
                imageOrPrintOptions.ImageFormat = ImageFormat.Bmp;
                imageOrPrintOptions.HorizontalResolution = 300;
                imageOrPrintOptions.VerticalResolution = 300;
                imageOrPrintOptions.PixelFormat = PixelFormat.Format24bppRgb;
                ((Aspose.Cells.Drawing.Shape)pic).ToImage(path, imageOrPrintOptions);

                // Position is read after rendering but before removal. Right and bottom are left
                // plus width and top plus height.
                this._tempImageList.Add(new TempSaveImage(path,
                                                    ((Aspose.Cells.Drawing.Shape)pic).LeftToCorner,
                                                    ((Aspose.Cells.Drawing.Shape)pic).TopToCorner,
                                                    ((Aspose.Cells.Drawing.Shape)pic).LeftToCorner + ((Aspose.Cells.Drawing.Shape)pic).Width,
                                                    ((Aspose.Cells.Drawing.Shape)pic).TopToCorner + ((Aspose.Cells.Drawing.Shape)pic).Height)
                                                    );
                // Pictures are removed from the worksheet, so from here on only the temp files and
                // TempImageList hold them.
                this.XlSheet.Pictures.RemoveAt(iInx);
            }
        }

        /// <summary>
        /// リソースの解放処理
        /// </summary>
        public void Dispose()
        {
            // Disposal only deletes the temp image files; the workbook is left untouched.
            this.DisposeSaveImage();
        }

        /// <summary>
        /// 一次画像の解放処理
        /// </summary>
        public void DisposeSaveImage()
        {
            // Safe to call repeatedly; after the first call the list is null and nothing happens.
            if (this._tempImageList != null)
            {
                foreach (TempSaveImage image in this._tempImageList)
                {
                    if (File.Exists(image.ImagePath))
                        File.Delete(image.ImagePath);
                }
                this._tempImageList.Clear();
                // Null, not empty, so TempImageList reports that there are no saved images until
                // SaveWorkSheetImage is called again.
                this._tempImageList = null;
            }
        }

        /// <summary>
        /// 罫線、枠線の種類
        /// </summary>
        public enum Borders
        {
            /// <summary>
            /// Numbering starts at 1, so the default value 0 matches none of these and SetLineStyle
            /// does nothing for it.
            /// </summary>
            Top = 1,
            Bottom = 2,
            Left = 3,
            Right = 4,
        };

        /// <summary>
        /// 枠線のサイズ
        /// </summary>
        public enum BorderStyles
        {
            /// <summary>
            /// GetBorderStyle maps each member to the Aspose border type of the same meaning.
            /// </summary>
            DashDot = 0,
            DashDotDot = 1,
            Dashed = 2,
            Dotted = 3,
            Double = 4,
            Hair = 5,
            Medium = 6,
            MediumDashDot = 7,
            MediumDashDotDot = 8,
            MediumDashed = 9,
            None = 10,
            SlantDashDot = 11,
            Thick = 12,
            Thin = 13
        }

        /// <summary>
        /// ページの印刷方向
        /// </summary>
        public enum PageOrientations
        {
            /// <summary>
            /// Only Landscape changes anything in this class, by swapping the margins in SetMargin.
            /// </summary>
            Portrait = 0,
            Landscape = 1
        }

        /// <summary>
        /// 枠線の種類をセルの罫線の種類に変換する
        /// </summary>
        /// <param name="line">枠線の種類</param>
        public CellBorderType GetBorderStyle(BorderStyles line)
        {
            // Any value outside the listed members leaves None.
            CellBorderType cellBorderType = CellBorderType.None;

            switch (line)
            {
                case BorderStyles.DashDot:
                    cellBorderType = CellBorderType.DashDot;
                    break;
                case BorderStyles.DashDotDot:
                    cellBorderType = CellBorderType.DashDotDot;
                    break;
                case BorderStyles.Dashed:
                    cellBorderType = CellBorderType.Dashed;
                    break;
                case BorderStyles.Dotted:
                    cellBorderType = CellBorderType.Dotted;
                    break;
                case BorderStyles.Double:
                    cellBorderType = CellBorderType.Double;
                    break;
                case BorderStyles.Hair:
                    cellBorderType = CellBorderType.Hair;
                    break;
                case BorderStyles.Medium:
                    cellBorderType = CellBorderType.Medium;
                    break;
                case BorderStyles.MediumDashDot:
                    cellBorderType = CellBorderType.MediumDashDot;
                    break;
                case BorderStyles.MediumDashDotDot:
                    cellBorderType = CellBorderType.MediumDashDotDot;
                    break;
                case BorderStyles.MediumDashed:
                    cellBorderType = CellBorderType.MediumDashed;
                    break;
                case BorderStyles.None:
                    cellBorderType = CellBorderType.None;
                    break;
                case BorderStyles.SlantDashDot:
                    // The Aspose member for this style is named SlantedDashDot.
                    cellBorderType = CellBorderType.SlantedDashDot;
                    break;
                case BorderStyles.Thick:
                    cellBorderType = CellBorderType.Thick;
                    break;
                case BorderStyles.Thin:
                    cellBorderType = CellBorderType.Thin;
                    break;
            }
            return cellBorderType;
        }
    }
}
