using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// Represents a collection of formatting characteristics to apply to a cell.
    /// </summary>
    public class CellStyle : INotifyPropertyChanged
    {
        private FontFamily _fontFamily;
        private System.Nullable<FontWeight> _fontWeight;
        private System.Nullable<FontStyle> _fontStyle;
        private TextDecorationCollection _textDecorations;
        private System.Nullable<double> _fontSize;
        private Brush _background;
        private Brush _foreground;
        private Brush _borderBrush;
        private System.Nullable<bool> _wrapping;
        private System.Nullable<VerticalAlignment> _valign;
        private System.Nullable<HorizontalAlignment> _halign;
        private System.Nullable<Thickness> _thickness;
        private System.Nullable<CornerRadius> _cornerRadius;
        private System.Nullable<TextTrimming> _trim;

        #region ** fields

        private object _tag;
        PropertyChangedEventHandler _pc;

        #endregion

        #region ** object model

        /// <summary>
        /// Gets or sets the <see cref="FontFamily" /> of the content.
        /// </summary>
        public FontFamily FontFamily
        {
            get { return _fontFamily; }
            set
            {
                // Compares references, so assigning an equal but separate FontFamily still raises
                // PropertyChanged.
                if ((object)value != (object)_fontFamily)
                {
                    _fontFamily = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the font weight of the content.
        /// </summary>
        public System.Nullable<FontWeight> FontWeight
        {
            get { return _fontWeight; }
            set
            {
                // Nullable comparison counts null to value and value to null as changes, so
                // clearing the weight notifies too.
                if (value != _fontWeight)
                {
                    _fontWeight = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the font style of the content.
        /// </summary>
        public System.Nullable<FontStyle> FontStyle
        {
            get { return _fontStyle; }
            set
            {
                if (value != _fontStyle)
                {
                    _fontStyle = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the size of the font in device independent units (or "pixels").
        /// </summary>
        public System.Nullable<double> FontSize
        {
            get { return _fontSize; }
            set
            {
                if (value != _fontSize)
                {
                    _fontSize = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="TextDecorationCollection"/> to apply to the text.
        /// </summary>
        /// <remarks>
        /// For example, you could set the <see cref="TextDecorations"/> property to
        /// <see cref="System.Windows.TextDecorations.Underline"/> to underline the text.
        /// </remarks>
        public TextDecorationCollection TextDecorations
        {
            get { return _textDecorations; }
            set
            {
                // TextDecorationCollection is a reference type, so this compares instances, not
                // their contents.
                if (value != _textDecorations)
                {
                    _textDecorations = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether long cell content is wrapped.
        /// </summary>
        public System.Nullable<bool> TextWrapping
        {
            get { return _wrapping; }
            set
            {
                if (value != _wrapping)
                {
                    _wrapping = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to ellipsize the content of the cell.
        /// </summary>
        public System.Nullable<TextTrimming> TextTrimming
        {
            get { return _trim; }
            set
            {
                if (value != _trim)
                {
                    _trim = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a brush that paints the area behind the cell content.
        /// </summary>
        public Brush Background
        {
            get { return _background; }
            set
            {
                if (_background != value)
                {
                    _background = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a brush that paints the cell content.
        /// </summary>
        public Brush Foreground
        {
            get { return _foreground; }
            set
            {
                if (_foreground != value)
                {
                    _foreground = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment characteristics to apply to the cell.
        /// </summary>
        public System.Nullable<HorizontalAlignment> HorizontalAlignment
        {
            get { return _halign; }
            set
            {
                if (value != _halign)
                {
                    _halign = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the vertical alignment characteristics to apply to the cell.
        /// </summary>
        public System.Nullable<VerticalAlignment> VerticalAlignment
        {
            get { return _valign; }
            set
            {
                if (value != _valign)
                {
                    _valign = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the brush used to paint the cell border.
        /// </summary>
        public Brush BorderBrush
        {
            get { return _borderBrush; }
            set
            {
                if (_borderBrush != value)
                {
                    _borderBrush = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the border thickness of a cell.
        /// </summary>
        public System.Nullable<Thickness> BorderThickness
        {
            get { return _thickness; }
            set
            {
                if (value != _thickness)
                {
                    _thickness = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the border corner radius of a cell.
        /// </summary>
        public System.Nullable<CornerRadius> CornerRadius
        {
            get { return _cornerRadius; }
            set
            {
                if (value != _cornerRadius)
                {
                    _cornerRadius = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets arbitrary data to associate with this style.
        /// </summary>
        public object Tag
        {
            get { return _tag; }
            set
            {
                // Uses reference equality on object, so a boxed value type set twice counts as a
                // change every time.
                if (value != _tag)
                {
                    _tag = value;
                    OnPropertyChanged();
                }
            }
        }
        #endregion
        #region ** clone
        /// <summary>
        /// Creates a copy of this style.
        /// </summary>
        /// <returns>A copy of this style.</returns>
        public CellStyle Clone()
        {
            // Shallow copy: brushes, font family and decorations are shared. The event field is
            // copied too, so the clone notifies the original's subscribers.
            return (CellStyle)this.MemberwiseClone();
        }
        #endregion

        #region ** INotifyPropertyChanged

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _pc += value; }
            remove { _pc -= value; }
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="e"><see cref="PropertyChangedEventArgs"/> that contains the event data.</param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The handler is read from the field, and nothing here guards against another thread
            // removing it between check and call.
            if (_pc != null)
            {
                _pc(this, e);
            }
        }
        /// <summary>
        /// A null property name tells listeners that every property may have changed; no single
        /// name is sent.
        /// </summary>
        void OnPropertyChanged()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(null));
        }
        #endregion

        #region ** public

        /// <summary>
        /// Applies this style to a <see cref="Border"/> that hosts cell content.
        /// </summary>
        /// <remarks>
        /// <para>This method uses the styling properties to set the background, border, and
        /// text formatting on the border control.</para>
        /// <para>The border element and any children whose tag is "default cell content" have
        /// their foreground set to the <see cref="Foreground"/> property.</para>
        /// </remarks>
        /// <param name="bdr">The border element used to host the cell content.</param>
        /// <param name="selState">Selection state of the cell.</param>
        [Obsolete("Please use Apply(Border) instead.")]
        public virtual void Apply(Border bdr, SelectedState selState)
        {
            Apply(bdr);
        }

        /// <summary>
        /// Applies this style to a <see cref="Border"/> that hosts cell content.
        /// </summary>
        /// <remarks>
        /// <para>This method uses the styling properties to set the background, border, and
        /// text formatting on the border control.</para>
        /// <para>The border element and any children whose tag is "default cell content" have
        /// their foreground set to the <see cref="Foreground"/> property.</para>
        /// </remarks>
        /// <param name="bdr">The border element used to host the cell content.</param>
        public virtual void Apply(Border bdr)
        {
            // Each null property leaves the matching setting on the border as it is; the style
            // only overlays values that are set.
            if (Background != null)
            {
                bdr.Background = Background;
            }
            if (BorderBrush != null)
            {
                bdr.BorderBrush = BorderBrush;
            }
            if (BorderThickness != null)
            {
                bdr.BorderThickness = BorderThickness.Value;
            }
            if (CornerRadius != null)
            {
                bdr.CornerRadius = CornerRadius.Value;
            }
            // Alignment goes on the direct child, not the border, so the child is placed inside
            // the cell.
            if (bdr.Child is FrameworkElement)
            {
                if (this.VerticalAlignment != null)
                {
                    ((FrameworkElement)bdr.Child).VerticalAlignment = VerticalAlignment.Value;
                }
                if (this.HorizontalAlignment != null)
                {
                    ((FrameworkElement)bdr.Child).HorizontalAlignment = HorizontalAlignment.Value;
                }
            }
            if (Foreground != null)
            {
                // TextBlock and TextElement share one foreground property, and the Control
                // property is set twice; together these let inherited foreground reach text and
                // controls inside the border.
                bdr.SetValue(TextBlock.ForegroundProperty, Foreground);
                bdr.SetValue(Control.ForegroundProperty, Foreground);
                bdr.SetValue(TextElement.ForegroundProperty, Foreground);
                bdr.SetValue(Control.ForegroundProperty, Foreground);
            }
            // Visits every descendant that GetCellChildren returns; the border itself is not in
            // this sequence.
            foreach (var element in GetCellChildren(bdr))
            {
                Control c = element as Control;
                if (c != null)
                {
                    if (Foreground != null)
                    {
                        // Only children tagged "default cell content" get the foreground directly,
                        // so custom editors or content keep their own colour.
                        if ("default cell content".Equals(c.Tag))
                        {
                            c.Foreground = Foreground;
                        }
                    }
                    if (this.FontFamily != null)
                    {
                        c.FontFamily = FontFamily;
                    }
                    if (this.FontSize != null)
                    {
                        c.FontSize = FontSize.Value;
                    }
                    if (this.FontWeight != null)
                    {
                        c.FontWeight = FontWeight.Value;
                    }
                    if (this.FontStyle != null)
                    {
                        c.FontStyle = FontStyle.Value;
                    }
                    // A TextBox is also a Control, so it gets the font settings above and then its
                    // wrapping and alignment here.
                    var txt = element as TextBox;
                    if (txt != null)
                    {
                        if (this.TextWrapping != null)
                        {
                            txt.TextWrapping = ToTextWrapping(TextWrapping.Value);
                        }
                        if (this.HorizontalAlignment != null)
                        {
                            // HorizontalAlignment turns into TextAlignment as well, because
                            // stretched text boxes and blocks ignore element alignment for their
                            // text.
                            txt.TextAlignment = ToTextAlignment(HorizontalAlignment.Value);
                        }
                    }
                }
                // Checked apart from Control because TextBlock does not derive from Control; only
                // TextBlocks take decorations and trimming.
                var t = element as TextBlock;
                if (t != null)
                {
                    if (Foreground != null)
                    {
                        if ("default cell content".Equals(t.Tag))
                        {
                            t.Foreground = Foreground;
                        }
                    }
                    if (this.TextDecorations != null)
                    {
                        t.TextDecorations = TextDecorations;
                    }
                    if (this.FontFamily != null)
                    {
                        t.FontFamily = FontFamily;
                    }
                    if (this.FontSize != null)
                    {
                        t.FontSize = FontSize.Value;
                    }
                    if (this.FontWeight != null)
                    {
                        t.FontWeight = FontWeight.Value;
                    }
                    if (this.FontStyle != null)
                    {
                        t.FontStyle = FontStyle.Value;
                    }
                    if (this.TextWrapping != null)
                    {
                        t.TextWrapping = ToTextWrapping(TextWrapping.Value);
                    }
                    if (this.HorizontalAlignment != null)
                    {
                        t.TextAlignment = ToTextAlignment(HorizontalAlignment.Value);
                    }
                    if (this.TextTrimming != null)
                    {
                        t.TextTrimming = TextTrimming.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets child cells from the specified objects.
        /// </summary>
        /// <param name="e">An object that represents the visual tree of a <see cref="Border"/>.</param>
        /// <returns>Child cells from the specified objects.</returns>
        public static IEnumerable<FrameworkElement> GetCellChildren(DependencyObject e)
        {
            if (e != null)
            {
                // The visual tree is used, so content that is not yet templated or loaded has no
                // children and yields nothing.
                int n = VisualTreeHelper.GetChildrenCount(e);
                for (int i = 0; i < n; i++)
                {
                    var child = VisualTreeHelper.GetChild(e, i) as FrameworkElement;
                    if (child != null)
                    {
                        // The parent is yielded before its descendants, so the walk runs in
                        // pre-order.
                        yield return child;
                        // A Control's template parts are skipped so their inner text is not
                        // restyled; C1FlexComboBox is the one control whose inner parts are walked
                        // as well.
                        if (!(child is Control) || child is C1FlexComboBox)
                        {
                            foreach (var x in GetCellChildren(child))
                            {
                                yield return x;
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region ** implementation
        static TextAlignment ToTextAlignment(HorizontalAlignment a)
        {
            switch (a)
            {
                case System.Windows.HorizontalAlignment.Center:
                    return TextAlignment.Center;
                case System.Windows.HorizontalAlignment.Right:
                    return TextAlignment.Right;
                // Left, Stretch and any other value become left-aligned text.
                default:
                    return TextAlignment.Left;
            }
        }
        static TextWrapping ToTextWrapping(bool a)
        {
            // true wraps; false never wraps, and WrapWithOverflow is never chosen.
            return a ? System.Windows.TextWrapping.Wrap : System.Windows.TextWrapping.NoWrap;
        }
        #endregion
    }
}
