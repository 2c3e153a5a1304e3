/*
 * Result of a licence check: success, or one of seven distinct failure or term states.
 */
namespace Belnedex.LicenseObjects {
    public enum LicenseStatus {
        Success,
        NonLicenseID,
        InvalidInstallID,
        InvalidLicense,
        InvalidBefore,
        InvalidExpires,
        InvalidSystemDateTime,
        TermLicense
    }
}
