/*
 * Command-line entry point that runs one conversion, chosen by a numeric mode, on two paths: mode
 * 1 builds a database from a binary file, and modes 2 and 3 call ConvertMDB.RenameMDB and
 * ConvertMDB.GetJSON.
 */
using Belnedex.Brarerex.Convert.Convert;
using Belnedex.Brarerex.Convert.Common;
using System;
using System.Windows.Forms;

namespace Belnedex.Brarerex.Convert
{
    static class Program
    {
        /// <summary>
        /// **************************************************************************************
        /// The entry point of the application.
        /// **************************************************************************************
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // With fewer than three arguments no conversion runs.
            if (args.Length >= 3)
            {
                // A non-numeric mode throws here, before the try block, so its message is not
                // written out.
                var convertType = System.Convert.ToInt32(args[0]);
                var paramAPath = args[1];
                var paramBPath = args[2];

                // An optional non-empty fourth argument sets Constant.BaseFileExtention before the
                // conversion runs.
                if (args.Length >= 4 && !string.IsNullOrEmpty(args[3]))
                {
                    Constant.BaseFileExtention = args[3];
                }

                try
                {
                    // Any mode other than 1, 2 or 3 does nothing.
                    switch (convertType)
                    {
                        case 1:
                            ConvertBinary.ToMDB(paramAPath, paramBPath);
                            break;
                        case 2:
                            ConvertMDB.RenameMDB(paramAPath, paramBPath);
                            break;
                        case 3:
                            ConvertMDB.GetJSON(paramAPath, paramBPath);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // The message is written to standard output without a newline and the
                    // exception is rethrown, so the process still ends with the error.
                    Console.Out.Write(ex.Message);
                    throw;
                }
            }
            Application.Exit();
        }
    }
}
