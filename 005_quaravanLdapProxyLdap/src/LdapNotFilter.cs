/*
 * Parses a NOT filter, which wraps exactly one nested filter, and prints it with a "!" prefix. The
 * nested filter is parsed recursively through LdapSearchFilter.GetFilter.
 */
using quaravan.LdapProxy.Ldap.Asn1;
using System.IO;
using System.Text;

namespace quaravan.LdapProxy.Ldap {
	/// <summary>
	/// Class LdapNotFilter
	/// </summary>
	internal sealed class LdapNotFilter : Asn1BerReader, LdapFilter {
		/// <summary>
		/// Gets or sets the filter.
		/// </summary>
		/// <value>The filter.</value>
		public LdapFilter Filter { get; private set; }
		/// <summary>
		/// Initializes a new instance of the <see cref="LdapNotFilter"/> class.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <param name="count">The count.</param>
		/// <exception cref="InvalidDataException"></exception>
		public LdapNotFilter(Stream stream, ref int count) {
			// Reads the wrapper's length, then the nested parse takes its own bytes from the
			// stream and count.
			if (count > 0) {
				int length = ReadLength(stream, ref count);
				Filter = new LdapSearchFilter().GetFilter(stream, ref count);
			}
		}

		/// <summary>
		/// Converts to string.
		/// </summary>
		/// <returns>System.String.</returns>
		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			// Wraps the child's text, so (cn=a) becomes (!(cn=a)).
			sb.Append("(!");
			sb.Append(Filter.ToString());
			sb.Append(")");
			return sb.ToString();
		}
	}
}
