namespace quaravan.LdapProxy.Ldap.Asn1
{
    /// <summary>
    /// The Asn1Tag enumeration defines the ASN.1 type tag numbers.
    /// </summary>
    internal enum Asn1Tag
    {
        /// <summary>
        /// Values are the universal tag numbers written into the identifier; changing them changes
        /// the wire encoding.
        /// </summary>
        Bool = 1,
        Integer = 2,
        OctetString = 4,
        Null = 5,
        Enumerated = 10,
        Sequence = 16,
        Set = 17
    }
}
