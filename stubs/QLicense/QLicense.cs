// Stand-in for the QLicense library (an outside licensing library that no registry serves here).
// It holds only the members that the licence entity, its label attribute and the licence manager use.
// It makes no licence and no key, and it accepts none.
using System;
using System.Security.Cryptography;
using System.Text;

namespace QLicense
{
    /// <summary>
    /// Kinds of licence. Only the ones a product accepts pass its extra validation.
    /// </summary>
    public enum LicenseTypes
    {
        Unknown,
        Single,
        Volume
    }

    /// <summary>
    /// Outcome of a licence validation.
    /// </summary>
    public enum LicenseStatus
    {
        UNDEFINED,
        VALID,
        INVALID
    }

    /// <summary>
    /// Base of a product's licence: the application it is for, the machine UID it is bound to and
    /// its type. The product adds its own check in DoExtraValidation.
    /// </summary>
    public abstract class LicenseEntity
    {
        public string AppName { get; protected set; }

        public string UID { get; set; }

        public LicenseTypes Type { get; set; }

        public abstract LicenseStatus DoExtraValidation(out string validationMsg);
    }

    /// <summary>
    /// Licence helpers.
    /// </summary>
    public static class LicenseHandler
    {
        /// <summary>
        /// A UID for this machine and application: the same inputs always give the same UID, another
        /// machine or application name gives another one.
        /// </summary>
        public static string GenerateUID(string appName)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + appName));
                return BitConverter.ToString(hash, 0, 16).Replace("-", "");
            }
        }

        /// <summary>
        /// Reads a licence of the given entity type from a licence file's text. A licence is only
        /// good with its vendor's signature, which this stand-in cannot verify, so it accepts none:
        /// it gives no entity, INVALID and the reason.
        /// </summary>
        public static LicenseEntity ParseLicense(Type licenseType, string licenseText, out LicenseStatus status, out string validationMsg)
        {
            status = LicenseStatus.INVALID;
            validationMsg = "The licence's signature cannot be verified.";
            return null;
        }
    }

    /// <summary>
    /// Marks a licence property to be shown in the licence information, with its label and format.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ShowInLicenseInfoAttribute : Attribute
    {
        public enum FormatType
        {
            String
        }

        protected bool _showInLicenseInfo = true;
        protected string _displayAs = string.Empty;
        protected FormatType _formatType = FormatType.String;
    }
}
