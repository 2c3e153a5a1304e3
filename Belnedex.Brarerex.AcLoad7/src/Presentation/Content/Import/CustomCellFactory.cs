/*
 * Builds cell content for a C1 FlexGrid whose rows are bound to TextDataImport.Room records, each
 * holding one string per column in Values. In row 0, each column gets a ComboBox listing every
 * ImportRoomCols value. Choosing a value writes its display text into room.Values[col] and into
 * the grid cell, resizes that column, and calls OnHeaderComboChanged. Opening a drop-down rescans
 * the same room's other columns through BuildUsedSetFromRow and disables values already claimed,
 * except なし and the current choice. Other rows get a plain TextBlock and a row-header label that
 * counts header rows up to HeaderCount and then numbers data rows from 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.WPF.FlexGrid;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Presentation.ValueConverter;
using Tuple = System.Tuple;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.Import
{
    public class CustomCellFactory : C1.WPF.FlexGrid.CellFactory
    {
        /// <summary>
        /// Last row index treated as a header row; for example, with 2, rows 1 and 2 are labelled
        /// as headers, row 3 is labelled 1, and row 2 carries the black separator line.
        /// </summary>
        public int HeaderCount { get; set; }

        /// <summary>
        /// Receives the row, the column and the chosen ImportRoomCols value, boxed as object, after
        /// a header combo selection changes.
        /// </summary>
        public Action<int, int, object> OnHeaderComboChanged { get; set; }

        public override void CreateCellContent(C1.WPF.FlexGrid.C1FlexGrid grid, System.Windows.Controls.Border bdr, C1.WPF.FlexGrid.CellRange rng)
        {
            // A row with no Room bound to it gets no content, so the cell stays empty.
            var room = grid.Rows[rng.Row].DataItem as TextDataImport.Room;
            if (room == null)
            {
                return;
            }
            // データ取込対象室RoomがValuesを持っている前提
            if (room.Values == null || room.Values.Count < rng.Column + 1)
            {
                // A column with no matching entry leaves the cell empty; for example, column 5 is
                // skipped when Values holds 5 items.
                return;
            }

            // =========================
            // ヘッダー行（行0）→ ComboBox化
            // =========================
            if (rng.Row == 0)
            {
                // 左ヘッダー
                grid.RowHeaders[rng.Row, 0] = "STABRO項目";

                // 1) 行0は「プルダウンのみ」＝全項目を IsUsed=false の候補リストで生成
                var options = Enum.GetValues(typeof(Belnedex.Brarerex.AcLoad7.Model.ImportRoomCols))
                                  .Cast<Belnedex.Brarerex.AcLoad7.Model.ImportRoomCols>()
                                  .Select(e => new ComboOption { Value = e, Display = EnumHelper.GetDisplayName(e) })
                                  .ToList();

                // 2) ComboBox を構成（DisplayMemberPath は使わず、ItemTemplate を使用）
                var combo = new System.Windows.Controls.ComboBox
                {
                    ItemsSource = options,
                    SelectedValuePath = nameof(ComboOption.Value),
                    Tag = Tuple.Create(rng.Row, rng.Column), // 呼出し引数を保持
                };

                // 3) 初期選択：room.Values[col] の文字列（enum名 or Description）を列挙型へ
                if (EnumHelper.TryParseImportRoomCols(room.Values[rng.Column], out var initEnum))
                    combo.SelectedValue = initEnum;
                else
                    combo.SelectedValue = Belnedex.Brarerex.AcLoad7.Model.ImportRoomCols.なし;

                // 4) ドロップダウンを開く直前に「他列使用中」フラグを再計算（この行のみ）
                combo.DropDownOpened += (s, e) =>
                {
                    // Tag holds the (row, column) pair stored when the combo was built.
                    var t = (Tuple<int, int>)combo.Tag;
                    int row0 = t.Item1, col0 = t.Item2; // row0=0固定だが念のため保持

                    // この行（主に行0）の他列で使われている項目を収集
                    var used = BuildUsedSetFromRow(room, excludeColumn: col0);

                    // 現在選択（= このセルの値）は解除対象から除外（自分の表示は維持）
                    var current = combo.SelectedValue;

                    // 候補に IsUsed を反映
                    foreach (var o in options)
                    {
                        // A value is marked used only when another column holds it and it is
                        // neither なし nor this combo's current value; for example, if column 2
                        // holds A and this combo shows B, A is marked and B is not.
                        var isUsed = !Equals(o.Value, Belnedex.Brarerex.AcLoad7.Model.ImportRoomCols.なし)
                                && !Equals(o.Value, current)
                                && used.Contains(o.Value);

                        if (o.IsUsed != isUsed)
                        {
                            o.IsUsed = isUsed;
                        }
                    }

                    // ItemContainer は開いた後に生成されるので、改めてアイテム状態を更新
                    combo.Dispatcher.BeginInvoke(new Action(() =>
                                                 {
                                                     for (int i = 0; i < combo.Items.Count; i++)
                                                     {
                                                         // Containers that have not been generated come back
                                                         // null and are skipped, so those items keep their
                                                         // previous enabled state.
                                                         var container = combo.ItemContainerGenerator.ContainerFromIndex(i) as System.Windows.Controls.ComboBoxItem;
                                                         if (container == null)
                                                         {
                                                             continue;
                                                         }

                                                         var opt = container.Content as ComboOption;
                                                         if (opt == null)
                                                         {
                                                             continue;
                                                         }

                                                         // 使用中なら無効化（= 選択ロック）
                                                         var locked = opt.IsUsed;
                                                         if (Equals(opt.Value, current)                                     // 自分の現在値は解除
                                                             || Equals(opt.Value, Belnedex.Brarerex.AcLoad7.Model.ImportRoomCols.なし)) // 「項目なし」は常に可
                                                             locked = false;

                                                         // A disabled container cannot be picked, which stops
                                                         // one value from being chosen for two columns.
                                                         container.IsEnabled = !locked;
                                                         // The tooltip follows IsUsed alone, so the current
                                                         // value can still show it while staying selectable.
                                                         container.ToolTip = opt.IsUsed ? "他の列で使用中" : null;
                                                     }
                                                 }));
                };

                // 5) 選択変更時：room.Values[col] を直接上書き（表示名の文字列で保存）
                combo.SelectionChanged += (s, e) =>
                {
                    var t = (Tuple<int, int>)combo.Tag;
                    int row0 = t.Item1, col0 = t.Item2; // 0行目
                    var selected = combo.SelectedItem as ComboOption;
                    // With nothing selected, an empty string is written to both Values and the
                    // grid.
                    string text = selected != null ? selected.ToString() : string.Empty;

                    // The used set is rebuilt from room.Values each time any drop-down opens, so
                    // this write is what lets other columns see the new choice.
                    room.Values[col0] = text;

                    // Grid側のヘッダー表示も更新
                    grid[row0, col0] = text; // grid への代入が UI へ反映
                    // Resizes only this column, with no extra space added.
                    grid.AutoSizeColumns(col0, col0, 0); // 文字長に合わせて列幅を調整

                    // 親へ通知
                    var code = combo.SelectedValue ?? ImportRoomCols.なし;
                    // When nothing is selected, なし is reported; without a handler, no notification
                    // is sent.
                    if (OnHeaderComboChanged != null)
                        OnHeaderComboChanged(row0, col0, code);
                };

                // 6) ItemTemplate（ドロップダウン側の表示デザイン）
                //    例: 未使用は黒、使用中はグレー＋「✓」を前に表示
                var panelFactory = new System.Windows.FrameworkElementFactory(typeof(System.Windows.Controls.StackPanel));
                // Each drop-down item renders as a horizontal row: a check mark, then the display
                // text.
                panelFactory.SetValue(System.Windows.Controls.StackPanel.OrientationProperty, System.Windows.Controls.Orientation.Horizontal);

                // 「✓」マーク（IsUsed=true の時だけ表示）
                var checkFactory = new System.Windows.FrameworkElementFactory(typeof(System.Windows.Controls.TextBlock));
                checkFactory.SetValue(System.Windows.FrameworkElement.MarginProperty, new System.Windows.Thickness(0, 0, 6, 0));
                checkFactory.SetValue(System.Windows.Controls.TextBlock.FontFamilyProperty, new System.Windows.Media.FontFamily("Segoe UI Symbol"));
                checkFactory.SetValue(System.Windows.Controls.TextBlock.TextProperty, "✓");



                var markBinding = new System.Windows.Data.Binding(nameof(ComboOption.IsUsed))
                {
                    Converter = new BoolToVisibilityConverter(),
                };
                // The check mark's visibility is bound to IsUsed, so it shows only for used
                // options.
                checkFactory.SetBinding(System.Windows.UIElement.VisibilityProperty, markBinding);

                // 表示名
                var textFactory = new System.Windows.FrameworkElementFactory(typeof(System.Windows.Controls.TextBlock));
                textFactory.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding(nameof(ComboOption.Display)));
                // BooleanToBrushConverter receives the "Gray:Black" pair and picks the text colour
                // from IsUsed.
                var isUsedBinding = new System.Windows.Data.Binding(nameof(ComboOption.IsUsed))
                {
                    Converter = new BooleanToBrushConverter(),
                    ConverterParameter = "Gray:Black"
                };
                textFactory.SetBinding(System.Windows.Controls.TextBlock.ForegroundProperty, isUsedBinding);


                panelFactory.AppendChild(checkFactory);
                panelFactory.AppendChild(textFactory);

                // The template is assigned to the combo; the combo itself sets no
                // DisplayMemberPath.
                combo.ItemTemplate = new System.Windows.DataTemplate { VisualTree = panelFactory };

                // 7) ComboBox をセルに配置して終了
                bdr.Child = combo;
                // The header combo cell gets only a black bottom rule.
                bdr.BorderBrush = System.Windows.Media.Brushes.Black;
                bdr.BorderThickness = new System.Windows.Thickness(0, 0, 0, 1.0);
            }
            // =========================
            // 通常行 → 従来どおり TextBlock
            // =========================
            else
            {
                // Rows other than 0 show their stored string as plain, non-editable text.
                var tb = new System.Windows.Controls.TextBlock();
                tb.Text = room.Values.Count > rng.Column ? room.Values[rng.Column] : "";
                bdr.Child = tb;

                var rowLeftHeader = grid.RowHeaders;
                // Row 0 never reaches this branch, so row 1 is the first to be labelled; its label
                // is ヘッダー1.
                if (rng.Row <= HeaderCount)
                {
                    rowLeftHeader[rng.Row, 0] = string.Format("ヘッダー{0}", rng.Row + 0);
                }
                else
                {
                    rowLeftHeader[rng.Row, 0] = (rng.Row - HeaderCount).ToString();
                }
                // Only row HeaderCount gets a black bottom rule, which separates the header rows
                // from the data rows; every other cell gets a thin light-grey frame.
                if (rng.Row == HeaderCount)
                {
                    bdr.BorderBrush = System.Windows.Media.Brushes.Black;
                    bdr.BorderThickness = new System.Windows.Thickness(0, 0, 0, 1.0);
                }
                else
                {
                    bdr.BorderBrush = System.Windows.Media.Brushes.LightGray;
                    bdr.BorderThickness = new System.Windows.Thickness(0.5);
                }
            }
        }

        // ---- ヘルパー：この行(row=0)の他列で使われている ImportRoomCols の集合を作る ----
        private static System.Collections.Generic.HashSet<Belnedex.Brarerex.AcLoad7.Model.ImportRoomCols> BuildUsedSetFromRow(TextDataImport.Room roomRecord, int excludeColumn)
        {
            // Collects the values that every column except excludeColumn parses to, leaving out
            // なし; strings that do not parse add nothing, and duplicates collapse. For example,
            // columns 1 and 3 holding A's text and column 2 holding なし give {A} when column 0 is
            // excluded.
            var set = new System.Collections.Generic.HashSet<Belnedex.Brarerex.AcLoad7.Model.ImportRoomCols>();
            for (int c = 0; c < roomRecord.Values.Count; c++)
            {
                if (c == excludeColumn) continue;

                if (Belnedex.Brarerex.AcLoad7.Model.EnumHelper.TryParseImportRoomCols(roomRecord.Values[c], out var code))
                {
                    if (!Equals(code, Belnedex.Brarerex.AcLoad7.Model.ImportRoomCols.なし))  // 明示的に Equals
                        set.Add(code);
                }
            }

            return set;
        }
    }
}
