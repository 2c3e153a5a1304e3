using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace C1.WPF
{
  /// <summary>
  /// Represents a control capable of displaying large sets of items as a grid with zoom support.
  /// </summary>
  public partial class C1ListViewer
  {
    /// <summary>
    /// Zooming start point
    /// </summary>
    private Point _animationStartPosition;
    /// <summary>
    /// Zooming end point
    /// </summary>
    private Point _animationEndPosition;
    /// <summary>
    /// panel's start point
    /// </summary>
    private Point _panelPoint;
    /// <summary>
    /// End callback method
    /// </summary>
    Action _endCallback;
    /// <summary>
    /// the zoom ratio for initial status
    /// </summary>
    private double _animationToZoom = 1;

    /// <summary>
    /// zoom ratio for ending status 
    /// </summary>
    private double _animationEndZoom = 1;

    /// <summary>
    /// True except while SetZoomSilently runs.
    /// </summary>
    internal bool syncScrollOnZoom = true;

    internal bool _isLoaded;
    internal System.Windows.Controls.ScrollViewer _elementScrollViewer;
    internal const string ScrollViewerElementName = "ScrollViewer";

    static C1ListViewer()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(C1ListViewer), new FrameworkPropertyMetadata(typeof(C1ListViewer)));
    }

    /// <summary>
    /// Creates a new instance of the <see cref="C1ListViewer"/> class.
    /// </summary>
    public C1ListViewer()
    {
      InitializeAnimation();
    }

    private void DisposePanel()
    {
      if(_itemsHost != null)
      { 
        // The cached host is dropped so the Panel getter resolves and initializes the host from
        // the new template.
        _itemsHost = null;
      }
    }

    /// <summary>
    /// Called when the ApplyTemplate method is called.
    /// </summary>
    public override void OnApplyTemplate()
    {
      DisposePanel();
      string str = string.Empty;
    
      base.OnApplyTemplate();

      // Reset to false if a required template part is missing.
      _isLoaded = true;

      // Get the scroll viewer
      _elementScrollViewer = GetTemplatePart<System.Windows.Controls.ScrollViewer>(ScrollViewerElementName, true, ref str);
      if(_elementScrollViewer != null)
      {
        InitializeScrollViewerPart();
      }

      // A missing part is fine without a template; with a template it throws, except in the
      // designer.
      if(!string.IsNullOrEmpty(str))
      {
        _isLoaded = false;
      
        // it is OK to have no visual by default, so bail out
        if(Template == null)
        {
          return;
        }
        else
        {
          // if we have a ControlTemplate set, it should contain the necessary visuals
          if(!PlatformIndependent.IsInDesignMode(this))
          {
            throw new System.InvalidOperationException(
              string.Format(CultureInfo.InvariantCulture,
                    "Template cannot be applied to C1ListViewer.\nDetails: {0}",
                    str));
          }
        }
      }
    }
	
	    #region Template routines

    private TElementType GetTemplatePart<TElementType>(string name, bool isRequired, ref string errorString) where TElementType : class
    {
      var e = GetTemplateChild(name);
      // Records a message in errorString when a required part is missing or of the wrong type.
      ApplyTemplateHelper.VerifyTemplateChild(typeof(TElementType), "template part", name, e, isRequired, ref errorString);
      return e as TElementType;
    }

    private static T GetTemplateResource<T>(FrameworkElement control, string name, bool isRequired, ref string errorString) where T : class
    {
      object resource = control.Resources[name];
      ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", name, resource, isRequired, ref errorString);
      return resource as T;
    }

    private static Storyboard GetTemplateStoryboard(FrameworkElement control, string name, bool isRequired, ref string errorString)
    {
      return GetTemplateResource<Storyboard>(control, name, isRequired, ref errorString);
    }

    #endregion

  }
}
