/*
 * Holds one OS drive serial number string, null until assigned.
 */
namespace Belnedex.LicenseObjects {
    public class InstallInfoBaseType {
        public string OSDriveSerialNumber;
    }
}
