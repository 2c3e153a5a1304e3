using System;
using System.Windows;

namespace C1.WPF
{
    /// <summary>
    /// Args of C1Popup.PositionChanged event.
    /// </summary>
    public class PositionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor of PositionChangedEventArgs class.
        /// </summary>
        /// <param name="previousPosition">Previous position of the popup.</param>
        public PositionChangedEventArgs(Point previousPosition)
        {
            // The point is stored as given, so handlers read exactly the position the popup had
            // before the move.
            PreviousPosition = previousPosition;
        }
        /// <summary>
        /// Property storing the previous position of the popup.
        /// </summary>
        public Point PreviousPosition { get; private set; }
    }
}
