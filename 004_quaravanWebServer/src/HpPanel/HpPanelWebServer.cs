/*
 * Single shared web server for panel clients, taking its port and HTTPS switch from Config and
 * handing AJAX and HTML requests to the panel routers. Instances come only from GetInstance, which
 * creates the server on first use.
 */
using quaravan.Core.App;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Html;
using quaravan.WebServer.Web;
using quaravan.WebServer.Web.Request;

namespace quaravan.WebServer.HpPanel
{
  class HpPanelWebServer : WebServerBase
  {
    private static HpPanelWebServer? server;
    private HpPanelWebServer() { }

    public static HpPanelWebServer GetInstance()
    {
      if( server == null ) {
        server = new HpPanelWebServer();
      }
      return server;
    }

    public override string Name {
      get { return "HpPanelWebServer"; }
    }
    public override int Port {
      get { return Config.HpPanelPort; }
    }
    public override bool UseSSL {
      get { return Config.HpPanelHttps; }
    }
    public override string HtmlPath {
      get { return "/"; }
    }
    public override string AjaxPath {
      get { return "/ajax"; }
    }
    public override string ScanUploadPath {
      get { return "/scan_upload"; }
    }
    public override AjaxRouterBase CreateAjaxRouter()
    {
      return new HpPanelAjaxRouter();
    }
    public override HtmlRouterBase CreateHtmlRouter( WebRequest request )
    {
      return new HpPanelHtmlRouter();
    }
    /// <summary>
    /// Never starts on a small business host; elsewhere it starts only when the product is BRIRITO.
    /// </summary>
    public override bool HasStartPermission()
    {
      if( CloudManager.StartupInfo.IsSmallBusinessHost ) {
        return false;
      }
      return Application.CSProduct == CSProduct.BRIRITO;
    }

    /// <summary>
    /// Writes the setting into Config, and UseSSL reads from there, so the new value shows at once.
    /// </summary>
    public void SetUseSSL( bool value )
    {
      Config.HpPanelHttps = value;
    }
  }
}
