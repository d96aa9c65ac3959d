/*
 * Encodes one search result entry message: a SEQUENCE of the message ID and an application-tagged
 * SearchResultEntry. The entry holds the object name and a SEQUENCE of partial attributes.
 * AddAttribute encodes each attribute at once, so values added to an LdapPartialAttribute
 * afterwards are not included.
 */
using System;
using System.Collections.Generic;
using quaravan.LdapProxy.Ldap.Asn1;

namespace quaravan.LdapProxy.Ldap {
	/// <summary>
	/// Class LdapSearchResultEntry
	/// </summary>
	internal sealed class LdapSearchResultEntry {
		/// <summary>
		/// Gets or sets the message identifier.
		/// </summary>
		/// <value>The message identifier.</value>
		public int MessageID { get; set; }
		/// <summary>
		/// Gets or sets the name of the object.
		/// </summary>
		/// <value>The name of the object.</value>
		public string ObjectName { get; set; }
		private List<Byte[]> attributes = new List<Byte[]>();
		/// <summary>
		/// Initializes a new instance of the <see cref="LdapSearchResultEntry"/> class.
		/// </summary>
		/// <param name="messageID">The message identifier.</param>
		public LdapSearchResultEntry(int messageID) {
			this.MessageID = messageID;
		}
		/// <summary>
		/// Adds the attribute.
		/// </summary>
		/// <param name="attribute">The attribute.</param>
		public void AddAttribute(LdapPartialAttribute attribute) {
			this.attributes.Add(attribute.GetBytes());
		}
		/// <summary>
		/// Gets the bytes.
		/// </summary>
		/// <returns>System.Byte[].</returns>
		public Byte[] GetBytes() {
			// A null ObjectName is encoded as an empty string.
			Byte[] objectName = new LdapString(this.ObjectName ?? string.Empty).GetLdapValue();
			// Attributes keep the order in which they were added.
			Byte[] attributeList = new LdapSequence().GetLdapValue(this.attributes.ToArray());
			Byte[] searchResultEntry = new LdapApplication(LdapApplicationTag.SearchResultEntry).GetLdapValue(objectName, attributeList);
			Byte[] messageID = new LdapInteger(this.MessageID).GetLdapValue();
			return new LdapSequence().GetLdapValue(messageID, searchResultEntry);
		}
	}
}
