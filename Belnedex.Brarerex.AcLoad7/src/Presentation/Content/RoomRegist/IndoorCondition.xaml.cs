/*
 * Lays out the room-condition page as seven C1FlexGrid tables: indoor condition group, indoor
 * condition, lighting, human, other loads, window sash draft and outdoor air. Init shows the group
 * grid only under input lock, builds each grid's header rows and per-cell read-only rule, attaches
 * list converters, and binds Cut, Paste and Delete plus a key filter to the draft grid alone.
 * OnNavigating rebuilds the reference-room converters whenever the navigation source is
 * RoomRegistPage, so their choices follow changes made in that parent page. Editing a group name
 * redraws every grid, and the draft air volume column is filled through a search dialog rather
 * than typed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using log4net;
using C1.WPF.FlexGrid;
using Belnedex.CommonEntity;
using Belnedex.Brarerex.AcLoad7.Model;
using AlriDex.Common;
using Belnedex.Brarerex.AcLoad7.Common;
using System.Runtime.InteropServices;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using AlriDex.Common.Logging;
using System.ComponentModel;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist
{
   /// <summary>
   /// IndoorCondition.xaml の相互作用ロジック
   /// </summary>
   public partial class IndoorCondition : ContentUserControl
   {
      /// <summary>
      /// Column indexes of c1grdIndoorConditionGroup; its only column is at index 0.
      /// </summary>
      private enum IndoorConditionGroupColItem
      {
         諸元グループ名 = 0
      };

      /// <summary>
      /// Values are column indexes of c1grdIndoorCondition and must match the order in which
      /// makeHeaderIndoorCondition writes header cells with col++ from 0 to 8, so a new member
      /// needs a matching header cell.
      /// </summary>
      private enum IndoorConditionColItem
      {
         参照室名 = 0,
         夏期_乾球温度,
         夏期_相対湿度,
         夏期_絶対湿度,
         夏期_比エンタルピー,
         冬期_乾球温度,
         冬期_相対湿度,
         冬期_絶対湿度,
         冬期_比エンタルピー
      };

      /// <summary>
      /// Column indexes 0 to 9 of c1grdLight, in the same order as the ten header cells written by
      /// makeHeaderLight.
      /// </summary>
      private enum LightingLoadColItem
      {
         参照室名 = 0,
         消費電力より算出_消費電力,
         消費電力より算出_台数,
         設計照度より算出_形式,
         設計照度より算出_設計照度,
         設計照度より算出_消費電力,
         設計照度より算出_補正照度,
         設計照度より算出_補正,
         照明負荷_m3,
         照明負荷_室
      }

      /// <summary>
      /// Column indexes 0 to 4 of c1grdHuman, matching the single header row in makeHeaderHuman.
      /// </summary>
      private enum HumanLoadColItem
      {
         参照室名 = 0,
         人員密度,
         人員,
         潜熱LH,
         顕熱SH,
      }

      /// <summary>
      /// Names only the first three of the seven columns labelled in makeHeaderOther; columns 3 to
      /// 6 have no member, so the read-only rule treats them through its default branch.
      /// </summary>
      private enum OtherLoadColItem
      {
         参照室名 = 0,
         事務機器_消費電力,
         事務機器_負荷率
      }

      /// <summary>
      /// colItem and DraftLoadColItem both give 計算 = 0 and 風量 = 1 for c1grdDraft, and the code uses
      /// them interchangeably, so both must change together.
      /// </summary>
      private enum colItem
      {
         計算 = 0,
         風量 = 1
      }
      private enum DraftLoadColItem
      {
         計算 = 0,
         風量 = 1
      }
      /// <summary>
      /// Column indexes 0 to 10 of c1grdOutdoorAir, in the order of the eleven header cells written
      /// by makeHeaderOutdoorAir.
      /// </summary>
      private enum OutdoorAirLoadColItem
      {
         外気量_人 = 0,
         外気量_室,
         換気回数,
         換気回数_外気量_室,
         必要外気量,
         設計外気量_直接,
         設計外気量,
         計算,
         夏期,
         冬期,
         通過率
      }

      /// <summary>
      /// The logger is named after the declaring type found by reflection, and each command handler
      /// logs its own method name through it once it finishes.
      /// </summary>
      private ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

      #region イベント
      // メニューバー切取ボタン押下イベント
      private void CutCmdCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
      {
         // CanExecute starts out false, so every early return here leaves Cut disabled.
         C1FlexGrid c1grd = sender as C1FlexGrid;
         if (c1grd == null) { return; }

         // 選択列が風量のみの場合許可しない
         if (c1grd.Selection.LeftColumn == (int)DraftLoadColItem.風量)
         {
            // Cut is blocked only when the selection both starts and ends in column 風量 (index 1);
            // a selection over columns 0 to 1 enables it, and the executed handler then applies
            // its own per-cell read-only checks.
            if (c1grd.Selection.RightColumn == (int)DraftLoadColItem.風量) { return; }
         }
         e.CanExecute = true;
      }
      private void CutCmdExecuted(object target, System.Windows.Input.ExecutedRoutedEventArgs e)
      {
         C1FlexGrid c1grd = target as C1FlexGrid;
         if (c1grd == null) { return; }

         // Copies the whole selection to the clipboard before any cell is cleared, so the
         // clipboard holds the original values.
         c1grd.Copy();
         // Walks the selection rectangle with inclusive bounds on both rows and columns.
         for (int row = c1grd.Selection.TopRow; row <= c1grd.Selection.BottomRow; row++)
         {
            // A cell is cleared only when its row, its column and the factory's IsReadOnlyCell
            // callback all allow it; the callback is consulted only when the factory is a
            // C1FlexGridCellFactry that has one set.
            if (c1grd.Rows[row].IsReadOnly) { continue; }
            for (int col = c1grd.Selection.LeftColumn; col <= c1grd.Selection.RightColumn; col++)
            {
               if (c1grd.Columns[col].IsReadOnly) { continue; }
               C1FlexGridCellFactry f = c1grd.GetCellFactory() as C1FlexGridCellFactry;
               if (f != null && f.IsReadOnlyCell != null && f.IsReadOnlyCell(row, col)) { continue; }
               // Writing null through the grid indexer empties the cell.
               c1grd[row, col] = null;
            }
         }
         // Redraws the grid and flags the page data as changed so it is treated as modified.
         c1grd.Invalidate();
         WM.IsViewPageDataContextChanged = true;
         e.Handled = true;
         logger.LogInformation(ReflectionUtility.GetCurrentMethodName(1));
      }
      // メニューバー貼り付けボタン押下イベント
      private void PasteCmdCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
      {
         // Returning here leaves Paste disabled, since CanExecute starts out false.
         C1FlexGrid c1grd = sender as C1FlexGrid;
         if (c1grd == null) { return; }

         // 選択列が風量を含む場合許可しない
         if (c1grd.Selection.ContainsColumn((int)DraftLoadColItem.風量)) { return; }
         e.CanExecute = true;
      }
      private void PasteCmdExecuted(object target, System.Windows.Input.ExecutedRoutedEventArgs e)
      {
         C1FlexGrid c1grd = target as C1FlexGrid;
         if (c1grd == null) { return; }

         // The clipboard text is rewritten cell by cell, handed to the grid's own Paste, and then
         // the original text is restored.
         string copyText = System.Windows.Clipboard.GetText();
         // Splits the text into rows on NewLine; for example "a\tb\r\nc\td\r\n" gives three
         // elements, the last one empty.
         string[] copyRows = copyText.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
         for (int row = 0; row < copyRows.Length; row++)
         {
            // Drops the empty element that a trailing newline leaves, so no blank row is pasted
            // past the copied block.
            if (row == copyRows.Length - 1 && copyText.EndsWith(Environment.NewLine)) { break; }
            // Every pasted row starts again at the selection's current column.
            int col = c1grd.Selection.Column;
            string[] copyCols = copyRows[row].Split(new[] { "\t" }, StringSplitOptions.None);
            for (int i = 0; i < copyCols.Length; i++)
            {
               // Values that would land past the last column are dropped for the rest of that row.
               if (col > c1grd.Columns.Count - 1) { break; }
               // Each value goes through PresentationUtility.ValidateString with a limit of 255
               // before any column-specific handling.
               copyCols[i] = PresentationUtility.ValidateString(copyCols[i], 255);
               // The post-increment takes the current column and then moves one column to the
               // right for the next value.
               Column c1col = c1grd.Columns[col++];
               // Any value landing in 風量 is blanked; pasting the row "x\t500" from column 0 puts
               // "x" in 計算 and an empty string in 風量.
               if (c1col.Index == (int)DraftLoadColItem.風量) { copyCols[i] = ""; }
               else if (c1col.ValueConverter != null)
               {
                  IEditValueConverter ev = c1col.ValueConverter as IEditValueConverter;
                  // For an exclusive list converter, the pasted display text is converted back to
                  // its key and the key is converted forward again; the key is kept only when that
                  // round trip reproduces the same text.
                  if (ev.Values != null && ev.Exclusive)
                  {
                     try
                     {
                        // For example, if "x" converts back to "3" and Convert(3) yields "x"
                        // again, the cell receives "3"; a text with no matching key ends up as a
                        // single space.
                        string i32v = c1col.ValueConverter.ConvertBack(copyCols[i], c1col.DataType, null, null).ToString();
                        if (copyCols[i] == c1col.ValueConverter.Convert(Int32.Parse(i32v), typeof(string), null, null).ToString())
                        { copyCols[i] = i32v; }
                        else { copyCols[i] = " "; }
                     }
                     catch (Exception ex)
                     {
                        // Any failure, such as Int32.Parse getting a non-numeric result, also
                        // leaves a single space, and the exception goes only to DebugException.
                        copyCols[i] = " ";
                        ExceptionUtility.DebugException(ex);
                     }
                  }
               }
            }
            // Joins the row back together with tabs so the grid parses the same layout it would
            // for copied cells.
            copyRows[row] = String.Join("\t", copyCols);
         }

         try
         {
            // The rewritten text is placed on the clipboard through System.Windows.Forms.Clipboard
            // because the grid's Paste reads from the clipboard.
            System.Windows.Forms.Clipboard.SetDataObject(String.Join(Environment.NewLine, copyRows));
            c1grd.Paste();
         }
         finally
         {
            try
            {
               // Runs in finally, so the user's original clipboard text comes back even when Paste
               // throws.
               System.Windows.Forms.Clipboard.SetDataObject(copyText);
            }
            catch (ExternalException)
            {
            }

         }
         // Redraws the grid and marks the page as changed after the paste.
         c1grd.Invalidate();
         WM.IsViewPageDataContextChanged = true;
         e.Handled = true;
         logger.LogInformation(ReflectionUtility.GetCurrentMethodName(1));
      }
      // メニューバー削除ボタン押下イベント
      private void DeleteCmdCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
      {
         // Delete follows the same enable rule as Cut: it is refused only when the selection lies
         // entirely in column 風量.
         C1FlexGrid c1grd = sender as C1FlexGrid;
         if (c1grd == null) { return; }

         // 選択列が風量のみの場合許可しない
         if (c1grd.Selection.LeftColumn == (int)DraftLoadColItem.風量)
         {
            if (c1grd.Selection.RightColumn == (int)DraftLoadColItem.風量) { return; }
         }
         e.CanExecute = true;
      }
      private void DeleteCmdExecuted(object target, System.Windows.Input.ExecutedRoutedEventArgs e)
      {
         C1FlexGrid c1grd = target as C1FlexGrid;
         if (c1grd == null) { return; }

         // Same clearing loop as Cut, without copying to the clipboard first.
         for (int row = c1grd.Selection.TopRow; row <= c1grd.Selection.BottomRow; row++)
         {
            if (c1grd.Rows[row].IsReadOnly) { continue; }
            for (int col = c1grd.Selection.LeftColumn; col <= c1grd.Selection.RightColumn; col++)
            {
               if (c1grd.Columns[col].IsReadOnly) { continue; }
               C1FlexGridCellFactry f = c1grd.GetCellFactory() as C1FlexGridCellFactry;
               if (f != null && f.IsReadOnlyCell != null && f.IsReadOnlyCell(row, col)) { continue; }
               c1grd[row, col] = null;
            }
         }
         // Redraws the grid and marks the page as changed after the cells are cleared.
         c1grd.Invalidate();
         WM.IsViewPageDataContextChanged = true;
         e.Handled = true;
         logger.LogInformation(ReflectionUtility.GetCurrentMethodName(1));
      }

      #endregion

      #region コンストラクタ

      // コンストラクタ
      public IndoorCondition() : this(null)
      {
         // The parameterless constructor passes null as the window manager and initializes
         // components only inside the designer; since Init returns at once in design mode, only
         // InitializeComponent has an effect there.
         if (DesignerProperties.GetIsInDesignMode(this))
         {
            InitializeComponent();
            Init();
         }
      }

      // コンストラクタ
      public IndoorCondition(AppWindowManager appWindowManager = null)
         : base(appWindowManager)
      {
      }

      #endregion

      #region ページ初期化処理

      /// <summary>
      /// Sets up visibility, headers, read-only rules, list converters and the draft grid's
      /// commands and handlers; in design mode it does nothing, not even base.Init.
      /// </summary>
      public override void Init()
      {
         if (DesignerProperties.GetIsInDesignMode(this)) { return; }
         base.Init();

         // 入力ロックなし→諸元グループを非表示、入力ロックあり→諸元グループを表示
         c1grdIndoorConditionGroup.Visibility = System.Windows.Visibility.Collapsed;
         tbkIndoorConditionGroup.Visibility = System.Windows.Visibility.Collapsed;
         // Both group controls are first collapsed and shown again only under input lock, so a
         // later Init without the lock hides them.
         if (Belnedex.Brarerex.AcLoad7.Common.DataManagementSys.IsInputLock)
         {
            c1grdIndoorConditionGroup.Visibility = System.Windows.Visibility.Visible;
            tbkIndoorConditionGroup.Visibility = System.Windows.Visibility.Visible;
         }        

         // ヘッダ部の作成
         makeHeaderIndoorConditionGroup();
         // Each builder writes the header text, replaces the row header with one centred column 91
         // wide, and installs that grid's IsReadOnlyCell rule.
         makeHeaderIndoorCondition();
         makeHeaderLight();
         makeHeaderHuman();
         makeHeaderOther();
         makeHeaderDraft();
         makeHeaderOutdoorAir();

         // 可変列の設定
         Dictionary<Int32, String> lightingLoadType = BM.PageData.RoomRegist.Room.GetValueConverterLightingLoadType();
         // The list converter maps integer keys to display strings for the lighting type column;
         // the same kind of converter drives the round trip in PasteCmdExecuted.
         c1grdLight.Columns[(int)LightingLoadColItem.設計照度より算出_形式].ValueConverter = new ColumnValueConverter(lightingLoadType);

         // 窓サッシ部の可変列の設定
         Dictionary<Int32, String> sashDraftCalcType = BM.PageData.RoomRegist.Room.GetValueConverterSashDraftCalcType();
         // The draft 計算 column gets the sash calculation types, and its 風量 read-only rule tests
         // room.DraftLoadSashCalcCategory.
         c1grdDraft.Columns[(int)colItem.計算].ValueConverter = new ColumnValueConverter(sashDraftCalcType);

         // 外気部の可変列の設定
         Dictionary<Int32, String> calcType = BM.PageData.RoomRegist.Room.GetValueConverterCalcType();
         c1grdOutdoorAir.Columns[(int)OutdoorAirLoadColItem.設計外気量_直接].ValueConverter = new ColumnValueConverter(calcType);
         // A single calcType dictionary backs two outdoor air columns, so both offer the same
         // choices.
         c1grdOutdoorAir.Columns[(int)OutdoorAirLoadColItem.計算].ValueConverter = new ColumnValueConverter(calcType);

         // メニューバーのイベント設定（窓サッシのみ）
         List<CommandBinding> list = new List<CommandBinding>();
         // Cut, Paste and Delete are bound only on c1grdDraft; the other grids get no custom
         // handling here.
         list.Add(new CommandBinding(
            ApplicationCommands.Cut, new ExecutedRoutedEventHandler(CutCmdExecuted), new CanExecuteRoutedEventHandler(CutCmdCanExecute)));
         list.Add(new CommandBinding(
            ApplicationCommands.Paste, new ExecutedRoutedEventHandler(PasteCmdExecuted), new CanExecuteRoutedEventHandler(PasteCmdCanExecute)));
         list.Add(new CommandBinding(
            ApplicationCommands.Delete, new ExecutedRoutedEventHandler(DeleteCmdExecuted), new CanExecuteRoutedEventHandler(DeleteCmdCanExecute)));
         PresentationUtility.SetCommand(c1grdDraft, list);

         // Removing the handler before adding it keeps repeated Init calls from subscribing twice.
         c1grdDraft.PreviewKeyDown -= c1grdDraft_PreviewKeyDown;
         c1grdDraft.PreviewKeyDown += c1grdDraft_PreviewKeyDown;
         // 諸元グループ選択変更時のハンドラ追加
         c1grdIndoorConditionGroup.CellEditEnded -= this.C1grdIndoorConditionGroup_CellEditEnded;
         // Removed and added again for the same reason as the key handler above.
         c1grdIndoorConditionGroup.CellEditEnded += this.C1grdIndoorConditionGroup_CellEditEnded;
      }

      #region イベント(タブ、セル単位)
      /// <summary>
      /// 諸元GREDセル編集終了イベント
      /// </summary>
      private void C1grdIndoorConditionGroup_CellEditEnded(object sender, CellEditEventArgs e)
      {
         // 諸元グループ名が変更された場合
         if (e.Column == this.c1grdIndoorConditionGroup.Columns[0].Index)
         {
            // 一覧の再描画
            c1grdIndoorCondition.Invalidate();
            // Invalidating the six grids makes them re-run their IsReadOnlyCell callbacks, several
            // of which depend on room.IndoorConditionGroupID.
            c1grdLight.Invalidate();
            c1grdHuman.Invalidate();
            c1grdOther.Invalidate();
            c1grdDraft.Invalidate();
            c1grdOutdoorAir.Invalidate();
         }
      }

      #endregion

      /// <summary>バインディングマネージャの設定</summary>
      public override void SetDataContext(BindManager binder)
      {
         // Only forwards to the base class; no grid-specific binding happens here.
         base.SetDataContext(binder);
      }

      #endregion

      #region イベント
      public override void OnNavigating(object sender, AppWindowManagerEventArgs e)
      {
         // The exact type is compared, so only navigation raised by RoomRegistPage itself rebuilds
         // the converters.
         if (e.OriginalSource.GetType() != typeof(RoomRegistPage)) { return; }

         // 親画面でデータを更新した場合は、依存関係のコンボボックス用データを更新する必要がある。
         Dictionary<Int32, String> indoorConditionGroup = BM.PageData.RoomRegist.Room.GetValueConverterIndoorConditionGroup();
         // New converters replace the old ones on each navigation so the reference-room lists
         // reflect data edited in the parent page.
         c1grdIndoorConditionGroup.Columns[0].ValueConverter = new ColumnValueConverter(indoorConditionGroup);

         Dictionary<Int32, String> indoorCondition = BM.PageData.RoomRegist.Room.GetValueConverterIndoorCondition();
         c1grdIndoorCondition.Columns[(int)IndoorConditionColItem.参照室名].ValueConverter = new ColumnValueConverter(indoorCondition);

         Dictionary<Int32, String> lightingLoad = BM.PageData.RoomRegist.Room.GetValueConverterLightingLoad();
         c1grdLight.Columns[(int)LightingLoadColItem.参照室名].ValueConverter = new ColumnValueConverter(lightingLoad);

         Dictionary<Int32, String> humanLoad = BM.PageData.RoomRegist.Room.GetValueConverterHumanLoad();
         c1grdHuman.Columns[(int)HumanLoadColItem.参照室名].ValueConverter = new ColumnValueConverter(humanLoad);

         Dictionary<Int32, String> otherLoad = BM.PageData.RoomRegist.Room.GetValueConverterOtherLoad();
         c1grdOther.Columns[(int)OtherLoadColItem.参照室名].ValueConverter = new ColumnValueConverter(otherLoad);
      }

      /// <summary>
      /// Filters keystrokes in the draft grid while the current column is 風量, a column meant to be
      /// filled through SearchAirVolume.
      /// </summary>
      private void c1grdDraft_PreviewKeyDown(object sender, KeyEventArgs e)
      {
         C1FlexGrid c1grd = sender as C1FlexGrid;
         if (c1grd == null) { return; }

         // 選択列が風量以外は処理しない
         if (c1grd.Selection.Column != (int)colItem.風量) { return; }

         // Ctrl+C passes through so the value can be copied; the modifiers must equal Control
         // exactly, so Ctrl+Shift+C is not treated this way.
         if (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.C)
         {
            e.Handled = false;    //クリップボードにコピー
            return;
         }

         // [Space]が押された場合はリターンキーを送る
         if (e.Key == Key.Space)
         {
            // Space is swapped for a Return key and the original Space is swallowed.
            PresentationUtility.SendKey(Key.Return);
            e.Handled = true;
            return;
         }

         // Any other key that PresentationUtility.IsAllowKey rejects is swallowed, and allowed
         // keys pass through.
         if (!PresentationUtility.IsAllowKey(e))
         {
            e.Handled = true;
            return;
         }
         e.Handled = false;
      }

      #endregion

      #region ヘッダ作成処理

      /// <summary>
      /// The group grid has one header row at 1.5 times its current height holding the single
      /// column label.
      /// </summary>
      private void makeHeaderIndoorConditionGroup()
      {
         /* コメント行数
          * 1: 1行（コメント）
          * */
         C1FlexGrid grid = c1grdIndoorConditionGroup;
         GridPanel header = grid.ColumnHeaders;

         // ヘッダ行はカウンタ管理とする、ヘッダ行は非表示制御しており
         // 且つ特殊な構造のヘッダが無いため、コード上の可読性を重視すること
         int row = 0, col = 0;

         // 1行目
         header.Rows[row].Height = header.Rows[row].ActualHeight * 1.5;
         header[row, col++] = "諸元グループ名";

         // 行ヘッダの作成
         GridPanel rowHeader = grid.RowHeaders;
         // Replaces the row header with one centred column 91 wide, the same setup every builder
         // uses.
         rowHeader.Columns.Clear();
         rowHeader.Columns.Add(new Column());
         rowHeader.Columns[0].Width = new GridLength(91);
         rowHeader.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

         // In the group grid every cell of a row is read-only when that room's Name is null or
         // empty.
         new C1FlexGridEx(grid)
         {
            IsReadOnlyCell = new Func<int, int, bool>((r, c) =>
            {
               RoomDc room = grid.Rows[r].DataItem as RoomDc;
               return String.IsNullOrEmpty(room.Name);
            })
         }.Initialize();
      }
      /// <summary>
      /// Builds two header rows: the first repeats the season label over its four columns and the
      /// second names each quantity with units on three lines.
      /// </summary>
      private void makeHeaderIndoorCondition()
      {
         /* コメント行数
          * 1: 1行（コメント）
          * 2: 1行（コメント）
          * */
         C1FlexGrid grid = c1grdIndoorCondition;
         GridPanel header = grid.ColumnHeaders;
         // Adds the second header row; the first one is already present.
         header.Rows.Add(new Row());

         // ヘッダ行はカウンタ管理とする、ヘッダ行は非表示制御しており
         // 且つ特殊な構造のヘッダが無いため、コード上の可読性を重視すること
         int row = 0, col = 0;

         // 1行目
         header.Rows[row].Height = header.Rows[row].ActualHeight;
         header[row, col++] = "参照室名";
         header[row, col++] = "夏期";
         header[row, col++] = "夏期";
         header[row, col++] = "夏期";
         header[row, col++] = "夏期";
         header[row, col++] = "冬期";
         header[row, col++] = "冬期";
         header[row, col++] = "冬期";
         header[row, col++] = "冬期";

         // 2行目
         row = 1; col = 0;
         // The second row is doubled in height to fit the three-line labels.
         header.Rows[row].Height = header.Rows[row].ActualHeight * 2;
         header[row, col++] = "参照室名";
         header[row, col++] = "乾球" + Environment.NewLine + "温度" + Environment.NewLine + "[℃]";
         header[row, col++] = "相対" + Environment.NewLine + "湿度" + Environment.NewLine + "[％]";
         header[row, col++] = "絶対湿度" + Environment.NewLine + "[kg" + Environment.NewLine + "/kg(DA)]";
         header[row, col++] = "比エンタル" + Environment.NewLine + "ピー [kJ" + Environment.NewLine + "/kg(DA)]";
         header[row, col++] = "乾球" + Environment.NewLine + "温度" + Environment.NewLine + "[℃]";
         header[row, col++] = "相対" + Environment.NewLine + "湿度" + Environment.NewLine + "[％]";
         header[row, col++] = "絶対湿度" + Environment.NewLine + "[kg" + Environment.NewLine + "/kg(DA)]";
         header[row, col++] = "比エンタル" + Environment.NewLine + "ピー [kJ" + Environment.NewLine + "/kg(DA)]";

         // 行ヘッダの作成
         GridPanel rowHeader = grid.RowHeaders;
         rowHeader.Columns.Clear();
         rowHeader.Columns.Add(new Column());
         rowHeader.Columns[0].Width = new GridLength(91);
         rowHeader.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

         new C1FlexGridEx(grid)
         {
            IsReadOnlyCell = new Func<int, int, bool>((r, c) =>
            {
               RoomDc room = grid.Rows[r].DataItem as RoomDc;
               // Only a null Name locks the row here; an empty Name still goes on to the column
               // checks.
               if (room.Name == null) { return true; }
               switch (c)
               {
                  // All nine columns share one rule: read-only when input lock is on and
                  // room.IndoorConditionGroupID is above 0; for example, group ID 2 under the lock
                  // is read-only, while group ID 0 stays editable.
                  case (int)IndoorConditionColItem.参照室名:
                  case (int)IndoorConditionColItem.夏期_乾球温度:
                  case (int)IndoorConditionColItem.夏期_相対湿度:
                  case (int)IndoorConditionColItem.夏期_絶対湿度:
                  case (int)IndoorConditionColItem.夏期_比エンタルピー:
                  case (int)IndoorConditionColItem.冬期_乾球温度:
                  case (int)IndoorConditionColItem.冬期_相対湿度:
                  case (int)IndoorConditionColItem.冬期_絶対湿度:
                  case (int)IndoorConditionColItem.冬期_比エンタルピー:
                     // 入力ロック中かつ、対象の参照室が諸元グループの場合   
                     if (DataManagementSys.IsInputLock && room.IndoorConditionGroupID > 0)
                     {
                        return true;
                     }
                     return false;  // 対象の参照室が諸元グループで、且つ、入力ロック中ではない
               }
               // Columns outside the listed indexes stay editable.
               return false;
            })
         }.Initialize();
      }
      /// <summary>
      /// Builds two header rows for the lighting grid and a rule that unlocks either the
      /// consumption inputs or the illuminance inputs depending on room.LightingLoadRoomID.
      /// </summary>
      private void makeHeaderLight()
      {
         /* コメント行数
          * 1: 1行（コメント）
          * 2: 1行（コメント）
          * */
         C1FlexGrid grid = c1grdLight;
         GridPanel header = grid.ColumnHeaders;
         header.Rows.Add(new Row());

         // ヘッダ行はカウンタ管理とする、ヘッダ行は非表示制御しており
         // 且つ特殊な構造のヘッダが無いため、コード上の可読性を重視すること
         int row = 0, col = 0;

         // 1行目
         header.Rows[row].Height = header.Rows[row].ActualHeight;
         header[row, col++] = "参照室名";
         header[row, col++] = "消費電力より算出";
         header[row, col++] = "消費電力より算出";
         header[row, col++] = "設計照度より算出";
         header[row, col++] = "設計照度より算出";
         header[row, col++] = "設計照度より算出";
         header[row, col++] = "設計照度より算出";
         header[row, col++] = "設計照度より算出";
         header[row, col++] = "照明負荷";
         header[row, col++] = "照明負荷";

         // 2行目
         row = 1; col = 0;
         header.Rows[row].Height = header.Rows[row].ActualHeight * 2;
         header[row, col++] = "参照室名";
         header[row, col++] = "一台当たりの" + Environment.NewLine + "消費電力" + Environment.NewLine + "[w]";
         header[row, col++] = "台数" + Environment.NewLine + "[台]";
         header[row, col++] = "形式";
         header[row, col++] = "設計照度" + Environment.NewLine + "[lx]";
         header[row, col++] = "消費電力" + Environment.NewLine + "[W/m²]";
         header[row, col++] = "補正照度" + Environment.NewLine + "[lx]";
         header[row, col++] = "補正";
         header[row, col++] = "[W/m²]";
         header[row, col++] = "[W/室]";

         // 行ヘッダの作成
         GridPanel rowHeader = grid.RowHeaders;
         rowHeader.Columns.Clear();
         rowHeader.Columns.Add(new Column());
         rowHeader.Columns[0].Width = new GridLength(91);
         rowHeader.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

         new C1FlexGridEx(grid)
         {
            IsReadOnlyCell = new Func<int, int, bool>((r, c) =>
            {
               RoomDc room = grid.Rows[r].DataItem as RoomDc;
               // A null or empty Name makes the whole row read-only.
               if (String.IsNullOrEmpty(room.Name)) { return true; }
               switch (c)
               {
                  // Reference name and the two lighting load columns are locked only by the group
                  // rule.
                  case (int)LightingLoadColItem.参照室名:
                  case (int)LightingLoadColItem.照明負荷_m3:
                  case (int)LightingLoadColItem.照明負荷_室:
                     if (DataManagementSys.IsInputLock && room.IndoorConditionGroupID > 0)
                     {
                        return true;
                     }
                     return false;
                  // Design illuminance and the power computed from it are read-only in every case.
                  case (int)LightingLoadColItem.設計照度より算出_設計照度:
                  case (int)LightingLoadColItem.設計照度より算出_消費電力:
                     return true;
                  // Unless group-locked, the consumption inputs are editable only when
                  // LightingLoadRoomID equals Constant.RoomLightShohi.
                  case (int)LightingLoadColItem.消費電力より算出_消費電力:
                  case (int)LightingLoadColItem.消費電力より算出_台数:
                     if (DataManagementSys.IsInputLock && room.IndoorConditionGroupID > 0)
                     {
                        return true;
                     }
                     else if (room.LightingLoadRoomID == Constant.RoomLightShohi)
                     {
                        return false;
                     }
                     return true;
                  // Unless group-locked, these three are editable only for a nonzero
                  // LightingLoadRoomID other than RoomLightShohi; an ID of 0 therefore leaves both
                  // input groups read-only, and RoomLightShohi unlocks the consumption inputs
                  // while locking these.
                  case (int)LightingLoadColItem.設計照度より算出_形式:
                  case (int)LightingLoadColItem.設計照度より算出_補正照度:
                  case (int)LightingLoadColItem.設計照度より算出_補正:
                     if (DataManagementSys.IsInputLock && room.IndoorConditionGroupID > 0)
                     {
                        return true;
                     }
                     else if (room.LightingLoadRoomID != 0 && room.LightingLoadRoomID != Constant.RoomLightShohi)
                     {
                        return false;
                     }
                     return true;
               }
               return false;
            })
         }.Initialize();
      }
      /// <summary>
      /// A single header row at 1.5 times its height, with units on a second line inside each cell.
      /// </summary>
      private void makeHeaderHuman()
      {
         /* コメント行数
          * 1: 1行（コメント）
          * */
         C1FlexGrid grid = c1grdHuman;
         GridPanel header = grid.ColumnHeaders;

         // ヘッダ行はカウンタ管理とする、ヘッダ行は非表示制御しており
         // 且つ特殊な構造のヘッダが無いため、コード上の可読性を重視すること
         int row = 0, col = 0;

         // 1行目
         header.Rows[row].Height = header.Rows[row].ActualHeight * 1.5;
         header[row, col++] = "参照室名";
         header[row, col++] = "人員密度" + Environment.NewLine + "[人/m²]";
         header[row, col++] = "人員" + Environment.NewLine + "[人/室]";
         header[row, col++] = "潜熱LH" + Environment.NewLine + "[W/人]";
         header[row, col++] = "顕熱SH" + Environment.NewLine + "[W/人]";

         // 行ヘッダの作成
         GridPanel rowHeader = grid.RowHeaders;
         rowHeader.Columns.Clear();
         rowHeader.Columns.Add(new Column());
         rowHeader.Columns[0].Width = new GridLength(91);
         rowHeader.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

         new C1FlexGridEx(grid)
         {
            IsReadOnlyCell = new Func<int, int, bool>((r, c) =>
            {
               RoomDc room = grid.Rows[r].DataItem as RoomDc;
               // Only a null Name locks the row; every human load column then follows the group
               // rule.
               if (room.Name == null) { return true; }
               switch (c)
               {
                  case (int)HumanLoadColItem.参照室名:
                  case (int)HumanLoadColItem.人員密度:
                  case (int)HumanLoadColItem.人員:
                  case (int)HumanLoadColItem.潜熱LH:
                  case (int)HumanLoadColItem.顕熱SH:
                     // 入力ロック中かつ、対象の参照室が諸元グループの場合   
                     if (DataManagementSys.IsInputLock && room.IndoorConditionGroupID > 0)
                     {
                        return true;
                     }
                     return false;  // 対象の参照室が諸元グループで、且つ、入力ロック中ではない
               }
               return false;
            })
         }.Initialize();
      }
      /// <summary>
      /// The first header row groups columns 0 to 2, 3 to 4 and 5 to 6; only columns 0 to 2 have a
      /// group-dependent read-only rule.
      /// </summary>
      private void makeHeaderOther()
      {
         /* コメント行数
          * 1: 1行（コメント）
          * 2: 1行（コメント）
          * */
         C1FlexGrid grid = c1grdOther;
         GridPanel header = grid.ColumnHeaders;
         header.Rows.Add(new Row());

         // ヘッダ行はカウンタ管理とする、ヘッダ行は非表示制御しており
         // 且つ特殊な構造のヘッダが無いため、コード上の可読性を重視すること
         int row = 0, col = 0;

         // 1行目
         header.Rows[row].Height = header.Rows[row].ActualHeight;
         header[row, col++] = "事務機器";
         header[row, col++] = "事務機器";
         header[row, col++] = "事務機器";
         header[row, col++] = "大形事務機器等";
         header[row, col++] = "大形事務機器等";
         header[row, col++] = "その他";
         header[row, col++] = "その他";

         // 2行目
         row = 1; col = 0;
         // The second row is raised to 1.5 times its height for the two-line unit labels.
         header.Rows[row].Height = header.Rows[row].ActualHeight * 1.5;
         header[row, col++] = "参照室名";
         header[row, col++] = "消費電力" + Environment.NewLine + "[W/m²]";
         header[row, col++] = "負荷率";
         header[row, col++] = "消費電力" + Environment.NewLine + "[W/室]";
         header[row, col++] = "負荷率";
         header[row, col++] = "潜熱" + Environment.NewLine + "[W/室]";
         header[row, col++] = "顕熱" + Environment.NewLine + "[W/室]";

         // 参照室名の列幅を変更する為の見た目調整部
         GridPanel rowHeader = grid.RowHeaders;
         rowHeader.Columns.Clear();
         rowHeader.Columns.Add(new Column());
         rowHeader.Columns[0].Width = new GridLength(91);
         rowHeader.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

         new C1FlexGridEx(grid)
         {
            IsReadOnlyCell = new Func<int, int, bool>((r, c) =>
            {
               RoomDc room = grid.Rows[r].DataItem as RoomDc;
               // A null Name locks the row; columns 3 to 6 otherwise remain editable through the
               // default branch.
               if (room.Name == null) { return true; }
               switch (c)
               {
                  case (int)OtherLoadColItem.参照室名:
                  case (int)OtherLoadColItem.事務機器_消費電力:
                  case (int)OtherLoadColItem.事務機器_負荷率:
                     // 入力ロック中かつ、対象の参照室が諸元グループの場合   
                     if (DataManagementSys.IsInputLock && room.IndoorConditionGroupID > 0)
                     {
                        return true;
                     }
                     return false;  // 対象の参照室が諸元グループで、且つ、入力ロック中ではない
               }
               return false;
            })
         }.Initialize();
      }

      /// <summary>
      /// Builds three header rows for the two draft columns; rows two and three carry the same
      /// labels, and the last is made 1.5 times taller.
      /// </summary>
      private void makeHeaderDraft()
      {
         /* コメント行数
          * 1: 0行
          * 2: 1行（コメント）
          * 3: 1行（コメント）
          * */
         C1FlexGrid grid = c1grdDraft;
         GridPanel header = grid.ColumnHeaders;
         header.Rows.Add(new Row());
         header.Rows.Add(new Row());
         // ヘッダ行はカウンタ管理とする、ヘッダ行は非表示制御しており
         // 且つ特殊な構造のヘッダが無いため、コード上の可読性を重視すること
         int row = 0, col = 0;

         // 1行目
         header.Rows[row].Height = header.Rows[row].ActualHeight;
         header[row, col++] = "窓サッシ";
         header[row, col++] = "窓サッシ";

         // 2行目
         row = 1; col = 0;
         header.Rows[row].Height = header.Rows[row].ActualHeight;
         header[row, col++] = "計算";
         header[row, col++] = "風量" + Environment.NewLine + "[m³/h]";

         // 3行目
         row = 2; col = 0;
         header.Rows[row].Height = header.Rows[row].ActualHeight * 1.5;
         header[row, col++] = "計算";
         header[row, col++] = "風量" + Environment.NewLine + "[m³/h]";

         // 行ヘッダの作成
         GridPanel rowHeader = grid.RowHeaders;
         rowHeader.Columns.Clear();
         rowHeader.Columns.Add(new Column());
         rowHeader.Columns[0].Width = new GridLength(91);
         rowHeader.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

         // Besides the read-only rule, SearchCols maps column 風量 to SearchAirVolume.
         new C1FlexGridEx(grid)
         {
            IsReadOnlyCell = new Func<int, int, bool>((r, c) =>
            {
               RoomDc room = c1grdLight.Rows[r].DataItem as RoomDc;
               if (String.IsNullOrEmpty(room.Name)) { return true; }
               switch (c)
               {
                  // 計算 stays editable for any named room; 風量 is read-only when
                  // DraftLoadSashCalcCategory is 計算する and editable otherwise.
                  case (int)colItem.計算:
                     return false;
                  case (int)colItem.風量:
                     if(room.DraftLoadSashCalcCategory == SashDraftCalcType.計算する)
                     {
                        return true;
                     }
                     return false;
               }
               return false;
            }),
            SearchCols = { { (int)DraftLoadColItem.風量, SearchAirVolume } }
         }.Initialize();
      }

      /// <summary>
      /// Builds three header rows for the outdoor air grid; rows two and three differ only in the
      /// heat exchanger columns, where the efficiency label is split into summer and winter.
      /// </summary>
      private void makeHeaderOutdoorAir()
      {
         /* コメント行数
          * 1: 0行
          * 2: 1行（コメント）
          * 3: 1行（コメント）
          * */
         C1FlexGrid grid = c1grdOutdoorAir;
         GridPanel header = grid.ColumnHeaders;
         header.Rows.Add(new Row());
         header.Rows.Add(new Row());
         // ヘッダ行はカウンタ管理とする、ヘッダ行は非表示制御しており
         // 且つ特殊な構造のヘッダが無いため、コード上の可読性を重視すること
         int row = 0, col = 0;

         // 1行目
         header.Rows[row].Height = header.Rows[row].ActualHeight;
         header[row, col++] = "人員による外気量";
         header[row, col++] = "人員による外気量";
         header[row, col++] = "換気回数による外気量";
         header[row, col++] = "換気回数による外気量";
         header[row, col++] = "必要外気量" + Environment.NewLine + "[m³/h]";
         header[row, col++] = "設計外気量";
         header[row, col++] = "設計外気量";
         header[row, col++] = "全熱交換器";
         header[row, col++] = "全熱交換器";
         header[row, col++] = "全熱交換器";
         header[row, col++] = "全熱交換器";
         // 2行目
         row = 1; col = 0;
         header.Rows[row].Height = header.Rows[row].ActualHeight;
         header[row, col++] = "一人当たり" + Environment.NewLine + "[m³/(h・人)]";
         header[row, col++] = "室当たり" + Environment.NewLine + "[m³/h]";
         header[row, col++] = "換気回数" + Environment.NewLine + "[回/h]";
         header[row, col++] = "室当たり" + Environment.NewLine + "[m³/h]";
         header[row, col++] = "必要外気量" + Environment.NewLine + "[m³/h]";
         header[row, col++] = "直接" + Environment.NewLine + "入力";
         header[row, col++] = "[m³/h]";
         header[row, col++] = "計算";
         header[row, col++] = "熱交換効率[％]";
         header[row, col++] = "熱交換効率[％]";
         header[row, col++] = "通過率" + Environment.NewLine + "[％]";
         // 3行目
         row = 2; col = 0;
         header.Rows[row].Height = header.Rows[row].ActualHeight;
         header[row, col++] = "一人当たり" + Environment.NewLine + "[m³/(h・人)]";
         header[row, col++] = "室当たり" + Environment.NewLine + "[m³/h]";
         header[row, col++] = "換気回数" + Environment.NewLine + "[回/h]";
         header[row, col++] = "室当たり" + Environment.NewLine + "[m³/h]";
         header[row, col++] = "必要外気量" + Environment.NewLine + "[m³/h]";
         header[row, col++] = "直接" + Environment.NewLine + "入力";
         header[row, col++] = "[m³/h]";
         header[row, col++] = "計算";
         header[row, col++] = "夏期";
         header[row, col++] = "冬期";
         header[row, col++] = "通過率" + Environment.NewLine + "[％]";

         // 参照室名の列幅を変更する為の見た目調整部
         GridPanel rowHeader = grid.RowHeaders;
         rowHeader.Columns.Clear();
         rowHeader.Columns.Add(new Column());
         rowHeader.Columns[0].Width = new GridLength(91);
         rowHeader.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

         new C1FlexGridEx(grid)
         {
            IsReadOnlyCell = new Func<int, int, bool>((r, c) =>
            {
               RoomDc room = grid.Rows[r].DataItem as RoomDc;
               if (String.IsNullOrEmpty(room.Name)) { return true; }
               switch (c)
               {
                  // Per-person volume and air change rate are inputs, locked only by the group
                  // rule.
                  case (int)OutdoorAirLoadColItem.外気量_人:
                  case (int)OutdoorAirLoadColItem.換気回数:
                     // 入力ロック中かつ、対象の参照室が諸元グループの場合   
                     if (DataManagementSys.IsInputLock && room.IndoorConditionGroupID > 0)
                     {
                        return true;
                     }
                     return false;  // 対象の参照室が諸元グループで、且つ、入力ロック中ではない
                  // The per-room volumes and the required volume are read-only for every named
                  // room.
                  case (int)OutdoorAirLoadColItem.外気量_室:
                  case (int)OutdoorAirLoadColItem.換気回数_外気量_室:
                  case (int)OutdoorAirLoadColItem.必要外気量:
                     return true;
                  // Design volume is editable only when room.OutdoorAirDesignIsDirect is true.
                  case (int)OutdoorAirLoadColItem.設計外気量:
                     if (room.OutdoorAirDesignIsDirect) { return false; }
                     return true;
                  // Summer and winter efficiency and the pass rate are editable only when
                  // room.OutdoorAirIsCalc is true.
                  case (int)OutdoorAirLoadColItem.夏期:
                  case (int)OutdoorAirLoadColItem.冬期:
                  case (int)OutdoorAirLoadColItem.通過率:
                     if (room.OutdoorAirIsCalc) { return false; }
                     return true;
               }
               // Remaining columns, such as 設計外気量_直接 and 計算, stay editable for named rooms.
               return false;
            })
         }.Initialize();
      }

      /// <summary>
      /// Opens SearchAirVolumeWindow for the clicked draft row and, when it is accepted, writes the
      /// stored summer and winter sash volumes into that row's 風量 cell as text.
      /// </summary>
      private void SearchAirVolume(int row, int col, Point viewPoint)
      {
         C1FlexGrid grid = this.c1grdDraft;
         // Does nothing unless the grid's ItemsSource is a List<RoomDc>.
         List<RoomDc> rooms = grid.ItemsSource as List<RoomDc>;
         if (rooms == null) { return; }

         // The dialog and both volume reads use the room bound to the clicked row.
         RoomDc room = grid.Rows[row].DataItem as RoomDc;
         SearchAirVolumeWindow win = new SearchAirVolumeWindow(room);
         win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
         // The dialog is owned by the main window and centred on it.
         win.Owner = WM.MainWindow;
         // ShowDialog returns a nullable bool, and only a true result writes the new values.
         if (win.ShowDialog().Value)
         {
            // Both seasons are read back through RoomDc.GetSashDraftVolume by room ID; values 120
            // and 80 produce the cell text "夏期=120 冬期=80".
            Int32 summerVal = RoomDc.GetSashDraftVolume(room.ID, SeasonType.夏期);
            Int32 winterVal = RoomDc.GetSashDraftVolume(room.ID, SeasonType.冬期);
            grid[row, (int)DraftLoadColItem.風量] = String.Format("夏期={0} 冬期={1}", summerVal, winterVal);
            this.c1grdOutdoorAir.Focus();
            this.c1grdOutdoorAir.Select(row, 0);
            // Redraws the draft grid and marks the page as changed, since the cell was written in
            // code rather than through editing.
            grid.Invalidate();
            WM.IsViewPageDataContextChanged = true;
         }
      }
      #endregion
   }


}
