/*
 * Approximate-match filter. AttributeValueAssertion reads the description and value, and this
 * class adds only the string form.
 */
using quaravan.LdapProxy.Ldap.Asn1;
using System;
using System.IO;

namespace quaravan.LdapProxy.Ldap {
	/// <summary>
	/// Class LdapApproxMatchFilter
	/// </summary>
	internal sealed class LdapApproxMatchFilter : AttributeValueAssertion, LdapFilter {
		/// <summary>
		/// Initializes a new instance of the <see cref="LdapApproxMatchFilter"/> class.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <param name="count">The count.</param>
		/// <exception cref="System.IO.InvalidDataException">argument kind is different than BERSEQ(0x30).</exception>
		public LdapApproxMatchFilter(Stream stream, ref int count) : base(stream, ref count) {
		}

		/// <summary>
		/// Converts to string.
		/// </summary>
		/// <returns>System.String.</returns>
		public override string ToString() {
			// Both parts are escaped, so a value "a*b" on cn prints as "(cn~=a\2ab)". A null part
			// prints as empty.
			return String.Format("({0}~={1})", LdapFilterEscape.Escape(AttributeDesc), LdapFilterEscape.Escape(AttributeValue));
		}
	}
}
