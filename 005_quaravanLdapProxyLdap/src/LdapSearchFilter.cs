/*
 * Reads one search filter identifier and builds the matching filter object, which then reads its
 * own body from the same stream and budget.
 */
using quaravan.LdapProxy.Ldap.Asn1;
using System.IO;

namespace quaravan.LdapProxy.Ldap
{
	internal sealed class LdapSearchFilter : Asn1BerReader
	{
		public LdapFilter GetFilter(Stream stream, ref int count)
		{
			var ident = ReadIdentifier(stream, ref count);
			if (ident.Class == Asn1Class.ContextSpec)
			{
				// Tags 0 to 9 follow the LDAP filter choices, and the tag number alone picks the
				// class.
				switch (ident.TagNumber)
				{
					case 0: // And
						return new LdapAndFilter(stream, ref count);
					case 1: // Or
						return new LdapOrFilter(stream, ref count);
					case 2: // Not
						return new LdapNotFilter(stream, ref count);
					case 3: // Equality Match
						return new LdapEqualityMatchFilter(stream, ref count);
					case 4: // Substrings
						return new LdapSubstringsFilter(stream, ref count);
					case 5: // Greater Or Equal
						return new LdapGreaterOrEqualFilter(stream, ref count);
					case 6: // Less Or Equal
						return new LdapLessOrEqualFilter(stream, ref count);
					case 7: // Present
						return new LdapPresentFilter(stream, ref count);
					case 8: // ApproxMatch
						return new LdapApproxMatchFilter(stream, ref count);
					case 9: // ExtensibleMatch
						return new LdapExtensibleMatchFilter(stream, ref count);
				}
			}
			// A non-context class or an unknown tag returns null, and the identifier has already
			// been consumed.
			return null;
		}
	}
}
