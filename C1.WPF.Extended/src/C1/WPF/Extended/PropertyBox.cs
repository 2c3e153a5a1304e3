using C1.WPF.Extended.PropertyGrid;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using C1.WPF.Extended;

namespace C1.WPF.Extended
{
	[TemplateVisualState( Name = "Normal", GroupName = "CommonStates" )]
	[TemplateVisualState( Name = "MouseOver", GroupName = "CommonStates" )]
	[TemplateVisualState( Name = "Disabled", GroupName = "CommonStates" )]
	[TemplateVisualState( Name = "Unfocused", GroupName = "FocusStates" )]
	[TemplateVisualState( Name = "Focused", GroupName = "FocusStates" )]
	[TemplateVisualState( Name = "ResetButtonShown", GroupName = "ResetButtonStates" )]
	[TemplateVisualState( Name = "ResetButtonHidden", GroupName = "ResetButtonStates" )]

	[TemplatePart(Name = LabelElementName, Type = typeof(TextBlock))]
	[TemplatePart(Name = EditorBorderElementName, Type = typeof(Border))]
	[TemplatePart(Name = RootElementName, Type = typeof(Grid))]
	[TemplatePart(Name = ResetButtonElementName, Type = typeof(Button))]
	[StyleTypedPropertyAttribute(Property = "LabelStyle", StyleTargetType = typeof(TextBlock))]
	public partial class PropertyBox : Control
	{
		/// <summary>
		/// These delegate fields back the two reset events. The add and remove accessors below
		/// update them without locks.
		/// </summary>
		PropertyBoxChangedEventHandler _propertyResettingEventHandler;
		PropertyBoxChangedEventHandler _propertyResetEventHandler;
	
	    /// <summary>
	    /// Property resetting event is triggered whenever <see cref="ResetButton"/> is clicked, before the selected properties are set to their default value.
	    /// </summary>
	    public event PropertyBoxChangedEventHandler PropertyResetting
	    {
	        add
	        {
	            PropertyBoxChangedEventHandler oldHandler;
	            PropertyBoxChangedEventHandler currentHandler = _propertyResettingEventHandler;
	            
	            // This is a compare-and-swap retry loop. If another thread changes the field
	            // between the read and the swap, the combine is repeated against the newer
	            // delegate, so neither subscription is lost.
	            do
	            {
	                oldHandler = currentHandler;
	                PropertyBoxChangedEventHandler newHandler = (PropertyBoxChangedEventHandler)Delegate.Combine(oldHandler, value);
	                currentHandler = Interlocked.CompareExchange<PropertyBoxChangedEventHandler>(ref _propertyResettingEventHandler, newHandler, oldHandler);
	            } while (currentHandler != oldHandler);
	        }
	        remove
	        {
	            PropertyBoxChangedEventHandler oldHandler;
	            PropertyBoxChangedEventHandler currentHandler = _propertyResettingEventHandler;
	            
	            // The same retry loop as the add accessor, using Delegate.Remove.
	            do
	            {
	                oldHandler = currentHandler;
	                PropertyBoxChangedEventHandler newHandler = (PropertyBoxChangedEventHandler)Delegate.Remove(oldHandler, value);
	                currentHandler = Interlocked.CompareExchange<PropertyBoxChangedEventHandler>(ref _propertyResettingEventHandler, newHandler, oldHandler);
	            } while (currentHandler != oldHandler);
	        }
	    }

	    /// <summary>
	    /// Property reset event is triggered after editor sets properties to defaults, following <see cref="PropertyBox.PropertyResetting"/> event.
	    /// </summary>
	    public event PropertyBoxChangedEventHandler PropertyReset
	    {
	        add
	        {
	            PropertyBoxChangedEventHandler oldHandler;
	            PropertyBoxChangedEventHandler currentHandler = _propertyResetEventHandler;
	            do
	            {
	                oldHandler = currentHandler;
	                PropertyBoxChangedEventHandler newHandler = (PropertyBoxChangedEventHandler)Delegate.Combine(oldHandler, value);
	                currentHandler = Interlocked.CompareExchange<PropertyBoxChangedEventHandler>(ref _propertyResetEventHandler, newHandler, oldHandler);
	            } while (currentHandler != oldHandler);
	        }
	        remove
	        {
	            PropertyBoxChangedEventHandler oldHandler;
	            PropertyBoxChangedEventHandler currentHandler = _propertyResetEventHandler;
	            do
	            {
	                oldHandler = currentHandler;
	                PropertyBoxChangedEventHandler newHandler = (PropertyBoxChangedEventHandler)Delegate.Remove(oldHandler, value);
	                currentHandler = Interlocked.CompareExchange<PropertyBoxChangedEventHandler>(ref _propertyResetEventHandler, newHandler, oldHandler);
	            } while (currentHandler != oldHandler);
	        }
	    }

	    /// <summary>
	    /// Gets the editors available on <see cref="PropertyBox"/>.
	    /// When the <see cref="PropertyBox.PropertyAttribute"/> names no editor, the first one
	    /// that supports the property is used.
	    /// </summary>
	    public List<ITypeEditorControl> AvailableEditors
	    {
	        get
	        {
	            return _availableEditors;
	        }
	        internal set
	        {
	            _availableEditors = value;
	        }
	    }

	    /// <summary>
	    /// Notifies the owner that the value of this object has changed.
	    /// </summary>
	    public event PropertyChangedEventHandler ValueChanged;

	    #region ** Current editor

