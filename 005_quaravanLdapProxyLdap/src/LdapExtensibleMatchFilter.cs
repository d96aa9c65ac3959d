/*
 * Parses an extensible-match filter whose parts arrive as context-specific tagged elements in any
 * order, and rebuilds the filter text. The properties start empty or false, so absent parts print
 * as nothing.
 */
using quaravan.LdapProxy.Ldap.Asn1;
using System;
using System.IO;

namespace quaravan.LdapProxy.Ldap {
	/// <summary>
	/// Class LdapExtensibleMatchFilter
	/// </summary>
	internal sealed class LdapExtensibleMatchFilter : Asn1BerReader, LdapFilter {
		/// <summary>
		/// Gets or sets the matching rule.
		/// </summary>
		/// <value>The matching rule.</value>
		public String MatchingRule { get; private set; }

		/// <summary>
		/// Gets or sets the type.
		/// </summary>
		/// <value>The type.</value>
		public String Type { get; private set; }

		/// <summary>
		/// Gets or sets the match value.
		/// </summary>
		/// <value>The match value.</value>
		public String MatchValue { get; private set; }

		/// <summary>
		/// Gets or sets a value indicating whether [dn attributes].
		/// </summary>
		/// <value><c>true</c> if [dn attributes]; otherwise, <c>false</c>.</value>
		public Boolean DnAttributes { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="LdapExtensibleMatchFilter"/> class.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <param name="count">The count.</param>
		/// <exception cref="InvalidDataException"></exception>
		public LdapExtensibleMatchFilter(Stream stream, ref int count) {
			this.MatchingRule = string.Empty;
			this.Type = string.Empty;
			this.MatchValue = string.Empty;
			this.DnAttributes = false;
			if (count > 0) {
				int length = ReadLength(stream, ref count);
				// Each pass reads one tagged element and subtracts the bytes it took, measured as
				// the drop in count, from length. A tag that is not context-specific throws
				// InvalidDataException.
				while(count > 0 && length > 0) {
					int curCount = count;
					Asn1Identifier identifier = ReadIdentifier(stream, ref count);
					if (identifier.Class == Asn1Class.ContextSpec) {
						int valueLength = ReadLength(stream, ref count);
						if (valueLength > 0) {
							// Tags 1 to 4 hold the matching rule, attribute type, match value and
							// dnAttributes flag. Any other tag number is still read and then
							// dropped, so the byte count stays right. A repeated tag overwrites
							// the earlier value.
							switch (identifier.TagNumber) {
								case 1:
									String matchingRule;
									ReadContent(stream, valueLength, ref count, out matchingRule);
									MatchingRule = matchingRule;
									break;
								case 2:
									String type;
									ReadContent(stream, valueLength, ref count, out type);
									Type = type;
									break;
								case 3:
									String matchValue;
									ReadContent(stream, valueLength, ref count, out matchValue);
									MatchValue = matchValue;
									break;
								case 4:
									Boolean dnAttributes;
									ReadContent(stream, valueLength, ref count, out dnAttributes);
									DnAttributes = dnAttributes;
									break;
								default:
									String ignored;
									ReadContent(stream, valueLength, ref count, out ignored);
									break;
							}
						}
						// Also runs for zero-length elements, whose tag and length bytes still
						// count against length.
						length -= (curCount - count);
					} else {
						throw new InvalidDataException();
					}
				}
			}
		}

		/// <summary>
		/// Converts to string.
		/// </summary>
		/// <returns>System.String.</returns>
		public override string ToString() {
			// Prints the type, then an optional ":dn", then an optional ":rule", then ":=value".
			// For example, type cn, DnAttributes true, rule caseExactMatch and value x give
			// "(cn:dn:caseExactMatch:=x)".
			return String.Format("({0}{1}{2}:={3})", LdapFilterEscape.Escape(Type), DnAttributes ? ":dn" : String.Empty, String.IsNullOrEmpty(MatchingRule) ? String.Empty : ":" + LdapFilterEscape.Escape(MatchingRule), LdapFilterEscape.Escape(MatchValue));
		}
	}
}
