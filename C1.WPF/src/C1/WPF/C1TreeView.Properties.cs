/*
 * Declares the tree's public dependency properties and their CLR wrappers; registration and
 * default values are done in the static constructor of the same class. Most setters write straight
 * through SetValue. AutoSearchResetDelay goes through SetAutoSearchResetDelay so it can be
 * clamped, and SelectedItem, SelectedItems and IsFocused have non-public setters, so only the
 * control updates them. The SelectionMode callback raises SelectionModeChanged, which the control
 * itself subscribes to so its TreeSelectionModel stays in step. The ExpandMode callback forwards
 * to an instance method that drops the tracked expanded nodes when Multiple is chosen.
 */
#pragma warning disable 108
#pragma warning disable 1591

namespace C1.WPF
{
	using System;
	using System.ComponentModel;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Automation.Peers;
	using System.Windows.Controls.Primitives;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Collections;

	public partial class C1TreeView
	{

		/// <summary>
		/// Idle time in milliseconds after which ProcessAutoSearchKey empties the auto-search
		/// buffer before handling the next key; it is registered with a default of 400.
		/// </summary>
		public static readonly DependencyProperty AutoSearchResetDelayProperty;

		public Int32 AutoSearchResetDelay
		{
			get { return (Int32)GetValue(AutoSearchResetDelayProperty); }
			// SetAutoSearchResetDelay stores Math.Max(0, value), so -50 is kept as 0. With 0,
			// every key press sees at least 0 ms elapsed, so each one starts a fresh search
			// buffer.
			set { SetAutoSearchResetDelay(value); }
		}

		public static readonly DependencyProperty SelectedItemProperty;

		public C1TreeViewItem SelectedItem
		{
			get { return (C1TreeViewItem)GetValue(SelectedItemProperty); }
			// Written only by SelectionControllerSelectionChangedIndices. It maps the selection
			// model's current index to a container, or to null when the model has none or the
			// index is past the flattened list.
			private set { SetValue(SelectedItemProperty, value); }
		}

		public static readonly DependencyProperty AllowDragDropProperty;

		public Boolean AllowDragDrop
		{
			get { return (Boolean)GetValue(AllowDragDropProperty); }
			set { SetValue(AllowDragDropProperty, value); }
		}

		public static readonly DependencyProperty AutoSearchProperty;

		public Boolean AutoSearch
		{
			get { return (Boolean)GetValue(AutoSearchProperty); }
			set { SetValue(AutoSearchProperty, value); }
		}

		public static readonly DependencyProperty KeyboardNavigationProperty;

		public Boolean KeyboardNavigation
		{
			get { return (Boolean)GetValue(KeyboardNavigationProperty); }
			set { SetValue(KeyboardNavigationProperty, value); }
		}

		public static readonly DependencyProperty SelectionModeProperty;

		public C1SelectionMode SelectionMode
		{
			get { return (C1SelectionMode)GetValue(SelectionModeProperty); }
			set { SetValue(SelectionModeProperty, value); }
		}

		/// <summary>
		/// SelectionModeChanged is raised only while this is true; it starts as true.
		/// </summary>
		private bool _doNeedToFireSelChangeEx = true;

		public event EventHandler<PropertyChangedEventArgs<C1SelectionMode>> SelectionModeChanged;

		/// <summary>
		/// Metadata callback of SelectionModeProperty, so it does not run when the assigned mode
		/// equals the current one. The control's own OnSelectionModeChanged listener, attached in
		/// RegisterSelectionListener, then copies the new mode into the selection model and commits
		/// any header edit.
		/// </summary>
		private static void OnSelectionModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var obj = d as C1TreeView;
			if (obj.SelectionModeChanged != null && obj._doNeedToFireSelChangeEx == true)
				obj.SelectionModeChanged(obj, new PropertyChangedEventArgs<C1SelectionMode> { OldValue = (C1SelectionMode)e.OldValue, NewValue = (C1SelectionMode)e.NewValue });
		}

		public static readonly DependencyProperty SelectedItemsProperty;

		public IList<C1TreeViewItem> SelectedItems
		{
			get { return (IList<C1TreeViewItem>)GetValue(SelectedItemsProperty); }
			// Initialize assigns one List. SelectionControllerSelectionChangedIndices then clears
			// and refills that same instance in place, so a caller holding the reference sees
			// later selections.
			private set { SetValue(SelectedItemsProperty, value); }
		}

		public static readonly DependencyProperty ExpandOnClickProperty;

		public Boolean ExpandOnClick
		{
			get { return (Boolean)GetValue(ExpandOnClickProperty); }
			set { SetValue(ExpandOnClickProperty, value); }
		}

		public static readonly DependencyProperty ExpandModeProperty;

		public ExpandMode ExpandMode
		{
			get { return (ExpandMode)GetValue(ExpandModeProperty); }
			set { SetValue(ExpandModeProperty, value); }
		}

