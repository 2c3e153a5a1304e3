/*
 * Three interfaces let a collection view carry the grid's filter, grouping and sort settings as
 * per-column value arrays that are read or replaced as a whole.
 */
namespace C1.WPF.DataGrid.Data
{
	public interface ICollectionViewFilterExtension
	{
        DataGridColumnValue<DataGridFilterState>[] C1FilterDescriptions { get; set; }
    }

    public interface ICollectionViewGroupExtension
    {
        DataGridColumnValue<DataGridSortDirection>[] C1GroupDescriptions { get; set; }
    }

    public interface ICollectionViewSortExtension
    {
        DataGridColumnValue<DataGridSortDirection>[] C1SortDescriptions { get; set; }
    }
}
