namespace quaravan.LdapProxy.Ldap.Asn1
{
    /// <summary>
    /// The LdapAttrValue structure contains a collection of valid LDAP common
    /// values (returned from server).
    /// </summary>
    internal struct LdapAttrValue
    {
        /// <summary>
        /// Values are lower case; comparisons elsewhere must agree on case.
        /// </summary>
        public const string OK = "ok";
    }

    internal struct LdapAttribute
    {
        /// <summary>
        /// All names are lower case, so attribute names received should be lower-cased before they
        /// are compared with these.
        /// </summary>
        public const string Uid = "uid";
        public const string Cn = "cn";
        public const string EbmUserCard = "ebmusercard";
        public const string EbmUserPin = "ebmuserpin";
        public const string Upn = "userprincipalname";
        public const string HomeDir = "homedirectory";
        public const string DisplayName = "displayname";
        public const string Mail = "mail";

        public const string UserAccountControl = "useraccountcontrol";

        // Our extended attributes
        public const string Permission = "permission";
        /// <summary>
        /// A prefix, not a full attribute name.
        /// </summary>
        public const string PermPrefix = "perm_";
        public const string UserRights = "user_rights";
    }
}
