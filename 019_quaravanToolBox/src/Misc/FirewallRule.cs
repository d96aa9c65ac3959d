/*
 * Fourteen rule identifiers, implicitly numbered 0 to 13 in order; adding a member mid-list
 * renumbers every one after it.
 */
namespace quaravan.ToolBox.Misc
{
    public enum FirewallRule
    {
        DataManager,
        PrinterManager,
        WebServer,
        UserPortal,
        DataBase,
        PopupServer,
        MobileServer,
        OpenPlatform,
        Ldap,
        LdapSsl,
        CardServer,
        LexmarkService,
        Smtp,
        SmtpTraps
    }
}
