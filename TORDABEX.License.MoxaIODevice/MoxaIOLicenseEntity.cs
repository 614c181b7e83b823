/*
 * Describes the license data for the app named by APP_NAME and checks it against this copy. The
 * constructor fixes AppName, five option properties are serialized to XML under the given element
 * names and shown in license info via resource-keyed labels, and DoExtraValidation decides
 * validity from the license Type, comparing the UID only for single licenses.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using QLicense;

namespace TORDABEX.License.MoxaIODevice
{
    public class MoxaIOLicenseEntity : LicenseEntity
    {
        public const string APP_NAME = "MilestoneMoxaIODevice";
        /// <summary>
        /// Setting AppName here makes the UID comparison in DoExtraValidation always use APP_NAME.
        /// </summary>
        public MoxaIOLicenseEntity() 
        {
            AppName = APP_NAME;
        }
        [DisplayName("Activada")]
        [Category("License Options")]
        [XmlElement("Activada")]
        [ShowInLicenseInfoWithKey(true, "ActivatedKey", ShowInLicenseInfoAttribute.FormatType.String)]
        public bool Activada { get; set; }

        [DisplayName("Temporal")]
        [Category("License Options")]
        [XmlElement("Temporal")]
        [ShowInLicenseInfoWithKey(true, "TemporalKey", ShowInLicenseInfoAttribute.FormatType.String)]
        public bool Temporal { get; set; }

        [DisplayName("NumMoxaIODevices")]
        [Category("License Options")]
        [XmlElement("NumMoxaIODevices")]
        [ShowInLicenseInfoWithKey(true, "NumberOfMoxaIODevicesKey", ShowInLicenseInfoAttribute.FormatType.String)]
        public int NumMoxaIODevices { get; set; }

        /// <summary>
        /// The property is NumDiasActivo, but it is serialized and displayed as "DiasActiva".
        /// </summary>
        [DisplayName("DiasActiva")]
        [Category("License Options")]
        [XmlElement("DiasActiva")]
        [ShowInLicenseInfoWithKey(true, "ValidDaysKey", ShowInLicenseInfoAttribute.FormatType.String)]
        public int NumDiasActivo { get; set; }

        [DisplayName("NumInputsOutputs")]
        [Category("License Options")]
        [XmlElement("NumInputsOutputs")]
        [ShowInLicenseInfoWithKey(true, "NumberOfInputsAndOutputsKey", ShowInLicenseInfoAttribute.FormatType.String)]
        public int NumInputsOutputs { get; set; }

        /// <summary>
        /// Returns VALID or INVALID by Type; validationMsg stays empty unless the result is
        /// INVALID.
        /// </summary>
        public override LicenseStatus DoExtraValidation(out string validationMsg)
        {    
            validationMsg = string.Empty;
            // Every switch branch overwrites UNDEFINED, so it is never returned.
            LicenseStatus status = LicenseStatus.UNDEFINED;
            switch (Type)
            {
                // A single license is bound to one copy via the UID generated from AppName.
                case LicenseTypes.Single:
                     // The UID should be the same
                     if (this.UID == LicenseHandler.GenerateUID(this.AppName))
                     {
                         status = LicenseStatus.VALID;
                     }
                     else
                     {
                         validationMsg = "The license is NOT for this copy!";
                         status = LicenseStatus.INVALID;
                     }
                    break;
                // Volume licenses are accepted without any UID check.
                case LicenseTypes.Volume:
                    status = LicenseStatus.VALID;
                    break;
                // Any other Type is rejected.
                default:
                    validationMsg = "Invalid license";
                    status = LicenseStatus.INVALID;
                    break;
            }
            return status;
        }

    }
}
