using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace C1.WPF
{
    /// <summary>
    /// Utility class used to position a Popup control depending on size on screen.
    /// </summary>
    public static class PopupUtil
    {
        /// <summary>
        /// Method that positions a popup anchored with popupAnchor to element anchored with elementAnchor.
        /// </summary>
        /// <param name="popup">Popup control to be positioned.</param>
        /// <param name="popupAnchor">Point of popup to compare with element.</param>
        /// <param name="element">Element the popup must be positioned to.</param>
        /// <param name="elementAnchor">Point of element to compare with popup.</param>
        public static void Position(Popup popup, Anchor popupAnchor, FrameworkElement element, Anchor elementAnchor)
        {
            // The overload used here starts from the element's root-relative origin and applies no
            // overlap.
            Point position = TestPosition(popup, popupAnchor, element, elementAnchor);
            Position(popup, position);
        }

        /// <summary>
        /// Method that positions a popup to x, y.
        /// </summary>
        /// <param name="popup">Popup control to be positioned.</param>
        /// <param name="point">Point of target where the popup must be placed.</param>
        public static void Position(Popup popup, Point point)
        {
            // A NaN coordinate leaves that offset unchanged, so a caller can move the popup along
            // one axis only.
            popup.HorizontalOffset = !double.IsNaN(point.X) ? point.X : popup.HorizontalOffset;
            popup.VerticalOffset = !double.IsNaN(point.Y) ? point.Y : popup.VerticalOffset;
        }

        /// <summary>
        /// Method that returns a point used to anchor one element to another.
        /// </summary>
        /// <param name="positionElement">FrameworkElement of popup that positions elementAnchor.</param>
        /// <param name="positionAnchor">Point of popup to compare with element.</param>
        /// <param name="element">Element the popup must be positioned to.</param>
        /// <param name="elementAnchor">Point of element to compare with popup.</param>
        /// <param name="elementOffset">Offset of element with reference to screen.</param>
        /// <param name="overlapHorizontal">Horizontal offset of the popup.</param>
        /// <param name="overlapVertical">Vertical offset of the popup.</param>
        /// <param name="flowDir">/// FlowDirection of element. Used to match this when <see cref="SystemParameters.MenuDropAlignment"/> is true./// </param>
        /// <returns></returns>
        public static Point TestPosition(FrameworkElement positionElement, Anchor positionAnchor, FrameworkElement element, Anchor elementAnchor, Point elementOffset, double overlapHorizontal, double overlapVertical, FlowDirection flowDir)
        {
            Point point;
            try
            {
                AdjustAnchorOffset(element.ActualSize(), ref elementOffset, elementAnchor, overlapHorizontal, overlapVertical, flowDir);

                Point containerOffset = new Point();

                // With no popup child, the popup's own anchor offset stays (0, 0), so its top-left
                // corner is placed on the element's anchor point.
                if (positionElement != null)
                    AdjustAnchorOffset(positionElement.ActualSize(), ref containerOffset, positionAnchor, overlapHorizontal, overlapVertical, flowDir);

                // Subtracting the popup's anchor offset puts the chosen popup corner on the chosen
                // element corner. Example: element corner at (100, 40) and a BottomRight popup of
                // 80x30 gives (20, 10).
                Point newPosition = new Point(elementOffset.X - containerOffset.X, elementOffset.Y - containerOffset.Y);

                // account for SystemMenuDropAlignment

                if (SystemParameters.MenuDropAlignment)
                {
                    // element is right-aligned with coordinates
                    if (elementAnchor == Anchor.BottomLeft || elementAnchor == Anchor.TopLeft)
                        newPosition.X += element.ActualSize().Width;

                    //menu is left-aligned with coordinates
                    else if (elementAnchor == Anchor.BottomRight || elementAnchor == Anchor.TopRight)
                        newPosition.X = elementOffset.X + elementOffset.X - newPosition.X - element.ActualSize().Width;
                }

                // The element's own root-relative origin is subtracted here and then added back by
                // the next transform, so the result is expressed in the same space GetPosition
                // produces.
                Point popupCompensation = GetPosition(element, new Point());
                Point elementCal = new Point(newPosition.X - popupCompensation.X, newPosition.Y - popupCompensation.Y);

                // Transforming through the element keeps any render or layout transform between
                // the element and the root visual in the result.
                point = GetPosition(element, elementCal);
            }
            catch (Exception)
            {
                // Any failure while measuring or transforming yields (0, 0) instead of throwing to
                // the caller.
                point = new Point();
            }
            return point;
        }

        /// <summary>Returns position of an element to the screen.</summary>
        /// <param name="element">Element used to calculate position against the screen.</param>
        /// <param name="point">Point from where position will be calculated.</param>
        /// <returns>Position of the element in the screen.</returns>
        public static Point GetPosition(UIElement element, Point point)
        {
            return element.C1TransformToVisual(element.C1GetRootVisual()).Transform(point);
        }

        /// <summary>
        /// Method that returns a point used to anchor one element to another.
        /// </summary>
        /// <param name="positionElement">FrameworkElement of popup that positions elementAnchor.</param>
        /// <param name="positionAnchor">Point of popup to compare with element.</param>
        /// <param name="element">Element the popup must be positioned to.</param>
        /// <param name="elementAnchor">Point of element to compare with popup.</param>
        /// <param name="elementOffset">Offset of element with reference to screen.</param>
        /// <param name="overlapHorizontal">Horizontal offset of the popup.</param>
        /// <param name="overlapVertical">Vertical offset of the popup.</param>
        /// <returns></returns>
        public static Point TestPosition(FrameworkElement positionElement, Anchor positionAnchor, FrameworkElement element, Anchor elementAnchor, Point elementOffset, double overlapHorizontal, double overlapVertical)
        {
            // Without a flow direction, Center anchors shift rightwards as in left-to-right
            // layout.
            return TestPosition(positionElement, positionAnchor, element, elementAnchor, elementOffset, overlapHorizontal, overlapVertical, FlowDirection.LeftToRight);
        }

        /// <summary>
        /// Method that returns a point used to anchor one element to another.
        /// </summary>
        /// <param name="popup">Popup control to be positioned.</param>
        /// <param name="popupAnchor">Point of popup to compare with element.</param>
        /// <param name="element">Element the popup must be positioned to.</param>
        /// <param name="elementAnchor">Point of element to compare with popup.</param>
        /// <param name="overlapHorizontal">Horizontal offset of the popup.</param>
        /// <param name="overlapVertical">Vertical offset of the popup.</param>
        /// <returns>point to anchor two elements.</returns>
        public static Point TestPosition(Popup popup, Anchor popupAnchor, FrameworkElement element, Anchor elementAnchor, double overlapHorizontal, double overlapVertical)
        {
            // If the popup's child is not a FrameworkElement, a null position element is passed
            // and the popup is placed by its top-left corner.
            return TestPosition(popup.Child as FrameworkElement, popupAnchor, element, elementAnchor, overlapHorizontal, overlapVertical);
        }

        /// <summary>
        /// Method that returns a point used to anchor one element to another.
        /// </summary>
        /// <param name="popup">Popup control to be positioned.</param>
        /// <param name="popupAnchor">Point of popup to compare with element.</param>
        /// <param name="element">Element the popup must be positioned to.</param>
        /// <param name="elementAnchor">Point of element to compare with popup.</param>
        /// <returns>point to anchor two elements.</returns>
        public static Point TestPosition(Popup popup, Anchor popupAnchor, FrameworkElement element, Anchor elementAnchor)
        {
            // No overlap: the two anchor points meet exactly.
            return TestPosition(popup, popupAnchor, element, elementAnchor, 0, 0);
        }

        /// <summary>
        /// Method that returns a point used to anchor one element to another.
        /// </summary>
        /// <param name="positionElement">FrameworkElement of popup that positions elementAnchor.</param>
        /// <param name="positionAnchor">Point of popup to compare with element.</param>
        /// <param name="element">Element the popup must be positioned to.</param>
        /// <param name="elementAnchor">Point of element to compare with popup.</param>
        /// <param name="overlapHorizontal">Horizontal offset of the popup.</param>
        /// <param name="overlapVertical">Vertical offset of the popup.</param>
        /// <returns>point to anchor two elements.</returns>
        public static Point TestPosition(FrameworkElement positionElement, Anchor positionAnchor, FrameworkElement element, Anchor elementAnchor, double overlapHorizontal, double overlapVertical)
        {
            Point point;
            try
            {
                // The element's origin in root coordinates is the base that the anchor offsets are
                // added to.
                Point elementOffset = element.C1TransformToVisual(element.C1GetRootVisual()).Transform(new Point());
                point = TestPosition(positionElement, positionAnchor, element, elementAnchor, elementOffset, overlapHorizontal, overlapVertical);
            }
            catch (Exception)
            {
                // A failed transform, such as one for an element outside the visual tree, also
                // gives (0, 0).
                point = new Point();
            }
            return point;
        }

        /// <summary>
        /// Method used to adjust value of anchor in case offset parameters are specified.
        /// </summary>
        /// <param name="elementSize">Size of element element used to get offset provided by anchor.</param>
        /// <param name="point">Point to be adjusted.</param>
        /// <param name="anchor">Type of anchor used to position the element.</param>
        /// <param name="overlapHorizontal">Horizontal offset of anchor.</param>
        /// <param name="overlapVertical">Vertical offset of anchor.</param>
        /// <param name="flowDir">/// FlowDirection of element. Used to match this when <see cref="SystemParameters.MenuDropAlignment"/> is true./// </param>
        static void AdjustAnchorOffset(Size elementSize, ref Point point, Anchor anchor, double overlapHorizontal, double overlapVertical, FlowDirection flowDir)
        {
            // Right anchors move to the right edge less the overlap. Example: width 120 and
            // overlap 10 gives +110.
            if (anchor == Anchor.TopRight || anchor == Anchor.BottomRight)
                point.X += elementSize.Width - overlapHorizontal;

            // Bottom anchors move to the bottom edge less the vertical overlap. TopLeft adds
            // nothing on either axis.
            if (anchor == Anchor.BottomLeft || anchor == Anchor.BottomRight)
                point.Y += elementSize.Height - overlapVertical;

            // Center ignores overlap. For right-to-left flow the horizontal half-width is
            // subtracted, mirroring the left-to-right case.
            if (anchor == Anchor.Center)
            {
                var offset = elementSize.Width / 2.0;
                point.X = flowDir == FlowDirection.LeftToRight ? point.X + offset : point.X - (offset);
                point.Y += elementSize.Height / 2.0;
            }
        }
    }
}
