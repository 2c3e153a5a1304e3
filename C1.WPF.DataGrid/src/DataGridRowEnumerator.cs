/*
 * Walks a DataGridRowCollection by position: MoveNext advances an index and reports whether it is
 * still below Count, and Current reads the row at that index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using C1.WPF.DataGrid;

internal class DataGridRowEnumerator : IEnumerator<DataGridRow>, IDisposable, IEnumerator
{
    private int _index;
    private DataGridRowCollection _rows;

    internal DataGridRowEnumerator(DataGridRowCollection rows)
    {
        _rows = rows;
        // Starting at -1 puts the enumerator before the first row, so the first MoveNext lands on
        // index 0.
        _index = -1;
    }

    public DataGridRow Current
    {
        get { return _rows[_index]; }
    }

    public void Dispose()
    {
    }

    object IEnumerator.Current
    {
        get { return _rows[_index]; }
    }

    public bool MoveNext()
    {
        _index++;
        return _index < _rows.Count;
    }

    public void Reset()
    {
        _index = -1;
    }
}
