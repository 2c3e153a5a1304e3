using System;
using System.Diagnostics;
using Xunit;

namespace Brarerex.Tests.LicenseTools
{
    internal static class WinFormsProgram
    {
        // Runs a WinForms exe and returns its exit code and standard output. Under Mono it runs as
        // the README says, `xvfb-run -a mono exe`, since Mono's WinForms needs a display even for
        // a form that is never shown.
        internal static int Run(string exePath, string arguments, out string output)
        {
            bool mono = Type.GetType("Mono.Runtime") != null;
            var info = mono
                ? new ProcessStartInfo("xvfb-run", "-a mono \"" + exePath + "\" " + arguments)
                : new ProcessStartInfo(exePath, arguments);
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.RedirectStandardOutput = true;
            using (var process = Process.Start(info))
            {
                output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(120000), exePath + " did not end");
                return process.ExitCode;
            }
        }
    }
}
