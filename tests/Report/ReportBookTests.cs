/*
 * Fills the shipped template through ReportBook and ExSheet, then reads the saved workbook back
 * with ClosedXML. Expected positions come from the template's own "#key" cells, which TemplateCell
 * finds, instead of fixed row numbers. Fill adds the ReportSheetBase subclasses, opens the book
 * and lets each update its template sheet. It then drops every other sheet, sets header and
 * margins, saves into the per-test folder and closes. The other tests work on ExBook directly, for
 * unknown keys, sheet copies and images. The constructor creates the folder and Dispose deletes it
 * with its contents.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Belnedex.ExBook.AS;
using ClosedXML.Excel;
using Xunit;

namespace Brarerex.Tests.Report
{
    /// <summary>
    /// The Excel report through Belnedex.ExBook.AS (ReportBook, ExBook, ExSheet, ReportSheetBase) on the
    /// shipped template "Alm PrintBook.xlsx" and the Aspose.Cells stand-in. The program's own sheet
    /// classes and ReportManager (Belnedex.Brarerex.AcLoad7) do not compile on their own, so the sheets here fill the
    /// template the way ReportSheetCover and ReportSheetMaterialList do, and Fill removes the sheets
    /// that got no pages and sets margins and headers the way ReportManager.createFile does.
    /// </summary>
    public class ReportBookTests : IDisposable
    {
        /// <summary>
        /// Template sheet names, used as each sheet's _sheetName so Fill finds its ExSheet by name
        /// and keeps it.
        /// </summary>
        private const string CoverName = "表紙";
        private const string MaterialListName = "構造体材料一覧";
        private readonly string _template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Alm PrintBook.xlsx");
        /// <summary>
        /// Format "N" gives the Guid's 32 hex digits without hyphens, so each test instance gets a
        /// folder of its own.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "BrarerexReport" + Guid.NewGuid().ToString("N"));

        public ReportBookTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private class Material
        {
            public int ID;
            public string Name;
            public decimal Lambda;
        }

        /// <summary>
        /// Like ReportSheetCover: the building's subject, location and writer on the cover.
        /// </summary>
        private class CoverSheet : ReportSheetBase
        {
            public CoverSheet() : base(new PageNumber()) { _sheetName = CoverName; }

            public override bool UpdateSheet(ExSheet sheet)
            {
                // Writes to the cell marked "#1"; the test reads it back at
                // TemplateCell(CoverName, 1).
                sheet.SetValue(1, "新庁舎 空調設備");
                sheet.SetValue(2, "所在地: 東京都");
                sheet.SetValue(4, "設計 太郎");
                return true;
            }
        }

        /// <summary>
        /// Like ReportSheetMaterialList: one row per material between the rows of keys 1 and 100,
        /// a new page when they are full, and the title with the page number.
        /// </summary>
        private class MaterialSheet : ReportSheetBase
        {
            private readonly List<Material> _materials;

            public MaterialSheet(List<Material> materials) : base(new PageNumber())
            {
                _sheetName = MaterialListName;
                _materials = materials;
            }

            public override bool UpdateSheet(ExSheet sheet)
            {
                // The rows of keys 1 and 100 bound one page's list, so a page holds lastRow -
                // firstRow + 1 materials.
                int firstRow = sheet.GetRow(1);
                int lastRow = sheet.GetRow(100);
                // The decimal cast avoids integer division: 25 materials at 20 a page give 1.25,
                // ceiling 2, where int division would give 1.
                int pageCount = (int)Math.Ceiling(_materials.Count / (decimal)(lastRow - firstRow + 1));
                int rowCount = 0;
                foreach (Material material in _materials)
                {
                    // Past key 100's row the page is full. firstRow and lastRow keep their
                    // first-page values, and only the row offset restarts on the page AddPage
                    // begins. The test finds that page pageRows rows lower.
                    if (firstRow + rowCount > lastRow)
                    {
                        rowCount = 0;
                        sheet.AddPage();
                    }
                    if (rowCount == 0)
                    {
                        // The title is written at each page's first row. PageCount has grown with
                        // AddPage, so the pages read [1/2] and [2/2].
                        sheet.SetValue(200, _sheetName + string.Format(" [{0}/{1}]", sheet.PageCount, pageCount));
                    }
                    // Row offset rowCount from the key's cell; the test expects key 3 two columns
                    // right of key 1.
                    sheet.SetValue(1, rowCount, 0, material.ID);
                    sheet.SetValue(2, rowCount, 0, material.Name);
                    sheet.SetValue(3, rowCount, 0, material.Lambda);
                    rowCount++;
                }
                return true;
            }
        }

        private static List<Material> Materials(int count)
        {
            // i = 1 gives ID 1, "材料1" and Lambda 0.51; the test checks 0.5 + (rowsPerPage + 1)/100
            // on the second page.
            return Enumerable.Range(1, count).Select(i => new Material { ID = i, Name = "材料" + i, Lambda = 0.5m + i / 100m }).ToList();
        }

        /// <summary>
        /// Fills the book and keeps only the sheets that got pages, as ReportManager.createFile does.
        /// </summary>
        private string Fill(ReportBook book, params ReportSheetBase[] sheets)
        {
            book.AddRange(sheets);
            book.Open();
            foreach (ReportSheetBase sheet in sheets)
            {
                sheet.UpdateSheet(book.ExBook.Sheets[sheet.SheetName]);
            }
            // Going from the end keeps RemoveAt from shifting sheets not yet visited.
            for (int i = book.ExBook.Sheets.Count - 1; i >= 0; i--)
            {
                // A template sheet is kept only when some sheet's SheetName equals its Text, so
                // here only the cover and the material list remain, in template order.
                if (!sheets.Any(s => s.SheetName == book.ExBook.Sheets[i].Text))
                {
                    book.ExBook.Sheets.RemoveAt(i);
                    continue;
                }
                // The third argument is the right part, which the test reads through Header.Right.
                book.ExBook.Sheets[i].SetHeader("", "", "新庁舎");
                // A default PrintPageMargin; the test expects a left margin of 2.0/2.54 in
                // ClosedXML's inches.
                book.ExBook.Sheets[i].SetMargin(new PrintPageMargin());
            }
            book.SetActiveSheetNo(0);
            book.SaveAs(_folder);
            book.Close();
            // The saved name comes from GetOutputFileName; a ".xls" name given to the constructor
            // comes back as ".xlsx".
            return Path.Combine(_folder, book.GetOutputFileName());
        }

        /// <summary>
        /// The 1-based row and column of a "#key" cell in the template sheet.
        /// </summary>
        private (int Row, int Column) TemplateCell(string sheetName, int key)
        {
            using (var template = new XLWorkbook(_template))
            {
                // First throws when the key is absent, so a template missing the key fails the
                // test here.
                IXLCell cell = template.Worksheet(sheetName).CellsUsed().First(c => c.GetString() == "#" + key);
                return (cell.Address.RowNumber, cell.Address.ColumnNumber);
            }
        }

        [Fact]
        public void ADocumentIsWrittenToTheReportWithItsValuesAndOnlyTheFilledSheets()
        {
            int pageRows;
            using (var template = new XLWorkbook(_template))
            {
                // Counting formatted cells too gives the height of one page, and the second page
                // is expected exactly that many rows lower.
                pageRows = template.Worksheet(MaterialListName).LastRowUsed(XLCellsUsedOptions.All).RowNumber();
            }
            (int Row, int Column) id = TemplateCell(MaterialListName, 1);
            (int Row, int Column) name = TemplateCell(MaterialListName, 2);
            (int Row, int Column) title = TemplateCell(MaterialListName, 200);
            (int Row, int Column) subject = TemplateCell(CoverName, 1);
            // Derived from the key rows as MaterialSheet does. For example, keys at rows 5 and 24
            // give 20 rows, and 25 materials then fill one page and 5 rows of the next.
            int rowsPerPage = TemplateCell(MaterialListName, 100).Row - id.Row + 1;
            List<Material> materials = Materials(rowsPerPage + 5);

            string saved = Fill(new ReportBook(_template, "新庁舎 負荷計算書.xls"), new CoverSheet(), new MaterialSheet(materials));

            Assert.Equal(Path.Combine(_folder, "新庁舎 負荷計算書.xlsx"), saved);
            using (var report = new XLWorkbook(saved))
            {
                Assert.Equal(new[] { CoverName, MaterialListName }, report.Worksheets.Select(s => s.Name));
                Assert.Equal("新庁舎 空調設備", report.Worksheet(CoverName).Cell(subject.Row, subject.Column).GetString());

                IXLWorksheet list = report.Worksheet(MaterialListName);
                Assert.Equal(MaterialListName + " [1/2]", list.Cell(title.Row, title.Column).GetString());
                Assert.Equal(1, list.Cell(id.Row, id.Column).GetDouble());
                // The last row of the first page holds material number rowsPerPage.
                Assert.Equal("材料" + rowsPerPage, list.Cell(id.Row + rowsPerPage - 1, name.Column).GetString());
                // The second page is a copy of the first below it, holding the materials that did not fit.
                Assert.Equal(MaterialListName + " [2/2]", list.Cell(pageRows + title.Row, title.Column).GetString());
                Assert.Equal(rowsPerPage + 1, list.Cell(pageRows + id.Row, id.Column).GetDouble());
                Assert.Equal(0.5 + (rowsPerPage + 1) / 100.0, list.Cell(pageRows + id.Row, id.Column + 2).GetDouble(), 6);
                // Only 5 materials reach the second page, at offsets 0 to 4, so offset 5 stays
                // empty.
                Assert.True(list.Cell(pageRows + id.Row + 5, id.Column).IsEmpty());
                Assert.Equal(new[] { pageRows }, list.PageSetup.RowBreaks);
                // One break after the first page, and the print area ends with the second page at
                // 2 × pageRows.
                Assert.Equal(2 * pageRows, list.PageSetup.PrintAreas.Single().RangeAddress.LastAddress.RowNumber);
                Assert.DoesNotContain(list.CellsUsed(), c => c.GetString().StartsWith("#"));
                Assert.Equal(2.0 / 2.54, list.PageSetup.Margins.Left, 6);
                Assert.Contains("新庁舎", list.PageSetup.Header.Right.GetText(XLHFOccurrence.OddPages));
            }
        }

        [Fact]
        public void AnUnknownCellKeyIsReportedAndWritesNothing()
        {
            var book = new ReportBook(_template, "out.xlsx");
            book.Open();
            ExSheet cover = book.ExBook.Sheets[CoverName];

            // Key 999 is not in the cover sheet. The call returns without an exception and records
            // the error, sheet name in brackets, in ExBook.Errors.
            cover.SetValue(999, "x");

            Assert.Equal(new[] { "[表紙] 登録されていないセルKeyが指定されました。セルKey=999" }, book.ExBook.Errors);
            // Scanning every Aspose cell shows "x" landed nowhere.
            Assert.DoesNotContain(cover.XlSheet.Cells.Cast<Aspose.Cells.Cell>(), c => Equals(c.Value, "x"));
            book.Close();
        }

        [Fact]
        public void ASheetCopiedAfterAnotherKeepsTheCellKeysInItsOwnSheet()
        {
            var book = new ReportBook(_template, "out.xlsx");
            book.Open();
            ExSheetCollection sheets = book.ExBook.Sheets;
            ExSheet source = sheets[MaterialListName];
            ExSheet anchor = sheets[CoverName];

            // The copy is inserted after the anchor, the cover at index 0. So it lands at index 1
            // both in the collection and in the Aspose workbook.
            ExSheet copy = sheets.Copy(source, "材料一覧 1", anchor);
            copy.SetValue(2, 0, 0, "コンクリート");

            Assert.Equal(1, sheets.IndexOf(copy));
            Assert.Equal("材料一覧 1", book.ExBook.XlBook.Worksheets[1].Name);
            Assert.Equal("コンクリート", copy.GetValue(2));
            // Key 2 on the copy resolves to the copy's own cell; the source's key 2 stays null.
            Assert.Null(source.GetValue(2));
            book.Close();
        }

        [Fact]
        public void AFigureIsPlacedOverTheRangeOfItsTwoCellKeys()
        {
            (int Row, int Column) topLeft = TemplateCell("建物方位・太陽位置図", 11);
            var book = new ReportBook(_template, "figure.xlsx");
            book.Open();
            // The 40 × 20 bitmap has the ratio 2.0 that the saved picture must keep to one decimal
            // place.
            using (var figure = new Bitmap(40, 20))
            {
                book.ExBook.Sheets["建物方位・太陽位置図"].SetRangeImage(11, 12, figure);
            }
            book.SaveAs(_folder);
            book.Close();

            using (var report = new XLWorkbook(Path.Combine(_folder, "figure.xlsx")))
            {
                // Single asserts that exactly one picture is on the sheet, placed at key 11's
                // cell.
                var picture = report.Worksheet("建物方位・太陽位置図").Pictures.Single();
                Assert.Equal(topLeft, (picture.TopLeftCell.Address.RowNumber, picture.TopLeftCell.Address.ColumnNumber));
                Assert.Equal(2.0, (double)picture.Width / picture.Height, 1);
            }
        }
    }
}
