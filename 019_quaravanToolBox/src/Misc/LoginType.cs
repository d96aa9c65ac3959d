/*
 * Four login sources with explicit values, Internal = 0 through AzureAd = 3.
 */
namespace quaravan.ToolBox.Misc
{
    public enum LoginType
    {
        Internal = 0,
        Domain = 1,
        Ldap = 2,
        AzureAd = 3
    }
}
