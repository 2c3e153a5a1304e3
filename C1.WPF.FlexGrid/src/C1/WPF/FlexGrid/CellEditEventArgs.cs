using System;
using System.ComponentModel;
using System.Windows;

namespace C1.WPF.FlexGrid;

/// <summary>
/// Provides data for cell edit events such as <see cref="E:C1.WPF.FlexGrid.C1FlexGrid.CellEditStarting" />
/// and <see cref="E:C1.WPF.FlexGrid.C1FlexGrid.CellEditEnded" />.
/// </summary>
public class CellEditEventArgs : CellRangeEventArgs
{
	/// <summary>
	/// Gets the editor for the edited cell.
	/// </summary>
	public FrameworkElement Editor { get; internal set; }

	/// <summary>
	/// Gets a value indicating whether changes to the cell editor should be rolled back.
	/// </summary>
	/// <remarks>
	/// This event should be canceled if <see cref="P:C1.WPF.FlexGrid.CellEditEventArgs.CancelEdits" /> is true.
	/// </remarks>
	public bool CancelEdits { get; }

	/// <summary>
	/// Initializes a new instance of the <see cref="T:C1.WPF.FlexGrid.CellEditEventArgs" /> class.
	/// </summary>
	/// <param name="panel">Contains the edited cell.</param>
	/// <param name="rng">Range of edited cell.</param>
	/// <param name="editor">Editing control.</param>
	/// <param name="cancelEdits">Whether changes should be rolled back.</param>
	public CellEditEventArgs(GridPanel panel, CellRange rng, FrameworkElement editor, bool cancelEdits)
		: base(panel, rng)
	{
		// Editor has an internal setter, so the grid may replace it after construction.
		Editor = editor;
		// When true the handler should cancel the event so the edit is rolled back.
		CancelEdits = cancelEdits;
	}
}
