using System;
using System.Reflection.Emit;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using C1.WPF;
using C1.WPF.DataGrid;
#pragma warning disable 1591

namespace C1.WPF.DataGrid
{
	public partial class C1DataGrid : System.Windows.Controls.Control
	{
		private EventHandler<DataGridEndingEditEventArgs> cancelingEditHandler;
		private EventHandler<DataGridEditingRowEventArgs> beginningRowEditHandler;
		private EventHandler<DataGridEditingRowEventArgs> committingRowEditHandler;
		private EventHandler<DataGridRowEventArgs> committedRowEditHandler;
		private EventHandler<DataGridEditingRowEventArgs> cancelingRowEditHandler;
		private EventHandler<DataGridRowEventArgs> canceledRowEditHandler;
		private EventHandler<DataGridSelectionChangedEventArgs> selectionChangedHandler;
		private EventHandler<DataGridSelectionChangedEventArgs> selectionChangedAfterHandler;
		private EventHandler<DataGridCellEventArgs> cellSelectedHandler;
		private EventHandler<DataGridSortChangingEventArgs> sortChangingHandler;
		private EventHandler<DataGridSortChangedEventArgs> sortChangedHandler;
		private EventHandler<DataGridFilterChangingEventArgs> filterChangingHandler;
		private EventHandler<DataGridFilterChangedEventArgs> filterChangedHandler;
		private EventHandler<DataGridGroupChangingEventArgs> groupChangingHandler;
		private EventHandler<DataGridGroupChangedEventArgs> groupChangedHandler;
		private EventHandler<DataGridBeginningNewRowEventArgs> beginningNewRowHandler;
		private EventHandler<DataGridEndingNewRowEventArgs> committingNewRowHandler;
		private EventHandler<DataGridRowEventArgs> committedNewRowHandler;
		private EventHandler<DataGridEndingNewRowEventArgs> cancelingNewRowHandler;

		// Events

		public event EventHandler<DataGridEndingEditEventArgs> CancelingEdit
		{
			add { cancelingEditHandler += value; }
			remove { cancelingEditHandler -= value; }
		}

		public event EventHandler<DataGridEditingRowEventArgs> BeginningRowEdit
		{
			add { beginningRowEditHandler += value; }
			remove { beginningRowEditHandler -= value; }
		}

		public event EventHandler<DataGridEditingRowEventArgs> CommittingRowEdit
		{
			add { committingRowEditHandler += value; }
			remove { committingRowEditHandler -= value; }
		}

		public event EventHandler<DataGridRowEventArgs> CommittedRowEdit
		{
			add { committedRowEditHandler += value; }
			remove { committedRowEditHandler -= value; }
		}

		public event EventHandler<DataGridEditingRowEventArgs> CancelingRowEdit
		{
			add { cancelingRowEditHandler += value; }
			remove { cancelingRowEditHandler -= value; }
		}

		public event EventHandler<DataGridRowEventArgs> CanceledRowEdit
		{
			add { canceledRowEditHandler += value; }
			remove { canceledRowEditHandler -= value; }
		}

		public event EventHandler<DataGridSelectionChangedEventArgs> SelectionChanged
		{
			add { selectionChangedHandler += value; }
			remove { selectionChangedHandler -= value; }
		}

		public event EventHandler<DataGridSelectionChangedEventArgs> SelectionChanging
		{
			add { selectionChangedAfterHandler += value; }
			remove { selectionChangedAfterHandler -= value; }
		}

		public event EventHandler<DataGridCellEventArgs> CurrentCellChanged
		{
			add { cellSelectedHandler += value; }
			remove { cellSelectedHandler -= value; }
		}

		public event EventHandler<DataGridSortChangingEventArgs> SortChanging
		{
			add { sortChangingHandler += value; }
			remove { sortChangingHandler -= value; }
		}

		public event EventHandler<DataGridSortChangedEventArgs> SortChanged
		{
			add { sortChangedHandler += value; }
			remove { sortChangedHandler -= value; }
		}

		public event EventHandler<DataGridFilterChangingEventArgs> FilterChanging
		{
			add { filterChangingHandler += value; }
			remove { filterChangingHandler -= value; }
		}

		public event EventHandler<DataGridFilterChangedEventArgs> FilterChanged
		{
			add { filterChangedHandler += value; }
			remove { filterChangedHandler -= value; }
		}

		public event EventHandler<DataGridGroupChangingEventArgs> GroupChanging
		{
			add { groupChangingHandler += value; }
			remove { groupChangingHandler -= value; }
		}

		public event EventHandler<DataGridGroupChangedEventArgs> GroupChanged
		{
			add { groupChangedHandler += value; }
			remove { groupChangedHandler -= value; }
		}

		public event EventHandler<DataGridBeginningNewRowEventArgs> BeginningNewRow
		{
			add { beginningNewRowHandler += value; }
			remove { beginningNewRowHandler -= value; }
		}

		public event EventHandler<DataGridEndingNewRowEventArgs> CommittingNewRow
		{
			add { committingNewRowHandler += value; }
			remove { committingNewRowHandler -= value; }
		}

		public event EventHandler<DataGridRowEventArgs> CommittedNewRow
		{
			add { committedNewRowHandler += value; }
			remove { committedNewRowHandler -= value; }
		}

		public event EventHandler<DataGridEndingNewRowEventArgs> CancelingNewRow
		{
			add { cancelingNewRowHandler += value; }
			remove { cancelingNewRowHandler -= value; }
		}
	}
}
