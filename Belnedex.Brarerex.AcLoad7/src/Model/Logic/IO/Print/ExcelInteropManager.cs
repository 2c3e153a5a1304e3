/*
 * Drives Excel through late-bound COM calls, using reflection on an "Excel.Application" instance
 * that is either created here or passed in. Each getter that returns a workbook, sheet, window or
 * page-setup object first pushes it onto a stack. ReleaseComObjects or Quit later releases
 * everything on that stack. Every public member except Dispose first calls defence, so any call
 * made after Quit throws. Dispose calls Quit only while the application is still held.
 */
namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Print
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;

	public class ExcelInteropManager
		: IDisposable
	{

		private object app;
		/// <summary>
		/// Holds the COM objects returned by the getters so they can be released together; the
		/// getters add to it and only ReleaseComObjects clears it.
		/// </summary>
		private Stack<object> comObjectStack;

		// コンストラクタ
		public ExcelInteropManager()
		{
			// Resolves Excel by its ProgID at run time, so no interop assembly is referenced and
			// every later call goes through InvokeMember.
			Type type = Type.GetTypeFromProgID("Excel.Application");
			this.app = Activator.CreateInstance(type);
			this.comObjectStack = new Stack<object>(); // COMオブジェクトのスタック
		}

		// コンストラクタ
		public ExcelInteropManager(object app)
		{
			// The passed object is not checked here; a null only fails later, when defence throws
			// on the first call.
			this.app = app;
			this.comObjectStack = new Stack<object>(); // COMオブジェクトのスタック
		}

		// デストラクタ
		public void Dispose()
		{
			// The null check keeps a second Dispose, or a Dispose after Quit, from reaching
			// defence and throwing.
			if (this.app != null)
				Quit();
		}

		// COMオブジェクトを解放する
		public void ReleaseComObjects()
		{
			// 防御チェック
			defence();

			// Enumerating a Stack yields the most recently pushed object first, so child objects
			// such as sheets are released before the workbooks they came from.
			foreach (object obj in comObjectStack)
			{
				Marshal.ReleaseComObject(obj);
			}
			comObjectStack.Clear();
		}

		// Excelを終了
		public void Quit()
		{
			// 防御チェック
			defence();

			// Marshal.ReleaseComObjectを明示的に呼び出し、強制開放する
			if (this.comObjectStack.Count > 0)
			{
				this.ReleaseComObjects();
			}

			// The stacked objects are released first so Excel is no longer held by those
			// references when it is told to quit.
			this.app.GetType().InvokeMember("Quit", System.Reflection.BindingFlags.InvokeMethod, null, this.app, null);

			Marshal.ReleaseComObject(this.app);
			app = null;

			// Pumps pending messages and forces a collection so that the runtime wrappers for the
			// released COM objects are finalized.
			Application.DoEvents();
			GC.Collect();
		}

		// Excelオブジェクトを返す
		public object ExcelApplication()
		{
			// 防御チェック
			defence();

			return app;
		}

		// ActiveWindowを取得する(COMオブジェクトのスタックから削除しない)
		public object ActiveWindow()
		{
			// 防御チェック
			defence();

			object ret = this.app.GetType().InvokeMember("ActiveWindow", System.Reflection.BindingFlags.GetProperty, null, app, null);
			comObjectStack.Push(ret);
			return ret;
		}

		// Workbooksを取得する(COMオブジェクトのスタックから削除しない)
		public object WorkBooks()
		{
			// 防御チェック
			defence();

			object ret = this.app.GetType().InvokeMember("Workbooks", System.Reflection.BindingFlags.GetProperty, null, app, null);
			comObjectStack.Push(ret);
			return ret;
		}

		// エクセルを新規追加する
		public object AddWorkBook(object workBooks)
		{
			// 防御チェック
			defence();

			object ret = workBooks.GetType().InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod, null, workBooks, null);
			comObjectStack.Push(ret);
			return ret;
		}

		// エクセルブックを開く
		public object OpenWorkBook(object workBooks, string fileName)
		{
			// 防御チェック
			defence();

			object ret = workBooks.GetType().InvokeMember("Open", System.Reflection.BindingFlags.InvokeMethod, null, workBooks, new object[] { fileName });
			comObjectStack.Push(ret);
			return ret;
		}

		// 指定のIndexのexcel WorkBookを返す
		public object WorkBook(object workBooks, int index)
		{
			// 防御チェック
			defence();

			// Excel collections are 1-based, so an index of 1 returns the first workbook.
			object ret = workBooks.GetType().InvokeMember("Item", System.Reflection.BindingFlags.GetProperty, null, workBooks, new object[] { index });
			comObjectStack.Push(ret);
			return ret;
		}

		// 引数のWorkBookのSheetsを返す
		public object Sheets(object workBook)
		{
			// 防御チェック
			defence();

			object ret = workBook.GetType().InvokeMember("Worksheets", System.Reflection.BindingFlags.GetProperty, null, workBook, null);
			comObjectStack.Push(ret);
			return ret;
		}

		// 指定のIndexのexcelSheetを返す
		public object Sheet(object sheets, int index)
		{
			// 防御チェック
			defence();

			object ret = sheets.GetType().InvokeMember("Item", System.Reflection.BindingFlags.GetProperty, null, sheets, new object[] { index });
			comObjectStack.Push(ret);
			return ret;
		}

		// 引数のsheetを指定のIndexのシートの後につづけてコピー
		public void SheetCopy(object workBook, int index, object sheet)
		{
			// 防御チェック
			defence();

			// Passing Missing for Before and the indexed worksheet as After places the copy
			// directly after that sheet, e.g. index 2 puts it after the second sheet.
			sheet.GetType().InvokeMember("Copy", System.Reflection.BindingFlags.InvokeMethod, null, sheet,
						new object[]{
						Type.Missing,
						workBook.GetType().InvokeMember("Worksheets", System.Reflection.BindingFlags.GetProperty, null, workBook, new object[] { index })
					});
		}

		// 引数のSheetsを指定のIndexのシートの後に追加
		public void SheetsCopy(object workBook, int index, object sheets)
		{

			// 防御チェック
			defence();

			int sheetsCount = (int)sheets.GetType().InvokeMember("Count",
						System.Reflection.BindingFlags.GetProperty,
						null, sheets, null);

			// シート名の一覧を作成
			string[] sheetsNamesList = new string[sheetsCount];
			for (int i = 0; i < sheetsCount; i++)
			{
				// Items are read from 1 to Count because Excel indexes from 1; with sheets named
				// A, B and C the array becomes {"A","B","C"}.
				object item = sheets.GetType().InvokeMember("Item", System.Reflection.BindingFlags.GetProperty, null, sheets, new object[] { i + 1 });
				sheetsNamesList[i] = (string)item.GetType().InvokeMember("Name", System.Reflection.BindingFlags.GetProperty, null, item, null);
			}

			// WorksheetsのSheetsをコピーしている。
			object selectedSheets = sheets.GetType().InvokeMember("Item", System.Reflection.BindingFlags.GetProperty, null, sheets, new object[] { sheetsNamesList });
			// Item with a name array selects all listed sheets as one group, so a single Copy
			// places them together after the sheet at index.
			selectedSheets.GetType().InvokeMember("Copy", System.Reflection.BindingFlags.InvokeMethod, null, selectedSheets,
						new object[]{
						Type.Missing,
						workBook.GetType().InvokeMember("Worksheets", System.Reflection.BindingFlags.GetProperty, null, workBook, new object[] { index })
					});
		}

		// 印刷設定を取得する
		public object PageSetup(object sheet)
		{
			// 防御チェック
			defence();

			object ret = sheet.GetType().InvokeMember("PageSetup", System.Reflection.BindingFlags.GetProperty, null, sheet, null);
			comObjectStack.Push(ret);
			return ret;
		}

		/// <summary>
		/// Throws ArgumentException when Excel is no longer held, and rebuilds the stack if it is
		/// null so that later pushes always succeed.
		/// </summary>
		private void defence()
		{
			if (this.app == null)
				throw new ArgumentException("Excel.Applicationが指定されていません。");

			if (this.comObjectStack == null)
				this.comObjectStack = new Stack<object>();
		}
	}

}
