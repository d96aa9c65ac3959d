using Newtonsoft.Json.Linq;
using quaravan.Core;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;
using quaravan.WebServer.Userportal;
using quaravan.WebServer.Web;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using quaravan.WebServer.Web.Session;
using System;

namespace quaravan.WebServer.Html
{
  internal abstract class AjaxRouterBase
  {
    internal abstract JObject GetResponseForQuery(
      string query,
      WebSessionBase session,
      WebRequestArguments args,
      WebRequest request);

    internal abstract JObject GetResponseForQuery(string querst, WebRequest request);

    internal WebResponse GetResponse(WebRequest request, ref WebResponse response)
    {
      if (request.HttpMethod == RestfulHttpMethod.Options)
        return response;
      JObject json = (JObject) null;
      response.ContentType = ResponseContentType.Json;
      WebRequestArguments parameters = request.Parameters;
      WebRequestSource sourceType = request.SourceType;
      WebSessionBase sessionBase = (WebSessionBase) null;
      string stringValue = parameters.GetStringValue("query");
      try
      {
        if (sourceType == WebRequestSource.HpPanel)
        {
          json = this.GetResponseForQuery(stringValue, request);
        }
        else if (sourceType == WebRequestSource.Ewb2)
        {
          json = this.GetResponseForQuery(stringValue, request);
        }
        else if (sourceType == WebRequestSource.Chrome)
        {
          json = this.GetResponseForQuery(stringValue, request);
        }
        else
        {
          sessionBase = WebSessions.GetSession<WebSessionBase>(request);
          if (stringValue == "DoLogin")
          {
            json = sessionBase.DoLogin(parameters.GetStringValue("auth"), parameters.GetStringValue("remember"));
            if (json.ContainsKey("sid"))
            {
              if (sourceType == WebRequestSource.Userportal)
                response.SetCookie("ulmbvl2czV2c", json.GetStringValue("sid"), true);
              else
                response.SetCookie("klmbvl2czV2c", json.GetStringValue("sid"), true);
            }
          }
          else if (stringValue == "DoFirstLogin")
          {
            json = sessionBase.DoFirstLogin(parameters.GetStringValue("oneTimePassword"), parameters.GetStringValue("password1"), parameters.GetStringValue("password2"));
            if (json.ContainsKey("sid"))
              response.SetCookie("klmbvl2czV2c", json.GetStringValue("sid"), true);
          }
          else if (stringValue == "DoSendResetPasswordRequest")
          {
            json = new UserPortalResetPasswordRequest(parameters, request).GetResponse();
          }
          else if (stringValue.StartsWith("WebPopupClient"))
          {
            json = new UserPortalWebPopupClientAjaxRouter(parameters, sessionBase, request).GetResponse(stringValue);
          }
          else if (stringValue.StartsWith("DoUserportal"))
          {
            json = this.GetResponseForQuery(stringValue, sessionBase, parameters, request);
          }
          else if (stringValue == "GetLang")
          {
            json = new JObject();
          }
          else if (!sessionBase.Authorized)
          {
            response.Status = ResponseStatus.Unauthorized;
            Logger.Management().Error("Unauthorized ajax request '" + stringValue + "'");
            json = WebTools.CreateErrorJson("Unauthorized request '" + stringValue + "'");
            json.Add("siderr", (JToken) true);
          }
          else if (stringValue == "DoLogout")
          {
            WebSessions.DoLogout(sessionBase);
            Logger.Management().Info("[" + sessionBase.ExecUser + " - " + sessionBase.RemoteAddress + "] logged out.");
            json = new JObject()
            {
              {
                "siderr",
                (JToken) true
              }
            };
          }
          else if (stringValue == "DarkModeSwitch")
          {
            json = new JObject();
            Config.UseDarkMode = !parameters.GetBool("on", false);
            json.Add("on", (JToken) Config.UseDarkMode);
          }
          else
            json = this.GetResponseForQuery(stringValue, sessionBase, parameters, request);
        }
      }
      catch (Exception ex)
      {
        Logger.Management().Error(ex);
        json = WebTools.CreateErrorJson(ex.Message);
      }
      if (json == null)
      {
        response.Status = ResponseStatus.BadRequest;
        Logger.Management().Error("Unknown request: " + stringValue);
        json = WebTools.CreateErrorJson("Unknown request: " + stringValue);
      }
      if (!string.IsNullOrEmpty(parameters.GetString("get_lang")) || stringValue == "GetLang" || stringValue == "SettingGetAll")
      {
        json.Add("languages", (JToken) JObject.FromObject((object) Text.GetAvailableLanguages()));
        json.Add("language_default", (JToken) Config.Language.ToString());
        if (sessionBase != null && sessionBase.Authorized && (!string.IsNullOrEmpty(sessionBase.ExecUser) && (object) sessionBase.ExecUserOid != null) && !sessionBase.ExecUserOid.IsNull)
        {
          IUser byOid = DataBase.UserFactory.FindByOID(sessionBase.ExecUserOid);
          if (byOid.Name == sessionBase.ExecUser)
          {
            if (!json.ContainsKey("language"))
              json.Add("language", (JToken) (byOid.Language == Languages.Auto ? (string) null : byOid.Language.ToString()));
            json.Add("authorized", (JToken) true);
          }
        }
      }
      response.Message = ((JToken) json).ToString(Config.DevelopmentMode ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None);
      return response;
    }
  }
}
