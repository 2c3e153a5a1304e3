using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Markup;

namespace C1.WPF.Extended
{
    [StyleTypedPropertyAttribute(Property = "ColorContainerStyle", StyleTargetType = typeof(ItemsControl))]
    [TemplatePart(Name = "StandardColors", Type = typeof(Grid))]
    [TemplatePart(Name = "RecentColors", Type = typeof(Grid))]
    [TemplatePart(Name = "ThemeColorsHeader", Type = typeof(Grid))]
    [TemplatePart(Name = "ThemeColorsValues", Type = typeof(Grid))]
    [TemplatePart(Name = "RecentColorsHeader", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "TransparentColor", Type = typeof(Grid))]
    public class C1BasicColorPickerPart : Control
    {
        static C1BasicColorPickerPart()
        {
            // The default style is looked up by this type, so the theme must provide the named
            // template parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1BasicColorPickerPart), new FrameworkPropertyMetadata(typeof(C1BasicColorPickerPart)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1BasicColorPickerPart"/> class.
        /// </summary>
        public C1BasicColorPickerPart()
        {
            Initialize();
        }

        private void Initialize()
        {
            GotFocus += C1BasicColorPickerPart_GotFocus;
            LostFocus += C1BasicColorPickerPart_LostFocus;
            // Registered with handledEventsToo, so arrow keys and Enter still arrive after a child
            // colour button has marked them handled.
            AddHandler(KeyDownEvent, new KeyEventHandler(OnKeyDown), true);
            // Also registered with handledEventsToo, so the handler runs even if the Loaded event
            // was marked handled.
            AddHandler(LoadedEvent, new RoutedEventHandler(OnLoaded), true);
        }

        /// <summary>
        /// On focus, the keyboard position jumps to a button showing the selected colour. If
        /// several buttons show it, the first one the dictionary enumerates wins. If none shows it,
        /// the previous position is kept.
        /// </summary>
        private void C1BasicColorPickerPart_GotFocus(object sender, RoutedEventArgs e)
        {
            FindPosition(SelectedColor);
            HighlightCurrentColor();
        }
        private void C1BasicColorPickerPart_LostFocus(object sender, RoutedEventArgs e)
        {
            // Passing null matches no coordinate, so every button is deselected.
            UnhighlightCurrentColor();
        }

        /// <summary>
        /// Builds the visual tree from the control template and verifies the required template parts.
        /// </summary>
        public override void OnApplyTemplate()
        {
            string errors = string.Empty;
            base.OnApplyTemplate();
            // The flag is set before the parts are looked up and reset on error, so
            // UpdateTemplateLayout does nothing unless every required part was found.
            _isLoaded = true;
            _elementStandardColors = GetTemplateChild<Grid>(StandardColorsElementName, true, ref errors);
            _elementRecentColors = GetTemplateChild<Grid>(RecentColorsElementName, true, ref errors);
            _elementThemeColorsHeader = GetTemplateChild<Grid>(ThemeColorsHeaderElementName, true, ref errors);
            _elementThemeColorsValues = GetTemplateChild<Grid>(ThemeColorsValuesElementName, true, ref errors);
            // The recent-colours header and the transparent part are optional; the populate
            // methods check them for null.
            _elementRecentColorsHeader = GetTemplateChild<FrameworkElement>(RecentColorsHeaderElementName, false, ref errors);
            _elementTransparentColor = GetTemplateChild<Grid>(TransparentColorElementName, false, ref errors);
            if (!string.IsNullOrEmpty(errors))
            {
                _isLoaded = false;
                // With no template, or in the designer, a missing part is tolerated silently, and
                // the control simply stays unbuilt.
                if (Template == null)
                    return;
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1BasicColorPickerPart.\nDetails: {0}", errors));
                }
            }
            else
            {
                OnTemplateApplied();
            }
        }

        void OnTemplateApplied()
        {
            UpdateTemplateLayout();
        }

        /// <summary>
        /// Occurs when a color is picked from the color picker control.
        /// </summary>
        public event EventHandler ColorPicked;

        /// <summary>
        /// Maps each coordinate to its button. It is rebuilt by UpdateTemplateLayout and is the
        /// sole source for keyboard navigation and highlighting.
        /// </summary>
        private Dictionary<Point, C1ColorButton> _colorButtons = new Dictionary<Point, C1ColorButton>();
        private Point _currentCoordinate;

