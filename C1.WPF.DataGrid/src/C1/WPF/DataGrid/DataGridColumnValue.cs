using System;
using System.Collections.Generic;
using System.Windows;

namespace C1.WPF.DataGrid {
  /// <summary>
  /// Class representing a combination of data grid column and the value for a specific item.
  /// </summary>
  public class DataGridColumnValue<T> {
    /// <summary>
    /// Initializes a new instance of the <see cref="DataGridColumnValue"/> class.
    /// </summary>
    /// <param name="column">Column.</param>
    /// <param name="value">Value.</param>
    public DataGridColumnValue(DataGridColumn column, T value) {
      Column = column;
      Value = value;
    }

    internal DataGridColumnValue(KeyValuePair<DataGridColumn, T> pair) {
      Column = pair.Key;
      Value = pair.Value;
    }

    /// <summary>
    /// Gets the column.
    /// </summary>
    /// <value>The column.</value>
    public DataGridColumn Column {
      get;
      internal set;
    }

    /// <summary>
    /// Gets the value.
    /// </summary>
    /// <value>The value.</value>
    public T Value {
      get;
      internal set;
    }

    /// <summary>
    /// Determines whether the specified <see cref="System.Object"/> is equal to the current <see cref="DataGridColumnValue"/>.
    /// </summary>
    /// <param name="obj">The <see cref="System.Object"/> to compare with the current <see cref="DataGridColumnValue"/>.</param>
    /// <returns><c>true</c> if the specified <see cref="System.Object"/> is equal to the current
    /// <see cref="DataGridColumnValue"/>; otherwise, <c>false</c>.</returns>
    public override bool Equals(object obj) {
      // A null Value equals only another instance with the same column and a null value,
      // consistent with GetHashCode.
      if (Value == null) {
        var other = obj as DataGridColumnValue<T>;
        return other != null && Column.Equals(other.Column) && other.Value == null;
      }
      // Requires the same generic T; a value of another type argument never matches.
      if (obj is DataGridColumnValue<T> && Column.Equals(((DataGridColumnValue<T>)obj).Column)) {
        return Value.Equals(((DataGridColumnValue<T>)obj).Value);
      }
      return false;
    }

    /// <summary>
    /// Serves as a hash function for a <see cref="DataGridColumnValue"/> object.
    /// </summary>
    /// <returns>
    /// A hash code for this instance that is suitable for use in hashing algorithms and data structures like a hash table.
    /// </returns>
    /// <filterpriority>2</filterpriority>
    public override int GetHashCode() {
      // XOR of the two hashes; a null value contributes 0.
      return Column.GetHashCode() ^ (Value == null ? 0 : Value.GetHashCode());
    }
  }
}
