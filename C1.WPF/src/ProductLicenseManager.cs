/*
 * Defines the license status, severity and help-link enums and the ILicense contract that the
 * license dialog and resource lookups read.
 */
using System;
using System.Reflection;

using GrapeCity.Common.Resources;


#region enum LicenseValidity
internal enum LicenseValidity
{
	Valid = 0,
	Invalid = 1,
	Expired = 2,
}
#endregion


#region enum LicenseStatus
/// <summary>
/// NotExist and Valid are handled alike in the dialog code: both hide the web link and the extra
/// body detail lines.
/// </summary>
internal enum LicenseStatus
{
	NotExist = 0,
	Valid = 1,
	ProductActivated = 2,
	ProductExpired = 3,
	TrialNotExpired = 4,
	TrialExpired = 5,
}
#endregion


#region enum NotificationLevel
internal enum NotificationLevel
{
	Info = 0,
	Warning = 1,
	Error = 2,
}
#endregion


#region enum HelpLinkKind
internal enum HelpLinkKind
{
	None = 0,
	Faq = 1,
	Activation = 2,
	Shop = 3,
}
#endregion


#region interface(T0) ILicense
/// <summary>
/// Covariant in T0, so an ILicense of a derived product type can be used where one of its base type
/// is expected.
/// </summary>
internal interface ILicense<out T0> where T0 : LicensedProduct, new()
{
	T0 Product { get; }
	LicenseStatus Status { get; }
	string ProductCode { get; }
	bool IsTrial { get; }
	string AssemblyName { get; }
	string AssemblyFileVersion { get; }
	string ActivationCode { get; }
	string ProductKey { get; }
	string BuildMachine { get; }
	bool IsLicensed { get; }
	bool SkipDialog { get; set; }

	bool IsValid { get; }

	DateTime BaseDate { get; }
	int GetRemainingDays();

	void GetStatus(out LicenseStatus status, out string message);
}
#endregion
