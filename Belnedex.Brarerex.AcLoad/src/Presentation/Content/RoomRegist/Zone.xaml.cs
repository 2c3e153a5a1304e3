/*
 * Room-registration control with two C1FlexGrids: a zone grid whose 系統 column takes values from a
 * converter, and a note grid. Init sets up both headers and read-only rules, and attaches the edit
 * handler only when input is not locked. Arriving from RoomRegistPage installs the 系統 converter.
 * After each 系統 edit, the handler reinstalls the converter if the column holds fewer values than
 * the current source.
 */
using Belnedex.CommonEntity;
using Belnedex.Brarerex.AcLoad.Common;
using AlriDex.Common;
using System;
using System.ComponentModel;
using System.Windows;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.RoomRegist
{
    /// <summary>
    /// Zone.xaml の相互作用ロジック
    /// </summary>
    public partial class Zone : ContentUserControl
    {
        public Zone() : this(null)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }
        }

        private log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);

        /// <summary>
        /// 系統 has the value 0 and serves as the zone grid's column index.
        /// </summary>
        private enum ZoneColItem
        {
            系統,
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Zone(AppWindowManager appWindowManager = null)
            : base(appWindowManager)
        {
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public override void Init()
        {
            // In the designer this returns at once, so the designer-time call from the constructor
            // sets up nothing.
            if (DesignerProperties.GetIsInDesignMode(this)){return;}

            logger.Info(LogUtility.GetStartLog(""));
            base.Init();

            makeHeaderZone();   // 系統
            makeHeaderNote();   // 備考

            // Removing before adding keeps the handler from being attached twice when Init runs
            // again. Under input lock, removing it stops converter refreshes after edits.
            if (DataManagementSys.IsInputLock)
            {
                c1grdZone.CellEditEnded -= c1grdZone_CellEditEnded;
            }
            else 
            {
                c1grdZone.CellEditEnded -= c1grdZone_CellEditEnded;
                c1grdZone.CellEditEnded += c1grdZone_CellEditEnded;
            }
            
            logger.Info(LogUtility.GetEndLog(""));
        }

        /// <summary>
        /// データバインド
        /// </summary>
        /// <param name="binder"></param>
        public override void SetDataContext(BindManager binder)
        { base.SetDataContext(binder); }

        /// <summary>
        /// GoTo先の画面の準備メソッド
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            logger.Info(LogUtility.GetStartLog(""));

            // The exact type is compared, so only navigation whose source is exactly
            // RoomRegistPage installs the converter.
            if (e.OriginalSource.GetType() != typeof(RoomRegistPage))
            {
                logger.Info(LogUtility.GetEndLog(""));
                return;
            }

            var valueConverter = BM.PageData.RoomRegist.Room.GetValueConverterZone();
            c1grdZone.Columns[(int)ZoneColItem.系統].ValueConverter = new C1.WPF.FlexGrid.ColumnValueConverter(valueConverter, false);

            logger.Info(LogUtility.GetEndLog(""));
        }


        private void c1grdZone_CellEditEnded(object sender, C1.WPF.FlexGrid.CellEditEventArgs e)
        {
            var target = sender as C1.WPF.FlexGrid.C1FlexGrid;
            if (target == null) { return; }

            // Edits in any column other than 系統 leave the converter as is.
            if (e.Column != (int)ZoneColItem.系統) { return; }

            //ソースの部材数が表示アイテムかよりも少ない、且つ、表示アイテムが「空調系統無し」の場合、システムセルを再設定
            var valueConverter = BM.PageData.RoomRegist.Room.GetValueConverterZone();

            // The column is rebuilt only when the source has grown. For example, if the column
            // holds 3 values and GetValueConverterZone returns 4, a new converter is installed;
            // equal or larger counts leave it unchanged.
            if ((target.Columns[e.Column].ValueConverter as C1.WPF.FlexGrid.IEditValueConverter).Values.Count < valueConverter.Count)
            {
                c1grdZone.Columns[(int)ZoneColItem.系統].ValueConverter = 
                    new C1.WPF.FlexGrid.ColumnValueConverter(valueConverter, false);
            }
        }

        /// <summary>
        /// ゾーングリッドのヘッダを生成
        /// </summary>
        void makeHeaderZone()
        {
            var g = this.c1grdZone;

            var rows = g.ColumnHeaders;
            int rowIndex = 0;
            int colIndex = 0;

            // Fixes the header row to its current rendered height.
            rows.Rows[rowIndex].Height = rows.Rows[rowIndex].ActualHeight;
            rows[rowIndex, colIndex++] = "系統名";

            var cols = g.RowHeaders;
            // Existing row-header columns are replaced by a single centered column 91 pixels wide.
            cols.Columns.Clear();
            cols.Columns.Add(new C1.WPF.FlexGrid.Column());
            cols.Columns[0].Width = new GridLength(91);
            cols.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

            new C1FlexGridEx(g) {

                IsReadOnlyCell = (row, col) =>
                {
                    // Rows whose RoomDc has an empty Name are read-only in every column. The 系統
                    // column is also read-only while input is locked, and other columns are
                    // editable.
                    if (string.IsNullOrEmpty((g.Rows[row].DataItem as RoomDc).Name)) {
                        return true;
                    } else if (col == (int)ZoneColItem.系統) {
                        if (DataManagementSys.IsInputLock) return true;
                        else return false;
                    } else {
                        return false;
                    }
                }
            }.Initialize();
        }
        /// <summary>
        /// 備考グリッドのヘッダを生成
        /// </summary>
        void makeHeaderNote()
        {
            var g = this.c1grdNote;

            var rows = g.ColumnHeaders;
            int rowIndex = 0;
            int colIndex = 0;

            rows.Rows[rowIndex].Height = rows.Rows[rowIndex].ActualHeight;
            rows[rowIndex, colIndex++] = "備考";

            var cols = g.RowHeaders;
            cols.Columns.Clear();
            cols.Columns.Add(new C1.WPF.FlexGrid.Column());
            cols.Columns[0].Width = new GridLength(91);
            cols.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

            new C1FlexGridEx(g)
            {
                IsReadOnlyCell = (row, col) => {
                    // In the note grid, a cell is read-only only when its row's RoomDc has an
                    // empty Name; input lock is not checked.
                    return string.IsNullOrEmpty((g.Rows[row].DataItem as RoomDc).Name);
                }
            }.Initialize();
        }
    }
}
