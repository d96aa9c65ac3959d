/*
 * Serializes an LDAP extended response as a sequence of the message ID and an application-tagged
 * body. The body holds the result code, a matched DN that is always empty, the error message, and
 * an optional response name and value. LdapNoticeDisconnect specializes it into the unsolicited
 * notice of disconnection, sent with message ID 0 and a protocol error result.
 */
using quaravan.LdapProxy.Ldap.Asn1;
using System;

namespace quaravan.LdapProxy.Ldap
{
	internal class LdapExtendedResponse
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
		/// Response name
		/// </summary>
		public string ResponseName { get; set; }

		/// <summary>
		/// Response value
		/// </summary>
		public string ResponseValue { get; set; }

		public LdapExtendedResponse(int messageID)
		{
			MessageID = messageID;
			ErrorCode = LdapResultCode.Success;
			ErrorMessage = String.Empty;
			ResponseName = String.Empty;
			ResponseValue = String.Empty;
		}

		/// <summary>
		/// Used for failures: the given code and message replace the success defaults.
		/// </summary>
		public LdapExtendedResponse(int messageID, LdapResultCode errorCode, string errorMessage)
		{
			MessageID = messageID;
			ErrorCode = errorCode;
			ErrorMessage = errorMessage;
			ResponseName = String.Empty;
			ResponseValue = String.Empty;
		}

		public byte[] GetBytes()
		{
			// The name and value go in context tags 10 and 11 as raw UTF-8 bytes, and each is left
			// out when empty.
			byte[] bytesResponseName = String.IsNullOrEmpty(ResponseName) ?
				new byte[0] : new LdapContextSpec(10, true).GetLdapValue(System.Text.Encoding.UTF8.GetBytes(ResponseName));
			byte[] bytesResponse = String.IsNullOrEmpty(ResponseValue) ?
				new byte[0] : new LdapContextSpec(11, true).GetLdapValue(System.Text.Encoding.UTF8.GetBytes(ResponseValue));
			byte[] bytesMatchedDN = new LdapString(String.Empty).GetLdapValue();
			byte[] bytesResultCode = new LdapEnumeration((int)ErrorCode).GetLdapValue();
			byte[] bytesErrorMessage = new LdapString(ErrorMessage ?? String.Empty).GetLdapValue();

			byte[] extendedResponse = new LdapApplication(LdapApplicationTag.ExtendedResponse).GetLdapValue(
				bytesResultCode, bytesMatchedDN, bytesErrorMessage, bytesResponseName, bytesResponse
				);
			byte[] bytesMessageID = new LdapInteger(MessageID).GetLdapValue();
			return new LdapSequence().GetLdapValue(bytesMessageID, extendedResponse);
		}
	}

	internal sealed class LdapNoticeDisconnect : LdapExtendedResponse
	{
		public LdapNoticeDisconnect(string message) : base(0, LdapResultCode.ProtocolError, message)
		{
			// This response name, together with message ID 0 from the base call, marks the message
			// as the LDAP notice of disconnection.
			this.ResponseName = "1.3.6.1.4.1.1466.20036";
		}
	}

}
