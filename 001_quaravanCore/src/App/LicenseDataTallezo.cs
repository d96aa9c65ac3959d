/*
 * Decrypts a license string with TripleDES, parses it into fields and checks its install token
 * against the current machine. The constructor drops the first character of the decrypted text and
 * splits the rest on AS into entries. It then splits each entry on VS into a name and a value and
 * fills the matching field. Unknown names are ignored, and any failure leaves the fields as far as
 * they were filled. Validate compares the stored install token with the token of the running
 * machine, both built by InstallToken.
 */
using System;

using quaravan.ToolBox.Misc;

namespace quaravan.Core.App
{
    internal sealed class LicenseDataTallezo
    {
        #region Variables
        /// <summary>
        /// Separates entries in the decrypted text; VS separates the name from the value inside one
        /// entry.
        /// </summary>
        private static readonly char AS = '\x2';
        private static readonly char VS = '\x3';

        private TripleDESCrypter crypter = new TripleDESCrypter("PLACEHOLDER_KEY_24_CHARS", "PLACEHLD", true);

        private bool update = false;
        private string id = string.Empty;
        private int ic = 0;
        private int mfp = 0;
        private int printer = 0;
        private DateTime maintenance = DateTime.MinValue;
        private int pov = 0;
        private string regKey = string.Empty;
        private string installToken = string.Empty;
        #endregion //Variables

        #region Properties
        internal string LicenseID { get { return id; } }
        internal bool UpdateLicense { get { return update; } }
        internal int Ic { get { return ic; } }
        internal int Mfp { get { return mfp; } }
        internal int Printer { get { return printer; } }
        internal DateTime Maintenance { get { return maintenance; } }
        internal int PeriodOfValidity { get { return pov; } }
        internal string RegistrationKey { get { return regKey; } }
        #endregion //Properties

        #region ctor
        internal LicenseDataTallezo(string license)
        {
            // Decryption and parsing errors are swallowed, leaving an object whose fields keep
            // whatever was set before the failure.
            try
            {
                string decrypted = crypter.Decrypt(license);
                if (!string.IsNullOrEmpty(decrypted))
                {
                    string[] parts = decrypted.Substring(1).Split(AS);
                    foreach (string p in parts)
                    {
                        // Entries without a VS separator are skipped, and only the first two parts
                        // are read, so anything after a second VS is ignored. If a name appears
                        // twice, the later entry wins.
                        string[] temp = p.Split(VS);
                        if (temp.Length > 1)
                        {
                            switch (temp[0])
                            {
                                case "id":
                                    id = temp[1];
                                    break;

                                case "update":
                                    update = temp[1] == "1";
                                    break;

                                case "ic":
                                    // TryParse writes 0 when the text is not a number, so a
                                    // malformed value resets the field; the same holds for mfp,
                                    // printer and pov.
                                    int.TryParse(temp[1], out ic);
                                    break;

                                case "mfp":
                                    int.TryParse(temp[1], out mfp);
                                    break;

                                case "printer":
                                    int.TryParse(temp[1], out printer);
                                    break;

                                case "maint":
                                    // An unparsable date gives MinValue, which the check below
                                    // leaves unchanged; a parsed date is moved one day later.
                                    DateTime.TryParse(temp[1], out maintenance);
                                    if (maintenance != DateTime.MinValue)
                                    {
                                        maintenance = maintenance.AddDays(1);
                                    }
                                    break;

                                case "pov":
                                    int.TryParse(temp[1], out pov);
                                    break;

                                case "regkey":
                                    // Hyphens are removed and letters upper-cased; for example
                                    // "ab-cd-12" becomes "ABCD12".
                                    regKey = temp[1].Replace("-", "").ToUpper(); //Applied this hotfix to "ensure" correct license keys
                                    break;

                                case "token":
                                    installToken = temp[1];
                                    break;
                            }
                        }
                    }
                }
            }
            catch { }
        }
        #endregion //ctor

        #region Functions
        /// <summary>
        /// Returns None when the license carries no install token. The BIOS check passes if either
        /// BiosID or SystemID matches. Because of the second test, a domain match alone or a
        /// BIOS/system match alone is enough for OK, while a hostname match by itself never is.
        /// Example: same domain with a different hostname and IDs gives OK; only the hostname
        /// matching gives None.
        /// </summary>
        internal LicenseDataStatus Validate()
        {
            if (!string.IsNullOrEmpty(installToken))
            {
                var current = this.GetCurrentToken();
                var token = this.GetLicenseToken();

                bool hostNameCorrect = current.Hostname == token.Hostname;
                bool domainCorrect = current.Domain == token.Domain;
                bool biosIdCorrect = current.BiosID == token.BiosID || current.SystemID == token.SystemID;

                if (domainCorrect && (biosIdCorrect || hostNameCorrect))
                {
                    return LicenseDataStatus.OK;
                }

                if (domainCorrect || biosIdCorrect)
                {
                    return LicenseDataStatus.OK;
                }
            }

            return LicenseDataStatus.None;
        }

        internal InstallToken GetCurrentToken()
        {
            return InstallToken.GetCurrentToken();
        }

        internal InstallToken GetLicenseToken()
        {
            // Built again from the stored token text on every call.
            return InstallToken.GetFromString(this.installToken);
        }
        #endregion //Functions
    }
}
