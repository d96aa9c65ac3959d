/*
 * Parses the shared body of the comparison filters: a length, then two OCTET STRING elements
 * holding the attribute description and the assertion value. Both are trimmed of surrounding
 * whitespace. Subclasses only supply the operator that ToString prints.
 */
using quaravan.LdapProxy.Ldap.Asn1;
using System;
using System.IO;

namespace quaravan.LdapProxy.Ldap {
	/// <summary>
	/// Class AttributeValueAssertion
	/// </summary>
	internal abstract class AttributeValueAssertion : Asn1BerReader {
		/// <summary>
		/// Gets or sets the attribute desc.
		/// </summary>
		/// <value>The attribute desc.</value>
		public String AttributeDesc { get; private set; }

		/// <summary>
		/// Gets or sets the attribute value.
		/// </summary>
		/// <value>The attribute value.</value>
		public String AttributeValue { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="AttributeValueAssertion"/> class.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <param name="count">The count.</param>
		/// <exception cref="InvalidDataException"></exception>
		public AttributeValueAssertion(Stream stream, ref int count) {
			// Parsing begins at the length and not at a tag, so the caller must already have read
			// this filter's own identifier. count holds the number of bytes still available and
			// falls as bytes are read.
			if (count > 0) {
				int length = ReadLength(stream, ref count);
				if (length > 0) {
					String value = String.Empty;
					Asn1Identifier identifier = ReadIdentifier(stream, ref count);
					// Any element other than a universal primitive OCTET STRING, or running out of
					// bytes after the tag, throws InvalidDataException. A zero-length description
					// leaves AttributeDesc null.
					if (count > 0 && identifier.Class == Asn1Class.Universal && identifier.Primitive == true && identifier.TagNumber == (int)Asn1Tag.OctetString) {
						int valueLength = ReadLength(stream, ref count);
						if (valueLength > 0) {
							ReadContent(stream, valueLength, ref count, out value);
							this.AttributeDesc = value.Trim();
						}
					} else {
						throw new InvalidDataException();
					}

					// The value element must follow the description directly and obeys the same
					// tag rule. An empty value leaves AttributeValue null, which
					// LdapFilterEscape.Escape later prints as an empty string.
					value = String.Empty;
					Asn1Identifier valueIdentifier = ReadIdentifier(stream, ref count);
					if (count > 0 && valueIdentifier.Class == Asn1Class.Universal && valueIdentifier.Primitive == true && valueIdentifier.TagNumber == (int)Asn1Tag.OctetString) {
						int valueLength = ReadLength(stream, ref count);
						if (valueLength > 0) {
							ReadContent(stream, valueLength, ref count, out value);
							this.AttributeValue = value.Trim();
						}
					} else {
						throw new InvalidDataException();
					}
				}
			}
		}
	}
}