        /// <summary>
        /// The recently selected colors, maintained by this instance.
        /// </summary>
        private BoundedHistory<Color> _recentColors = new BoundedHistory<Color>(10);

        /// <summary>
        /// Palette and both Show… flags each trigger a full rebuild. Other names are ignored.
        /// </summary>
        private void OnPropertyChanged(string propName)
        {
            switch (propName)
            {
                case "Palette":
                    UpdateTemplateLayout();
                    break;
                case "ShowRecentColors":
                    UpdateTemplateLayout();
                    break;
                case "ShowTransparentColor":
                    UpdateTemplateLayout();
                    break;
                default:
                    break;
            }
        }

        #region Private methods

        /// <summary>
        /// Handles the dependency property changed to update the recent colors.
        /// </summary>
        /// <param name="oldColor"></param>
        private void OnSelectedColorChanged(Color oldColor)
        {
            UpdateRecentColors();
        }

        /// <summary>
        /// Update recent color collection when selected color is changed.
        /// </summary>
        private void UpdateRecentColors()
        {
            // Repeated colours are moved to the end rather than added again, so each colour
            // appears at most once in the history.
            if (_recentColors.Contains(SelectedColor))
            {
                _recentColors.MoveToEnd(SelectedColor);
            }
            else
            {
                _recentColors.Add(SelectedColor);
            }
            // The recent row is redrawn on every change, even when ShowRecentColors is false; in
            // that case it is just cleared.
            PopulateRecentColors();
        }

