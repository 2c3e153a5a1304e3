/*
 * Tracks the grid's scroll state and converts between pixel offsets and row or column indices. Two
 * scale converters, ColumnWidthAggregator and RowHeightAggregator, map indices to offsets and
 * back, and their ValueChanged events are re-raised as ColumnsLayoutChanged and RowsLayoutChanged.
 * The anchor (a row and a column index, each with an offset and a direction) says where the scroll
 * area lays out from. The Set*Anchor methods change it and invalidate Host.asz, and ClampedAnchor
 * bounds it to the non-frozen range before the visible-range methods use it. GetColumnPosition and
 * GetRowPosition classify a coordinate into frozen, scrolling or empty zones as a
 * RelativeLocation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using C1.WPF.DataGrid;

internal class ScrollManager
{
	/// <summary>
	/// Both indices start at -1, which ClampedAnchor maps to the first non-frozen row and column.
	/// </summary>
	private GeneratorAnchor anchor = new GeneratorAnchor
	{
		RowIndex = -1,
		ColumnIndex = -1
	};

	private Size availableSize;

	private double horizontalOffset;

	private double verticalOffset;

	private EventHandler availableSizeChanged;

	private EventHandler horizontalOffsetChanged;

	private EventHandler verticalOffsetChanged;

	private EventHandler columnsLayoutChanged;

	private EventHandler rowsLayoutChanged;

	private Size viewportSize;

	private double frozenTopHeight;

	private double frozenBottomHeight;

	private double frozenLeftWidth;

	private double frozenRightWidth;

	private GridContext host;

	private IScaleConverter columnScale;

	private IScaleConverter rowScale;

	internal GeneratorAnchor ClampedAnchor
	{
		get
		{
			// Min is applied before Max, so the frozen-top count wins when the range is empty.
			// Example: 2 frozen top rows, 10 rows and 1 frozen bottom row give the range 2..8. A
			// reset anchor of -1 becomes 2 and 12 becomes 8, each with offset 0, because an offset
			// is kept only when the index did not move.
			int num = Math.Max(Host.jg.FrozenTopRowsCount, Math.Min(Host.jg.Rows.Count - 1 - Host.jg.FrozenBottomRowsCount, anchor.RowIndex));
			int num2 = Math.Max(Host.jg.FrozenColumnCount, Math.Min(Host.jg.Columns.zo.Length - 1, anchor.ColumnIndex));
			return new GeneratorAnchor
			{
				RowIndex = num,
				RowOffset = ((num == anchor.RowIndex) ? anchor.RowOffset : 0.0),
				RowDirection = anchor.RowDirection,
				ColumnIndex = num2,
				ColumnOffset = ((num2 == anchor.ColumnIndex) ? anchor.ColumnOffset : 0.0),
				ColumnDirection = anchor.ColumnDirection
			};
		}
	}

	public Size AvailableSize
	{
		get
		{
			return availableSize;
		}
		set
		{
			// Listeners hear only real changes; assigning the same size raises nothing.
			if (availableSize != value)
			{
				availableSize = value;
				if (availableSizeChanged != null)
				{
					availableSizeChanged(this, new EventArgs());
				}
			}
		}
	}

	/// <summary>
	/// An infinite width stays infinite; otherwise Host.arc() is subtracted and the result is
	/// floored at zero.
	/// </summary>
	public double ScrollableAvailableWidth => Math.Max(0.0, double.IsInfinity(AvailableSize.Width) ? double.PositiveInfinity : (AvailableSize.Width - Host.arc()));

	public Size ViewportSize
	{
		get
		{
			return viewportSize;
		}
		set
		{
			viewportSize = value;
		}
	}

	/// <summary>
	/// Floored at zero, so a viewport smaller than Host.apy() yields 0 rather than a negative
	/// height.
	/// </summary>
	public double ScrollableHeight => Math.Max(0.0, ViewportSize.Height - Host.apy());

	public double ScrollableWidth => Math.Max(0.0, ViewportSize.Width - Host.arc());

	/// <summary>
	/// The scrolling width that remains once Host.GetFrozenWidth(false) is taken out, floored at
	/// zero.
	/// </summary>
	public double UnfrozenScrollableWidth => Math.Max(0.0, ScrollableWidth - Host.GetFrozenWidth(false));

	public double HorizontalOffset
	{
		get
		{
			return horizontalOffset;
		}
		internal set
		{
			// Like AvailableSize, the offset setters raise their event only when the value
			// changes.
			if (horizontalOffset != value)
			{
				horizontalOffset = value;
				if (horizontalOffsetChanged != null)
				{
					horizontalOffsetChanged(this, new EventArgs());
				}
			}
		}
	}

	public double VerticalOffset
	{
		get
		{
			return verticalOffset;
		}
		internal set
		{
			if (verticalOffset != value)
			{
				verticalOffset = value;
				if (verticalOffsetChanged != null)
				{
					verticalOffsetChanged(this, new EventArgs());
				}
			}
		}
	}

	public double FrozenTopHeight
	{
		get
		{
			return frozenTopHeight;
		}
		internal set
		{
			frozenTopHeight = value;
		}
	}

	public double FrozenBottomHeight
	{
		get
		{
			return frozenBottomHeight;
		}
		internal set
		{
			frozenBottomHeight = value;
		}
	}

	public double FrozenLeftWidth
	{
		get
		{
			return frozenLeftWidth;
		}
		internal set
		{
			frozenLeftWidth = value;
		}
	}

	public double FrozenRightWidth
	{
		get
		{
			return frozenRightWidth;
		}
		internal set
		{
			frozenRightWidth = value;
		}
	}

	public GridContext Host
	{
		get
		{
			return host;
		}
		private set
		{
			host = value;
		}
	}

	private IScaleConverter ColumnScale
	{
		get
		{
			return columnScale;
		}
		set
		{
			columnScale = value;
		}
	}

	private IScaleConverter RowScale
	{
		get
		{
			return rowScale;
		}
		set
		{
			rowScale = value;
		}
	}

	/// <summary>
	/// Total content extents come straight from the scale converters.
	/// </summary>
	public double ColumnsTotalWidth => ColumnScale.Scale;

	public double RowsTotalHeight => RowScale.Scale;

	public event EventHandler AvailableSizeChanged
	{
		add
		{
			// All five event accessors use the same lock-free loop: combine or remove against a
			// snapshot, then retry CompareExchange until no other thread has swapped the delegate.
			EventHandler eventHandler = availableSizeChanged;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
				eventHandler = System.Threading.Interlocked.CompareExchange(ref availableSizeChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler eventHandler = availableSizeChanged;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
				eventHandler = System.Threading.Interlocked.CompareExchange(ref availableSizeChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	public event EventHandler HorizontalOffsetChanged
	{
		add
		{
			EventHandler eventHandler = horizontalOffsetChanged;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
				eventHandler = System.Threading.Interlocked.CompareExchange(ref horizontalOffsetChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler eventHandler = horizontalOffsetChanged;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
				eventHandler = System.Threading.Interlocked.CompareExchange(ref horizontalOffsetChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	public event EventHandler VerticalOffsetChanged
	{
		add
		{
			EventHandler eventHandler = verticalOffsetChanged;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
				eventHandler = System.Threading.Interlocked.CompareExchange(ref verticalOffsetChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler eventHandler = verticalOffsetChanged;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
				eventHandler = System.Threading.Interlocked.CompareExchange(ref verticalOffsetChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	public event EventHandler ColumnsLayoutChanged
	{
		add
		{
			EventHandler eventHandler = columnsLayoutChanged;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
				eventHandler = System.Threading.Interlocked.CompareExchange(ref columnsLayoutChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler eventHandler = columnsLayoutChanged;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
				eventHandler = System.Threading.Interlocked.CompareExchange(ref columnsLayoutChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	public event EventHandler RowsLayoutChanged
	{
		add
		{
			EventHandler eventHandler = rowsLayoutChanged;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
				eventHandler = System.Threading.Interlocked.CompareExchange(ref rowsLayoutChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler eventHandler = rowsLayoutChanged;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
				eventHandler = System.Threading.Interlocked.CompareExchange(ref rowsLayoutChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	public ScrollManager(GridContext context)
	{
		Host = context;
		ColumnScale = new ColumnWidthAggregator(Host);
		RowScale = new RowHeightAggregator(Host);
		// Converter changes are forwarded through ColumnsLayoutChanged and RowsLayoutChanged, with
		// this manager as the sender.
		ColumnScale.ValueChanged += OnColumnsLayoutChanged;
		RowScale.ValueChanged += OnRowsLayoutChanged;
	}

	public int GetRowIndexAtOffset(double offset, out double remainder)
	{
		return RowScale.TryConvertToUnits(offset, out remainder);
	}

	public double GetRowOffset(int index)
	{
		// An index at or past the row count returns the total height, so the end of the last row
		// can be requested as Rows.Count. GetColumnOffset has no such guard.
		if (index < Host.jg.Rows.Count)
		{
			return RowScale.ConvertToScale(index);
		}
		return RowScale.Scale;
	}

	public int GetColumnIndexAtOffset(double offset, out double remainder)
	{
		return ColumnScale.TryConvertToUnits(offset, out remainder);
	}

	public double GetColumnOffset(int index)
	{
		return ColumnScale.ConvertToScale(index);
	}

	public void GetVisibleRowRange(double size, out int first, out int last)
	{
		// The usable height excludes Host.apy(). Going Forward, the anchor row starts the range
		// and the last row is looked up at start + usable height. Going Backward, the anchor row
		// ends the range and the first row is looked up at end - usable height. Example: a forward
		// anchor whose row begins at 100, with offset 0 and a usable height of 200, looks up the
		// row at 300.
		double num = Math.Max(0.0, size - Host.apy());
		GeneratorAnchor clampedAnchor = ClampedAnchor;
		if (clampedAnchor.RowDirection == GeneratorDirection.Forward)
		{
			double num2 = GetRowOffset(clampedAnchor.RowIndex) - clampedAnchor.RowOffset;
			first = clampedAnchor.RowIndex;
			last = GetRowIndexAtOffset(num2 + num, out var _);
		}
		else
		{
			// RowIndex + 1 may equal Rows.Count, which GetRowOffset turns into the total height.
			double end = GetRowOffset(clampedAnchor.RowIndex + 1) + clampedAnchor.RowOffset;
			last = clampedAnchor.RowIndex;
			first = GetRowIndexAtOffset(end - num, out var _);
		}
	}

	public void GetVisibleColumnRange(double size, out int first, out int last)
	{
		// Same scheme as GetVisibleRowRange, applied to columns, with Host.apx() taken off the
		// size.
		double num = Math.Max(0.0, size - Host.apx());
		GeneratorAnchor clampedAnchor = ClampedAnchor;
		if (clampedAnchor.ColumnDirection == GeneratorDirection.Forward)
		{
			double num2 = GetColumnOffset(clampedAnchor.ColumnIndex) - clampedAnchor.ColumnOffset;
			first = clampedAnchor.ColumnIndex;
			last = GetColumnIndexAtOffset(num2 + num, out var _);
		}
		else
		{
			double end = GetColumnOffset(clampedAnchor.ColumnIndex + 1) + clampedAnchor.ColumnOffset;
			last = clampedAnchor.ColumnIndex;
			first = GetColumnIndexAtOffset(end - num, out var _);
		}
	}

	internal void SetRowAnchor(int index, double offset, GeneratorDirection direction)
	{
		try
		{
			anchor.RowIndex = index;
			anchor.RowOffset = offset;
			anchor.RowDirection = direction;
			// The anchor fields are assigned before invalidation. If InvalidateMeasure throws
			// DataGridFinalizeEditingException, the exception is swallowed and the new anchor
			// still stands.
			Host.asz.InvalidateMeasure();
		}
		catch (DataGridFinalizeEditingException)
		{
		}
	}

	internal void SetColumnAnchor(int index, double offset, GeneratorDirection direction)
	{
		SetColumnAnchor(index, offset, direction, suppressInvalidateScrollArea: false);
	}

	internal void SetColumnAnchor(int index, double offset, GeneratorDirection direction, bool suppressInvalidateScrollArea)
	{
		try
		{
			anchor.ColumnIndex = index;
			anchor.ColumnOffset = offset;
			anchor.ColumnDirection = direction;
			// With suppression only the anchor changes and nothing is invalidated, so the caller
			// has to trigger layout itself.
			if (!suppressInvalidateScrollArea)
			{
				Host.asz.InvalidateMeasure();
				Host.asz.InvalidateRowsMeasure();
				if (Host.ColumnsHeaderPanel != null)
				{
					Host.ColumnsHeaderPanel.InvalidateMeasure();
				}
			}
		}
		catch (DataGridFinalizeEditingException)
		{
		}
	}

	internal void SetRowAnchorByOffset(double offset)
	{
		// The converter splits the offset into a row index and the remainder inside that row, and
		// the remainder becomes the anchor offset.
		int index = RowScale.TryConvertToUnits(offset, out var remainder);
		SetRowAnchor(index, remainder, GeneratorDirection.Forward);
	}

	internal void SetColumnAnchorByOffset(double offset)
	{
		int index = ColumnScale.TryConvertToUnits(offset, out var remainder);
		SetColumnAnchor(index, remainder, GeneratorDirection.Forward);
	}

	public void ScrollToRow(int index)
	{
		GetVisibleRowRange(ViewportSize.Height, out var first, out var last);
		// A negative bound resets the anchor to the top. A row at or before the first visible row
		// is anchored forward so that it starts the view. A row at or after the last visible row
		// is anchored backward so that it ends the view. Rows strictly between leave the anchor
		// alone.
		if (first < 0 || last < 0)
		{
			SetRowAnchor(0, 0.0, GeneratorDirection.Forward);
		}
		else if (index <= first)
		{
			SetRowAnchor(index, 0.0, GeneratorDirection.Forward);
		}
		else if (index >= last)
		{
			SetRowAnchor(index, 0.0, GeneratorDirection.Backward);
		}
	}

	public void ScrollToColumn(int index)
	{
		GetVisibleColumnRange(ViewportSize.Width, out var first, out var last);
		if (first < 0 || last < 0)
		{
			SetColumnAnchor(0, 0.0, GeneratorDirection.Forward);
		}
		else if (index <= first)
		{
			SetColumnAnchor(index, 0.0, GeneratorDirection.Forward);
		}
		else if (index >= last)
		{
			SetColumnAnchor(index, 0.0, GeneratorDirection.Backward);
		}
	}

	public DataGridRow GetTopVisibleRow()
	{
		// Besides returning a row, this moves the anchor. It looks up the row one scrollable
		// height above VerticalOffset (offset 500 and ScrollableHeight 200 look up 300), clamps it
		// into the row range and anchors it forward. It returns null, with no anchor change, for
		// an infinite height or no rows.
		if (!double.IsInfinity(AvailableSize.Height) && Host.jg.Rows.Count > 0)
		{
			int num = RowScale.TryConvertToUnits(Math.Max(0.0, VerticalOffset - ScrollableHeight), out var _);
			num = Math.Max(0, Math.Min(num, Host.jg.Rows.Count - 1));
			SetRowAnchor(num, 0.0, GeneratorDirection.Forward);
			return Host.jg.Rows[num];
		}
		return null;
	}

	public DataGridRow GetBottomVisibleRow()
	{
		if (!double.IsInfinity(AvailableSize.Height) && Host.jg.Rows.Count > 0)
		{
			// Looks up VerticalOffset + 2 × ScrollableHeight, capped at RowsTotalHeight (500 + 400
			// = 900), then anchors the clamped row backward.
			int num = RowScale.TryConvertToUnits(Math.Min(RowsTotalHeight, VerticalOffset + 2.0 * ScrollableHeight), out var _);
			num = Math.Max(0, Math.Min(num, Host.jg.Rows.Count - 1));
			SetRowAnchor(num, 0.0, GeneratorDirection.Backward);
			return Host.jg.Rows[num];
		}
		return null;
	}

	public void ScrollByStep(int steps)
	{
		if (Host.px.VerticalScrollStep.IsDiscrete)
		{
			int index = RowScale.TryConvertToUnits(VerticalOffset, out var remainder);
			// Steps of zero or less enumerate backward. The loop reads up to |steps| + 1 rows, one
			// fewer when going backward from a negative remainder, and anchors the last row read;
			// steps 3 reads at most 4 rows. If the enumeration ends early, the last row reached is
			// used; if no row is read, the anchor stays as it is.
			IEnumerator<DataGridRow> enumerator = Host.jg.Rows.GetVisibleRowsFromIndex(index, (steps > 0) ? GeneratorDirection.Forward : GeneratorDirection.Backward, false).GetEnumerator();
			DataGridRow dataGridRow = null;
			int num = 0;
			while (num <= Math.Abs(steps) + ((remainder < 0.0 && steps < 0) ? -1 : 0))
			{
				if (!enumerator.MoveNext())
				{
					break;
				}
				dataGridRow = enumerator.Current;
				num++;
			}
			if (dataGridRow != null)
			{
				SetRowAnchor(dataGridRow.Index, 0.0, GeneratorDirection.Forward);
			}
		}
		else if (Host.px.VerticalScrollStep.IsAbsolute)
		{
			// Absolute steps shift the pixel offset by steps × step value. A step that is neither
			// discrete nor absolute does nothing.
			SetRowAnchorByOffset(VerticalOffset + (double)steps * Host.px.VerticalScrollStep.Value);
		}
	}

	public void ResetAnchors()
	{
		// Column first, then row, and each call triggers its own invalidation.
		SetColumnAnchor(-1, 0.0, GeneratorDirection.Forward);
		SetRowAnchor(-1, 0.0, GeneratorDirection.Forward);
	}

	public RelativeLocation GetColumnPosition(double position, double? scrollOffset = null)
	{
		int index = -1;
		// num is where the scrolling columns begin: Host.arc(), plus the frozen left width and the
		// freezing separator.
		double num = FrozenLeftWidth + Host.jg.VerticalFreezingSeparatorWidth + Host.arc();
		if (position < 0.0)
		{
			return new RelativeLocation(RelativePositionType.BeforeFirstFrozen);
		}
		// A position past the content or past the viewport, whichever is narrower, is
		// AfterLastFrozen.
		if (position >= Math.Min(ViewportSize.Width, ColumnsTotalWidth + num + FrozenRightWidth))
		{
			return new RelativeLocation(RelativePositionType.AfterLastFrozen);
		}
		if (position < num)
		{
			double num2 = Host.arc();
			if (position < num2)
			{
				return new RelativeLocation(RelativePositionType.BeforeFirstFrozen);
			}
			// Walks the frozen columns, counting any column that is not Visible as zero width. If
			// the position lies past them, in the separator, the index stays -1.
			for (int i = 0; i < Host.jg.FrozenColumnCount; i++)
			{
				DataGridColumn dataGridColumn = Host.jg.Columns.zo[i];
				double num3 = ((dataGridColumn.Visibility == Visibility.Visible) ? dataGridColumn.nt.avq : 0.0);
				if (position < num2 + num3)
				{
					index = i;
					break;
				}
				num2 += num3;
			}
			return new RelativeLocation(RelativePositionType.FirstFrozen, index);
		}
		// In the scrolling area, the content offset is the scroll offset (the given one or
		// HorizontalOffset) plus the distance past num.
		index = GetColumnIndexAtOffset((scrollOffset ?? HorizontalOffset) + (position - num), out var _);
		return new RelativeLocation(RelativePositionType.ScrollingArea, index);
	}

	public RelativeLocation GetRowPosition(double position, double? scrollOffset = null)
	{
		int index = -1;
		if (position < 0.0)
		{
			return new RelativeLocation(RelativePositionType.BeforeFirstFrozen);
		}
		if (position < FrozenTopHeight)
		{
			double num = 0.0;
			// Defaults to row 0 when no frozen top row contains the position.
			index = 0;
			for (int i = 0; i < Host.jg.FrozenTopRowsCount; i++)
			{
				DataGridRow dataGridRow = Host.jg.Rows[i];
				if (position < num + dataGridRow.lr.axw)
				{
					index = i;
					break;
				}
				num += dataGridRow.lr.axw;
			}
			return new RelativeLocation(RelativePositionType.FirstFrozen, index);
		}
		if (position < FrozenTopHeight + Math.Min(ScrollableHeight, RowsTotalHeight))
		{
			// The lookup row is clamped into range, but the raw index is what gets returned.
			// IsInView is false when -offset is at least that row's lr.axw; a null lr counts as in
			// view.
			index = GetRowIndexAtOffset((scrollOffset ?? VerticalOffset) + (position - FrozenTopHeight), out var offset);
			DataGridRow dataGridRow2 = Host.jg.Rows[Math.Max(0, Math.Min(Host.jg.Rows.Count - 1, index))];
			return new RelativeLocation(RelativePositionType.ScrollingArea, index, dataGridRow2.lr == null || -offset < dataGridRow2.lr.axw);
		}
		// With frozen bottom rows, the space between the scrolling rows and the bottom band is
		// EmptyZone. Without them, everything past the scrolling area is AfterLastFrozen.
		if (Host.jg.FrozenBottomRowsCount > 0 && position < ViewportSize.Height - FrozenBottomHeight)
		{
			return new RelativeLocation(RelativePositionType.EmptyZone);
		}
		if (Host.jg.FrozenBottomRowsCount > 0 && position < ViewportSize.Height)
		{
			double num2 = 0.0;
			index = Host.jg.Rows.Count - 1;
			// Measures from the top of the bottom band, ViewportSize.Height - FrozenBottomHeight,
			// and defaults to the last row.
			for (int num3 = Host.jg.Rows.Count - Host.jg.FrozenBottomRowsCount; num3 < Host.jg.Rows.Count; num3++)
			{
				DataGridRow dataGridRow3 = Host.jg.Rows[num3];
				if (position - (ViewportSize.Height - FrozenBottomHeight) < num2 + dataGridRow3.lr.axw)
				{
					index = num3;
					break;
				}
				num2 += dataGridRow3.lr.axw;
			}
			return new RelativeLocation(RelativePositionType.LastFrozen, index);
		}
		return new RelativeLocation(RelativePositionType.AfterLastFrozen);
	}

	private void OnColumnsLayoutChanged(object sender, EventArgs e)
	{
		// Re-raised with this manager as the sender and a fresh EventArgs.
		if (columnsLayoutChanged != null)
		{
			columnsLayoutChanged(this, new EventArgs());
		}
	}

	private void OnRowsLayoutChanged(object sender, EventArgs e)
	{
		if (rowsLayoutChanged != null)
		{
			rowsLayoutChanged(this, new EventArgs());
		}
	}
}
