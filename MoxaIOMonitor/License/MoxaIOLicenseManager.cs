using System.Collections.Generic;
using System.IO;
using QLicense;
using VideoOS.Platform;
using MoxaIOMonitor.Properties;
using TORDABEX.License.MoxaIODevice;

namespace TORDABEX.MoxaIO.License
{
    /// <summary>
    /// Checks the plug-in's licence before an I/O box is added.
    /// </summary>
    public class MoxaIOLicenseManager
    {
        /// <summary>
        /// The licence file, beside the plug-in's assembly.
        /// </summary>
        private static readonly string LicenseFilePath = Path.Combine(Path.GetDirectoryName(typeof(MoxaIOLicenseManager).Assembly.Location), "MoxaIOMonitor.lic");

        public static MoxaIOLicenseManager Instance { get; } = new MoxaIOLicenseManager();

        /// <summary>
        /// True when the licence file holds a valid licence that allows more boxes than the given ones.
        /// </summary>
        /// <param name="items">The boxes that exist.</param>
        /// <param name="maxDevices">The number of boxes the licence allows; 0 without a valid licence.</param>
        /// <param name="errorMsg">Why a box cannot be added.</param>
        public bool IsValidAddNew(ICollection<Item> items, out int maxDevices, out string errorMsg)
        {
            maxDevices = 0;
            if (!File.Exists(LicenseFilePath))
            {
                errorMsg = string.Format(UIMessagesAndLabels.MSG_LICENSE_FILE_MISSING, LicenseFilePath);
                return false;
            }
            LicenseStatus status;
            var license = LicenseHandler.ParseLicense(typeof(MoxaIOLicenseEntity), File.ReadAllText(LicenseFilePath), out status, out errorMsg) as MoxaIOLicenseEntity;
            if (status != LicenseStatus.VALID || license == null)
                return false;

            maxDevices = license.NumMoxaIODevices;
            if (items.Count < maxDevices)
                return true;
            errorMsg = string.Format(UIMessagesAndLabels.MSG_LICENSE_MAX_DEVICES, maxDevices);
            return false;
        }
    }
}
