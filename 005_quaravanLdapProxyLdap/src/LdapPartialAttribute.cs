/*
 * Collects string values for one attribute type and encodes them as a SEQUENCE of the type and a
 * SET of values, as used inside a search result entry. Each value is encoded when it is added, so
 * the stored list holds bytes and not strings.
 */
using System.Collections;
using System.Collections.Generic;

namespace quaravan.LdapProxy.Ldap {
	/// <summary>
	/// Class LdapPartialAttribute
	/// </summary>
	internal sealed class LdapPartialAttribute : IEnumerable {
		/// <summary>
		/// Gets or sets the type.
		/// </summary>
		/// <value>The type.</value>
		public string Type { get; set; }
		private List<byte[]> values = new List<byte[]>();
		/// <summary>
		/// Initializes a new instance of the <see cref="LdapPartialAttribute"/> class.
		/// </summary>
		/// <param name="type">The type.</param>
		public LdapPartialAttribute(string type) {
			this.Type = type;
		}
		/// <summary>
		/// Adds the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		public void Add(string value) {
			// A null value is stored as an empty string rather than skipped.
			this.values.Add(new LdapString(value ?? string.Empty).GetLdapValue());
		}
		/// <summary>
		/// Gets the bytes.
		/// </summary>
		/// <returns>System.Byte[].</returns>
		public byte[] GetBytes() {
			// Type is encoded only when GetBytes runs, so a change to Type after values were added
			// is still picked up.
			byte[] type = new LdapString(this.Type ?? string.Empty).GetLdapValue();
			byte[] valueList = new LdapSet().GetLdapValue(values.ToArray());
			return new LdapSequence().GetLdapValue(type, valueList);
		}
		/// <summary>
		/// Returns an enumerator that iterates through a collection.
		/// </summary>
		/// <returns>An <see cref="T:System.Collections.IEnumerator" /> object that can be used to iterate through the collection.</returns>
		public IEnumerator GetEnumerator() {
			// Yields the encoded byte arrays, not the original strings.
			return this.values.GetEnumerator();
		}
	}
}
