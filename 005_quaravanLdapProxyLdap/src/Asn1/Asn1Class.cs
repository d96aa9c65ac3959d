namespace quaravan.LdapProxy.Ldap.Asn1
{
    /// <summary>
    /// The Asn1Class defines the ASN.1 identifier classifications, which are
    /// universal, applications specific, context-specific, and private.
    /// </summary>
    internal enum Asn1Class
    {
        /// <summary>
        /// The order must stay as it is: the underlying values 0 to 3 are the class bits of the
        /// identifier byte.
        /// </summary>
        Universal,
        Application,
        ContextSpec,
        Private
    } 
}
