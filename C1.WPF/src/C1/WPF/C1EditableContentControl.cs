using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace C1.WPF
{
    /// <summary>
    /// Abstract class. Represents a base class for C1 editors with complex edit mode.
    /// Use <see cref="IsInEditMode"/> to check whether control is in edit mode.
    /// In <see cref="IsInEditMode"/> is set to false, the editor is in display mode and normal content control is used to display editor's content.
    /// If <see cref="IsInEditMode"/> is set to true, editor enters into the edit mode and edit control appears instead of content control.
    /// <see cref="EditControl"/> property specifies <see cref="Control"/> used as edit control.
    /// <see cref="ContentControl"/> property specifies <see cref="ContentPresenter"/> used to display content in display mode.
    /// </summary>
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Valid", GroupName = "ValidationStatesStates")]
    [TemplateVisualState(Name = "InvalidUnfocused", GroupName = "ValidationStatesStates")]
    [TemplateVisualState(Name = "InvalidFocused", GroupName = "ValidationStatesStates")]
    [StyleTypedProperty(Property = "ValidationDecoratorStyle", StyleTargetType = typeof(C1ValidationDecorator))]
    public abstract class C1EditableContentControl : ContentControl
    {
        #region Fileds

        /// <summary>
        /// Set by derived controls; while true, UpdateVisualState keeps the edit control shown even
        /// outside edit mode.
        /// </summary>
        internal bool IsDropDownOpen;

        /// <summary>
        /// While true, ContentValue changes are not pushed back into base.Content.
        /// </summary>
        internal bool suppressContentSync;

        #endregion

        #region Constructors

        static C1EditableContentControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1EditableContentControl), new FrameworkPropertyMetadata(typeof(C1EditableContentControl)));
            // Not a tab stop by default; OnGotFocus and EditControl_LostFocus toggle it so Tab
            // lands on the edit control instead of this wrapper.
            IsTabStopProperty.OverrideMetadata(typeof(C1EditableContentControl), new FrameworkPropertyMetadata(false));
            IsEnabledProperty.OverrideMetadata(typeof(C1EditableContentControl), new FrameworkPropertyMetadata(true));
        }

        public C1EditableContentControl()
        {
            Loaded += C1EditableContentControl_Loaded;
            IsEnabledChanged += C1EditableContentControl_IsEnabledChanged;
            // Called after the Loaded and IsEnabledChanged handlers are attached;
            // UpdateVisualState here returns early because the template parts are still null.
            Initialize();
        }

        #endregion

        #region Dependency properties

        /// <summary>
        /// Identifies the <see cref="IsEditable"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register("IsEditable", typeof(bool), typeof(C1EditableContentControl),
           new PropertyMetadata(true, OnIsEditablePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="IsInEditMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsInEditModeProperty = DependencyProperty.Register("IsInEditMode", typeof(bool), typeof(C1EditableContentControl),
          new PropertyMetadata(false, OnIsInEditModePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="EditControl"/> dependency property.
        /// </summary>
        protected static readonly DependencyProperty EditControlProperty = DependencyProperty.Register("EditControl", typeof(Control), typeof(C1EditableContentControl), null);

        /// <summary>
        /// Identifies the <see cref="ContentControl"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentControlProperty = DependencyProperty.Register("ContentControl", typeof(ContentPresenter), typeof(C1EditableContentControl),
            new PropertyMetadata(OnContentControlPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ContentConverter"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentConverterProperty = DependencyProperty.Register("ContentConverter", typeof(TypeConverter), typeof(C1EditableContentControl), null);

        /// <summary>
        /// Gets or sets a value indicating whether the editor can enter edit mode.
        /// </summary>
        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        private static void OnIsEditablePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = d as C1EditableContentControl;
            var oldValue = (bool)e.OldValue;
            editor.OnIsEditableChanged(oldValue);
        }


        /// <summary>
        /// Gets or sets a value indicating whether the editor is in edit mode.
        /// </summary>
        public bool IsInEditMode
        {
            get { return (bool)GetValue(IsInEditModeProperty); }
            set { SetValue(IsInEditModeProperty, value); }
        }

        private static void OnIsInEditModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = d as C1EditableContentControl;
            var oldValue = (bool)e.OldValue;
            editor.OnIsInEditModeChanged(oldValue);
        }

        /// <summary>
        /// Gets a <see cref="Control"/>, used for content editing.
        /// </summary>
        protected Control EditControl
        {
            get { return (Control)GetValue(EditControlProperty); }
            set { SetValue(EditControlProperty, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="ContentPresenter"/> instance, used to display the property value as content.
        /// </summary>
        public ContentPresenter ContentControl
        {
            get { return (ContentPresenter)GetValue(ContentControlProperty); }
            set { SetValue(ContentControlProperty, value); }
        }

        private static void OnContentControlPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var valuePicker = d as C1EditableContentControl;
            var oldControl = (ContentPresenter)e.OldValue;
            valuePicker.OnContentControlChanged(oldControl);
        }

        /// <summary>
        /// Gets or sets the <see cref="TypeConverter"/> used to convert control's value.
        /// </summary>
        public TypeConverter ContentConverter
        {
            get { return (TypeConverter)GetValue(ContentConverterProperty); }
            set { SetValue(ContentConverterProperty, value); }
        }

        /// <summary>
        /// Occurs whenever the <see cref="IsMouseOver"/> dependency property changes value.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;

        private static void OnIsMouseOverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = d as C1EditableContentControl;
            // The event can be muted via _notifyMouseOverChanged, but the visual state is updated
            // regardless.
            if (c.IsMouseOverChanged != null && c._notifyMouseOverChanged)
                c.IsMouseOverChanged(c,
                    new PropertyChangedEventArgs<bool>() { OldValue = (bool)e.OldValue, NewValue = (bool)e.NewValue });
            c.ChangeVisualStateCommon(true);
        }

        /// <summary>
        /// Lets derived controls keep the MouseOver visual state while the pointer is elsewhere.
        /// </summary>
        internal bool ForceMouseOver
        {
            get { return (bool)GetValue(ForceMouseOverProperty); }
            set { SetValue(ForceMouseOverProperty, value); }
        }

        internal static readonly DependencyProperty ForceMouseOverProperty = DependencyProperty.Register("ForceMouseOver", typeof(bool), typeof(C1EditableContentControl), new PropertyMetadata(OnForceMouseOverChanged));
        private static void OnForceMouseOverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (d as C1EditableContentControl);
            c.ChangeVisualStateCommon(true);
        }

        /// <summary>
        /// Gets or sets the validation decorator style.
        /// </summary>
        public Style ValidationDecoratorStyle
        {
            get { return (Style)GetValue(ValidationDecoratorStyleProperty); }
            set { SetValue(ValidationDecoratorStyleProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ValidationDecoratorStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValidationDecoratorStyleProperty = DependencyProperty.Register("ValidationDecoratorStyle", typeof(Style),
             typeof(C1EditableContentControl), null);

        #endregion Dependency properties

        /// <summary>
        /// Called when <see cref="ContentValue"/> changes.
        /// </summary>
        internal abstract void OnContentValueChanged(object oldValue, object newValue);

        /// <summary>
        /// Content for <see cref="ContentControl"/>. 
        /// </summary>
        internal object ContentValue
        {
            get
            {
                return _editContent;
            }
            set
            {
                // Compares by reference, so boxed values of equal value still count as a change
                // and raise OnContentValueChanged.
                if (value != _editContent)
                {
                    var oldValue = _editContent;
                    _editContent = value;
                    OnContentValueChanged(oldValue, _editContent);
                    if (!suppressContentSync)
                    {
                        // Assigning base.Content re-enters OnContentChanged, which stops because
                        // ContentValue already equals the new content.
                        base.Content = _editContent;
                    }
                }
            }
        }
        private object _editContent;
        /// <summary>
        /// Keeps <see cref="ContentValue"/> in sync with the new value of base.Content.
        /// </summary>
        /// <param name="oldContent"></param>
        /// <param name="newContent"></param>
        protected sealed override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            // Keeps the two-way sync between Content and ContentValue from looping.
            if (this.ContentValue != newContent)
            {
                this.ContentValue = newContent;
            }
        }
        #region Visual state managment

        /// <summary>
        /// Responsible for common visual state changing
        /// </summary>
        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            if (IsEnabled)
            {
                if (IsMouseOver || ForceMouseOver)
                    VisualStateHelper.GoToState(this, "MouseOver", useTransitions);
                else
                    VisualStateHelper.GoToState(this, "Normal", useTransitions);
            }
            else
            {
                VisualStateHelper.GoToState(this, "Disabled", useTransitions);
            }
        }

        #endregion Visual state managment

        /// <summary>
        /// Called when the <see cref="IsEditable"/> property changes.
        /// </summary>
        /// <param name="oldValue">The previous value.</param>
        protected virtual void OnIsEditableChanged(bool oldValue)
        {
            // Turning IsEditable on or off always leaves edit mode, which raises EditCompleted or
            // EditCanceled.
            if (IsInEditMode)
                IsInEditMode = false;
        }

        /// <summary>
        /// Called when the <see cref="IsInEditMode"/> property changes.
        /// </summary>
        /// <param name="oldValue">The previous value.</param>
        protected virtual void OnIsInEditModeChanged(bool oldValue)
        {
            if (!IsInEditMode)
            {
                // IsDirty decides whether leaving edit mode counts as a completed or cancelled
                // edit.
                if (IsDirty)
                    OnEditCompleted();
                else
                    OnEditCanceled();
            }
            else
            {
                OnEditStarted();
            }
            // Reset after the events are raised so handlers can still read the dirty state.
            IsDirty = false;
            UpdateVisualState();
        }

        #region Event handlers

        /// <summary>
        /// Occurs when edit mode is about to end and the editor is to complete its editing.
        /// </summary>
        public event EventHandler EditCompleted;

        /// <summary>
        /// Raises the <see cref="EditCompleted"/> event.
        /// </summary>
        protected virtual void OnEditCompleted()
        {
            if (EditCompleted != null)
                EditCompleted(this, new EventArgs());
        }

        /// <summary>
        /// Occurs when edit mode is about to end and editing has been cancelled.
        /// </summary>
        public event EventHandler EditCanceled;

        /// <summary>
        /// Raises the <see cref="EditCanceled"/> event.
        /// </summary>
        protected virtual void OnEditCanceled()
        {
            if (EditCanceled != null)
                EditCanceled(this, new EventArgs());
        }

        /// <summary>
        /// Occurs when edit mode is about to start and the editor is to be initialized.
        /// </summary>
        public event EventHandler EditStarted;

        /// <summary>
        /// Raises the <see cref="EditStarted"/> event.
        /// </summary>
        protected virtual void OnEditStarted()
        {
            if (EditStarted != null)
                EditStarted(this, new EventArgs());
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Indicates whether the value of editor changed.
        /// </summary>
        public virtual bool IsDirty
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        #endregion

        /// <summary>
        /// Occurs when IsEnabled property changed
        /// </summary>
        private void C1EditableContentControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ChangeVisualStateCommon(true);
        }

        #region Private methods

        /// <summary>
        /// Initialization of the editor.
        /// </summary>
        private void Initialize()
        {
            UpdateVisualState();
            GotFocus += OnGotFocus;
            MouseLeftButtonDown += OnMouseLeftButtonDown;
            KeyDown += OnKeyDown;
            // A second IsEnabledChanged handler; the constructor's handler updates the common
            // state, while this one refreshes edit/display visibility.
            IsEnabledChanged += OnIsEnabledChanged;
        }

        private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateVisualState();
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            // GotFocus is routed, so focus arriving from a child is ignored here.
            if (sender == this)
            {
                if (IsEditable)
                    IsInEditMode = true;

                var focused = PlatformIndependent.C1GetLogicalFocusedElement(this);
                // Focus moves to the edit control only when logical focus is empty, this control,
                // or one of its descendants.
                if (focused == null || focused.GetAllParents().Any(p => p.Equals(this)) || focused == this)
                {
                    // Detaching first keeps the handler attached once, even though focus may
                    // arrive here many times.
                    EditControl.LostFocus -= EditControl_LostFocus;
                    EditControl.LostFocus += EditControl_LostFocus;
                    EditControl.Focus();
                    // Turned off so Shift+Tab from the edit control does not land back on this
                    // wrapper; EditControl_LostFocus turns it back on.
                    IsTabStop = false;
                }
            }
        }

        void EditControl_LostFocus(object sender, RoutedEventArgs e)
        {
            if (IsEditable)
                IsInEditMode = false;
            IsTabStop = true;
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsInEditMode && IsEditable)
                IsInEditMode = true;
            // Focus always goes to the edit control, even when IsEditable is false; the event is
            // handled so nothing under it receives the click.
            EditControl.Focus();
            e.Handled = true;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsInEditMode && IsEditable && ShouldEnterEditModeOnKeyDown(e.Key))
                IsInEditMode = true;
        }
        /// <summary>
        /// Indicates whether the editor's edit content is in edit mode.
        /// </summary>
        /// <param name="key">Key set to event args when <see cref="OnKeyDown"/> method is called.</param>
        /// <returns>True to set the <see cref="IsInEditMode"/> property to True.</returns>
        protected virtual bool ShouldEnterEditModeOnKeyDown(Key key)
        {
            // Every key enters edit mode unless a derived class overrides this.
            return true;
        }

        /// <summary>
        /// Switches visual states of the editor.
        /// </summary>
        protected internal void UpdateVisualState()
        {
            // Does nothing until both template parts are set.
            if (EditControl == null || ContentControl == null)
                return;

            if (IsInEditMode || IsDropDownOpen)
            {
                EditControl.Opacity = 1.0;
                EditControl.IsTabStop = true;
                EditControl.IsHitTestVisible = true;
                ContentControl.Visibility = Visibility.Collapsed;
                // The presenter content is cleared in edit mode so ContentValue is not shown
                // twice.
                ContentControl.Content = null;
            }
            else
            {
                // The edit control is made nearly invisible rather than collapsed, so it stays in
                // the layout while the presenter shows ContentValue.
                EditControl.Opacity = float.Epsilon;
                EditControl.IsTabStop = false;
                EditControl.IsHitTestVisible = false;
                ContentControl.Visibility = Visibility.Visible;
                ContentControl.Content = ContentValue;
            }
            Cursor = IsEditable ? Cursors.IBeam : Cursors.Arrow;

        }

        private void OnContentControlChanged(ContentPresenter oldControl)
        {
            if (ContentControl != null && ContentTemplate != null)
            {
                ContentControl.ContentTemplate = ContentTemplate;
                // The presenter's template stays bound to ContentTemplate, but only when a
                // template is already set at the moment the presenter is assigned.
                Extensions.Bind(this, ContentTemplateProperty, ContentControl, "ContentTemplate");
            }
        }


        #endregion Private methods


        /// <summary>
        /// Called before the OnApplyTemplate method of this instance to enable derived classes to 
        /// handle the event without relying on a handler.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // error is never set here, so the else branch always runs.
            string error = string.Empty;
            base.OnApplyTemplate();
            if (!String.IsNullOrEmpty(error))
            {
                if (Template == null)
                    return;
                if (!PlatformIndependent.IsInDesignMode(this))
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1EditableContentControl.\nDetails: {0}", error));
            }
            else
            {
                ChangeVisualStateCommon(false);
            }
        }

        /// <summary>
        /// Called when a specified property has been changed.
        /// </summary>
        /// <param name="e">The event data for the OnPropertyChanged event (name of 
        /// a property, old and new value, etc.).</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // IsMouseOver has no change callback of its own, so changes are routed here.
            if (e.Property == UIElement.IsMouseOverProperty)
                OnIsMouseOverChanged(this, e);
        }

        private bool _notifyMouseOverChanged = true;
        /// <summary>
        /// Called when the editor is loaded
        /// </summary>
        private void C1EditableContentControl_Loaded(object sender, RoutedEventArgs e)
        {
            ChangeVisualStateCommon(false);
        }
    }
}
