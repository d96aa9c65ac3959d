namespace quaravan.LdapProxy.Ldap.Asn1
{
    /// <summary>
    /// The Asn1Identifier structure defines an ASN.1 identifier.
    /// </summary>
    internal struct Asn1Identifier
    {
        /// <summary>
        /// The numeric value must lie between 0 and 3, because the writer shifts it into the top
        /// two bits.
        /// </summary>
        public Asn1Class Class { get; set; }
        public bool Primitive { get; set; }
        /// <summary>
        /// The writer handles non-negative values only; a negative value goes into the single-byte
        /// branch.
        /// </summary>
        public int TagNumber { get; set; }
    }
}
