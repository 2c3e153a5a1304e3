/*
 * Character sets for license codes; ID leaves out both 0 and O, which All includes.
 */
namespace Belnedex.LicenseObjects {
    public static class LicenseCodeChars {
        public static readonly string Num = "0123456789";
        public static readonly string ID = "123456789ABCDEFGHIJKLMNPQRSTUVWXYZ";
        public static readonly string All = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    }
}
