/*
 * Makes a string safe to embed in filter text by replacing special characters with a backslash and
 * two lowercase hex digits.
 */
using System;
using System.Text;

namespace quaravan.LdapProxy.Ldap {
	/// <summary>
	/// Class LdapFilterEscape
	/// </summary>
	internal static class LdapFilterEscape {
		/// <summary>
		/// Escapes the specified string.
		/// </summary>
		/// <param name="str">The string.</param>
		/// <returns>System.String.</returns>
		public static String Escape(String str) {
			// Null becomes empty, so filters can print unset parts without checking them first.
			if (str == null) {
				return String.Empty;
			}
			StringBuilder escapeStr = new StringBuilder();
			// Replaces '*', '(', ')', '\', NUL and '/', and passes every other character through
			// unchanged. For example, "a(b)" becomes "a\28b\29".
			foreach (Char ch in str) {
				switch(ch) {
					case '\x2A':
						escapeStr.Append(@"\2a");
						break;
					case '\x28':
						escapeStr.Append(@"\28");
						break;
					case '\x29':
						escapeStr.Append(@"\29");
						break;
					case '\x5C':
						escapeStr.Append(@"\5c");
						break;
					case '\x00':
						escapeStr.Append(@"\00");
						break;
					case '\x2F':
						escapeStr.Append(@"\2f");
						break;
					default:
						escapeStr.Append(ch);
						break;
				}
			}
			return escapeStr.ToString();
		}
	}
}
