/*
 * Encodes the message that closes a search: a SEQUENCE of the message ID and an application-tagged
 * SearchResultDone. That operation holds the result code, matched DN and diagnostic message. The
 * constructor defaults to success with empty strings.
 */
using quaravan.LdapProxy.Ldap.Asn1;

namespace quaravan.LdapProxy.Ldap {
	/// <summary>
	/// Class LdapSearchResultDone
	/// </summary>
	internal sealed class LdapSearchResultDone {
		/// <summary>
		/// Gets or sets the message identifier.
		/// </summary>
		/// <value>The message identifier.</value>
		public int MessageID { get; set; }
		/// <summary>
		/// Gets or sets the error code.
		/// </summary>
		/// <value>The error code.</value>
		public LdapResultCode ErrorCode { get; set; }
		/// <summary>
		/// Gets or sets the error message.
		/// </summary>
		/// <value>The error message.</value>
		public string ErrorMessage { get; set; }
		/// <summary>
		/// Gets or sets the matched dn.
		/// </summary>
		/// <value>The matched dn.</value>
		public string MatchedDN { get; set; }
		/// <summary>
		/// Initializes a new instance of the <see cref="LdapSearchResultDone"/> class.
		/// </summary>
		/// <param name="messageID">The message ID.</param>
		public LdapSearchResultDone(int messageID) {
			this.MessageID = messageID;
			this.ErrorCode = LdapResultCode.Success;
			this.ErrorMessage = string.Empty;
			this.MatchedDN = string.Empty;
		}

		/// <summary>
		/// Gets the bytes.
		/// </summary>
		/// <returns>byte[].</returns>
		public byte[] GetBytes() {
			// Null strings are encoded as empty strings.
			byte[] matchedDN = new LdapString(this.MatchedDN ?? string.Empty).GetLdapValue();
			byte[] errorCode = new LdapEnumeration((int)this.ErrorCode).GetLdapValue();
			byte[] errorMessage = new LdapString(this.ErrorMessage ?? string.Empty).GetLdapValue();
			// The arguments go in result code, matched DN, message order, which the LDAP result
			// structure requires, and not in the order they were computed above.
			byte[] searchResultDone = new LdapApplication(LdapApplicationTag.SearchResultDone).GetLdapValue(errorCode, matchedDN, errorMessage);
			byte[] messageID = new LdapInteger(this.MessageID).GetLdapValue();
			// The message ID precedes the operation inside the outer SEQUENCE.
			return new LdapSequence().GetLdapValue(messageID, searchResultDone);
		}
	}
}
