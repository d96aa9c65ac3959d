using System;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Session;

namespace quaravan.WebServer.HpPanel
{
  internal class HpPanelSession : WebSessionBase
  {
    public override TimeSpan Timeout { get; set; }
    public string OXPdAuthenticationContextId { get; set; }
    public string OXPdUIContextId { get; set; }

    public HpPanelSession(string id, string address) : base(id, address) { }
    public HpPanelSession(string id, string address, Web.Request.WebRequest request) : base(id, address, request) { }
  }
}
