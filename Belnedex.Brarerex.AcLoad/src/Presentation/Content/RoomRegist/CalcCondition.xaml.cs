/*
 * Sets up the calculation-condition section of the per-room input page, made of seven FlexGrid
 * controls. Init runs base.Init, then seven builders that give each grid its header text and
 * row-header column and wrap it in a C1FlexGridEx whose IsReadOnlyCell callback decides, per
 * RoomDc row, which cells can be edited. Init then attaches ColumnValueConverter instances built
 * from Room's converter factories to the columns that hold enum-style choices. In every grid a row
 * whose RoomDc has an empty Name is locked entirely, and some grids also lock one column based on
 * another field of the same row. The column enums below are used as indexes into grid Columns, so
 * their values have to follow each grid's column order.
 */
using C1.WPF.FlexGrid;
using AlriDex.Common;
using Belnedex.Brarerex.AcLoad.BM.PageData.RoomRegist;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad6.Model;
using log4net;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.RoomRegist
{
    /// <summary>
    /// 室別入力ページのコンテンツ　計算条件
    /// </summary>
    public partial class CalcCondition
    {
        /// <summary>ブラインドグリッドの列</summary>
        private enum BlindColItem
        {
            /// <summary>9時の開閉条件</summary>
            At9 = 0,
            /// <summary>9時以外の開閉条件</summary>
            At9以外 = 1,
            /// <summary>開いている上限の日射熱取得量[W/m²]</summary>
            日射熱取得量 = 2
        }

        /// <summary>補正条件</summary>
        private enum CeilingTempColItem
        {
            /// <summary>条件</summary>
            条件 = 0,
            /// <summary>係数</summary>
            係数 = 1
        }

        /// <summary>最大負荷タイプ</summary>
        private enum MinusTypeColItem
        {
            /// <summary>冷房負荷[W/m²]</summary>
            冷房負荷 = 0,
            /// <summary>暖房負荷[W/m²]</summary>
            暖房負荷 = 1
        }

        /// <summary>空調負荷区分</summary>
        private enum AirconCalcTypeColItem
        {
            /// <summary>空調負荷区分</summary>
            空調負荷区分 = 0,
        }

        /// <summary>
        /// 冬期内負荷
        /// </summary>
        private enum WinterInnerHeatColItem
        {
            /// <summary>計算</summary>
            計算 = 0,
            /// <summary>照明負荷率</summary>
            照明負荷率 = 1,
            /// <summary>人体負荷率</summary>
            人体負荷率 = 2,
            /// <summary>機器負荷率</summary>
            機器負荷率 = 3,
            /// <summary>その他負荷率</summary>
            その他負荷率 = 4,
        }

        /// <summary>Logger</summary>
        ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);
        /// <summary>デフォルトコンストラクタ</summary>
        public CalcCondition() : this(null)
        {
            // Visual Studio デザイナー用
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // Only in the designer does this constructor load the XAML; at run time it neither
                // calls InitializeComponent nor Init.
                this.InitializeComponent();
                Init();
            }
        }

        /// <summary>コンストラクタ</summary>
        /// <param name="appWindowManager"></param>
        public CalcCondition(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }

        #region Override method

        /// <summary>
        /// Order matters: base.Init runs first, then the header and read-only setup for every grid,
        /// and only then the value converters that index grid Columns by the enums above.
        /// </summary>
        public override void Init()
        {
            // Visual Studio デザイナー用
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // Returning here skips logging, base.Init and all grid setup, so in the designer
                // the grids keep only what the XAML declares.
                return;
            }

            this.logger.Info(LogUtility.GetStartLog());

            base.Init();

            // Each builder creates its own C1FlexGridEx around one grid and registers that grid's
            // read-only rule.
            makeHeaderAirconCalcType();
            makeHeaderCeilingTemp();
            makeHeaderSHLoad();
            makeHeaderDirectionCoef();
            makeHeaderBlind();
            makeHeaderWinterInnerHeat();
            makeHeaderLoadValueMinus();

            // Each converter table from Room is wrapped in a new ColumnValueConverter per column,
            // so grids with two columns of the same kind get two wrappers around one table.
            var converterAirconCalcType = Room.GetValueConverterAirconCalcType();
            this.c1grdAirconCalcType.Columns[(int)AirconCalcTypeColItem.空調負荷区分].ValueConverter = new ColumnValueConverter(converterAirconCalcType);

            // The value chosen in this condition column also decides whether the Kc column is
            // editable, see makeHeaderCeilingTemp.
            var converterCorrrctionContition = Room.GetValueConverterCorrectionConditionType();
            this.c1grdCeilingTemp.Columns[(int)CeilingTempColItem.条件].ValueConverter = new ColumnValueConverter(converterCorrrctionContition);

            // Both opening-condition columns share one converter table, and their values decide
            // whether the solar heat gain column (index 2) can be edited.
            var converterBlindOpenType = Room.GetValueConverterBlindOpenType();
            this.c1grdBlind.Columns[(int)BlindColItem.At9].ValueConverter = new ColumnValueConverter(converterBlindOpenType);
            this.c1grdBlind.Columns[(int)BlindColItem.At9以外].ValueConverter = new ColumnValueConverter(converterBlindOpenType);

            // Only the calculation column gets a converter; the four rate columns show their
            // values without one.
            var converterCalcType = Room.GetValueConverterCalcType();
            this.c1grdWinterInnerHeat.Columns[(int)WinterInnerHeatColItem.計算].ValueConverter = new ColumnValueConverter(converterCalcType);

            // Cooling and heating columns both use the same load-value-minus converter table.
            var converterMinusType = Room.GetValueConverterLoadValueMinusType();
            this.c1grdLoadValueMinus.Columns[(int)MinusTypeColItem.冷房負荷].ValueConverter = new ColumnValueConverter(converterMinusType);
            this.c1grdLoadValueMinus.Columns[(int)MinusTypeColItem.暖房負荷].ValueConverter = new ColumnValueConverter(converterMinusType);
            this.logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>
        /// Adds nothing to the base behaviour; it is kept only to forward the binder.
        /// </summary>
        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }

        #endregion // End of Override method

        /// <summary>
        /// 空調負荷項目グリッド showTitle
        /// </summary>
        private void makeHeaderAirconCalcType()
        {
            var grid = this.c1grdAirconCalcType;
            var gridColHeader = grid.ColumnHeaders;
            int row = 0;
            int col = 0;
            // Setting Height to the current ActualHeight fixes the header row at its rendered
            // size; other builders scale it by 1.5 or 2.0 for headers with line breaks.
            gridColHeader.Rows[row].Height = gridColHeader.Rows[row].ActualHeight;
            // col++ moves to the next column after each write, so the header order follows
            // AirconCalcTypeColItem.
            gridColHeader[row, col++] = "空調負荷区分";

            var gridRowHeader = grid.RowHeaders;
            // Clearing and adding one Column leaves exactly one row-header column, 91 pixel units
            // wide and centered; every builder repeats this same block.
            gridRowHeader.Columns.Clear();
            gridRowHeader.Columns.Add(new Column());
            gridRowHeader.Columns[0].Width = new GridLength(91d);
            gridRowHeader.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            var c1flexgridex = new C1FlexGridEx(grid);
            // The callback gets the grid row and column and reads that row's RoomDc; a row whose
            // Name is null or empty, such as a blank row, is locked in every column.
            c1flexgridex.IsReadOnlyCell = ((row, col) =>
            {
                RoomDc r = grid.Rows[row].DataItem as RoomDc;
                if (string.IsNullOrEmpty(r.Name))
                {
                    return true;
                }
                return false;
            });
            // As in every builder, IsReadOnlyCell is assigned before Initialize is called.
            c1flexgridex.Initialize();
        }

        /// <summary>
        /// 補正係数グリッド showTitle
        /// </summary>
        private void makeHeaderCeilingTemp()
        {
            var grid = this.c1grdCeilingTemp;
            var gridColHeader = grid.ColumnHeaders;
            int row = 0;
            int col = 0;
            // 1.5 times the height leaves room for the two-line "補正係数 / Kc" header.
            gridColHeader.Rows[row].Height = gridColHeader.Rows[row].ActualHeight * 1.5;
            gridColHeader[row, col++] = "補正条件";
            gridColHeader[row, col++] = "補正係数" + Environment.NewLine + "Kc";

            var gridRowHeader = grid.RowHeaders;
            gridRowHeader.Columns.Clear();
            gridRowHeader.Columns.Add(new Column());
            gridRowHeader.Columns[0].Width = new GridLength(91d);
            gridRowHeader.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            var c1flexgridex = new C1FlexGridEx(grid);
            c1flexgridex.IsReadOnlyCell = ((row, col) =>
            {
                RoomDc r = grid.Rows[row].DataItem as RoomDc;
                if (string.IsNullOrEmpty(r.Name))
                {
                    return true;
                }
                // Kc is editable only when the row's condition is TypeInput; for example, any
                // other condition locks Kc while the condition column itself stays editable.
                if (col == (int)CeilingTempColItem.係数)
                {
                    if (r.CeilingTempCorrectionCondition == CeilingTempCorrectionConditionType.TypeInput)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                return false;
            });
            c1flexgridex.Initialize();
        }
        private void makeHeaderSHLoad()
        {
            var grid = this.c1grdSHLoad;
            var gridColHeader = grid.ColumnHeaders;
            // A second header row is added, so row 0 repeats the group label across its columns
            // (three cooling, two heating) and row 1 names each coefficient.
            gridColHeader.Rows.Add(new Row());
            int row = 0;
            int col = 0;
            gridColHeader.Rows[row].Height = gridColHeader.Rows[row].ActualHeight;
            gridColHeader[row, col++] = "冷房負荷";
            gridColHeader[row, col++] = "冷房負荷";
            gridColHeader[row, col++] = "冷房負荷";
            gridColHeader[row, col++] = "暖房負荷";
            gridColHeader[row, col++] = "暖房負荷";
            row = 1; col = 0;
            // The second header row is made 1.5 times taller because several of its labels span
            // two lines.
            gridColHeader.Rows[row].Height = gridColHeader.Rows[row].ActualHeight * 1.5;
            gridColHeader[row, col++] = "余裕係数";
            gridColHeader[row, col++] = "間欠運転" + Environment.NewLine + "係数";
            gridColHeader[row, col++] = "送風機負荷" + Environment.NewLine + "係数";
            gridColHeader[row, col++] = "余裕係数";
            gridColHeader[row, col++] = "間欠運転" + Environment.NewLine + "係数";

            var gridRowHeader = grid.RowHeaders;
            gridRowHeader.Columns.Clear();
            gridRowHeader.Columns.Add(new Column());
            gridRowHeader.Columns[0].Width = new GridLength(91d);
            gridRowHeader.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            var c1flexgridex = new C1FlexGridEx(grid);
            c1flexgridex.IsReadOnlyCell = ((row, col) =>
            {
                RoomDc r = grid.Rows[row].DataItem as RoomDc;
                if (string.IsNullOrEmpty(r.Name))
                {
                    return true;
                }
                return false;
            });
            c1flexgridex.Initialize();
        }
        private void makeHeaderDirectionCoef()
        {
            var grid = this.c1grdDirectionCoef;
            var gridColHeader = grid.ColumnHeaders;
            int row = 0;
            int col = 0;
            // One header is written per DirectionTypes value, in Enum.GetValues order (ascending
            // underlying value), so the grid needs at least as many columns as the enum has
            // members.
            foreach (var type in Enum.GetValues(typeof(Belnedex.CommonEntity.Building.DirectionTypes)))
            {
                gridColHeader[row, col++] = Constant.DirectionTypeName((Belnedex.CommonEntity.Building.DirectionTypes)type);
            }
            // Here the height is fixed after the labels are written, unlike the other builders; it
            // still takes the current ActualHeight.
            gridColHeader.Rows[row].Height = gridColHeader.Rows[row].ActualHeight;

            var gridRowHeader = grid.RowHeaders;
            gridRowHeader.Columns.Clear();
            gridRowHeader.Columns.Add(new Column());
            gridRowHeader.Columns[0].Width = new GridLength(91d);
            gridRowHeader.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            var c1flexgridex = new C1FlexGridEx(grid);
            c1flexgridex.IsReadOnlyCell = ((row, col) =>
            {
                RoomDc r = grid.Rows[row].DataItem as RoomDc;
                if (string.IsNullOrEmpty(r.Name))
                {
                    return true;
                }
                return false;
            });
            c1flexgridex.Initialize();
        }
        private void makeHeaderBlind()
        {
            var grid = this.c1grdBlind;
            var gridColHeader = grid.ColumnHeaders;
            int row = 0;
            int col = 0;
            // Doubled height because the third header spans three lines.
            gridColHeader.Rows[row].Height = gridColHeader.Rows[row].ActualHeight * 2.0;
            gridColHeader[row, col++] = "9時の" + Environment.NewLine + "開閉条件";
            gridColHeader[row, col++] = "12時、14時、16時の" + Environment.NewLine + "開閉条件";
            gridColHeader[row, col++] = "開いている上限" + Environment.NewLine + "の日射熱取得量" + Environment.NewLine + "[W/m²] (注)";

            var gridRowHeader = grid.RowHeaders;
            gridRowHeader.Columns.Clear();
            gridRowHeader.Columns.Add(new Column());
            gridRowHeader.Columns[0].Width = new GridLength(91d);
            gridRowHeader.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            var c1flexgridex = new C1FlexGridEx(grid);
            // Only this builder adds a row-header binding, the name "Hedder" as written; the
            // others leave RowHeaderBinding untouched.
            c1flexgridex.RowHeaderBinding.Add("Hedder");
            c1flexgridex.IsReadOnlyCell = ((row, col) =>
            {
                RoomDc r = grid.Rows[row].DataItem as RoomDc;
                if (string.IsNullOrEmpty(r.Name))
                {
                    return true;
                }
                // Column 2 is BlindColItem.日射熱取得量. It is editable when either opening condition is
                // TypeOpene; for example, 9 o'clock closed and the other times open leaves it
                // editable, while neither being TypeOpene locks it.
                if (col == 2)
                {
                    if (r.BlindAt9OpenCloseType == BlindOpenType.TypeOpene || r.BlindOtherAt9OpenCloseType == BlindOpenType.TypeOpene)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                return false;
            });
            c1flexgridex.Initialize();
        }
        /// <summary>
        /// 冬期内負荷グリッド showTitle
        /// </summary>
        private void makeHeaderWinterInnerHeat()
        {
            var grid = this.c1grdWinterInnerHeat;
            var gridColHeader = grid.ColumnHeaders;
            // Two header rows: row 0 repeats the first three labels and writes "その他の内部発熱負荷率" over
            // columns 3 and 4, and row 1 splits those into equipment and other.
            gridColHeader.Rows.Add(new Row());
            int row = 0;
            int col = 0;
            gridColHeader.Rows[row].Height = gridColHeader.Rows[row].ActualHeight;
            gridColHeader[row, col++] = "計算";
            gridColHeader[row, col++] = "照明負荷率" + Environment.NewLine + "[％]";
            gridColHeader[row, col++] = "人体負荷率" + Environment.NewLine + "[％]";
            gridColHeader[row, col++] = "その他の内部発熱負荷率";
            gridColHeader[row, col++] = "その他の内部発熱負荷率";
            row = 1; col = 0;
            gridColHeader.Rows[row].Height = gridColHeader.Rows[row].ActualHeight;
            gridColHeader[row, col++] = "計算";
            gridColHeader[row, col++] = "照明負荷率" + Environment.NewLine + "[％]";
            gridColHeader[row, col++] = "人体負荷率" + Environment.NewLine + "[％]";
            gridColHeader[row, col++] = "機器[％]";
            gridColHeader[row, col++] = "その他[％]";

            var gridRowHeader = grid.RowHeaders;
            gridRowHeader.Columns.Clear();
            gridRowHeader.Columns.Add(new Column());
            gridRowHeader.Columns[0].Width = new GridLength(91d);
            gridRowHeader.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            var c1flexgridex = new C1FlexGridEx(grid);
            c1flexgridex.IsReadOnlyCell = ((row, col) =>
            {
                RoomDc r = grid.Rows[row].DataItem as RoomDc;
                if (string.IsNullOrEmpty(r.Name))
                {
                    return true;
                }
                // Columns 1 to 4, the lighting, people, equipment and other rates, are locked when
                // WinterInnerIsCalc is false; column 0 stays editable. For example, col 3 on a row
                // with WinterInnerIsCalc false returns true.
                if (((int)WinterInnerHeatColItem.照明負荷率 <= col && col <= (int)WinterInnerHeatColItem.その他負荷率)
                    && r.WinterInnerIsCalc == false)
                {
                    return true;
                }
                return false;
            });
            c1flexgridex.Initialize();
        }
        private void makeHeaderLoadValueMinus()
        {
            // Two columns, cooling and heating, matching MinusTypeColItem; both receive the same
            // converter in Init, and only rows with an empty Name are locked.
            var grid = this.c1grdLoadValueMinus;
            var gridColHeader = grid.ColumnHeaders;
            int row = 0;
            int col = 0;
            gridColHeader.Rows[row].Height = gridColHeader.Rows[row].ActualHeight;
            gridColHeader[row, col++] = "冷房負荷";
            gridColHeader[row, col++] = "暖房負荷";

            var gridRowHeader = grid.RowHeaders;
            gridRowHeader.Columns.Clear();
            gridRowHeader.Columns.Add(new Column());
            gridRowHeader.Columns[0].Width = new GridLength(91d);
            gridRowHeader.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            var c1flexgridex = new C1FlexGridEx(grid);
            c1flexgridex.IsReadOnlyCell = ((row, col) =>
            {
                RoomDc r = grid.Rows[row].DataItem as RoomDc;
                if (string.IsNullOrEmpty(r.Name))
                {
                    return true;
                }
                return false;
            });
            c1flexgridex.Initialize();
        }
    }
}
