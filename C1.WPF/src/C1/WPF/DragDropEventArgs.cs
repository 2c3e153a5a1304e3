/*
 * Carries the drag state to listeners of the manager's events and back again. The manager reads
 * Effect and ScrollViewer after each event, so a listener can cancel a drag by setting Effect to
 * None or pick the viewer to auto-scroll. Source and target can only be set inside this assembly,
 * and GetPosition measures from the original routed event args.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF
{
	public class DragDropEventArgs : EventArgs
	{
		private RoutedEventArgs originalArgs;

		private UIElement dragSource;

		private UIElement dropTarget;

		private DragDropEffect effect;

		private ScrollViewer scrollViewer;

		public UIElement DragSource
		{
			get
			{
				return dragSource;
			}
			internal set
			{
				dragSource = value;
			}
		}

		public UIElement DropTarget
		{
			get
			{
				return dropTarget;
			}
			internal set
			{
				dropTarget = value;
			}
		}

		public DragDropEffect Effect
		{
			get
			{
				return effect;
			}
			set
			{
				effect = value;
			}
		}

		public ScrollViewer ScrollViewer
		{
			get
			{
				return scrollViewer;
			}
			set
			{
				scrollViewer = value;
			}
		}

		public DragDropEventArgs(RoutedEventArgs e, UIElement source, UIElement target, DragDropEffect effect, ScrollViewer scrollViewer)
		{
			DragSource = source;
			DropTarget = target;
			Effect = effect;
			ScrollViewer = scrollViewer;
			originalArgs = e;
		}

		public Point GetPosition(UIElement relativeTo)
		{
			return C1InputEventArgs.GetPosition(originalArgs, relativeTo);
		}
	}
}
