/*
 * Turns mouse, touch, wheel and keyboard input on a C1FlexGrid into selection, sorting, scrolling,
 * resizing, frozen-boundary dragging and row or column reordering. The constructor wires a
 * C1DragHelper, a C1TapHelper and grid events to private handlers. Press and tap call
 * HandleMouseClick, drag moves call SetCursorAndRange, and release calls OnDragCompleted, which
 * commits the operation and then ResetDragRowColumn. The handlers share _htDown as the
 * drag-in-progress marker, and _rngResizing, _rngFreezing and _rngReordering as the active
 * operation. Those ranges are computed from hit tests before the drag starts, so hover and press
 * decide what a later move does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;
using C1.Util;
using C1.WPF;
using C1.WPF.FlexGrid;
using SelectionMode = C1.WPF.FlexGrid.SelectionMode;

/// <summary>
/// This class handles all C1FlexGrid mouse input.
/// </summary>
internal class FlexGridInteractionHandler
{
    #region ** fields

    /// <summary>
    /// The grid whose input is handled; every hit test, selection and layout call goes through it.
    /// </summary>
    private C1FlexGrid _grid;
    /// <summary>
    /// _htDown is the hit at drag start and stays non-null until ResetDragRowColumn clears it;
    /// _lastHit is the latest hit during that drag, tested against the press panel.
    /// </summary>
    private HitTestInfo _htDown, _lastHit;
    /// <summary>
    /// Drag helper that reports pointer drags, with touch capture and inertia, to the OnDrag
    /// handlers.
    /// </summary>
    private C1DragHelper _dragHelper;
    /// <summary>
    /// Scroll position when a touch drag began; OnDragDelta adds the cumulative translation to it
    /// when panning.
    /// </summary>
    private Point _pntScroll;
    /// <summary>
    /// True when a touch drag began on an already selected single cell or row header, so the drag
    /// extends selection instead of panning.
    /// </summary>
    private bool _fSingleSelRowTouch;
    /// <summary>
    /// _fSelectingRows is the value written to rows inside a Ctrl-drag range in ListBox mode;
    /// _fSelectionValueOnTouch is set while the left button is down on a scrollbar, so mouse moves
    /// are ignored.
    /// </summary>
    private bool _fSelectingRows, _fSelectionValueOnTouch;
    /// <summary>
    /// Interval of the timer that re-runs the move logic while a selection drag is active.
    /// </summary>
    private const int SELECTION_REFRESH_MS = 100;
    /// <summary>
    /// Started in OnDragStarted and stopped on inertia, completion or reset; each tick calls
    /// OnTouchTimerTick.
    /// </summary>
    private Timer _touchTimer;
    /// <summary>
    /// Row or Column is greater than -1 when the pointer is on a resizable header border; the other
    /// stays -1.
    /// </summary>
    private CellRange _rngResizing;
    private CellRange _rngReordering;
    /// <summary>
    /// Row or Column is greater than -1 when the pointer is on the current frozen boundary of the
    /// cells panel.
    /// </summary>
    private CellRange _rngFreezing;
    /// <summary>
    /// _rectResizer marks the dragged header and _rectReorder is the insertion bar; both exist only
    /// while a reorder drag is active.
    /// </summary>
    private Rectangle _rectResizer, _rectReorder;
    /// <summary>
    /// Width or height of the row or column under the resize border, taken when the range is found;
    /// resizing adds the drag delta to it and Escape restores it.
    /// </summary>
    private Size _resizeSize;
    /// <summary>
    /// Snapshot of the rows selected when a Ctrl-drag began in ListBox mode; rows outside the
    /// dragged range are reset from it.
    /// </summary>
    private Dictionary<int, bool> _selectedRows;
    /// <summary>
    /// Cursors loaded from embedded .cur resources, keyed by their file name.
    /// </summary>
    private Dictionary<string, Cursor> _cursorCache;
    /// <summary>
    /// While _cursorlock is true, _cursorOrigin holds the grid cursor from before the first custom
    /// cursor was set.
    /// </summary>
    private bool _cursorlock;
    private Cursor _cursorOrigin;

    /// <summary>
    /// WHEEL_LINES lines are scrolled per WHEEL_DELTA units of wheel delta.
    /// </summary>
    const int WHEEL_LINES = 3;
    const int WHEEL_DELTA = 120;
    /// <summary>
    /// Mouse hit tolerance in pixels around header borders; reused as the reorder threshold and the
    /// insertion bar thickness.
    /// </summary>
    const int RESIZING_TOLERANCE = 3;
    /// <summary>
    /// Larger resize tolerance for touch and other non-mouse pointers.
    /// </summary>
    const int RESIZING_TOLERANCE_TOUCH = 16;
    /// <summary>
    /// Freezing tolerance for non-mouse pointers; a mouse uses RESIZING_TOLERANCE instead.
    /// </summary>
    const int FREEZING_TOLERANCE = 30;
    /// <summary>
    /// Passed to the grid's AutoSize methods on double-click auto-size.
    /// </summary>
    const int RESIZE_TO_FIT = 6;
    const double SCROLL_TIP_PAGE = 0.9;
    const double TOUCH_DRAG_THRESHOLD = 500;
    const int MANIPULATION_MODE = 8;

    #endregion

    #region ** ctor

    /// <summary>
    /// Initializes a new instance of the <see cref="FlexGridInteractionHandler"/> class.
    /// </summary>
    /// <param name="g">The C1FlexGrid object to handle mouse input for.</param>
    internal FlexGridInteractionHandler(C1FlexGrid g)
    {
        _grid = g;
        // The resizing and reordering ranges start empty so no drag operation is active before the
        // first hit test.
        _rngResizing = _rngReordering = CellRange.Empty;
        // The timer is created here but only started when a drag begins.
        _touchTimer = new Timer();
        _touchTimer.Tick += OnTouchTimerTick;
        _touchTimer.Interval = TimeSpan.FromMilliseconds(SELECTION_REFRESH_MS);

        // enable capture for selection and resizing with fingers
        int captureTouch = 1;
        // Allows free and rail-locked panning with inertia; customStartDragging narrows the mode
        // per drag.
        _dragHelper = new C1DragHelper(_grid,
            C1DragHelperMode.TranslateXY | C1DragHelperMode.Inertia | C1DragHelperMode.TranslateRailX | C1DragHelperMode.TranslateRailY,
            captureTouch, false, false, false, false);
        _dragHelper.DragStarting += customStartDragging;
        _dragHelper.DragStarted += OnDragStarted;
        _dragHelper.DragDelta += OnDragDelta;
        _dragHelper.DragCompleted += OnDragCompleted;
        _dragHelper.DragInertiaStarted += OnDragInertiaStarted;

        // The tap helper raises Tapped on release and DoubleTapped for double-clicks, which drive
        // sorting, select-all and auto-size.
        C1TapHelper tapHelper = new C1TapHelper(_grid, true, false);
        tapHelper.Tapped += OnGridTapped;
        tapHelper.DoubleTapped += OnGridDoubleTapped;

        _grid.KeyDown += OnGridKeyDown;
        _grid.MouseWheel += OnGridMouseWheel;
        _grid.MouseMove += OnGridMouseMove;
        _grid.MouseLeave += OnGridMouseLeave;
        // handledEventsToo lets the grid see button events already handled by child elements such
        // as editors, so focus and selection still update.
        _grid.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnGridMouseLeftButtonUp), handledEventsToo: true);
        _grid.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnGridMouseLeftButtonDown), handledEventsToo: true);
        // Cursors must be loaded before SetCursorAndRange asks for the freeze cursors.
        LoadCursorResources();
    }


    /// <summary>
    /// Returns if the mouse process is dragging
    /// </summary>
    internal bool IsDragging
    {
        get
        {
            // True from OnDragStarted until ResetDragRowColumn sets _htDown to null.
            return _htDown != null;
        }
    }
    #endregion

    #region ** Cursor API
    /// <summary>
    /// Fills _cursorCache from every manifest resource ending in ".cur", keyed by the last two
    /// dot-separated parts. Example: "A.B.FreezeRow.cur" gives the key "FreezeRow.cur"; a name with
    /// no earlier dot, such as "X.cur", becomes its own key. Dictionary.Add throws on a repeated
    /// key, including keys already added by an earlier call.
    /// </summary>
    internal void LoadCursorResources()
    {
        if (_cursorCache == null)
        {
            _cursorCache = new Dictionary<string, Cursor>();
        }
        var assembly = Assembly.GetExecutingAssembly();
        foreach (string resource in assembly.GetManifestResourceNames())
        {
            if (resource.EndsWith(".cur"))
            {
                int i = resource.LastIndexOf('.');
                if (i >= 0)
                {
                    // The second LastIndexOf finds the dot before the file name; -1 when there is
                    // none, so Substring(0) keeps the whole name.
                    i = resource.LastIndexOf('.', i - 1);
                }

                var key = resource.Substring(i + 1);
                
                _cursorCache.Add(key, new Cursor(assembly.GetManifestResourceStream(resource)));
            }
        }
    }

    /// <summary>
    /// Returns null for an unknown key; SetCursor treats null as a request to restore the original
    /// cursor.
    /// </summary>
    internal Cursor GetCursor(string key)
    {
        if (_cursorCache.TryGetValue(key, out var cursor))
        {
            return cursor;
        }
        return null;
    }

    #endregion

    #region ** event handlers

    // initiate drag operations only for resizing rows/cols with touch
    private void customStartDragging(object sender, C1DragStartingEventArgs e)
    {
        // Header drags are limited to one axis with inertia, so column headers move only
        // horizontally and row headers only vertically.
        var ht = _grid.HitTest(e.OriginalEventArgs);
        if (ht.CellType == CellType.ColumnHeader)
        {
            e.Mode = C1DragHelperMode.TranslateX | C1DragHelperMode.Inertia;
        }
        if (ht.CellType == CellType.RowHeader)
        {
            e.Mode = C1DragHelperMode.TranslateY | C1DragHelperMode.Inertia;
        }
        // A mouse press on a resize border captures at once and starts with a 1 pixel threshold,
        // so the border follows the mouse from the first pixel.
        if (_rngResizing != CellRange.Empty && e.PointerDeviceType != C1PointerDeviceType.Touch)
        {
            // this improves drag reaction when resizing reaches its minimum (mouse capture is needed for resizing)
            e.CaptureElementOnPointerPressed = true;
            e.InitialThreshold = 1;
        }
    }

    // start drag helper
    private void OnDragStarted(object sender, C1DragStartedEventArgs e)
    {
        // e.Origin is in root coordinates; the inverse of the grid's transform maps it into grid
        // coordinates for the hit test.
        var tfm = UIElementEx.C1TransformToVisual(_grid, null).Inverse;
        var pt = tfm.Transform(e.Origin);
        _htDown = _grid.HitTest(pt);
        if (e.PointerDeviceType == C1PointerDeviceType.Touch)
        {
            // Saved so OnDragDelta can pan relative to the start position rather than the previous
            // delta.
            _pntScroll = _grid.ScrollPosition;
            // Only a single cell or row header that is already selected turns a touch drag into a
            // selection drag; any other touch drag pans.
            _fSingleSelRowTouch = (_htDown.CellType == CellType.Cell || _htDown.CellType == CellType.RowHeader) && _htDown.CellRange.IsSingleCell
                ? _grid.GetSelectedState(_htDown.CellRange) != SelectedState.None
                : false;
        }

        // No row is being resized here, so the drag can select; touch first selects the pressed
        // cell, and the timer keeps the selection updated while the pointer is still.
        if (_rngResizing.Row == -1)
        {
            if (e.PointerDeviceType == C1PointerDeviceType.Mouse || _fSingleSelRowTouch)
            {
                if (e.PointerDeviceType == C1PointerDeviceType.Touch)
                {
                    startTouchAction(ShortcutKeys.IsShiftDown(), true, _htDown, _htDown, true);
                }
                _touchTimer.Start();
            }
        }
    }

    // pan the grid with touch or update the current drag operation
    private void OnDragDelta(object sender, C1DragDeltaEventArgs e)
    {
        if (e.PointerDeviceType == C1PointerDeviceType.Touch && !_fSingleSelRowTouch)
        {
            // Panning keeps both coordinates at zero or below. Example: start (-100, -50) plus
            // translation (150, 20) gives (50, -30), clamped to (0, -30).
            _grid.ScrollPosition = new Point(Math.Min(_pntScroll.X + e.CumulativeTranslation.X, 0), Math.Min(_pntScroll.Y + e.CumulativeTranslation.Y, 0));
        }
        else
        {
            // Inertial deltas are skipped so a flick does not keep resizing, reordering or
            // extending the selection after release.
            if (!e.IsInertial)
            {
                HandleMouseMove(e.OriginalEventArgs, _htDown);
            }
        }
    }

    // stop the selection timer when inertia starts
    private void OnDragInertiaStarted(object sender, C1DragInertiaStartedEventArgs e)
    {
        // Uses the same condition as OnDragStarted, so the timer is stopped only in the cases
        // where it was started.
        if (e.PointerDeviceType == C1PointerDeviceType.Mouse || _fSingleSelRowTouch)
        {
            _touchTimer.Stop();
        }
    }

    // finish operation started by OnDragStarted
    private void OnDragCompleted(object sender, C1DragCompletedEventArgs e)
    {
        // The operation is committed in priority order: resizing, then freezing, then reordering.
        _touchTimer.Stop();

        if (_htDown != null)
        {
            if (_rngResizing.Row > -1 || _rngResizing.Column > -1)
            {
                if (_rngResizing.Row > -1)
                {
                    _grid.OnResizedRow(new CellRangeEventArgs(_htDown.Panel, _rngResizing));
                    // A row resized from the row header applies its new height to the other
                    // selected rows too; columns follow the same rule below.
                    if (_htDown.Panel.CellType == CellType.RowHeader)
                    {
                        ResizeRowIfSelected(false);
                    }
                }
                else if (_rngResizing.Column > -1 && _htDown.Panel != null)
                {
                    _grid.OnResizedColumn(new CellRangeEventArgs(_htDown.Panel, _rngResizing));
                    if (_htDown.Panel.CellType == CellType.ColumnHeader)
                    {
                        ResizeColumnIfSelected(false);
                    }
                }
            }
            else if ((_rngFreezing.Row > -1 || _rngFreezing.Column > -1) && _htDown.Panel != null)
            {
                if (_rngFreezing.Row > -1)
                {
                    _grid.OnDraggedFrozenRow(new CellRangeEventArgs(_htDown.Panel, _rngFreezing));
                }
                else if (_rngFreezing.Column > -1)
                {
                    _grid.OnDraggedFrozenColumn(new CellRangeEventArgs(_htDown.Panel, _rngFreezing));
                }
            }
            else if (_rectReorder != null && _htDown.CellType != CellType.None)
            {
                // A reorder drop happens only if AddDragDropIndicatorElement created the insertion
                // bar during the drag.
                ReorderRowColumn(_htDown);
            }
        }

        // Passing the event arguments keeps the cursor; the next call recomputes it for the
        // release point, so a border under the pointer still shows its resize cursor.
        ResetDragRowColumn(e.OriginalEventArgs, ref _htDown, true);

        // update mouse move logic
        SetCursorAndRange(_grid.HitTest(e.OriginalEventArgs), true);
    }

    private void OnGridMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Cleared on each press and set again only for scrollbar presses; OnGridMouseLeftButtonUp
        // and taps also clear it.
        _fSelectionValueOnTouch = false;
        var scrollbar = VTreeHelper.GetParentOfType(e.OriginalSource as UIElement, typeof(ScrollBar), _grid);
        // Scrollbar presses are marked handled so they neither select nor start grid interactions,
        // and moves are ignored until the button is released.
        if (scrollbar is ScrollBar)
        {
            _fSelectionValueOnTouch = true;
            e.Handled = true;
            return;
        }
        var ht = _grid.HitTest(e);
        bool fDrag = false;
        // When another element already handled the press, only a click on an unselected cell with
        // no active editor goes on to select it.
        if (e.Handled)
        {
            if (ht.CellType == CellType.Cell && _grid.GetSelectedState(ht.CellRange) == SelectedState.None && _grid.ActiveEditor == null)
            {
                HandleMouseClick(e, fDrag);
            }
            return;
        }
        Point p = C1InputEventArgs.GetPosition(e, null);
        if (!e.Handled)
        {
            // Focus moves to the grid unless an active editor is under the pointer, so dragging
            // inside the editor keeps its focus and text selection.
            if (!Util.ContainsFocus(_grid) || _grid.ActiveEditor == null
                || !UIElementEx.HitTestProjectionWorkaround(_grid, p).Contains(_grid.ActiveEditor)) // allow mouse-drag over the editor
            {
                Util.SetFocus(_grid);
            }
            // stopAction is false, so a mouse press only selects; sorting, select-all and OnClick
            // wait for the tap.
            HandleMouseClick(e, fDrag);
        }
    }

    private void OnGridMouseWheel(object sender, MouseWheelEventArgs e)
    {
        var control = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
        var shift = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
        var delta = e.Delta;

        // Ctrl+wheel is left to other handlers
        if (!e.Handled && !control)
        {
            // Integer division scales the delta. Example: 120 gives 3 lines, and -240 gives -6; 30
            // gives 0 and becomes 1 below.
            int lines = delta * WHEEL_LINES / WHEEL_DELTA;
            if (lines == 0)  // scroll at least one line
            {
                lines = Math.Sign(delta);
            }
            if (shift)
            {
                // Shift scrolls ten times faster, so one notch is 30 lines.
                lines *= 10;
            }
            // do not scrollX
            var pos = _grid.ScrollPosition;
            // Only Y changes. Scroll positions are zero or below, so a positive delta (wheel up)
            // moves toward the top.
            pos.Y += lines * _grid.VerticalScrollBarPart2.SmallChange;
            _grid.ScrollPosition = pos;
        }
    }

    private void OnGridMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        _fSelectionValueOnTouch = false;
    }

    // a tap selects, sorts or focuses the grid
    private void OnGridTapped(object sender, C1TappedEventArgs e)
    {
        _fSelectionValueOnTouch = false;
        // stopAction is true, so the tap sorts headers, selects all from the top-left cell, raises
        // OnClick and, for touch, selects cells.
        HandleMouseClick(e.OriginalEventArgs, true);
        var ht = _grid.HitTest(e.OriginalEventArgs);
        // Focus is not moved for hits outside any row or for cells of a DetailRow.
        if (ht.Row == -1)
        {
            return;
        }
        if (ht.CellType == CellType.Cell && _grid.Rows[ht.Row] is DetailRow)
        {
            return;
        }
        Point p = e.GetPosition(null);
        if (!Util.ContainsFocus(_grid) || _grid.ActiveEditor == null
            || !UIElementEx.HitTestProjectionWorkaround(_grid, p).Contains(_grid.ActiveEditor))
        {
            Util.SetFocus(_grid);
        }
    }

    // double-click auto-sizes rows and columns
    private void OnGridDoubleTapped(object sender, C1TappedEventArgs e)
    {
        // Marked handled after auto-sizing so the double tap goes no further.
        HandleMouseDoubleClick(e);
        e.Handled = true;
    }

    // update the cursor when the mouse moves over the grid
    private void OnGridMouseMove(object sender, MouseEventArgs e)
    {
        HitTestInfo ht = null;
        if (_fSelectionValueOnTouch)
            return; 

        // Hover only updates the cursor and the resizing range when no drag is running; during a
        // drag the drag handlers own that state.
        if (_htDown == null || _htDown.Panel == null)
        {
            if (ht == null)
            {
                ht = _grid.HitTest(e);
            }

            SetCursorAndRange(ht, true);
        }
    }

    private void OnGridKeyDown(object sender, KeyEventArgs e)
    {
        // if the user is dragging, abort
        if (e.Key == Key.Escape)
        {
            // A drag that has moved is rolled back to the size saved when the resizing range was
            // found.
            if (_lastHit != null && _htDown != null)
            {
                ResetResizeSize(_htDown);
            }
            // Null event arguments make ResetDragRowColumn restore the original cursor.
            ResetDragRowColumn(null, ref _htDown, true);
        }
    }

    private void OnGridMouseLeave(object sender, MouseEventArgs e)
    {
        // Row and column -1 clear the grid's mouse-over state.
        _grid.UpdateMouseOver(-1, -1, CellType.Cell);
    }

    private void OnTouchTimerTick(object sender, EventArgs e)
    {
        if (_lastHit != null && _lastHit.Panel == null)
        {
            // Re-runs the drag move logic with the stored hit, so selection keeps updating while
            // the pointer does not move.
            SetCursorAndRange(_lastHit.MouseEventArgs, _htDown, _lastHit);
        }
    }

    /// <summary>
    /// The first non-null cursor saves the grid's current cursor and locks it; later non-null
    /// cursors replace the shown cursor but keep that saved one. Null restores the saved cursor and
    /// unlocks, so the next custom cursor saves again.
    /// </summary>
    private void SetCursor(Cursor cursor)
    {
        if (!_cursorlock)
        {
            _cursorOrigin = _grid.Cursor;
            _cursorlock = true;
        }
        _grid.Cursor = (cursor != null) ? cursor : _cursorOrigin;
        _cursorlock = cursor != null;
    }

    #endregion

    #region ** implementation

    // handle mouse movement by changing cursor style and resizing rows/columns

    /// <summary>
    /// Handles mouse movement while the mouse is down.
    /// </summary>
    /// <param name="e">Routed event arguments</param>
    /// <param name="htDown">Hit down info</param>
    /// <param name="fTouch">Not used.</param>
    private void HandleMouseMove(RoutedEventArgs e, HitTestInfo htDown, bool fTouch = false)
    {
        // Hit testing the press panel keeps coordinates relative to where the drag began, even
        // after the pointer leaves that panel.
        if (htDown != null && htDown.Panel != null)
        {
            _lastHit = htDown.Panel.HitTest(e);
            SetCursorAndRange(e, htDown, _lastHit);
        }
    }

    /// <summary>
    /// Writes _resizeSize back to the row or column being resized and raises the matching Resizing
    /// event, undoing an Escape-aborted resize.
    /// </summary>
    private void ResetResizeSize(HitTestInfo ht)
    {
        if (ht != null && ht.CellType != CellType.None)
        {
            if (_rngResizing.Column > -1)
            {
                ht.Panel.Columns[_rngResizing.Column].Width = new GridLength(_resizeSize.Width);
                _grid.OnResizingColumn(new CellRangeEventArgs(ht.Panel, _rngResizing));
            }
            else if (_rngResizing.Row > -1)
            {
                ht.Panel.Rows[_rngResizing.Row].Height = _resizeSize.Height;
                _grid.OnResizingRow(new CellRangeEventArgs(ht.Panel, _rngResizing));
            }
        }
    }

    // handle mouse movement by resizing, freezing, reordering or selecting
    private void SetCursorAndRange(RoutedEventArgs e, HitTestInfo htDown, HitTestInfo htMove)
    {
        // Actions are tried in a fixed order: column resize, row resize, frozen column, frozen
        // row, column reorder, row reorder, then selection. A cancelled event ends the method
        // without trying later branches.
        if (htMove != null && htDown != null && htDown.CellType != CellType.None)
        {
            var htPanel = htMove;
            var cellType = htPanel.CellType;
            var pt = GetDelta(htDown, e);
            CellRange rg = htPanel.CellRange;
            bool fMovingOrResizing = false;

            if (_rngResizing.Column > -1) // resizing columns
            {
                CellRangeEventArgs eResizing = new CellRangeEventArgs(htDown.Panel, _rngResizing);
                _grid.OnResizingColumn(eResizing);
                if (!eResizing.Cancel)
                {
                    // New size is the saved size plus the drag delta, floored at 0. Example: saved
                    // width 80 dragged -100 pixels gives 0, not -20.
                    int newWidth = (int)Math.Max(0, (_resizeSize.Width + pt.X));
                    htDown.Panel.Columns[_rngResizing.Column].Width = new GridLength(newWidth);
                    // Layout and scrollbars are refreshed at once so the new column width shows
                    // during the drag.
                    _grid.UpdateLayout();
                    _grid.UpdateScrollBars(false);
                    return;
                }
            }
            else if (_rngResizing.Row > -1) // resizing rows
            {
                CellRangeEventArgs eResizing = new CellRangeEventArgs(htDown.Panel, _rngResizing);
                _grid.OnResizingRow(eResizing);
                if (!eResizing.Cancel)
                {
                    int newHeight = (int)Math.Max(0, (_resizeSize.Height + pt.Y));
                    htDown.Panel.Rows[_rngResizing.Row].Height = newHeight;
                    return;
                }
            }
            else if (_rngFreezing.Column > -1)
            {
                CellRangeEventArgs eFreezing = new CellRangeEventArgs(htDown.Panel, _rngFreezing);
                _grid.OnDraggingFrozenColumn(eFreezing);
                if (!eFreezing.Cancel)
                {
                    // The boundary moves only while the hovered column lies before the last column
                    // of the view range.
                    if (htMove.Column < _grid.ViewRange.Column2)
                    {
                        // move the frozen boundary when the cursor passes half the width of the column
                        if (Math.Abs(htMove.Point.X - htMove.Rect.Left) <= Math.Abs(htMove.Rect.Right - htMove.Rect.Left) / 2)
                        {
                            // Left half of a column: that column becomes the first unfrozen one if
                            // visible, else FrozenColumns is unchanged; a column before 0
                            // unfreezes all. Example: rect 0 to 100, pointer at 30, column 4 gives
                            // FrozenColumns 4, and pointer at 70 gives 5 below.
                            _grid.FrozenColumns = htMove.Column >= 0
                                ? htMove.Panel.Columns[htMove.Column].Visible ? htMove.Column : _grid.FrozenColumns
                                : 0;
                        }
                        else
                        {
                            // Past the middle, the next column becomes the boundary if it exists
                            // and is visible; with no next column, all columns but one are frozen.
                            _grid.FrozenColumns = htMove.Column + 1 < htMove.Panel.Columns.Count
                                ? htMove.Panel.Columns[htMove.Column + 1].Visible ? htMove.Column + 1 : _grid.FrozenColumns
                                : _grid.Columns.Count - 1;
                        }
                        return;
                    }
                }
            }
            else if (_rngFreezing.Row > -1)
            {
                CellRangeEventArgs eFreezing = new CellRangeEventArgs(htDown.Panel, _rngFreezing);
                _grid.OnDraggingFrozenRow(eFreezing);
                if (!eFreezing.Cancel)
                {
                    if (htMove.Row < _grid.ViewRange.Row2)
                    {
                        if (Math.Abs(htMove.Point.Y - htMove.Rect.Top) <= Math.Abs(htMove.Rect.Bottom - htMove.Rect.Top) / 2)
                        {
                            _grid.FrozenRows = htMove.Row >= 0
                                ? htMove.Panel.Rows[htMove.Row].Visible ? htMove.Row : _grid.FrozenRows
                                : 0;
                        }
                        else
                        {
                            _grid.FrozenRows = htMove.Row + 1 < htMove.Panel.Rows.Count
                                ? htMove.Panel.Rows[htMove.Row + 1].Visible ? htMove.Row + 1 : _grid.FrozenRows
                                : _grid.Rows.Count - 1;
                        }
                        return;
                    }
                }
            }
            else if (cellType == CellType.ColumnHeader && htMove.CellRange.IsValid && CanReorderColumn(htMove) && _rngResizing.Column < 0)
            {
                // Reordering starts once horizontal movement exceeds RESIZING_TOLERANCE while the
                // pointer is still over the pressed column, and only if DraggingColumn is not
                // cancelled.
                if (_rectReorder == null && Math.Abs(pt.X) > RESIZING_TOLERANCE)
                {
                    if (htMove.Column == htDown.Column)
                    {
                        CellRangeEventArgs eDragging = new CellRangeEventArgs(htDown.Panel, htDown.CellRange);
                        _grid.OnDraggingColumn(eDragging);
                        if (!eDragging.Cancel)
                        {
                            AddDragDropIndicatorElement(htMove.CellRange, htDown, fMovingOrResizing);
                            SetCursor(Cursors.Hand);
                        }
                    }
                }
                
                if (_rectReorder != null)
                {
                    // Once the indicators exist, every move repositions the insertion bar, even if
                    // the header branch above did nothing this time.
                    ResetReorderRange(e, htDown);
                    return;
                }
            }
            else if (cellType == CellType.RowHeader && rg.IsValid && CanReorderRow(htMove))
            {
                // Rows use the same start rule as columns, but on vertical movement.
                if (_rectReorder == null && Math.Abs(pt.Y) > RESIZING_TOLERANCE)
                {
                    if (htMove.Row == htDown.Row)
                    {
                        CellRangeEventArgs eDragging = new CellRangeEventArgs(htDown.Panel, htDown.CellRange);
                        _grid.OnDraggingRow(eDragging);
                        if (!eDragging.Cancel)
                        {
                            AddDragDropIndicatorElement(rg, htDown, fMovingOrResizing);
                            SetCursor(Cursors.Hand);
                        }
                    }
                }

                if (_rectReorder != null)
                {
                    ResetReorderRange(e, htDown);
                    return;
                }
            }
            else if (_rectReorder == null && _rngResizing.Column < 0)
            {

                // Any other drag over cells or row headers extends the selection from the press
                // point to the current hit.
                if (cellType == CellType.Cell || cellType == CellType.RowHeader)
                {
                    startTouchAction(true, false, htDown, htMove, fMovingOrResizing);
                }
            }
        }
    }

    // update the cursor depending on the resizing or freezing zone under the mouse
    private void SetCursorAndRange(HitTestInfo ht, bool fUpdateResizingRange = true)
    {
        // GetResizingRange also records _resizeSize for the range it finds. Hover updates
        // _rngResizing so the next press knows it is on a border.
        var rngResizing = GetResizingRange(ht);
        if (fUpdateResizingRange)
        {
            _rngResizing = rngResizing;
        }
        var rngFreezing = GetFreezingRange(ht);
        // Cursor priority: row resize, column resize, frozen row, frozen column; with none of
        // these, the saved cursor is restored.
        SetCursor(rngResizing.Row > -1 ? Cursors.SizeNS :
            rngResizing.Column > -1 ? Cursors.SizeWE :
            rngFreezing.Row > -1 ? GetCursor("FreezeRow.cur") :
            rngFreezing.Column > -1 ? GetCursor("FreezeCol.cur") : null);
    }

    // start selection when the user clicks a cell or a row header
    private void startTouchAction(bool fExtendSelection, bool fToggleSelection, HitTestInfo htDown, HitTestInfo htMove, bool fTouch = false)
    {
        // Selects cells from the press and move hits. Row and column are clamped to 0, so a header
        // hit maps to the first row or column. Nothing happens when the press was outside any row.
        var oldsel = _grid.Selection;
        var cellType = htMove.CellType;
        var row = Math.Max(htMove.Row, 0);
        var col = Math.Max(htMove.Column, 0);

        if (htDown.Row > -1)
        {
            if (_grid.SelectionMode == SelectionMode.ListBox)
            {
                // In ListBox mode, a Ctrl press snapshots the selected rows and records the
                // opposite of the pressed row's state. A press without Ctrl drops the snapshot, so
                // the normal selection path runs.
                if (fToggleSelection)
                {
                    _selectedRows = null;
                    if (ShortcutKeys.IsControlDown())
                    {
                        _fSelectingRows = !_grid.Rows[row].Selected;
                        _selectedRows = new Dictionary<int, bool>();
                        for (var r = 0; r < _grid.Rows.Count; r++)
                        {
                            if (_grid.Rows[r].Selected)
                            {
                                _selectedRows[r] = true;
                            }
                        }
                    }
                }

                if (_selectedRows != null)
                {
                    // Rows between the press and current row take the toggled value; others go
                    // back to the snapshot. Example: rows 1 and 5 selected, Ctrl-press unselected
                    // row 3 and drag to 4 gives rows 1, 3, 4 and 5 selected.
                    var rMin = Math.Min(row, htDown.Row);
                    var rMax = Math.Max(row, htDown.Row);
                    for (var r = 0; r < _grid.Rows.Count; r++)
                    {
                        _grid.Rows[r].Selected = r >= rMin && r <= rMax ? _fSelectingRows : _selectedRows.ContainsKey(r);
                    }
                    return;
                }
            }

            if (cellType == CellType.RowHeader)
            {
                var colmax = _grid.Columns.Count - 1;
                if (fExtendSelection)
                {
                    // Row header selection spans every column; extending keeps the previous
                    // selection's Row2 as the far end.
                    _grid.Select(row, 0, oldsel.Row2, colmax, true);
                    return;
                }
                _grid.Select(row, 0, row, colmax, true);
                return;
            }

            if (htDown.Column > -1)
            {
                if (fExtendSelection)
                {
                    // Extending keeps the previous selection's far corner, so the new corner
                    // follows the pointer while the other end stays put.
                    _grid.Select(row, col, oldsel.Row2, oldsel.Column2, true);
                    return;
                }
                _grid.Select(row, col);
            }
        }
    }

    /// <summary>
    /// Gets the distance between the mouse down position and the current position.
    /// </summary>
    /// <param name="ht">hittest info</param>
    /// <param name="e">Routed event arguments</param>
    /// <returns>Distance from the mouse down position</returns>
    private Point GetDelta(HitTestInfo ht, RoutedEventArgs e)
    {
        // get movement in scrolling control coordinates
        var mouseDown = ht.Point;
        // Both points are relative to the press panel. Example: press (100, 20), move (130, 15)
        // gives (30, -5).
        var mouseMove = Util.GetPosition(e, ht.Panel);
        return new Point(mouseMove.X - mouseDown.X, mouseMove.Y - mouseDown.Y);
    }

    // select, sort or scroll depending on the clicked element
    private void HandleMouseClick(RoutedEventArgs e, bool stopAction)
    {
        var ht = _grid.HitTest(e);
        var ptype = C1InputEventArgs.GetPointerType(e);
        // Ranges are recomputed from this hit, so the press decides whether a drag will resize or
        // freeze.
        _rngResizing = GetResizingRange(ht);
        _rngFreezing = GetFreezingRange(ht);
        switch (ht.CellType)
        {
            case CellType.Cell:
            case CellType.RowHeader:
                // A cell press on the frozen boundary scrolls that axis to the origin, except for
                // a touch tap.
                if (ht.CellType == CellType.Cell
                    && !(_rngFreezing.Row == -1 && _rngFreezing.Column == -1
                    || stopAction && ptype == C1PointerDeviceType.Touch))
                {
                    // scroll to the origin when clicking on the frozen boundary
                    var pos = _grid.ScrollPosition;
                    if (_rngFreezing.Row != -1)
                    {
                        pos.Y = 0;
                    }
                    else if (_rngFreezing.Column != -1)
                    {
                        pos.X = 0;
                    }
                    _grid.ScrollPosition = pos;

                    break;
                }

                // Touch selects on tap (stopAction true), mouse on press (stopAction false); a
                // mouse press on a row header's resize border does not select.
                if (stopAction && ptype == C1PointerDeviceType.Touch || !stopAction && ptype != C1PointerDeviceType.Touch && (ht.CellType == CellType.Cell || _rngResizing.Row == -1))
                {
                    startTouchAction(ShortcutKeys.IsShiftDown(), true, ht, ht, ptype == C1PointerDeviceType.Touch);
                }
                break;

            case CellType.ColumnHeader:
                // sort column only when the user clicks on the header, not on the resizing border
                if (stopAction && ht.Column > -1 && _rngResizing.Column == -1)
                {
                    SortColumn(ht);
                }
                break;

            case CellType.TopLeft:
                if (stopAction)
                {
                    _grid.SelectAll();
                }
                break;
        }
        if (stopAction)
        {
            // The cast gives null when the tap did not come from a mouse button event.
            var mbe = e as MouseButtonEventArgs;
            _grid.OnClick(mbe);
        }
    }

    // auto-size rows or columns when the user double-clicks a header border
    private void HandleMouseDoubleClick(C1TappedEventArgs e)
    {
        // Handlers of the grid's double-click can set Handled to stop the auto-size below.
        _grid.OnDoubleClick(e.OriginalEventArgs as MouseButtonEventArgs);
        if (!e.Handled)
        {
            var pntMouseDown = e.OriginalEventArgs;
            var fMouseDown = _grid.HitTest(pntMouseDown);
            if (fMouseDown == null || fMouseDown.Panel == null)
            {
                return;
            }
            _rngResizing = GetResizingRange(fMouseDown);
            var rg = _rngResizing;

            CellRangeEventArgs ea = new CellRangeEventArgs(fMouseDown.Panel, rg);
            if (fMouseDown.CellType == CellType.ColumnHeader && rg.Column > -1)
            {
                // Auto-sizes the column at the border, then gives other fully selected columns the
                // same treatment.
                _grid.AutoSizeColumn(rg.Column, RESIZE_TO_FIT);
                _grid.OnResizedColumn(ea);
                ResizeColumnIfSelected(true);
                e.Handled = true;
            }
            else if (fMouseDown.CellType == CellType.RowHeader && rg.Row > -1)
            {
                _grid.AutoSizeRow(rg.Row, RESIZE_TO_FIT);
                _grid.OnResizedRow(ea);
                ResizeRowIfSelected(true);
                e.Handled = true;
            }
            else if (fMouseDown.CellType == CellType.TopLeft)
            {
                // The top-left cell can auto-size a fixed row and a fixed column in one
                // double-click when the pointer is near both borders.
                if (rg.Row > -1)
                {
                    _grid.AutoSizeFixedRow(rg.Row, RESIZE_TO_FIT);
                    _grid.OnResizedRow(ea);
                    _grid.UpdateLayout();
                    _grid.UpdateScrollBars(false);
                    e.Handled = true;
                }
                if (rg.Column > -1)
                {
                    _grid.AutoSizeFixedColumn(rg.Column, RESIZE_TO_FIT);
                    _grid.OnResizedColumn(ea);
                    _grid.UpdateLayout();
                    _grid.UpdateScrollBars(false);
                    e.Handled = true;
                }
            }
        }
    }


    // move rows or columns when the mouse button is released
    private void ReorderRowColumn(HitTestInfo ht)
    {
        // Pending edits are committed before rows or columns move.
        _grid.FinishEditing();
        if (ht.CellType == CellType.ColumnHeader && _rngReordering.Column > -1)
        {
            // keep the selection on the same columns after they are moved
            var oldSelection = _grid.Selection;
            // Selection edges are saved as Column objects so the selection can be restored at
            // their new indices after the move.
            var oldLeftCol = oldSelection.Column > -1 ? _grid.Columns[oldSelection.Column] : null;
            var oldRightCol = oldSelection.Column2 > -1 ? _grid.Columns[oldSelection.Column2] : null;
            // The source index is read from the Grid.Column value that AddDragDropIndicatorElement
            // stored on the insertion bar.
            var oldCol = (int)_rectReorder.GetValue(Grid.ColumnProperty);
            var newCol = _rngReordering.Column;

            // _rngReordering.Column is the slot to insert before; removing the source shifts later
            // indices left. Example: moving column 1 to slot 4 calls Move(1, 3).
            if (newCol > oldCol) // adjust when dragging to the right
            {
                newCol--;
            }
            ht.Panel.Columns.Move(oldCol, newCol);
            _grid.OnDraggedColumn(new CellRangeEventArgs(ht.Panel, new CellRange(-1, newCol)));
            if (oldLeftCol != null && oldRightCol != null)
            {
                var leftIdx = oldLeftCol.Index; var rightIdx = oldRightCol.Index;
                _grid.Select(oldSelection.Row, leftIdx, oldSelection.Row2, rightIdx, false);
            }
        }
        else if (ht.CellType == CellType.RowHeader && _rngReordering.Row > -1)
        {
            var oldSelection = _grid.Selection;
            var oldTopRow = oldSelection.Row > -1 ? _grid.Rows[oldSelection.Row] : null;
            var oldBottomRow = oldSelection.Row2 > -1 ? _grid.Rows[oldSelection.Row2] : null;
            // Rows follow the same rule as columns: the source row comes from the bar's Grid.Row,
            // and a slot below the source is reduced by one.
            var oldRow = (int)_rectReorder.GetValue(Grid.RowProperty);
            var newRow = _rngReordering.Row;

            if (newRow > oldRow) // adjust when dragging down
            {
                newRow--;
            }
            ht.Panel.Rows.Move(oldRow, newRow);
            _grid.OnDraggedRow(new CellRangeEventArgs(ht.Panel, new CellRange(newRow, -1)));
            if (oldTopRow != null && oldBottomRow != null)
            {
                _grid.Select(oldTopRow.Index, oldSelection.Column, oldBottomRow.Index, oldSelection.Column2, false);
            }
        }
    }

    // sort a column of data, toggling the direction on repeated clicks
    private void SortColumn(HitTestInfo ht)
    {
        // Direction becomes Descending only when the column is already sorted ascending;
        // otherwise, including a descending sort, it is Ascending. All sort descriptions are
        // cleared first, so only one column sorts, and Ctrl-click removes sorting.
        if (CanSortColumn(ht))
        {
            var view = _grid.CollectionView;
            var col = _grid.Columns[ht.Column];
            var direction = ListSortDirection.Ascending;
            var sortDescriptions = view.SortDescriptions;
            // An empty or null property name, such as an unbound column, does nothing.
            var propertyName = _grid.StripBracketsFromName(col.BoundPropertyName);
            if (!string.IsNullOrEmpty(propertyName))
            {
                foreach (SortDescription sd in sortDescriptions)
                {
                    if (sd.PropertyName == propertyName && sd.Direction == ListSortDirection.Ascending)
                    {
                        direction = ListSortDirection.Descending;
                        break;
                    }
                }
                var ea = new CellRangeEventArgs(ht.Panel, ht.CellRange);
                _grid.OnSortingColumn(ea);
                if (!ea.Cancel)
                {
                    try
                    {
                        // DeferRefresh batches clearing and adding into one view refresh.
                        using (view.DeferRefresh())
                        {
                            sortDescriptions.Clear();
                            if (!ShortcutKeys.IsControlDown())
                            {
                                sortDescriptions.Add(new SortDescription(propertyName, direction));
                            }
                        }
                    }
                    catch
                    {
                    }
                    // SortedColumn is raised even when the sort threw, since any exception is
                    // swallowed above.
                    _grid.OnSortedColumn(ea);
                    _grid.isEditingEnabled = false;
                }
            }
        }
    }

    // find out whether a column of data can be sorted
    private bool CanSortColumn(HitTestInfo ht)
    {
        // Sorting needs a view that can sort, grid and column AllowSorting, and no active editor
        // after pending edits are committed.
        var view = _grid.CollectionView;
        var sortCV = view != null && view.CanSort;
        var sortCol = _grid.AllowSorting && ht.Column > -1 && _grid.Columns[ht.Column].AllowSorting;
        // Also stores whether sorting is possible in the grid's isEditingEnabled flag, a side
        // effect of every call.
        _grid.isEditingEnabled = sortCV && sortCol;
        if (_grid.AllowSorting)
        {
            _grid.FinishEditing();
            if (_grid.ActiveEditor != null)
            {
                return false;
            }

            var cev = view as IEditableCollectionView;
            if (cev != null)
            {
                // Pending adds and edits in the view are committed first; if either is still in
                // progress afterward, sorting is refused.
                if (cev.IsAddingNew) cev.CommitNew();
                if (cev.IsEditingItem) cev.CommitEdit();
                if (cev.IsAddingNew || cev.IsEditingItem) return false;
            }
        }

        return sortCV && sortCol && _grid.ActiveEditor == null;
    }

    // remove temporary and start dragging row/col objects from the visual trees
    private void ResetDragRowColumn(RoutedEventArgs e, ref HitTestInfo ht, bool stopDragHelper = true)
    {
        // ht is passed by ref so clearing it also clears the caller's field, normally _htDown,
        // which ends IsDragging.
        if (ht != null && ht.Panel != null)
        {
            if (_rectResizer != null)
            {
                ht.Panel.Children.Remove(_rectResizer);
                _rectResizer = null;
            }
            if (_rectReorder != null)
            {
                ht.Panel.Children.Remove(_rectReorder);
                _rectReorder = null;
            }
        }

        _lastHit = ht = null;
        // The resizing and reordering ranges are reset; _rngFreezing is left as it is and
        // recomputed on the next hit.
        _rngResizing = _rngReordering = CellRange.Empty;
        if (stopDragHelper)
        {
            _touchTimer.Stop();
            _dragHelper.Complete(); //cancel scrolling on touch move
        }

        // Only callers that pass no event arguments, such as the Escape key path, restore the
        // original cursor here.
        if (e == null)
        {
            SetCursor(null);
        }
    }

    // get freezing range for the cells panel
    private CellRange GetFreezingRange(HitTestInfo ht)
    {
        // Returns the frozen boundary under the pointer in the cells panel. Only the current
        // boundary counts: the edge must belong to the column at index FrozenColumns, or row at
        // FrozenRows.
        int row = ht.Row;
        int col = ht.Column;
        GridPanel p = ht.Panel;
        var rc = ht.Rect;
        CellRange rg = CellRange.Empty;
        // Mouse uses RESIZING_TOLERANCE (3); other pointers use FREEZING_TOLERANCE (30).
        var tolerance = C1InputEventArgs.GetPointerType(ht.MouseEventArgs) == C1PointerDeviceType.Mouse
            ? RESIZING_TOLERANCE
            : FREEZING_TOLERANCE;

        if (ht.CellType == CellType.Cell && _grid.AllowFreezing != AllowFreezing.None)
        {
            // Example: with FrozenColumns 2 and the pointer within 3 pixels of column 2's left
            // edge, Column is 2; the same spot at column 3's edge gives -1.
            if (Math.Abs(ht.Point.X - rc.Left) <= tolerance && col >= 0)
            {
                rg.Column = p.Columns[col].Visible && _grid.FrozenColumns == col ? col : -1;
            }
            else if (Math.Abs(ht.Point.X - rc.Right) <= tolerance && col >= 0 && col + 1 < _grid.Columns.Count)
            {
                rg.Column = p.Columns[col + 1].Visible && _grid.FrozenColumns == col + 1 ? col + 1 : -1;
            }

            if (Math.Abs(ht.Point.Y - rc.Top) <= tolerance && row >= 0)
            {
                rg.Row = p.Rows[row].Visible && _grid.FrozenRows == row ? row : -1;
            }
            else if (Math.Abs(ht.Point.Y - rc.Bottom) <= tolerance && row >= 0 && row + 1 < _grid.Rows.Count)
            {
                rg.Row = p.Rows[row + 1].Visible && _grid.FrozenRows == row + 1 ? row + 1 : -1;
            }
        }

        // AllowFreezing masks out the axes not allowed, even after the edge checks above.
        switch (_grid.AllowFreezing)
        {
            case AllowFreezing.Rows: rg.Column = -1; break;
            case AllowFreezing.Columns: rg.Row = -1; break;
            case AllowFreezing.None: rg.Row = rg.Column = -1; break;
        }

        return rg;
    }

    // get resizing range for grid panels
    private CellRange GetResizingRange(HitTestInfo ht)
    {
        // Finds which row or column a header border drag would resize. A column's left edge
        // resizes the previous column and its right edge resizes this one, both redirected by
        // GetPreviousResizableColumn. A row's top edge resizes the nearest visible row above.
        int row = ht.Row;
        int col = ht.Column;
        GridPanel p = ht.Panel;
        var rc = ht.Rect;
        CellRange rg = CellRange.Empty;
        var tolerance = C1InputEventArgs.GetPointerType(ht.MouseEventArgs) == C1PointerDeviceType.Mouse
            ? RESIZING_TOLERANCE
            : RESIZING_TOLERANCE_TOUCH;

        if (ht.CellType == CellType.ColumnHeader || ht.CellType == CellType.TopLeft)
        {
            if (Math.Abs(ht.Point.X - rc.X) <= tolerance && col > 0)
            {
                // Column 0 has no left neighbor, hence col > 0 above; redirection lets a border
                // reach a collapsed column that follows.
                int redirectedCol = GetPreviousResizableColumn(ht.Panel, Math.Max(0, col - 1));
                Column redirectedColumn = ht.Panel.Columns[redirectedCol];
                rg.Column = redirectedColumn.AllowResizing ? redirectedCol : -1;
                if (!redirectedColumn.IsVisible) rg.Column = -1;
            }
            else if (Math.Abs(ht.Point.X - rc.Right) <= tolerance)
            {
                int redirectedCol = GetPreviousResizableColumn(ht.Panel, col);
                Column redirectedColumn = ht.Panel.Columns[redirectedCol];
                rg.Column = redirectedColumn.AllowResizing ? redirectedCol : -1;
                if (!redirectedColumn.IsVisible) rg.Column = -1;
            }
        }

        if (ht.CellType == CellType.RowHeader || ht.CellType == CellType.TopLeft)
        {
            // Rows use RESIZING_TOLERANCE for every pointer type, unlike columns.
            if (Math.Abs(ht.Point.Y - rc.Y) <= RESIZING_TOLERANCE)
            {
                for (var r = row - 1; r > -1; r--)
                {
                    Row aboveRow = ht.Panel.Rows[r];
                    if (aboveRow.IsVisible)
                    {
                        rg.Row = aboveRow.AllowResizing ? r : -1;
                        break;
                    }
                }
            }
            else if (Math.Abs(ht.Point.Y - rc.Bottom) <= RESIZING_TOLERANCE)
            {
                Row currentRow = ht.Panel.Rows[row];
                rg.Row = currentRow.AllowResizing ? row : -1;
            }
        }


        // AllowResizing masks out the axes not allowed.
        switch (_grid.AllowResizing)
        {
            case AllowResizing.Rows: rg.Column = -1; break;
            case AllowResizing.Columns: rg.Row = -1; break;
            case AllowResizing.None: rg.Row = rg.Column = -1; break;
        }

        // save original row/column size to roll it back if the user presses Escape...
        if (rg.Column > -1)
        {
            // The render size saved here is the base for drag resizing and the value Escape
            // restores.
            _resizeSize.Width = ht.Panel.Columns.GetRenderSize(rg.Column, false);
        }
        if (rg.Row > -1)
        {
            _resizeSize.Height = ht.Panel.Rows.GetRenderSize(rg.Row, false);
        }

        return rg;
    }

    /// <summary>
    /// Walks the columns after col. Visible resizable columns no wider than RESIZING_TOLERANCE are
    /// remembered, and the walk stops at the first wider column. Example: col 2, column 3 has width
    /// 0, column 4 has width 80: returns 3, so the border can reopen a collapsed column.
    /// </summary>
    private int GetPreviousResizableColumn(GridPanel p, int col)
    {
        int triedCol = col;
        for (int i = col + 1; i < p.Columns.Count; i++)
        {
            Column column = p.Columns[i];
            if (column.ActualWidth > RESIZING_TOLERANCE)
            {
                return triedCol;
            }
            else if (column.Visible && column.AllowResizing)
            {
                triedCol = i;
            }
        }

        return triedCol;
    }


    /// <summary>
    /// The resized row's height spreads to the other selected rows. In ListBox mode this needs the
    /// resized row to be selected. Otherwise the selection must contain that row and span every
    /// column. toggle is true for double-click auto-size.
    /// </summary>
    private void ResizeRowIfSelected(bool toggle)
    {

        var rg = _grid.Selection;
        if (_grid.SelectionMode == SelectionMode.ListBox
            && _rngResizing.Row >= 0 && _grid.Rows[_rngResizing.Row].Selected)
        {
            for (var r = 0; r < _grid.Rows.Count; r++)
            {
                if (_grid.Rows[r].Selected)
                {
                    resizeRow(r, toggle);
                }
            }
        }
        else if (rg.ContainsRow(_rngResizing.Row)
            && rg.LeftColumn == 0 && rg.RightColumn == _grid.Columns.Count - 1)
        {
            for (var r = rg.TopRow; r <= rg.BottomRow; r++)
            {
                resizeRow(r, toggle);
            }
        }
    }

    private void resizeRow(int r, bool toggle)
    {
        // The resized row itself is skipped; others are auto-sized or given its height, with
        // Resizing and Resized events on the cells panel.
        var rrg = _rngResizing.Row;
        if (r != rrg)
        {
            var ea = new CellRangeEventArgs(_grid.Cells, new CellRange(r, -1));
            _grid.OnResizingRow(ea);
            if (toggle)
            {
                _grid.AutoSizeRow(r, RESIZE_TO_FIT);
            }
            else
            {
                _grid.Rows[r].Height = _grid.Rows[rrg].Height;
            }
            _grid.OnResizedRow(ea);
        }
    }


    // ** column helpers


    private void ResizeColumnIfSelected(bool toggle)
    {

        // Columns spread their width only when the selection contains the resized column and
        // covers every row, so whole columns are selected.
        var rg = _grid.Selection;

        int rrg = _rngResizing.Column;
        if (rg.ContainsColumn(rrg) && rg.TopRow == 0 && rg.BottomRow == _grid.Rows.Count - 1)
        {
            for (var c = rg.LeftColumn; c <= rg.RightColumn; c++)
            {
                if (c != rrg)
                {
                    var ea = new CellRangeEventArgs(_grid.Cells, new CellRange(-1, c));
                    _grid.OnResizingColumn(ea);
                    if (toggle)
                    {
                        _grid.AutoSizeColumn(c, RESIZE_TO_FIT);
                    }
                    else
                    {
                        _grid.Columns[c].Width = _grid.Columns[rrg].Width;
                    }
                    _grid.OnResizedColumn(ea);
                }
            }
        }
    }

    // move the drag and drop indicator to the position under the mouse

    private CellRange ResetReorderRange(RoutedEventArgs e, HitTestInfo ht)
    {
        // Moves the insertion bar to the header under the pointer and stores the target slot in
        // _rngReordering.
        var panel = ht.Panel;
        var hitPanel = panel.HitTest(e);
        var hitCellType = hitPanel.CellType;
        switch (hitCellType)
        {
            case CellType.ColumnHeader:
                // Scrolling the hovered header into view lets a drag near the edge move toward
                // columns or rows outside the view.
                _grid.ScrollIntoView(-1, hitPanel.Column);
                var tempCol = (int)_rectReorder.GetValue(Grid.ColumnProperty);
                // The target is clamped so the drag cannot pass a column that disallows dragging.
                var newTempCol = GetReorderIndex(panel.Columns, tempCol, hitPanel.Column);
                var rcHeader = panel.GetCellRect(ht.Row, newTempCol); 
                // The right half of a header puts the slot after it. Example: rect X 200, width
                // 100, pointer at 260 (past 250) gives a bar at 298 and slot column + 1.
                if (hitPanel.Point.X > rcHeader.X + rcHeader.Width / 2)
                {
                    rcHeader.X = rcHeader.Right - 2;
                    newTempCol++;
                }
                else
                {
                    rcHeader.X = rcHeader.X - 2;
                }
                // The bar is RESIZING_TOLERANCE thick, centered about the boundary by the 2-pixel
                // offset.
                rcHeader.Width = RESIZING_TOLERANCE;
                _rectReorder.Arrange(rcHeader);
                _rngReordering.SetRange(-1, newTempCol);
                break;
            case CellType.RowHeader:
                _grid.ScrollIntoView(hitPanel.Row, -1);
                var tempRow = (int)_rectReorder.GetValue(Grid.RowProperty);
                var newTempRow = GetReorderIndex(panel.Rows, tempRow, hitPanel.Row);
                var rProw = panel.GetCellRect(newTempRow, ht.Column);
                if (hitPanel.Point.Y > rProw.Y + rProw.Height / 2)
                {
                    rProw.Y = rProw.Bottom - 2;
                    newTempRow++;
                }
                else
                {
                    rProw.Y = rProw.Y - 2;
                }
                rProw.Height = RESIZING_TOLERANCE;
                _rectReorder.Arrange(rProw);
                _rngReordering.SetRange(newTempRow, -1);
                break;
        }
        // The first indicator is rearranged over the cell rect of its own range, so it stays on
        // the dragged header.
        var visualReorderRange = new CellRange(_rectResizer);
        _rectResizer.Arrange(panel.GetCellRect(visualReorderRange));
        return _rngReordering;
    }

    /// <summary>
    /// Clamps a reorder target so it cannot pass an item with AllowDragging false. Changing
    /// ReorderCol inside a loop also ends that loop. Example: from 1 to 5 with item 3 locked gives
    /// 2; from 5 to 1 with item 3 locked gives 4.
    /// </summary>
    private int GetReorderIndex(IList rcs, int tempCol, int ReorderCol)
    {
        for (var c = tempCol; c < ReorderCol; c++)
        {
            if (!((RowCol)rcs[c + 1]).AllowDragging)
            {
                ReorderCol = c;
            }
        }
        for (var c = tempCol; c > ReorderCol && c > -1; c--)
        {
            if (!((RowCol)rcs[c - 1]).AllowDragging)
            {
                ReorderCol = c;
            }
        }
        return ReorderCol;
    }

    // add temporary drag and drop row/col objects to the visual tree
    private void AddDragDropIndicatorElement(CellRange rnge, HitTestInfo ht, bool compensateOffset = false)
    {
        var panel = ht.Panel;
        // Two rectangles are made, both placed at the pressed range and above the cells through
        // ZIndex 1. The first stays on the dragged header; the second becomes the insertion bar.
        // The Grid.Column and Grid.Row values set here are read back later as the source index.
        for (var i = 0; i < 2; i++)
        {
            var dr = new Rectangle();
            dr.SetValue(Panel.ZIndexProperty, 1);
            dr.SetValue(Grid.ColumnProperty, rnge.Column);
            dr.SetValue(Grid.RowProperty, rnge.Row);
            if (i == 0)
            {
                _rectResizer = dr;

            }
            else
            {
                _rectReorder = dr;
            }
            dr.Fill = _grid.DragDropIndicatorBrush;
            panel.Children.Add(dr);
        }
    }

    // find out whether columns can be re-ordered
    private bool CanReorderColumn(HitTestInfo ht)
    {
        // Columns can be dragged only when AllowDragging is Columns or Both and the column itself
        // allows it.
        if (_grid.AllowDragging != AllowDragging.Columns && _grid.AllowDragging != AllowDragging.Both)
        {
            return false;
        }

        return _grid.Columns[ht.Column].AllowDragging;
    }

    // find out whether rows can be re-ordered
    private bool CanReorderRow(HitTestInfo ht)
    {
        // Row dragging is refused whenever AllowSorting is true, or when the view is both grouped
        // and sorted.
        if (_grid.CollectionView != null)
        {
            if (_grid.CollectionView.CanGroup
                && _grid.CollectionView.GroupDescriptions.Count > 0
                && _grid.CollectionView.CanSort
                && _grid.CollectionView.SortDescriptions.Count > 0
                || _grid.AllowSorting)// prefer Sorting if AllowSorting = true
            {
                return false;
            }
        }

        // Beyond that, rows need AllowDragging Rows or Both and AllowDragging on the row itself.
        if (_grid.AllowDragging != AllowDragging.Rows && _grid.AllowDragging != AllowDragging.Both)
        {
            return false;
        }

        return _grid.Rows[ht.Row].AllowDragging;
    }
    #endregion
}
