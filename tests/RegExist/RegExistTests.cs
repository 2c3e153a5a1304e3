/*
 * Runs RegExist.exe from the test output folder and reads its answer from the exit code: 1 for a
 * value written under the HKCU test key, 0 for a name never written. The test key tree is deleted
 * in finally, so it goes even when an assertion fails.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;
using Xunit;

namespace Brarerex.Tests.RegExist
{
    public class RegExistTests
    {
        internal static int RunProgram(string exePath, string arguments)
        {
            // Under Mono the exe is started through the mono runtime, as the README says.
            bool mono = Type.GetType("Mono.Runtime") != null;
            var info = new ProcessStartInfo(mono ? "mono" : exePath, mono ? "\"" + exePath + "\" " + arguments : arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
            };
            using (var process = Process.Start(info))
            {
                // The WaitForExit result is not checked; reading ExitCode of a process that is
                // still running throws InvalidOperationException.
                process.WaitForExit(60000);
                return process.ExitCode;
            }
        }

        [Fact]
        public void ExitCodeTellsWhetherTheRegistryValueExists()
        {
            string exe = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RegExist.exe");
            const string subKey = @"Software\BrarerexTests\RegExist";
            using (var key = Registry.CurrentUser.CreateSubKey(subKey))
            {
                // The data is empty; only the value's presence is asked about.
                key.SetValue("Present", "");
            }
            try
            {
                Assert.Equal(1, RunProgram(exe, "\"HKCU\\" + subKey + "\" Present"));
                Assert.Equal(0, RunProgram(exe, "\"HKCU\\" + subKey + "\" Absent"));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\BrarerexTests");
            }
        }
    }
}
