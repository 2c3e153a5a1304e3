/*
 * Sums the numeric cells of a C1FlexGrid selection. It walks the selection's bounding rectangle
 * row by row, keeps only the cells the grid reports as selected, and adds each value that parses
 * as a decimal under the invariant culture.
 */
using System;
using C1.WPF.FlexGrid;

namespace AlriDex.WPF.C1
{
    /// <summary>
    /// C1FlexGrid関連のユーティリティ
    /// </summary>
    public static class C1FlexGridUtility
    {
        /// <summary>
        /// 選択範囲のセルのうち、数値として読める値の合計を求める
        /// (数値でないセル・空のセルは除く。選択が無い場合は0)
        /// </summary>
        /// <param name="grid">対象グリッド</param>
        /// <returns>合計</returns>
        public static decimal TryGetSelectionSummary(this C1FlexGrid grid)
        {
            decimal sum = 0m;
            // A null grid or an invalid selection gives 0.
            if (grid == null) { return sum; }
            var selection = grid.Selection;
            if (!selection.IsValid) { return sum; }

            for (int row = selection.TopRow; row <= selection.BottomRow; row++)
            {
                for (int col = selection.LeftColumn; col <= selection.RightColumn; col++)
                {
                    // Cells inside the rectangle that the grid reports as unselected are skipped.
                    if (grid.GetSelectedState(new CellRange(row, col)) == SelectedState.None) { continue; }

                    var value = grid[row, col];
                    if (value == null) { continue; }
                    decimal d;
                    // The value becomes invariant text and is then parsed with NumberStyles.Any,
                    // so a double 12.5 gives "12.5" and adds 12.5, while non-numeric text fails
                    // the parse and is left out.
                    if (value is IConvertible && decimal.TryParse(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out d))
                    {
                        sum += d;
                    }
                }
            }
            return sum;
        }
    }
}
