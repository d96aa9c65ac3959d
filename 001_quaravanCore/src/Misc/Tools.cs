using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Misc
{
    /// <summary>
    /// Small helpers of the core used across the parts.
    /// </summary>
    public static class Tools
    {
        private const string UniqueKeyChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        public static string ObjectToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.Indented);
        }

        /// <summary>
        /// Comma-separated object ids to OIDs; empty parts are skipped.
        /// </summary>
        public static List<OID> ToOidList(string commaSeparated)
        {
            List<string> parts = (commaSeparated ?? string.Empty)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Trim())
                .Where(s => s.Length > 0)
                .ToList();
            return DataBase.Oid.Parse(parts);
        }

        /// <summary>
        /// Creates the domain entry of this computer (its local accounts).
        /// </summary>
        public static IDomain CreateLocalDomain()
        {
            string name = Environment.MachineName;
            return DataBase.DomainFactory.Create(DomainType.ActiveDirectory, name, name);
        }

        /// <summary>
        /// Reads the naming context of a directory server: ldapDomain gets "DC=corp,DC=local", name
        /// the first of its components ("CORP"). False when the server cannot be read.
        /// </summary>
        public static bool TryGetDomainInfo(string host, string user, string pass, ref string name, ref string ldapDomain)
        {
            try
            {
                using (LdapConnection connection = Connect(host, user, pass))
                {
                    SearchRequest request = new SearchRequest(null, "(objectClass=*)", SearchScope.Base, "defaultNamingContext", "namingContexts");
                    SearchResponse response = (SearchResponse)connection.SendRequest(request);
                    if (response.Entries.Count == 0)
                    {
                        return false;
                    }
                    SearchResultEntry entry = response.Entries[0];
                    string context = null;
                    foreach (string attribute in new[] { "defaultNamingContext", "namingContexts" })
                    {
                        if (entry.Attributes.Contains(attribute) && entry.Attributes[attribute].Count > 0)
                        {
                            context = entry.Attributes[attribute][0] as string;
                            break;
                        }
                    }
                    if (string.IsNullOrEmpty(context))
                    {
                        return false;
                    }
                    ldapDomain = context;
                    string first = context.Split(',').Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("DC=", StringComparison.OrdinalIgnoreCase));
                    name = first == null ? context : first.Substring(3).ToUpperInvariant();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.System().Error("TryGetDomainInfo " + host + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// True when the directory server accepts the name and password.
        /// </summary>
        public static bool IsDomainUsersPasswordValid(string host, string name, string pass)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(pass))
            {
                return false;
            }
            try
            {
                using (LdapConnection connection = Connect(host, name, pass))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.System().Info("IsDomainUsersPasswordValid " + host + " " + name + ": " + ex.Message);
                return false;
            }
        }

        private static LdapConnection Connect(string host, string user, string pass)
        {
            LdapConnection connection = new LdapConnection(new LdapDirectoryIdentifier(host));
            connection.SessionOptions.ProtocolVersion = 3;
            connection.Timeout = TimeSpan.FromSeconds(10);
            if (string.IsNullOrEmpty(user))
            {
                connection.AuthType = AuthType.Anonymous;
                connection.Bind();
            }
            else
            {
                connection.AuthType = AuthType.Basic;
                connection.Bind(new NetworkCredential(user, pass));
            }
            return connection;
        }

        /// <summary>
        /// An amount as the browser, the payment services or the settings give it: a point or a
        /// comma before the decimals.
        /// </summary>
        public static decimal ParseDecimal(string value)
        {
            string s = (value ?? string.Empty).Trim();
            if (!string.IsNullOrEmpty(Config.CurrencyDecimalSymbol) && Config.CurrencyDecimalSymbol != ".")
            {
                s = s.Replace(Config.CurrencyDecimalSymbol, ".");
            }
            return decimal.Parse(s.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture);
        }

        public static void SetPrintFeedbackStats(RecordData recordData)
        {
            if (recordData == null)
            {
                return;
            }
            FeedbackDeviceType deviceType = IsMfp(recordData.DeviceType) ? FeedbackDeviceType.Mfp : FeedbackDeviceType.Printer;
            FeedbackCreatorType creatorType = IsUpload(recordData.CreatorType) ? FeedbackCreatorType.Upload : FeedbackCreatorType.Winspool;
            int pages = recordData.Prints.Sum(p => p.Pages) * Math.Max(1, recordData.Copies);
            Config.SetPagesCounter(deviceType, creatorType, Config.GetPagesCounter(deviceType, creatorType) + pages);
            Config.SetJobsCounter(deviceType, creatorType, Config.GetJobsCounter(deviceType, creatorType) + 1);
            Config.SetJobSize(deviceType, creatorType, Config.GetJobSize(deviceType, creatorType) + recordData.JobSize);
        }

        public static void SetScanFeedbackStats(RecordData recordData)
        {
            if (recordData != null)
            {
                Config.SetPagesCounter(Config.GetPagesCounter(FeedbackJobType.Scan) + recordData.ScanPages, FeedbackJobType.Scan);
            }
        }

        public static void SetCopyFeedbackStats(RecordData recordData)
        {
            if (recordData != null)
            {
                int pages = recordData.Prints.Sum(p => p.Pages) * Math.Max(1, recordData.Copies);
                Config.SetPagesCounter(Config.GetPagesCounter(FeedbackJobType.Copy) + pages, FeedbackJobType.Copy);
            }
        }

        private static bool IsMfp(RecordDeviceType deviceType)
        {
            return deviceType == RecordDeviceType.Ebx || deviceType == RecordDeviceType.Esf || deviceType == RecordDeviceType.HP;
        }

        private static bool IsUpload(CreatorType creatorType)
        {
            return creatorType == CreatorType.WEB_UPLOAD || creatorType == CreatorType.MOBILE_UPLOAD
                || creatorType == CreatorType.EMAIL || creatorType == CreatorType.ASPOSE_MODULE;
        }

        /// <summary>
        /// Random letters and digits.
        /// </summary>
        public static string GetUniqueKey(int length)
        {
            byte[] data = new byte[length];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(data);
            }
            StringBuilder result = new StringBuilder(length);
            foreach (byte b in data)
            {
                result.Append(UniqueKeyChars[b % UniqueKeyChars.Length]);
            }
            return result.ToString();
        }

        /// <summary>
        /// The PDF font encoding that can show the line: Cp1252 where every character has a place
        /// in it, else Identity-H.
        /// </summary>
        public static string GetEncodingType(ref string infoLine)
        {
            infoLine = infoLine ?? string.Empty;
            Encoding cp1252 = Encoding.GetEncoding(1252, EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback);
            try
            {
                cp1252.GetBytes(infoLine);
                return "Cp1252";
            }
            catch (EncoderFallbackException)
            {
                return "Identity-H";
            }
        }

        /// <summary>
        /// The exception's message for the culture; the runtime's messages are English already.
        /// </summary>
        public static string TranslateExceptionMessage(Exception exception, CultureInfo culture)
        {
            return exception == null ? string.Empty : exception.Message;
        }

        /// <summary>
        /// MD5 of the UTF-8 text as hex pairs joined by dashes.
        /// </summary>
        public static string ConvertToMD5(string value)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty)));
            }
        }
    }
}
