/*
 * Dispatches AJAX queries from the device web pages to a handler class chosen by the "query"
 * parameter. It serialises the handler's JObject into the response body as JSON, and sets an error
 * status when the query is unknown or the handler throws. Before dispatch it works out the client
 * key used for logging, with demo and development overrides, and decides how much to log. Every
 * query starting with "Ewb" gets a fresh handler instance per call, so no handler state carries
 * over between requests. The timing line at the end pairs with the start line through the same
 * tick value.
 */
using System;
using System.Diagnostics;
using quaravan.Core.App;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web;
using quaravan.WebServer.Web.Request;
using quaravan.WebServer.Web.Misc;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace quaravan.WebServer.Ewb
{
  internal sealed class EwbAjaxRouter
  {
    /// <summary>
    /// Fills in and returns the same response object it was given, so the caller may use either the
    /// ref argument or the return value.
    /// </summary>
    internal WebResponse GetResponse( WebRequest request, ref WebResponse response )
    {
      response.ContentType = ResponseContentType.Json;
      string query = request.GetParam( "query" );
      string ipOrSerial = request.RemoteAddress;
      // The demo override runs first, so the development mapping below is checked against the
      // already overridden value.
      if( Config.DemoServer && !String.IsNullOrEmpty( Config.DemoDeviceIp ) ) {
        ipOrSerial = Config.DemoDeviceIp;
      }
      if( Config.DevelopmentModeIP && ipOrSerial == "192.168.1.35" ) {
        ipOrSerial = "192.168.1.103";
      }

      // These three queries are polled repeatedly, so their start and done lines are left out of
      // the log. A client listed in EwbLogging gets those lines back, plus a dump of the full
      // response body.
      bool showLog = true;
      if( query == "EwbUpdateHeadAndStatus" ||
          query == "EwbGetBalance" ||
          query == "EwbRefreshEwbSinglePrintStatus" ) {
        showLog = false;
      }
      bool logCompleteResponse = false;
      if( Config.EwbLogging.Contains( ipOrSerial ) ) {
        showLog = true;
        logCompleteResponse = true;
      }

      Stopwatch sw = new();
      sw.Start();
      // The tick stamp is taken once and written into both the START and DONE lines, so the two
      // can be matched when requests overlap.
      long time = DateTime.Now.Ticks;
      if( query.StartsWith( "Ewb" ) ) {
        try {
          if( showLog ) {
            Logger.General().Info( ipOrSerial, "query=" + query + " START @" + time );
          }
          switch( query ) {
            case "EwbGetJobList":
              response.Message = JsonToString( (new EwbPrintSelect()).FillJobTable( request ) );
              break;
            case "EwbGetAllJobsForSelect":
              response.Message = JsonToString( (new EwbPrintSelect()).GetAllJobsForSelect( request ) );
              break;
            case "EwbGetBalance":
              response.Message = JsonToString( (new EwbHead()).GetBalance( request ) );
              break;
            case "EwbPrintJobs":
              response.Message = JsonToString( (new EwbPrinting()).PrintJobs( request ) );
              break;
            case "EwbDeleteJobs":
              response.Message = JsonToString( (new EwbPrinting()).DeleteJobs( request ) );
              break;
            case "EwbPrintAllJobs":
              response.Message = JsonToString( (new EwbPrinting()).PrintAllJobs( request ) );
              break;
            case "EwbJobDetails":
              response.Message = JsonToString( (new EwbPrintSelect()).GetJobDetails( request ) );
              break;
            case "EwbJobDetailsMulti":
              response.Message = JsonToString( (new EwbPrintSelect()).GetJobDetailsMulit( request ) );
              break;
            case "EwbPrintPreview":
              response.Message = JsonToString( (new EwbPrintSelect()).PrintPreview( request ) );
              break;
            case "EwbGetProjectButtons":
              response.Message = JsonToString( (new EwbProjectSelect()).FillProjectButtons( request ) );
              break;
            case "EwbUpdateHeadAndStatus":
              response.Message = JsonToString( (new EwbTools()).GetHeadAndStatus( request ) );
              break;
            case "EwbInfo":
              response.Message = JsonToString( (new EwbHead()).GetInfo( request ) );
              break;
            case "EwbProjectManual":
              response.Message = JsonToString( (new EwbProjectSelect()).SubmitProjectManual( request ) );
              break;
            case "EwbAssignCard":
              response.Message = JsonToString( (new EwbCardAssign()).AssignCard( request ) );
              break;
            case "EwbNoSelect":
              response.Message = JsonToString( (new EwbSelect()).SetNoSelect( request ) );
              break;
            case "EwbQuickPrint":
              response.Message = JsonToString( (new EwbSelect()).SetQuickPrint( request ) );
              break;
            case "EwbProjectNone":
              response.Message = JsonToString( (new EwbProjectSelect()).ProjectNone( request ) );
              break;
            case "EwbAssignCardAfterLoginBack":
              response.Message = JsonToString( (new EwbCardAssign()).AssignCardAfterLoginBack( request ) );
              break;
            case "EwbRefreshEwbSinglePrintStatus":
              response.Message = JsonToString( (new EwbPrintSelect()).RefreshEwbSinglePrintStatus( request ) );
              break;
            // This query is handled inline and only confirms that the router answers, returning
            // {"ok":true}.
            case "EwbInitCheck":
              JObject result = new();
              result.Add( "ok", true );
              response.Message = JsonToString( result );
              break;
            // A query that starts with "Ewb" but names no known handler is answered with 400, the
            // same as a query without the prefix.
            default:
              response.Status = ResponseStatus.BadRequest;
              response.Message = JsonToString( WebTools.CreateErrorJson( "Unknown request" ) );
              break;
          }

        } catch( Exception ex ) {
          // Any handler failure becomes a 500 whose body names the query but not the exception;
          // the details go only to the log.
          Logger.General().Error( ipOrSerial, ex );
          response.Status = ResponseStatus.InternalServerError;
          response.Message = JsonToString( WebTools.CreateErrorJson( "Error at " + query + "." ) );
        }
      } else {
        response.Status = ResponseStatus.BadRequest;
        response.Message = JsonToString( WebTools.CreateErrorJson( "Unknown request" ) );
      }
      if( logCompleteResponse ) {
        Logger.General().Info( ipOrSerial, "response.Message=" + response.Message );
      }
      if( showLog ) {
        sw.Stop();
        Logger.General().Info( ipOrSerial, "query=" + query + " DONE in " + sw.ElapsedMilliseconds + " ms @" + time );
      }
      return response;
    }

    /// <summary>
    /// Output is indented only in development mode; otherwise it is compact JSON with no
    /// whitespace.
    /// </summary>
    private string JsonToString( JObject json )
    {
      return json.ToString( Config.DevelopmentMode ? Formatting.Indented : Formatting.None );
    }
  }
}
