/*
 * Per-row store of cell values keyed by column; SetValue stores a value, converting it first to
 * the column's data type for bound data cells, and reports whether anything changed.
 */
using System;
using System.Collections.Generic;
using C1.WPF.FlexGrid;

internal class RowValues : Dictionary<Column, object>
{
	private Row _row;
	public RowValues(Row row)
	{
		_row = row;
	}

	/// <summary>
	/// Returns false when the stored value is already equal, or when conversion fails, in which
	/// case nothing is stored. A null value, or a column whose DataType is null or object, is
	/// stored as given.
	/// </summary>
	public bool SetValue(Column c, object newValue)
	{
		object oldValue;
		if (TryGetValue(c, out oldValue) && Object.Equals(oldValue, newValue))
		{
			return false;
		}

		bool bToConvert = _row.OwnerCollection.PanelCellType == CellType.Cell
			&& c.OwnerCollection.PanelCellType == CellType.Cell;

		// if grid has an itemsource - row should have a dataItem
		if (_row.OwnerCollection.Grid.ItemsSource != null && _row.DataItem == null)
		{
			// A bound grid's row without a data item keeps values unconverted.
			bToConvert = false;
		}

		if (bToConvert && newValue != null)
		{
			Type type = c.DataType;
			if (type != null && type != typeof(object))
			{
				if (c.TryConvertValue(ref newValue))
				{
					this[c] = newValue;
					return true;
				}
				return false;
			}
		}

		this[c] = newValue;
		return true;
	}
}
