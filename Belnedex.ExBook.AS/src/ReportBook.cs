/*
 * Builds one report workbook from a template. Open copies the template to a temporary file and
 * opens it as an ExBook; SaveAs, SavePdf and PrintOut then write or print that book; Close deletes
 * the temporary file and releases the book. Calls must follow that order, since every book method
 * uses the ExBook that only Open creates. Alongside the book, the class keeps an ordered list of
 * ReportSheetBase objects. Each one gets a back-reference to this book when added, and lookups by
 * SheetName return the first match.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Aspose.Cells.Drawing;

namespace Belnedex.ExBook.AS
{
    /// <summary>
    /// ExSheetをコレクションで保持するクラス
    /// レポートブックのリストに応じてExSheetが生成され、Excelブックが作成できる
    /// </summary>
    [Serializable]
    public class ReportBook
    {
        //ReportSheetBaseのコレクションを保持
        private List<ReportSheetBase> _sheets;

        //テンプレートファイル名
        private string _templateFileName = "";

        //出力ファイル名
        private string _outputFileName = "";

        //テンポラリファイルパス
        private string _tempFilePath = "";

        //ExBook
        private ExBook _exBook;

        //
        //Constructer
        //

        //コンストラクタ　テンプレートファイル名と出力ファイル名を指定
        public ReportBook(string templateFileName, string outputFileName)
        {
            _templateFileName = templateFileName;
            _outputFileName = outputFileName;
            _sheets = new List<ReportSheetBase>();
        }

        //
        //プロパティ
        //

        //テンプレートファイル名
        public string TemplateFileName
        {
            get { return _templateFileName; }
        }

        //シートの数
        public int SheetsCount
        {
            get { return _sheets.Count; }
        }

        //Excelブック
        public ExBook ExBook
        {
            get { return _exBook; }
        }

        //
        //file handling
        //

        //出力ファイル名を返す 拡張子を’xlsx'に変更する
        public string GetOutputFileName()
        {
            // Keeps only the name part of the output file name and swaps its extension, e.g.
            // "C:\out\report.xls" gives "report.xlsx"; the folder comes from the caller of SaveAs.
            return System.IO.Path.GetFileNameWithoutExtension(_outputFileName) + ".xlsx";
        }

        //出力ファイル名を返す 拡張子を’pdf'に変更する
        public string GetOutputPdfFileName()
        {
            return System.IO.Path.GetFileNameWithoutExtension(_outputFileName) + ".pdf";
        }

        //テンポラリーファイルにテンプレートファイルをコピー
        //テンポラリーファイルを開く
        public void Open()
        {
            string tempFilePath = "";

            //テンポラリーファイルにテンプレートファイルをコピー
            try
            {
                // GetTempFileName creates an empty file, so the copy below has to be allowed to
                // overwrite it.
                tempFilePath = System.IO.Path.GetTempFileName();

                //ファイルコピー
                System.IO.File.Copy(TemplateFileName, tempFilePath,true);

                //Temporaryファイルになっているのでファイル属性を「標準」に変更
                System.IO.File.SetAttributes(tempFilePath, FileAttributes.Normal);
            }
            catch (Exception ex)
            {
                string msg = "テンポラリーファイルを作成できませんでした。" + Environment.NewLine + Environment.NewLine + ex.Message;
                System.Windows.Forms.MessageBox.Show(msg, //message
                                                     Application.ProductName,  //title bar
                                                     MessageBoxButtons.OK,  //buttn type
                                                     MessageBoxIcon.Error   //Icon type
                                                    );
            }

            //テンポラリーファイルを開く
            _exBook = new ExBook();
            // The temporary path is kept after opening so that Close can delete the copy.
            _exBook.Open(tempFilePath);

            //テンポラリーファイルパス
            _tempFilePath = tempFilePath;
        }

        //指定したフォルダに出力する
        public void SaveAs(string outputFolderPath)
        {
            try { 
                // Writes into outputFolderPath under the name from GetOutputFileName; any error is
                // passed on to the caller.
                string fileName = System.IO.Path.Combine(outputFolderPath, this.GetOutputFileName());
                _exBook.SaveAs(fileName);
            }
            catch(Exception ex)
            {
                throw ex; 
            }
        }

        //PDFファイルを出力する
        public void SavePdf(string outputFolderPath)
        {
            try
            {
                // Uses the same naming rule with the .pdf extension, e.g. "report.xls" is saved as
                // "report.pdf" in the given folder.
                string fileName = System.IO.Path.Combine(outputFolderPath, this.GetOutputPdfFileName());
                _exBook.SavePdf(fileName);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //指定したプリンタで印刷する
        public void PrintOut(string printerName)
        {
            try
            {
                _exBook.PrintOut(printerName);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        //ブックを閉じる
        public void Close()
        {
            //テンポラリーファイルの削除
            if (_tempFilePath != null && _tempFilePath !="")
            {
                // A failure to delete the temporary file is ignored, so the book is still closed.
                try
                {
                    if (System.IO.File.Exists(_tempFilePath))
                    {
                        System.IO.File.Delete(_tempFilePath);
                    }
                }
                catch { }
            }

            // Without a prior Open, _exBook is null here. After this call, the object needs Open
            // again before any output method.
            _exBook.Close();
            _exBook = null;
        }

        //
        //シート
        //

        //指定したシートを追加
        public void Add(ReportSheetBase sheet)
        {
            // Sets the back-reference so the sheet can reach this book; a sheet added to a second
            // book then points to that book.
            sheet.ReportBook = this;
            _sheets.Add(sheet);
        }

        public void AddRange(IEnumerable<ReportSheetBase> sheets)
        {
            foreach( ReportSheetBase sheet in sheets)
            {
                Add(sheet);
            }
        }

        //指定したシートが存在しているか
        public bool Contains(string sheetName)
        {
            // Compares names with ==, so the match is ordinal and case-sensitive.
            foreach(ReportSheetBase sheet in _sheets)
            {
                if(sheet.SheetName == sheetName)
                {
                    return true;
                }
            }
            return false;

        }

        //シートを返す (List)
        public List<ReportSheetBase> Sheets()
        {
            // Returns the internal list itself, so sheets added through it bypass Add and keep no
            // ReportBook reference.
            return _sheets;
        }

        //指定したシートを返す (index)
        public ReportSheetBase Sheets(int index)
        {
            return _sheets[index];
        }

        //指定したシートを返す (name)
        public ReportSheetBase Sheets(string sheetName)
        {
            // Returns only the first sheet with the name, or null when none matches.
            foreach(ReportSheetBase sheet in _sheets)
            {
                if(sheet.SheetName == sheetName)
                {
                    return sheet;
                }
            }
            return null;
        }

        //指定してシートを削除
        public void RemoveAt(int index)
        {
            // Removes the sheet only from the report list; the ExBook's worksheets are not touched
            // here.
            _sheets.RemoveAt(index);
        }

        //指定してシートを削除
        public void Remove(string sheetName)
        {
            // After a removal i is stepped back, so a matching sheet right after another match is
            // also checked.
            for (int i = 0 ; i < _sheets.Count ; i++)
            {
                if (_sheets[i].SheetName == sheetName)
                {
                    _sheets.RemoveAt(i);
                    i--;
                }
            }
        }

        //指定してシートを削除
        public void Remove(ReportSheetBase sheet)
        {
            // Removes only the first entry equal to the given object.
            _sheets.Remove(sheet);
        }

        //アクティブシートの設定
        public void SetActiveSheetNo(int index)
        {
            //シート数を確認
            if(_exBook.Sheets.Count > index)
            {
                // Reached only when index is below the ExBook's sheet count, e.g. with 3 sheets an
                // index of 3 leaves the active sheet unchanged.
                _exBook.XlBook.Worksheets.ActiveSheetIndex = index;
            }
        }
    }
}