		/// <summary>
		/// Passes the previous mode to the instance OnExpandModeChanged, which reads the new mode
		/// from the property and empties the expanded-node list when it is Multiple.
		/// </summary>
		private static void OnExpandModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1TreeView tree = d as C1TreeView;
			var oldValue = (ExpandMode)e.OldValue;
			tree.OnExpandModeChanged(oldValue);
		}

		public static readonly DependencyProperty ScrollBarStyleProperty;

		public Style ScrollBarStyle
		{
			get { return (Style)GetValue(ScrollBarStyleProperty); }
			set { SetValue(ScrollBarStyleProperty, value); }
		}

		public static readonly DependencyProperty AutoScrollModeProperty;

		public AutoScrollMode AutoScrollMode
		{
			get { return (AutoScrollMode)GetValue(AutoScrollModeProperty); }
			set { SetValue(AutoScrollModeProperty, value); }
		}

		public static readonly DependencyProperty EditTemplateProperty;

		public DataTemplate EditTemplate
		{
			get { return (DataTemplate)GetValue(EditTemplateProperty); }
			set { SetValue(EditTemplateProperty, value); }
		}

		/// <summary>
		/// LineThickness, LineStroke, ShowLines and LineDashArray are bound onto each item
		/// container in PrepareContainerForItemOverride, so a change here reaches every prepared
		/// item.
		/// </summary>
		public static readonly DependencyProperty LineThicknessProperty;

		/// <summary>
		/// Gets or sets size of the line
		/// </summary>
		public Double LineThickness
		{
			get { return (double)GetValue(LineThicknessProperty); }
			set { SetValue(LineThicknessProperty, value); }
		}

		public static readonly DependencyProperty LineStrokeProperty;

		/// <summary>
		/// Gets or sets brush for lines
		/// </summary>
		public System.Windows.Media.Brush LineStroke
		{
			get { return (System.Windows.Media.Brush)GetValue(LineStrokeProperty); }
			set { SetValue(LineStrokeProperty, value); }
		}

		public static readonly DependencyProperty ShowLinesProperty;

		/// <summary>
		/// Specifies if tree must display lines for hierarchy
		/// </summary>
		public Boolean ShowLines
		{
			get { return (bool)GetValue(ShowLinesProperty); }
			set { SetValue(ShowLinesProperty, value); }
		}

		public static readonly DependencyProperty LineDashArrayProperty;

		/// <summary>
		/// Gets or sets LineDashArray property, value type is DoubleCollection
		/// </summary>
		public DoubleCollection LineDashArray
		{
			get { return (DoubleCollection)GetValue(LineDashArrayProperty); }
			set { SetValue(LineDashArrayProperty, value); }
		}

		public static readonly DependencyProperty FocusCuesVisibilityProperty;

		public Visibility FocusCuesVisibility
		{
			get { return (Visibility)GetValue(FocusCuesVisibilityProperty); }
			set { SetValue(FocusCuesVisibilityProperty, value); }
		}

		public static readonly DependencyProperty DisabledCuesVisibilityProperty;

		public Visibility DisabledCuesVisibility
		{
			get { return (Visibility)GetValue(DisabledCuesVisibilityProperty); }
			set { SetValue(DisabledCuesVisibilityProperty, value); }
		}

		public static readonly DependencyProperty IsFocusedProperty;

		/// <summary>
		/// Hides the inherited IsFocused of the same name. The GotFocus and LostFocus handlers set
		/// it to true and false.
		/// </summary>
		public Boolean IsFocused
		{
			get { return (Boolean)GetValue(IsFocusedProperty); }
			internal set { SetValue(IsFocusedProperty, value); }
		}

		/// <summary>
		/// Each change moves the template between the Focused and Unfocused visual states with
		/// transitions, reading the new value through IsFocused.
		/// </summary>
		private static void OnIsFocusedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
            var obj = d as C1TreeView;
            obj.ChangeVisualStateFocus(true);
        }

		public static readonly DependencyProperty ValidationDecoratorStyleProperty;

		public Style ValidationDecoratorStyle
		{
			get { return (Style)GetValue(ValidationDecoratorStyleProperty); }
			set { SetValue(ValidationDecoratorStyleProperty, value); }
		}

		/// <summary>
		/// MouseOverBrush, SelectedBackground and Foreground are bound onto each item container
		/// when it is prepared, so a brush set on the tree applies to all items.
		/// </summary>
		public static readonly DependencyProperty MouseOverBrushProperty;

        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }

		public static readonly DependencyProperty SelectedBackgroundProperty;

        public Brush SelectedBackground
        {
            get { return (Brush)GetValue(SelectedBackgroundProperty); }
            set { SetValue(SelectedBackgroundProperty, value); }
        }

	}
}
