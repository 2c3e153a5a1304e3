// Left out of the build (see C1.WPF's project and the README): the four MakeRelative overloads of
// Extensions need RelativePopupPlacer, which no file holds, and nothing calls them.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace C1.WPF
{
    public static partial class Extensions
    {
        /// <summary>
        /// Hands the popup, the element and the getLocations callback to a new RelativePopupPlacer;
        /// the object is not stored, so any effect comes from what its constructor does with them.
        /// </summary>
        public static void MakeRelative(this Popup popup, FrameworkElement relativeElement, Func<List<AnchorMatching>> getLocations)
        {
            new RelativePopupPlacer(relativeElement, getLocations, popup);
        }

        /// <summary>
        /// Adds the getPosition and getReferencePosition callbacks, passed after getLocations and
        /// before the popup.
        /// </summary>
        public static void MakeRelative(this Popup popup, FrameworkElement relativeElement, Func<List<AnchorMatching>> getLocations, Func<Point> getPosition, Func<Point> getReferencePosition)
        {
            new RelativePopupPlacer(relativeElement, getLocations, getPosition, getReferencePosition, popup);
        }

        /// <summary>
        /// Internal overload of the first form that also passes ignoreFlowDirection as the last
        /// argument.
        /// </summary>
        internal static void MakeRelative(this Popup popup, FrameworkElement relativeElement, Func<List<AnchorMatching>> getLocations, bool ignoreFlowDirection)
        {
            new RelativePopupPlacer(relativeElement, getLocations, popup, ignoreFlowDirection);
        }

        /// <summary>
        /// Internal overload that combines both position callbacks with ignoreFlowDirection.
        /// </summary>
        internal static void MakeRelative(this Popup popup, FrameworkElement relativeElement, Func<List<AnchorMatching>> getLocations, Func<Point> getPosition, Func<Point> getReferencePosition, bool ignoreFlowDirection)
        {
            new RelativePopupPlacer(relativeElement, getLocations, getPosition, getReferencePosition, popup, ignoreFlowDirection);
        }
    }
}
