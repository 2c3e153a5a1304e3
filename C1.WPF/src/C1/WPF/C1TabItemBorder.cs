/*
 * A content control whose template holds one content presenter per shape (Rectangle, Rounded,
 * Sloped, Ribbon). It moves its Content into the presenter for the current Shape and switches to
 * the matching visual state. This runs when the template is applied, when the control is loaded,
 * and again whenever Shape changes, each time clearing every presenter before filling one.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF
{
  /// <summary>
  /// C1TabItemBorder is a <see cref="ContentControl"/> that shows its content inside a border of a selectable shape.
  /// </summary>
  [TemplateVisualState(GroupName = "ShapeStates", Name = "Rectangle")]
  [TemplateVisualState(GroupName = "ShapeStates", Name = "Rounded")]
  [TemplateVisualState(GroupName = "ShapeStates", Name = "Sloped")]
  [TemplateVisualState(GroupName = "ShapeStates", Name = "Ribbon")]
  public class C1TabItemBorder : ContentControl
  {
    internal bool _isLoaded = false;

    private ContentControl _rectangleContentPresent = null;
    private ContentControl _roundContentPresent = null;
    private ContentControl _slopedContentPresent = null;
    private ContentControl _ribbonContentPresent = null;

    #region Shape

    /// <summary>
    /// Identifies the <see cref="Shape"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ShapeProperty = DependencyProperty.Register(
      "Shape",
      typeof(C1TabItemShape),
      typeof(C1TabItemBorder),
      new PropertyMetadata(C1TabItemShape.Rectangle, OnShapePropertyChanged)
      );

    /// <summary>
    /// Gets or sets C1TabItemBorder shape.
    /// </summary>
    public C1TabItemShape Shape
    {
      get { return (C1TabItemShape)GetValue(ShapeProperty); }
      set { SetValue(ShapeProperty, value); }
    }

    private static void OnShapePropertyChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
    {
      var border = owner as C1TabItemBorder;
      // A Shape change plays the visual-state transitions. The Loaded and template paths switch
      // without them.
      border.ChangeVisualStateShape(true /* useTransitions */);
    }

    #endregion

    #region CornerRadius

    /// <summary>
    /// Identifies the <see cref="CornerRadius"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
    "CornerRadius",
    typeof(double),
    typeof(C1TabItemBorder),
    new PropertyMetadata(15.0)
    );

    /// <summary>
    /// Gets or sets C1TabItemBorder's CornerRadius.
    /// </summary>
    public double CornerRadius 
    {
      get { return (double)GetValue(CornerRadiusProperty); }
      set { SetValue(CornerRadiusProperty, value); }
    }

    #endregion

    static C1TabItemBorder()
    {
      // Without this override, the control would not pick up its default style, and so its
      // template, from the theme.
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
        typeof(C1TabItemBorder),
        new FrameworkPropertyMetadata(typeof(C1TabItemBorder))
        );
    }

    /// <summary>
    /// C1TabItemBorder constructor.
    /// </summary>
    public C1TabItemBorder()
    {
      this.Loaded += OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      // Repeats the shape setup once the control is in the tree, in case the template was applied
      // before the presenters could be found.
      ChangeVisualStateShape(false);
    }

    /// <summary>
    /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
    /// </summary>
    public override void OnApplyTemplate()
    {
      var unknown = String.Empty;
      base.OnApplyTemplate();
      // Content is cleared from the old presenters before their references are dropped. An element
      // can only have one logical parent, so leaving it there would keep it held by the old
      // template.
      ClearContent();
      _rectangleContentPresent = null;
      _roundContentPresent = null;
      _slopedContentPresent = null;
      _ribbonContentPresent = null;
      _isLoaded = true;

      if (!String.IsNullOrEmpty(unknown))
      {
        _isLoaded = false;

        if (Template == null)
        {
          return;
        }

        if (!PlatformIndependent.IsInDesignMode(this))
        {
          throw new InvalidOperationException(String.Format(
            CultureInfo.InvariantCulture, "Template cannot be applied to C1TabItemBorder.\nDetails: {0}",
             unknown));
        }
      }
      else
      {
        ChangeVisualStateShape(false);
      }
    }

    /// <summary>
    /// ChangeVisualStateShape
    /// </summary>
    /// <param name="useTransitions"></param>
    protected void ChangeVisualStateShape(bool useTransitions)
    {
      // The presenters are looked up before clearing, so that after a template change the new
      // presenters are found before any content is set.
      GetContentRef();

      // Clear Content
      ClearContent();

      switch (Shape)
      {
        default:
          // A Shape value outside the four cases leaves every presenter empty and changes no
          // visual state.
          return;
        case C1TabItemShape.Rectangle:
          // Only the presenter for the current shape receives Content. If the template lacks that
          // part, the reference is null and the state still changes, but no content is shown.
          if (_rectangleContentPresent != null) _rectangleContentPresent.Content = Content;
          VisualStateHelper.GoToState(this, "Rectangle", useTransitions);
          break;
        case C1TabItemShape.Rounded:
          if (_roundContentPresent != null) _roundContentPresent.Content = Content;
          VisualStateHelper.GoToState(this, "Rounded", useTransitions);
          break;
        case C1TabItemShape.Sloped:
          if (_slopedContentPresent != null) _slopedContentPresent.Content = Content;
          VisualStateHelper.GoToState(this, "Sloped", useTransitions);
          break;
        case C1TabItemShape.Ribbon:
          if (_ribbonContentPresent != null) _ribbonContentPresent.Content = Content;
          VisualStateHelper.GoToState(this, "Ribbon", useTransitions);
          break;
      }
    }

    private void ClearContent()
    {
      if (_rectangleContentPresent != null) _rectangleContentPresent.ClearValue(ContentControl.ContentProperty);
      if (_roundContentPresent != null) _roundContentPresent.ClearValue(ContentControl.ContentProperty);
      if (_slopedContentPresent != null) _slopedContentPresent.ClearValue(ContentControl.ContentProperty);
      if (_ribbonContentPresent != null) _ribbonContentPresent.ClearValue(ContentControl.ContentProperty);
    }

    private void GetContentRef()
    {
      // Each part is looked up by name only while its reference is null. A missing part or a
      // non-ContentControl part stays null through the as-cast. The sloped part is named
      // SlopContentPresenter.
      if (_rectangleContentPresent == null) _rectangleContentPresent = GetTemplateChild("RectangleContentPresenter") as ContentControl;
      if (_roundContentPresent == null) _roundContentPresent = GetTemplateChild("RoundContentPresenter") as ContentControl;
      if (_slopedContentPresent == null) _slopedContentPresent = GetTemplateChild("SlopContentPresenter") as ContentControl;
      if (_ribbonContentPresent == null) _ribbonContentPresent = GetTemplateChild("RibbonContentPresenter") as ContentControl;
    }

  }
}
