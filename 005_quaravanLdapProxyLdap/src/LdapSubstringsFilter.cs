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
				int length = ReadLength(stream, ref count);
				if (length > 0) {
					Asn1Identifier identifier = ReadIdentifier(stream, ref count);
					if (count > 0 && identifier.Class == Asn1Class.Universal && identifier.Primitive == true && identifier.TagNumber == (int)Asn1Tag.OctetString) {
						int valueLength = ReadLength(stream, ref count);
						if (valueLength > 0) {
							string value = string.Empty;

							ReadContent(stream, valueLength, ref count, out value);
							Type = value;

							Asn1Identifier identifier2 = ReadIdentifier(stream, ref count);
							if (identifier2.Class == Asn1Class.Universal && identifier2.Primitive == false && identifier2.TagNumber == (int)Asn1Tag.Sequence) {
								int length2 = ReadLength(stream, ref count);
								while(count > 0 && length2 > 0) {
									int curCount = count;
									Asn1Identifier identifier3 = ReadIdentifier(stream, ref count);
									if (identifier3.Class == Asn1Class.ContextSpec) {
										int valueLength2 = ReadLength(stream, ref count);
										string value2 = string.Empty;
										ReadContent(stream, valueLength2, ref count, out value2);
										switch (identifier3.TagNumber) {
											case 0:
												// ;Attribute Value
												Initial = value2;
												break;
											case 1:
												// ;Attribute Value
												any.Add(value2);
												break;
											case 2:
												// ;Attribute Value
												Final = value2;
												break;
										}
										length2 -= (curCount - count);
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
			string str = LdapFilterEscape.Escape(Initial) + '*';
			foreach(string value in any) {
				str += LdapFilterEscape.Escape(value) + '*';
			}
			str += LdapFilterEscape.Escape(Final);

			return String.Format("({0}={1})", LdapFilterEscape.Escape(Type), str);
		}
	}
}