	    public ITypeEditorControl CurrentEditor
	    {
	        get
	        {
	            // This returns null before the template is applied, or when the hosted child is
	            // not an editor.
	            return _elementEditorBorder != null ? _elementEditorBorder.Child as ITypeEditorControl : null;
	        }
	        set
	        {
	            // An editor that is not a UIElement is ignored silently, and the current editor
	            // stays in place. Null clears the editor host.
	            if (value == null || value is UIElement)
	            {
	                // Detach previous editor
	                if (this.CurrentEditor != null)
	                {
	                    // The old editor is detached and unsubscribed before it is replaced, so it
	                    // no longer writes to the property or raises ValueChanged through this
	                    // box.
	                    this.CurrentEditor.Detach(this.PropertyAttribute);
	                    this.CurrentEditor.ValueChanged -= CurrentEditor_ValueHasChanged;
	                }
	                
	                // Set current editor as content
	                _elementEditorBorder.Child = (value as UIElement);
	                
	                // Attach new one
	                if (value != null)
	                {
	                    // Editors for several properties attach to the whole group instead of to
	                    // the single attribute.
	                    if (value is ITypeMutipleEditorControl)
	                    {
	                        (value as ITypeMutipleEditorControl).Attach(Group);
	                    }
	                    else
	                    {
	                        value.Attach(this.PropertyAttribute);
	                    }

	                    value.ValueChanged += CurrentEditor_ValueHasChanged;
	                }
	            }
	        }
	    }
	    #endregion
	    
	    #region ** Parts
	    /// <summary>
	    /// Gets label text.
	    /// </summary>
	    public TextBlock Label
	    {
	        get
	        {
	            return _elementLabel;
	        }
	    }
	    /// <summary>
	    /// Gets the root panel.
	    /// </summary>
	    public Grid Panel
	    {
	        get
	        {
	            return _elementRoot;
	        }
	    }
	    /// <summary>
	    /// Gets reset button.
	    /// </summary>
	    /// <remarks>
	    /// <para>While it is exposed, you can bind properties on the button.</para>
	    /// </remarks>
	    public Button ResetButton
	    {
	        get
	        {
	            return _elementResetButton;
	        }
	    }
	    #endregion
	}
}
namespace C1.WPF.Extended
{
	partial class PropertyBox
	{
	    /// <summary>
	    /// Identifies the desired label width attached property.
	    /// </summary>
	    internal static readonly DependencyProperty DesiredLabelWidthProperty =
	        DependencyProperty.RegisterAttached("DesiredLabelWidth", typeof(double), typeof(PropertyBox), null);
	    internal static double GetDesiredLabelWidth(DependencyObject element)
	    {
	        object value = element.GetValue(DesiredLabelWidthProperty);
	        // The property is registered with null metadata, so an unset value reads as the double
	        // default of 0.
	        return value != null ? (double)value : 0d;
	    }
	    internal static void SetDesiredLabelWidth(DependencyObject element, double value)
	    {
	        element.SetValue(DesiredLabelWidthProperty, value);
	    }
	}
}
namespace C1.WPF.Extended
{
	partial class PropertyBox
	{
	    protected override AutomationPeer OnCreateAutomationPeer()
	    {
	        // The peer is created once and reused. When the factory returns null, the base peer is
	        // used instead.
	        if (_automationPeer == null)
	        {
	             _automationPeer = AutomationPeerFactory.CreateAutomationPeer(this, typeof(PropertyBox));
	        }

	        return _automationPeer ?? base.OnCreateAutomationPeer();
	    }
	    private AutomationPeer _automationPeer;
	}
}
namespace C1.WPF.Extended {

	partial class PropertyBox {

		#region Fields & consts

		PropertyGroup _propertyGroup;

		/// <summary> Suppresses updates from the property attribute. </summary>
		bool _editorBindingSuppressed;

		IEnumerable<FrameworkElement> _parents;

		List<ITypeEditorControl> _availableEditors;

		/// <summary>
		/// Holds the desired label width.
		/// </summary>
		private double _desiredLabelWidth;
		
		/// <summary>
		/// Indicates that the control is loaded correctly.
		/// </summary>
		internal bool _isLoaded;
		/// <summary>
		/// Label text.
		/// </summary>
		internal TextBlock _elementLabel;
		/// <summary>
		/// Name of the Label element.
		/// </summary>
		internal const string LabelElementName = "Label";
		
		/// <summary>
		/// Editor host panel.
		/// </summary>
		internal Border _elementEditorBorder;
		/// <summary>
		/// Name of the EditorBorder element.
		/// </summary>
		internal const string EditorBorderElementName = "EditorBorder";
		
		/// <summary>
		/// Root panel.
		/// </summary>
		internal Grid _elementRoot;
		/// <summary>
		/// Name of the Root element.
		/// </summary>
		internal const string RootElementName = "Root";
		
		/// <summary>
		/// Reset button.
		/// </summary>
		internal Button _elementResetButton;
		/// <summary>
		/// Name of the ResetButton element.
		/// </summary>
		internal const string ResetButtonElementName = "ResetButton";
		#endregion

		/// <summary>
		/// Gets or sets the property group edited by this instance.
		/// </summary>
		internal PropertyGroup Group {
			get {
				return _propertyGroup;
			}
			set {
				_propertyGroup = value;
			}
		}

		/// <summary>
		/// Gets all parents of this instance.
		/// </summary>
		protected IEnumerable<FrameworkElement> Parents {
			get {
				// The parent chain is computed once and cached. If the control is later moved to
				// another container, the cached chain still points at the old parents.
				if (_parents == null)
					_parents = Extensions.GetAllParents(this);
				return _parents;
			}
		}

		/// <summary>
		/// Gets or sets the desired label width.
		/// </summary>
		internal double DesiredLabelWidth {
			get {
				return _desiredLabelWidth;
			}
			set {
				_desiredLabelWidth = value;
			}
		}
	}

}

namespace C1.WPF.Extended {

	partial class PropertyBox {

		#region ** dependency properties

