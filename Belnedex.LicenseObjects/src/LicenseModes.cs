/*
 * Two licensing modes: hardware key only or software only.
 */
namespace Belnedex.LicenseObjects {
    public enum LicenseModes {
        HardOnly,
        SoftOnly
    }
}
