/*
 * Reads the outer layers of an LDAP message: the sequence header that gives the message length,
 * the message ID, and the application tag that names the operation along with the operation's own
 * length.
 */
using quaravan.LdapProxy.Ldap.Asn1;
using System.IO;

namespace quaravan.LdapProxy.Ldap
{
	internal sealed class LdapParser : Asn1BerReader
	{
		internal int ReadLDAPMessageLength(Stream stream)
		{
			int result = 0;
			try
			{
				// The message length is not yet known, so the budget starts unbounded.
				int count = int.MaxValue;
				var ident = ReadIdentifier(stream, ref count);

                if (ident.Class == Asn1Class.Universal && !ident.Primitive && ident.TagNumber == (int)Asn1Tag.Sequence)
				{
					result = ReadLength(stream, ref count);
				}
				else
				{
					throw new InvalidDataException("Wrong message start");
				}
			}
			catch (EndOfStreamException)
			{
				// A stream that ends before a full header yields 0 instead of an exception.
				result = 0;
			}
			return result;
		}

		internal int ReadMessageID(Stream stream, ref int count)
		{
			int result = 0;
			var ident = ReadIdentifier(stream, ref count);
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

		internal int ReadProtocolOp(Stream stream, ref int count, out int requestLength)
		{
			int result = 0;
			requestLength = 0;
			var ident = ReadIdentifier(stream, ref count);
			if (count > 0 && ident.Class == Asn1Class.Application)
			{
				requestLength = ReadLength(stream, ref count);
				// Any application tag is accepted, and the tag number is returned as the operation
				// code for the caller to dispatch.
				result = ident.TagNumber;
			}
			else
			{
				throw new InvalidDataException();
			}
			return result;
		}
	}
}
