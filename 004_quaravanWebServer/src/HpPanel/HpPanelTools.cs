/*
 * Helpers for the panel endpoints: mapping the client address to a device address, resolving the
 * user, device and session behind a request, building the process screen JSON and checking the
 * balance before a job starts. ParseRequest is the common entry point and throws a localized
 * exception at the first lookup that fails. GetProcessScreenText catches that exception and turns
 * it into an error JSON whose message is the localized text. Every GetIp overload shares the same
 * address mapping, so the same overrides apply whatever the address comes from.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.DB.HpJob;
using quaravan.Core.Hp;
using quaravan.WebServer.Log;
using quaravan.Core.Misc;
using quaravan.Core.Misc.Currency;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using quaravan.WebServer.Web.Session;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace quaravan.WebServer.HpPanel
{
  internal class HpPanelTools
  {
    internal static string GetIp( WebRequest request )
    {
      return SetIpFromDevelopmentMode( request.RemoteAddress );
    }

    internal static string GetIp( string ip )
    {
      return SetIpFromDevelopmentMode( ip );
    }

    internal static string GetIp( WebSessionBase session )
    {
      return SetIpFromDevelopmentMode( session.RemoteAddress );
    }

    /// <summary>
    /// Applies the overrides in sequence, each testing the value left by the previous one. The demo
    /// address replaces everything when configured, then each enabled development mode maps one
    /// fixed address to another. An address matched by no enabled rule comes back unchanged.
    /// </summary>
    private static string SetIpFromDevelopmentMode( string ip )
    {
      if( Config.DemoServer && !String.IsNullOrEmpty( Config.DemoDeviceIp ) ) {
        ip = Config.DemoDeviceIp;
      }
      if( Config.DevelopmentModeSpecial.Length > 0 && Config.DevelopmentModeSpecial.Contains( ip ) ) {
        ip = "192.168.1.107";
      }
      if( Config.DevelopmentModeAC && ip == "192.168.1.41" ) {
        ip = "192.168.1.106";
      }
      if( Config.DevelopmentModeIP && ip == "192.168.1.35" ) {
        ip = "192.168.1.106";
      }
      if( Config.DevelopmentModeDH && ip == "192.168.1.40" ) {
        ip = "192.168.1.106";
      }
      return ip;
    }

    /// <summary>
    /// Lookups run in a fixed order: user by userOid, device by mapped address, HpOrNull
    /// capability, then session. The first failure logs and throws, so on a normal return all four
    /// out values are set. The session is only looked up here, never created.
    /// </summary>
    internal static void ParseRequest( WebRequest request, out string ip, out IEbxSession? session, out IDevice? device, out IUser? user )
    {
      ip = GetIp( request );
      string? oid = request.GetParam( "userOid" );
      user = DataBase.UserFactory.FindByOID( Oid.Parse( oid ) );
      if( user == null ) {
        Logger.General().Error( ip, "Can't find user for oid=" + oid );
        throw new Exception( Text.GetTextEwb( "hp.general.error.unknown_user") );
      }
      device = DataBase.DeviceFactory.FindByIpOrResolvedIp( ip );
      if( device == null ) {
        Logger.General().Error( ip, "Unknown device." );
        throw new Exception( String.Format( Text.GetTextEwb( "hp.general.error.device"), ip ) );
      }
      // A device without HpOrNull cannot serve panel requests, so it is rejected before any
      // session lookup.
      if( device.HpOrNull == null ) {
        Logger.General().Error( ip, "Device is not HP device." );
        throw new Exception( String.Format( Text.GetTextEwb( "hp.general.error.hp_device"), ip ) );
      }
      session = DataBase.EbxSessionFactory.GetSession( device, user );
      if( session == null ) {
        Logger.General().Error( ip, "Can't find session for user " + user.Name );
        throw new Exception( String.Format( Text.GetTextEwb( "hp.general.error.unknown_session"), user.Name, ip ) );
      }
    }

    internal JObject GetProcessScreenText( Web.Request.WebRequest request )
    {
      JObject json = new();
      string? ip = null;
      try {
        ParseRequest( request, out ip, out IEbxSession? session, out IDevice? device, out IUser? user );
        if( session != null && user != null ) {
          // The balance is reported only when money mode is on for this device and user.
          if( HpTools.IsMoneyModeEnabled( device, user ) ) {
            json.Add( "current_user_balance", session.BudgetTotal );
          }
        }
        if( user != null ) {
          var allJobs = DataBase.JobFactory.GetAllEwbSinglePrintJobs();
          int numberOfJobs = 0;
          if( allJobs.Count > 0 ) {
            // Jobs are grouped by a tuple of device OID and user OID strings. When no group
            // matches, FirstOrDefault yields a default pair whose Value is null, so the count
            // falls back to 0.
            KeyValuePair<Tuple<string, string>, List<IJob>> entry = allJobs.Where( s => s.Key.Equals( new Tuple<string, string>( device.Oid.ToString(), user.Oid.ToString() ) ) ).ToList().FirstOrDefault();
            numberOfJobs = entry.Value?.Count() ?? 0;
          }
          json.Add( "remaining_job_count", numberOfJobs );
        }

        JArray jobsJSON = new();
        List<IHpJob> jobs = DataBase.HpJobFactory.FindBySession( session );
        // With no jobs, the reply carries no_jobs and omits the jobs array entirely; the balance
        // and remaining count, if added above, still go out.
        if( jobs.Count == 0 ) {
          json.Add( "no_jobs", true );
          return json;
        }
        foreach( IHpJob job in jobs ) {
          JObject jobJson = new();
          IJob? copyJob = null;
          jobJson.Add( "job_id", job.JobId );
          jobJson.Add( "type", job.Type.ToString() );
          switch( job.Type ) {
            case HpJobType.PRINT:
              copyJob = DataBase.JobFactory.FindByJobId( job.JobId );
              // The document name comes from the matching job record; when none is found, the
              // entry has no type_message.
              if( copyJob != null ) {
                string? documentName = copyJob.DocumentName;
                jobJson.Add( "type_message", String.Format( Text.GetTextEwb( "hp.panel.process_screen.print" ), documentName ) );
              }
              break;
            case HpJobType.COPY:
              jobJson.Add( "type_message", Text.GetTextEwb( "hp.panel.process_screen.copy" ) );
              break;
            case HpJobType.SCAN_4_MAIL:
            case HpJobType.SCAN_4_NET:
              jobJson.Add( "type_message", Text.GetTextEwb( "hp.panel.process_screen.scan" ) );
              break;
          }
          switch( job.Status ) {
            case HpJobStatus.Ready:
              // Ready is shown as a transfer only for print jobs; a Ready copy or scan job is
              // reported to the panel as Printing.
              if( job.Type == HpJobType.PRINT ) {
                jobJson.Add( "status", HpJobStatus.Ready.ToString() );
                jobJson.Add( "status_message", Text.GetTextEwb( "hp.panel.process_screen.status_transfer" ) );
              } else {
                jobJson.Add( "status", HpJobStatus.Printing.ToString() );
                jobJson.Add( "status_message", Text.GetTextEwb( "hp.panel.process_screen.status_printing" ) );
              }
              break;
            case HpJobStatus.Printing:
              jobJson.Add( "status", HpJobStatus.Printing.ToString() );
              jobJson.Add( "status_message", Text.GetTextEwb( "hp.panel.process_screen.status_printing" ) );
              break;
            case HpJobStatus.Error:
              jobJson.Add( "status", HpJobStatus.Error.ToString() );
              jobJson.Add( "status_message", Text.GetTextEwb( "hp.panel.process_screen.status_error" ) );
              break;
            case HpJobStatus.CancelStarted:
              jobJson.Add( "status", HpJobStatus.CancelStarted.ToString() );
              jobJson.Add( "status_message", Text.GetTextEwb( "hp.panel.process_screen.status_cancel_started" ) );
              break;
            case HpJobStatus.Cancelled:
              jobJson.Add( "status", HpJobStatus.Cancelled.ToString() );
              jobJson.Add( "status_message", Text.GetTextEwb( "hp.panel.process_screen.status_canceled" ) );
              break;
            case HpJobStatus.Printed:
              jobJson.Add( "status", HpJobStatus.Printed.ToString() );
              jobJson.Add( "status_message", Text.GetTextEwb( "hp.panel.process_screen.status_finished" ) );
              break;
          }
          // There is one entry per page group, and the total is the sum of black-and-white and
          // colour pages. For example, 3 and 2 pass the numbers 5, 3 and 2 to the format string.
          JArray pageArray = new();
          foreach( IPages pages in job.Pages ) {
            JObject pageJson = new();
            pageJson.Add( "format_message", String.Format( Text.GetTextEwb( "hp.panel.process_screen.format" ), pages.Format.ToString() ) );
            pageJson.Add( "pages_message", String.Format( Text.GetTextEwb( "hp.panel.process_screen.pages" ), pages.PagesBw + pages.PagesColor, pages.PagesBw, pages.PagesColor ) );
            pageArray.Add( pageJson );
          }
          jobJson.Add( "pages", pageArray );
          jobsJSON.Add( jobJson );
        }
        json.Add( "jobs", jobsJSON );
        // Flags the whole reply when any job is cancelling or cancelled, in addition to each job's
        // own status.
        if( jobs.Exists( hpJob => hpJob.Status == HpJobStatus.CancelStarted || hpJob.Status == HpJobStatus.Cancelled ) ) {
          json.Add( "jobs_cancelled", true );
        }
        return json;
      } catch( Exception ex ) {
        Logger.General().Error( ip, ex );
        return WebTools.CreateErrorJson( ex.Message );
      }
    }

    /// <summary>
    /// Returns true when the budget has not fallen below the overrun limit. With a limit of -10, a
    /// budget of -4 passes, while -12 fails and the message shows both amounts as currency. A limit
    /// of 0 fails any negative budget and uses the separate no-limit text.
    /// </summary>
    internal static bool CheckBalanceBeforeStart( IEbxSession session, IDevice device, out string? message )
    {
      Logger.General().Info( device.IpAddress, "session.BudgetTotal=" + session.BudgetTotal + " OverrunBalance=" + device.HpOrNull.OverrunBalance );
      if( session.BudgetTotal >= device.HpOrNull.OverrunBalance ) // device.HpOrNull.OverrunBalance is represented as a negative amount
      {
        message = String.Empty;
        return true;
      }
      if( device.HpOrNull.OverrunBalance == 0 ) {
        message = Text.GetTextEwb( "hp.general.no_balance_limit", session.Language );
      } else {
        message = String.Format( Text.GetTextEwb( "hp.general.no_balance", session.Language ), new CurrencyBuilder().Create( session.BudgetTotal, true ), new CurrencyBuilder().Create( device.HpOrNull.OverrunBalance, true ) );
      }
      Logger.General().Info( device.IpAddress, message );
      return false;
    }
  }
}
