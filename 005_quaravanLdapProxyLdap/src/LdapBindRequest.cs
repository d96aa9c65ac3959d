/*
 * Decodes the body of an LDAP bind request from a stream. The count parameter carries the bytes of
 * the request still unread, and each read lowers it. Fields are taken strictly in wire order:
 * version, name, authentication choice, then the simple password, and finally any controls while
 * bytes remain. The name is parsed as a DistinguishedName. In cloud mode its serial part is also
 * stored, and an empty serial is logged but not rejected. A SASL choice ends construction with an
 * exception that names the mechanism.
 */
using quaravan.Core.App;
using quaravan.LdapProxy.Ldap.Asn1;
using quaravan.LdapProxy.Log;
using System;
using System.IO;

namespace quaravan.LdapProxy.Ldap
{
	internal sealed class LdapBindRequest : Asn1BerReader
	{
		public int LdapVersion { get; private set; }
		public DistinguishedName Dn { get; private set; }
		public string Password { get; private set; }
		public string Serial { get; private set; }

		/// <summary>
		/// Keep the order of reads as it is, because each helper expects the stream positioned just
		/// after the previous element.
		/// </summary>
		public LdapBindRequest(Stream stream, ref int count)
		{
			LdapVersion = ReadVersion(stream, ref count);
			var name = ReadName(stream, ref count);
			Dn = new DistinguishedName(name);

			if(Config.CloudMode)
			{
                if(String.IsNullOrEmpty(Dn.Serial))
				{
                    Logger.System().Error("Error while reading serial. Name=" + name);
                }
                Serial = Dn.Serial;
            }

			if (IsAuthSasl(stream, ref count))
			{
				// SASL - not supported
				var mechanism = ReadSaslMechanism(stream, ref count);
				// An empty mechanism yields "SASL authentication is not supported", and a
				// mechanism such as PLAIN yields "PLAIN (SASL) authentication is not supported".
				throw new Exception(String.Format("{0} authentication is not supported", (mechanism == "" ? "SASL" : mechanism + " (SASL)")));
			}
			else
			{
				// Simple
				Password = ReadPassword(stream, ref count);

				if (count > 0)
				{
					// Controls
					new LdapControlList().GetControls(stream, ref count);
				}
			}
		}

		private int ReadVersion(Stream stream, ref int count)
		{
			int result = 0;
			var ident = ReadIdentifier(stream, ref count);

			// A version integer that is present but has zero length leaves the version at 0.
			if (count > 0 && ident.Class == Asn1Class.Universal && ident.Primitive && ident.TagNumber == (int)Asn1Tag.Integer)
			{
				var len = ReadLength(stream, ref count);
				if (len > 0)
				{
					ReadContent(stream, len, ref count, out result);
				}
			}
			else
			{
				throw new InvalidDataException();
			}
			return result;
		}

		private string ReadName(Stream stream, ref int count)
		{
			string result = String.Empty;
			var ident = ReadIdentifier(stream, ref count);
			if (count > 0 && ident.Class == Asn1Class.Universal && ident.Primitive && ident.TagNumber == (int)Asn1Tag.OctetString)
			{
				var len = ReadLength(stream, ref count);
				if (len > 0)
				{
					ReadContent(stream, len, ref count, out result);
				}
			}
			else
			{
				throw new InvalidDataException();
			}
			return result;
		}

		private bool IsAuthSasl(Stream stream, ref int count)
		{
			bool result = true;
			var ident = ReadIdentifier(stream, ref count);
			if (count > 0 && ident.Class == Asn1Class.ContextSpec)
			{
				// Only context tag 3 selects SASL. Any other context-specific tag is read as
				// simple authentication.
				result = ident.TagNumber == 3; // SASL
			}
			else
			{
				throw new InvalidDataException();
			}
			return result;
		}

		private string ReadPassword(Stream stream, ref int count)
		{
			string result = String.Empty;
			// IsAuthSasl has already consumed the identifier, so only the length and content
			// remain. A zero length gives an empty password.
			var len = ReadLength(stream, ref count);
			if (len > 0)
			{
				ReadContent(stream, len, ref count, out result);
			}
			return result;
		}

		private string ReadSaslMechanism(Stream stream, ref int count)
		{
			string result = String.Empty;
			var len = ReadLength(stream, ref count);
			if (len > 0)
			{
				var startCount = count;
				var ident = ReadIdentifier(stream, ref count);
				var mechanismLength = ReadLength(stream, ref count);
				if (mechanismLength > 0 && count > 0 && ident.Class == Asn1Class.Universal && ident.Primitive && ident.TagNumber == (int)Asn1Tag.OctetString)
				{
					ReadContent(stream, mechanismLength, ref count, out result);
					// startCount - count is the number of bytes the mechanism used. If that is
					// fewer than len, credentials follow, and they are read only to move past
					// them.
					if ((startCount - count) < len)
					{
						// next parameter is present
						var credentialsIdent = ReadIdentifier(stream, ref count);
						var credentialsLength = ReadLength(stream, ref count);
						if (credentialsLength > 0 && count > 0 && credentialsIdent.Class == Asn1Class.Universal && credentialsIdent.Primitive && credentialsIdent.TagNumber == (int)Asn1Tag.OctetString)
						{
							var credentials = string.Empty;
							ReadContent(stream, credentialsLength, ref count, out credentials);
						}
					}
				}
			}
			return result;
		}
	}
}
