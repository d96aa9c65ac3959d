/*
 * Combines the session's executing user and remote address into one label when the page is built.
 */
namespace quaravan.WebServer.Management.Ajax
{
    internal sealed partial class AjaxSettingPage
    {
        string execUser = string.Empty;

        public AjaxSettingPage(ManagementSession session)
        {
            this.execUser = session.ExecUser + " - " + session.RemoteAddress;
        }

    }
}
