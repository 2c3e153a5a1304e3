using System;
using System.Collections;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using C1.Util;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// 	<para>The C1FlexComboBox control has an editable textbox and a drop-down list (so the user can type in 
    /// text directly, or select an item from the list). When the user selects an item from the drop-down list, 
    /// the item appears in the text box.</para>
    /// </summary>
    public class C1FlexComboBox : TextBox
    {
        AutomationPeer _automationPeer;
        /// <summary>
        /// Creates the automation peer for this control.
        /// </summary>
        /// <returns>AutomationPeer object</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if (_automationPeer == null)
            {
                // The loader may return null; the base peer is then used and creation is retried
                // on the next call.
                _automationPeer = C1FlexGrid.AutomationPeerLoader.CreateAutomationPeer(this, typeof(C1FlexComboBox));
            }
            return _automationPeer ?? base.OnCreateAutomationPeer();
        }
        Border _border;
        AutoCompleteBehavior _imp;
        /// <summary>
        /// Opacity of the drop-down arrow when idle and while hovered.
        /// </summary>
        const Double _triangleFadedOpacity = 0.3;
        const Double _triangleOpacity = 0.8;

        /// <summary>
		/// 	<para>Initializes a new instance of the <see cref="C1FlexComboBox"/> class.</para>
		/// </summary>
		public C1FlexComboBox()
            : base()
        {
            // No own background or border, so the cell's look shows through when used as a cell
            // editor.
            this.Background = null;
            this.BorderThickness = C1.Util.Util.ThicknessEmpty;
            _imp = new AutoCompleteBehavior(this);
            _imp.IsDropDownOpenChanged += new EventHandler(_imp_IsDroppedDownChanged);
        }

        #region Object Model
        /// <summary>
        /// Gets or sets the collection to be used to generate the items of the drop-down list of the 
        /// <see cref="C1FlexComboBox"/> control.
        /// </summary>
        public ICollection DropDownItems
        {
            get { return _imp.ItemsSource; }
            // The button is refreshed because its visibility depends on whether there are items.
            set { _imp.ItemsSource = value; UpdateDropdownButton(); }
        }
        /// <summary>
        /// 	<para>Gets or sets the index of the selected item.</para>
        /// </summary>
        public int SelectedIndex
        {
            get { return _imp.SelectedIndex; }
            set { _imp.SelectedIndex = value; }
        }

        /// <summary>
        /// 	<para>Gets or sets a value indicating whether the drop-down list of the control 
        /// is dropped down or not.</para>
        /// </summary>
        public bool IsDroppedDown
        {
            get { return _imp.IsDropDownOpen; }
            set { _imp.IsDropDownOpen = value; }
        }

        /// <summary>
        /// Occurs when the drop-down list of the control is dropped down or hidden.
        /// </summary>
        public event System.EventHandler IsDroppedDownChanged;
        /// <summary>
        /// 	<para>Raises the <see cref="IsDroppedDownChanged"/> event.</para>
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected virtual void OnIsDroppedDownChanged(EventArgs e)
        {
            if (IsDroppedDownChanged != null)
                IsDroppedDownChanged(this, e);
        }

        /// <summary>
        /// 	<para>Gets or sets a value indicating the maximum height, in logical units (pixels), of the 
        /// drop-down portion of the control</para>
        /// </summary>
        public double MaxDropDownHeight
        {
            get { return _imp.MaxDropDownHeight; }
            set { _imp.MaxDropDownHeight = value; }
        }
        /// <summary>
        /// 	<para>Gets or sets a value indicating whether the control is editable.</para>
        /// </summary>
        public bool IsEditable
        {
            // The editable flag maps to automatic match selection in the behavior.
            get { return _imp.AutoSelectMatch; }
            set { _imp.AutoSelectMatch = value; }
        }

        /// <summary>
        /// 	<para>Gets or sets a value indicating whether the user can display and select items from the 
        /// drop-down list portion of the control.</para>
        /// </summary>
        public bool IsDropDownEnabled
        {
            get { return _imp.KeyboardNavigationEnabled; }
            set
            {
                // The button is refreshed only when the value actually changes.
                if (value != _imp.KeyboardNavigationEnabled)
                {
                    _imp.KeyboardNavigationEnabled = value;
                    UpdateDropdownButton();
                }
            }
        }
        /// <summary>
        /// 	<para>Gets the inner ListBox of the combo box.</para>
        /// </summary>
        public System.Windows.Controls.ListBox ListBox
        {
            get { return _imp.SuggestionList; }
        }
        #endregion

        /// <summary>
        /// When overridden in a derived class, builds the visual tree for the <see cref="T:System.Windows.Controls.TextBox"/> when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Removes the template's focus and hover borders so the editor blends into the cell.
            string[] elements = "FocusVisualElement,MouseOverBorder".Split(new char[] { ',' });
            foreach (string name in elements)
            {
                Border borderObj = GetTemplateChild(name) as Border;
                if (borderObj != null)
                {
                    borderObj.BorderThickness = new Thickness(0);
                }
            }
            // The button starts collapsed; UpdateDropdownButton shows it only when it can be used.
            _border = CreateDropDownButton();
            _border.Visibility = Visibility.Collapsed;
            _border.MouseLeftButtonDown += new MouseButtonEventHandler(_border_MouseLeftButtonDown);

            // A two-column grid: the text host fills the first column and the auto-sized second
            // column holds the arrow.
            Grid grid = new Grid();
            ColumnDefinitionCollection cdc = grid.ColumnDefinitions;
            cdc.Add(new ColumnDefinition());
            cdc.Add(new ColumnDefinition());
            cdc[1].Width = new GridLength(1, GridUnitType.Auto);

            // The scroll host is moved into the new grid inside its original Decorator parent. If
            // the parent is not a Decorator, the button is never shown.
            Decorator dec = ((this.GetTemplateChild("PART_ContentHost") as ScrollViewer).Parent) as Decorator;
            if (dec != null)
            {
                UIElement sv = dec.Child;
                dec.Child = grid;
                grid.Children.Add(sv);
                grid.Children.Add(_border);
                _border.SetValue(Grid.ColumnProperty, 1);
            }

            UpdateDropdownButton();

            base.OnApplyTemplate();
        }

        /// <summary>
        /// Closes the drop-down list when the control loses focus.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // Closes the list when focus leaves so it does not stay open over the grid.
            IsDroppedDown = false;
            base.OnLostFocus(e);
        }
        internal static Border CreateDropDownButton()
        {
            // Small downward triangle, 7 wide and 4 high.
            Polygon arrow = C1.Util.Util.CreatePolygon(C1.Util.Util.BlackBrush, 0, 0, 7, 0, 3.5, 4);
            arrow.VerticalAlignment = VerticalAlignment.Center;
            arrow.Margin = new Thickness(4, 0, 4, 0);
            arrow.Opacity = _triangleFadedOpacity;
            Border arrrowBorder = new Border()
            {
                VerticalAlignment = VerticalAlignment.Stretch,
                Background = new SolidColorBrush(Colors.Transparent),
                Child = arrow,
            };

            arrrowBorder.MouseEnter += (sender, e)=>
                                        {
                                            arrow.Opacity = _triangleOpacity;
                                        };
            arrrowBorder.MouseLeave += (sender, e)=>
                                        {
                                            arrow.Opacity = _triangleFadedOpacity;
                                        };

            return arrrowBorder;
        }

        #region private members

        internal bool CanDropDown()
        {
            return _imp.HasItems();
        }

        void UpdateDropdownButton()
        {
            if (_border != null)
            {
                // The button shows only when the drop-down is enabled and there are items. Inside
                // a Border parent the box stretches so the arrow sits at the right edge.
                if (IsDropDownEnabled && CanDropDown())
                {
                    _border.Visibility = Visibility.Visible;
                    if (this.Parent is Border)
                        this.HorizontalAlignment = HorizontalAlignment.Stretch;
                }
                else
                    _border.Visibility = Visibility.Collapsed;
            }
        }

        void _imp_IsDroppedDownChanged(object sender, EventArgs e)
        {
            OnIsDroppedDownChanged(e);
        }

        void _border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handled, so the click does not also reach the text box or the grid beneath.
            e.Handled = true;
            IsDroppedDown = !IsDroppedDown;
            // Focus returns to the text box so typing continues after a click on the arrow.
            C1.Util.Util.SetFocus(this);
        }
        #endregion
    }
}
