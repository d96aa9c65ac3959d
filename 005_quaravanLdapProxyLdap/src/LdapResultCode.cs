namespace quaravan.LdapProxy.Ldap
{
    /// <summary>
    /// The LdapResultCode enumeration defines the LDAPResult codes of RFC 4511,
    /// written on the wire as ENUMERATED.
    /// </summary>
    internal enum LdapResultCode
    {
        Success = 0,
        OperationsError = 1,
        ProtocolError = 2,
        AuthMethodNotSupported = 7,
        NoSuchObject = 32,
        InvalidCredentials = 49,
        Unavailable = 52,
        Other = 80
    }
}
