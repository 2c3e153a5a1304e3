using System.ComponentModel;
using System.Reflection;

namespace C1.WPF.FlexGrid;

/// <summary>
/// Provides data for the <see cref="E:C1.WPF.FlexGrid.C1FlexGrid.AutoGeneratingColumn" /> event.
/// </summary>
public class AutoGeneratingColumnEventArgs : CancelEventArgs
{
	/// <summary>
	/// Gets the <see cref="T:System.Reflection.PropertyInfo" /> object that represents the property the column is generated from.
	/// </summary>
	public PropertyInfo Property { get; private set; }

	/// <summary>
	/// Gets or sets the <see cref="T:C1.WPF.FlexGrid.Column" /> being generated.
	/// </summary>
	public Column Column { get; set; }

	/// <summary>
	/// Initializes a new instance of the <see cref="T:C1.WPF.FlexGrid.AutoGeneratingColumnEventArgs" /> class with the specified property and column.
	/// </summary>
	/// <param name="property">Information about the property the column represents.</param>
	/// <param name="column">Represents a data column in a <see cref="T:C1.WPF.FlexGrid.C1FlexGrid" /> control.</param>
	public AutoGeneratingColumnEventArgs(PropertyInfo property, Column column)
	{
		// Setting Column to another instance in a handler substitutes the generated column; Cancel
		// skips it.
		Property = property;
		Column = column;
	}
}
