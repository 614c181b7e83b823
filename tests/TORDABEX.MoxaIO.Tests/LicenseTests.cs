/*
 * Checks the licence entity's extra validation for each licence type and UID, and how the label
 * attribute turns a resource key into its label.
 */
using QLicense;
using TORDABEX.License.MoxaIODevice;
using Xunit;

namespace TORDABEX.MoxaIO.Tests
{
    public class LicenseTests
    {
        [Fact]
        public void SingleLicenseIsValidOnlyForThisMachinesUID()
        {
            // A Single licence must carry the UID that GenerateUID gives for APP_NAME on this
            // machine, while another application name hashes to another UID and is refused.
            var license = new MoxaIOLicenseEntity { Type = LicenseTypes.Single, UID = LicenseHandler.GenerateUID(MoxaIOLicenseEntity.APP_NAME) };
            Assert.Equal(LicenseStatus.VALID, license.DoExtraValidation(out string msg));
            Assert.Equal("", msg);

            license.UID = LicenseHandler.GenerateUID("AnotherApplication");
            Assert.Equal(LicenseStatus.INVALID, license.DoExtraValidation(out msg));
            Assert.Equal("The license is NOT for this copy!", msg);
        }

        [Fact]
        public void VolumeLicenseIsValidAndOtherTypesAreRefused()
        {
            // A Volume licence passes whatever its UID, and Unknown is refused with a message
            // other than the one for a UID mismatch.
            var license = new MoxaIOLicenseEntity { Type = LicenseTypes.Volume, UID = "another machine" };
            Assert.Equal(LicenseStatus.VALID, license.DoExtraValidation(out string msg));

            license.Type = LicenseTypes.Unknown;
            Assert.Equal(LicenseStatus.INVALID, license.DoExtraValidation(out msg));
            Assert.Equal("Invalid license", msg);
        }

        [Fact]
        public void LabelComesFromTheResourcesOrIsTheKey()
        {
            // A known key is replaced by its resource text, and an unknown key is kept as the
            // label itself.
            Assert.Equal("Valid days", new LabelProbe("ValidDaysKey").Label);
            Assert.Equal("NoSuchKey", new LabelProbe("NoSuchKey").Label);
        }

        /// <summary>
        /// Reads the label that the attribute keeps for the licence information.
        /// </summary>
        private class LabelProbe : ShowInLicenseInfoWithKeyAttribute
        {
            /// <summary>
            /// LabelProbe reads the protected _displayAs field, which the attribute's constructor
            /// fills from the key.
            /// </summary>
            public LabelProbe(string key) : base(true, key, FormatType.String) { }

            public string Label => _displayAs;
        }
    }
}
