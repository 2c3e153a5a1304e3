/*
 * Tests the licence utility's registry readers, and its silent unregister against a server that
 * refuses the connection. Values go under a test key in HKCU, and every test deletes that key in
 * finally. InstallTool copies the tool and its libraries into a fresh folder with a configuration
 * that points at the given server URL and registry key; the tool then runs as a separate process
 * through WinFormsProgram.Run.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Microsoft.Win32;
using Xunit;

namespace Brarerex.Tests.LicenseTools
{
    public class UtilitysTests
    {
        /// <summary>
        /// All test values go below this key, so one DeleteSubKeyTree removes them; false stops it
        /// throwing when the key is missing.
        /// </summary>
        private const string TestKey = @"Software\BrarerexLicenseToolsTests";

        // A localhost port where nothing listens: the licence server refuses the connection.
        private static int ClosedPort()
        {
            // Port 0 lets the system pick a free port. Once the listener stops, nothing listens
            // there, unless another process takes the port first.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // The tool and its libraries in a folder of their own, with a configuration that points at
        // the given server and at a licence key under HKCU.
        private static string InstallTool(string serverDir, string licenseKey)
        {
            string folder = Path.Combine(Path.GetTempPath(), "UtilitysTest" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // These files must be in the test output folder; File.Copy throws if one is missing.
            foreach (string name in new[] { "Utilitys.exe", "Belnedex.NetworkLicense.dll", "Belnedex.LicenseObjects.dll", "Belnedex.Utilities.dll", "SuperPro.dll" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), Path.Combine(folder, name));
            }
            // lsConfig is declared as an IgnoreSection, so the configuration system accepts the
            // custom element. serverDir and licenseKey are inserted as they are, so they must be
            // XML-safe text.
            File.WriteAllText(Path.Combine(folder, "Utilitys.exe.config"),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration>\n" +
                "  <configSections><section name=\"lsConfig\" type=\"System.Configuration.IgnoreSection, System.Configuration, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a\" /></configSections>\n" +
                "  <lsConfig>\n    <Install LicenseType=\"Online\" />\n" +
                "    <AppInfo LabelName=\"Test\" AppNumber=\"255\" AppVersion=\"7.0\" />\n" +
                "    <LicenseServer Dir=\"" + serverDir + "\" />\n" +
                "    <LicenseReg KeyName=\"" + licenseKey + "\" />\n" +
                "    <EditionCodeReg ValueName=\"Edition\" />\n  </lsConfig>\n</configuration>\n");
            return folder;
        }

        [Fact]
        public void LicenceValuesAreReadUnderAShortHiveName()
        {
            // The reader is given the short form HKCU\ here; the unregister test gives the long
            // form HKEY_CURRENT_USER\ in the configuration.
            string subKey = TestKey + @"\Short\License";
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(subKey))
            {
                key.SetValue("ProductKey", "CDXA-6B3M-YEFG-8HJK-L5W4-ABCD");
                key.SetValue("ProxyUse", 1);
            }
            try
            {
                Assert.Equal("CDXA-6B3M-YEFG-8HJK-L5W4-ABCD", new StringRegistryIO(@"HKCU\" + subKey, "ProductKey").Value);
                Assert.Equal(1, new IntRegistryIO(@"HKCU\" + subKey, "ProxyUse").Value);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(TestKey, false);
            }
        }

        [Fact]
        public void SilentUnregisterWithServerRefusingKeepsTheLicenceValues()
        {
            string subKey = TestKey + @"\Unregist\License";
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(subKey))
            {
                key.SetValue("LicenseType", "Online");
                key.SetValue("UserName", "User");
                key.SetValue("CompanyName", "Company");
                key.SetValue("ProductKey", "CDXA-6B3M-YEFG-8HJK-L5W4-ABCD");
                key.SetValue("InstallCode", "INSTALL1");
            }
            string folder = InstallTool("http://localhost:" + ClosedPort() + "/activation/type3/", @"HKEY_CURRENT_USER\" + subKey);
            try
            {
                string output;
                // /u runs the unregister with no window; the tool's exit code is returned.
                int exitCode = WinFormsProgram.Run(Path.Combine(folder, "Utilitys.exe"), "/u", out output);

                // The exit code is the cause the licence client gives: no connection.
                Assert.Equal((int)Belnedex.NetworkLicense.ProductManage.JustCauseTypes.NetworkTrouble, exitCode);
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(subKey))
                {
                    // The failed unregister leaves the product key, install code and user name in
                    // place.
                    Assert.Equal("CDXA-6B3M-YEFG-8HJK-L5W4-ABCD", key.GetValue("ProductKey"));
                    Assert.Equal("INSTALL1", key.GetValue("InstallCode"));
                    Assert.Equal("User", key.GetValue("UserName"));
                }
            }
            finally
            {
                // The key is removed before the folder, and both steps run even when an assertion
                // fails.
                Registry.CurrentUser.DeleteSubKeyTree(TestKey, false);
                Directory.Delete(folder, true);
            }
        }
    }
}
