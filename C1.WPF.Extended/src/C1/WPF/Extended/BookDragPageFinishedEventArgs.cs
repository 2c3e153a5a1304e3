using System;
using System.Windows;

namespace C1.WPF.Extended
{
	/// <summary>
	/// Represents arguments to the event raised when dragging a page has finished.
	/// </summary>
	public class BookDragPageFinishedEventArgs : EventArgs
	{
		private int _targetPage;

		/// <summary>
		/// The constructor is internal, so these arguments are created only inside this assembly.
		/// TargetPage cannot change after construction.
		/// </summary>
		internal BookDragPageFinishedEventArgs(int targetPage)
		{ TargetPage = targetPage; }

		/// <summary>
		/// Gets target page index.
		/// </summary>
		public int TargetPage
		{
			get { return _targetPage; }
			private set { _targetPage = value; }
		}	
	}
}
