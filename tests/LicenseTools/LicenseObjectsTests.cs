/*
 * Checks licence objects on a machine with no dongle: the licence state and trial start, the
 * period check against today, and a malformed licence ID. Each test creates its own License with
 * NewLicense and disposes it.
 */
using System;
using Belnedex.LicenseObjects;
using Xunit;

namespace Brarerex.Tests.LicenseTools
{
    public class LicenseObjectsTests
    {
        // Dongle-only mode: software licences need WMI and the Windows system drive, which Mono
        // lacks. The dongle stand-in finds no key.
        private static License NewLicense()
        {
            return new License("Belnedex System Planning", "BrarerexLicenseToolsTests", "7.0", "", "", 255, "", LicenseModes.HardOnly);
        }

        [Fact]
        public void MachineWithoutDongleOrLicenceIsRefusedAndStartsAsTrial()
        {
            using (License license = NewLicense())
            {
                LicenseState state = license.GetLicenseState();
                // NonLicenseID means no licence ID is set, and the message says the same.
                Assert.Equal(LicenseStatus.NonLicenseID, state.Status);
                Assert.False(license.IsLicense());
                Assert.Equal("ライセンスID未設定", license.GetLicenseMessage());

                // The start-up check lets the program run, in trial mode, without a message.
                Assert.True(license.IsExecute());
                Assert.False(license.ProgramMode);
                Assert.False(license.MessageBoxShowStatus);
            }
        }

        [Fact]
        public void LicencePeriodIsCheckedAgainstToday()
        {
            using (License license = NewLicense())
            {
                bool limitNothing;
                ValidExpiresStatus status;

                // A period around today is valid, and limitNothing comes back true.
                Assert.True(license.ValidExpires(new DateTime(2000, 1, 1), new DateTime(2099, 12, 31), out limitNothing, out status));
                Assert.True(limitNothing);

                // A period that ended yesterday is refused as expired; one that starts tomorrow
                // (next check) is refused as not yet started.
                Assert.False(license.ValidExpires(DateTime.Today.AddDays(-10), DateTime.Today.AddDays(-1), out limitNothing, out status));
                Assert.Equal(ValidExpiresStatus.期限切れ, status);

                Assert.False(license.ValidExpires(DateTime.Today.AddDays(1), DateTime.Today.AddDays(10), out limitNothing, out status));
                Assert.Equal(ValidExpiresStatus.期限前, status);
            }
        }

        [Fact]
        public void MalformedLicenceIdIsInvalid()
        {
            using (License license = NewLicense())
            {
                // An ID without the expected form is refused.
                Assert.False(license.ValidLicense("12345-67890-ABCDE-FGHIJ", "NOT-A-LICENCE-ID"));
            }
        }
    }
}
