/*
 * Shows rooms as rows of a C1 FlexGrid whose 96 columns are indexed by the ColItem enum, builds a
 * four-row column header in code, and decides cell by cell which room fields may be edited. Two
 * dependency properties, the screen type and the view-section type, both lead to
 * setVisibleColumns, which shows or hides the column ranges looked up in ViewItems. Init needs the
 * XAML tree to exist: it writes the header, attaches converters for fixed choice lists, binds Cut,
 * Paste and Delete, and wires the grid events; OnNavigating later rebuilds the converters whose
 * lists come from other room data. Typed edits or pastes that change floor or ceiling height feed
 * CheckAndChangeFloorHeights or CheckAndChangeCeilingHeights, which may open a confirmation dialog
 * and apply a bulk height change. _oldValue and the view model's IsPasteInProgress flag coordinate
 * the edit events with the paste path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Reflection;
using System.Runtime.InteropServices;

using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Common;

using C1.WPF.FlexGrid;

using AlriDex.WPF;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using static Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist
{
	/// <summary>
	/// 室仕様表の詳細表示用UserControl
	/// </summary>
	public partial class RoomSheet : ContentUserControl
	{
		#region -----定義-----

        /// <summary>
        /// 室仕様表の列
        /// </summary>
        public enum ColItem
        {
            /// <summary>
            /// Each member's value is the grid column index it names, counting from 0 with the four
            /// fixed columns 階 to 空調室 first. The header builders write 96 labels in this same
            /// order, and the ViewItems ranges use these numbers, so inserting or moving a member
            /// shifts every later column unless the explicit values below are adjusted too.
            /// </summary>
            階 = 0,
            室番号,
            室名,
            空調室,
            床面積式,
            床面積,
            階高,
            天井高,
            室容積,
            室数,
            諸元グループ名,

            設計用屋内条件_参照室名,
            設計用屋内条件_夏期_乾球温度,
            設計用屋内条件_夏期_相対湿度,
            設計用屋内条件_夏期_絶対湿度,
            設計用屋内条件_夏期_比エンタルピー,
            設計用屋内条件_冬期_乾球温度,
            設計用屋内条件_冬期_相対湿度,
            設計用屋内条件_冬期_絶対湿度,
            設計用屋内条件_冬期エンタルピー,

            照明負荷_参照室名,
            消費電力より算出_消費電力,
            消費電力より算出_台数,
            設計照度より算出_形式,
            設計照度より算出_設計照度,
            設計照度より算出_消費電力,
            設計照度より算出_補正照度,
            設計照度より算出_補正,
            照明負荷_m3,
            照明負荷_室,

            人体負荷_参照室名,
            人体負荷_人員密度,
            人体負荷_人員,
            人体負荷_潜熱LH,
            人体負荷_顕熱SH,

            内部発熱負荷_参照室名,
            内部発熱負荷_消費電力_OA,
            内部発熱負荷_負荷率_OA,
            /// <summary>
            /// Explicit 41: columns 38 to 40, between 内部発熱負荷_負荷率_OA (37) and this one, have no
            /// members, which matches the seven-column その他の内部発熱負荷 header group (35 to 41).
            /// </summary>
            内部発熱負荷_顕熱 = 41,

            すきま風負荷_計算,
            すきま風負荷_風量,

            外気負荷_外気量_一人当たり,
            外気負荷_外気量_室当たり,
            外気負荷_換気回数,
            外気負荷_換気外気量_室,
            外気負荷_必要外気量,
            外気負荷_設計外気量_直接,
            外気負荷_設計外気量,
            外気負荷_計算,
            外気負荷_夏期,
            外気負荷_冬期,
            外気負荷_通過率,

            空調負荷区分,
            顕熱補正係数_冷房_余裕係数,
            /// <summary>
            /// Explicit 60: columns 57 to 59 of the five-column 顕熱負荷 補正係数 group (56 to 60) have no
            /// members, and this value keeps ブラインド条件_9時 at 61, where ViewItems expects it.
            /// </summary>
            顕熱補正係数_暖房_間欠運転係数 = 60,
            ブラインド条件_9時,
            ブラインド条件_9時以外,
            ブラインド条件_日射熱取得量,
            負数条件_冷房,
            負数条件_暖房,

            暖房設計用屋内温度補正_条件,
            暖房設計用屋内温度補正_係数,

            AllTime24時間空調,

            方位係数_日影,
            /// <summary>
            /// Explicit value. 方位係数_日影 is 69, so the direction columns without members run from 70
            /// to 85. The header's direction loops take 日影 to NNW, 18 columns, 69 to 86.
            /// </summary>
            方位係数_NNW = 86,
            /// <summary>
            /// Explicit 87 resumes the count after the direction block, so the winter internal-heat
            /// columns land on 87 to 91, the 計算条件_冬期の内部発熱負荷計算 range.
            /// </summary>
            暖房計算_計算 = 87,
            暖房計算_照明負荷率,
            暖房計算_人体負荷率,
            暖房計算_機器,
            暖房計算_その他,
            
            /// <summary>
            /// 加湿量計算 and 顕熱交換効率 sit at 92 and 93, the two-column 加湿量計算 header group. 系統 and 備考 end
            /// the grid at 94 and 95, which is why すべて表示 runs from 4 to 95.
            /// </summary>
            加湿量計算 = 92,
            顕熱交換効率 = 93,

            系統 = 94,
            備考 = 95
        }

        /// <summary>
        /// One logger per control type, named after the declaring type through reflection. The cut,
        /// paste and delete handlers log their own method name through it after they finish.
        /// </summary>
        private ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// グリッドの固定列数
        /// </summary>
        private int FIXED_COLUMN_NUMBER = 4;

        /// <summary>
        /// 室仕様表表示の位置
        /// </summary>
        public static readonly DependencyProperty ViewItemTypeProperty = DependencyProperty.Register("RoomRegistViewItemType",
                                                            typeof(RoomRegistViewItemType),
                                                            typeof(RoomSheet),
                                                            new PropertyMetadata(RoomRegistViewItemType.すべて表示,
                                                                                 (s, e) =>
                                                                                 {
                                                                                     // The property-changed callback receives the control
                                                                                     // only as the sender, so it is cast back before the
                                                                                     // column visibility is recomputed.
                                                                                     var control = s as RoomSheet;
                                                                                     if (control != null)
                                                                                     {
                                                                                         control.onViewItemTypeChanged();
                                                                                     }
                                                                                 }));

        /// <summary>
        /// Holds the cell value that C1grdRoomSheet_BeginningEdit records for the 階高 and 天井高
        /// columns. c1grdRoomSheet_CellEditEnded compares against it, so an edit that leaves the
        /// value unchanged opens no bulk-change check. It is overwritten only for those two
        /// columns.
        /// </summary>
        private object _oldValue;


        /// <summary>
        /// 室仕様表表示位置ごとの表示制御
        /// </summary>
        private void onViewItemTypeChanged()
        {
            // A change of ViewType runs the same recomputation, so the two properties can be set
            // in either order. setVisibleColumns always reads the current value of both.
            setVisibleColumns();
        }

        /// <summary>
        /// 室仕様表表示の位置
        /// </summary>
        public RoomRegistViewItemType RoomRegistViewItemType
        {
            // Reads and writes go through the dependency property, so bindings and code setters
            // both trigger the change callback and its column refresh.
            get { return (RoomRegistViewItemType)GetValue(ViewItemTypeProperty); }
            set { SetValue(ViewItemTypeProperty, value); }
        }

        /// <summary>
        /// 室仕様表表示位置ごとの表示列（開始列, 終了列）
        /// 
        /// 固定項目数は4
        /// </summary>
        private Dictionary<RoomRegistViewItemType, int[]> ViewItems = new Dictionary<RoomRegistViewItemType, int[]>
        {
            {RoomRegistViewItemType.すべて表示, new int[]{4,95}},
            {RoomRegistViewItemType.寸法_室数, new int[]{4,9}},

            {RoomRegistViewItemType.室内条件, new int[]{10,54}},
            {RoomRegistViewItemType.室内条件_設計用屋内条件, new int[]{11,19}},
            {RoomRegistViewItemType.室内条件_照明負荷, new int[]{20,29}},
            {RoomRegistViewItemType.室内条件_人体負荷, new int[]{30,34}},
            {RoomRegistViewItemType.室内条件_その他の内部発熱負荷, new int[]{35,41}},
            {RoomRegistViewItemType.室内条件_すきま風負荷, new int[]{42,43}},
            {RoomRegistViewItemType.室内条件_外気負荷, new int[]{44,54}},

            {RoomRegistViewItemType.計算条件_全般, new int[]{55,65}},
            {RoomRegistViewItemType.計算条件_空調負荷区分, new int[]{55,55}},
            {RoomRegistViewItemType.計算条件_顕熱負荷補正係数, new int[]{56,60}},
            {RoomRegistViewItemType.計算条件_ブラインド条件, new int[]{61,63}},
            {RoomRegistViewItemType.計算条件_熱負荷値負数条件, new int[]{64,65}},

            {RoomRegistViewItemType.計算条件_冬期, new int[]{66,93}},
            {RoomRegistViewItemType.計算条件_天井高暖房設計用屋内温度補正, new int[]{66,67}},
            {RoomRegistViewItemType.計算条件_24時間空調, new int[]{68,68}},
            {RoomRegistViewItemType.計算条件_方位係数, new int[]{69,86}},
            {RoomRegistViewItemType.計算条件_冬期の内部発熱負荷計算, new int[]{87,91}},
            {RoomRegistViewItemType.計算条件_加湿量計算, new int[]{92,93}},

            // 4.系統項目
            {RoomRegistViewItemType.系統_備考, new int[]{94,95}},
            {RoomRegistViewItemType.系統_備考_系統, new int[]{94,94}},
            {RoomRegistViewItemType.系統_備考_備考, new int[]{95,95}},

        };

		#endregion

		#region -----デザイナコードビハインド-----

        /// <summary>
        /// 表示位置ごとの表示制御
        /// </summary>
        private void setVisibleColumns()
        {
            // Neither branch touches columns 0 to 3 (FIXED_COLUMN_NUMBER), so 階, 室番号, 室名 and 空調室
            // keep whatever visibility they already have. 空調室 is set separately in FileLoaded.
            var grd = c1grdRoomSheet;

            switch (ViewType)
            {
                case ViewType.ページ表示:
                    // Page view leaves only the fixed columns: every column from index 4 onward is
                    // hidden and nothing is frozen.
                    for (int i = FIXED_COLUMN_NUMBER; i < grd.Columns.Count; i++)
                    {
                        grd.Columns[i].Visible = false;
                    }
                    grd.Columns.Frozen = 0;
                    break;

                case ViewType.シート表示:
                    // ViewItems maps each section to an inclusive pair {start, end} of ColItem
                    // indices. Nested sections overlap their parent; for example 室内条件 {10,54}
                    // covers 室内条件_照明負荷 {20,29}. A RoomRegistViewItemType value with no entry makes
                    // the dictionary indexer throw KeyNotFoundException.
                    int[] item = ViewItems[RoomRegistViewItemType];
                    int start = item[0];
                    int end = item[1];

                    // Worked example: with 室内条件_照明負荷, start is 20 and end is 29, so columns 4 to
                    // 19 and 30 to 95 are hidden and 20 to 29 are shown beside the fixed four.
                    // すべて表示 {4,95} shows every column.
                    for (int i = FIXED_COLUMN_NUMBER; i < grd.Columns.Count; i++)
                    {
                        if (i < start || i > end)
                        {
                            grd.Columns[i].Visible = false;
                        }
                        else
                        {
                            grd.Columns[i].Visible = true;
                        }
                    }

                    //入力ロックでない場合は見せない
                    if ( !DataManagementSys.IsInputLock )
                    {
                        // This runs after the range loop and overrides it. 諸元グループ名 (10) stays
                        // hidden whenever input lock is off, even in 室内条件 {10,54}, and a range
                        // that covers it shows it only while input lock is on.
                        c1grdRoomSheet.Columns[(int)ColItem.諸元グループ名].Visible = false;
                    }

                    // Sheet view freezes the four fixed columns, so the room's identity stays in
                    // view while the selected range scrolls horizontally.
                    grd.Columns.Frozen = FIXED_COLUMN_NUMBER;
                    break;
            }
            c1grdRoomSheet.Invalidate();
        }

        /// <summary>
        /// 表示画面種類
        /// </summary>
        public static readonly DependencyProperty ViewTypeProperty = DependencyProperty.Register("ViewType", typeof(ViewType), typeof(RoomSheet),
                                                                                      new PropertyMetadata(ViewType.ページ表示,
                                                                                                           (s, e) =>
                                                                                                           {
                                                                                                               // Same pattern as the view-section callback: a new
                                                                                                               // screen type also ends in setVisibleColumns.
                                                                                                               var control = s as RoomSheet;
                                                                                                               if (control != null)
                                                                                                               {
                                                                                                                   control.onViewTypeChanged();
                                                                                                               }
                                                                                                           }));

        /// <summary>
        /// 表示画面種類ごとの表示制御
        /// </summary>
        private void onViewTypeChanged()
        {
            setVisibleColumns();
        }

        /// <summary>
        /// 表示画面種類
        /// </summary>
        public ViewType ViewType
        {
            // The default is ページ表示, so until a caller sets シート表示 the grid shows only the fixed
            // columns.
            get { return (ViewType)GetValue(ViewTypeProperty); }
            set { SetValue(ViewTypeProperty, value); }
        }

        #endregion

        #region -----インターフェースで宣言されているメソッドの実装-----

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RoomSheet() : this(null)
        {
            // The parameterless constructor first runs RoomSheet(null), which passes a null window
            // manager to the base class. Only in a designer does it build the XAML tree and call
            // Init, and Init's own design-mode check then returns at once, so no data is read
            // there. Outside a designer this constructor calls neither.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="appWindowManager"></param>
        public RoomSheet(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }

        /// <summary>
        /// 初期化メソッド実装
        /// </summary>
        public override void Init()
        {
            // Everything below reads BM data and the XAML-created c1grdRoomSheet, so all of it is
            // skipped in a designer.
            if (DesignerProperties.GetIsInDesignMode(this)) { return; }
            base.Init();

            //ヘッダ生成
            makeHeader();

            // ConvertBack時のタイプチェックで不具合が発生するため、C1ComboBoxはコードで
            // ItemsSourceを設定しめる。
            /// 照明負荷 形式
            var dicLight = BM.PageData.RoomRegist.Room.GetValueConverterLightingLoadType();
            // Each converter wraps a dictionary taken from the room page data. PasteCmdExecuted
            // later uses these converters to turn pasted labels back into values. One dictionary
            // can back several columns: dicCalc serves 外気負荷_設計外気量_直接, 外気負荷_計算, 暖房計算_計算,
            // AllTime24時間空調 and 加湿量計算.
            c1grdRoomSheet.Columns[(int)ColItem.設計照度より算出_形式].ValueConverter = new ColumnValueConverter(dicLight);
            /// 室すきま風
            var dicSashDraft = BM.PageData.RoomRegist.Room.GetValueConverterSashDraftCalcType();
            c1grdRoomSheet.Columns[(int)ColItem.すきま風負荷_計算].ValueConverter = new ColumnValueConverter(dicSashDraft);
            ///外気負荷-設計外気量直接入力
            var dicCalc = BM.PageData.RoomRegist.Room.GetValueConverterCalcType();
            c1grdRoomSheet.Columns[(int)ColItem.外気負荷_設計外気量_直接].ValueConverter = new ColumnValueConverter(dicCalc);
            ///外気負荷-計算
            c1grdRoomSheet.Columns[(int)ColItem.外気負荷_計算].ValueConverter = new ColumnValueConverter(dicCalc);
            ///暖房計算-計算
            c1grdRoomSheet.Columns[(int)ColItem.暖房計算_計算].ValueConverter = new ColumnValueConverter(dicCalc);
            /// 空調負荷区分
            var dicAir = BM.PageData.RoomRegist.Room.GetValueConverterAirconCalcType();
            c1grdRoomSheet.Columns[(int)ColItem.空調負荷区分].ValueConverter = new ColumnValueConverter(dicAir);
            /// 補正条件
            var dicCorrect = BM.PageData.RoomRegist.Room.GetValueConverterCorrectionConditionType();
            c1grdRoomSheet.Columns[(int)ColItem.暖房設計用屋内温度補正_条件].ValueConverter = new ColumnValueConverter(dicCorrect);
            ///ブラインド条件-9時
            var dicWindow = BM.PageData.RoomRegist.Room.GetValueConverterBlindOpenType();
            c1grdRoomSheet.Columns[(int)ColItem.ブラインド条件_9時].ValueConverter = new ColumnValueConverter(dicWindow);
            ///ブラインド条件-9時以外
            c1grdRoomSheet.Columns[(int)ColItem.ブラインド条件_9時以外].ValueConverter = new ColumnValueConverter(dicWindow);
            ///負数条件
            var dicLoadMin = BM.PageData.RoomRegist.Room.GetValueConverterLoadValueMinusType();
            // Both sign-condition columns, cooling and heating, share one dictionary, just as the
            // two blind-condition columns above share dicWindow.
            c1grdRoomSheet.Columns[(int)ColItem.負数条件_冷房].ValueConverter = new ColumnValueConverter(dicLoadMin);
            c1grdRoomSheet.Columns[(int)ColItem.負数条件_暖房].ValueConverter = new ColumnValueConverter(dicLoadMin);
            /// 24時間空調、加湿量計算
            c1grdRoomSheet.Columns[(int)ColItem.AllTime24時間空調].ValueConverter = new ColumnValueConverter(dicCalc);
            c1grdRoomSheet.Columns[(int)ColItem.加湿量計算].ValueConverter = new ColumnValueConverter(dicCalc);

            //C1command定義
            List<CommandBinding> listCommandBinding = new List<CommandBinding>();
            // Cut, Paste and Delete are routed to this control's handlers. Copy has no binding in
            // this list.
            listCommandBinding.Add(new CommandBinding(ApplicationCommands.Cut, CutCmdExecuted, CutCmdCanExecute));
            listCommandBinding.Add(new CommandBinding(ApplicationCommands.Paste, PasteCmdExecuted, PasteCmdCanExecute));
            listCommandBinding.Add(new CommandBinding(ApplicationCommands.Delete, DeleteCmdExecuted, DeleteCmdCanExecute));
            PresentationUtility.SetCommand(c1grdRoomSheet, listCommandBinding);

            //FlexGrid初期化
            // グリッドのヘルパーコードなど
            var grd = c1grdRoomSheet;
            // IsKeepRowSelection and IsReadOnlyCell are delegates, so they are evaluated against
            // the current ViewType and row data each time they are asked, not fixed here.
            // IsKeepRowSelection is true only while the screen type is page view.
            new C1FlexGridEx(c1grdRoomSheet)
            {
                IsDispRowNumber = true,
                IsMultiRowSelect = true,
                KeyCols = { { (int)ColItem.室名, "Name" } },
                IsKeepRowSelection = () => ViewType == ViewType.ページ表示,
                IsReadOnlyCell = (row, col) =>
                {
                    // The row's DataItem is cast to RoomDc. A row whose Name is empty or
                    // whitespace goes to the else branch, where only 階 and 室番号 can be typed, and
                    // nothing at all while input lock is on.
                    var dc = grd.Rows[row].DataItem as RoomDc;

                    if ( !string.IsNullOrWhiteSpace(dc.Name) )
                    {
                        switch ((ColItem)col)
                        {
                            //設計用屋内条件
                            case ColItem.設計用屋内条件_参照室名:
                            case ColItem.設計用屋内条件_夏期_乾球温度:
                            case ColItem.設計用屋内条件_夏期_相対湿度:
                            case ColItem.設計用屋内条件_夏期_絶対湿度:
                            case ColItem.設計用屋内条件_夏期_比エンタルピー:
                            case ColItem.設計用屋内条件_冬期_乾球温度:
                            case ColItem.設計用屋内条件_冬期_相対湿度:
                            case ColItem.設計用屋内条件_冬期_絶対湿度:
                            case ColItem.設計用屋内条件_冬期エンタルピー:
                                // A rule that recurs in this switch: columns filled from an
                                // indoor-condition group are locked while input lock is on and the
                                // row belongs to a group (IndoorConditionGroupID above 0). With
                                // lock off, or with an ID of 0 or below, they stay editable.
                                if ( DataManagementSys.IsInputLock && dc.IndoorConditionGroupID > 0 )
                                return true;
                                return false;

                            //照明負荷
                            case ColItem.照明負荷_参照室名:
                            case ColItem.照明負荷_m3:
                            case ColItem.照明負荷_室:
                                if ( DataManagementSys.IsInputLock && dc.IndoorConditionGroupID > 0 )
                                    return true;
                                return false;

                            //常に編集不可
                            case ColItem.床面積:
                            // Floor area and the two design-illuminance outputs are read-only for
                            // every named row, whatever the lock state.
                            case ColItem.設計照度より算出_設計照度:
                            case ColItem.設計照度より算出_消費電力:
                                return true;

                            //消費電力より算出
                            case ColItem.消費電力より算出_消費電力:
                            case ColItem.消費電力より算出_台数:
                                // After the group lock, the power-based lighting inputs are
                                // editable only when LightingLoadRoomID equals
                                // Constant.RoomLightShohi, and read-only for any other value.
                                if ( DataManagementSys.IsInputLock && dc.IndoorConditionGroupID > 0 )
                                    return true;
                                if (dc.LightingLoadRoomID == Constant.RoomLightShohi)
                                    return false;
                                return true;

                            //設計照度より算出
                            case ColItem.設計照度より算出_形式:
                            case ColItem.設計照度より算出_補正照度:
                            case ColItem.設計照度より算出_補正:
                                if ( DataManagementSys.IsInputLock && dc.IndoorConditionGroupID > 0 )
                                    return true;
                                // The illuminance-based inputs follow the opposite rule: read-only
                                // when LightingLoadRoomID is 0 or RoomLightShohi, editable for any
                                // other ID. The two lighting methods are therefore never editable
                                // together in one row.
                                if (dc.LightingLoadRoomID == 0 || dc.LightingLoadRoomID == Constant.RoomLightShohi)
                                    return true;
                                return false;

                            //人体負荷
                            case ColItem.人体負荷_参照室名:
                            case ColItem.人体負荷_人員密度:
                            case ColItem.人体負荷_人員:
                            case ColItem.人体負荷_潜熱LH:
                            case ColItem.人体負荷_顕熱SH:
                                if ( DataManagementSys.IsInputLock && dc.IndoorConditionGroupID > 0 )
                                    return true;
                                return false;

                            // その他の内部発熱負荷
                            case ColItem.内部発熱負荷_参照室名:
                            case ColItem.内部発熱負荷_消費電力_OA:
                            case ColItem.内部発熱負荷_負荷率_OA:
                                if ( DataManagementSys.IsInputLock && dc.IndoorConditionGroupID > 0 )
                                    return true;
                                return false;

                            // すきま風
                            case ColItem.すきま風負荷_風量:
                                // The air-volume column is read-only when the sash draft setting
                                // is 計算する and editable otherwise. Input lock has no effect on it.
                                if (dc.DraftLoadSashCalcCategory == SashDraftCalcType.計算する)
                                    return true;
                                else
                                    return false;

                            //外気量
                            case ColItem.外気負荷_外気量_一人当たり:
                            case ColItem.外気負荷_換気回数:
                                if ( DataManagementSys.IsInputLock && dc.IndoorConditionGroupID > 0 )
                                    return true;
                                return false;

                            //外気量の計算値
                            case ColItem.外気負荷_外気量_室当たり:
                            // Computed outdoor-air quantities are read-only for every named row.
                            case ColItem.外気負荷_換気外気量_室:
                            case ColItem.外気負荷_必要外気量:
                                return true;

                            case ColItem.外気負荷_設計外気量:
                                // 設計外気量 can be typed only when OutdoorAirDesignIsDirect is true.
                                if (dc.OutdoorAirDesignIsDirect == false)
                                {
                                    return true;
                                }
                                return false;

                            //外気系の計算値
                            case ColItem.外気負荷_夏期:
                            case ColItem.外気負荷_冬期:
                            case ColItem.外気負荷_通過率:
                                // The summer, winter and pass-rate values of the outdoor-air block
                                // are editable only when OutdoorAirIsCalc is true.
                                if (dc.OutdoorAirIsCalc == false)
                                    return true;
                                return false;

                            //暖房条件の状態
                            case ColItem.暖房設計用屋内温度補正_係数:
                                // The correction coefficient Kc is editable only when the
                                // correction condition is 補正値直接入力. Any other condition makes it
                                // read-only.
                                if (dc.CeilingTempCorrectionCondition == CeilingTempCorrectionConditionType.補正値直接入力)
                                    return false;
                                return true;

                            //ブラインド 9時の状態
                            case ColItem.ブラインド条件_日射熱取得量:
                                // The solar-gain threshold is editable when either the 9 o'clock
                                // or the other-hours blind setting uses 日射熱取得量により開閉. If neither
                                // does, it is read-only.
                                if (dc.BlindAt9OpenCloseType == BlindOpenType.日射熱取得量により開閉 || dc.BlindOtherAt9OpenCloseType == BlindOpenType.日射熱取得量により開閉)
                                {
                                    return false;
                                }
                                return true;

                            //暖房計算
                            case ColItem.暖房計算_照明負荷率:
                            case ColItem.暖房計算_人体負荷率:
                            case ColItem.暖房計算_機器:
                            case ColItem.暖房計算_その他:
                                // The four winter internal-load rates are editable exactly when
                                // WinterInnerIsCalc is true.
                                return !dc.WinterInnerIsCalc;
                            
                            //加湿量計算
                            case ColItem.顕熱交換効率:
                                // Sensible-heat exchange efficiency needs both humidification
                                // calculation and outdoor-air calculation turned on. If either
                                // flag is false, the cell is read-only.
                                return ( !dc.HumidificationIsCalc || !dc.OutdoorAirIsCalc);

                            //入力ロック時は編集不可
                            case ColItem.階高:
                            case ColItem.天井高:
                            case ColItem.系統:
                                // Floor height, ceiling height and 系統 are locked whenever input
                                // lock is on, regardless of group membership.
                                if (DataManagementSys.IsInputLock)
                                    return true;
                                return false;
                            
                            default:
                                // Columns without a case, such as 室名, 室数, 諸元グループ名 and 備考, are
                                // always editable for a named row.
                                return false;
                        }
                    }
                    else
                    {
                        //入力ロック設定があるとき
                        if ( DataManagementSys.IsInputLock )
                            return true;

                        //階、室番号は編集可、それ以外のみ編集不可とする。
                        switch ((ColItem)col)
                        {
                            // For an unnamed row with input lock off, only 階 and 室番号 accept input.
                            // Every other column, including 室名, is read-only.
                            case ColItem.階:
                            case ColItem.室番号:
                                return false;
                            default:
                                return true;
                        }
                    }
                },
                SearchCols = { 
                    {
                        (int)ColItem.すきま風負荷_風量,
                        (row, col,viewPoint) => SearchAirVolume(row, col,viewPoint)
                    } 
                }
            }.Initialize();

            //その他カレント行未確定データでのタブ移動対応
            c1grdRoomSheet.PreviewKeyDown -= c1grdRoomSheet_PreviewKeyDown;
            // Each handler is removed before it is added, so calling Init more than once leaves
            // one subscription per event, including BM.OnFileLoaded, and no handler fires twice.
            c1grdRoomSheet.PreviewKeyDown += c1grdRoomSheet_PreviewKeyDown;
            c1grdRoomSheet.LostFocus -= c1grdRoomSheet_LostFocus;
            c1grdRoomSheet.LostFocus += c1grdRoomSheet_LostFocus;
            c1grdRoomSheet.BeginningEdit -= C1grdRoomSheet_BeginningEdit;
            c1grdRoomSheet.BeginningEdit += C1grdRoomSheet_BeginningEdit;
            c1grdRoomSheet.CellEditEnded -= c1grdRoomSheet_CellEditEnded;
            c1grdRoomSheet.CellEditEnded += c1grdRoomSheet_CellEditEnded;
            BM.OnFileLoaded -= FileLoaded;
            BM.OnFileLoaded += FileLoaded;
            
            // 表示形態を変更するのはビューに合わせて設定をする
            onViewTypeChanged();
        }

        /// <summary>
        /// Adds nothing to the base implementation beyond forwarding the binder.
        /// </summary>
        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }

        private void FileLoaded( object sender, EventArgs e )
        {
            bool die = BM.DocData.Information.IsRoomAirConditionEnabled;
            // Runs on every file load: the 空調室 column (3) is shown only when the loaded document
            // enables room air conditioning. setVisibleColumns never changes this column, because
            // its loops start at FIXED_COLUMN_NUMBER.
            c1grdRoomSheet.Columns[(int)RoomSheet.ColItem.空調室].Visible = die;
        }

        /// <summary>
        /// 画面遷移前処理メソッド実装
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            // 室登録画面以外は処理しない
            if (e.OriginalSource.GetType() != typeof(Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist.RoomRegistPage))
            {
                // Navigation from any page other than RoomRegistPage leaves these converters as
                // they are.
                return;
            }

            /// 参照先
            var dicCorrect = BM.PageData.RoomRegist.Room.GetValueConverterIndoorConditionGroup();
            // These lookups list groups, other rooms and zones, so they are built on each arrival
            // at the room page rather than once in Init. Each navigation therefore reads the
            // current lists.
            c1grdRoomSheet.Columns[(int)ColItem.諸元グループ名].ValueConverter = new ColumnValueConverter(dicCorrect);
            var dicCorrect2 = BM.PageData.RoomRegist.Room.GetValueConverterIndoorCondition();
            c1grdRoomSheet.Columns[(int)ColItem.設計用屋内条件_参照室名].ValueConverter = new ColumnValueConverter(dicCorrect2);
            var dicCorrect3 = BM.PageData.RoomRegist.Room.GetValueConverterLightingLoad();
            c1grdRoomSheet.Columns[(int)ColItem.照明負荷_参照室名].ValueConverter = new ColumnValueConverter(dicCorrect3);
            var dicCorrect4 = BM.PageData.RoomRegist.Room.GetValueConverterHumanLoad();
            c1grdRoomSheet.Columns[(int)ColItem.人体負荷_参照室名].ValueConverter = new ColumnValueConverter(dicCorrect4);
            var dicCorrect5= BM.PageData.RoomRegist.Room.GetValueConverterOtherLoad();
            c1grdRoomSheet.Columns[(int)ColItem.内部発熱負荷_参照室名].ValueConverter = new ColumnValueConverter(dicCorrect5);
            // Zone
            var dicCorrect6 = BM.PageData.RoomRegist.Room.GetValueConverterZone();
            c1grdRoomSheet.Columns[(int)ColItem.系統].ValueConverter = new ColumnValueConverter(dicCorrect6, false);


        }

        /// <summary>
        /// Cancels a move of keyboard focus away from this grid while the selected cell is in a
        /// bool column, because setting Handled on PreviewLostKeyboardFocus stops the change. Focus
        /// moving to a FlexGrid with another name is let through. Focus moving to an element that
        /// is not a FlexGrid still reaches the check.
        /// </summary>
        private void C1grdRoomSheet_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var editableCollectionView = c1grdRoomSheet?.CollectionView as System.ComponentModel.IEditableCollectionView;
            if (editableCollectionView == null) { return; }

            C1FlexGrid oldControl = e.OldFocus as C1FlexGrid;
            if (oldControl == null) { return; }
            if (oldControl.Name != "c1grdRoomSheet") { return; }

            C1FlexGrid newControl = e.NewFocus as C1FlexGrid;
            if (newControl != null && newControl.Name != "c1grdRoomSheet") { return; }

            // 予めSelectionとColumn構成が整っていることを前提とする
            if (c1grdRoomSheet.Columns[c1grdRoomSheet.Selection.Column].DataType == typeof(bool))
            {
                e.Handled = true; // フォーカスの入れ替え中止
            }
        }

        /// <summary>
        /// c1grdRoomSheetのプレビューキーダウンイベントのデリゲート
        /// </summary>
        /// <param name="sender">風量検討列にスペースキー入力したときにリターンを送出する</param>
        /// <param name="e"></param>
        private void c1grdRoomSheet_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var control = sender as C1FlexGrid;
            if (control == null) return;

            // Only the すきま風負荷_風量 column (43) gets special key handling. Every other column keeps
            // the grid's default keyboard behavior.
            if (control.Selection.Column != (int)ColItem.すきま風負荷_風量)
            {
                return;
            }

            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.C)  // Ctrl + C 値コピー
            {
                // Ctrl+C is passed on even in this column, so values can be copied out of it,
                // although cut, paste and delete are disabled when it is the only selected column.
                e.Handled = false;
                return;
            }

            var keyCode = e.Key;
            if (keyCode == Key.Space)
            {
                // Space is swallowed and replaced by a synthesized Return key, so a space never
                // enters the air-volume cell as text.
                PresentationUtility.SendKey(Key.Return);
                e.Handled = true;
                return;
            }

            // Any other key that PresentationUtility.IsAllowKey rejects is swallowed. Ctrl+C was
            // already let through above, before this filter could block it.
            if (!PresentationUtility.IsAllowKey(e))
            {
                e.Handled = true;
                return;
            }

            // コントロールデフォルトに任せる
            e.Handled = false;
        }

        /// <summary>
        /// c1grdRoomSheetのフォーカスが外れたときのイベントのデリゲート
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void c1grdRoomSheet_LostFocus(object sender, RoutedEventArgs e)
        {
            // C1のEditableCollectionViewを保持しているか?
            var control = c1grdRoomSheet;
            if (control == null) return;

            // A grid whose CollectionView does not implement IEditableCollectionView gets no
            // reselection when it loses focus.
            var editableCollectionView = control.CollectionView as System.ComponentModel.IEditableCollectionView;
            if (editableCollectionView == null) { return; }

            if (editableCollectionView.IsEditingItem == false)
            {
                //未確定データ保存
                control.Select(control.Selection.Row, control.Selection.Column);
            }
        }

        /// <summary>
        /// Records the pre-edit value of 階高 or 天井高 for c1grdRoomSheet_CellEditEnded. It does
        /// nothing during a paste, and it goes on only while WM.Status equals WindowStatus.Opening;
        /// in any other status _oldValue keeps its previous content.
        /// </summary>
        private void C1grdRoomSheet_BeginningEdit(object sender, CellEditEventArgs e)
        {
            var target = sender as C1FlexGrid;
            if (target == null) return;

            var dc = target.Rows[e.Row].DataItem as RoomDc;
            if (dc == null) { return; }
            // 貼り付け中は処理しない
            var vm = DataContext as RoomListDc;
            // vm is the DataContext cast to RoomListDc. PasteCmdExecuted sets IsPasteInProgress
            // around control.Paste, so edit events raised by a paste skip this path.
            if (vm.IsPasteInProgress) return;
            if (WM.Status != WindowStatus.Opening) return; // 起動時は処理しない

            if (e.Column == (int)RoomSheet.ColItem.階高
                || e.Column == (int)RoomSheet.ColItem.天井高)
            {
                _oldValue = target[e.Row, e.Column];
            }
        }

        /// <summary>
        /// c1grdRoomSheetのセルの編集が終了した際のイベントのデリゲート
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void c1grdRoomSheet_CellEditEnded(object sender, CellEditEventArgs e)
        {
            var target = sender as C1FlexGrid;
            if (target == null) return;

            var dc = target.Rows[e.Row].DataItem as RoomDc;
            if (dc == null) { return; }
            // 画面遷移イベントは除く
            if (WM.Status != WindowStatus.Opening) return; // 起動時は処理しない

            // The checks run in this order: no RoomDc, a WM.Status other than Opening, a null
            // value, a blank string, a value equal to _oldValue, or a paste in progress. Each one
            // ends the handler before any bulk check.
            var value = target[e.Row, e.Column];
            if (value == null) return;
            var text = value as string;
            if (text != null && string.IsNullOrWhiteSpace(text)) return;
            // Worked example: 階高 reads 3.5 when editing starts and 3.5 afterward, so Equals is
            // true and no dialog appears. If it is changed to 4.0, the handler continues to
            // CheckAndChangeFloorHeights with this one room.
            if (object.Equals(_oldValue, value)) return;
            // 貼り付け中は処理しない
            var vm = DataContext as RoomListDc;
            // A paste is handled as one batch by PasteCmdExecuted after control.Paste, so
            // single-cell edits made during the paste are skipped here.
            if (vm.IsPasteInProgress) return;

            //階高、天井高の変更
            if (e.Column == (int)RoomSheet.ColItem.階高)
            {
                List<RoomDc> rooms = new List<RoomDc>()
                {
                    dc
                };
                // The edited room is wrapped in a one-item list, so the same check serves both a
                // typed edit and a multi-row paste.
                CheckAndChangeFloorHeights(rooms);
            }
            if (e.Column == (int)RoomSheet.ColItem.天井高)
            {
                List<RoomDc> rooms = new List<RoomDc>()
                {
                    dc
                };
                CheckAndChangeCeilingHeights(rooms);
            }
        }

        #region 一括変更機能

        /// <summary>
        /// 階高が変更されたとき、
        /// 構造体の高さを一括変更する機能
        /// </summary>
        /// <param name="rooms"></param>
        private void CheckAndChangeFloorHeights(List<RoomDc> rooms)
        {
            //選択がなされていない場合は、一括変更を実施しない
            if ( !(BM.Settings.SettingInfo.IsBulkChangeStructure) )
                return;

            // Only rooms with at least one 外壁 entry in StructureItemsSource become candidates. An
            // empty input list, or one with no such room, returns before any dialog, so a paste
            // that changes no floor height shows nothing.
            List<int> changeTargetIDs = new List<int>();

            foreach(var room in rooms)
            {
                if (room.StructureItemsSource.Any(x => x.StructureType == ComponentTypes.外壁))
                {
                    changeTargetIDs.Add(room.ID);
                }
            }

            if (!changeTargetIDs.Any())
                return;

            // The confirmation dialog is modal and owned by the main window. It receives only the
            // candidate room IDs.
            CheckBulkChangeWindow window = new CheckBulkChangeWindow(HeightChangeType.階高, changeTargetIDs);
            window.Owner = WM.MainWindow;
            window.ShowDialog();

            if ( window.IsConfirmed )
            {
                // The change is applied to window.Rooms with window.SkipIfHeightIsEmpty, both
                // taken from the dialog and not from the rooms passed in. Nothing changes unless
                // the user confirms.
                BM.PageData.RoomRegist.Room.ChangeFloorHeights(window.SkipIfHeightIsEmpty,window.Rooms);
            }
        }

        /// <summary>
        /// 天井高が変更されたとき、
        /// 壁や屋根の高さを一括変更する機能
        /// </summary>
        /// <param name="rooms"></param>
        private void CheckAndChangeCeilingHeights(List<RoomDc> rooms)
        {
            //選択がなされていない場合は、一括変更を実施しない
            if (!(BM.Settings.SettingInfo.IsBulkChangeStructure))
                return;

            List<int> changeTargetIDs = new List<int>();

            // Ceiling height uses a different structure filter: a room qualifies if any of its
            // structures is 内壁 or 地中壁. The dialog then opens with HeightChangeType.天井高, and on
            // confirmation ChangeCeilingHeights applies the change.
            foreach (var room in rooms)
            {
                //壁や屋根を持つ室を対象とする
                if (room.StructureItemsSource.Any(x => x.StructureType == ComponentTypes.内壁
                 || x.StructureType == ComponentTypes.地中壁))
                {
                    changeTargetIDs.Add(room.ID);
                }
            }

            if (!changeTargetIDs.Any())
                return;

            CheckBulkChangeWindow window = new CheckBulkChangeWindow(HeightChangeType.天井高, changeTargetIDs);
            window.Owner = WM.MainWindow;
            window.ShowDialog();

            if (window.IsConfirmed)
            {
                BM.PageData.RoomRegist.Room.ChangeCeilingHeights(window.SkipIfHeightIsEmpty, window.Rooms);
            }
        }
        #endregion

        #region  ClipBoard

        #region "--切り取り--"
        /// <summary>
        /// CanExecute stays false on each early return: no grid, a whole-row selection, or a
        /// selection that is only the air-volume column. A range that includes that column together
        /// with others is allowed, and the handlers skip the column cell by cell.
        /// </summary>
        private void CutCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var control = sender as C1FlexGrid;
            if (control == null) return;

            //行選択では対象外
            if (PresentationUtility.IsRowSelect(control)) return;

            //風量検討項目選択だった時は貼り付けを許可しない
            //コピー・貼り付け　ともに対象外とする
            if (control.Selection.LeftColumn == (int)ColItem.すきま風負荷_風量)
            {
                if (control.Selection.RightColumn == (int)ColItem.すきま風負荷_風量)
                    return;
            }

            e.CanExecute = true;
        }

        private void CutCmdExecuted(object target, ExecutedRoutedEventArgs e)
        {
            var grid = target as C1FlexGrid;
            if (grid == null) return;

            // Copy runs before any clearing, so the clipboard receives every selected value,
            // including values in read-only cells that the loop below leaves in place.
            grid.Copy();

            // A cell is cleared only if its row and column are writable, it is not the air-volume
            // column, and the cell factory's IsReadOnlyCell, when one is set, does not flag it.
            // Rows and columns are walked inclusively from TopRow to BottomRow and from LeftColumn
            // to RightColumn.
            for (int r = grid.Selection.TopRow; r <= grid.Selection.BottomRow; r++)
            {
                if (grid.Rows[r].IsReadOnly)
                    continue;

                for (int c = grid.Selection.LeftColumn; c <= grid.Selection.RightColumn; c++)
                {
                    if (grid.Columns[c].IsReadOnly)
                        continue;

                    //風量検討列は対象外
                    if (grid.Columns[c].Index == (int)ColItem.すきま風負荷_風量) continue;
                    
                    // 編集不可セルは消去しない
                    if(grid.GetCellFactory() is C1FlexGridCellFactry)
                    {
                        var cellFactory = grid.GetCellFactory() as C1FlexGridCellFactry;
                        if(cellFactory != null && cellFactory.IsReadOnlyCell != null && cellFactory.IsReadOnlyCell(r, c))
                            continue;
                    }

                    grid[r, c] = null;
                }
            }
            grid.Invalidate();
            // Sets WM.IsViewPageDataContextChanged, as paste, delete and SearchAirVolume also do
            // after they change cells.
            WM.IsViewPageDataContextChanged = true;

            // Handled ends the routing of the cut command here.
            e.Handled = true;
            logger.LogInformation(ReflectionUtility.GetCurrentMethodName());
        }
        #endregion// 切り取り

        #region "--貼り付け--"
        private void PasteCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            var control = sender as C1FlexGrid;
            if (control == null) return;

            //行選択では対象外
            if (PresentationUtility.IsRowSelect(control)) return;

            //風量検討項目選択だった時は貼り付けを許可しない
            //コピー・貼り付け　ともに対象外とする
            if (control.Selection.LeftColumn == (int)ColItem.すきま風負荷_風量)
            {
                if (control.Selection.RightColumn == (int)ColItem.すきま風負荷_風量)
                    return;
            }

            //室で行を切り取り。その後別の室で貼り付けを行おうとすると、編集カラムであるとみなされるために
            //行コピーのデータが貼り付けされてしまうので、便宜上本判定で弾く。
            if (BrarerexCommand.RowCopyJsonList != null && BrarerexCommand.RowCopyJsonList.Count > 0 &&
                 string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyType) == false && control.ItemType.Name == BrarerexCommand.RowCopyType)
            {
                // This branch is reached only when a row-copy payload exists and its type matches
                // this grid's item type. If the clipboard text equals the stored row-copy text,
                // paste stays disabled, so the row copy is not pasted cell by cell. A clipboard
                // with no text, or a COMException while reading it, also leaves paste disabled.
                string text;

                // クリップボードの内容取得
                try
                {
                    if (System.Windows.Clipboard.ContainsText() == false) return;
                    text = Clipboard.GetText();
                }
                catch (COMException)
                {
                    return;
                }

                if (string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyText) == false && text == BrarerexCommand.RowCopyText) return;
            }

            // Any other clipboard content enables paste, including text that fits no column.
            // PasteCmdExecuted does the filtering.
            e.CanExecute = true;
            //制限なし
            return;
        }

        private void PasteCmdExecuted(object target, ExecutedRoutedEventArgs e)
        {
            var control = target as C1FlexGrid;
            if (control == null) return;

            string text = Clipboard.GetText();
            // Rows are split on Environment.NewLine. Text that ends in a newline yields a final
            // empty element, which maxRow drops and the row loop below skips. Example with \r\n:
            // "a\tb\r\nc\td\r\n" gives three elements and a maxRow of 2.
            string[] rowWk = text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

            int maxRow = rowWk.Length;
            //末尾が改行の場合は最終行を除く
            if (text.EndsWith(Environment.NewLine))
                maxRow--;

            int copyRows;
            copyRows = control.Selection.RowSpan;

            int pasteRows;
            // With a single selected row, the paste covers as many rows as the clipboard holds;
            // otherwise it covers the selected row span. Example: two clipboard rows into one
            // selected row give a pasteRows of 2, and the same text into five selected rows gives
            // 5. pasteRows is used only to bound which rows have their heights recorded below.
            pasteRows = (copyRows == 1) ? maxRow : copyRows;


            for (int r = 0; r < rowWk.Length; r++)
            {

                if (r == rowWk.Length - 1 && text.EndsWith(Environment.NewLine))
                    break;

                var cells = rowWk[r].Split(new string[] { "\t" }, StringSplitOptions.None);
                // Pasted cells map onto visible columns only, starting at the selected column.
                // With columns 20 to 29 visible and column 22 selected, cell 0 goes to 22 and cell
                // 1 to 23, and hidden columns are never counted.
                var index = control.Columns.ToList()
                        .FindAll(x => (x.Index >= control.Selection.Column) && x.IsVisible == true)
                        .Select(x => x.Index).ToList();

                int cnt = 0;

                for (int c = 0; c < cells.Length; c++)
                {
                    //列数を超えたら終了
                    if (index.Count <= cnt || index[cnt] > control.Columns.Count - 1)
                        break;

                    //文字は最大で255文字に修正する
                    cells[c] = PresentationUtility.ValidateString(cells[c], 255);

                    //不適切な文字が入っているかの判定
                    Column column = control.Columns[index[cnt]];
                    cnt++;

                    //風量検討項目選択だった時は貼り付けを許可しない
                    if (column.Index == (int)ColItem.すきま風負荷_風量)
                    {
                        // A cell aimed at the air-volume column becomes an empty string. cnt has
                        // already advanced, so the next cell still goes to the next visible
                        // column.
                        cells[c] = "";
                        continue;
                    }

                    if (column.ValueConverter == null) continue;

                    var converter = column.ValueConverter as IEditValueConverter;
                    // Only columns whose converter is an IEditValueConverter with a Values list
                    // and Exclusive set are translated. All other columns receive the text as
                    // typed.
                    if (converter.Values == null || converter.Exclusive == false) continue;

                    try
                    {
                        // Round-trip check: the label is converted back to its key, the key is
                        // parsed as an int and converted to text again, and the key is used only
                        // if that text equals the pasted label exactly. A label not in the list, a
                        // key that is not an integer, or any exception turns the cell into a
                        // single space. The text sent to the grid therefore carries keys instead
                        // of labels for these columns.
                        string val = column.ValueConverter.ConvertBack(cells[c], column.DataType, null, null).ToString();
                        if (cells[c] == column.ValueConverter.Convert(int.Parse(val), typeof(string), null, null).ToString())
                        {
                            cells[c] = val;
                        }
                        else
                        {
                            cells[c] = " ";
                        }
                    }
                    catch (Exception ex)
                    {
                        cells[c] = " ";
                        //log
                        ExceptionUtility.DebugException(ex, "■■■Exception Infomation■■■\r\n");
                    }
                }

                rowWk[r] = string.Join("\t", cells);
            }

            // Joining keeps the final empty element, so the rebuilt text keeps the trailing
            // newline of the clipboard text.
            var content = string.Join(Environment.NewLine, rowWk);

            //変換後のデータをクリップボードに格納
            System.Windows.Forms.Clipboard.Clear();
            // The converted text temporarily replaces the clipboard through the Windows Forms
            // clipboard, because control.Paste takes its data from the clipboard.
            System.Windows.Forms.Clipboard.SetDataObject(content);



            //確定対象
            int t = control.Selection.TopRow;
            // Heights are recorded for rows from the top selected row through pasteRows rows,
            // clamped to the last grid row. Example: a top row of 8, a pasteRows of 5 and 10 grid
            // rows give rows 8 to 9.
            int b = Math.Min(t + pasteRows - 1, control.Rows.Count - 1);

            //貼り付け前の「標準階高」値
            var valuesBeforePaste = new Dictionary<RoomDc, decimal?>();

            // 貼り付け対象の行の「標準階高」を保持
            for (int r = t; r <= b; r++)
            {
                var dc = control.Rows[r].DataItem as RoomDc;
                if (dc != null)
                {
                    // The values are read before the paste, so the comparison afterward finds
                    // exactly the recorded rooms whose 標準階高 the paste changed.
                    valuesBeforePaste[dc] = dc.FloorHeight; // 現在の「標準階高」を保持
                }
            }

            //貼り付け前の「標準天井高さ」値
            var valuesBeforePasteCeiling = new Dictionary<RoomDc, decimal?>();

            // 貼り付け対象の行の「標準天井高さ」を保持
            for (int r = t; r <= b; r++)
            {
                var dc = control.Rows[r].DataItem as RoomDc;
                if (dc != null)
                {
                    valuesBeforePasteCeiling[dc] = dc.CeilingHeight; // 現在の「標準天井高さ」を保持
                }
            }

            //貼り付け

            var vm = DataContext as RoomListDc;
            // While this flag is set, C1grdRoomSheet_BeginningEdit and
            // c1grdRoomSheet_CellEditEnded return early, so a multi-row paste does not open one
            // bulk-change dialog per cell. The finally block clears the flag even if Paste throws.
            vm.IsPasteInProgress = true;

            try
            {
                // An exception from Paste or from restoring the clipboard is swallowed, and the
                // height checks below still run.
                control.Paste();

                //一応戻しておく
                System.Windows.Forms.Clipboard.Clear();
                // The user's own text, not the converted one, goes back on the clipboard, so a
                // later paste starts again from the labels.
                System.Windows.Forms.Clipboard.SetDataObject(text);
            }
            catch
            {
                //なにもしない
            }
            finally
            {
                vm.IsPasteInProgress = false;
            }

            List<RoomDc> changedFloorRooms = new List<RoomDc>();
            foreach (var kvp in valuesBeforePaste)
            {
                decimal? oldValue = kvp.Value;
                decimal? newValue = kvp.Key.FloorHeight;

                // 変更前と変更後の値を比較して、違いがある場合は処理
                if (oldValue != newValue)
                {
                    // The comparison is on decimal?, so a change from null to a value, or back to
                    // null, counts as a change.
                    changedFloorRooms.Add(kvp.Key);
                }
            }
            // Called even with an empty list; CheckAndChangeFloorHeights then returns before any
            // dialog. Floor heights are checked before ceiling heights, and each check opens at
            // most one dialog.
            CheckAndChangeFloorHeights(changedFloorRooms);

            List<RoomDc> changedCeilingRooms = new List<RoomDc>();
            foreach (var kvp in valuesBeforePasteCeiling)
            {
                decimal? oldValue = kvp.Value;
                decimal? newValue = kvp.Key.CeilingHeight;

                // 変更前と変更後の値を比較して、違いがある場合は処理
                if (oldValue != newValue)
                {
                    changedCeilingRooms.Add(kvp.Key);
                }
            }
            CheckAndChangeCeilingHeights(changedCeilingRooms);

            control.Invalidate();
            WM.IsViewPageDataContextChanged = true;

            e.Handled = true;
            logger.LogInformation(ReflectionUtility.GetCurrentMethodName());
        }

        #endregion //貼り付け

        #region "--DEL--"
        /// <summary>
        /// Uses the same enablement rules as CutCmdCanExecute.
        /// </summary>
        private void DeleteCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var control = sender as C1FlexGrid;
            if (control == null) return;

            //行選択では対象外
            if (PresentationUtility.IsRowSelect(control)) return;

            //風量検討項目選択だった時は貼り付けを許可しない
            //コピー・貼り付け　ともに対象外とする
            if (control.Selection.LeftColumn == (int)ColItem.すきま風負荷_風量)
            {
                if (control.Selection.RightColumn == (int)ColItem.すきま風負荷_風量)
                    return;
            }

            //こいつはコピーと処理と同じ
            e.CanExecute = true;
        }

        private void DeleteCmdExecuted(object target, ExecutedRoutedEventArgs e)
        {
            var grid = target as C1FlexGrid;
            if (grid == null) return;

            // Clears the same cells that Cut would clear, but without copying them first.
            for (int r = grid.Selection.TopRow; r <= grid.Selection.BottomRow; r++)
            {
                if (grid.Rows[r].IsReadOnly)
                    continue;

                for (int c = grid.Selection.LeftColumn; c <= grid.Selection.RightColumn; c++)
                {
                    if (grid.Columns[c].IsReadOnly)
                        continue;

                    //風量検討列は対象外
                    if (grid.Columns[c].Index == (int)ColItem.すきま風負荷_風量) continue;

                    // 編集不可セルは消去しない
                    if(grid.GetCellFactory() is C1FlexGridCellFactry)
                    {
                        var cellFactory = grid.GetCellFactory() as C1FlexGridCellFactry;
                        if(cellFactory != null && cellFactory.IsReadOnlyCell != null && cellFactory.IsReadOnlyCell(r, c))
                            continue;
                    }

                    grid[r, c] = null;
                }
            }
            grid.Invalidate();
            WM.IsViewPageDataContextChanged = true;

            e.Handled = true;
            logger.LogInformation(ReflectionUtility.GetCurrentMethodName());
        }
        #endregion

        #endregion ClipBoard

        #region ヘッダ生成

        /// <summary>
        /// Builds four header rows for all 96 columns and a row-header column 30 units wide. The
        /// order matters: makeHeaderRow1 writes into the first header row that already exists, and
        /// each later builder appends a row with Rows.Add and writes to index 1, 2 or 3, so each
        /// one depends on the previous one having run.
        /// </summary>
        private void makeHeader()
        {
            var header = c1grdRoomSheet.ColumnHeaders;

            makeHeaderRow1();
            makeHeaderRow2();
            makeHeaderRow3();
            makeHeaderRow4();

            // RowHeader 作成
            var gp = c1grdRoomSheet.RowHeaders;

            gp.Columns.Clear();
            gp.Columns.Add(new C1.WPF.FlexGrid.Column());
            gp.Columns[0].Width = new GridLength(30);
            gp.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;
        }

        /// <summary>
        /// Top header row: a group label is written into every column of its group, and
        /// single-column items are written once. The running col counter and the cnt spans must add
        /// up to 96 and end with 系統 at 94 and 備考 at 95. Example: 設計用屋内条件 fills 11 to 19 and 照明負荷
        /// fills 20 to 29, matching ColItem.
        /// </summary>
        private void makeHeaderRow1()
        {
            var header = c1grdRoomSheet.ColumnHeaders;
            int row = 0;
            int col = 0;
            int cnt = 0;

            header[row, col++] = "階";
            header[row, col++] = "室番号";
            header[row, col++] = "室名";
            header[row, col++] = "空" + Environment.NewLine + "調" + Environment.NewLine + "室";

            cnt = col;
            // 寸法 covers 4 to 8 (床面積式 to 室容積). 室数 (9) and 諸元グループ名 (10) are single columns.
            for (; col < cnt + 5; col++) { header[row, col] = "寸法"; }
            header[row, col++] = "室数";
            header[row, col++] = "諸元グループ名";

            cnt = col;
            for (; col < cnt + 9; col++) { header[row, col] = "設計用屋内条件"; }
            cnt = col;
            for (; col < cnt + 10; col++) { header[row, col] = "照明負荷"; }
            cnt = col;
            for (; col < cnt + 5; col++) { header[row, col] = "人体負荷"; }
            cnt = col;
            for (; col < cnt + 7; col++) { header[row, col] = "その他の内部発熱負荷"; }
            cnt = col;
            for (; col < cnt + 2; col++) { header[row, col] = "すきま風負荷"; }
            cnt = col;
            // 外気負荷 spans 44 to 54, and 空調負荷区分 then takes 55 alone, matching the 計算条件_空調負荷区分 range.
            for (; col < cnt + 11; col++) { header[row, col] = "外気負荷"; }
            header[row, col++] = "空調負荷区分";
            cnt = col;
            for (; col < cnt + 5; col++) { header[row, col] = "顕熱負荷 補正係数"; }
            cnt = col;
            for (; col < cnt + 3; col++) { header[row, col] = "ブラインド条件"; }
            cnt = col;
            for (; col < cnt + 2; col++) { header[row, col] = "熱負荷値 負数条件"; }
            cnt = col;
            for (; col < cnt + 2; col++) { header[row, col] = "天井高 暖房設計用屋内温度補正"; }

            header[row, col++] = "24時間空調";
            cnt = col;
            // Eighteen direction columns (69 to 86). Rows 2 to 4 fill this span with the
            // DirectionTypes 日影 to NNW.
            for (; col < cnt + 18; col++) { header[row, col] = "方位係数"; }
            cnt = col;
            for (; col < cnt + 5; col++) { header[row, col] = "内部発熱"; }
            cnt = col;
            for (; col < cnt + 2; col++) { header[row, col] = "加湿量計算"; }

            header[row, col++] = "系統";
            header[row, col++] = "備考";
        }

        /// <summary>
        /// Second header row, appended as row 1. Fixed and single columns repeat their top-row
        /// label, and subgroup labels such as 夏期 (12 to 15) and 冬期 (16 to 19) divide the top-row
        /// groups.
        /// </summary>
        private void makeHeaderRow2()
        {
            var header = c1grdRoomSheet.ColumnHeaders;
            header.Rows.Add(new C1.WPF.FlexGrid.Row());
            int row = 1;
            int col = 0;
            int cnt = 0;

            header[row, col++] = "階";
            header[row, col++] = "室番号";
            header[row, col++] = "室名";
            header[row, col++] = "空" + Environment.NewLine + "調" + Environment.NewLine + "室";
            header[row, col++] = "床面積式" + Environment.NewLine + "[m²]";
            header[row, col++] = "床面積" + Environment.NewLine + "[m²]";
            header[row, col++] = "階高" + Environment.NewLine + "[m]";
            header[row, col++] = "天井高" + Environment.NewLine + "[m]";
            header[row, col++] = "室容積" + Environment.NewLine + "[m³]";
            header[row, col++] = "室数";
            header[row, col++] = "諸元グループ名";

            header[row, col++] = "参照室名";
            cnt = col;
            for (; col < cnt + 4; col++) { header[row, col] = "夏期"; }
            cnt = col;
            for (; col < cnt + 4; col++) { header[row, col] = "冬期"; }
            header[row, col++] = "参照室名";
            cnt = col;
            for (; col < cnt + 2; col++) { header[row, col] = "消費電力より算出"; }
            cnt = col;
            for (; col < cnt + 5; col++) { header[row, col] = "設計照度より算出"; }
            header[row, col++] = "照明負荷" + Environment.NewLine + "[W/m²]";
            header[row, col++] = "照明負荷" + Environment.NewLine + "[W/室]";
            header[row, col++] = "参照室名";
            header[row, col++] = "人員密度" + Environment.NewLine + "[人/m²]";
            header[row, col++] = "人員" + Environment.NewLine + "[人/室]";
            header[row, col++] = "潜熱LH" + Environment.NewLine + "[W/人]";
            header[row, col++] = "顕熱SH" + Environment.NewLine + "[W/人]";
            cnt = col;
            // The seven その他の内部発熱負荷 columns (35 to 41) divide into 事務機器 35 to 37, 大形事務機器等 38 to 39
            // and その他 40 to 41, which includes the three columns that have no ColItem member.
            for (; col < cnt + 3; col++) { header[row, col] = "事務機器"; }
            cnt = col;
            for (; col < cnt + 2; col++) { header[row, col] = "大形事務機器等"; }
            cnt = col;
            for (; col < cnt + 2; col++) { header[row, col] = "その他"; }
            cnt = col;
            for (; col < cnt + 2; col++) { header[row, col] = "窓サッシ"; }
            cnt = col;
            for (; col < cnt + 2; col++) { header[row, col] = "人員による外気量"; }
            cnt = col;
            for (; col < cnt + 2; col++) { header[row, col] = "換気回数による外気量"; }
            header[row, col++] = "必要外気量" + Environment.NewLine + "[m³/h]";
            cnt = col;
            for (; col < cnt + 2; col++) { header[row, col] = "設計外気量"; }
            cnt = col;
            // 全熱交換器 covers 51 to 54: 外気負荷_計算, 外気負荷_夏期, 外気負荷_冬期 and 外気負荷_通過率.
            for (; col < cnt + 4; col++) { header[row, col] = "全熱交換器"; }

            header[row, col++] = "空調負荷区分";
            cnt = col;
            for (; col < cnt + 3; col++) { header[row, col] = "冷房負荷"; }
            cnt = col;
            for (; col < cnt + 2; col++) { header[row, col] = "暖房負荷"; }
            header[row, col++] = "9時の" + Environment.NewLine + "開閉条件";
            header[row, col++] = "12時、14時、16時の" + Environment.NewLine + "開閉条件";
            header[row, col++] = "開いている上限の" + Environment.NewLine + "日射熱取得量" + Environment.NewLine + "[W/m²]";
            header[row, col++] = "冷房負荷";
            header[row, col++] = "暖房負荷";
            header[row, col++] = "補正条件";
            header[row, col++] = "補正係数" + Environment.NewLine + "Kc";
            // This 計算 is column 68, AllTime24時間空調. The direction names then fill 69 to 86.
            header[row, col++] = "計算";

            // The direction names follow the enum order, 日影 to NNW: the 18 direction columns.
            foreach (DirectionTypes dir in Enum.GetValues(typeof(DirectionTypes)))
            {
                if (dir < DirectionTypes.日影 || dir > DirectionTypes.NNW) continue;
                header[row, col++] = Constant.DirectionTypeName(dir);
            }
            // This 計算 lands on 87, 暖房計算_計算, only if the loop above wrote exactly 18 names. Any
            // other count shifts every later label off its ColItem column.
            header[row, col++] = "計算";

            header[row, col++] = "照明負荷率" + Environment.NewLine + "[％]";
            header[row, col++] = "人体負荷率" + Environment.NewLine + "[％]";
            cnt = col;
            for (; col < cnt + 2; col++) { header[row, col] = "その他の内部発熱負荷率"; }

            header[row, col++] = "計算";
            header[row, col++] = "顕熱交換効率" + Environment.NewLine + "[％]";

            header[row, col++] = "系統";
            header[row, col++] = "備考";
        }

        /// <summary>
        /// Third header row (row 2): almost every column gets its own label with units. It differs
        /// from the fourth row only at 52 and 53, which read 熱交換効率[％] here and 夏期 and 冬期 there.
        /// </summary>
        private void makeHeaderRow3()
        {
            var header = c1grdRoomSheet.ColumnHeaders;
            header.Rows.Add(new C1.WPF.FlexGrid.Row());
            int row = 2;
            int col = 0;

            header[row, col++] = "階";
            header[row, col++] = "室番号";
            header[row, col++] = "室名";
            header[row, col++] = "空" + Environment.NewLine + "調" + Environment.NewLine + "室";
            header[row, col++] = "床面積式" + Environment.NewLine + "[m²]";
            header[row, col++] = "床面積" + Environment.NewLine + "[m²]";
            header[row, col++] = "階高" + Environment.NewLine + "[m]";
            header[row, col++] = "天井高" + Environment.NewLine + "[m]";
            header[row, col++] = "室容積" + Environment.NewLine + "[m³]";
            header[row, col++] = "室数";
            header[row, col++] = "諸元グループ名";

            header[row, col++] = "参照室名";
            header[row, col++] = "乾球" + Environment.NewLine + "温度" + Environment.NewLine + "[℃]";
            header[row, col++] = "相対" + Environment.NewLine + "湿度" + Environment.NewLine + "[％]";
            header[row, col++] = "絶対湿度" + Environment.NewLine + "[kg/kg(DA)]";
            header[row, col++] = "比エンタルピー" + Environment.NewLine + "[kJ/kg(DA)]";
            header[row, col++] = "乾球" + Environment.NewLine + "温度" + Environment.NewLine + "[℃]";
            header[row, col++] = "相対" + Environment.NewLine + "湿度" + Environment.NewLine + "[％]";
            header[row, col++] = "絶対湿度" + Environment.NewLine + "[kg/kg(DA)]";
            header[row, col++] = "比エンタルピー" + Environment.NewLine + "[kJ/kg(DA)]";
            header[row, col++] = "参照室名";
            header[row, col++] = "一台当たりの" + Environment.NewLine + "消費電力" + Environment.NewLine + "[w]";
            header[row, col++] = "台数" + Environment.NewLine + "[台]";
            header[row, col++] = "形式";
            header[row, col++] = "設計照度" + Environment.NewLine + "[lx]";
            header[row, col++] = "消費電力" + Environment.NewLine + "[W/m²]";
            header[row, col++] = "補正照度" + Environment.NewLine + "[lx]";
            header[row, col++] = "補正";
            header[row, col++] = "照明負荷" + Environment.NewLine + "[W/m²]";
            header[row, col++] = "照明負荷" + Environment.NewLine + "[W/室]";
            header[row, col++] = "参照室名";
            header[row, col++] = "人員密度" + Environment.NewLine + "[人/m²]";
            header[row, col++] = "人員" + Environment.NewLine + "[人/室]";
            header[row, col++] = "潜熱LH" + Environment.NewLine + "[W/人]";
            header[row, col++] = "顕熱SH" + Environment.NewLine + "[W/人]";
            header[row, col++] = "参照室名";
            header[row, col++] = "消費電力" + Environment.NewLine + "[W/m²]";
            header[row, col++] = "負荷率";
            header[row, col++] = "消費電力" + Environment.NewLine + "[W/室]";
            header[row, col++] = "負荷率";
            header[row, col++] = "潜熱" + Environment.NewLine + "[W/室]";
            header[row, col++] = "顕熱" + Environment.NewLine + "[W/室]";
            header[row, col++] = "計算";
            header[row, col++] = "風量" + Environment.NewLine + "[m³/h]";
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
            header[row, col++] = "空調負荷区分";
            // Columns 56 to 60 sit under 冷房負荷 (56 to 58) and 暖房負荷 (59, 60) in the row above.
            header[row, col++] = "ダクト損失" + Environment.NewLine + "係数";
            header[row, col++] = "間欠運転" + Environment.NewLine + "係数";
            header[row, col++] = "送風機負荷" + Environment.NewLine + "係数";
            header[row, col++] = "ダクト損失" + Environment.NewLine + "係数";
            header[row, col++] = "間欠運転" + Environment.NewLine + "係数";
            header[row, col++] = "9時の" + Environment.NewLine + "開閉条件";
            header[row, col++] = "12時、14時、16時の" + Environment.NewLine + "開閉条件";
            header[row, col++] = "開いている上限の" + Environment.NewLine + "日射熱取得量" + Environment.NewLine + "[W/m²]";
            header[row, col++] = "冷房負荷";
            header[row, col++] = "暖房負荷";
            header[row, col++] = "補正条件";
            header[row, col++] = "補正係数" + Environment.NewLine + "Kc";
            header[row, col++] = "計算";

            foreach (DirectionTypes dir in Enum.GetValues(typeof(DirectionTypes)))
            {
                // The same 18-name run as in the second row, so the 計算 after it must again fall on
                // 87.
                if (dir < DirectionTypes.日影 || dir > DirectionTypes.NNW) continue;
                header[row, col++] = Constant.DirectionTypeName(dir);
            }
            header[row, col++] = "計算";

            header[row, col++] = "照明負荷率" + Environment.NewLine + "[％]";
            header[row, col++] = "人体負荷率" + Environment.NewLine + "[％]";
            header[row, col++] = "機器[％]";
            header[row, col++] = "その他[％]";
            header[row, col++] = "計算";
            header[row, col++] = "顕熱交換効率" + Environment.NewLine + "[％]";

            header[row, col++] = "系統";
            header[row, col++] = "備考";
        }

        /// <summary>
        /// Bottom header row (row 3). Its height becomes 1.7 times the ActualHeight the row reports
        /// at the moment it is set.
        /// </summary>
        private void makeHeaderRow4()
        {
            var header = c1grdRoomSheet.ColumnHeaders;
            header.Rows.Add(new C1.WPF.FlexGrid.Row());
            int row = 3;
            int col = 0;

            //4行目は高さを広げる
            header.Rows[row].Height = header.Rows[row].ActualHeight*1.7;

            header[row, col++] = "階";
            header[row, col++] = "室番号";
            header[row, col++] = "室名";
            header[row, col++] = "空" + Environment.NewLine + "調" + Environment.NewLine + "室";
            header[row, col++] = "床面積式" + Environment.NewLine + "[m²]";
            header[row, col++] = "床面積" + Environment.NewLine + "[m²]";
            header[row, col++] = "階高" + Environment.NewLine + "[m]";
            header[row, col++] = "天井高" + Environment.NewLine + "[m]";
            header[row, col++] = "室容積" + Environment.NewLine + "[m³]";
            header[row, col++] = "室数";
            header[row, col++] = "諸元グループ名";

            header[row, col++] = "参照室名";
            header[row, col++] = "乾球" + Environment.NewLine + "温度" + Environment.NewLine + "[℃]";
            header[row, col++] = "相対" + Environment.NewLine + "湿度" + Environment.NewLine + "[％]";
            header[row, col++] = "絶対湿度" + Environment.NewLine + "[kg/kg(DA)]";
            header[row, col++] = "比エンタルピー" + Environment.NewLine + "[kJ/kg(DA)]";
            header[row, col++] = "乾球" + Environment.NewLine + "温度" + Environment.NewLine + "[℃]";
            header[row, col++] = "相対" + Environment.NewLine + "湿度" + Environment.NewLine + "[％]";
            header[row, col++] = "絶対湿度" + Environment.NewLine + "[kg/kg(DA)]";
            header[row, col++] = "比エンタルピー" + Environment.NewLine + "[kJ/kg(DA)]";
            header[row, col++] = "参照室名";
            header[row, col++] = "一台当たりの" + Environment.NewLine + "消費電力" + Environment.NewLine + "[w]";
            header[row, col++] = "台数" + Environment.NewLine + "[台]";
            header[row, col++] = "形式";
            header[row, col++] = "設計照度" + Environment.NewLine + "[lx]";
            header[row, col++] = "消費電力" + Environment.NewLine + "[W/m²]";
            header[row, col++] = "補正照度" + Environment.NewLine + "[lx]";
            header[row, col++] = "補正";
            header[row, col++] = "照明負荷" + Environment.NewLine + "[W/m²]";
            header[row, col++] = "照明負荷" + Environment.NewLine + "[W/室]";
            header[row, col++] = "参照室名";
            header[row, col++] = "人員密度" + Environment.NewLine + "[人/m²]";
            header[row, col++] = "人員" + Environment.NewLine + "[人/室]";
            header[row, col++] = "潜熱LH" + Environment.NewLine + "[W/人]";
            header[row, col++] = "顕熱SH" + Environment.NewLine + "[W/人]";
            header[row, col++] = "参照室名";
            header[row, col++] = "消費電力" + Environment.NewLine + "[W/m²]";
            header[row, col++] = "負荷率";
            header[row, col++] = "消費電力" + Environment.NewLine + "[W/室]";
            header[row, col++] = "負荷率";
            header[row, col++] = "潜熱" + Environment.NewLine + "[W/室]";
            header[row, col++] = "顕熱" + Environment.NewLine + "[W/室]";
            header[row, col++] = "計算";
            header[row, col++] = "風量" + Environment.NewLine + "[m³/h]";
            header[row, col++] = "一人当たり" + Environment.NewLine + "[m³/(h・人)]";
            header[row, col++] = "室当たり" + Environment.NewLine + "[m³/h]";
            header[row, col++] = "換気回数" + Environment.NewLine + "[回/h]";
            header[row, col++] = "室当たり" + Environment.NewLine + "[m³/h]";
            header[row, col++] = "必要外気量" + Environment.NewLine + "[m³/h]";
            header[row, col++] = "直接" + Environment.NewLine + "入力";
            header[row, col++] = "[m³/h]";
            header[row, col++] = "計算";
            // 夏期 and 冬期 label columns 52 and 53, 外気負荷_夏期 and 外気負荷_冬期, beneath the row-2 heading
            // 熱交換効率[％].
            header[row, col++] = "夏期";
            header[row, col++] = "冬期";
            header[row, col++] = "通過率" + Environment.NewLine + "[％]";
            header[row, col++] = "空調負荷区分";
            header[row, col++] = "ダクト損失" + Environment.NewLine + "係数";
            header[row, col++] = "間欠運転" + Environment.NewLine + "係数";
            header[row, col++] = "送風機負荷" + Environment.NewLine + "係数";
            header[row, col++] = "ダクト損失" + Environment.NewLine + "係数";
            header[row, col++] = "間欠運転" + Environment.NewLine + "係数";
            header[row, col++] = "9時の" + Environment.NewLine + "開閉条件";
            header[row, col++] = "12時、14時、16時の" + Environment.NewLine + "開閉条件";
            header[row, col++] = "開いている上限の" + Environment.NewLine + "日射熱取得量" + Environment.NewLine + "[W/m²]";
            header[row, col++] = "冷房負荷";
            header[row, col++] = "暖房負荷";
            header[row, col++] = "補正条件";
            header[row, col++] = "補正係数" + Environment.NewLine + "Kc";
            header[row, col++] = "計算";

            foreach (DirectionTypes dir in Enum.GetValues(typeof(DirectionTypes)))
            {
                if (dir < DirectionTypes.日影 || dir > DirectionTypes.NNW) continue;
                header[row, col++] = Constant.DirectionTypeName(dir);
            }
            header[row, col++] = "計算";

            header[row, col++] = "照明負荷率" + Environment.NewLine + "[％]";
            header[row, col++] = "人体負荷率" + Environment.NewLine + "[％]";
            header[row, col++] = "機器[％]";
            header[row, col++] = "その他[％]";
            header[row, col++] = "計算";
            header[row, col++] = "顕熱交換効率" + Environment.NewLine + "[％]";

            header[row, col++] = "系統";
            header[row, col++] = "備考";
        }
        #endregion ヘッダ生成

        #region 風量検討ボタンイベント

        /// <summary>
        /// Called by the SearchCols entry that Init registers for the air-volume column. The RoomDc
        /// is taken by index from the ItemsSource list only in 登録順 sort order; for any other sort
        /// the grid row's DataItem is used instead. Both read the current selection row.
        /// </summary>
        private void SearchAirVolume(int row, int col,Point viewPoint)
        {
            var control = c1grdRoomSheet;

            var rows = control.ItemsSource as List<RoomDc>;
            if (rows == null) return;

            var dc = rows[control.Selection.Row];
            if (RoomListDc.SortKind != SortType.登録順)
            {
                dc = control.Rows[control.Selection.Row].DataItem as RoomDc;
            }

            SearchAirVolumeWindow f = new SearchAirVolumeWindow(dc);
            f.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            f.Owner = WM.MainWindow;
            // On a true dialog result, the summer and winter volumes are read back by room ID and
            // written as one text, for example "夏期=120 冬期=80" for volumes 120 and 80. A false
            // result leaves the cell unchanged.
            bool? ret = f.ShowDialog();
            if ((bool)ret)
            {
                int s = RoomDc.GetSashDraftVolume(dc.ID,SeasonType.夏期);
                int w = RoomDc.GetSashDraftVolume(dc.ID,SeasonType.冬期);
                control[row, (int)ColItem.すきま風負荷_風量] = string.Format("夏期={0} 冬期={1}", s, w);

                //外気負荷列が表示されている場合は右隣へ、
                //そうでなければ次行のすきま風負荷計算列へカーソルを移動する
                int maxVisibleColIdx = c1grdRoomSheet.Columns.ToList().FindLast(x => x.IsVisible == true).Index;

                // Worked example: in the 室内条件 section {10,54}, the last visible column is 54,
                // which is at least 44, so the cursor moves right to column 44. In 室内条件_すきま風負荷
                // {42,43} it is 43, so the cursor moves to column 42 of the next row, and on the
                // last row it stays where it is.
                if ((int)ColItem.外気負荷_外気量_一人当たり <= maxVisibleColIdx)
                {
                    control.Select(row, (int)ColItem.外気負荷_外気量_一人当たり);
                }
                else
                {
                    // 次行を選択するか?
                    if (control.Rows.Count > row + 1)
                    {
                        control.Select(row + 1, (int)ColItem.すきま風負荷_計算);
                    }
                }
                control.Invalidate();
                // Sets the page-changed flag, as the clipboard handlers do after they change
                // cells.
                WM.IsViewPageDataContextChanged = true;
            }
        }
        #endregion

        #endregion
    }
}
