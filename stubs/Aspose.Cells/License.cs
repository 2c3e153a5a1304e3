// Stand-in for Aspose.Cells.License (the paid Aspose.Cells library is not served here).
// The program calls SetLicense once with "Aspose.Cells.lic" and swallows any error. This
// stand-in holds no licence: it always refuses, with the file's absence as the reason when the
// file is not there.
using System;
using System.IO;

namespace Aspose.Cells
{
    public class License
    {
        public void SetLicense(string licenseName)
        {
            if (!File.Exists(licenseName))
            {
                throw new FileNotFoundException("The licence file was not found.", licenseName);
            }
            throw new InvalidOperationException("This stand-in for Aspose.Cells accepts no licence.");
        }
    }
}
