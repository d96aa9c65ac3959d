/*
 * Decodes the body of a search request from a BER stream in a fixed order: base object, scope,
 * alias dereferencing, size limit, time limit, types-only flag, filter, requested attributes, then
 * any trailing controls. Each Read helper checks for the universal tag it expects and throws
 * InvalidDataException if it finds another. All of the helpers share the ref count of remaining
 * bytes, so the calls must stay in this order. In cloud mode the constructor also extracts a
 * serial from the base object.
 */
using quaravan.LdapProxy.Ldap.Asn1;
using quaravan.LdapProxy.Log;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;

namespace quaravan.LdapProxy.Ldap {
	using quaravan.Core;
	using quaravan.Core.Misc;
	using quaravan.Core.App;
	/// <summary>
	/// Class LdapSearchRequest
	/// </summary>
	internal sealed class LdapSearchRequest : Asn1BerReader {
		/// <summary>
		/// Gets or sets the base object.
		/// </summary>
		/// <value>The base object.</value>
		public String BaseObject { get; private set; }
		/// <summary>
		/// Gets or sets the scope.
		/// </summary>
		/// <value>The scope.</value>
		public SearchScope Scope { get; private set; }
		/// <summary>
		/// Gets or sets the alias.
		/// </summary>
		/// <value>The alias.</value>
		public DereferenceAlias DerefAlias { get; private set; }
		/// <summary>
		/// Gets or sets the size limit.
		/// </summary>
		/// <value>The size limit.</value>
		public Int32 SizeLimit { get; private set; }
		/// <summary>
		/// Gets or sets the time limit.
		/// </summary>
		/// <value>The time limit.</value>
		public Int32 TimeLimit { get; private set; }
		/// <summary>
		/// Gets or sets the type only.
		/// </summary>
		/// <value>The type only.</value>
		public Boolean TypesOnly { get; private set; }
		/// <summary>
		/// Gets or sets the filter.
		/// </summary>
		/// <value>The filter.</value>
		public LdapFilter Filter { get; private set; }
		/// <summary>
		/// Gets or sets the attributes.
		/// </summary>
		/// <value>The attributes.</value>
		public List<string> Attributes { get; private set; }

