/*
 * Directory kinds; UNKNOWN is 3, so an unassigned value (0) means ActiveDirectory.
 */
namespace quaravan.ToolBox.Misc
{
    public enum DomainType
    {
        ActiveDirectory = 0,
        Ldap = 1,
        AzureAd = 2,
        UNKNOWN = 3
    }
}
