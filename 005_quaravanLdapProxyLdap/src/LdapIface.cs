namespace quaravan.LdapProxy.Ldap
{
    /// <summary>
    /// The <c>ILdapSimpleValue</c> interface defines the single method to
    /// retrieve a LDAP simple value as a byte array.
    /// </summary>
    internal interface ILdapSimpleValue
    {
        /// <summary>
        /// Method returns an array of bytes containing a BER encoded LDAP
        /// simple-value.
        /// </summary>
        byte[] GetLdapValue();
    }

    /// <summary>
    /// The <c>ILdapComplexValue</c> interface defines the single method to
    /// retrieve a LDAP complex value as a byte array.
    /// </summary>
    internal interface ILdapComplexValue
    {
        /// <summary>
        /// Method returns an array of bytes containing a BER encoded LDAP
        /// complex value.
        /// </summary>
        /// <param name="args">Arguments to be used when creating the packet, these packets will be included in the total packet size.</param>
        byte[] GetLdapValue(params byte[][] args);
    }
}
