using System;
using Xunit;

namespace Brarerex.Tests.Licensing
{
    public class UpdateCheckTests
    {
        [Theory]
        [InlineData("7.1.0.0", true)]
        [InlineData("7.0.0.0", false)]
        public void UpdateCheckAgainstTheUpdateServerStandInFindsOnlyANewerVersion(string announced, bool expectNewer)
        {
            string prefix = "http://127.0.0.1:" + LicenseManagerTests.FreePort() + "/";
            using (var server = new Stubs.UpdateServer(prefix, "Sal_Online_x64", new Version(announced)))
            {
                server.Start();
                var check = new Belnedex.UpdateCheck.UpdateCheck("Sal_Online_x64", prefix + "updater/updateinfo.xml",
                    new Version(7, 0, 0, 0), @"HKEY_CURRENT_USER\Software\BrarerexUpdateCheckTests\License");

                // True means the check itself ran, with or without a newer version; only
                // UpdateInfo tells the two apart.
                Assert.True(check.CheckStart(false));
                Assert.Equal(expectNewer, check.UpdateInfo != null);
                if (expectNewer)
                {
                    Assert.Equal(new Version(announced), check.UpdateInfo.Version);
                }
            }
        }
    }
}
