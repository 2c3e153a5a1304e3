/*
 * Holds shared settings: the Jet OLE DB provider name, a Shift_JIS encoding and a base file
 * extension string.
 */
using System;
using System.Text;

namespace Belnedex.Brarerex.Convert.Common
{
    public static class Constant
    {
        public static string MdbProvider = "Microsoft.Jet.OLEDB.4.0";
        public static Encoding SjisEnc = Encoding.GetEncoding("Shift_JIS");
        public static string BaseFileExtention = "isalm";

    }
}
