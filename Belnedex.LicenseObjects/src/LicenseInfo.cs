/*
 * Holds a license record as fixed-width text fields, each preset to spaces, so the fields together
 * span 40 characters plus License.ProductSerialNumCharCount.
 */
using System;

namespace Belnedex.LicenseObjects {
    public class LicenseInfo {
        public string DumyCode = new String(' ', 1);
        public string CRCCode = new String(' ', 4);
        public string ProductID = new String(' ', 3);
        public string LicenseSerialNum = new String(' ', License.ProductSerialNumCharCount);
        public string DiskSerialNum = new String(' ', 5);
        public string FixedID = new String(' ', 5);
        /// <summary>
        /// StartDate and EndDate are six characters each and stay blank until assigned.
        /// </summary>
        public string StartDate = new String(' ', 6);
        public string EndDate = new String(' ', 6);
        public string OtherDiskSerialNum = new String(' ', 5);
        public string OtherFixedID = new String(' ', 5);
    }
}