		/// <summary>
		/// Gets or sets the serial.
		/// </summary>
		/// <value>The serial.</value>
		public String Serial { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="LdapSearchRequest"/> class.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <param name="count">The count.</param>
		public LdapSearchRequest(Stream stream, ref int count) {
			// The base object is read first, and the serial extraction below depends on it.
			this.BaseObject = ReadBaseObject(stream, ref count);
			if(Config.CloudMode)
				try {
					// Takes the text after the first "serial=" up to the next "serial=" or the
					// end, so "cn=x,serial=123" yields "123". If "serial=" is absent, the index
					// throws, the error is logged and Serial stays null.
					this.Serial = this.BaseObject.Split(new String[] { "serial=" }, StringSplitOptions.None)[1];
				} catch (Exception ex) {
					Logger.System().Error("Error while reading serial. BaseObject=" + this.BaseObject + " Exception=" + ex);
					EventLogger.Info("event.ldap.serial.error");
				}
			this.Scope = ReadScope(stream, ref count);
			this.DerefAlias = ReadDerefAliases(stream, ref count);
			this.SizeLimit = ReadSizeLimit(stream, ref count);
			this.TimeLimit = ReadTimeLimit(stream, ref count);
			this.TypesOnly = ReadTypeOnly(stream, ref count);
			// LdapSearchFilter parses the filter tree recursively and consumes exactly its bytes
			// before the attribute list is read.
			this.Filter = new LdapSearchFilter().GetFilter(stream, ref count);
			this.Attributes = ReadAttributes(stream, ref count);
			// Any bytes left after the attribute list are parsed as controls. The parsed result is
			// discarded, but the stream is still consumed.
			if (count > 0) {
				new LdapControlList().GetControls(stream, ref count);
			}
		}

		/// <summary>
		/// Reads the base object.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <param name="count">The count.</param>
		/// <returns>System.String.</returns>
		/// <exception cref="InvalidDataException"></exception>
		private String ReadBaseObject(Stream stream, ref int count) {
			// Stays empty when the OCTET STRING has zero length.
			String baseObject = string.Empty;

			Asn1Identifier identifier = ReadIdentifier(stream, ref count);
			// The base object must be a universal primitive OCTET STRING. Any other tag, or no
			// bytes left after the tag, throws.
			if (count > 0 && identifier.Class == Asn1Class.Universal && identifier.Primitive == true && identifier.TagNumber == (int)Asn1Tag.OctetString) {
				int length = ReadLength(stream, ref count);
				if (length > 0) {
					ReadContent(stream, length, ref count, out baseObject);
				}
			} else {
				throw new InvalidDataException();
			}

			return baseObject;
		}

		/// <summary>
		/// Reads the scope.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <param name="count">The count.</param>
		/// <returns>SearchScope.</returns>
		/// <exception cref="InvalidDataException"></exception>
		private SearchScope ReadScope(Stream stream, ref int count) {
			int intScope = 0;

			Asn1Identifier identifier = ReadIdentifier(stream, ref count);
			if (count > 0 && identifier.Class == Asn1Class.Universal && identifier.Primitive == true && identifier.TagNumber == (int)Asn1Tag.Enumerated) {
				int length = ReadLength(stream, ref count);
				if (length > 0) {
					ReadContent(stream, length, ref count, out intScope);
				}
			} else {
				throw new InvalidDataException();
			}

			// Maps the wire values to System.DirectoryServices.SearchScope: 0 is Base, 1 is
			// OneLevel, and 2 or any unknown value is Subtree. Zero-length content leaves 0 and so
			// gives Base.
			switch (intScope) {
				case 1:
					return SearchScope.OneLevel;
				case 0:
					return SearchScope.Base;
				case 2:
				default:
					return SearchScope.Subtree;
			}
		}

		/// <summary>
		/// Reads the derefaliases.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <param name="count">The count.</param>
		/// <returns>DereferenceAlias.</returns>
		/// <exception cref="InvalidDataException"></exception>
		private DereferenceAlias ReadDerefAliases(Stream stream, ref int count) {
			int intDerefAliases = 0;

			Asn1Identifier identifier = ReadIdentifier(stream, ref count);
			if (count > 0 && identifier.Class == Asn1Class.Universal && identifier.Primitive == true && identifier.TagNumber == (int)Asn1Tag.Enumerated) {
				int length = ReadLength(stream, ref count);
				if (length > 0) {
					ReadContent(stream, length, ref count, out intDerefAliases);
				}
			} else {
				throw new InvalidDataException();
			}

			// Maps 1 to InSearching, 2 to FindingBaseObject and 3 to Always. Zero, an empty
			// element or any other value falls back to Never.
			switch (intDerefAliases) {
				case 1:
					return DereferenceAlias.InSearching;
				case 2:
					return DereferenceAlias.FindingBaseObject;
				case 3:
					return DereferenceAlias.Always;
				case 0:
				default:
					return DereferenceAlias.Never;
			}
		}

		/// <summary>
		/// Reads the size limit.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <param name="count">The count.</param>
		/// <returns>System.Int32.</returns>
		/// <exception cref="InvalidDataException"></exception>
		private int ReadSizeLimit(Stream stream, ref int count) {
			// Stays 0 when the INTEGER has zero length.
			int sizeLimit = 0;

			Asn1Identifier identifier = ReadIdentifier(stream, ref count);
			if (count > 0 && identifier.Class == Asn1Class.Universal && identifier.Primitive == true && identifier.TagNumber == (int)Asn1Tag.Integer) {
				int length = ReadLength(stream, ref count);
				if (length > 0) {
					ReadContent(stream, length, ref count, out sizeLimit);
				}
			} else {
				throw new InvalidDataException();
			}
			return sizeLimit;
		}

		/// <summary>
		/// Reads the time limit.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <param name="count">The count.</param>
		/// <returns>System.Int32.</returns>
		/// <exception cref="InvalidDataException"></exception>
		private int ReadTimeLimit(Stream stream, ref int count) {
			// Handles the INTEGER the same way as the size limit, so zero length leaves 0.
			int timeLimit = 0;

			Asn1Identifier identifier = ReadIdentifier(stream, ref count);
			if (count > 0 && identifier.Class == Asn1Class.Universal && identifier.Primitive == true && identifier.TagNumber == (int)Asn1Tag.Integer) {
				int length = ReadLength(stream, ref count);
				if (length > 0) {
					ReadContent(stream, length, ref count, out timeLimit);
				}
			} else {
				throw new InvalidDataException();
			}
			return timeLimit;
		}

		/// <summary>
		/// Reads the type only.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <param name="count">The count.</param>
		/// <returns>System.Boolean.</returns>
		/// <exception cref="InvalidDataException"></exception>
		private bool ReadTypeOnly(Stream stream, ref int count) {
			// Starts as true, so a zero-length BOOLEAN is read as types-only.
			bool typeOnly = true;

			Asn1Identifier identifier = ReadIdentifier(stream, ref count);
			if (count > 0 && identifier.Class == Asn1Class.Universal && identifier.Primitive == true && identifier.TagNumber == (int)Asn1Tag.Bool) {
				int length = ReadLength(stream, ref count);
				if (length > 0) {
					ReadContent(stream, length, ref count, out typeOnly);
				}
			} else {
				throw new InvalidDataException();
			}
			return typeOnly;
		}

		/// <summary>
		/// Reads the attributes.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <param name="count">The count.</param>
		/// <returns>System.Collections.Generic.List&lt;System.String&gt;.</returns>
		/// <exception cref="InvalidDataException"></exception>
		private List<String> ReadAttributes(Stream stream, ref int count) {
			List<String> attributes = new List<String>();

			Asn1Identifier identifier = ReadIdentifier(stream, ref count);
			// The attribute list must be a constructed SEQUENCE. Each element's own tag is read
			// but not checked.
			if (count > 0 && identifier.Class == Asn1Class.Universal && identifier.Primitive == false && identifier.TagNumber == (int)Asn1Tag.Sequence) {
				int length = ReadLength(stream, ref count);
				if (length > 0) {
					int curCount = count;

					// The loop runs at least once and stops when the bytes taken since curCount
					// reach length. For example, length 8 holding "cn" and "sn" (each 1 tag byte,
					// 1 length byte and 2 content bytes) ends after two passes.
					do {
						this.ReadIdentifier(stream, ref count);

						int elementlength = this.ReadLength(stream, ref count);
						string element;
						this.ReadContent(stream, elementlength, ref count, out element);
						// Empty names are dropped, so a zero-length element adds nothing to the
						// list.
						if (!string.IsNullOrEmpty(element)) {
							attributes.Add(element);
						}
					} while ((curCount - count) < length);
				}
			} else {
				throw new InvalidDataException();
			}
			return attributes;
		}
	}
}
