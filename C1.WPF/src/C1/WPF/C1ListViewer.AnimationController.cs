using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace C1.WPF
{
  /// <summary>
  /// Represents a control capable of displaying large sets of items as a grid with zoom support.
  /// </summary>
  public partial class C1ListViewer
  {
    /// <summary>
    /// Zoom the control into the screen point with animation.
    /// </summary>
    /// <param name="startPoint">The initialized location of the middle point.</param>
    /// <param name="endPoint">The target location of the middle point.</param>
    /// <param name="targetZoom">The desired zoom ratio.</param>
    /// <param name="completed">A callback method when the animation is completed.</param>
    private void ZoomAnimation(Point? startPoint = null, Point? endPoint = null, double? targetZoom = null, Action completed = null)
    {
      // A null start point becomes (0,0), the top-left of the viewport.
      _animationStartPosition = startPoint.GetValueOrDefault();
      _panelPoint = GetAbsoluteCoordinates(_animationStartPosition);
      // Start and end zooms are clamped to the same limits so the interpolation stays inside them.
      _animationToZoom = Math.Max(ActualMinZoom, Math.Min(ActualMaxZoom, ActualZoom));
      IsZooming = true;
      // Replaces any earlier pending callback; a restarted animation calls only the newest one.
      _endCallback = completed;
      // With no end point the centre stays put and only the zoom animates.
      _animationEndPosition = endPoint ?? _panelPoint;
      _animationEndZoom = Math.Max(ActualMinZoom, Math.Min(ActualMaxZoom, targetZoom ?? ActualZoom));
      // Begin restarts the storyboard, so a call during a running animation continues from the
      // current zoom.
      _animationStoryboard.Begin();
    }

  }
}
