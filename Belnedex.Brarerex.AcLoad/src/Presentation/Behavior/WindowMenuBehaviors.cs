/*
 * Attached properties that let XAML hide a window's icon and its minimize, maximize and
 * system-menu buttons. The Win32 styles can only be changed once the window has a native handle.
 * So each property-changed callback does not touch the window directly; it subscribes a handler to
 * Window.SourceInitialized that calls into user32. The setters must therefore run before the
 * window's handle is created, or the subscribed handler never runs. Minimize, maximize and control
 * box share one callback, and GetWindowStyle uses the changed property's name to pick which style
 * bit to set or clear.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Belnedex.Brarerex.AcLoad.Presentation.Behavior
{
	public class WindowMenuBehaviors
	{
		[DllImport("user32", EntryPoint = "GetWindowLong")]
		private static extern uint GetWindowLong(IntPtr hWnd, int index);

		[DllImport("user32", EntryPoint = "SetWindowLong")]
		private static extern uint SetWindowLong(IntPtr hWnd, int index, WindowStyleFlags dwLong);

		[DllImport("user32", EntryPoint = "SetWindowLong")]
		private static extern uint SetWindowLong(IntPtr hWnd, int index, WindowEXStyleFlags dwLong);

		[DllImport("user32", EntryPoint = "SendMessage")]
		private static extern bool SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32", EntryPoint = "SetWindowPos")]
		private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int width, int height, uint flags);

		/// <summary>
		/// GWL_STYLE and GWL_EXSTYLE select the style and extended-style words read and written
		/// below. The SWP_ flags combine into the 39 passed to SetWindowPos (1 + 2 + 4 + 32): keep
		/// size, position and Z order, but redraw the frame.
		/// </summary>
		private const int GWL_STYLE = -16;

		private const int GWL_EXSTYLE = -20;

		private const int SWP_NOSIZE = 1;

		private const int SWP_NOMOVE = 2;

		private const int SWP_NOZORDER = 4;

		private const int SWP_FRAMECHANGED = 32;

		private const uint WM_SETICON = 128u;

		/// <summary>
		/// All four properties default to true, and WPF calls the change callback only when the
		/// value actually changes. In XAML, therefore, only setting one of them to false triggers
		/// the window changes.
		/// </summary>
		public static readonly DependencyProperty ShowIconProperty = DependencyProperty.RegisterAttached("ShowIcon", typeof(bool), typeof(WindowMenuBehaviors), new UIPropertyMetadata((object)true, showIconSourceInitialized));

		public static readonly DependencyProperty MinimizeBoxProperty = DependencyProperty.RegisterAttached("MinimizeBox", typeof(bool), typeof(WindowMenuBehaviors), new UIPropertyMetadata((object)true, SourceInitialized));

		public static readonly DependencyProperty MaximizeBoxProperty = DependencyProperty.RegisterAttached("MaximizeBox", typeof(bool), typeof(WindowMenuBehaviors), new UIPropertyMetadata((object)true, SourceInitialized));

		public static readonly DependencyProperty ControlBoxProperty = DependencyProperty.RegisterAttached("ControlBox", typeof(bool), typeof(WindowMenuBehaviors), new UIPropertyMetadata((object)true, SourceInitialized));

		[AttachedPropertyBrowsableForType(typeof(WindowMenuBehaviors))]
		public static bool GetShowIcon(DependencyObject obj)
		{
			return (bool)obj.GetValue(ShowIconProperty);
		}

		[AttachedPropertyBrowsableForType(typeof(WindowMenuBehaviors))]
		public static void SetShowIcon(DependencyObject obj, bool value)
		{
			obj.SetValue(ShowIconProperty, value);
		}

		[AttachedPropertyBrowsableForType(typeof(WindowMenuBehaviors))]
		public static bool GetMinimizeBox(DependencyObject obj)
		{
			return (bool)obj.GetValue(MinimizeBoxProperty);
		}

		[AttachedPropertyBrowsableForType(typeof(WindowMenuBehaviors))]
		public static void SetMinimizeBox(DependencyObject obj, bool value)
		{
			obj.SetValue(MinimizeBoxProperty, value);
		}

		[AttachedPropertyBrowsableForType(typeof(WindowMenuBehaviors))]
		public static bool GetMaximizeBox(DependencyObject obj)
		{
			return (bool)obj.GetValue(MaximizeBoxProperty);
		}

		[AttachedPropertyBrowsableForType(typeof(WindowMenuBehaviors))]
		public static void SetMaximizeBox(DependencyObject obj, bool value)
		{
			obj.SetValue(MaximizeBoxProperty, value);
		}

		[AttachedPropertyBrowsableForType(typeof(WindowMenuBehaviors))]
		public static bool GetControlBox(DependencyObject obj)
		{
			return (bool)obj.GetValue(ControlBoxProperty);
		}

		[AttachedPropertyBrowsableForType(typeof(WindowMenuBehaviors))]
		public static void SetControlBox(DependencyObject obj, bool value)
		{
			obj.SetValue(ControlBoxProperty, value);
		}

		/// <summary>
		/// Does nothing when ShowIcon is true; otherwise it waits for the handle and strips the
		/// icon.
		/// </summary>
		private static void showIconSourceInitialized(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is Window window)
			{
				if ((bool)window.GetValue(ShowIconProperty))
				{
					return;
				}
				window.SourceInitialized += delegate(object obj, EventArgs args)
				{
					if (obj is Window window2)
					{
						IntPtr hWnd = new WindowInteropHelper(window2).Handle;
						// Adding the modal-frame extended style gives the window a frame without
						// the caption icon.
						WindowEXStyleFlags dwLong = (WindowEXStyleFlags)GetWindowLong(hWnd, -20);
						SetWindowLong(hWnd, -20, dwLong | WindowEXStyleFlags.WS_EX_DLGMODALFRAME);
						// WM_SETICON with wParam 0 and then 1 and a zero lParam clears the small
						// and the large icon.
						SendMessage(hWnd, 128u, (IntPtr)0, IntPtr.Zero);
						SendMessage(hWnd, 128u, (IntPtr)1, IntPtr.Zero);
						// Style changes do not show until the frame is recalculated, so the window
						// is repositioned with SWP_FRAMECHANGED while its size, position and Z
						// order stay as they are.
						SetWindowPos(hWnd, IntPtr.Zero, 0, 0, 0, 0, 39u);
					}
				};
			}
		}

		/// <summary>
		/// The args e are captured by the handler. Setting MinimizeBox and MaximizeBox therefore
		/// subscribes two handlers, each changing only its own bit when the handle is created.
		/// </summary>
		private static void SourceInitialized(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is Window window)
			{
				window.SourceInitialized += delegate(object obj, EventArgs args)
				{
					if (obj is Window window2)
					{
						IntPtr hWnd = new WindowInteropHelper(window2).Handle;
						WindowStyleFlags windowStyleFlags = (WindowStyleFlags)GetWindowLong(hWnd, -16);
						WindowStyleFlags windowStyle = GetWindowStyle(window2, windowStyleFlags, e);
						// The style word is written back only when the chosen bit actually
						// changed.
						if (windowStyleFlags != windowStyle)
						{
							SetWindowLong(hWnd, -16, windowStyle);
						}
					}
				};
			}
		}

		/// <summary>
		/// Takes the current style word and returns it with one bit set or cleared. Example: for
		/// MaximizeBox set to false, windowStyleFlags becomes WS_MAXIMIZEBOX and flag is false, so
		/// that bit is masked out and every other bit is kept. For any other property name, both
		/// stay WS_NONE and false, and the word comes back unchanged.
		/// </summary>
		private static WindowStyleFlags GetWindowStyle(DependencyObject obj, WindowStyleFlags windowStyle, DependencyPropertyChangedEventArgs e)
		{
			WindowStyleFlags windowStyleFlags = WindowStyleFlags.WS_NONE;
			bool flag = false;
			if (e.Property.Name == "MinimizeBox")
			{
				windowStyleFlags = WindowStyleFlags.WS_MINIMIZEBOX;
				flag = (bool)obj.GetValue(MinimizeBoxProperty);
			}
			else if (e.Property.Name == "MaximizeBox")
			{
				windowStyleFlags = WindowStyleFlags.WS_MAXIMIZEBOX;
				flag = (bool)obj.GetValue(MaximizeBoxProperty);
			}
			else if (e.Property.Name == "ControlBox")
			{
				windowStyleFlags = WindowStyleFlags.WS_SYSMENU;
				flag = (bool)obj.GetValue(ControlBoxProperty);
			}
			if (flag)
			{
				windowStyle |= windowStyleFlags;
			}
			else
			{
				// Inverting the flag gives a mask with every bit set except the one to remove.
				windowStyle &= (WindowStyleFlags)(uint)(~(int)windowStyleFlags);
			}
			return windowStyle;
		}
	}
}
