// Stand-in for System.DirectoryServices.DereferenceAlias, which Mono's System.DirectoryServices lacks
// (its SearchScope is there). Compiled into 005 (quaravan.LdapProxy): as an assembly of its own it would
// clash with the framework's reference assembly, which declares the type. Values as LDAP's derefAliases.
namespace System.DirectoryServices
{
    public enum DereferenceAlias
    {
        Never = 0,
        InSearching = 1,
        FindingBaseObject = 2,
        Always = 3
    }
}