		static PropertyBox()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertyBox), new FrameworkPropertyMetadata(typeof(PropertyBox)));
		}

		#region * PropertyAttribute

		/// <summary>
		/// Identifies the PropertyAttribute dependency property.
		/// </summary>
		public static readonly DependencyProperty PropertyAttributeProperty =
		    DependencyProperty.Register("PropertyAttribute", typeof(PropertyAttribute), typeof(PropertyBox), new PropertyMetadata(PropertyAttributeChanged)
		);

		private static void PropertyAttributeChanged(DependencyObject e, DependencyPropertyChangedEventArgs args)
		{
			PropertyBox control = (PropertyBox)e;
		    PropertyAttribute val = (PropertyAttribute)args.OldValue;
			control.OnPropertyAttributePropertyChanged(val);
		}

		#endregion

		#region * LabelWidth

		/// <summary>
		/// Identifies the LabelWidth dependency property.
		/// </summary>
		public static readonly DependencyProperty LabelWidthProperty =
		    DependencyProperty.Register("LabelWidth", typeof(double), typeof(PropertyBox), new PropertyMetadata(LabelWidthChanged)
		);

		private static void LabelWidthChanged(DependencyObject e, DependencyPropertyChangedEventArgs args)
		{
			PropertyBox control = (PropertyBox)e;
		    double val = (double)args.OldValue;
			control.OnLabelWidthPropertyChanged(val);
		}

		#endregion

		#region * EditorWidth

		/// <summary>
		/// Identifies the EditorWidth dependency property.
		/// </summary>
		public static readonly DependencyProperty EditorWidthProperty =
		    DependencyProperty.Register("EditorWidth", typeof(double), typeof(PropertyBox), new PropertyMetadata(EditorWidthChanged)
		);

		private static void EditorWidthChanged(DependencyObject e, DependencyPropertyChangedEventArgs args)
		{
			PropertyBox control = (PropertyBox)e;
		    double val = (double)args.OldValue;
			control.OnEditorWidthPropertyChanged(val);
		}

		#endregion

		#region * LabelStyle

		/// <summary>
		/// Identifies the LabelStyle dependency property.
		/// </summary>
		public static readonly DependencyProperty LabelStyleProperty =
		    DependencyProperty.Register("LabelStyle", typeof(Style), typeof(PropertyBox), null);

		#endregion

		#region * ShowResetButton

		/// <summary>
		/// Identifies the ShowResetButton dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowResetButtonProperty =
		    DependencyProperty.Register("ShowResetButton", typeof(bool), typeof(PropertyBox), new PropertyMetadata(false, ShowResetButtonChanged)
		);

		private static void ShowResetButtonChanged(DependencyObject e, DependencyPropertyChangedEventArgs args)
		{
			PropertyBox control = (PropertyBox)e;
			control.ChangeVisualStateResetButton(true);
		}

		#endregion

		#region * CurrentLabelWidth

		/// <summary>
		/// Identifies the CurrentLabelWidth dependency property.
		/// </summary>
		internal static readonly DependencyProperty CurrentLabelWidthProperty =
		    DependencyProperty.Register("CurrentLabelWidth", typeof(double), typeof(PropertyBox), new PropertyMetadata(CurrentLabelWidthChanged)
		);

		private static void CurrentLabelWidthChanged(DependencyObject e, DependencyPropertyChangedEventArgs args)
		{
			PropertyBox control = (PropertyBox)e;
		    double val = (double)args.OldValue;
			control.OnCurrentLabelWidthPropertyChanged(val);
		}

		#endregion

		#region * MinLabelWidth

		/// <summary>
		/// Identifies the MinLabelWidth dependency property.
		/// </summary>
		public static readonly DependencyProperty MinLabelWidthProperty =
		    DependencyProperty.Register("MinLabelWidth", typeof(double), typeof(PropertyBox), null
		);

		#endregion

		#region * MinEditorWidth

		/// <summary>
		/// Identifies the MinEditorWidth dependency property.
		/// </summary>
		public static readonly DependencyProperty MinEditorWidthProperty =
		    DependencyProperty.Register("MinEditorWidth", typeof(double), typeof(PropertyBox), null
		);

		#endregion

		#region * MaxLabelWidth

		/// <summary>
		/// Identifies the MaxLabelWidth dependency property.
		/// </summary>
		public static readonly DependencyProperty MaxLabelWidthProperty =
		    DependencyProperty.Register("MaxLabelWidth", typeof(double), typeof(PropertyBox), new PropertyMetadata(double.PositiveInfinity)
		);

		#endregion

		#region * MaxEditorWidth

		/// <summary>
		/// Identifies the MaxEditorWidth dependency property.
		/// </summary>
		public static readonly DependencyProperty MaxEditorWidthProperty =
		    DependencyProperty.Register("MaxEditorWidth", typeof(double), typeof(PropertyBox), new PropertyMetadata(double.PositiveInfinity)
		);

		#endregion

		#region * FocusCuesVisibility

		/// <summary>
		/// Identifies the FocusCuesVisibility dependency property.
		/// </summary>
		public static readonly DependencyProperty FocusCuesVisibilityProperty =
		    DependencyProperty.Register("FocusCuesVisibility", typeof(Visibility), typeof(PropertyBox), new PropertyMetadata(Visibility.Visible)
		);

		#endregion

		#region * DisabledCuesVisibility

		/// <summary>
		/// Identifies the DisabledCuesVisibility dependency property.
		/// </summary>
		public static readonly DependencyProperty DisabledCuesVisibilityProperty =
		    DependencyProperty.Register("DisabledCuesVisibility", typeof(Visibility), typeof(PropertyBox), new PropertyMetadata(Visibility.Visible)
		);

		#endregion


		#region * ForceMouseOver

		/// <summary>
		/// Identifies the ForceMouseOver dependency property.
		/// </summary>
		internal static readonly DependencyProperty ForceMouseOverProperty =
		    DependencyProperty.Register("ForceMouseOver", typeof(bool), typeof(PropertyBox), new PropertyMetadata(ForceMouseOverChanged)
		);

		private static void ForceMouseOverChanged(DependencyObject e, DependencyPropertyChangedEventArgs args)
		{
			PropertyBox control = (PropertyBox)e;
			control.ChangeVisualStateCommon(true);
		}

		#endregion

		#region * IsFocused

		/// <summary>
		/// Identifies the IsFocused dependency property.
		/// </summary>
		public static readonly DependencyProperty IsFocusedProperty =
		    DependencyProperty.Register("IsFocused", typeof(bool), typeof(PropertyBox), new PropertyMetadata(IsFocusedChanged)
		);

		private static void IsFocusedChanged(DependencyObject e, DependencyPropertyChangedEventArgs args)
		{
			PropertyBox control = (PropertyBox)e;
			control.ChangeVisualStateFocus(true);
		}

		#endregion

		#region ** event handlers
		
		private void ElementRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs args)
		{
			this.Focus();
		}

		private void PropertyBox_GotFocus(object sender, RoutedEventArgs args)
		{
			this.IsFocused = true;
		}

		private void PropertyBox_LostFocus(object sender, RoutedEventArgs args)
		{
			this.IsFocused = false;
		}

		private void ElementResetButton_Click(object sender, RoutedEventArgs args)
		{
			// The order matters: Resetting handlers run before any value is written, and Reset
			// handlers run after all properties have been set to their defaults.
			this.RaiseResetting();
			this.SetPropertyAttributeValuesWithValueAsDefaults(true);
			this.RaiseReset();
		}
		#endregion event handlers
		#endregion dependency properties
	}
}
namespace C1.WPF.Extended
{
	partial class PropertyBox
	{
	    /// <summary>
	    /// Indicates whether IsMouseOverChanged event gets fired to subscriber. It may be preferably be set to true.
	    /// </summary>
	    private bool _firesIsMouseOverChanged = true;

