/*
 * Splits a distinguished-name string into its comma-separated RDNs and exposes typed views over
 * them: the user name, the dotted host name built from dc parts, the serial built from serial
 * parts, the base DN without the user part, and the rejoined whole. Attribute names are matched
 * case-insensitively by prefix, while values keep their original case. In cloud mode, which is
 * read from Config on every access, a displayname RDN also counts as the user part, both in Uid
 * and in BaseDN.
 */
using quaravan.Core.App;
using System;
using System.Collections.Generic;
using System.Text;

namespace quaravan.LdapProxy.Ldap
{
	internal sealed class DistinguishedName
	{
		private static readonly string UID = "uid";
		private static readonly string DC = "dc";
        private static readonly string SERIAL = "serial";
        private static readonly string DISPLAY_NAME = "displayname";
        /// <summary>
        /// Holds the trimmed RDNs in input order. It always has at least one entry, which is an
        /// empty string for empty input.
        /// </summary>
        private List<string> rdns = new List<string>();

		public DistinguishedName(string value)
		{
			// Set by a backslash. A comma that follows it is kept as text instead of splitting,
			// and a second backslash yields one literal backslash.
			bool isEscSymbol = false;
			var sb = new StringBuilder();
			foreach (var ch in value)
			{
				if (ch == ',')
				{
					if (isEscSymbol)
					{
						sb.Append(ch);
						isEscSymbol = false;
					}
					else
					{
						rdns.Add(sb.ToString().Trim());
						sb = new StringBuilder();
					}
				}
				else if (ch == '\\')
				{
					if (isEscSymbol)
					{
						sb.Append(ch);
					}
					isEscSymbol = !isEscSymbol;
				}
				else
				{
					sb.Append(ch);
				}
			}
			// The text after the last unescaped comma becomes the final RDN, so "uid=a,dc=x" gives
			// ["uid=a", "dc=x"].
			rdns.Add(sb.ToString().Trim());
		}

        /// <summary>
        /// Username
        /// </summary>
		public string Uid
		{
			get
			{
                var result = string.Empty;
                var isCloud = Config.CloudMode;
                foreach (var item in rdns)
                {
                    // Takes the first uid RDN, or in cloud mode the first displayname RDN,
                    // whichever comes first. A space before the equals sign prevents a match, and
                    // the result then stays empty.
                    if (item.ToLower().StartsWith(UID + "="))
                    {
                        result = item.Substring(UID.Length + 1);
                        break;
                    }
                    else if (isCloud &&item.ToLower().StartsWith(DISPLAY_NAME + "="))
                    {
                        result = item.Substring(DISPLAY_NAME.Length + 1);
                        break;
                    }
                }
                return result;
			}
		}

        /// <summary>
        /// Host name
        /// </summary>
		public string Dc
		{
			get
			{
                var result = string.Empty;
                bool isFirstValue = true;
				foreach (var item in rdns)
				{
					if (item.ToLower().StartsWith(DC + "="))
					{
                        if(!isFirstValue)
                        {
                            // The dc values are joined with dots in order, so "dc=example,dc=com"
                            // gives "example.com".
                            result += ".";
                        }
						result += item.Substring(DC.Length + 1);
                        isFirstValue = false;
                    }
				}
                return result;
			}
		}

        /// <summary>
        /// Serial (AccountIdentificator)
        /// </summary>
		public string Serial
		{
			get
			{
                var result = string.Empty;
                bool isFirstValue = true;
				foreach (var item in rdns)
				{
					if (item.ToLower().StartsWith(SERIAL + "="))
					{
						if(!isFirstValue)
						{
                            result += ".";
                        }
                        result += item.Substring(SERIAL.Length + 1);
                        isFirstValue = false;
                    }
				}
                return result;
			}
		}

		public string BaseDN
		{
			get
			{
                var result = String.Empty;
                bool isFirstValue = true;
                var isCloud = Config.CloudMode;

                foreach (var item in rdns)
                {
                    // Keeps every RDN except the user one, so "uid=jo,dc=ex,dc=com" gives
                    // "dc=ex,dc=com".
                    if (!item.ToLower().StartsWith(UID + "=") && (!isCloud || !item.ToLower().StartsWith(DISPLAY_NAME + "=")))
                    {
                        if (!isFirstValue)
                        {
                            result += ",";
                        }
                        result += item;
                        isFirstValue = false;
                    }
                }
                return result;
			}
		}


		public override string ToString()
		{
			string result = String.Empty;
			bool isFirstValue = true;
			foreach (var item in rdns)
			{
				if (!isFirstValue)
				{
					result += ",";
				}
				// RDNs are rejoined in their trimmed form, without the escaping backslashes.
				result += item;
				isFirstValue = false;
			}
			return result;
		}

	}
}
