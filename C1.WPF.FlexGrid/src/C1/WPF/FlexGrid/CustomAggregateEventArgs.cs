using System;

namespace C1.WPF.FlexGrid;

/// <summary>
/// Provides data for the <see cref="E:C1.WPF.FlexGrid.C1FlexGrid.CustomAggregate" /> event.
/// </summary>
public class CustomAggregateEventArgs : CellRangeEventArgs
{
	/// <summary>
	/// Gets or sets the result of the custom aggregation operation.
	/// </summary>
	public decimal Result { get; set; }

	/// <summary>
	/// Initializes a new instance of the <see cref="T:C1.WPF.FlexGrid.CustomAggregateEventArgs" /> class.
	/// </summary>
	/// <param name="panel">Panel containing the cells to be aggregated.</param>
	/// <param name="rng">Range of cells to be calculated.</param>
	public CustomAggregateEventArgs(GridPanel panel, CellRange rng)
		: base(panel, rng)
	{
	}
}
