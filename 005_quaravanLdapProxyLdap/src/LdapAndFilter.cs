/*
 * Parses an AND filter's set of nested filters and turns it back into filter text. Each child is
 * parsed by LdapSearchFilter.GetFilter from the same stream and count, so parsing recurses down
 * the whole filter tree.
 */
using quaravan.LdapProxy.Ldap.Asn1;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace quaravan.LdapProxy.Ldap {
	/// <summary>
	/// Class LdapAndFilter
	/// </summary>
	internal sealed class LdapAndFilter : Asn1BerReader, LdapFilter {
		/// <summary>
		/// Gets or sets the filter list.
		/// </summary>
		/// <value>The filter list.</value>
		public List<LdapFilter> Filters { get { return filters; } }

		private List<LdapFilter> filters = new List<LdapFilter>();
		/// <summary>
		/// Initializes a new instance of the <see cref="LdapAndFilter"/> class.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <param name="count">The count.</param>
		/// <exception cref="InvalidDataException"></exception>
		public LdapAndFilter(Stream stream, ref int count) {
			if (count > 0) {
				int length = ReadLength(stream, ref count);
				// length is the byte size of the set, and each pass subtracts what the child
				// consumed, measured as the drop in count. For example, length 16 with children of
				// 7 and 9 bytes gives two passes and ends at 0.
				while(count > 0 && length > 0) {
					int curCount = count;
					filters.Add(new LdapSearchFilter().GetFilter(stream, ref count));
					length -= (curCount - count);
				}
			}
		}

		/// <summary>
		/// Converts to string.
		/// </summary>
		/// <returns>System.String.</returns>
		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			// Prints "(&" followed by each child's text in parse order, so an empty set yields
			// "(&)".
			sb.Append("(&");
			foreach (LdapFilter filter in filters) {
				sb.Append(filter.ToString());
			}
			sb.Append(")");
			return sb.ToString();
		}
	}
}
