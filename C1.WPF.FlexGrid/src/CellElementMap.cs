/*
 * Names a dictionary type that holds one FrameworkElement for each CellRange key.
 */
using System.Collections.Generic;

internal class CellElementMap : Dictionary<C1.WPF.FlexGrid.CellRange, System.Windows.FrameworkElement>
{
}
