/*
 * Three states of a hardware key check: not checked, found, not found.
 */
namespace Belnedex.LicenseObjects {
    public enum HardwareKeyFirstContainsStatus {
        NotChecked,
        Found,
        NotFound
    }
}
