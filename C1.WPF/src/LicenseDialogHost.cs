/*
 * Decides how a license notice is shown for product type T0. Outside a browser host it builds a
 * WpfLicenseDialog. Inside one it falls back to a standard message box built from
 * GetDisplayResult. Subclasses supply ShouldShowAboutBox and ShowAboutBox, which decide whether
 * the dialog offers an about button.
 */
using System;
using System.Reflection;

using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;

using GrapeCity.Common;

internal abstract class LicenseDialogHost<T0> : LicenseDialogBase<T0> where T0 : LicensedProduct, new()
{
	protected override void ShowLicenseDialog(T0 product, LicenseStatus licenseCheckDetail, ILicense<T0> license, object owner)
	{
		if (!BrowserInteropHelper.IsBrowserHosted)
		{
			WpfLicenseDialog<T0> licenseDialog;
			// The about callback is passed only when the subclass allows it; otherwise the dialog
			// hides its about button.
			if (ShouldShowAboutBox())
			{
				licenseDialog = new WpfLicenseDialog<T0>(product, license, ShowAboutBox);
			}
			else
			{
				licenseDialog = new WpfLicenseDialog<T0>(product, license, null);
			}

			// A licensed product, or an entry assembly matched by IsLC, shows the dialog modally
			// at once. Otherwise ShowDialog is queued at Render priority on the current
			// dispatcher.
			if (license.IsLicensed || IsLC())
			{
				licenseDialog.ShowDialog();
			}
			else
			{
				// Display license after Form.Show.
				Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => licenseDialog.ShowDialog()), DispatcherPriority.Render);
			}
		}
		else
		{
			MessageBox(product, licenseCheckDetail, license);

		}

	}

	protected abstract void ShowAboutBox();
	protected abstract bool ShouldShowAboutBox();

	/// <summary>
	/// Returns true only when the entry assembly's full name starts with "lc" and ends with the
	/// given public key token, both compared case-insensitively. A null entry assembly gives false.
	/// </summary>
	private static bool IsLC()
	{
		var entryAssembly = Assembly.GetEntryAssembly();
		if (entryAssembly != null)
		{
			var name = entryAssembly.FullName;
			if (name != null && name.StartsWith("lc", StringComparison.OrdinalIgnoreCase)
				&& name.EndsWith("PublicKeyToken=b03f5f7f11d50a3a", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
		}
		return false;
	}

	private void MessageBox(T0 product, LicenseStatus licenseCheckDetail, ILicense<T0> license)
	{
		// The result tuple supplies the caption (Item1), severity (Item2) and message text
		// (Item3). MessageBox.Show takes the text before the caption.
		var result = GetDisplayResult(product, licenseCheckDetail, license);
		MessageBoxImage icon;
		switch (result.Item2)
		{
			case NotificationLevel.Info:
				icon = MessageBoxImage.Asterisk;
				break;
			case NotificationLevel.Warning:
				icon = MessageBoxImage.Exclamation;
				break;
			case NotificationLevel.Error:
				icon = MessageBoxImage.Hand;
				break;
			default:
				icon = MessageBoxImage.Asterisk;
				break;
		}

		System.Windows.MessageBox.Show(result.Item3, result.Item1, MessageBoxButton.OK, icon);
	}
}
