using System;

namespace Belnedex.LicenseObjects {
    /// <summary>
    /// One product block of a hardware key: product ID, version and, when DateExist, the licence
    /// period.
    /// </summary>
    public class HardwareKeyInfo {
        public int ProductID;
        public int VersionMajor;
        public int VersionMinor;
        public bool DateExist;
        public DateTime StartDate;
        public DateTime EndDate;
    }
}