	    /// <summary>
	    /// Occurs when the IsMouseOver property changes.
	    /// </summary>
	    public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;
	}
}
namespace C1.WPF.Extended {

	/// <summary>
	/// PropertyBox is a control that can hold a editor or type-editor to let user visually modify properties of typed or non-typed object model.
	/// This is also a core part of <see cref="C1PropertyGrid"/> control.
	/// </summary>
	partial class PropertyBox : Control {

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PropertyBox"/> class.
		/// </summary>
		public PropertyBox() {
			this.Loaded += PropertyBox_Loaded;
			this.IsEnabledChanged += PropertyBox_IsEnabledChanged;
			this.GotFocus += PropertyBox_GotFocus;
			this.LostFocus += PropertyBox_LostFocus;
			this.Init();
		}

		#endregion

		#region Overriden members

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate.
		/// In simplest terms, this means the method is called just before a UI element displays in an application.
		/// </summary>
		public override void OnApplyTemplate() {
			// The template part lookups add to this string. Any text in it afterwards means a
			// required part was missing or had the wrong type.
			string errorStr = string.Empty;

			// Get the value of the attached template parts.
			base.OnApplyTemplate();
			// The loaded flag is set first and cleared again on a template error. SuspendEditor
			// and ResumeEditor use it to decide whether an editor can be detached or attached.
			this._isLoaded = true;
			this._elementLabel = GetTemplateChild<TextBlock>(LabelElementName, true, ref errorStr);
			this._elementEditorBorder = GetTemplateChild<Border>(EditorBorderElementName, true, ref errorStr);
			this._elementRoot = GetTemplateChild<Grid>(RootElementName, true, ref errorStr);
			// The reset button is optional. The other three parts are required.
			this._elementResetButton = GetTemplateChild<Button>(ResetButtonElementName, false, ref errorStr);
			
			if (this._elementResetButton != null)
				Attach_ElementResetButton();

			// Check for errors caused by template parts.
			if (!string.IsNullOrEmpty(errorStr)) {
				this._isLoaded = false;
				// When no template is set, the method returns quietly. Outside design mode a
				// broken template throws.
				if (this.Template == null)
					return;
				
				if (!PlatformIndependent.IsInDesignMode(this))
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to {0}.\nDetails: {1}", "PropertyBox", errorStr));
			} else {
				// Initial visual states are applied without transitions so the control does not
				// animate on first display.
				this.ChangeVisualStateResetButton(false);
				this.ChangeVisualStateCommon(false);
				this.ChangeVisualStateFocus(false);
				this.UpdateBindingsFromPropertyAttribute();
			}
		}

		protected override Size MeasureOverride(Size availableSize) {
			// MeasureOverride assumes the template has been applied, because the label is used
			// without a null check.
			C1PropertyGrid grid = this.Parents.FirstOrDefault(p => p is C1PropertyGrid) as C1PropertyGrid;
			C1Expander expander = this.Parents.FirstOrDefault(p => p is C1Expander) as C1Expander;

			// The label is measured with unbounded space so its desired width reflects the full
			// caption text. The shared width is then computed from that natural width, not from
			// the space this row was offered.
			this._elementLabel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
			double margin = this._elementLabel.Margin.Left + this._elementLabel.Margin.Right;

			// Only the first C1PropertyGrid and the first C1Expander found among the parents are
			// used. When both are present, the expander holds the shared width, so each
			// collapsible section aligns its own captions apart from the rest of the grid.
			if (grid != null) {
				if (expander != null) {
					double expanderWidth = GetDesiredLabelWidth(expander);
					// The shared width only ever grows, never shrinks. It stores the label's
					// desired width without its horizontal margin. For example, with a desired
					// width of 130 and margins of 5 + 5, the stored value becomes 120, but only if
					// 120 is larger than what is already stored.
					if (this._elementLabel.DesiredSize.Width > expanderWidth + margin)
						SetDesiredLabelWidth(expander, this._elementLabel.DesiredSize.Width - margin);
				} else if (this._elementLabel.DesiredSize.Width > GetDesiredLabelWidth(grid) + margin) {
					SetDesiredLabelWidth(grid, this._elementLabel.DesiredSize.Width - margin);
				}
			}

			return base.MeasureOverride(availableSize);
		}

