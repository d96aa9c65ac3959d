namespace quaravan.LdapProxy.Ldap
{
    /// <summary>
    /// The <c>LdapFilter</c> interface marks the search filter classes read by
    /// <c>LdapSearchFilter</c>; each gives its RFC 4515 text through <c>ToString()</c>.
    /// </summary>
    internal interface LdapFilter
    {
    }
}
