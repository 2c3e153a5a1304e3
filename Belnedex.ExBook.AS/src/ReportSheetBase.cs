/*
 * Serves as the base for report sheets. A subclass fills an ExSheet in UpdateSheet, carries a
 * PageNumber, and exposes a name that ReportBook uses to find and remove it. SetCellBorder gives
 * subclasses a helper that draws a black line on one cell edge and repeats it on the touching edge
 * of the neighbouring cell.
 */
using System;

namespace Belnedex.ExBook.AS
{
    /// <summary>
    /// レポートを作成するベースクラス
    /// (継承して使用する)
    /// </summary>
    [Serializable]
    public abstract class ReportSheetBase
    {
        protected ReportBook _reportBook;           //COpyした時はmemberwisecloneで帳票Noも同じ値になってしまうので気をつける！！
        private PageNumber _pageNumber;             //ページ番号　Copyした時はmemberwisecloneでページ番号も同じ値になってしまうので気をつける！！
        /// <summary>
        /// Readable only from outside; subclasses assign it, and ReportBook looks sheets up by this
        /// value.
        /// </summary>
        protected string _sheetName = "";

        public ReportBook ReportBook
        {
            get { return _reportBook; }
            // Set by ReportBook.Add, so a sheet that was built but not added has null here.
            internal set { _reportBook = value; }
        }


        public string SheetName
        { 
            get { return _sheetName; }
        }

        public PageNumber PageNumber
        {
            get { return _pageNumber; }
            set { _pageNumber = value; }
        }


        //ExSheetを更新する
        public abstract bool UpdateSheet(ExSheet sheet);

        public ReportSheetBase(PageNumber pageNumber)
        {
            _pageNumber = pageNumber;
        }
        //
        // SetBorderExt
        //

        //セルに罫線をセットする
        public void SetCellBorder(ExSheet exsheet, int row, int col,
                                ExSheet.Borders border,
                                ExSheet.BorderStyles line
            )
        {
            // For example, Bottom on row 5, column 3 also sets Top on row 6, column 3. Top on the
            // first row or Left on the first column passes -1 to SetLineStyle for the neighbour.
            // Any other Borders value changes only this cell.
            exsheet.SetLineStyle(row, col, border, line, System.Drawing.Color.Black);

            //隣り合うセルの設定もしておく
            switch(border)
            {
                case ExSheet.Borders.Bottom:
                    exsheet.SetLineStyle(row + 1, col, ExSheet.Borders.Top, line, System.Drawing.Color.Black);
                    break;
                case ExSheet.Borders.Top:
                    exsheet.SetLineStyle(row - 1, col, ExSheet.Borders.Bottom, line, System.Drawing.Color.Black);
                    break;
                case ExSheet.Borders.Left:
                    exsheet.SetLineStyle(row, col - 1, ExSheet.Borders.Right, line, System.Drawing.Color.Black);
                    break;
                case ExSheet.Borders.Right:
                    exsheet.SetLineStyle(row, col + 1, ExSheet.Borders.Left, line, System.Drawing.Color.Black);
                    break;
            }
        }
    }
}
