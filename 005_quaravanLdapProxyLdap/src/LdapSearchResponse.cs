/*
 * Gathers the encoded result entries for one message ID and returns them, followed by a closing
 * SearchResultDone, as one byte array. Entries are encoded when added, so later changes to an
 * entry object are not reflected.
 */
using System;
using System.Collections.Generic;
using quaravan.LdapProxy.Ldap.Asn1;

namespace quaravan.LdapProxy.Ldap {
	/// <summary>
	/// Class LdapSearchResponse
	/// </summary>
	internal sealed class LdapSearchResponse {
		private int messageID;
		private List<Byte[]> resultEntries = new List<Byte[]>();

		/// <summary>
		/// Initializes a new instance of the <see cref="LdapSearchResponse"/> class.
		/// </summary>
		/// <param name="messageID">The message identifier.</param>
		public LdapSearchResponse(int messageID) {
			this.messageID = messageID;
		}

		/// <summary>
		/// Adds the specified result entry.
		/// </summary>
		/// <param name="resultEntry">The result entry.</param>
		public void Add(LdapSearchResultEntry resultEntry) {
			this.resultEntries.Add(resultEntry.GetBytes());
		}

		/// <summary>
		/// Gets the bytes.
		/// </summary>
		/// <returns>System.Byte[].</returns>
		public Byte[] GetBytes() {
			// The first pass sums the entry sizes so the result array can be allocated once.
			int resultLength = 0;
			foreach (Byte[] binary in resultEntries) {
				resultLength += binary.Length;
			}
			Byte[] searchResultDone = new LdapSearchResultDone(this.messageID).GetBytes();
			// For example, entries of 30 and 45 bytes with a 14-byte done message give an 89-byte
			// array. The entries sit at offsets 0 and 30 and the done message at 75.
			Byte[] result = new Byte[resultLength + searchResultDone.Length];
			resultLength = 0;
			foreach(Byte[] binary in resultEntries) {
				Buffer.BlockCopy(binary, 0, result, resultLength, binary.Length);
				resultLength += binary.Length;
			}
			// The done message always comes last, even when there are no entries.
			Buffer.BlockCopy(searchResultDone, 0, result, resultLength, searchResultDone.Length);
			return result;
		}
	}
}
