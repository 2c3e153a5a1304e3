/*
 * A user control whose OK button raises the Close event for its owner to handle.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GrapeCity.Common
{
	#region InfoPanel
	internal partial class LicenseInfoPanel : UserControl
	{
		public LicenseInfoPanel()
		{
			// SkipToThemeNow stops property and resource inheritance from the host, so host styles
			// do not restyle the panel.
			InheritanceBehavior = System.Windows.InheritanceBehavior.SkipToThemeNow;
			InitializeComponent();
		}

		public event EventHandler Close;

		private void okButton_Click(object sender, RoutedEventArgs e)
		{
			if (Close != null)
				Close(this, EventArgs.Empty);
		}
	}
	#endregion
}
