/*
 * Checks that LicenseManager grants no licence at startup from registry data each test writes
 * under a HKCU key named after its own company. Each test writes its values first, then
 * CreateAsTheProgramDoes builds the manager and runs LoadData, and TryActivate with 起動時 follows.
 * The server address is a loopback port from FreePort. One test serves it with
 * Stubs.LicenseServer; the others leave nothing listening there. xUnit calls Dispose after each
 * test, and Dispose deletes the company key so no values carry over to the next test.
 */
using System;
using System.Net;
using System.Net.Sockets;
using AlriDex.Common;
using Microsoft.Win32;
using Xunit;

namespace Brarerex.Tests.Licensing
{
    public class LicenseManagerTests : IDisposable
    {
        /// <summary>
        /// Root of every registry path here and also the company argument of the manager, so
        /// Dispose removes all of it with one tree delete.
        /// </summary>
        private const string Company = "BrarerexLicensingTests";
        // The licence values, here in HKCU.
        private const string LicenseRegKey = @"HKEY_CURRENT_USER\Software\" + Company + @"\BrarerexAL\7\License";

        public void Dispose()
        {
            // false means no exception when the key was never written, as when a test fails before
            // its first SetValue.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\" + Company, false);
        }

        internal static int FreePort()
        {
            // Port 0 lets the system pick an unused port; stopping the listener frees it again for
            // the test to use.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static LicenseManager CreateAsTheProgramDoes(string serverRootDir)
        {
            var manager = new LicenseManager(serverRootDir, LicenseManager.ContractTypes.サブスクリプション契約,
                Company, "BrarerexAL", "7", LicenseRegKey, "", "InstallFolder", 255, 239, "");
            // LoadData runs only after the test's registry values are in place, since every test
            // writes them before calling this.
            manager.LoadData();
            return manager;
        }

        [Fact]
        public void StartupActivationAgainstTheLicenceServerStandInIsRefused()
        {
            // No valid key can be had, so the one registered is not one.
            Registry.SetValue(LicenseRegKey, "ProductKey", "NOT-A-PRODUCT-KEY");
            Registry.SetValue(LicenseRegKey, "LicenseType", "Online");

            string prefix = "http://127.0.0.1:" + FreePort() + "/";
            using (var server = new Stubs.LicenseServer(prefix))
            {
                server.Start();
                LicenseManager manager = CreateAsTheProgramDoes(prefix + "activation/type3/");

                manager.TryActivate(LicenseManager.ActivatePointTypes.起動時);

                // The refused key gives all three results: no licence, no disorder mode and -1
                // remaining days.
                Assert.False(manager.IsLicense);
                Assert.False(manager.IsServerConnectionDisorderMode);
                Assert.Equal(-1, manager.ContractRemainderDays);
            }
        }

        [Fact]
        public void RecordedFarOffContractEndWithTheServerUnreachableGivesNoLicence()
        {
            // Registry values a user can write (a contract end and its key, where an earlier client
            // recorded them) are no activation; nothing listens on the server's port.
            Registry.SetValue(LicenseRegKey, "ProductKey", "NOT-A-PRODUCT-KEY");
            Registry.SetValue(LicenseRegKey, "LicenseType", "Online");
            Registry.SetValue(LicenseRegKey, "ContractProductKey", "NOT-A-PRODUCT-KEY");
            Registry.SetValue(LicenseRegKey, "ContractEndDate", DateTime.Today.AddYears(10).ToString("yyyyMMdd"));
            // No server is started, so the freed port refuses the connection.
            LicenseManager manager = CreateAsTheProgramDoes("http://127.0.0.1:" + FreePort() + "/activation/type3/");

            manager.TryActivate(LicenseManager.ActivatePointTypes.起動時);

            Assert.False(manager.IsLicense);
            Assert.False(manager.IsServerConnectionDisorderMode);
            Assert.Equal(-1, manager.ContractRemainderDays);
        }

        [Fact]
        public void MissingProductKeyIsReportedAndNothingIsActivated()
        {
            Registry.SetValue(LicenseRegKey, "UserName", "user");
            LicenseManager manager = CreateAsTheProgramDoes("http://127.0.0.1:" + FreePort() + "/activation/type3/");

            // Only UserName is written, so no product key is seen before activation.
            Assert.False(manager.IsProductKey);
            manager.TryActivate(LicenseManager.ActivatePointTypes.起動時);
            Assert.False(manager.IsLicense);
        }
    }
}
