/*
 * Builds the JSON answers for the management dashboard's AJAX calls: the event-log listing and its
 * retention setting, a per-device health summary, monthly chart series, paginated per-user and
 * per-device stats, and an upload usage summary. Each public method reads from the DataBase
 * factories, Config or CloudManager and returns a JObject. Most of them catch any exception, log
 * it to the management logger and return WebTools.CreateErrorJson with the exception message
 * instead of throwing. The only instance state is the execUser label set in the constructor, which
 * the retention setter writes into its log line. Stored event-log entries are turned into text by
 * CombineEventLog at read time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.WebServer.Log;
using quaravan.Core.Misc;
using quaravan.Core.Web;
using quaravan.Core.DB;
using quaravan.Core.DB.Stat;
using quaravan.ToolBox.Misc;
using quaravan.ToolBox.Cloud;
using quaravan.WebServer.Html.Templates;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;

namespace quaravan.WebServer.Management.Ajax
{
  /// <summary>
  /// Created per management session; the session supplies the user and address that end up in the
  /// change log of the retention setting.
  /// </summary>
  sealed class AjaxDashboardPage
  {
    /// <summary>
    /// Holds "&lt;ExecUser&gt; - &lt;RemoteAddress&gt;" for the lifetime of the instance; it is
    /// read only by the log entry in DashboardEventLogChangeCleanerTime.
    /// </summary>
    private string execUser = String.Empty;

    public AjaxDashboardPage(ManagementSession session)
    {
      execUser = session.ExecUser + " - " + session.RemoteAddress;
    }

    /// <summary>
    /// Lists the event log entries created between fromTime and toTime, renders each one to text,
    /// and attaches the current retention setting in hours.
    /// </summary>
    public JObject DashboardEventLogGetAllForTimeFrame(WebRequestArguments args)
    {
      try
      {
        // fromTime and toTime arrive as Unix-time strings; any exception from parsing them or from
        // the query lands in the catch below, so the caller gets the error JSON rather than a
        // partial list.
        DateTime from = DateTimeTools.ConvertFromUnixString(args.GetStringValue("fromTime"));
        DateTime to = DateTimeTools.ConvertFromUnixString(args.GetStringValue("toTime"));
        List<IEventLog> eventLogs = DataBase.EventLogFactory.GetAllForTimeFrame(from, to);

        JArray messages = new JArray();
        foreach (IEventLog eventLog in eventLogs)
        {
          // Each entry stores a text key plus arguments rather than finished text, so the message
          // is rendered here in the configured language when the list is read.
          string message = CombineEventLog(eventLog.Key, eventLog.Values);
          messages.Add(
            new JObject
            {
              { "oid", eventLog.Oid.ToString() },
              { "timestamp", DateTimeTools.ToDateTimeString(eventLog.Created) },
              { "type", eventLog.Type.ToString() },
              { "message", message }
            }
          );
        }

        // cleaner_time echoes Config.DeleteEventLogsAfterHours, the same value that
        // DashboardEventLogChangeCleanerTime writes, so the page can show it next to the list.
        return new JObject()
               {
                 { "messages", messages },
                 { "cleaner_time", Config.DeleteEventLogsAfterHours}
               };
      }
      catch (Exception e)
      {
        Logger.Management().Error(e);
        return WebTools.CreateErrorJson(e.Message);
      }
    }

    /// <summary>
    /// Looks up the localized template for key and fills its {0}, {1}… placeholders with values in
    /// order. Example: the template "Device {0} went offline" with values ["A1"] gives "Device A1
    /// went offline". If String.Format throws because the template names {2} but only two values
    /// exist, the result is the raw template, " =&gt; " and the comma-joined values, e.g. "Device
    /// {0} {2} =&gt; A1,B2".
    /// </summary>
    private string CombineEventLog(string key, List<string> values)
    {
      Lang lang = Config.Language;
      string message = Text.GetText(key, lang);
      try
      {
          return String.Format(message, values.ToArray());
      }
      catch (Exception)
      {
        StringBuilder sb = new StringBuilder(Text.GetText(key, lang));
        // Not nice but an indication that something is wrong with this key.
        sb.Append(" => ");
        sb.Append(String.Join(",", values.ToArray()));
        return sb.ToString();
      }
    }

    /// <summary>
    /// Stores a new retention time in hours for event log entries and logs who changed it.
    /// </summary>
    public JObject DashboardEventLogChangeCleanerTime(WebRequestArguments args)
    {
      try
      {
        // int.TryParse leaves value at 0 when "value" is missing or not an integer, so such a
        // request still stores 0 instead of ending in the catch; what 0 means is decided by
        // whatever reads this setting.
        int value = 0;
        int.TryParse(args.GetStringValue("value"), out value);

        Config.DeleteEventLogsAfterHours = value;
        Logger.Management().Info("[{0}] set 'DeleteEventLogsAfterHours' to {1}", execUser, value);

        return new JObject();
      }
      catch (Exception e)
      {
        Logger.Management().Error(e);
        return WebTools.CreateErrorJson(e.Message);
      }
    }

    /// <summary>
    /// Deletes every event log entry in one call, with no time filter; success is answered with an
    /// empty object.
    /// </summary>
    public JObject DashboardEventLogRemove()
    {
      try
      {
        DataBase.EventLogFactory.DeleteAll();
        return new JObject();
      }
      catch (Exception e)
      {
        Logger.Management().Error(e);
        return WebTools.CreateErrorJson(e.Message);
      }
    }
    
    /// <summary>
    /// Collects readable problems for every device: setup, online and service state, then toner
    /// cartridges, then paper drawers. Devices without any finding are left out of the result.
    /// showColor marks the severe findings (uninitialized, toner not installed or empty, empty
    /// drawer) and turns the device state into "error"; the other findings only give "warning".
    /// There is no try/catch here, so an exception reaches the caller.
    /// </summary>
    public JObject DashboardDeviceHealthGetAll()
    {
      JArray devices = new JArray();

      foreach (IDevice device in DataBase.DeviceFactory.GetAll())
      {
        List<string> messages = new List<string>();
        bool showColor = false;
        string deviceType = "";
        // Ebx and Eb3 both map to "ebx"; any other type leaves device_type as an empty string.
        switch (device.Type)
        {
          case DeviceType.Ebx:
          case DeviceType.Eb3:
            deviceType = "ebx";
            break;
          case DeviceType.Hp:
            deviceType = "hp";
            break;
          case DeviceType.Esf:
            deviceType = "esf";
            break;
        }
        
        // name falls back to UniqueIdentifier when Description is null or empty.
        JObject messageGroup = new JObject()
        {
          { "oid", device.Oid.ToString() },
          { "name", string.IsNullOrEmpty(device.Description) ? device.UniqueIdentifier : device.Description},
          { "device_type", deviceType }
        };
        
        // The else-if chain adds at most one state message per device: uninitialized first, then
        // offline, then service mode. For Hp, "uninitialized" needs HpOrNull to be set and not
        // configured; a null HpOrNull goes straight on to the online check.
        if (device.Type == DeviceType.Hp)
        {
          if (device.HpOrNull != null && !device.HpOrNull.IsConfigured)
          {
            messages.Add(Text.GetText("hp.health.uninitialized"));
            showColor = true;
          }
          else if (!device.IsOnline)
          {
            string key = "hp.health.offline";
            // The Hp text gets LastOnline appended as a fixed English suffix, whereas the other
            // branch passes it as the {0} argument of its template.
            messages.Add(Text.GetText(key) + " (Last online: " + device.LastOnline + ")");
          }
          else if (device.ServiceModeEnabled)
          {
            string key = "hp.health.service_mode_enabled";
            messages.Add(Text.GetText(key));
          }
        }
        else
        {
          // Non-Hp devices count as uninitialized while they have no serial number.
          if (string.IsNullOrEmpty(device.SerialNumber))
          {
            messages.Add(Text.GetText("ebx.health.uninitialized"));
            showColor = true;
          }
          else if (!device.IsOnline)
          {
            string key = "ebx.health.offline";
            // LastOnline equal to DateTime.MinValue is shown as "-" instead of that date.
            messages.Add(string.Format(Text.GetText(key), (device.LastOnline == DateTime.MinValue) ? "-" : device.LastOnline.ToString()));
          }
          else if (device.ServiceModeEnabled)
          {
            string key = "ebx.health.service_mode_enabled";
            messages.Add(Text.GetText(key));
          }
        }

        // CheckTonerLevel turns each raw toner value into four flags. The messages below are added
        // only when the error-state flag is set, so a low or empty flag without it produces no
        // message.
        DataBase.DeviceFactory.CheckTonerLevel(device.TonerYellow, out bool yellowLow, out bool yellowEmpty,
          out bool yellowNotInstalled, out bool yellowErrorState);
        DataBase.DeviceFactory.CheckTonerLevel(device.TonerMagenta, out bool magentaLow, out bool magentaEmpty,
          out bool magentaNotInstalled, out bool magentaErrorState);
        DataBase.DeviceFactory.CheckTonerLevel(device.TonerCyan, out bool cyanLow, out bool cyanEmpty,
          out bool cyanNotInstalled, out bool cyanErrorState);
        DataBase.DeviceFactory.CheckTonerLevel(device.TonerBlack, out bool blackLow, out bool blackEmpty,
          out bool blackNotInstalled, out bool blackErrorState);
        DataBase.DeviceFactory.CheckTonerLevel(device.TonerErasableBlue, out bool erasableBlueLow, out bool erasableBlueEmpty,
          out bool erasableBlueNotInstalled, out bool erasableBlueErrorState);

        // The Hp branch reports yellow, magenta, cyan and black; the erasable blue flags computed
        // above are reported only in the other branch.
        if (device.Type == DeviceType.Hp)
        {
          if (yellowErrorState)
          {
            // Not installed and empty are severe and set showColor, while low only adds a
            // warning-level message; one cartridge can add several messages when several of its
            // flags are set.
            if (yellowNotInstalled)
            {
              messages.Add(Text.GetText("hp.health.toner.yellow.not.installed"));
              showColor = true;
            }
            if (yellowEmpty)
            {
              messages.Add(Text.GetText("hp.health.toner.yellow.empty"));
              showColor = true;
            }
            if (yellowLow)
            {
              messages.Add(Text.GetText("hp.health.toner.yellow.low"));
            }
          }
        
          if (magentaErrorState)
          {
            if (magentaNotInstalled)
            {
              messages.Add(Text.GetText("hp.health.toner.magenta.not.installed"));
              showColor = true;
            }

            if (magentaEmpty)
            {
              messages.Add(Text.GetText("hp.health.toner.magenta.empty"));
              showColor = true;
            }

            if (magentaLow)
            {
              messages.Add(Text.GetText("hp.health.toner.magenta.low"));
            }
          }

          if (cyanErrorState)
          {
            if (cyanNotInstalled)
            {
              messages.Add(Text.GetText("hp.health.toner.cyan.not.installed"));
              showColor = true;
            }

            if (cyanEmpty)
            {
              messages.Add(Text.GetText("hp.health.toner.cyan.empty"));
              showColor = true;
            }

            if (cyanLow)
            {
              messages.Add(Text.GetText("hp.health.toner.cyan.low"));
            }
          }

          if (blackErrorState)
          {
            if (blackNotInstalled)
            {
              messages.Add(Text.GetText("hp.health.toner.black.not.installed"));
              showColor = true;
            }

            if (blackEmpty)
            {
              messages.Add(Text.GetText("hp.health.toner.black.empty"));
              showColor = true;
            }

            if (blackLow)
            {
              messages.Add(Text.GetText("hp.health.toner.black.low"));
            }
          }
        }
        else
        {
          // Same checks as the Hp branch but with ebx text keys, plus erasable blue after black.
          if (yellowErrorState)
          {
            if (yellowNotInstalled)
            {
              messages.Add(Text.GetText("ebx.health.toner.yellow.not.installed"));
              showColor = true;
            }
            if (yellowEmpty)
            {
              messages.Add(Text.GetText("ebx.health.toner.yellow.empty"));
              showColor = true;
            }
            if (yellowLow)
            {
              messages.Add(Text.GetText("ebx.health.toner.yellow.low"));
            }
          }
        
          if (magentaErrorState)
          {
            if (magentaNotInstalled)
            {
              messages.Add(Text.GetText("ebx.health.toner.magenta.not.installed"));
              showColor = true;
            }

            if (magentaEmpty)
            {
              messages.Add(Text.GetText("ebx.health.toner.magenta.empty"));
              showColor = true;
            }

            if (magentaLow)
            {
              messages.Add(Text.GetText("ebx.health.toner.magenta.low"));
            }
          }

          if (cyanErrorState)
          {
            if (cyanNotInstalled)
            {
              messages.Add(Text.GetText("ebx.health.toner.cyan.not.installed"));
              showColor = true;
            }

            if (cyanEmpty)
            {
              messages.Add(Text.GetText("ebx.health.toner.cyan.empty"));
              showColor = true;
            }

            if (cyanLow)
            {
              messages.Add(Text.GetText("ebx.health.toner.cyan.low"));
            }
          }

          if (blackErrorState)
          {
            if (blackNotInstalled)
            {
              messages.Add(Text.GetText("ebx.health.toner.black.not.installed"));
              showColor = true;
            }

            if (blackEmpty)
            {
              messages.Add(Text.GetText("ebx.health.toner.black.empty"));
              showColor = true;
            }

            if (blackLow)
            {
              messages.Add(Text.GetText("ebx.health.toner.black.low"));
            }
          }
          if (erasableBlueErrorState)
          {
            if (erasableBlueNotInstalled)
            {
              messages.Add(Text.GetText("ebx.health.toner.erasable_blue.not.installed"));
              showColor = true;
            }

            if (erasableBlueEmpty)
            {
              messages.Add(Text.GetText("ebx.health.toner.erasable_blue.empty"));
              showColor = true;
            }

            if (erasableBlueLow)
            {
              messages.Add(Text.GetText("ebx.health.toner.erasable_blue.low"));
            }
          }
        }

        // Drawers are grouped so one message lists all empty drawers and another all low ones;
        // with drawers 1 and 3 empty, their two names are joined with a comma and inserted as {0}
        // of the single "empty" message.
        List<string> emptyDrawersList = new List<string>();
        List<string> lowDrawersList = new List<string>();
        if (device.Type == DeviceType.Hp)
        {
          foreach (IDrawer drawer in device.Drawers)
          {
            DataBase.DeviceFactory.CheckDrawerLevel(drawer.Level, out bool lowLevelReached, out bool emptyLevelReached);
            // Empty takes precedence over low, so an empty drawer is never also listed as low.
            if (emptyLevelReached)
            {
              // The Hp and non-Hp drawer loops differ only in whose GetDrawerName turns the drawer
              // number into a label and in the text keys used.
              emptyDrawersList.Add(AjaxHpPage.GetDrawerName(drawer.Number));
              showColor = true;
            } else if (lowLevelReached)
            {
              lowDrawersList.Add(AjaxHpPage.GetDrawerName(drawer.Number));
            }
          }
        
          // Create drawer messages for each drawer with low or empty paper levels
          if (emptyDrawersList.Count > 0)
          {
            messages.Add(string.Format(Text.GetText("hp.health.drawer.empty"), string.Join(",", emptyDrawersList)));
          }

          if (lowDrawersList.Count > 0)
          {
            messages.Add(string.Format(Text.GetText("hp.health.drawer.low"), string.Join(",", lowDrawersList)));
          }
        }
        else
        {
          foreach (IDrawer drawer in device.Drawers)
          {
            DataBase.DeviceFactory.CheckDrawerLevel(drawer.Level, out bool lowLevelReached, out bool emptyLevelReached);
            if (emptyLevelReached)
            {
              emptyDrawersList.Add(AjaxEbxPage.GetDrawerName(drawer.Number));
              showColor = true;
            } else if (lowLevelReached)
            {
              lowDrawersList.Add(AjaxEbxPage.GetDrawerName(drawer.Number));
            }
          }
        
          // Create drawer messages for each drawer with low or empty paper levels
          if (emptyDrawersList.Count > 0)
          {
            messages.Add(string.Format(Text.GetText("ebx.health.drawer.empty"), string.Join(",", emptyDrawersList)));
          }

          if (lowDrawersList.Count > 0)
          {
            messages.Add(string.Format(Text.GetText("ebx.health.drawer.low"), string.Join(",", lowDrawersList)));
          }
        }
        
        // A device is added when it has at least one message; its messages are joined with <br>
        // for HTML display.
        if (messages.Count > 0)
        {
          messageGroup.Add("state", showColor ? "error" : "warning");
          messageGroup.Add("message", string.Join("<br>", messages));
          devices.Add(messageGroup);
        }
      }

      return new JObject() { { "devices", devices } };
    }

    /// <summary>
    /// One-shot flag: a true value is cleared in Config before answering, so only the first call
    /// after it was set returns showError; later calls get an empty object until something sets it
    /// again.
    /// </summary>
    public JObject DashboardGetShowError()
    {
      try
      {
        JObject result = new JObject();
        if (Config.ShowDashboardError)
        {
          Config.ShowDashboardError = false;
          result.Add("showError", true);
        }

        return result;
      }
      catch (Exception e)
      {
        Logger.Management().Error(e);
        return WebTools.CreateErrorJson(e.Message);
      }
    }

    /// <summary>
    /// Builds two month-keyed chart series, page counts and upload volume in whole MiB. The range
    /// starts at the later of the oldest stored month and eleven months before the current month
    /// and runs through the current month, so at most twelve entries appear. Example: in March,
    /// with stats going back several years, the series runs from April of the previous year to
    /// March; with stats only since January of this year it runs January to March.
    /// </summary>
    public JObject DashboardGetStatsForCharts()
    {
      // Get the first day of the current month
      DateTime currentDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

      // Default to current date for the oldest date if no stats are found
      DateTime oldestDate = currentDate;
        
      // Query the database to find the oldest date that has stats
      IStat oldestStat = DataBase.StatFactory.GetFirstStat();
      // When no stats exist, oldestDate stays at the current month, so the loop below lists only
      // the current month.
      if (oldestStat != null)
      {
        // Convert the Stat's year and month into a DateTime
        oldestDate = new DateTime(oldestStat.Year, oldestStat.Month, 1);
      }
      else
      {
        Logger.System().Error("No stats found in the database.");
      }

      // Show at most the last twelve months
      int numberOfMonths = 12;

      // Prepare JSON object for the pages count data
      JObject pagesCountJsonObject = new JObject();
      JObject uploadJobSizeJsonObject = new JObject();
        
      // -numberOfMonths + 1 is -11; together with the current month that spans twelve months.
      DateTime statsFromDate = (oldestDate > currentDate.AddMonths(-numberOfMonths + 1)) ? oldestDate : currentDate.AddMonths(-numberOfMonths + 1);

      // Iterate over the last numberOfMonths, starting from statsFromDate
      while (statsFromDate <= DateTime.Now)
      {
        // Months without a stat row are still emitted with 0, so the chart has no gaps.
        IStat statThisMonth = DataBase.StatFactory.GetStatByDate(statsFromDate.Year, statsFromDate.Month);

        int totalPagesCountPerMonth = 0;
        long totalUploadJobSizePerMonth = 0;

        if (statThisMonth != null)
        {
          totalPagesCountPerMonth = statThisMonth.TotalPagesCount;
          totalUploadJobSizePerMonth = statThisMonth.TotalUploadJobSize;
        }
        
        // Keys use a two-digit month, a slash and a four-digit year with the invariant culture, so
        // they do not depend on the server's locale.
        string formattedMonthYear = statsFromDate.ToString("MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
        pagesCountJsonObject[formattedMonthYear] = totalPagesCountPerMonth;
        // Two integer divisions by 1024 truncate to whole MiB: 3,500,000 bytes become 3417 and
        // then 3.
        uploadJobSizeJsonObject[formattedMonthYear] = totalUploadJobSizePerMonth/1024/1024;

        // Move to the first day of the next month
        statsFromDate = new DateTime(statsFromDate.Year, statsFromDate.Month, 1).AddMonths(1);
      }

      JObject statsData = new JObject()
      {
        { "pagesCountData", pagesCountJsonObject },
        { "uploadJobSizeData", uploadJobSizeJsonObject }
      };
      
      // Combine the JSON objects into the response
      return new JObject()
      {
        { "statsData", statsData }
      };
    }

    /// <summary>
    /// Passes the paging arguments and the caller-supplied encryptPassword to the stats factory,
    /// which builds the whole response object.
    /// </summary>
    public JObject DashboardUserGetPagesPerUser(WebRequestArguments args)
    {
      Lang lang = Config.Language;
      string encryptPassword = args.GetStringValue("encryptPassword");

      try
      {
        return DataBase.UserDeviceStatFactory.GetUserPagesCountForManagement(new PaginatedListParameters(args), encryptPassword);
      }
      catch (Exception e)
      {
        Logger.Management().Error(e);
        return WebTools.CreateErrorJson(e.Message);
      }
    }

    // Gets the user upload job size data
    public JObject DashboardUserGetUploadJobSizePerUser(WebRequestArguments args)
    {
      // Same pattern as DashboardUserGetPagesPerUser, but the factory returns upload volumes per
      // user.
      Lang lang = Config.Language;
      string encryptPassword = args.GetStringValue("encryptPassword");

      try
      {
        return DataBase.UserDeviceStatFactory.GetUserUploadJobSizeForManagement(new PaginatedListParameters(args), encryptPassword);
      }
      catch (Exception e)
      {
        Logger.Management().Error(e);
        return WebTools.CreateErrorJson(e.Message);
      }
    }

    // Gets the device page count data
    public JObject DashboardDeviceGetPagesCount(WebRequestArguments args)
    {
      // Same pattern again, with page counts grouped by device instead of by user.
      Lang lang = Config.Language;
      string encryptPassword = args.GetStringValue("encryptPassword");

      try
      {
        return DataBase.UserDeviceStatFactory.GetDevicePagesCountForManagement(new PaginatedListParameters(args), encryptPassword);
      }
      catch (Exception e)
      {
        Logger.Management().Error(e);
        return WebTools.CreateErrorJson(e.Message);
      }
    }

    /// <summary>
    /// A small-business host reports the sub-entry whose Uid matches SmallBusiness.StaticUid,
    /// unless that uid is "bririTo.system". If no entry matches, this throws and nothing here
    /// catches it.
    /// </summary>
    public JObject DashboardGetUploadSummary()
    {
      StartupInfoData startupInfoData = CloudManager.StartupInfo;
      if (CloudManager.StartupInfo.IsSmallBusinessHost && SmallBusiness.StaticUid != "bririTo.system")
      {
        startupInfoData = CloudManager.StartupInfo.SmallBusinessDatas.FirstOrDefault((StartupInfoData d) => d.Uid == SmallBusiness.StaticUid);
        if (startupInfoData == null)
        {
          throw new Exception("No startupInfo for SmallBusiness uid '" + SmallBusiness.StaticUid + "'");
        }
      }
      // Used for license type options
      if (startupInfoData.LicenseType != LicenseType.YearlySubscription)
      {
        // Any license other than YearlySubscription gets placeholder values: "N/A" for every
        // amount, the literal date pattern as every timespan, and no
        // upload_job_size_estimated_fits_limit key.
        Logger.System().Error("LicenseType is not YearlySubscription! LicenseType: " + startupInfoData.LicenseType.ToString());

        JObject usage = new JObject()
        {
          { "upload_job_size_included", "N/A" },
          { "upload_job_size_included_timespan", "dd/MM/yyyy - dd/MM/yyyy" },
          { "upload_job_size_used", "N/A" },
          { "upload_job_size_used_timespan", "dd/MM/yyyy - dd/MM/yyyy" },
          { "upload_job_size_estimated", "N/A" },
          { "upload_job_size_estimated_timespan", "dd/MM/yyyy - dd/MM/yyyy" }
        };

        return new JObject()
        {
          { "usageSummary", usage }
        };
      }
      
      // CurrentUsagePeriodEnd is treated as exclusive: the displayed ranges end one day before it.
      DateTime fromDateTime = startupInfoData.CurrentUsagePeriodStart;
      DateTime toDateTime = startupInfoData.CurrentUsagePeriodEnd;

      // Used volume sums TotalUploadJobSize over the stats that GetAllStatsBetween returns from
      // the period start up to now; which months count at the edges depends on that method.
      long totalUploadJobSizeSincePeriodStart =
        DataBase.StatFactory.GetAllStatsBetween(fromDateTime, DateTime.Now).Sum(stat => stat.TotalUploadJobSize);
      long upLoadJobSizeEstimated = startupInfoData.CurrentUsage.UploadJobSizeEstimated;
      // The estimate is reduced to whole MiB only for the comparison with TotalFairUsageLimitMb,
      // while the displayed estimate uses the raw bytes. Example: 5,368,709,120 bytes is 5120 MiB,
      // which fits a 5120 MB limit because the test is <=.
      long upLoadJobSizeEstimatedMB = upLoadJobSizeEstimated / 1024 / 1024;
      // The included limit is already in MB, so FormattedBytes gets the "MB" unit for it and
      // "bytes" for the other two amounts.
      JObject usageSummary = new JObject()
      {
        { "upload_job_size_included", Helper.FormattedBytes( startupInfoData.TotalFairUsageLimitMb, 2, "MB") },
        { "upload_job_size_included_timespan", $"{fromDateTime:dd/MM/yyyy} - {toDateTime.AddDays(-1):dd/MM/yyyy}" },

        { "upload_job_size_used", Helper.FormattedBytes( totalUploadJobSizeSincePeriodStart, 2, "bytes") },
        { "upload_job_size_used_timespan", $"{fromDateTime:dd/MM/yyyy} - {DateTime.Now:dd/MM/yyyy}" },

        { "upload_job_size_estimated", Helper.FormattedBytes( upLoadJobSizeEstimated, 2, "bytes") },
        { "upload_job_size_estimated_timespan", $"{fromDateTime:dd/MM/yyyy} - {toDateTime.AddDays(-1):dd/MM/yyyy}" },
        { "upload_job_size_estimated_fits_limit", upLoadJobSizeEstimatedMB <= startupInfoData.TotalFairUsageLimitMb }
      };

      return new JObject()
      {
        { "usageSummary", usageSummary }
      };
    }
  }
}
