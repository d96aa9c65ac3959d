/*
 * Session type for panel clients, carrying a settable timeout and the two context ids,
 * authentication and UI, tied to the panel session.
 */
using System;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Session;

namespace quaravan.WebServer.HpPanel
{
  internal class HpPanelSession : WebSessionBase
  {
    /// <summary>
    /// An instance auto-property, so each panel session holds its own timeout value.
    /// </summary>
    public override TimeSpan Timeout { get; set; }
    public string OXPdAuthenticationContextId { get; set; }
    public string OXPdUIContextId { get; set; }

    public HpPanelSession(string id, string address) : base(id, address) { }
    public HpPanelSession(string id, string address, Web.Request.WebRequest request) : base(id, address, request) { }

    /// <summary>
    /// Panel sessions are never logged in by name and password, so this always throws.
    /// </summary>
    public override bool AuthenticateUser(string name, string pass, bool remember, out int failCount, out string failReason)
    {
      throw new NotSupportedException();
    }
  }
}
