namespace quaravan.LdapProxy.Ldap
{
    /// <summary>
    /// The LdapApplicationTag enumeration defines the [APPLICATION n] tag numbers
    /// of the LDAP protocol operations (RFC 4511) this server answers with.
    /// </summary>
    internal enum LdapApplicationTag
    {
        BindResponse = 1,
        SearchResultEntry = 4,
        SearchResultDone = 5,
        ExtendedResponse = 24
    }
}
