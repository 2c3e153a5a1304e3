using System;
using System.Windows;

// Binds to a property of an original object and reports its changes.
class DataProxy : FrameworkElement
{
	/// <summary>
	/// Any change of the bound value, including the first one when a binding is set, calls
	/// OnChanged.
	/// </summary>
	internal static readonly DependencyProperty DataProperty =
		DependencyProperty.Register("Data", typeof(object), typeof(DataProxy), new PropertyMetadata(null, OnDataChanged));
	internal object Data
	{
		get { return GetValue(DataProperty); }
		set { SetValue(DataProperty, value); }
	}

	private static void OnDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		DataProxy h = d as DataProxy;
		// InternalBind clears OnChanged before clearing the binding, so detaching does not call
		// back.
		if (h.OnChanged != null)
		{
			h.OnChanged(h.Data);
		}
	}

	internal Action<object> OnChanged;
}
