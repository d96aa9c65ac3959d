/*
 * Plain holder for one decoded request control, filled by LdapControlList. Criticality defaults to
 * false, and the value is kept as raw text.
 */
namespace quaravan.LdapProxy.Ldap
{
	internal class LdapControl
	{
		/// <summary>
		/// LDAP Control OID.
		/// </summary>
		public string LdapOID { get; set; }

		/// <summary>
		/// LDAP Control criticality, boolean value. 
		/// </summary>
		public bool Criticality { get; set; }

		/// <summary>
		/// LDAP Control values, raw encoded. 
		/// </summary>
		public string ControlValue { get; set; }

		public LdapControl()
		{ 
		}
	}
}