		protected override Size ArrangeOverride(Size finalSize) {
			C1PropertyGrid grid = this.Parents.FirstOrDefault(p => p is C1PropertyGrid) as C1PropertyGrid;
			C1Expander expander = this.Parents.FirstOrDefault(p => p is C1Expander) as C1Expander;

			// The expander's shared width replaces the grid's whenever an expander is found, which
			// matches the parent that MeasureOverride wrote to. A width of zero means no row has
			// reported a caption yet, so the label keeps its template width.
			double width = grid != null ? GetDesiredLabelWidth(grid) : 0d;
			if (expander != null)
				width = GetDesiredLabelWidth(expander);

			if (width > 0)
				this.ApplyLabelWidth(width);

			return base.ArrangeOverride(finalSize);
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
			base.OnPropertyChanged(e);
			// IsMouseOver has no change callback of its own here, so the change is caught in the
			// generic property-changed override.
			if (e.Property == UIElement.IsMouseOverProperty)
				OnIsMouseOverChanged(this, e);
		}

		#endregion Overriden members

		#region Helper members

		private T GetTemplateChild<T>(string childName, bool required, ref string errorStr) where T : class {
			DependencyObject child = this.GetTemplateChild(childName);
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errorStr);
			return child as T;
		}

		void PropertyBox_Loaded(object sender, RoutedEventArgs e)
		{
			// States are set again on Loaded because states applied during OnApplyTemplate may run
			// before the control is in the visual tree.
			this.ChangeVisualStateResetButton(false);
			this.ChangeVisualStateCommon(false);
			this.ChangeVisualStateFocus(false);
		}

