/*
 * Sets up a room-registration screen of six FlexGrid tables: indoor conditions, lighting,
 * occupants, office equipment, window sash draft and outdoor air. Init builds each grid's
 * multi-row column headers, a fixed-width row header and a per-cell read-only rule, and attaches
 * code-to-text converters to the combo columns. OnNavigating rebuilds the reference-room
 * converters, but only when navigation comes from a RoomRegistPage. The sash grid alone gets
 * custom cut, paste and delete commands and a key filter that limit edits to its air-volume column
 * (index 1). That column is filled through a dialog opened by SearchAirVolume. Every edit path
 * sets WM.IsViewPageDataContextChanged.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using log4net;
using Belnedex.CommonEntity;
using Belnedex.Brarerex.AcLoad.Common;
using AlriDex.Common;
using C1.WPF.FlexGrid;
using C1.WPF;
using Belnedex.Brarerex.AcLoad6.Model;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.RoomRegist
{
	/// <summary>
	/// IndoorCondition.xaml の相互作用ロジック
	/// </summary>
	public partial class IndoorCondition : ContentUserControl
	{
		enum IndoorConditionColItem { 参照室名 = 0 }
		/// <summary>
		/// Column indexes of c1grdLight, used directly as Columns[] and IsReadOnlyCell indexes, so
		/// their order must follow the grid's column order; the header labels in makeHeaderLight
		/// follow the same order.
		/// </summary>
		enum LightingLoadColItem { 参照室名 = 0, 消費電力より算出_消費電力, 消費電力より算出_台数, 設計照度より算出_形式, 設計照度より算出_設計照度, 設計照度より算出_消費電力, 設計照度より算出_補正照度, 設計照度より算出_補正, 照明負荷_m3, 照明負荷_室 }
		enum HumanLoadColItem { 参照室名 = 0 }
		enum OtherLoadColItem { 参照室名 = 0 }
		/// <summary>
		/// 風量 is index 1, the value the command and key handlers below compare against as a
		/// literal.
		/// </summary>
		enum DraftLoadColItem { 計算=0, 風量 }
		/// <summary>
		/// Eleven indexes, 0 to 10, matching the eleven header columns written in
		/// makeHeaderOutdoorAir and the read-only rule there.
		/// </summary>
		enum OutdoorAirLoadColItem { 外気量_人, 外気量_室, 換気回数, 換気回数_外気量_室, 必要外気量, 設計外気量_直接, 設計外気量, 計算, 夏期, 冬期, 通過率 }
		enum colItem { 計算 = 0, 風量 }

		/// <summary>
		/// One logger per declaring type, resolved through reflection on the field initializer.
		/// </summary>
		log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);

		/// <summary>
		/// Chains to the main constructor with no window manager, for the XAML designer.
		/// </summary>
		public IndoorCondition()
			: this(null)
		{ 
			
			// At design time Init returns at once, so only InitializeComponent has an effect here;
			// at run time neither call is made from this constructor.
			if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
			{
				InitializeComponent();
				this.Init();
			}
		}

		///<summary>
		///コンストラクタです。
		///</summary>
		public IndoorCondition(AppWindowManager appWindowManager = null)
			: base(appWindowManager)
		{
		}

		/// <summary>
		/// 画面初期化を行う。
		/// </summary>
		public override void Init()
		{
			// Design-time calls stop here, so no header building or page-data lookup runs in the
			// designer.
			if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
				return;

			logger.Info(LogUtility.GetStartLog(""));

			base.Init();

			// Each builder adds header rows and a row-header column, so running Init twice on one
			// instance would stack extra header rows.
			makeHeaderIndoorCondition();  //「室内条件」　縦見出し部分を作成   
			makeHeaderLight();      //「照明の負荷」　縦見出し部分を作成
			makeHeaderHuman();      //「在室者の負荷」　縦見出し部分を作成
			makeHeaderOther();      //「事務機器、OA機器による負荷」　縦見出し部分を作成
			makeHeaderDraft();      //「窓サッシによる負荷」　縦見出し部分を作成
			makeHeaderOutdoorAir(); //「外気負荷」　縦見出し部分を作成

			//Combボックスのコンバータ指定
			Dictionary<int, string> dicLightingLoadType = BM.PageData.RoomRegist.Room.GetValueConverterLightingLoadType();
			// The converter maps the stored integer codes from the dictionary to display strings
			// for this combo column; paste also relies on it, in PasteCmdExecuted.
			this.c1grdLight.Columns[(int)LightingLoadColItem.設計照度より算出_形式].ValueConverter = new ColumnValueConverter(dicLightingLoadType);

			Dictionary<int, string> dicSashDraft = BM.PageData.RoomRegist.Room.GetValueConverterSashDraftCalcType();
			this.c1grdDraft.Columns[(int)DraftLoadColItem.計算].ValueConverter = new ColumnValueConverter(dicSashDraft);

			Dictionary<int, string> dicOutdoorAir = BM.PageData.RoomRegist.Room.GetValueConverterCalcType();
			// Both outdoor-air code columns use the same calc-type dictionary, but each gets its
			// own converter instance.
			this.c1grdOutdoorAir.Columns[(int)OutdoorAirLoadColItem.設計外気量_直接].ValueConverter = new ColumnValueConverter(dicOutdoorAir);
			this.c1grdOutdoorAir.Columns[(int)OutdoorAirLoadColItem.計算].ValueConverter = new ColumnValueConverter(dicOutdoorAir);

			//貼り付け用コンテキストメニュー制御
			List<CommandBinding> list = new List<CommandBinding>();
			// The three bindings are attached only to c1grdDraft by the SetCommand call below.
			list.Add(new CommandBinding(ApplicationCommands.Cut, CutCmdExecuted, CutCmdCanExecute));
			list.Add(new CommandBinding(ApplicationCommands.Paste, PasteCmdExecuted, PasteCmdCanExecute));
			list.Add(new CommandBinding(ApplicationCommands.Delete, DeleteCmdExecuted, DeleteCmdCanExecute));

			//窓サッシ計算
			PresentationUtility.SetCommand(this.c1grdDraft, list);
			// The handler is removed before it is added, so a repeated Init leaves exactly one
			// subscription.
			c1grdDraft.PreviewKeyDown -= c1grdDraft_PreviewKeyDown;
			c1grdDraft.PreviewKeyDown += c1grdDraft_PreviewKeyDown;

			logger.Info(LogUtility.GetEndLog(""));
		}
		/// <summary>
		/// CanExecute stays false when the sender is not a grid, or when the selection is exactly
		/// column 1 alone. Any selection that touches another column enables Cut, e.g. columns 0 to
		/// 1.
		/// </summary>
		private void CutCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{

			C1FlexGrid fg = sender as C1FlexGrid;
			if (fg == null)
				return;

			//切り取りはセルが一つでも風量以外で選択されている場合はTrue
			if (fg.Selection.LeftColumn == 1)
				if (fg.Selection.RightColumn == 1)
					return;
			e.CanExecute = true;

		}
		/// <summary>
		/// Copies the selection to the clipboard, then clears every cell in it that is editable.
		/// Cells in read-only rows or columns, and cells the cell factory flags, keep their value.
		/// For a 2x2 selection where one row's room has no name, only the other row is cleared.
		/// </summary>
		private void CutCmdExecuted(object target, ExecutedRoutedEventArgs e)
		{
			C1FlexGrid fg = target as C1FlexGrid;
			if (fg == null)
				return;
			fg.Copy();
			for (int r = fg.Selection.TopRow; r <= fg.Selection.BottomRow; r++)
				if (!fg.Rows[r].IsReadOnly)
					for (int c = fg.Selection.LeftColumn; c <= fg.Selection.RightColumn; c++)
						if (!fg.Columns[c].IsReadOnly)
						{
							// The per-cell check applies only when the grid's cell factory is a
							// C1FlexGridCellFactry with an IsReadOnlyCell delegate; otherwise only
							// the row and column flags decide.
							if (fg.GetCellFactory() is C1FlexGridCellFactry)
							{
								var factry = fg.GetCellFactory() as C1FlexGridCellFactry;

								if (factry != null)
								{
									if (factry.IsReadOnlyCell != null)
										if (factry.IsReadOnlyCell(r, c))
											continue;
								}
							}
							fg[r, c] = null;
						}
			fg.Invalidate();
			// Marks the page data as changed so the edit is picked up by the window manager.
			WM.IsViewPageDataContextChanged = true;

			e.Handled = true;
			this.logger.InfoFormat(ReflectionUtility.GetCurrentMethodName());
		}
		/// <summary>
		/// Stricter than Cut and Delete: any selection that includes column 1, even with other
		/// columns, disables Paste.
		/// </summary>
		private void PasteCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			C1FlexGrid fg = sender as C1FlexGrid;
			if (fg == null)
				return;

			//貼り付けのペースト範囲は風量を一つでも含んでいたらNG
			if (fg.Selection.ContainsColumn(1))
				return;

			e.CanExecute = true;
		}
		/// <summary>
		/// Rewrites the clipboard text cell by cell, lets the grid paste it, then puts the original
		/// text back.
		/// </summary>
		private void PasteCmdExecuted(object target, ExecutedRoutedEventArgs e)
		{
			C1FlexGrid fg = target as C1FlexGrid;
			if (fg == null)
				return;

			var cbText = System.Windows.Clipboard.GetText();

			// Split on NewLine keeps a trailing empty element. "a\tb\r\n" gives ["a\tb", ""], and
			// the check below skips that last empty line.
			string[] lines = cbText.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

			for (int i = 0; i < lines.Length; i++)
			{
				//貼り付け文字の最終行で改行で終わっていたらやめる
				if (i == lines.Length - 1 && cbText.EndsWith(Environment.NewLine))
					break;

				// Every pasted line starts at the selection's current column. Processing stops at
				// the last grid column, and any further cells stay in the text unchanged.
				int jj = fg.Selection.Column;
				string[] cells = lines[i].Split(new string[] { "\t" }, StringSplitOptions.None);
				//コンテキストメニューのペーストによる貼り付け
				for (int j = 0; j < cells.Length; j++)
				{
					if (jj > fg.Columns.Count - 1)
						break;
					//[最大255バイト]を制限する
					cells[j] = cells[j].ValidateString(255);
					//貼り付け先（Readonly、入力チェックに依存！）
					Column column = fg.Columns[jj++];
					// 風量は除外する
					if (column.Index == (int)DraftLoadColItem.風量)
					{
						cells[j] = string.Empty;
						continue;
					}
					// Columns with an exclusive value list accept only text that round-trips:
					// ConvertBack to a code, then Convert that code back to text. If the result
					// equals the pasted text, the code is pasted; otherwise a single space is.
					if (column.ValueConverter != null)
					{
						IEditValueConverter evc = column.ValueConverter as IEditValueConverter;
						if ((evc.Values != null) && evc.Exclusive)
						{
							try
							{
								// If ConvertBack yields "2" and code 2 displays as the same text
								// that was pasted, the cell becomes "2". A parse or conversion
								// failure lands in the catch and also gives " ".
								var convertBackValue = column.ValueConverter.ConvertBack(cells[j], column.DataType, null, null).ToString();
								var convertValue = column.ValueConverter.Convert(int.Parse(convertBackValue), typeof(string), null, null).ToString();
								if (cells[j] == convertValue)
								{
									cells[j] = convertBackValue;
								}
								else
								{
									cells[j] = " ";
								}
							}
							catch (Exception e1)
							{
								cells[j] = " ";
								ExceptionUtility.DebugException(e1, "■■■Exception Infomation■■■\r\n");
							}
						}

					}
				}
				// Rejoins the possibly rewritten cells so the line keeps its tab layout for
				// fg.Paste.
				lines[i] = string.Join("\t", cells);
			}
			// The grid pastes from the system clipboard, so the rewritten text is placed there
			// first. Afterwards the user's original text is restored, so pasting again starts from
			// the same input.
			System.Windows.Forms.Clipboard.Clear();
			System.Windows.Forms.Clipboard.SetDataObject(string.Join(Environment.NewLine, lines));
			fg.Paste();
			System.Windows.Forms.Clipboard.Clear();
			System.Windows.Forms.Clipboard.SetDataObject(cbText);

			fg.Invalidate();

			WM.IsViewPageDataContextChanged = true;

			//ペースト操作完了
			e.Handled = true;
			this.logger.InfoFormat(ReflectionUtility.GetCurrentMethodName());
			return;
		}

		/// <summary>
		/// Same rule as CutCmdCanExecute: only a selection of column 1 alone disables Delete.
		/// </summary>
		private void DeleteCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{

			C1FlexGrid fg = sender as C1FlexGrid;
			if (fg == null)
				return;
			//削除はセルが一つでも風量以外で選択されている場合はTrue
			if (fg.Selection.LeftColumn == 1)
				if (fg.Selection.RightColumn == 1)
					return;
			e.CanExecute = true;

		}
		/// <summary>
		/// Clears the same set of cells as CutCmdExecuted, but without copying them to the
		/// clipboard first.
		/// </summary>
		private void DeleteCmdExecuted(object target, ExecutedRoutedEventArgs e)
		{
			C1FlexGrid fg = target as C1FlexGrid;
			if (fg == null)
				return;

			for (int r = fg.Selection.TopRow; r <= fg.Selection.BottomRow; r++)
				if (!fg.Rows[r].IsReadOnly)
					for (int c = fg.Selection.LeftColumn; c <= fg.Selection.RightColumn; c++)
						if (!fg.Columns[c].IsReadOnly)
						{
							if (fg.GetCellFactory() is C1FlexGridCellFactry)
							{
								var factry = fg.GetCellFactory() as C1FlexGridCellFactry;

								if (factry != null)
								{
									if (factry.IsReadOnlyCell != null)
										if (factry.IsReadOnlyCell(r, c))
											continue;
								}
							}
							fg[r, c] = null;
						}
			fg.Invalidate();
			WM.IsViewPageDataContextChanged = true;

			e.Handled = true;
			this.logger.InfoFormat(ReflectionUtility.GetCurrentMethodName());
		}

		/// <summary>
		/// 表示するデータセットをセットします。
		/// </summary>
		public override void SetDataContext(BindManager binder)
		{
			base.SetDataContext(binder);
		}

		/// <summary>
		/// Rebuilds the reference-room converters from current page data, so the four 参照室名 columns
		/// show up-to-date room names.
		/// </summary>
		public override void OnNavigating(object sender, AppWindowManagerEventArgs e)
		{

			logger.Info(LogUtility.GetStartLog(""));

			//タブ移動しなくても、室名が更新できてしまっていたので処理停止。
			if (e.OriginalSource.GetType() != typeof(RoomRegistPage))
			{
				logger.Info(LogUtility.GetEndLog(""));
				return;
			}

			// New converter instances are built on each call from freshly read dictionaries,
			// replacing the previous ones.
			Dictionary<int, string> dicIndoorCondition = BM.PageData.RoomRegist.Room.GetValueConverterIndoorCondition();
			this.c1grdIndoorCondition.Columns[(int)IndoorConditionColItem.参照室名].ValueConverter = new ColumnValueConverter(dicIndoorCondition);

			Dictionary<int, string> dicLightingLoad = BM.PageData.RoomRegist.Room.GetValueConverterLightingLoad();
			this.c1grdLight.Columns[(int)LightingLoadColItem.参照室名].ValueConverter = new ColumnValueConverter(dicLightingLoad);

			Dictionary<int, string> dicHumanLoad = BM.PageData.RoomRegist.Room.GetValueConverterHumanLoad();
			this.c1grdHuman.Columns[(int)HumanLoadColItem.参照室名].ValueConverter = new ColumnValueConverter(dicHumanLoad);

			Dictionary<int, string> dicOtherLoad = BM.PageData.RoomRegist.Room.GetValueConverterOtherLoad();
			this.c1grdOther.Columns[(int)OtherLoadColItem.参照室名].ValueConverter = new ColumnValueConverter(dicOtherLoad);


			logger.Info(LogUtility.GetEndLog(""));
		}


		/// <summary>
		/// Filters keys only while the current column is 1, the air-volume column. Ctrl+C passes
		/// through. Space opens the combo. Other keys reach the grid only if
		/// PresentationUtility.IsAllowKey accepts them. Setting Handled to true stops the key from
		/// reaching the grid.
		/// </summary>
		void c1grdDraft_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			C1FlexGrid fg = sender as C1FlexGrid;
			if (fg == null)
				return;
			var col = fg.Selection.Column;
			if (col != 1) return;

			//Copy
			if ((e.KeyboardDevice.Modifiers == ModifierKeys.Control) && (e.Key == Key.C))
			{
				e.Handled = false;
				return;
			}

			//スペースキーによるトグルボックス制御
			if (e.Key == Key.Space)
			{
				//コンボボックス入力開始
				PresentationUtility.SendKey(Key.Return);
				e.Handled = true;
				return;
			}
			if (!PresentationUtility.IsAllowKey(e))
			{
				e.Handled = true;
				return;
			}

			e.Handled = false;
			return;
		}

		/// <summary>
		///「室内条件」　vertical headerを作る
		/// </summary>
		private void makeHeaderIndoorCondition()
		{
			// Adds a second header row. Row 0 repeats each group label (summer, winter) over its
			// four columns, and row 1 names each column with its unit.
			C1FlexGrid fg = this.c1grdIndoorCondition;
			GridPanel hat = fg.ColumnHeaders;
			hat.Rows.Add(new C1.WPF.FlexGrid.Row()); //Add（３行にするなら、もう一行足されるはず）
			int row = 0, col = 0;
			//1行目
			hat.Rows[row].Height = hat.Rows[row].ActualHeight;
			hat[row, col++] = "参照室名";
			hat[row, col++] = "夏期";
			hat[row, col++] = "夏期";
			hat[row, col++] = "夏期";
			hat[row, col++] = "夏期";
			hat[row, col++] = "冬期";
			hat[row, col++] = "冬期";
			hat[row, col++] = "冬期";
			hat[row, col++] = "冬期";
			//2行目
			row = 1;
			col = 0;
			// Row 1 is doubled in height because its labels run to three lines.
			hat.Rows[row].Height = hat.Rows[row].ActualHeight * 2;
			hat[row, col++] = "参照室名";
			hat[row, col++] = "乾球" + System.Environment.NewLine + "温度" + System.Environment.NewLine + "[℃]";
			hat[row, col++] = "相対" + System.Environment.NewLine + "湿度" + System.Environment.NewLine + "[％]";
			hat[row, col++] = "絶対湿度" + System.Environment.NewLine + "[kg" + System.Environment.NewLine + "/kg(DA)]";
			hat[row, col++] = "比エンタル" + System.Environment.NewLine + "ピー [kJ" + System.Environment.NewLine + "/kg(DA)]";
			hat[row, col++] = "乾球" + System.Environment.NewLine + "温度" + System.Environment.NewLine + "[℃]";
			hat[row, col++] = "相対" + System.Environment.NewLine + "湿度" + System.Environment.NewLine + "[％]";
			hat[row, col++] = "絶対湿度" + System.Environment.NewLine + "[kg" + System.Environment.NewLine + "/kg(DA)]";
			hat[row, col++] = "比エンタル" + System.Environment.NewLine + "ピー [kJ" + System.Environment.NewLine + "/kg(DA)]";


			//「室内条件」　横見出しを作る
			GridPanel data = fg.RowHeaders;
			// The row header is replaced by one centred column, 91 wide.
			data.Columns.Clear();
			data.Columns.Add(new C1.WPF.FlexGrid.Column());
			data.Columns[0].Width = new GridLength(91);
			data.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;

			//読み取り専用の制御クラス
			new C1FlexGridEx(fg)
			{
				// A whole row is read-only while its bound RoomDc has a null or empty Name. The
				// cast assumes every DataItem is a RoomDc.
				IsReadOnlyCell = (r, c) => (string.IsNullOrEmpty((fg.Rows[r].DataItem as RoomDc).Name))
			}.Initialize();
		}

		/// <summary>
		///「照明負荷」　vertical headerを作る
		/// </summary>
		private void makeHeaderLight()
		{
			C1FlexGrid fg = this.c1grdLight;
			GridPanel hat = fg.ColumnHeaders;
			// Two header rows, as in makeHeaderIndoorCondition; the ten labels follow
			// LightingLoadColItem order.
			hat.Rows.Add(new C1.WPF.FlexGrid.Row()); //Add（３行にするなら、もう一行足されるはず）
			int row = 0, col = 0;
			//1行目
			hat.Rows[row].Height = hat.Rows[row].ActualHeight;
			hat[row, col++] = "参照室名";
			hat[row, col++] = "消費電力より算出";
			hat[row, col++] = "消費電力より算出";
			hat[row, col++] = "設計照度より算出";
			hat[row, col++] = "設計照度より算出";
			hat[row, col++] = "設計照度より算出";
			hat[row, col++] = "設計照度より算出";
			hat[row, col++] = "設計照度より算出";
			hat[row, col++] = "照明負荷";
			hat[row, col++] = "照明負荷";
			//2行目
			row = 1;
			col = 0;
			hat.Rows[row].Height = hat.Rows[row].ActualHeight * 2;
			hat[row, col++] = "参照室名";
			hat[row, col++] = "一台当たりの" + System.Environment.NewLine + "消費電力" + System.Environment.NewLine + "[w]";
			hat[row, col++] = "台数" + System.Environment.NewLine + "[台]";
			hat[row, col++] = "形式";
			hat[row, col++] = "設計照度" + System.Environment.NewLine + "[lx]";
			hat[row, col++] = "消費電力" + System.Environment.NewLine + "[W/m²]";
			hat[row, col++] = "補正照度" + System.Environment.NewLine + "[lx]";
			hat[row, col++] = "補正";
			hat[row, col++] = "[W/m²]";
			hat[row, col++] = "[W/室]";

			//「照明負荷」　横見出しを作る
			GridPanel data = fg.RowHeaders;
			data.Columns.Clear();
			data.Columns.Add(new C1.WPF.FlexGrid.Column());
			data.Columns[0].Width = new GridLength(91);
			data.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;

			//読み取り専用の制御クラス
			new C1FlexGridEx (fg)
			{
				// Columns 4 and 5, the computed design-illuminance power and illuminance, are
				// always read-only. When LightingLoadRoomID equals Constant.RoomLightShohi,
				// per-unit power and count are editable and the form, corrected illuminance and
				// correction columns are read-only. For any other nonzero ID it is the reverse. An
				// ID of 0 also makes the form and correction columns read-only.
				IsReadOnlyCell = (r, c) =>
				{
					var value = fg.Rows[r].DataItem as RoomDc;
					if (string.IsNullOrEmpty(value.Name))
						return true;
					switch (c)
					{
						case (int)LightingLoadColItem.設計照度より算出_設計照度:
						case (int)LightingLoadColItem.設計照度より算出_消費電力:
							return true;
						case (int)LightingLoadColItem.消費電力より算出_消費電力:
						case (int)LightingLoadColItem.消費電力より算出_台数:
							return value.LightingLoadRoomID != Constant.RoomLightShohi;
						case (int)LightingLoadColItem.設計照度より算出_形式:
						case (int)LightingLoadColItem.設計照度より算出_補正照度:
						case (int)LightingLoadColItem.設計照度より算出_補正:
							return value.LightingLoadRoomID == 0 || value.LightingLoadRoomID == Constant.RoomLightShohi;
						default:
							return false;
					}
				}
			}.Initialize();
		}
		/// <summary>
		///「在室者による負荷」　vertical headerを作る
		/// </summary>
		private void makeHeaderHuman()
		{
			// Keeps the single default header row but makes it 1.5 times taller to fit the
			// two-line labels.
			C1FlexGrid fg = this.c1grdHuman;
			GridPanel hat = fg.ColumnHeaders;
			//1行目
			int row = 0, col = 0;
			hat.Rows[row].Height = hat.Rows[row].ActualHeight * 1.5;
			hat[row, col++] = "参照室名";
			hat[row, col++] = "人員密度" + System.Environment.NewLine + "[人/m²]";
			hat[row, col++] = "人員" + System.Environment.NewLine + "[人/室]";
			hat[row, col++] = "潜熱" + "LH" + System.Environment.NewLine + "[W/人]";
			hat[row, col++] = "顕熱" + "SH" + System.Environment.NewLine + "[W/人]";

			//「在室者による負荷」　横見出しを作る
			GridPanel data = fg.RowHeaders;
			data.Columns.Clear();
			data.Columns.Add(new C1.WPF.FlexGrid.Column());
			data.Columns[0].Width = new GridLength(91);
			data.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;

			//読み取り専用の制御クラス
			new C1FlexGridEx(fg)
			{
				IsReadOnlyCell = (r, c) => (string.IsNullOrEmpty((fg.Rows[r].DataItem as RoomDc).Name))
			}.Initialize();
		}
		/// <summary>
		///「事務機器、OA機器による負荷」　vertical headerを作る
		/// </summary>
		private void makeHeaderOther()
		{
			C1FlexGrid fg = this.c1grdOther;
			GridPanel hat = fg.ColumnHeaders;
			// Two header rows: row 0 groups the columns as office/OA equipment, copiers and other;
			// row 1 gives each column's unit.
			hat.Rows.Add(new C1.WPF.FlexGrid.Row()); //Add（３行にするなら、もう一行足されるはず）
			int row = 0, col = 0;
			//1行目
			hat.Rows[row].Height = hat.Rows[row].ActualHeight;
			hat[row, col++] = "事務機器、OA機器";
			hat[row, col++] = "事務機器、OA機器";
			hat[row, col++] = "事務機器、OA機器";
			hat[row, col++] = "複写機、大形事務機器";
			hat[row, col++] = "複写機、大形事務機器";
			hat[row, col++] = "その他";
			hat[row, col++] = "その他";
			//2行目
			row = 1;
			col = 0;
			hat.Rows[row].Height = hat.Rows[row].ActualHeight * 1.5;
			hat[row, col++] = "参照室名";
			hat[row, col++] = "消費電力" + System.Environment.NewLine + "[W/m²]";
			hat[row, col++] = "負荷率";
			hat[row, col++] = "消費電力" + System.Environment.NewLine + "[W/室]";
			hat[row, col++] = "負荷率";
			hat[row, col++] = "潜熱" + System.Environment.NewLine + "[W/室]";
			hat[row, col++] = "顕熱" + System.Environment.NewLine + "[W/室]";

			//「事務機器、OA機器による負荷」　横見出しを作る
			GridPanel data = fg.RowHeaders;
			data.Columns.Clear();
			data.Columns.Add(new C1.WPF.FlexGrid.Column());
			data.Columns[0].Width = new GridLength(91);
			data.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;

			//読み取り専用の制御クラス
			new C1FlexGridEx(fg)
			{
				IsReadOnlyCell = (r, c) => (string.IsNullOrEmpty((fg.Rows[r].DataItem as RoomDc).Name))
			}.Initialize();
		}

		/// <summary>
		///「窓サッシによる負荷」　vertical headerを作る
		/// </summary>
		private void makeHeaderDraft()
		{
			// Three header rows, two of them added; rows 1 and 2 carry the same labels.
			C1FlexGrid fg = this.c1grdDraft;
			GridPanel hat = fg.ColumnHeaders;
			//グリッド見出し行の行・列数変更
			hat.Rows.Add(new C1.WPF.FlexGrid.Row());
			hat.Rows.Add(new C1.WPF.FlexGrid.Row()); //Add（３行目）

			int row = 0, col = 0;
			hat.Rows[row].Height = hat.Rows[row].ActualHeight;
			hat[row, col++] = "窓サッシ";
			hat[row, col++] = "窓サッシ";
			row = 1;
			col = 0;
			hat.Rows[row].Height = hat.Rows[row].ActualHeight;
			hat[row, col++] = "計算"; 
			hat[row, col++] = "風量" + System.Environment.NewLine + "[m³/h]"; 
			row = 2; 
			col = 0;
			hat.Rows[row].Height = hat.Rows[row].ActualHeight * 1.5;
			hat[row, col++] = "計算";
			hat[row, col++] = "風量" + System.Environment.NewLine + "[m³/h]"; 

			//「窓サッシによる負荷」　横見出しを作る
			GridPanel data = fg.RowHeaders;
			data.Columns.Clear();
			data.Columns.Add(new C1.WPF.FlexGrid.Column());
			data.Columns[0].Width = new GridLength(91);
			data.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;

			//読み取り専用の制御クラス
			new C1FlexGridEx(fg)
			{
				IsReadOnlyCell = (r, c) =>
				{
					// The rule reads the RoomDc at row r of the lighting grid. A room with no name
					// locks the row, and the air-volume column is locked when that room's sash
					// calc type is 計算.
					var value = c1grdLight.Rows[r].DataItem as RoomDc;

					if (string.IsNullOrEmpty(value.Name))
						return true;

					return c == (int)DraftLoadColItem.風量 && value.DraftLoadSashCalcCategory == SashDraftCalcType.計算;
				},
				SearchCols = { { (int)DraftLoadColItem.風量, this.SearchAirVolume } }
			}.Initialize();
		}
		/// <summary>
		///「外気負荷」　vertical headerを作る
		/// </summary>
		private void makeHeaderOutdoorAir()
		{
			// Three header rows: group names, then column names, then the summer and winter split
			// under heat-exchanger efficiency. The eleven columns follow OutdoorAirLoadColItem.
			C1FlexGrid fg = this.c1grdOutdoorAir;
			GridPanel hat = fg.ColumnHeaders;
			//グリッド見出し行の行・列数変更
			hat.Rows.Add(new C1.WPF.FlexGrid.Row());
			hat.Rows.Add(new C1.WPF.FlexGrid.Row()); //Add（３行目）

			int row = 0, col;
			col = 0;
			hat.Rows[row].Height = hat.Rows[row].ActualHeight;
			hat[row, col++] = "人員による外気量";
			hat[row, col++] = "人員による外気量";
			hat[row, col++] = "換気回数による外気量";
			hat[row, col++] = "換気回数による外気量";
			hat[row, col++] = "必要外気量" + System.Environment.NewLine + "[m³/h]";
			hat[row, col++] = "設計外気量";
			hat[row, col++] = "設計外気量";
			hat[row, col++] = "全熱交換器";
			hat[row, col++] = "全熱交換器";
			hat[row, col++] = "全熱交換器";
			hat[row, col++] = "全熱交換器";
			row = 1;
			col = 0;
			hat.Rows[row].Height = hat.Rows[row].ActualHeight;
			hat[row, col++] = "一人当たり" + System.Environment.NewLine + "[m³/(h・人)]";
			hat[row, col++] = "室当たり" + System.Environment.NewLine + "[m³/h]";
			hat[row, col++] = "換気回数" + System.Environment.NewLine + "[回/h]";
			hat[row, col++] = "室当たり" + System.Environment.NewLine + "[m³/h]";
			hat[row, col++] = "必要外気量" + System.Environment.NewLine + "[m³/h]";
			hat[row, col++] = "直接" + System.Environment.NewLine + "入力"; 
			hat[row, col++] = "[m³/h]";  
			hat[row, col++] = "計算"; 
			hat[row, col++] = "熱交換効率[％]"; 
			hat[row, col++] = "熱交換効率[％]";
			hat[row, col++] = "通過率" + System.Environment.NewLine + "[％]";
			row = 2;
			col = 0;
			hat.Rows[row].Height = hat.Rows[row].ActualHeight;
			hat[row, col++] = "一人当たり" + System.Environment.NewLine + "[m³/(h・人)]";
			hat[row, col++] = "室当たり" + System.Environment.NewLine + "[m³/h]";
			hat[row, col++] = "換気回数" + System.Environment.NewLine + "[回/h]";
			hat[row, col++] = "室当たり" + System.Environment.NewLine + "[m³/h]";
			hat[row, col++] = "必要外気量" + System.Environment.NewLine + "[m³/h]"; 
			hat[row, col++] = "直接" + System.Environment.NewLine + "入力";
			hat[row, col++] = "[m³/h]";
			hat[row, col++] = "計算";
			hat[row, col++] = "夏期"; 
			hat[row, col++] = "冬期";
			hat[row, col++] = "通過率" + System.Environment.NewLine + "[％]"; 

			//「外気負荷」　横見出しを作る
			GridPanel data = fg.RowHeaders;
			data.Columns.Clear();
			data.Columns.Add(new C1.WPF.FlexGrid.Column());
			data.Columns[0].Width = new GridLength(91);
			data.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;


			new C1FlexGridEx(fg)
			{
				// Unnamed rooms lock the whole row. The per-room, ventilation per-room and
				// required outdoor-air columns are always read-only. Design air volume is editable
				// only when OutdoorAirDesignIsDirect is true. Summer, winter and pass rate are
				// editable only when OutdoorAirIsCalc is true.
				IsReadOnlyCell = (r, c) =>
				{
					var value = c1grdOutdoorAir.Rows[r].DataItem as RoomDc;

					if (string.IsNullOrEmpty(value.Name))
						return true;

					if ((c == (int)OutdoorAirLoadColItem.外気量_室) || (c == (int)OutdoorAirLoadColItem.換気回数_外気量_室) || (c == (int)OutdoorAirLoadColItem.必要外気量))
						return true;

					if ((c == (int)OutdoorAirLoadColItem.設計外気量))
					{
						//設計外気量
						if (value.OutdoorAirDesignIsDirect == false)
							return true;
					}

					if ((c == (int)OutdoorAirLoadColItem.夏期) || (c == (int)OutdoorAirLoadColItem.冬期) || (c == (int)OutdoorAirLoadColItem.通過率))
					{
						if (value.OutdoorAirIsCalc == false)
							return true;
					}
					return false;
				}
			}.Initialize();
		}

		/// <summary>
		/// The dialog works on the room in the clicked row of the draft grid.
		/// </summary>
		private void SearchAirVolume(int row, int col, Point viewPoint)
		{
			var fg = this.c1grdDraft;
			// Returns without opening the dialog when ItemsSource is not a List<RoomDc>, for
			// example when it is null.
			var item = (fg.ItemsSource as List<RoomDc>);
			if (item == null)
				return;
			var room = fg.Rows[row].DataItem as RoomDc;
			var searchAirVolumeWindow = new SearchAirVolumeWindow(room)
			{
					WindowStartupLocation = WindowStartupLocation.CenterOwner,
					Owner = WM.MainWindow
			};
			// The dialog is modal and owned by the main window; the grid is updated only on a true
			// result.
			var ret = searchAirVolumeWindow.ShowDialog();
			if (ret.Value == true)
			{
				// Both volumes are read back through RoomDc.GetSashDraftVolume by room ID rather
				// than from the dialog. With 120 and 90 the cell shows "夏期=120 冬期=90".
				int summerAirVolume = RoomDc.GetSashDraftVolume(room.ID, SeasonType.夏期);
				int winterAirVolume = RoomDc.GetSashDraftVolume(room.ID, SeasonType.冬期);
				fg[row, (int)DraftLoadColItem.風量] = string.Format("夏期={0} 冬期={1}", summerAirVolume, winterAirVolume);
				// Focus moves to the outdoor-air grid, at the same row and column 0.
				c1grdOutdoorAir.Focus();
				c1grdOutdoorAir.Select(row, 0);
				fg.Invalidate();
				WM.IsViewPageDataContextChanged = true;
			}
		}

	}
}
