/*
 * Permission set for the HP panel pages, holding a single permission that is created enabled.
 */
using quaravan.WebServer.Html.Permissions;
using System.Collections.Generic;

namespace quaravan.WebServer.HpPanel
{
    public class HpPanelHtmlPermissions : HtmlPermissionsBase
    {
        public HtmlPermission Dummy { get; private set; }

        public HpPanelHtmlPermissions()
        {
            // Named after its own property and constructed with true.
            Dummy = new HtmlPermission(nameof(Dummy), true);
        }

        public override IEnumerable<HtmlPermission> GetAll()
        {
            // GetAll returns a one-element list with that permission.
            return new List<HtmlPermission>
            {
                Dummy,
            };
        }
    }
}
