/*
 * Holds the outcome of a bind and serializes it as an LDAP message. The message is a sequence of
 * the message ID and an application-tagged bind response, whose parts are the result code, matched
 * DN, error message and optional server SASL credentials, in that order.
 */
using quaravan.LdapProxy.Ldap.Asn1;
using System;

namespace quaravan.LdapProxy.Ldap
{
	internal sealed class LdapBindResponse
	{
		/// <summary>
		/// MessageId
		/// </summary>
		public int MessageID { get; set; }

		/// <summary>
		/// LDAP Result response code.
		/// </summary>
		public LdapResultCode ErrorCode { get; set; }

		/// <summary>
		/// LDAP Error Message
		/// </summary>
		public string ErrorMessage { get; set; }

		/// <summary>
		/// LDAP Matched DN
		/// </summary>
		public string MatchedDN { get; set; }

		public string ServerSaslCreds { get; set; }

		/// <summary>
		/// Defaults to a successful result with empty texts, so callers set only what differs.
		/// </summary>
		public LdapBindResponse(int messageID)
		{
			MessageID = messageID;
			ErrorCode = LdapResultCode.Success;
			ErrorMessage = String.Empty;
			MatchedDN = String.Empty;
            ServerSaslCreds = String.Empty;

		}

		public byte[] GetBytes()
		{
			// Empty credentials are left out entirely. Otherwise the encoded string is wrapped in
			// context tag 7.
			byte[] bytesServerSaslCreds = String.IsNullOrEmpty(ServerSaslCreds) ?
				new byte[0] : new LdapContextSpec(7, true).GetLdapValue(new LdapString(ServerSaslCreds).GetLdapValue());
			byte[] bytesMatchedDN = new LdapString(MatchedDN ?? String.Empty).GetLdapValue();
			byte[] bytesResultCode = new LdapEnumeration((int)ErrorCode).GetLdapValue();
			byte[] bytesErrorMessage = new LdapString(ErrorMessage ?? String.Empty).GetLdapValue();

			byte[] bindResponse = new LdapApplication(LdapApplicationTag.BindResponse).GetLdapValue(
				bytesResultCode, bytesMatchedDN, bytesErrorMessage, bytesServerSaslCreds
				);
			byte[] bytesMessageID = new LdapInteger(MessageID).GetLdapValue();
			return new LdapSequence().GetLdapValue(bytesMessageID, bindResponse);
		}
	}
}
