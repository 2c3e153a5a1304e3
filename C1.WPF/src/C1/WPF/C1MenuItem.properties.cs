using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace C1.WPF
{
    public partial class C1MenuItem : C1HierarchicalPresenter
    {
        #region Dependency properties


        /// <summary>
        /// Identifies the TextAlignment dependency property.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(C1MenuItem), null);

        /// <summary>
        /// Identifies the TextDecorations dependency property.
        /// </summary>
        public static readonly DependencyProperty TextDecorationsProperty =
            DependencyProperty.Register("TextDecorations", typeof(TextDecorationCollection), typeof(C1MenuItem), null);

        /// <summary>
        /// Identifies the TextWrapping dependency property.
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(C1MenuItem), null);

        /// <summary>
        /// Identifies the Icon dependency property.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(object), typeof(C1MenuItem),
                new PropertyMetadata(null, (d, e) =>
                {
                    // The property is registered on C1MenuItem only, so d is always a C1MenuItem
                    // here. Icon is placed directly into the MenuIcon part when the template has
                    // one.
                    var menuItem = d as C1MenuItem;
                    var oldValue = e.OldValue;
                    menuItem.OnIconChanged(oldValue);
                }));

        /// <summary>
        /// Identifies the IsSubmenuOpen dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSubmenuOpenProperty =
            DependencyProperty.Register("IsSubmenuOpen", typeof(bool), typeof(C1MenuItem),
                new PropertyMetadata(false, (d, e) =>
                {
                    // Setting IsSubmenuOpen is what opens or closes the popup. Before the template
                    // is loaded the callback does nothing, and OnApplyTemplate replays a true
                    // value.
                    var menuItem = d as C1MenuItem;
                    var oldValue = (bool)e.OldValue;

                    menuItem.OnIsSubmenuOpenChanged(oldValue);
                }));

        /// <summary>
        /// Identifies the IsSubmenuOpenVisual dependency property.
        /// </summary>
        internal static readonly DependencyProperty IsSubmenuOpenVisualProperty =
            DependencyProperty.Register("IsSubmenuOpenVisual", typeof(bool), typeof(C1MenuItem),
                new PropertyMetadata(false, (d, e) =>
                {
                    // An internal mirror of IsSubmenuOpen that is true only when the submenu is
                    // open and has children. Every change replays the Opened or Closed state with
                    // transitions.
                    var menuItem = d as C1MenuItem;
                    menuItem.ChangeVisualStateOpened(true);
                }));

        /// <summary>
        /// Identifies the IsCheckable dependency property.
        /// </summary>
        public static readonly DependencyProperty IsCheckableProperty =
            DependencyProperty.Register("IsCheckable", typeof(bool), typeof(C1MenuItem), null);

        /// <summary>
        /// Identifies the IsChecked dependency property.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(C1MenuItem),
                new PropertyMetadata(false, (d, e) =>
                {
                    // Any change, whether or not the item is checkable, runs group exclusivity
                    // through the menu.
                    var menuItem = d as C1MenuItem;
                    var oldValue = (bool)e.OldValue;

                    menuItem.OnIsCheckedChanged(oldValue);
                }));

        /// <summary>
        /// Identifies the IsHighlighted dependency property.
        /// </summary>
        public static readonly DependencyProperty IsHighlightedProperty =
            DependencyProperty.Register("IsHighlighted", typeof(bool), typeof(C1MenuItem),
                new PropertyMetadata(false, (d, e) =>
                {
                    // The menu's highlighted item is updated before the visual state changes.
                    var menuItem = d as C1MenuItem;
                    var oldValue = (bool)e.OldValue;

                    menuItem.OnIsHighlightedChanged(oldValue);
                    menuItem.ChangeVisualStateHighlighted(true);
                }));

        /// <summary>
        /// Identifies the GroupName dependency property.
        /// </summary>
        public static readonly DependencyProperty GroupNameProperty =
            DependencyProperty.Register("GroupName", typeof(string), typeof(C1MenuItem),
                new PropertyMetadata((d, e) => { var menuItem = d as C1MenuItem; var oldValue = (string)e.OldValue; menuItem.OnGroupNameChanged(oldValue); }));

        /// <summary>
        /// Identifies the SubMenuMaxHeight dependency property.
        /// </summary>
        public static readonly DependencyProperty SubMenuMaxHeightProperty =
            DependencyProperty.Register("SubMenuMaxHeight", typeof(double), typeof(C1MenuItem),
                new PropertyMetadata(double.PositiveInfinity));

        /// <summary>
        /// Identifies the Command dependency property.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(C1MenuItem),
                new PropertyMetadata(new PropertyChangedCallback((d, e) => { var menuItem = d as C1MenuItem; var oldValue = (ICommand)e.OldValue; menuItem.OnCommandChanged(oldValue); })));

        /// <summary>
        /// Identifies the CommandParameter dependency property.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(C1MenuItem),
                new PropertyMetadata((d, e) => { var menuItem = d as C1MenuItem; var oldValue = e.OldValue; menuItem.OnCommandParameterChanged(oldValue); }));

        /// <summary>
        /// Identifies the InputGestureText dependency property.
        /// </summary>
        public static readonly DependencyProperty InputGestureTextProperty =
            DependencyProperty.Register("InputGestureText", typeof(string), typeof(C1MenuItem), null);

        /// <summary>
        /// Identifies the FocusCuesVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty FocusCuesVisibilityProperty =
            DependencyProperty.Register("FocusCuesVisibility", typeof(Visibility), typeof(C1MenuItem), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Identifies the DisabledCuesVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty DisabledCuesVisibilityProperty =
            DependencyProperty.Register("DisabledCuesVisibility", typeof(Visibility), typeof(C1MenuItem), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Identifies the HighlightedBackground dependency property.
        /// </summary>
        public static readonly DependencyProperty HighlightedBackgroundProperty =
            DependencyProperty.Register("HighlightedBackground", typeof(Brush), typeof(C1MenuItem), null);

        /// <summary>
        /// Identifies the OpenedBackground dependency property.
        /// </summary>
        public static readonly DependencyProperty OpenedBackgroundProperty =
            DependencyProperty.Register("OpenedBackground", typeof(Brush), typeof(C1MenuItem), null);

        /// <summary>
        /// Identifies the HeaderBackground dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundProperty =
            DependencyProperty.Register("HeaderBackground", typeof(Brush), typeof(C1MenuItem), null);

        /// <summary>
        /// Identifies the HeaderForeground dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderForegroundProperty =
            DependencyProperty.Register("HeaderForeground", typeof(Brush), typeof(C1MenuItem), null);

        /// <summary>
        /// Gets or sets the horizontal content alignment of the item's header. 
        /// This is a dependency property.
        /// </summary>
        public TextAlignment TextAlignment
        {
            // Registered without metadata, so the default is the enum's zero value. TextWrapping
            // below works the same way.
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        /// <summary>
        /// Gets or sets decorations that are applied to the text of the item's header.
        /// This is a dependency property.
        /// </summary>
        public TextDecorationCollection TextDecorations
        {
            // Defaults to null.
            get { return (TextDecorationCollection)GetValue(TextDecorationsProperty); }
            set { SetValue(TextDecorationsProperty, value); }
        }

        /// <summary>
        /// Gets or sets how the item's header is wrapped. 
        /// This is a dependency property.
        /// </summary>
        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        /// <summary>
        /// Gets or sets the icon.
        /// This is a dependency property.
        /// </summary>
        public object Icon
        {
            get { return (object)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the sub item is open.
        /// This is a dependency property.
        /// </summary>
        public bool IsSubmenuOpen
        {
            get { return (bool)GetValue(IsSubmenuOpenProperty); }
            set { SetValue(IsSubmenuOpenProperty, value); }
        }

        internal bool IsSubmenuOpenVisual
        {
            get { return (bool)GetValue(IsSubmenuOpenVisualProperty); }
            set { SetValue(IsSubmenuOpenVisualProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this item can be checked.
        /// </summary>
        public bool IsCheckable
        {
            // Defaults to false. While it is false, clicks and access keys leave IsChecked
            // unchanged, and Checked and Unchecked are not raised.
            get { return (bool)GetValue(IsCheckableProperty); }
            set { SetValue(IsCheckableProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this item is checked.
        /// </summary>
        public bool IsChecked
        {
            // Setting it from code also raises Checked or Unchecked when the item is checkable and
            // its template has a check icon.
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this item is highlighted.
        /// </summary>
        public bool IsHighlighted
        {
            // Mouse enter and leave set it from IsMouseOver. Closing the parent's submenu clears
            // it.
            get { return (bool)GetValue(IsHighlightedProperty); }
            set { SetValue(IsHighlightedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the name of the group for the items that should be mutually exclusive.
        /// </summary>
        public string GroupName
        {
            // Defaults to null. A change made after loading moves the group registration; an
            // earlier value is registered when the parent prepares the item.
            get { return (string)GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }

        /// <summary>
        /// Specifies the max height for a submenu's item presenter.
        /// </summary>
        public double SubMenuMaxHeight
        {
            // Defaults to positive infinity, meaning no height limit unless set. Child items bind
            // theirs to the parent's value.
            get { return (double)GetValue(SubMenuMaxHeightProperty); }
            set { SetValue(SubMenuMaxHeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets a command to run when the item is clicked. 
        /// </summary>
        public ICommand Command
        {
            // Setting it subscribes to CanExecuteChanged and may fill a null Header from a
            // RoutedUICommand's text.
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets a parameter for Command.
        /// </summary>
        public object CommandParameter
        {
            // Passed to both CanExecute and Execute. Changing it re-evaluates the enabled look.
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that describes a command object for display.
        /// </summary>
        public string InputGestureText
        {
            // Display text only; nothing here binds a key gesture to the command.
            get { return (string)GetValue(InputGestureTextProperty); }
            set { SetValue(InputGestureTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value to show or hide the focus cues visuals.
        /// </summary>
        public Visibility FocusCuesVisibility
        {
            // Defaults to Visible.
            get { return (Visibility)GetValue(FocusCuesVisibilityProperty); }
            set { SetValue(FocusCuesVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value to show or hide the disabled cues visuals.
        /// </summary>
        public Visibility DisabledCuesVisibility
        {
            // Defaults to Visible.
            get { return (Visibility)GetValue(DisabledCuesVisibilityProperty); }
            set { SetValue(DisabledCuesVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets a brush that determines the background color of this item when the item is highlighted.
        /// </summary>
        public Brush HighlightedBackground
        {
            // Child items bind theirs to the parent's value.
            get { return (Brush)GetValue(HighlightedBackgroundProperty); }
            set { SetValue(HighlightedBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets a brush that determines the background color of this item when the item is opened.
        /// </summary>
        public Brush OpenedBackground
        {
            // Child items bind theirs to the parent's value.
            get { return (Brush)GetValue(OpenedBackgroundProperty); }
            set { SetValue(OpenedBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets a brush that determines the background color of the item's header.
        /// </summary>
        public Brush HeaderBackground
        {
            // For child items this is bound to the parent's Background, not to the parent's
            // HeaderBackground.
            get { return (Brush)GetValue(HeaderBackgroundProperty); }
            set { SetValue(HeaderBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets a brush that determines the foreground color of the item's header.
        /// </summary>
        public Brush HeaderForeground
        {
            // For child items this is bound to the parent's Foreground, not to the parent's
            // HeaderForeground.
            get { return (Brush)GetValue(HeaderForegroundProperty); }
            set { SetValue(HeaderForegroundProperty, value); }
        }

        #endregion Dependency properties
    }
}