		private void PropertyBox_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			this.ChangeVisualStateCommon(true);
		}

		/// <summary>
		/// Changes the visual state of the PropertyBox instance based on the state of the different properties.
		/// </summary>
		/// <param name="useTransitions">A value indicating whether to use transitions when updating the visual state.</param>
		protected void ChangeVisualStateResetButton(bool useTransitions) {
			if (this.ShowResetButton) {
				VisualStateHelper.GoToState(this, "ResetButtonShown", useTransitions);
			} else {
				VisualStateHelper.GoToState(this, "ResetButtonHidden", useTransitions);
			}
		}

		/// <summary>
		/// Changes the visual state of the PropertyBox instance based on the state of the different properties.
		/// </summary>
		/// <param name="useTransitions">A value indicating whether to use transitions when updating the visual state.</param>
		protected void ChangeVisualStateCommon(bool useTransitions) {
			if (IsEnabled) {
				// ForceMouseOver keeps the hover look even when the pointer is not over the
				// control. A disabled control always shows Disabled, whatever the hover state.
				if (!this.IsMouseOver && !this.ForceMouseOver) {
					VisualStateHelper.GoToState(this, "Normal", useTransitions);
				} else {
					VisualStateHelper.GoToState(this, "MouseOver", useTransitions);
				}
			} else {
				VisualStateHelper.GoToState(this, "Disabled", useTransitions);
			}
		}

		/// <summary>
		/// Changes the visual state of the PropertyBox instance based on the state of the different properties.
		/// </summary>
		/// <param name="useTransitions">A value indicating whether to use transitions when updating the visual state.</param>
		protected void ChangeVisualStateFocus(bool useTransitions) {
			if (this.IsFocused) {
				VisualStateHelper.GoToState(this, "Focused", useTransitions);
			} else {
				VisualStateHelper.GoToState(this, "Unfocused", useTransitions);
			}
		}

		/// <summary>
		/// Applies the width given by the container when no label width is set.
		/// </summary>
		private void OnCurrentLabelWidthPropertyChanged(double old) {
			// A width set by the container applies only when no explicit LabelWidth is set. A
			// positive LabelWidth always wins.
			if (this.CurrentLabelWidth > 0 && this.LabelWidth <= 0) {
				this.ApplyLabelWidth(this.CurrentLabelWidth);
			}
		}
		
		internal void ApplyLabelWidth(double size) {
			// The check against the label's current width avoids reassigning it on every arrange
			// pass, which would otherwise trigger another layout pass each time. A size of zero or
			// less is ignored.
			if (this._elementLabel != null && size > 0 && this._elementLabel.Width != size) {
				// The first column is switched to Auto so the explicit label width decides the
				// column size. A star or fixed column would not follow the label.
				if (this._elementRoot.ColumnDefinitions != null && this._elementRoot.ColumnDefinitions.Count > 0)
					this._elementRoot.ColumnDefinitions[0].Width = GridLength.Auto;

				this._elementLabel.Width = size;
			}
		}

		private void OnLabelWidthPropertyChanged(double old) {
			ApplyLabelWidth(this.LabelWidth);
		}

		private void OnEditorWidthPropertyChanged(double old) {
			if (this._elementEditorBorder != null && this.EditorWidth > 0) {
				// The second column is switched to Auto for the same reason as the label column,
				// so the explicit editor width decides its size.
				if (this._elementRoot.ColumnDefinitions != null && this._elementRoot.ColumnDefinitions.Count > 1)
					this._elementRoot.ColumnDefinitions[1].Width = GridLength.Auto;

				this._elementEditorBorder.Width = this.EditorWidth;
			}
		}

		private void OnPropertyAttributePropertyChanged(PropertyAttribute old) {
			this.UpdateFromPropertyAttribute(true);
		}
		private void Init() {
			this.MouseLeftButtonDown += this.ElementRoot_MouseLeftButtonDown;
			this.AvailableEditors = new List<ITypeEditorControl>();
		}

	    private void UpdateBindingsFromPropertyAttribute()
	    {
	        if (LabelStyle != null)
	        {
	            // A LabelStyle that targets any type other than TextBlock throws when the template
	            // is applied.
	            if (LabelStyle.TargetType == typeof(TextBlock))
	            {
	                Label.Style = LabelStyle;
	            }
	            else
	            {
	                throw new InvalidOperationException("TargetType for LabeStyle must be of type TextBlock");
	            }
	        }

	        if (this._elementLabel != null)
	        {
	            // These bindings keep the template parts' minimum and maximum widths in sync with
	            // the PropertyBox properties.
	            this._elementLabel.SetBinding<PropertyBox>(FrameworkElement.MinWidthProperty, this, a => a.MinLabelWidth);
	            this._elementLabel.SetBinding<PropertyBox>(FrameworkElement.MaxWidthProperty, this, a => a.MaxLabelWidth);
	        }
	        if (this._elementEditorBorder != null)
	        {
	            this._elementEditorBorder.SetBinding<PropertyBox>(FrameworkElement.MinWidthProperty, this, a => a.MinEditorWidth);
	            this._elementEditorBorder.SetBinding<PropertyBox>(FrameworkElement.MaxWidthProperty, this, a => a.MaxEditorWidth);
	        }

	        // The explicit widths are applied again here, because changes made before the template
	        // existed found no parts and were skipped.
	        this.OnEditorWidthPropertyChanged(0);
	        this.OnLabelWidthPropertyChanged(0);
	        // This runs after the template parts are assigned, because UpdateFromPropertyAttribute
	        // returns early until the label and editor host exist.
	        this.UpdateFromPropertyAttribute(true);
	    }

		private void Attach_ElementResetButton() {
			this._elementResetButton.Click += ElementResetButton_Click;
		}

		/// <summary>
		/// When force is false, only properties that cannot be read or that currently read as null
		/// receive the group default. When force is true, which is the reset path, every property
		/// in the group is overwritten. Nothing happens when the group has no default value.
		/// </summary>
		private void SetPropertyAttributeValuesWithValueAsDefaults(bool force) {
			if (this._propertyGroup.defaultValue != null) {
				bool hasAnyChanged = false;
				for (int index = 0; index < this._propertyGroup.Properties.Count; index++) {
					// Take the next property
					PropertyAttribute pa = this._propertyGroup.Properties[index];

					// Check if the value is not null and if we need to override it
					bool valueExists = false;
					if (pa.PropertyInfo.CanRead)
						valueExists = (pa.PropertyInfo.GetValue(pa.SelectedObject, null) != null);

					if (force || !valueExists) {
						try {
							// Convert the value to the Editor format
							Type type = pa.PropertyInfo.PropertyType.GetNonNullableType();
							object newValue = this.ConvertValueToEditorValue(this._propertyGroup.defaultValue, type);

							// Set it
							if (pa.PropertyInfo.CanWrite)
								pa.PropertyInfo.SetValue(pa.SelectedObject, newValue, null);

							// The changed flag is set even when the property cannot be written, as
							// long as the conversion succeeded.
							hasAnyChanged = true;
						} catch {
							// If we can't convert... nothing happens
						}
					}
				}

				// The editor is re-attached only when the selected object does not raise change
				// notifications. Without this step the editor would not pick up values written
				// directly through reflection.
				if (hasAnyChanged && !(this.PropertyAttribute.SelectedObject is INotifyPropertyChanged) && this.CurrentEditor != null) {
					this.CurrentEditor.Detach(this.PropertyAttribute);
					
					// Editors for several properties attach to the whole group
					if (this.CurrentEditor is ITypeMutipleEditorControl) {
						(this.CurrentEditor as ITypeMutipleEditorControl).Attach(this._propertyGroup);
					} else {
						this.CurrentEditor.Attach(this.PropertyAttribute);
					}
				}
			}
		}

		/// <summary>
		/// Converts the given value to the type expected by the editors, based on the expectedType.
		/// If no conversion is possible, the given value will simply be return. e.g. strings will be converted
		/// to enums... etc...; values that already come in the correct type will not be modified.
		/// </summary>
		/// <param name="valueToConvert">The value to convert.</param>
		/// <param name="expectedType">The target type to convert.</param>
		/// <returns>The converted value.</returns>
		private object ConvertValueToEditorValue(object valueToConvert, Type expectedType) {
			if (valueToConvert == null)
				return null;

			// The input is returned unchanged when it already fits the target type. The special
			// cases below apply only to mismatched values, typically strings.
			if (expectedType.IsAssignableFrom(valueToConvert.GetType()))
				return valueToConvert;

			if (expectedType == typeof(bool))
				return Convert.ToBoolean(valueToConvert);

			if (expectedType == typeof(Brush))
				return new SolidColorBrush(WebColor.ToColor(valueToConvert.ToString()));

			if (expectedType == typeof(Color))
				return WebColor.ToColor(valueToConvert.ToString());

			if (expectedType == typeof(ColorPalette))
				return this.GetDefaultColorPalette(valueToConvert.ToString());

			// Enum parsing ignores case. A name that is not defined makes it throw, and the caller
			// catches that.
			if (expectedType.IsEnum)
				return Enum.Parse(expectedType, valueToConvert.ToString(), true);

			if (expectedType == typeof(ImageSource))
				return new BitmapImage(valueToConvert.ToString().GetAbsoluteUri());

			if (expectedType.IsNumeric())
				return Convert.ChangeType(valueToConvert, expectedType, null);

			if (expectedType == typeof(Uri))
				return valueToConvert.ToString().GetAbsoluteUri();

			// This is the fallback for all other types. It throws for values that are not
			// convertible, and the caller swallows that failure.
			return Convert.ChangeType(valueToConvert, expectedType, null);
		}
		
		private ColorPalette GetDefaultColorPalette(string argb)
		{
			IEnumerable<Office2007ColorTheme> themeList = TypeEx.GetEnumValues<Office2007ColorTheme>(typeof(Office2007ColorTheme));
			foreach (Office2007ColorTheme theme in themeList)
			{
				ColorPalette palette = ColorPalette.GetColorPalette(theme);
				// The match is an exact, case-sensitive comparison against each theme's name. When
				// no theme matches, null is returned.
				if (palette.ThemeName.Equals(argb))
					return palette;
			}
			return null;
		}

		private void RaiseResetting() {
			if (_propertyResettingEventHandler != null) {
				_propertyResettingEventHandler(this, new PropertyBoxChangedEventArgs(this));
			}
		}
		
		private void RaiseReset() {
			if (_propertyResetEventHandler != null) {
				_propertyResetEventHandler(this, new PropertyBoxChangedEventArgs(this));
			}
		}

		/// <summary>
		/// The method does nothing until both required template parts exist and while the editor is
		/// suspended. Visibility and caption text come from the group, while the editor choice
		/// comes from PropertyAttribute.
		/// </summary>
		private void UpdateFromPropertyAttribute(bool setEditor) {
			if (this._elementLabel == null || this._elementEditorBorder == null)
				return;

			if (this._editorBindingSuppressed)
				return;

			this.Visibility = (this._propertyGroup.browsable) ? Visibility.Visible : Visibility.Collapsed;

			this._elementLabel.Text = this._propertyGroup.displayName;

			if (setEditor) {
				// An editor named by the attribute is always re-created as a new instance, so
				// settings not copied below keep their defaults.
				if (this.PropertyAttribute.Editor != null) {
					ITypeEditorControl newInstanceOfTheAttrEditor = this.PropertyAttribute.Editor.Create();

					// Copy the numeric settings to the new editor instance.
					if (this.PropertyAttribute.Editor is C1.WPF.Extended.PropertyGrid.NumericEditor && newInstanceOfTheAttrEditor is C1.WPF.Extended.PropertyGrid.NumericEditor) {
						(newInstanceOfTheAttrEditor as C1.WPF.Extended.PropertyGrid.NumericEditor).Interval = (this.PropertyAttribute.Editor as C1.WPF.Extended.PropertyGrid.NumericEditor).Interval;
						(newInstanceOfTheAttrEditor as C1.WPF.Extended.PropertyGrid.NumericEditor).Increment = (this.PropertyAttribute.Editor as C1.WPF.Extended.PropertyGrid.NumericEditor).Increment;
					}

					this.CurrentEditor = newInstanceOfTheAttrEditor;
				} else {
					// An editor that is already shown takes precedence over the available-editor
					// list. In either case a new instance comes from Create. When no editor is
					// found, a StringEditor is used.
					ITypeEditorControl editor = (this.CurrentEditor) ?? this.AvailableEditors.FirstOrDefault(n => n.Supports(this.PropertyAttribute));
					this.CurrentEditor = editor == null ? new StringEditor() : editor.Create();
				}
			}

			// Setup the current editor
			this.SetPropertyAttributeValuesWithValueAsDefaults(false);
			
			// Set IsReadOnly
			if (this.CurrentEditor is Control) {
				(this.CurrentEditor as Control).IsEnabled = !this.PropertyAttribute.ReadOnly &&
					( (this.PropertyAttribute.PropertyInfo.CanWrite && this.PropertyAttribute.PropertyInfo.GetSetMethod() != null) ||
							IsReadOnlyCollection(this.PropertyAttribute)
					);
			}
		}

		private bool IsReadOnlyCollection(PropertyAttribute pa) {
			try {
				// The parameter is not used; the check always reads this instance's
				// PropertyAttribute. Any exception thrown by the getter counts as false.
				return this.PropertyAttribute.PropertyInfo.GetValue(this.PropertyAttribute.SelectedObject, null) is System.Collections.IList;
			} catch {
				return false;
			}
		}

		private void CurrentEditor_ValueHasChanged(object sender, PropertyChangedEventArgs e) {
			if (this.ValueChanged != null) {
				// Propagate down to Container
				this.ValueChanged.Invoke(this, e);
			}
		}

		/// <summary>
		/// Suspends updates and detaches the current editor.
		/// </summary>
		internal void SuspendEditor()
		{
			// Suppression is set first so that attribute changes arriving while suspended do not
			// rebuild the editor.
			this._editorBindingSuppressed = true;
			if (_isLoaded)
				this.CurrentEditor.Detach(this.PropertyAttribute);
		}
		
		internal void ResumeEditor()
		{
			this._editorBindingSuppressed = false;
			if (_isLoaded)
			{
				// The method is called with setEditor set to false, so the existing editor is kept
				// and then attached again below.
				this.UpdateFromPropertyAttribute(false);
				
				// Editors for several properties attach to the whole group
				if (this.CurrentEditor is ITypeMutipleEditorControl) {
					(this.CurrentEditor as ITypeMutipleEditorControl).Attach(this._propertyGroup);
				} else {
					this.CurrentEditor.Attach(this.PropertyAttribute);
				}
			}
		}

		public void ResetValue()
		{
			this.SetPropertyAttributeValuesWithValueAsDefaults(true);
		}
		#endregion Helper members
	}
}
namespace C1.WPF.Extended {

