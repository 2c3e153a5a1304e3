using System;
using System.Windows;

namespace C1.WPF.Chart.Interaction
{
	/// <summary>
	/// Provides data for a change of the axis position.
	/// </summary>
	public class PositionChangedArgs : EventArgs
	{
		private Point _pt;

		/// <summary>
		/// Initializes a new instance of the <see cref="PositionChangedArgs"/> class.
		/// </summary>
		/// <param name="pt">New axis position.</param>
		public PositionChangedArgs(Point pt)
		{
			// Stores the position as given. The Position property returns it unchanged.
			_pt = pt;
		}

		/// <summary>
		/// Gets the new axis position.
		/// </summary>
		public Point Position { get { return _pt; } }
	}
}
