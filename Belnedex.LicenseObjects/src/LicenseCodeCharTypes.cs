/*
 * Two character sets used for licence codes: numeric and ID characters.
 */
namespace Belnedex.LicenseObjects {
    public enum LicenseCodeCharTypes {
        NumChars,
        IDChars
    }
}
