namespace quaravan.LdapProxy.Ldap
{
    /// <summary>
    /// The LdapSessionState enumeration defines constants used to identify
    /// which state the LDAP session is in.
    /// </summary>
    internal enum LdapSessionState
    {
        /// <summary>
        /// Order defines the underlying values 0 to 3.
        /// </summary>
        None,
        Bind,
        Search,
        Close
    }
}
