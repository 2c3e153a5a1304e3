using System;

using GrapeCity.Common.Resources;


#region class(T0) LicenseDialogBase
/// <summary>
/// Shows the license notice for a license check. The host class decides how (window or message
/// box); this base gives it the caption, level and text for a status.
/// </summary>
internal abstract class LicenseDialogBase<T0> where T0 : LicensedProduct, new()
{
	/// <summary>
	/// Shows the notice for <paramref name="license"/> unless it is marked to skip the dialog;
	/// after that it is marked, so one license shows its notice once.
	/// </summary>
	public void Show(ILicense<T0> license, object owner)
	{
		if (license.SkipDialog)
			return;
		license.SkipDialog = true;
		ShowLicenseDialog(license.Product, license.Status, license, owner);
	}

	protected abstract void ShowLicenseDialog(T0 product, LicenseStatus licenseCheckDetail, ILicense<T0> license, object owner);

	/// <summary>
	/// Caption, level and text (header and body) of the notice for a status.
	/// </summary>
	protected Tuple<string, NotificationLevel, string> GetDisplayResult(T0 product, LicenseStatus licenseCheckDetail, ILicense<T0> license)
	{
		var days = license.GetRemainingDays();
		HelpLinkKind link;
		var header = LicenseResource.GetHeaderText(product, license.IsLicensed, licenseCheckDetail, days);
		var body = LicenseResource.GetBodyText(product, license.IsLicensed, licenseCheckDetail, days, out link);
		return Tuple.Create(LicenseResource.GetDialogTitle(), LicenseResource.GetNotificationLevel(licenseCheckDetail), header + Environment.NewLine + Environment.NewLine + body);
	}

	/// <summary>
	/// Stands in for the vendor's activation tool, which does not ship with this program: it
	/// activates nothing and says that no license is available.
	/// </summary>
	internal static void ActivateUsingGraphicUserInterface()
	{
		System.Windows.MessageBox.Show(LicenseResource.ResourceManager.GetString("Exception_NoLicense", LicenseResource.Culture),
			LicenseResource.GetDialogTitle(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
	}
}
#endregion