    partial class PropertyBox {

        #region Properties

		/// <summary>
		/// Gets or sets PropertyAttribute which is being modified by this instance.
		/// </summary>
		public PropertyAttribute PropertyAttribute {
            get {
                return GetValue(PropertyAttributeProperty) as PropertyAttribute;
            }
            set {
                SetValue(PropertyAttributeProperty, value);
            }
        }

		/// <summary>
		/// Gets or sets LabelWidth for <see cref="PropertyBox.Label"/>.
		/// </summary>
		public double LabelWidth {
            get {
                return (double)GetValue(LabelWidthProperty);
            }
            set {
                SetValue(LabelWidthProperty, value);
            }
        }

		/// <summary>
		/// Gets or sets EditorWidth for <see cref="PropertyBox.CurrentEditor"/>.
		/// </summary>
		/// <remarks>
		/// <para>Similar to <see cref="PropertyBox.LabelWidth"/>.</para>
		/// </remarks>
		public double EditorWidth {
            get {
                return (double)GetValue(EditorWidthProperty);
            }
            set {
                SetValue(EditorWidthProperty, value);
            }
        }

		/// <summary>
		/// Gets or sets Label style.
		/// </summary>
		public Style LabelStyle {
            get {
                return (Style)GetValue(LabelStyleProperty);
            }
            set {
                SetValue(LabelStyleProperty, value);
            }
        }