        /// <summary>
        /// Handles the key down event to change the <see cref="SelectedColor"/> or simulate the color picked operation, from the key down event. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Coordinates are (X = position inside one container, Y = container index). So Up and
            // Down change x within one container, and Left and Right change y across containers.
            var x = (int)CurrentCoordinate.X;
            var y = (int)CurrentCoordinate.Y;
            // GetMaxY(y) is the highest X among buttons whose Y is y, so yCount is the number of
            // positions in this container. For example, a column with header 0, accents 1..5 and
            // standard 6 gives 7, and Up from x = 0 wraps to 6.
            var yCount = GetMaxY(y) + 1;
            // GetMaxX(x) is the highest Y among buttons at this X, so xCount is how many
            // containers have a button at this position. For example, 10 headers give 10, and
            // Right from y = 9 wraps to 0.
            var xCount = GetMaxX(x) + 1;
            switch (e.Key)
            {
                case Key.Up:
                    // Adding the count before the modulo keeps the result non-negative when
                    // stepping back from 0.
                    x = (x + yCount - 1) % yCount;
                    e.Handled = true;
                    break;
                case Key.Down:
                    x = (x + yCount + 1) % yCount;
                    e.Handled = true;
                    break;
                case Key.Right:
                    y = (y + xCount + 1) % xCount;
                    e.Handled = true;
                    break;
                case Key.Left:
                    y = (y + xCount - 1) % xCount;
                    e.Handled = true;
                    break;
                case Key.Home:
                    x = 0;
                    y = 0;
                    e.Handled = true;
                    break;
                case Key.End:
                    x = GetMaxY(0);
                    y = GetMaxX(x);
                    e.Handled = true;
                    break;
                case Key.Enter:
                    // The colour is set first, so SelectedColorChanged and the recent-colours
                    // update run before ColorPicked is raised.
                    SelectedColor = _colorButtons[CurrentCoordinate].Color;
                    e.Handled = true;
                    OnColorButtonClick();
                    break;
                default:
                    break;
            }
            // Assigned for every key, including unhandled ones, so the highlight is reapplied to
            // the current button.
            CurrentCoordinate = new Point(x, y);
        }
        /// <summary>
        /// Handles the loaded event to initialize the color picker rendering.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // An empty palette builds no header buttons, so leftover children from an earlier
            // layout are cleared here by a rebuild.
            if (Palette.Count == 0)
                if (_elementThemeColorsHeader != null && _elementThemeColorsHeader.Children.Count > 0)
                    UpdateTemplateLayout();
        }

        private void OnColorButtonClick(object sender, RoutedEventArgs e)
        {
            var button = (C1ColorButton)sender;
            SelectedColor = button.Color;
            OnColorButtonClick();
        }

        private void OnColorButtonClick()
        {
            if (ColorPicked != null)
            {
                ColorPicked(this, new EventArgs());
            }
        }

        private void OnColorButtonMouseEnter(object sender, MouseEventArgs e)
        {
            var button = (C1ColorButton)sender;
            CurrentCoordinate = button.Coordinate;
        }

        #endregion

        #region Virtual methods

        /// <summary>
        /// When overridden in a derived class, it creates a new <see cref="ItemsControl"/> for the color button instances.
        /// </summary>
        /// <returns>Returns a new <see cref="ItemsControl"/> for the color control instances.</returns>
        protected virtual ItemsControl CreateColorContainer()
        {
            // Every container uses ColorContainerStyle as it is at creation time; a later change
            // to the style affects only rebuilt containers.
            var colorContainer = new ItemsControl() { Style = ColorContainerStyle };

            return colorContainer;
        }
        /// <summary>
        /// When overridden in a derived class, it creates a new <see cref="C1ColorButton"/> for the specified <see cref="System.Windows.Media.Color"/>.
        /// </summary>
        /// <param name="color">The <see cref="System.Windows.Media.Color"/> value.</param>
        /// <returns>Returns a new <see cref="C1ColorButton"/> instance for the specified <see cref="System.Windows.Media.Color"/>.</returns>
        protected virtual C1ColorButton CreateColorButton(Color color)
        {
            return CreateColorButton(new ColorPaletteEntry(color));
        }

        /// <summary>
        /// When overridden in a derived class, it creates a new <see cref="C1ColorButton"/> for the specified <see cref="ColorPaletteEntry"/>.
        /// </summary>
        /// <param name="colorEntry">The <see cref="ColorPaletteEntry"/>.</param>
        /// <returns>Returns a new <see cref="C1ColorButton"/> instance for the specified <see cref="ColorPaletteEntry"/>.</returns>
        protected virtual C1ColorButton CreateColorButton(ColorPaletteEntry colorEntry)
        {
            var colorButton = new C1ColorButton();
            // The tooltip shows the palette entry's name. Buttons made from a bare Color get
            // whatever name ColorPaletteEntry gives it.
            ToolTipService.SetToolTip(colorButton, colorEntry.ColorName);
            colorButton.Color = colorEntry.Color;
            // Each button routes clicks and hover here. Hovering moves the keyboard position and
            // the highlight to that button.
            colorButton.Click += OnColorButtonClick;
            colorButton.MouseEnter += OnColorButtonMouseEnter;
            // The button's border brush stays bound to this control's BorderBrush, so restyling
            // the picker restyles every button.
            colorButton.SetBinding(C1ColorButton.BorderBrushProperty, new Binding().From(this, x => x.BorderBrush));
            return colorButton;
        }
        #endregion

        /// <summary>
        /// Creates color buttons for the specified colors and adds each of them to the specified grid and the dictionary. 
        /// </summary>
        /// <param name="grid">A <see cref="Grid"/> to which to add the color buttons.</param>
        /// <param name="row">The zero-based row number for the color buttons in the specified grid.</param>
        /// <param name="startingColumn">The zero-based starting column number for the color buttons in the specified grid.</param>
        /// <param name="colors">An array of <see cref="Color"/> to create buttons for.</param>
        private void AddColors(Grid grid, int row, int startingColumn, params Color[] colors)
        {
            // One ItemsControl holds all buttons of a single palette column. The row argument
            // becomes the container index, that is, the coordinate's Y.
            var colorContainer = CreateColorContainer();
            for (var i = 0; i < colors.Length; i++)
            {
                var colorButton = CreateColorButton(colors[i]);
                colorContainer.Items.Add(colorButton);
                var coordinate = new Point(startingColumn + i, row);
                colorButton.Coordinate = coordinate;
                // The indexer overwrites any button already at this coordinate instead of throwing
                // on duplicates.
                _colorButtons[coordinate] = colorButton;
            }

            // Only one column is added per call, so callers must pass row values 0, 1, 2… in
            // increasing order for the column count to keep up.
            if (grid.ColumnDefinitions.Count < row + 1)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            }

            grid.Children.Add(colorContainer);
            // The row argument is used as the grid column, so each palette entry occupies its own
            // column.
            Grid.SetColumn(colorContainer, row);
        }

        private int GetMaxY(int y)
        {
            // The count is -1 when no button has this Y, so callers that add 1 get zero.
            var xValues = _colorButtons.Where(x => x.Key.Y == y).Select(x => (int)x.Key.X);
            if (xValues.Count() <= 0)
                return -1;
            return xValues.Max();
        }

        private int GetMaxX(int x)
        {
            var yValues = _colorButtons.Where(y => y.Key.X == x).Select(y => (int)y.Key.Y);
            if (yValues.Count() <= 0)
                return -1;

            return yValues.Max();
        }

        /// <summary>
        /// Updates the UI templates.
        /// </summary>
        /// <remarks>
        /// Invoked from the dependency property change event handler or from the apply template event handler.
        /// </remarks>
        private void UpdateTemplateLayout()
        {
            // Before a valid template is applied, the part fields are null, so building is
            // skipped.
            if (!_isLoaded)
                return;
            // reset the color buttons
            _colorButtons.Clear();

            LayoutThemeColors();
            LayoutColorAccents();
            PopulateStandardColors();
            PopulateRecentColors();
            PopulateTransparentColor();
        }

        #region Current color coordinate
        private void HighlightCurrentColor()
        {
            SetSelectedColorButtonTo(CurrentCoordinate);
        }
        private void UnhighlightCurrentColor()
        {
            SetSelectedColorButtonTo(null);
        }

        private Point CurrentCoordinate
        {
            get { return _currentCoordinate; }
            set
            {
                _currentCoordinate = value;
                SetSelectedColorButtonTo(_currentCoordinate);
            }
        }
        private void FindPosition(Color color)
        {
            foreach (KeyValuePair<Point, C1ColorButton> colorButtonEntry in _colorButtons)
            {
                if (colorButtonEntry.Value.Color == color)
                {
                    CurrentCoordinate = colorButtonEntry.Key;
                    break;
                }
            }
        }
        /// <summary>
        /// Only the button at the given point is marked selected; all others are cleared, so at
        /// most one is highlighted.
        /// </summary>
        private void SetSelectedColorButtonTo(Point? point)
        {
            foreach (KeyValuePair<Point, C1ColorButton> colorButtonEntry in _colorButtons)
            {
                C1ColorButton colorButton = colorButtonEntry.Value;
                Point pt = colorButtonEntry.Key;
                colorButton.IsSelected = point == pt;
            }
        }

        private void LayoutThemeColors()
        {
            SetColorContainer(_elementThemeColorsHeader);
            _elementThemeColorsHeader.Children.Clear();
            for (var i = 0; i < Palette.Count; i++)
            {
                AddColors(_elementThemeColorsHeader, i, 0, Palette[i].Color);
            }
        }

        private void LayoutColorAccents()
        {
            SetColorContainer(_elementThemeColorsValues);
            _elementThemeColorsValues.Children.Clear();

            for (var i = 0; i < Palette.Count; i++)
            {
                var entry = Palette[i];
                var hsl = new C1HslColor(entry.Color);
                // Luminance is scaled to 0..256, so 51 is about 20% and 204 about 80%. For
                // example, L = 0.5 gives 128, the middle band: three lighter shades, then two
                // darker ones.
                var luma = (int)(hsl.Luminance * 256);
                // Pure black can only be lightened, so all five shades go lighter, in smaller
                // steps.
                if (luma == 0)
                    AddColors(_elementThemeColorsValues, i, 1, hsl.Lighter(50).ToColor(), hsl.Lighter(35).ToColor(), hsl.Lighter(25).ToColor(), hsl.Lighter(15).ToColor(), hsl.Lighter(5).ToColor());
                else if (luma < 51)
                    AddColors(_elementThemeColorsValues, i, 1, hsl.Lighter(90).ToColor(), hsl.Lighter(75).ToColor(), hsl.Lighter(50).ToColor(), hsl.Lighter(25).ToColor(), hsl.Lighter(10).ToColor());
                else if (luma < 204)
                    AddColors(_elementThemeColorsValues, i, 1, hsl.Lighter(80).ToColor(), hsl.Lighter(60).ToColor(), hsl.Lighter(40).ToColor(), hsl.Lighter(-25).ToColor(), hsl.Lighter(-50).ToColor());
                else if (luma < 255)
                    AddColors(_elementThemeColorsValues, i, 1, hsl.Lighter(-10).ToColor(), hsl.Lighter(-25).ToColor(), hsl.Lighter(-50).ToColor(), hsl.Lighter(-75).ToColor(), hsl.Lighter(-90).ToColor());
                else
                    AddColors(_elementThemeColorsValues, i, 1, hsl.Lighter(-5).ToColor(), hsl.Lighter(-15).ToColor(), hsl.Lighter(-25).ToColor(), hsl.Lighter(-35).ToColor(), hsl.Lighter(-50).ToColor());
            }
        }

        /// <summary>
        /// Populates the standard colors collection in the user interface.
        /// </summary>
        private void PopulateStandardColors()
        {
            SetColorContainer(_elementStandardColors);
            _elementStandardColors.Children.Clear();

            var palette = ColorPalette.GetColorPalette(Office2007ColorTheme.Standard);
            for (var i = 0; i < palette.Count; i++)
            {
                // Standard colours sit at position 6, directly below the five accents of the same
                // column.
                AddColors(_elementStandardColors, i, 6, palette[i].Color);
            }
        }

        /// <summary>
        /// Populates recent colors collection in the user interface.
        /// </summary>
        private void PopulateRecentColors()
        {
            if (!(_elementRecentColors == null))
            {
                SetColorContainer(_elementRecentColors);
                _elementRecentColors.Children.Clear();
                // supress showing the recent colors if the feature is disabled
                if (ShowRecentColors)
                {
                    // The history order becomes container order, so the i-th recent colour appears
                    // under palette column i.
                    var colors = _recentColors.ToList();
                    for (var i = 0; i < colors.Count; i++)
                    {
                        AddColors(_elementRecentColors, i, 7, colors[i]);
                    }
                }
            }
        }
        /// <summary>
        /// Populates the transparent color button in the user interface.
        /// </summary>
        private void PopulateTransparentColor()
        {
            if (!(_elementTransparentColor == null))
            {
                SetColorContainer(_elementTransparentColor);
                _elementTransparentColor.Children.Clear();
                if (ShowTransparentColor)
                {
                    // The transparent choice always goes in container 0. It sits right after the
                    // recent colours when they are shown, otherwise it takes their position 7.
                    AddColors(_elementTransparentColor, 0, ShowRecentColors ? 8 : 7, Colors.Transparent);
                }
            }
        }

        /// <summary>
        /// Removes the buttons of the grid's current containers from the map before the grid is
        /// cleared, so no stale coordinates remain.
        /// </summary>
        private void SetColorContainer(Grid grid)
        {
            foreach (ItemsControl itemsControl in grid.Children)
            {
                foreach (C1ColorButton colorButton in itemsControl.Items)
                {
                    _colorButtons.Remove(colorButton.Coordinate);
                }
            }
        }
        #endregion

        #region Common utility methods
        private T GetTemplateChild<T>(String name, bool required, ref string errorMessage) where T : class
        {
            DependencyObject dependencyObject = GetTemplateChild(name);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", name, dependencyObject, required, ref errorMessage);
            return dependencyObject as T;
        }
        private static T GetTemplateResource<T>(FrameworkElement templatedParent, string name, bool required, ref string errorMessage) where T : class
        {
            object obj = templatedParent.Resources[name];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", name, obj, required, ref errorMessage);
            return obj as T;
        }
        private static Storyboard GetTemplateResource(FrameworkElement templatedParent, string name, bool required, ref string errorMessage)
        {
            return GetTemplateResource<Storyboard>(templatedParent, name, required, ref errorMessage);
        }
        #endregion


        #region Dependency Properties

        #region SelectedColor Dependency Property
        /// <summary>
        /// Identifies the <see cref="SelectedColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty =
          DependencyProperty.Register("SelectedColor", typeof(Color), typeof(C1BasicColorPickerPart),
            new PropertyMetadata(Colors.White, OnSelectedColorChanged));

        /// <summary>
        /// Gets or sets the selected color.
        /// </summary>
        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        /// <summary>
        /// Handles the property changed notification to update and notify the event subscribers, when the property value.
        /// </summary>
        /// <param name="d"><see cref="DependencyObject"/>that fires the event.</param>
        /// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/> object that contains event data.</param>
        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var colorPicker = d as C1BasicColorPickerPart;
            colorPicker.OnSelectedColorChanged((Color)e.OldValue);

            // The recent colours are updated before subscribers hear of the change. The event is
            // raised only while _canRaiseEvent is true.
            if (colorPicker.SelectedColorChanged != null && colorPicker._canRaiseEvent)
            {
                colorPicker.SelectedColorChanged(colorPicker, new PropertyChangedEventArgs<Color>() { OldValue = (Color)e.OldValue, NewValue = (Color)e.NewValue });
            }
        }

        /// <summary>
        /// Occurs when the value of the <see cref="SelectedColor"/> is changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<Color>> SelectedColorChanged;
        #endregion

        #region Palette Dependency Property
        /// <summary>
        /// Identifies the <see cref="Palette"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PaletteProperty = DependencyProperty.Register("Palette", typeof(ColorPalette),
          typeof(C1BasicColorPickerPart), new PropertyMetadata(ColorPalette.GetColorPalette(Office2007ColorTheme.Office), OnPalettePropertyChanged));

        /// <summary>
        /// Gets or sets the collection of <see cref="Color"/> that the color picker control displays.
        /// </summary>
        public ColorPalette Palette
        {
            get { return (ColorPalette)GetValue(PaletteProperty); }
            set { SetValue(PaletteProperty, value); }
        }

        private static void OnPalettePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var colorPicker = d as C1BasicColorPickerPart;
            var oldValue = (ColorPalette)e.OldValue;
            colorPicker.OnPropertyChanged("Palette");
        }
        #endregion

        #region ShowRecentColors Dependency Property
        /// <summary>
        /// Identifies the <see cref="ShowRecentColors"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowRecentColorsProperty = DependencyProperty.Register("ShowRecentColors", typeof(bool),
          typeof(C1BasicColorPickerPart), new PropertyMetadata(true, OnShowRecentColorsPropertyChanged));

        /// <summary>
        /// Gets or sets a value indicating whether the recent colors are to be displayed in the color picker control element.
        /// </summary>
        public bool ShowRecentColors
        {
            get { return (bool)GetValue(ShowRecentColorsProperty); }
            set { SetValue(ShowRecentColorsProperty, value); }
        }

        private static void OnShowRecentColorsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var colorPicker = d as C1BasicColorPickerPart;
            var oldValue = (bool)e.OldValue;
            colorPicker.OnPropertyChanged("ShowRecentColors");
        }
        #endregion

        #region ShowTransparentColor Dependency Property
        /// <summary>
        /// Identifies the <see cref="ShowTransparentColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowTransparentColorProperty = DependencyProperty.Register("ShowTransparentColor",
          typeof(bool), typeof(C1BasicColorPickerPart), new PropertyMetadata(OnShowTransparentColorPropertyChanged));

        /// <summary>
        /// Gets or sets a value indicating whether the transparent color is to be displayed in the color picker control element.
        /// </summary>
        public bool ShowTransparentColor
        {
            get { return (bool)GetValue(ShowTransparentColorProperty); }
            set { SetValue(ShowTransparentColorProperty, value); }
        }

        private static void OnShowTransparentColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var colorPicker = d as C1BasicColorPickerPart;
            var oldValue = (bool)e.OldValue;
            colorPicker.OnPropertyChanged("ShowTransparentColor");
        }
        #endregion

        #region ColorCollectionStyle Dependency Property
        /// <summary>
        /// Identifies the <see cref="ColorContainerStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorContainerStyleProperty = DependencyProperty.Register("ColorContainerStyle",
          typeof(Style), typeof(C1BasicColorPickerPart), null);

        /// <summary>
        /// Gets or sets the <see cref="Style"/> of the container of the color buttons.
        /// </summary>
        public Style ColorContainerStyle
        {
            get { return (Style)GetValue(ColorContainerStyleProperty); }
            set { SetValue(ColorContainerStyleProperty, value); }
        }
        #endregion

        #endregion

        /// <summary>
        /// When the value of the flag property is true, changes to the corresponding dependency properties are allowed to raise the events.
        /// </summary>
        private bool _canRaiseEvent = true;

        #region object model

        internal bool _isLoaded = false;

        internal Grid _elementStandardColors = null;
        internal const string StandardColorsElementName = "StandardColors";

        internal Grid _elementRecentColors = null;
        internal const string RecentColorsElementName = "RecentColors";

        internal Grid _elementThemeColorsHeader = null;
        internal const string ThemeColorsHeaderElementName = "ThemeColorsHeader";

        internal Grid _elementThemeColorsValues = null;
        internal const string ThemeColorsValuesElementName = "ThemeColorsValues";

        internal FrameworkElement _elementRecentColorsHeader = null;
        internal const string RecentColorsHeaderElementName = "RecentColorsHeader";

        internal Grid _elementTransparentColor = null;
        internal const string TransparentColorElementName = "TransparentColor";
        #endregion object model
    }

}
