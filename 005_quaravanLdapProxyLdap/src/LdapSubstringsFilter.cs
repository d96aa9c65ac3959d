/*
 * Parses a substrings filter and rebuilds its wildcard text. The filter is an attribute type OCTET
 * STRING followed by a SEQUENCE of context-tagged pieces: tag 0 is the initial piece, 1 an any
 * piece and 2 the final piece. Any pieces keep their order in a list, while a repeated initial or
 * final piece replaces the earlier one.
 */
using quaravan.LdapProxy.Ldap.Asn1;
using System;
using System.Collections.Generic;
using System.IO;

namespace quaravan.LdapProxy.Ldap {
	/// <summary>
	/// Class LdapSubstringsFilter
	/// </summary>
	internal sealed class LdapSubstringsFilter : Asn1BerReader, LdapFilter {
		/// <summary>
		/// Gets or sets the type.
		/// </summary>
		/// <value>The type.</value>
		public string Type { get; private set; }
		/// <summary>
		/// Gets or sets the initial.
		/// </summary>
		/// <value>The initial.</value>
		public string Initial { get; private set; }
		/// <summary>
		/// Gets or sets any.
		/// </summary>
		/// <value>Any.</value>
		public List<string> Any { get { return any; } }
		/// <summary>
		/// Gets or sets the final.
		/// </summary>
		/// <value>The final.</value>
		public string Final { get; private set; }
		private List<string> any = new List<string>();

		/// <summary>
		/// Initializes a new instance of the <see cref="LdapSubstringsFilter"/> class.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <param name="count">The count.</param>
		/// <exception cref="InvalidDataException"></exception>
		public LdapSubstringsFilter(Stream stream, ref int count) {
			if (count > 0) {
				// The caller has already read this filter's identifier, so parsing begins at its
				// length.
				int length = ReadLength(stream, ref count);
				if (length > 0) {
					Asn1Identifier identifier = ReadIdentifier(stream, ref count);
					// The type must be a universal primitive OCTET STRING, otherwise
					// InvalidDataException is thrown.
					if (count > 0 && identifier.Class == Asn1Class.Universal && identifier.Primitive == true && identifier.TagNumber == (int)Asn1Tag.OctetString) {
						int valueLength = ReadLength(stream, ref count);
						if (valueLength > 0) {
							string value = string.Empty;

							ReadContent(stream, valueLength, ref count, out value);
							Type = value;

							Asn1Identifier substringsIdentifier = ReadIdentifier(stream, ref count);
							// The pieces must sit in a constructed SEQUENCE, and any other tag
							// throws.
							if (substringsIdentifier.Class == Asn1Class.Universal && substringsIdentifier.Primitive == false && substringsIdentifier.TagNumber == (int)Asn1Tag.Sequence) {
								int substringsLength = ReadLength(stream, ref count);
								// Each pass reads one piece and subtracts its consumed bytes,
								// measured as the drop in count, from substringsLength until the
								// sequence is used up.
								while(count > 0 && substringsLength > 0) {
									int curCount = count;
									Asn1Identifier substringIdentifier = ReadIdentifier(stream, ref count);
									if (substringIdentifier.Class == Asn1Class.ContextSpec) {
										int substringLength = ReadLength(stream, ref count);
										string substring = string.Empty;
										ReadContent(stream, substringLength, ref count, out substring);
										// Tag numbers outside 0 to 2 are still read and then
										// dropped, which keeps the byte count right. A
										// non-context-specific tag throws instead.
										switch (substringIdentifier.TagNumber) {
											case 0:
												// ;Attribute Value
												Initial = substring;
												break;
											case 1:
												// ;Attribute Value
												any.Add(substring);
												break;
											case 2:
												// ;Attribute Value
												Final = substring;
												break;
										}
										substringsLength -= (curCount - count);
									} else {
										throw new InvalidDataException();
									}
								}
							} else {
								throw new InvalidDataException();
							}
						}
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
			// A '*' always follows the initial piece and each any piece, and escaping keeps a
			// literal '*' inside a value distinct from these. For example, Initial "ab", Any ["c"]
			// and no Final give "ab*c*", printed as "(cn=ab*c*)".
			string str = LdapFilterEscape.Escape(Initial) + '*';
			foreach(string value in any) {
				str += LdapFilterEscape.Escape(value) + '*';
			}
			str += LdapFilterEscape.Escape(Final);

			return String.Format("({0}={1})", LdapFilterEscape.Escape(Type), str);
		}
	}
}
