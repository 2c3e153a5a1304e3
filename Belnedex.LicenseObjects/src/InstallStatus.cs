/*
 * Outcomes of an install check: no install ID, success, no user access.
 */
namespace Belnedex.LicenseObjects {
    public enum InstallStatus {
        NonInstallID,
        Success,
        NonAccessUser
    }
}