		/// <summary>
		/// Gets or sets ShowResetButton.
		/// </summary>
		/// <remarks>
		/// <para>Expression Blend: this property is bindable.</para>
		/// </remarks>
		public bool ShowResetButton {
            get {
                return (bool)GetValue(ShowResetButtonProperty);
            }
            set {
                SetValue(ShowResetButtonProperty, value);
            }
        }

		/// <summary>
		/// Gets or sets the CurrentLabelWidth from Label panel containers.
		/// </summary>
		/// <remarks>
		/// <para>This property is for internal mechanism to aid <see cref="PropertyBox"/> controls for custom layouting
		/// . i.e. used by <see cref="C1PropertyGrid"/> containers.
		/// </para>
		/// </remarks>
		internal double CurrentLabelWidth {
            get {
                return (double)GetValue(CurrentLabelWidthProperty);
            }
            set {
                SetValue(CurrentLabelWidthProperty, value);
            }
        }

		/// <summary>
		/// Gets or sets minimum width <see cref="PropertyBox.Label"/>.
		/// </summary>
		public double MinLabelWidth {
            get {
                return (double)GetValue(MinLabelWidthProperty);
            }
            set {
                SetValue(MinLabelWidthProperty, value);
            }
        }

		/// <summary>
		/// Gets or sets minimum width <see cref="PropertyBox.CurrentEditor"/>.
		/// </summary>
		public double MinEditorWidth {
            get {
                return (double)GetValue(MinEditorWidthProperty);
            }
            set {
                SetValue(MinEditorWidthProperty, value);
            }
        }

		/// <summary>
		/// Gets or sets maximum width <see cref="PropertyBox.Label"/>.
		/// </summary>
		public double MaxLabelWidth {
            get {
                return (double)GetValue(MaxLabelWidthProperty);
            }
            set {
                SetValue(MaxLabelWidthProperty, value);
            }
        }

		/// <summary>
		/// Gets or sets maximum width <see cref="PropertyBox.CurrentEditor"/>.
		/// </summary>
		public double MaxEditorWidth {
            get {
                return (double)GetValue(MaxEditorWidthProperty);
            }
            set {
                SetValue(MaxEditorWidthProperty, value);
            }
        }

		/// <summary>
		/// Gets or sets visibility state for focusing cues, for <see cref="PropertyBox.Label"/> as well as <see cref="PropertyBox.CurrentEditor"/>.
		/// </summary>
		public Visibility FocusCuesVisibility {
            get {
                return (Visibility)GetValue(FocusCuesVisibilityProperty);
            }
            set {
                SetValue(FocusCuesVisibilityProperty, value);
            }
        }

		/// <summary>
		/// Gets or sets visibility state for disabling cues, for <see cref="PropertyBox.Label"/> as well as <see cref="PropertyBox.CurrentEditor"/>.
		/// </summary>
		public Visibility DisabledCuesVisibility {
            get {
                return (Visibility)GetValue(DisabledCuesVisibilityProperty);
            }
            set {
                SetValue(DisabledCuesVisibilityProperty, value);
            }
        }


		/// <summary>
		/// Gets or sets ForceMouseOver.
		/// </summary>
		internal bool ForceMouseOver {
            get {
                return (bool)GetValue(ForceMouseOverProperty);
            }
            set {
                SetValue(ForceMouseOverProperty, value);
            }
        }

		/// <summary>
		/// Gets or sets a value indicating whether the PropertyBox instance is currently focused.
		/// </summary>
		public bool IsFocused {
            get {
                return (bool)GetValue(IsFocusedProperty);
            }
            internal set {
                SetValue(IsFocusedProperty, value);
            }
        }

	    /// <summary>
	    /// Call IsMouseOverChanged event also.
	    /// </summary>
	    /// <param name="d">Dependency object.</param>
	    /// <param name="e">Property changed event args.</param>
	    private static void OnIsMouseOverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	    {
	        PropertyBox inst = d as PropertyBox;
	        // The event is raised only when someone is subscribed and raising is enabled. The
	        // visual state updates either way.
	        if (inst.IsMouseOverChanged != null && inst._firesIsMouseOverChanged)
	        {
	            inst.IsMouseOverChanged(inst, new PropertyChangedEventArgs<bool>
	                                              {
	                                                  OldValue = (bool) e.OldValue,
	                                                  NewValue = (bool) e.NewValue
	                                              });
	        }

			inst.ChangeVisualStateCommon( true );
	    }

        #endregion
    }
}
