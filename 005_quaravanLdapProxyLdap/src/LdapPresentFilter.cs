/*
 * Parses a presence filter and prints it as "(desc=*)". Its whole content is the attribute
 * description, with no inner tag.
 */
using System;
using System.IO;

using quaravan.LdapProxy.Ldap.Asn1;

namespace quaravan.LdapProxy.Ldap {
	/// <summary>
	/// Class LdapPresentFilter
	/// </summary>
	internal sealed class LdapPresentFilter : Asn1BerReader, LdapFilter {
		/// <summary>
		/// Gets or sets the attribute desc.
		/// </summary>
		/// <value>The attribute desc.</value>
		public String AttributeDesc { get; private set; }
		/// <summary>
		/// Initializes a new instance of the <see cref="LdapPresentFilter"/> class.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <param name="count">The count.</param>
		/// <exception cref="InvalidDataException"></exception>
		public LdapPresentFilter(Stream stream, ref int count) {
			if (count > 0) {
				// The caller has already read the identifier, and this length covers only the
				// description bytes.
				int length = ReadLength(stream, ref count);
				if (length > 0) {
					String attributeDesc = String.Empty;
					ReadContent(stream, length, ref count, out attributeDesc);
					AttributeDesc = attributeDesc;
				}
			}
		}

		/// <summary>
		/// Converts to string.
		/// </summary>
		/// <returns>System.String.</returns>
		public override string ToString() {
			// The '*' is written outside Escape so it acts as the presence wildcard, while a '*'
			// inside the description is escaped. An unset description prints as "(=*)".
			return String.Format("({0}=*)", LdapFilterEscape.Escape(AttributeDesc));
		}
	}
}
