/*
 * Sets up two C1FlexGrids on the room registration screen. c1grdZone has a single 系統 column whose
 * choices come from a ColumnValueConverter over the room's zone list, and c1grdNote has a single
 * 備考 column. Init builds the headers, row headers and read-only rules and attaches the edit
 * handler unless input is locked. OnNavigating rebuilds the 系統 choices when the navigation source
 * is RoomRegistPage. After a 系統 edit, the choices are rebuilt if the zone list has grown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using C1.WPF.FlexGrid;
using Belnedex.CommonEntity;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Microsoft.Win32;
using System.Data.Common;
using System.Windows.Controls.Primitives;
using C1.WPF;
using static Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist
{
    /// <summary>
    /// Zone.xaml の相互作用ロジック
    /// </summary>
    public partial class Zone : ContentUserControl
    {
        #region 定義
        /// <summary>
        /// 系統列表示アイテム
        /// </summary>
        private enum ZoneColItem
        {
            /// <summary>
            /// The member's value is the grid column index, so 系統 is column 0.
            /// </summary>
            系統,
        }
        #endregion 定義

        /// <summary>
        /// デザイン用コンストラクタ
        /// </summary>
        public Zone() : this(null)
        {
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
        public Zone(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {

        }

        public override void Init()
        {
            // In the designer, base initialization and grid setup are skipped.
            if (DesignerProperties.GetIsInDesignMode(this)) { return; }

            base.Init();

            this.makeHeaderZone();
            this.makeHeaderNote();

            // 入力ロックの場合
            if(DataManagementSys.IsInputLock)
            {
                // Under input lock the handler is detached and not reattached, so edits no longer
                // rebuild the choices.
                this.c1grdZone.CellEditEnded -= this.c1grdZone_CellEditEnded;
                return;
            }

            // Removing before adding keeps exactly one subscription even if Init runs more than
            // once.
            this.c1grdZone.CellEditEnded -= this.c1grdZone_CellEditEnded;
            this.c1grdZone.CellEditEnded += this.c1grdZone_CellEditEnded;
        }

        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
            return;
        }

        public override void OnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            // 画面を離れる場合
            if (e.OriginalSource.GetType() != typeof(RoomRegistPage)) { return; }


            // リストの値
            List<string> roomZoneList = BM.PageData.RoomRegist.Room.GetValueConverterZone();
            // Runs only when the navigation source's type is exactly RoomRegistPage; the converter
            // gets a fresh copy of the current zone list.
            this.c1grdZone.Columns[(int)ZoneColItem.系統].ValueConverter = new ColumnValueConverter(roomZoneList, false);
        }

        private void c1grdZone_CellEditEnded(object sender, CellEditEventArgs e)
        {
            var element = sender as C1FlexGrid;
            // Events from anything other than a C1FlexGrid are ignored.
            if (element == null) { return; }

            // 変更しているのが系の場合
            if(e.Column != (int)ZoneColItem.系統) { return; }

            // 室属性取得
            List<string> roomZoneList = BM.PageData.RoomRegist.Room.GetValueConverterZone();

            // リストが増やされた場合
            var converter = element.Columns[e.Column].ValueConverter as IEditValueConverter;
            // Rebuilds only when the list got longer, e.g. a converter holding 3 values and a list
            // of 4 is replaced; an equal or shorter list keeps the old converter.
            if (converter.Values.Count < roomZoneList.Count)
            {
                this.c1grdZone.Columns[(int)ZoneColItem.系統].ValueConverter = new ColumnValueConverter(roomZoneList, false);
            }
        }

        private void makeHeaderZone()
        {
            var grid = this.c1grdZone;

            // [columnHeaders]
            GridPanel ch_panel = grid.ColumnHeaders;

            int i_r = 0;
            int i_c = 0;

            //*レイアウト的にプロパティに設定できないので、Actualの値から設定する
            ch_panel.Rows[i_r].Height = ch_panel.Rows[i_r].ActualHeight;

            // Only one header cell is written, matching the single 系統 column.
            ch_panel[i_r, i_c++] = "系統名";

            GridPanel rh_panel = grid.RowHeaders;
            rh_panel.Columns.Clear();
            rh_panel.Columns.Add(new Column());
            // Row headers become a single centered column 91 pixels wide, the same as in the note
            // grid.
            rh_panel.Columns[0].Width = new GridLength(91);
            rh_panel.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;

            // セル編集
            new C1FlexGridEx(grid)
            {
                // Rows whose RoomDc has a null or empty Name are read-only in every column; the 系統
                // column is also read-only under input lock; all other cells stay editable.
                IsReadOnlyCell = (row, col) =>
                {
                    // 室名が設定されていない場合
                    if (string.IsNullOrEmpty((grid.Rows[row].DataItem as RoomDc).Name))
                    {
                        return true;
                    }

                    if (col == (int)ZoneColItem.系統)
                    {
                        if (DataManagementSys.IsInputLock)
                        {
                            return true;
                        }
                        return false;
                    }

                    return false;
                }
            }.Initialize();
        }

        private void makeHeaderNote()
        {
            var grid = this.c1grdNote;

            // [columnHeaders]
            GridPanel ch_panel = grid.ColumnHeaders;

            int i_r = 0;
            int i_c = 0;

            //*レイアウト的にプロパティに設定できないので、Actualの値から設定する
            ch_panel.Rows[i_r].Height = ch_panel.Rows[i_r].ActualHeight;

            // Only one header cell is written, matching the single 備考 column.
            ch_panel[i_r, i_c++] = "備考";

            GridPanel rh_panel = grid.RowHeaders;
            rh_panel.Columns.Clear();
            rh_panel.Columns.Add(new Column());
            rh_panel.Columns[0].Width = new GridLength(91);
            rh_panel.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;

            // セル編集
            new C1FlexGridEx(grid)
            {
                // Only rows with a null or empty room name are locked here; unlike the zone grid,
                // input lock is not checked.
                IsReadOnlyCell = (row, col) =>
                {
                    // 室名が設定されていない場合
                    if (string.IsNullOrEmpty((grid.Rows[row].DataItem as RoomDc).Name))
                    {
                        return true;
                    }
                    return false;
                }
            }.Initialize();
        }
    }
}
