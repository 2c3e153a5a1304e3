/*
 * Holds an install record as fixed-width text fields, each preset to spaces so that an unset field
 * still keeps its width.
 */
using System;

namespace Belnedex.LicenseObjects {
    public class InstallInfo {
        public string DumyCode = new String(' ', 7);
        public string CRCCode = new String(' ', 4);
        public string ProductID = new String(' ', 3);
        public string LicenseSerialNum = new String(' ', License.ProductSerialNumCharCount);
        public string DiskSerialNum = new String(' ', 5);
        public string FixedID = new String(' ', 5);
    }
}
