/*
 * A user control with a six-column FlexGrid. It shows the shading coefficient SC with the blind
 * open and closed, and the summer and winter heat transmission K, each K having a type column and
 * a value column. Two dependency properties, GlassNo and BlindDispType, drive the control:
 * changing either one rewrites header text and redraws the grid. The read-only rule built in
 * initGrid reads both properties every time a cell is checked. initGrid builds three header rows
 * and then runs both change handlers, so values set before the grid existed still take effect.
 */
using C1.WPF.FlexGrid;
using Belnedex.Brarerex.AcLoad7.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using AlriDex.Common.Logging;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// GlassValue.xaml の相互作用ロジック
    /// </summary>
    public partial class GlassValue : ContentUserControl
    {
        // DP
        public static readonly DependencyProperty GlassNoProperty =
            DependencyProperty.Register("GlassNo", typeof(string), typeof(GlassValue), new PropertyMetadata(null, new PropertyChangedCallback((DependencyObject s, DependencyPropertyChangedEventArgs e) => { (s as GlassValue)?.onGlassNoChanged(); })));
        /// <summary>
        /// Returns early until initGrid has built all three header rows, because the property
        /// callback can fire before that. For example, GlassNo "0" puts "－" in row 2 of both type
        /// columns, while "12", blank or null puts "種類".
        /// </summary>
        private void onGlassNoChanged()
        {
            C1FlexGrid grid = this.c1grdGlassType;
            if (grid == null || grid.ColumnHeaders.Rows.Count < 3) return;
            GridPanel gridHeader = grid.ColumnHeaders;
            gridHeader[2, (int)colItem.夏期_種類] = string.IsNullOrWhiteSpace(GlassNo) == false && GlassNo == "0" ? "－" : "種類";
            gridHeader[2, (int)colItem.冬期_種類] = string.IsNullOrWhiteSpace(GlassNo) == false && GlassNo == "0" ? "－" : "種類";
            grid.Invalidate();
        }
        /// <summary>
        /// This is the CLR wrapper over GlassNoProperty; setting it runs onGlassNoChanged only when
        /// the value actually changes.
        /// </summary>
        public string GlassNo
        {
            get
            {
                return (string)this.GetValue(GlassNoProperty);
            }
            set
            {
                this.SetValue(GlassNoProperty, value);
            }
        }

        // DP
        public static readonly DependencyProperty BlindDispTypeProperty =
            DependencyProperty.Register("BlindDispType", typeof(Nullable<int>), typeof(GlassValue), new PropertyMetadata(null, new PropertyChangedCallback((DependencyObject s, DependencyPropertyChangedEventArgs e) => { (s as GlassValue)?.onBlindDispTypeChanged(); })));
        private void onBlindDispTypeChanged()
        {
            C1FlexGrid grid = this.c1grdGlassType;
            if (grid == null || grid.ColumnHeaders.Rows.Count < 3) return;
            GridPanel gridHeader = grid.ColumnHeaders;
            string colHeaderSummer = "－", colHeaderWinter = "－";
            // A null BlindDispType leaves "－" in both SC columns. A value of 0 labels only the
            // open column as having no blind, and any other value labels both the open and closed
            // columns. Rows 1 and 2 receive the same text in each SC column.
            if (this.BlindDispType != null)
            {
                if (this.BlindDispType == 0)
                {
                    colHeaderSummer = $@"ブラインド{Environment.NewLine}なし";
                }
                else
                {
                    colHeaderSummer = $@"ブラインドを{Environment.NewLine}開いた状態";
                    colHeaderWinter = $@"ブラインドを{Environment.NewLine}閉じた状態";
                }
            }
            gridHeader[1, (int)colItem.ブラインド開SC] = colHeaderSummer;
            gridHeader[2, (int)colItem.ブラインド開SC] = colHeaderSummer;
            gridHeader[1, (int)colItem.ブラインド閉SC] = colHeaderWinter;
            gridHeader[2, (int)colItem.ブラインド閉SC] = colHeaderWinter;
            grid.Invalidate();
        }
        /// <summary>
        /// This is the CLR wrapper over BlindDispTypeProperty; a change of value triggers
        /// onBlindDispTypeChanged.
        /// </summary>
        public int? BlindDispType
        {
            get
            {
                return (int?)this.GetValue(BlindDispTypeProperty);
            }
            set
            {
                this.SetValue(BlindDispTypeProperty, value);
            }
        }
      
        /// <summary>
        /// GlassValue クラスのインスタンスを初期化します。
        /// </summary>
        public GlassValue() : this(null)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                this.InitializeComponent();
                this.Init();
            }
        }

        public GlassValue(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }

        public override void Init()
        {
            base.Init();
            initGrid();
        }

        /// <summary>
        /// Column indexes run 0 to 5: the two SC columns, then summer type and K, then winter type
        /// and K.
        /// </summary>
        private enum colItem { ブラインド開SC, ブラインド閉SC, 夏期_種類, 夏期_K, 冬期_種類, 冬期_K }

        /// <summary>
        /// グリッドの初期化を行います。
        /// </summary>
        private void initGrid()
        {
            C1FlexGrid grid = this.c1grdGlassType;
            GridPanel gridHeader = grid.ColumnHeaders;
            gridHeader.Rows.Clear();
            gridHeader.Rows.DefaultSize = grid.MaxRowHeight;
            gridHeader.Rows.Add(new Row());
            gridHeader.Rows[0].Height = gridHeader.Rows[0].ActualHeight;
            // Row 0 holds its group label in every column of that group, and row 1 holds the
            // season over type and value. onBlindDispTypeChanged fills the row 1 and row 2 text
            // for the SC columns.
            gridHeader[0, (int)colItem.ブラインド開SC] = "遮へい係数SC";
            gridHeader[0, (int)colItem.ブラインド閉SC] = "遮へい係数SC";
            gridHeader[0, (int)colItem.夏期_種類] = "熱通過率K";
            gridHeader[0, (int)colItem.夏期_K] = "熱通過率K";
            gridHeader[0, (int)colItem.冬期_種類] = "熱通過率K";
            gridHeader[0, (int)colItem.冬期_K] = "熱通過率K";
            gridHeader.Rows.Add(new Row());
            gridHeader.Rows[1].Height = gridHeader.Rows[1].ActualHeight;
            gridHeader[1, (int)colItem.夏期_種類] = "夏期";
            gridHeader[1, (int)colItem.夏期_K] = "夏期";
            gridHeader[1, (int)colItem.冬期_種類] = "冬期";
            gridHeader[1, (int)colItem.冬期_K] = "冬期";
            gridHeader.Rows.Add(new Row());
            gridHeader.Rows[2].Height = gridHeader.Rows[2].ActualHeight;
            gridHeader[2, (int)colItem.夏期_K] = "[W/(m²・K)]";
            gridHeader[2, (int)colItem.冬期_K] = "[W/(m²・K)]";
            // Both handlers run here because their guard skipped any earlier call made while fewer
            // than three header rows existed.
            this.onBlindDispTypeChanged();
            this.onGlassNoChanged();

            Dictionary<int, string> ExistTypeDictionary = new Dictionary<int, string>();
            // The type columns show BlindExistType names instead of integers, and summer and
            // winter share one map.
            foreach (BlindExistType item in Enum.GetValues(typeof(BlindExistType)))
            {
                ExistTypeDictionary[(int)item] = Enum.GetName(typeof(BlindExistType), item);
            }
            grid.Columns[(int)colItem.夏期_種類].ValueConverter = new ColumnValueConverter(ExistTypeDictionary);
            grid.Columns[(int)colItem.冬期_種類].ValueConverter = new ColumnValueConverter(ExistTypeDictionary);

            // グリッド機能追加
            Func<int, int, bool> isReadOnly = new Func<int, int, bool>((row, col) =>
            {
                // Checked per cell: a blank GlassNo makes every cell read-only. With GlassNo "0",
                // the type columns are read-only, the K and open SC columns stay editable, and
                // closed SC is read-only when BlindDispType is 0. With any other number, the SC
                // and K columns are read-only, and the type columns become read-only only when
                // BlindDispType is 0. A null BlindDispType never equals 0, so it locks nothing.
                if (string.IsNullOrWhiteSpace(GlassNo) == true)
                {
                    return true;
                }
                switch (col)
                {
                    case (int)colItem.ブラインド開SC:
                        if (GlassNo != "0")
                        {
                            return true;
                        }
                        break;
                    case (int)colItem.ブラインド閉SC:
                        if (GlassNo != "0")
                        {
                            return true;
                        }
                        if (this.BlindDispType == 0)
                        {
                            return true;
                        }
                        break;
                    case (int)colItem.夏期_種類:
                    case (int)colItem.冬期_種類:
                        if (GlassNo == "0")
                        {
                            return true;
                        }
                        if (this.BlindDispType == 0)
                        {
                            return true;
                        }
                        break;
                    case (int)colItem.夏期_K:
                    case (int)colItem.冬期_K:
                        if (GlassNo != "0")
                        {
                            return true;
                        }
                        break;
                }
                return false;
            });
            C1FlexGridEx gridEx = new C1FlexGridEx(grid)
            {
                IsReadOnlyCell = isReadOnly
            };
            gridEx.Initialize();
            // Merging is switched off after Initialize for header row 2 and for the two type
            // header columns.
            gridHeader.Rows[2].AllowMerging = false;
            gridHeader.Columns[(int)colItem.夏期_種類].AllowMerging = false;
            gridHeader.Columns[(int)colItem.冬期_種類].AllowMerging = false;
        }

        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }
    }
}
