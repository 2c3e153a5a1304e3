/*
 * Keeps the workbook's worksheets as ExSheet items keyed by sheet name, and mirrors each change on
 * the Aspose.Cells Workbook of the owning ExBook. Removing and copying act on the Workbook first
 * and then on this collection. The active-sheet property maps between the two by position, so the
 * item order here is expected to follow the worksheet order in the Workbook.
 */
using Aspose.Cells;
using System;
using System.Collections.ObjectModel;

namespace Belnedex.ExBook.AS
{
    public class ExSheetCollection:KeyedCollection<string, ExSheet>
    {
        private ExBook _book;

        //コンストラクタ
        public ExSheetCollection(ExBook book)
            :base()
        {
            _book = book;
        }

        //キーを取得 シート名をキーとする
        protected override string GetKeyForItem(ExSheet item)
        {
            // The key is read when an item is added, which is why Copy sets Text before adding the
            // new sheet.
            return item.Text;
        }

        //Book
        public ExBook Book
        {
            get { return _book; }
        }

        //XlBook
        public Workbook XlBook
        {
            get { return _book.XlBook; }
        }

        //ActiveItem
        public ExSheet ActiveItem
        {
            get{
                // Uses the Workbook's active index as a position in this collection, e.g.
                // ActiveSheetIndex 2 returns the third item here.
                return _book.Sheets[_book.XlBook.Worksheets.ActiveSheetIndex];
            }
            set
            {
                _book.XlBook.Worksheets.ActiveSheetIndex = value.XlSheet.Index;
            }
        }

        //アイテム削除
        protected override void RemoveItem(int index)
        {
            try
            {
                // The worksheet is removed from the Workbook by name before the item is dropped
                // here; if the Workbook call throws, the item stays in the collection.
                XlBook.Worksheets.RemoveAt(this[index].Text);
                base.RemoveItem(index);
            }
            catch
            {
                //例外時
            }
        }

        //シートを指定した名前でコピー
        public ExSheet Copy(ExSheet sourceSheet, string newSheetName)
        {
            return Copy(sourceSheet, newSheetName, null, null);
        }

        //シートを指定した名前でコピー insertAfterSheetのシートの後に追加
        public ExSheet Copy(ExSheet sourceSheet, string newSheetName,ExSheet insertAfterSheet)
        {
            return Copy(sourceSheet, newSheetName, insertAfterSheet, null);
        }

        //シートをコピー　指定した名前でコピー　指定したシートの後または前に作成
        public ExSheet Copy(ExSheet sourceSheet,string newSheetName,ExSheet insertAfterSheet,ExSheet insertBeforeSheet)
        {
            // Defaults to appending at the end. With insertAfterSheet at Workbook index 2 the
            // index becomes 3, and insertAfterSheet wins when both reference sheets are given.
            int index = this.Count;
            if(insertAfterSheet != null)
            {
                //指定したシートの後に追加
                index = this.XlBook.Worksheets.IndexOf(this.XlBook.Worksheets[insertAfterSheet.Text]) + 1;
            }else if(insertBeforeSheet != null)
            {
                //指定シートの前に追加
                 index  = this.XlBook.Worksheets.IndexOf(this.XlBook.Worksheets[insertBeforeSheet.Text]);
            }

            Worksheet xlSheet = XlBook.Worksheets.Insert(index, SheetType.Worksheet, newSheetName);
            xlSheet.Copy(XlBook.Worksheets[sourceSheet.Text]);
            ExSheet sheet = new ExSheet(this, newSheetName);
            sheet.Import(sourceSheet);
            sheet.Text = newSheetName;
            // Uses the same index as the Workbook insert so both orders stay aligned; without a
            // reference sheet the item is appended, matching the Workbook insert at Count.
            if (insertAfterSheet != null || insertBeforeSheet !=null)
            {
                this.Insert(index, sheet);
            }
            else
            {
                this.Add(sheet);
            }
            return sheet;
        }
    }
}
