/*
 * Holds a license check's outcome; statuses start as NonInstallID and NonLicenseID, dates as
 * DateTime.MinValue, and flags as false.
 */
using System;

namespace Belnedex.LicenseObjects {
    public class LicenseState {
        public InstallStatus InstallStatus = InstallStatus.NonInstallID;
        public LicenseStatus Status = LicenseStatus.NonLicenseID;
        public DateTime StartDate;
        public DateTime EndDate;
        public bool LimitNothing;
        public bool FreePass;
    }
}
