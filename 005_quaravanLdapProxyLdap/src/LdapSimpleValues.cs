/*
 * Wrappers that each hold one primitive value and encode it by passing themselves to
 * GetSimpleValue of Asn1BerWriter. The complex writers then nest the results. The response classes
 * use LdapInteger for message IDs, LdapEnumeration for result codes and LdapString for DNs and
 * messages.
 */
using quaravan.LdapProxy.Ldap.Asn1;

namespace quaravan.LdapProxy.Ldap
{
    sealed class LdapBool : Asn1BerWriter, ILdapSimpleValue
    {
        public bool Value { get; private set; }

        public LdapBool(bool value)
        {
            Value = value;
        }

        public byte[] GetLdapValue()
        {
            return GetSimpleValue(this);
        }
    }

    sealed class LdapInteger : Asn1BerWriter, ILdapSimpleValue
    {
        public int Value { get; private set; }

        public LdapInteger(int value)
        {
            Value = value;
        }

        public byte[] GetLdapValue()
        {
            return GetSimpleValue(this);
        }
    }

    sealed class LdapEnumeration : Asn1BerWriter, ILdapSimpleValue
    {
        public int Value { get; private set; }

        public LdapEnumeration(int value)
        {
            Value = value;
        }

        public byte[] GetLdapValue()
        {
            return GetSimpleValue(this);
        }
    }

    sealed class LdapString : Asn1BerWriter, ILdapSimpleValue
    {
        public string Value { get; private set; }

        /// <summary>
        /// Null is not replaced here, so callers pass String.Empty for missing text.
        /// </summary>
        public LdapString(string value)
        {
            Value = value;
        }

        public byte[] GetLdapValue()
        {
            return GetSimpleValue(this);
        }
    }
}
