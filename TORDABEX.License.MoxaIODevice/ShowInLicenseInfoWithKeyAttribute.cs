/*
 * Supplies the license-info label from a resource string looked up by key when the attribute is
 * constructed, using the key itself as the label when no non-empty resource exists.
 */
using System;
using System.Text;
using QLicense;

namespace TORDABEX.License.MoxaIODevice
{
    public class ShowInLicenseInfoWithKeyAttribute : ShowInLicenseInfoAttribute
    {
        public ShowInLicenseInfoWithKeyAttribute(bool showInLicenseInfo, string displayAsKey, ShowInLicenseInfoAttribute.FormatType dataFormatType)
        {
            _showInLicenseInfo = showInLicenseInfo;
            _formatType = dataFormatType;
            String resourceDisplayAs = Resources.ResourceManager.GetString(displayAsKey);
            // A missing or empty resource for "ValidDaysKey" displays the literal text
            // "ValidDaysKey".
            if (String.IsNullOrEmpty(resourceDisplayAs))
                _displayAs = displayAsKey;
            else
                _displayAs = resourceDisplayAs;
        }
    }
}
