/*
 * Turns an ajax request into a JSON reply chosen by its "query" parameter. Requests from three
 * panel or browser sources go to the session-less abstract overload. All other requests get a
 * session first: login, password reset, popup-client and user-portal queries are handled before
 * the authorization check, and logout, dark mode and the session-aware overload come after it.
 * Exceptions and unrecognized queries become error JSON, language data is appended for some
 * queries, and the result is serialized into the response message.
 */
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

    internal abstract JObject GetResponseForQuery(string query, WebRequest request);

    /// <summary>
    /// Fills the response passed in and returns that same instance; an OPTIONS request returns it
    /// untouched, without even the JSON content type.
    /// </summary>
    internal WebResponse GetResponse(WebRequest request, ref WebResponse response)
    {
      if (request.HttpMethod == RestfulHttpMethod.Options)
        return response;
      JObject json = null;
      response.ContentType = ResponseContentType.Json;
      WebRequestArguments parameters = request.Parameters;
      WebRequestSource sourceType = request.SourceType;
      WebSessionBase sessionBase = null;
      string query = parameters.GetStringValue("query");
      try
      {
        // These three sources never load a session, so sessionBase stays null and the language
        // block below skips the user lookup.
        if (sourceType == WebRequestSource.HpPanel)
        {
          json = this.GetResponseForQuery(query, request);
        }
        else if (sourceType == WebRequestSource.Ewb2)
        {
          json = this.GetResponseForQuery(query, request);
        }
        else if (sourceType == WebRequestSource.Chrome)
        {
          json = this.GetResponseForQuery(query, request);
        }
        else
        {
          sessionBase = WebSessions.GetSession<WebSessionBase>(request);
          // Every branch before the Authorized check is reachable without a logged-in session.
          if (query == "DoLogin")
          {
            json = sessionBase.DoLogin(parameters.GetStringValue("auth"), parameters.GetStringValue("remember"));
            // A cookie is set only when the reply carries "sid"; its name depends on whether the
            // source is the user portal.
            if (json.ContainsKey("sid"))
            {
              if (sourceType == WebRequestSource.Userportal)
                response.SetCookie("ulmbvl2czV2c", json.GetStringValue("sid"), true);
              else
                response.SetCookie("klmbvl2czV2c", json.GetStringValue("sid"), true);
            }
          }
          else if (query == "DoFirstLogin")
          {
            json = sessionBase.DoFirstLogin(parameters.GetStringValue("oneTimePassword"), parameters.GetStringValue("password1"), parameters.GetStringValue("password2"));
            if (json.ContainsKey("sid"))
              response.SetCookie("klmbvl2czV2c", json.GetStringValue("sid"), true);
          }
          else if (query == "DoSendResetPasswordRequest")
          {
            json = new UserPortalResetPasswordRequest(parameters, request).GetResponse();
          }
          else if (query.StartsWith("WebPopupClient"))
          {
            json = new UserPortalWebPopupClientAjaxRouter(parameters, sessionBase, request).GetResponse(query);
          }
          else if (query.StartsWith("DoUserportal"))
          {
            // Prefixed user-portal queries reach the session-aware overload without the
            // authorization check, and any "state" in the reply is copied into a cookie.
            json = this.GetResponseForQuery(query, sessionBase, parameters, request);
            if (json != null && json.ContainsKey("state"))
              response.SetCookie("selfEnrollmentState", json.GetStringValue("state"), true);
          }
          else if (query == "GetLang")
          {
            json = new JObject();
          }
          else if (!sessionBase.Authorized)
          {
            // Answers with Unauthorized status and a "siderr" flag in the JSON.
            response.Status = ResponseStatus.Unauthorized;
            Logger.Management().Error("Unauthorized ajax request '" + query + "'");
            json = WebTools.CreateErrorJson("Unauthorized request '" + query + "'");
            json.Add("siderr", true);
          }
          else if (query == "DoLogout")
          {
            WebSessions.DoLogout(sessionBase);
            Logger.Management().Info("[" + sessionBase.ExecUser + " - " + sessionBase.RemoteAddress + "] logged out.");
            // The logout reply holds only the "siderr" flag.
            json = new JObject()
            {
              {
                "siderr",
                true
              }
            };
          }
          else if (query == "DarkModeSwitch")
          {
            json = new JObject();
            // Stores the inverse of the "on" parameter, so a missing parameter (default false)
            // stores true, then echoes the stored value.
            Config.UseDarkMode = !parameters.GetBool("on", false);
            json.Add("on", Config.UseDarkMode);
          }
          else
            json = this.GetResponseForQuery(query, sessionBase, parameters, request);
        }
      }
      catch (Exception ex)
      {
        // The status is left unchanged here, and json is no longer null, so the BadRequest branch
        // below does not run.
        Logger.Management().Error(ex);
        json = WebTools.CreateErrorJson(ex.Message);
      }
      // Null means no branch or overload recognized the query.
      if (json == null)
      {
        response.Status = ResponseStatus.BadRequest;
        Logger.Management().Error("Unknown request: " + query);
        json = WebTools.CreateErrorJson("Unknown request: " + query);
      }
      // For GetLang this fills the empty object created above; SettingGetAll or a non-empty
      // get_lang parameter also trigger it.
      if (!string.IsNullOrEmpty(parameters.GetString("get_lang")) || query == "GetLang" || query == "SettingGetAll")
      {
        json.Add("languages", JObject.FromObject(Text.GetAvailableLanguages()));
        json.Add("language_default", Config.Language.ToString());
        // The user's language is added only for an authorized session with a user name and
        // non-null OID whose looked-up user has that same name.
        if (sessionBase != null && sessionBase.Authorized && (!string.IsNullOrEmpty(sessionBase.ExecUser) && (object) sessionBase.ExecUserOid != null) && !sessionBase.ExecUserOid.IsNull)
        {
          IUser byOid = DataBase.UserFactory.FindByOID(sessionBase.ExecUserOid);
          if (byOid.Name == sessionBase.ExecUser)
          {
            if (!json.ContainsKey("language"))
              json.Add("language", (JToken) (byOid.Language == Languages.Auto ? (string) null : byOid.Language.ToString()));
            json.Add("authorized", true);
          }
        }
      }
      // Development mode gives indented output, otherwise compact JSON.
      response.Message = json.ToString(Config.DevelopmentMode ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None);
      return response;
    }
  }
}
