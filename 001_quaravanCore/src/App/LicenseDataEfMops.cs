/*
 * Decrypts a license string into its fields: id, update flag, pro flag, device count, maintenance
 * date, period of validity, registration key and install token. It checks the install token
 * against the current machine. Installation builds one of these for each license it checks or
 * saves and reads the fields through the internal properties. If the license cannot be decrypted
 * or parsed, the fields keep their defaults, such as an empty id and key, MinValue maintenance and
 * zero counts.
 */
using quaravan.ToolBox.Misc;
using System;

namespace quaravan.Core.App
{
    internal sealed class LicenseDataEfMops
    {
        private static readonly char AS = '\u0002';
        private static readonly char VS = '\u0003';

        private const string attrId = "id";
        private const string attrUpdate = "update";
        private const string attrType = "type";
        private const string attrMfp = "mfp";
        private const string attrEbx = "ebx";
        private const string attrMaintenance = "maint";
        private const string attrPeriodOfValidity = "pov";
        private const string attrRegKey = "regkey";
        private const string attrInstallToken = "token";

        internal string LicenseID => id;
        internal bool UpdateLicense => update;
        internal bool ProVersion => pro;
        internal int Mfp => mfp;
        internal DateTime Maintenance => maintenance;
        internal int PeriodOfValidity => pov;
        internal string RegistrationKey => regKey;

        /// <summary>
        /// The key and IV of the crypter depend on the product name, so a license only decrypts for
        /// the product it was issued for.
        /// </summary>
        private TripleDESCrypter crypter = ApplicationInfo.Product.Name == "MOPS" ?
            new TripleDESCrypter("<MOPS_LICENSE_KEY>", "<MOPS_LICENSE_IV>", true) :
            new TripleDESCrypter("<LICENSE_KEY>", "<LICENSE_IV>", true);

        private string id = string.Empty;
        private bool update;
        private bool pro;
        private int mfp;
        private DateTime maintenance = DateTime.MinValue;
        private int pov; // Period of Validity
        private string regKey = string.Empty;
        private string installToken = string.Empty;

        internal LicenseDataEfMops(string license)
        {
            try
            {
                string decrypt = crypter.Decrypt(license);
                if (!string.IsNullOrEmpty(decrypt))
                {
                    // Same layout as the rundata: one leading character is dropped, then the rest
                    // is split into key/value entries on U+0002 and U+0003.
                    string[] array = decrypt.Substring(1).Split(AS);
                    foreach (string task in array)
                    {
                        string[] pair = task.Split(VS);
                        if (pair.Length > 1)
                        {
                            switch (pair[0])
                            {
                                case attrId:
                                    id = pair[1];
                                    break;
                                case attrUpdate:
                                    update = pair[1] == "1";
                                    break;
                                case attrType:
                                    pro = pair[1] == "1";
                                    break;
                                case attrMfp:
                                // The older key fills the same device count. If both keys appear,
                                // the later entry wins.
                                case attrEbx: //legacy
                                    Int32.TryParse(pair[1], out mfp);
                                    break;
                                case attrMaintenance:
                                    DateTime.TryParse(pair[1], out maintenance);
                                    if (maintenance != DateTime.MinValue)
                                    {
                                        // Adds one day so a version released on the maintenance
                                        // date itself is still covered. For example, maintenance
                                        // on day 100 is stored as day 101.
                                        maintenance = maintenance.AddDays(1); //The version can be released on maintenance.
                                    }
                                    break;
                                case attrPeriodOfValidity:
                                    Int32.TryParse(pair[1], out pov);
                                    break;
                                case attrRegKey:
                                    // Dashes are removed and the key is upper-cased, so it
                                    // compares equal to the configured registration key regardless
                                    // of grouping or case.
                                    regKey = pair[1].Replace("-", "").ToUpper();
                                    break;
                                case attrInstallToken:
                                    installToken = pair[1];
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns OK when the token's domain matches this machine, or when either the BIOS id or
        /// the system id matches. A matching hostname alone is not enough, and a license without a
        /// token is never OK.
        /// </summary>
        internal LicenseDataStatus Validate()
        {
            if(!string.IsNullOrEmpty(installToken))
            {
                InstallToken currentToken = InstallToken.GetCurrentToken();
                InstallToken licenceToken = InstallToken.GetFromString(installToken);
                var validHostname = currentToken.Hostname == licenceToken.Hostname;
                var validDomain = currentToken.Domain == licenceToken.Domain;
                var validHw = currentToken.BiosID == licenceToken.BiosID || currentToken.SystemID == licenceToken.SystemID;
                bool ok = validDomain && (validHw || validHostname);
                if (ok)
                    return LicenseDataStatus.OK;
                else if (validDomain || validHw)
                    return LicenseDataStatus.OK;
            }
            return LicenseDataStatus.None;
        }

        internal InstallToken GetCurrentToken()
        {
            return InstallToken.GetCurrentToken();

        }
        /// <summary>
        /// Parses the token stored in the license, as opposed to GetCurrentToken, which reads the
        /// current machine.
        /// </summary>
        internal InstallToken GetLicenseToken()
        {
            return InstallToken.GetFromString(installToken);
        }

    }
}
