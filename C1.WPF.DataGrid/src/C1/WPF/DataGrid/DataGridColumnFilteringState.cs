/*
 * Contracts for column filters: a filter that is cleared, created or loaded from a filter state
 * and that raises FilterChanged, and an object exposing a settable filter state with
 * property-change notification.
 */
using C1.WPF.DataGrid.Data;
using System;
using System.ComponentModel;

namespace C1.WPF.DataGrid
{
	public interface IDataGridFilter
	{
        event EventHandler<PropertyChangedEventArgs<DataGridFilterState>> FilterChanged;
        void Clear();
        void Create();
        void Load(DataGridFilterState filterState);
    }

    public interface IDataGridFilterUnity: INotifyPropertyChanged
    {
        DataGridFilterState Filter { get; set; }
    }
}
