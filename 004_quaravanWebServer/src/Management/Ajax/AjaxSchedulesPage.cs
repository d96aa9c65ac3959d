/*
 * Serves the AJAX calls of the schedule (task) management page and returns every result as a
 * JObject. Each request method follows the same path: it reads the task oid from the request,
 * loads the task through DataBase.TaskFactory, then reads, creates, deletes, edits or runs it.
 * Every exception is caught, logged and returned as error JSON, so the caller never sees one. Task
 * settings live in the task's Args map under storage keys; SchedulesGetTaskData renames these keys
 * for the page, and SchedulesChangeSetting maps the page's dotted setting names back to them. The
 * only state shared across calls is the execUser log prefix set by the constructor.
 */
using quaravan.Core;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Misc;
using quaravan.Core.Misc.Currency;
using quaravan.Core.Schedules;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;
using quaravan.WebServer.Misc;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;

namespace quaravan.WebServer.Management.Ajax
{
  /// <summary>
  /// This class is used for the ajax functions of the schedule (task) management page. 
  /// </summary>
  internal sealed class AjaxSchedulesPage
  {
    /// <summary>
    /// Log prefix built once per instance from the session's user and remote address. Every log
    /// line written by the methods below starts with it.
    /// </summary>
    private string execUser = string.Empty;

    /// <summary>
    /// Constructor for the ajax call class for the schedule (task) management page.
    /// </summary>
    /// <param name="session">The related management session.</param>
    public AjaxSchedulesPage(ManagementSession session)
    {
      this.execUser = session.ExecUser + " - " + session.RemoteAddress;
    }

    /// <summary>
    /// Get all task objects.
    /// </summary>
    public JObject SchedulesGetAllTasks()
    {
      try
      {
        // These four task types are offered on every installation. The two blocks below add more
        // types depending on whether this is a Pro installation and on the product name.
        List<TaskType> arr = new List<TaskType>() { TaskType.SyncTask, TaskType.QuotaTask, TaskType.DBBackupTask, TaskType.CardIdsRemoveTask };

        // Report and records-sync tasks need a Pro installation or one particular product name.
        if (Core.App.Installation.ProVersion || ApplicationInfo.Product.Name == "MOPS")
        {
          arr.Add(TaskType.ReportTask);
          arr.Add(TaskType.RecordsSyncTask);
        }

        // Balance and project-import tasks need a Pro installation, with no product-name
        // exception.
        if (Core.App.Installation.ProVersion)
        {
          arr.Add(TaskType.BalanceTask);
          arr.Add(TaskType.ProjectImportTask);
        }

        // Only tasks of the types collected above are returned. A stored task of any other type
        // stays hidden from the list.
        IEnumerable<JObject> tasks = Core.DB.DataBase.TaskFactory.GetAllForTypes(arr).Select((task) =>
        {
          return new JObject() {
            { "oid", task.Oid.ToString() },
            { "name", task.Name },
            { "desc", task.Description },
          };
        });

        // The calendar configuration is sent with the list so the page can set up its date pickers
        // from the same response.
        return new JObject() {
          { "tasks", new JArray(tasks) },
          { "calendarConfig", DateTimeTools.GetCalendarConfig() },
        };
      }
      catch (Exception e)
      {
        Logger.Management("SchedulesGetAllTasks").Error(e);
        // A failure is returned as error JSON carrying the exception message instead of being
        // rethrown. Every method below does the same.
        return WebTools.CreateErrorJson(e.Message);
      }
    }

    /// <summary>
    /// Get all task data.
    /// </summary>
    public JObject SchedulesGetTaskData(WebRequestArguments args)
    {
      // The language is read before the try block because the report branch below uses it to
      // translate built-in report names.
      Lang language = Core.App.Config.Language;

      try
      {
        string soid = args.GetStringValue("oid");
        ITask currTask = null;

        if (!string.IsNullOrEmpty(soid))
        {
          // Oid.Parse may throw on a malformed oid. The catch at the end then turns that into
          // error JSON with the exception message.
          currTask = DataBase.TaskFactory.FindByOID(DataBase.Oid.Parse(soid));

          if (currTask != null)
          {
            JObject data = new JObject();

            data.Add("oid", currTask.Oid.ToString());
            data.Add("type", currTask.Class.ToString());
            data.Add("name", currTask.Name);
            data.Add("desc", currTask.Description);
            data.Add("enabled", currTask.Enabled);
            data.Add("ignoreMissed", currTask.IgnoreMissed);

            // The next run is split into a date string plus separate hour and minute values. These
            // match the nextRun, nextRunHour and nextRunMinute settings handled in
            // SchedulesChangeSetting.
            data.Add("nextRunDate", DateTimeTools.ToDateString(currTask.NextRun));
            data.Add("nextRunHour", currTask.NextRun.Hour);
            data.Add("nextRunMinute", currTask.NextRun.Minute);

            JObject interval = new JObject();

            interval.Add("years", currTask.ScheduleInterval.Years);
            interval.Add("months", currTask.ScheduleInterval.Months);
            interval.Add("days", currTask.ScheduleInterval.Days);
            interval.Add("hours", currTask.ScheduleInterval.Hours);
            interval.Add("minutes", currTask.ScheduleInterval.Minutes);
            data.Add("interval", interval);

            // Each task type adds its own block of settings under its own key: sync, report,
            // recordsSync, balance, quota, backup, cards or project_import. Any other type gets
            // only the common fields above.
            if (currTask.Class == TaskType.SyncTask)
            {
              // Every domain is listed with its self-enrollment flag, so the page can offer all of
              // them as choices for the sync task.
              IEnumerable<JObject> arr_doms = from b in DataBase.DomainFactory.GetAll()
                                              select new JObject()
                                              {
                                                { "oid", b.Oid.ToString() },
                                                { "name", b.Name },
                                                { "selfEnrollment", b.AzureAd.SelfEnrollment },
                                              };

              data.Add("domains", new JArray(arr_doms));

              // The stored keys (oid, syncDisplayName, syncAlias and so on) are renamed to the
              // page's names (domainOid, displayName, alias and so on). Each value is put under
              // the new key before the old key is removed. Unlike SchedulesChangeSetting, this
              // method never assigns the map back to currTask.Args.
              Map<string, object> synArgs = currTask.Args;

              synArgs.Put("domainOid", synArgs.GetStringValue("oid"));
              synArgs.Remove("oid");

              // The second argument to Get is the default for a missing key. Most sync flags
              // default to true. alias_remove_old, randomPin and emailPin default to false. The
              // cast assumes the stored value is a bool.
              synArgs.Put("displayName", (bool)synArgs.Get("syncDisplayName", true));
              synArgs.Remove("syncDisplayName");

              synArgs.Put("alias", (bool)synArgs.Get("syncAlias", true));
              synArgs.Remove("syncAlias");

              synArgs.Put("alias_remove_old", (bool)synArgs.Get("syncAliasRemoveOld", false));
              synArgs.Remove("syncAliasRemoveOld");

              synArgs.Put("alias_remove_spaces", (bool)synArgs.Get("syncAliasRemoveSpaces", true));
              synArgs.Remove("syncAliasRemoveSpaces");

              synArgs.Put("email", (bool)synArgs.Get("syncEmail", true));
              synArgs.Remove("syncEmail");

              synArgs.Put("homeDir", (bool)synArgs.Get("syncHomeDir", true));
              synArgs.Remove("syncHomeDir");

              synArgs.Put("department", (bool)synArgs.Get("syncDepartment", true));
              synArgs.Remove("syncDepartment");

              synArgs.Put("card", (bool)synArgs.Get("syncCard", true));
              synArgs.Remove("syncCard");

              synArgs.Put("pin", (bool)synArgs.Get("syncPin", true));
              synArgs.Remove("syncPin");

              synArgs.Put("randomPin", (bool)synArgs.Get("randomPin", false));
              synArgs.Remove("syncRandomPin");

              // Five is the PIN length shown when none is stored. SchedulesChangeSetting reads the
              // same default back at sync.randomPinLength.
              synArgs.Put("randomPinLength", (int)synArgs.Get("randomPinLength", 5));
              synArgs.Remove("syncRandomPinLength");

              synArgs.Put("emailPin", (bool)synArgs.Get("emailPin", false));
              synArgs.Remove("syncEmailPin");

              data.Add("sync", JObject.FromObject(synArgs));
            }
            else if (currTask.Class == TaskType.ReportTask)
            {
              // Custom reports keep their stored name. Any other report is shown through a
              // translated text built from "schedules.task.report." and the report's name.
              IEnumerable<JObject> arr_qry = from b in DataBase.ReportFactory.GetAll()
                                             select new JObject()
                                             {
                                               { "oid", b.Oid.ToString() },
                                               { "name",  b.Category == ReportCategory.Custom ? b.Name : Text.GetText("schedules.task.report." + b.Name, language)}
                                             };

              data.Add("reports", new JArray(arr_qry));

              // The report settings are renamed the same way: oid becomes reportOid, type becomes
              // reportFileType, toAllUsers becomes emailToAll, and to, text and subject get an
              // "email" prefix.
              Map<string, object> repArgs = currTask.Args;

              repArgs.Put("reportOid", repArgs.GetStringValue("oid"));
              repArgs.Remove("oid");

              repArgs.Put("reportFileType", repArgs.GetStringValue("type"));
              repArgs.Remove("type");

              repArgs.Put("emailToAll", (bool)repArgs.Get("toAllUsers", false));
              repArgs.Remove("toAllUsers");

              repArgs.Put("emailTo", repArgs.GetStringValue("to"));
              repArgs.Remove("to");

              repArgs.Put("emailText", repArgs.GetStringValue("text"));
              repArgs.Remove("text");

              repArgs.Put("emailSubject", repArgs.GetStringValue("subject"));
              repArgs.Remove("subject");

              data.Add("report", JObject.FromObject(repArgs));
            }
            else if (currTask.Class == TaskType.RecordsSyncTask)
            {
              // The JSON copy built from Args is what gets sent. The map is kept only to read the
              // raw lastSync value.
              JObject sqlArgs = JObject.FromObject(currTask.Args);
              Map<string, object> recArgs = currTask.Args;

              DateTime lastSync = DateTime.MinValue;

              try
              {
                // lastSync is treated as UTC. If it is missing or fails to parse, the exception is
                // swallowed and lastSync stays DateTime.MinValue.
                lastSync = DateTime.SpecifyKind(DateTime.Parse(recArgs.GetStringValue("lastSync")), DateTimeKind.Utc);
              }
              catch (Exception) { }

              // DateTime.MinValue marks "never synced" and is shown as an empty string. Any real
              // value is converted to local time for display. ResetLastSync and the database or
              // schema name changes in SchedulesChangeSetting store the same MinValue.
              if (lastSync != DateTime.MinValue)
              {
                sqlArgs.Add("lastSyncIsoDate", DateTimeTools.ToDateTimeString(lastSync.ToLocalTime()));
              }
              else
              {
                sqlArgs.Add("lastSyncIsoDate", string.Empty);
              }

              // The raw lastSync is dropped because only the formatted lastSyncIsoDate is meant
              // for the page.
              sqlArgs.Remove("lastSync");

              // The stored password goes through WebTools.ReplacePassword before it leaves the
              // server. The same helper builds the logged value when the password is changed in
              // SchedulesChangeSetting.
              sqlArgs.Set("password", WebTools.ReplacePassword(sqlArgs.GetStringValue("password")));

              data.Add("recordsSync", sqlArgs);
            }
            else if (currTask.Class == TaskType.BalanceTask)
            {
              Map<string, object> quotaArgs = currTask.Args;

              long val = 0;
              // The balance is stored as an integer amount. If it fails to parse, val stays 0. The
              // amount is then formatted as currency using the configured format.
              long.TryParse(quotaArgs.GetStringValue("value"), out val);

              quotaArgs.Put("value", new CurrencyBuilder().Create(val, Core.App.Config.CurrencyFormatUsage, false));

              // Users and departments are stored as comma-separated oid strings. They are turned
              // into oid/name lists for the page. A user's full name is shown unless it is empty,
              // in which case the login name is used.
              List<OID> arr_uids = WebRequestArguments.ParseOidList(quotaArgs.GetStringValue("users"));
              IEnumerable<JObject> arr_users = from u in DataBase.UserFactory.GetAllForOIDs(arr_uids)
                          select new JObject()
                          {
                            { "oid", u.Oid.ToString() },
                            { "name", u.Fullname == "" ? u.Name : u.Fullname }
                          };

              quotaArgs.Put("users", new JArray(arr_users));

              List<OID> arr_did = WebRequestArguments.ParseOidList(quotaArgs.GetStringValue("departments"));
              IEnumerable<JObject> arr_depts = from d in DataBase.DepartmentFactory.GetAllForOIDs(arr_did)
                          select new JObject()
                          {
                            { "oid", d.Oid.ToString() },
                            { "name", d.Name }
                          };

              quotaArgs.Put("departments", new JArray(arr_depts));

              data.Add("balance", JObject.FromObject(quotaArgs));
            }
            else if (currTask.Class == TaskType.QuotaTask)
            {
              Map<string, object> taskQuotaArgs = currTask.Args;

              List<OID> arr_oids = WebRequestArguments.ParseOidList(taskQuotaArgs.GetStringValue("oids"));
              string target = taskQuotaArgs.GetStringValue("target");
              // The target is matched by substring, so both "allusers" (the default set at
              // creation) and any other value containing "users" take this branch. Users are
              // checked first, then departments, then devices. A target matching none of them adds
              // no "arr" list.
              if (target.IndexOf("users") > -1)
              {
                IEnumerable<JObject> arr_users = from u in DataBase.UserFactory.GetAllForOIDs(arr_oids)
                            select new JObject()
                            {
                              { "oid", u.Oid.ToString() },
                              { "name", u.Fullname == "" ? u.Name : u.Fullname }
                            };

                taskQuotaArgs.Put("arr", new JArray(arr_users));
              }
              else if (target.IndexOf("departments") > -1)
              {
                IEnumerable<JObject> arr_depts = from d in DataBase.DepartmentFactory.GetAllForOIDs(arr_oids)
                            select new JObject()
                            {
                              { "oid", d.Oid.ToString() },
                              { "name", d.Name }
                            };

                taskQuotaArgs.Put("arr", new JArray(arr_depts));
              }
              else if (target.IndexOf("devices") > -1)
              {
                // Devices have no display name here, so their unique identifier is shown instead.
                IEnumerable<JObject> arr_devs = from d in DataBase.DeviceFactory.GetAllForOIDs(arr_oids)
                           select new JObject()
                           {
                             { "oid", d.Oid.ToString() },
                             { "name", d.UniqueIdentifier }
                           };

                taskQuotaArgs.Put("arr", new JArray(arr_devs));
              }

              // Action and quota are joined into one value for the page. For example, action "add"
              // with quota "total" becomes "addtotal". The quota.action setting in
              // SchedulesChangeSetting splits it apart again.
              taskQuotaArgs.Put("action", taskQuotaArgs.GetStringValue("action") + taskQuotaArgs.GetStringValue("quota"));
              taskQuotaArgs.Remove("quota");

              data.Add("quota", JObject.FromObject(taskQuotaArgs));
            }
            else if (currTask.Class == TaskType.DBBackupTask)
            {
              Map<string, object> backupArgs = currTask.Args;
              JObject obj = JObject.FromObject(currTask.Args);

              // The backup directory is not stored in the task. It is derived on every call from
              // the configured backup path plus a "schedules" subfolder.
              obj.Set("backupDirectory", Path.Combine(Core.App.Config.BackupPath, "schedules"));

              data.Add("backup", obj);
            }
            else if (currTask.Class == TaskType.CardIdsRemoveTask)
            {
              Map<string, object> cardArgs = currTask.Args;

              // Card ids are plain strings, not oids. Each id is used as both oid and name so the
              // page gets the same list shape as it does for users and departments.
              IEnumerable<JObject> cardIdsArr = from cardId in WebRequestArguments.ParseStringList(cardArgs.GetStringValue("ids"))
                              select new JObject()
                              {
                                { "oid", cardId },
                                { "name", cardId }
                              };

              cardArgs.Add("arr", new JArray(cardIdsArr));

              data.Add("cards", JObject.FromObject(cardArgs));
            }
            else if (currTask.Class == TaskType.ProjectImportTask)
            {
              Map<string, object> impArgs = currTask.Args;

              data.Add("project_import", JObject.FromObject(impArgs));
            }

            return data;
          }
        }

        Logger.Management("SchedulesGetTaskData").Error("[{0}] unknown task BsonId '{1}'", execUser, soid);
        return WebTools.CreateErrorJson("unknown task");
      }
      catch (Exception e)
      {
        Logger.Management("SchedulesGetTaskData").Error(e);
        return WebTools.CreateErrorJson(e.Message);
      }
    }

    /// <summary>
    /// Add a schedule task.
    /// </summary>
    public JObject SchedulesAddScheduleTask(WebRequestArguments args)
    {
      // The language is read up front for the translated default report email texts and the
      // duplicate-name error.
      Lang language = Core.App.Config.Language;

      try
      {
        string name = args.GetStringValue("name");
        string description = args.GetStringValue("desc");
        string type = args.GetStringValue("type");
        TaskType schedType;
        Map<string, object> lArgs = new Map<string, object>();

        // The type string from the page picks the TaskType and fills lArgs with that type's
        // default settings. An unrecognised type becomes TaskType.Unknown and is rejected further
        // down.
        if (type == "sync")
        {
          schedType = TaskType.SyncTask;

          List<IDomain> domains = DataBase.DomainFactory.GetAll();

          IDomain dom = null;

          // With no domains, a local domain is created, except in cloud mode. In cloud mode dom
          // stays null and the sync task is created without a domain oid.
          if (domains.Count == 0)
          {
            if (!Core.App.Config.CloudMode)
            {
              dom = Tools.CreateLocalDomain();
            }
          }
          else
          {
            // When domains exist, the one created earliest is the default.
            dom = domains.OrderBy(domain => domain.Created).First();
          }

          if (dom != null)
          {
            lArgs.Put("oid", dom.Oid.ToString());
          }
        }
        else if (type == "report")
        {
          // Non-Pro installations get an error here only when the product-name condition also
          // holds.
          if (!Core.App.Installation.ProVersion && ApplicationInfo.Product.Name == "bririTo" && ApplicationInfo.Product.Name != "talleZo")
            return WebTools.CreateErrorJson("only for Pro version");

          schedType = TaskType.ReportTask;


          // The first report returned by the factory becomes the default. If there are no reports,
          // First throws, and the catch turns that into error JSON.
          lArgs.Put("oid", DataBase.ReportFactory.GetAll().First().Oid.ToString());
          lArgs.Put("type", ReportFileType.Pdf.ToString());
          // The default subject is a translated format string with the product name inserted.
          lArgs.Put("subject", string.Format(Text.GetText("schedules.task.report.box.email.details.subject.default", language), ApplicationInfo.Product.Name));
          lArgs.Put("text", Text.GetText("schedules.task.report.box.email.details.text.default", language));
        }
        else if (type == "records_sync")
        {
          if (!Core.App.Installation.ProVersion && ApplicationInfo.Product.Name == "bririTo" && ApplicationInfo.Product.Name != "talleZo")
            return WebTools.CreateErrorJson("only for Pro version");

          schedType = TaskType.RecordsSyncTask;

          // DateTime.MinValue as lastSync means nothing has been synced yet, matching the "never
          // synced" check in SchedulesGetTaskData.
          lArgs.Put("lastSync", DateTime.MinValue);
          lArgs.Put("dbType", "TSQL");
          lArgs.Put("hostname", string.Empty);
          // Port 1433 is stored as an int here. Edits through recordsSync.port store it as a
          // string instead.
          lArgs.Put("port", 1433);
          lArgs.Put("username", string.Empty);
          lArgs.Put("password", string.Empty);
          lArgs.Put("databaseName", string.Empty);
          lArgs.Put("schemaName", string.Empty);
          // The default table name is the product name plus "_records". Every character that is
          // not a letter, digit, underscore or hyphen is stripped, so a name like "My App" gives
          // "MyApp_records".
          lArgs.Put("tableName", Regex.Replace(ApplicationInfo.Product.Name + "_records", @"[^\p{L}\p{N}_\-]", string.Empty));
        }
        else if (type == "balance")
        {
          if (!Core.App.Installation.ProVersion && ApplicationInfo.Product.Name == "bririTo" && ApplicationInfo.Product.Name != "talleZo")
            return WebTools.CreateErrorJson("only for Pro version");

          schedType = TaskType.BalanceTask;

          lArgs.Put("action", ActivityType.AddBalance.ToString());
          lArgs.Put("allusers", true);
          lArgs.Put("value", 0);
        }
        else if (type.StartsWith("quota"))
        {
          schedType = TaskType.QuotaTask;

          lArgs.Put("action", "add");
          lArgs.Put("quota", "total");
          lArgs.Put("value", 0);

          if (type == "quota_user")
          {
            lArgs.Put("target", "allusers");
          }
          else if (type == "quota_department")
          {
            lArgs.Put("target", "alldepartments");
          }
          else if (type == "quota_device")
          {
            lArgs.Put("target", "alldevices");
          }
        }
        else if (type == "db_backup")
        {
          schedType = TaskType.DBBackupTask;

          // The new backup task keeps five backup files by default. SchedulesChangeSetting allows
          // at most 30.
          lArgs.Put("backupFileNr", 5);
        }
        else if (type == "card_ids_remove")
        {
          schedType = TaskType.CardIdsRemoveTask;

          lArgs.Put("target", "allCards");
        }
        else if (type == "project_import")
        {
          if (!Core.App.Installation.ProVersion && ApplicationInfo.Product.Name == "bririTo")
            return WebTools.CreateErrorJson("only for Pro version");

          schedType = TaskType.ProjectImportTask;

          lArgs.Put("separator", "Comma");
          lArgs.Put("brackets", "RoundBrackets");
          // Doubled backslashes in the configured import file path are collapsed to single ones
          // before the path is stored.
          lArgs.Put("file", Core.App.Config.ProjectImportFile.Replace("\\\\", "\\"));
        }
        else
        {
          schedType = TaskType.Unknown;
        }

        // A task is created only when it has a non-empty name and a known type. Names must be
        // unique: an existing task with the same name is reported as a translated error instead.
        if (!string.IsNullOrEmpty(name) && schedType != TaskType.Unknown)
        {
          if (DataBase.TaskFactory.FindByName(name) == null)
          {
            Logger.Management("SchedulesAddScheduleTask").Info("[{0}] create new task '{1}' type '{2}'", execUser, name, schedType.ToString());

            DateTime now = DateTime.Now;
            // The first run is at the next full hour, or the one after if fewer than ten minutes
            // remain. For example, at 14:37 it is 15:00, and at 14:55 it is 16:00. At 23:30 it
            // becomes 00:00 the next day, because the hours are added to the date at midnight.
            DateTime next = now.Date.AddHours(now.Hour + (now.Minute > 50 ? 2 : 1));
            ITask task = DataBase.TaskFactory.Create(name, next, schedType, lArgs);
            // The interval and description are set after Create, on the returned task object.
            task.ScheduleInterval.Hours = 1;
            task.Description = description;
            return new JObject() { { "oid", task.Oid.ToString() } };
          }
          else
          {
            Logger.Management("SchedulesAddScheduleTask").Error("[{0}] task with name '{1}' already exists", execUser, name);
            return WebTools.CreateErrorJson(string.Format(Text.GetText("schedules.box.add.task.error.exists", language), name));
          }
        }
        else
        {
          Logger.Management("SchedulesAddScheduleTask").Error("[{0}] name or type is empty or unknown", execUser);
          return WebTools.CreateErrorJson("wrong data");
        }
      }
      catch (Exception e)
      {
        Logger.Management("SchedulesAddScheduleTask").Error(e);
        return WebTools.CreateErrorJson(e.Message);
      }
    }

    /// <summary>
    /// Remove the specified task.
    /// </summary>
    public JObject SchedulesRemoveTask(WebRequestArguments args)
    {
      try
      {
        string soid = args.GetStringValue("oid");
        ITask currTask = null;

        // An empty oid or an oid with no matching task falls through to the "unknown task" error
        // below. A malformed oid throws inside Parse and is caught.
        if (!string.IsNullOrEmpty(soid))
        {
          currTask = DataBase.TaskFactory.FindByOID(DataBase.Oid.Parse(soid));

          if (currTask != null)
          {
            // The task is deleted, and the success response carries only an ok flag.
            DataBase.TaskFactory.Delete(currTask);
            return new JObject() { { "ok", true } };
          }
        }

        Logger.Management("SchedulesRemoveTask").Error("[{0}] unknown task BsonId '{1}'", execUser, soid);
        return WebTools.CreateErrorJson("unknown task");
      }
      catch (Exception e)
      {
        Logger.Management("SchedulesRemoveTask").Error(e);
        return WebTools.CreateErrorJson(e.Message);
      }
    }

    /// <summary>
    /// Change the specified task setting.
    /// </summary>
    public JObject SchedulesChangeSetting(WebRequestArguments args)
    {
      Lang language = Core.App.Config.Language;

      try
      {
        string soid = args.GetStringValue("oid");
        ITask currTask = null;

        if (!string.IsNullOrEmpty(soid))
        {
          currTask = DataBase.TaskFactory.FindByOID(DataBase.Oid.Parse(soid));

          if (currTask != null)
          {
            string name = args.GetStringValue("name");
            string value = args.GetStringValue("value");
            // showValue is the logged form of the value. For a password it goes through
            // WebTools.ReplacePassword, so the logged text is not the raw request value.
            string showValue = value;

            if (name == "recordsSync.password")
            {
              showValue = WebTools.ReplacePassword(value);
            }

            Logger.Management("SchedulesChangeSetting").Info("[{0}] Task '{1}': '{2}' ==> '{3}'", execUser, currTask.Name, name, showValue);

            // Most cases change this map and then assign it back to currTask.Args. The common
            // fields (enabled, description, next run, interval) are instead set directly on the
            // task. Each case returns the value read back after the change, so the page can show
            // what was actually stored.
            Map<string, object> param = currTask.Args;

            switch (name)
            {
              case "enabled":
                // Only the exact string "true" enables the task. Any other value, including
                // "True", disables it.
                currTask.Enabled = (value == "true");
                return new JObject() { { "value", currTask.Enabled } };
              case "ignoreMissed":
                currTask.IgnoreMissed = (value == "true");
                return new JObject() { { "value", currTask.IgnoreMissed } };
              case "description":
                currTask.Description = value;
                return new JObject() { { "value", currTask.Description } };

              case "nextRun":
                if (DateTimeTools.TryParseTransferDate(value, out DateTime valDate))
                {
                  // The transfer date replaces the date part only. Adding the current hour and
                  // minute keeps the time of day: a task due at 10:15 moved to another day still
                  // runs at 10:15 on that day. If the date does not parse, nothing changes and the
                  // current date is returned.
                  currTask.NextRun = valDate.AddHours(currTask.NextRun.Hour).AddMinutes(currTask.NextRun.Minute);
                }
                return new JObject() { { "value", DateTimeTools.ToDateString(currTask.NextRun) } };
              case "nextRunHour":
                // Only the hour changes, by adding the difference between the new and current
                // hour. For example, 10:15 with value "14" becomes 14:15. A non-numeric value
                // makes int.Parse throw, which is caught.
                currTask.NextRun = currTask.NextRun.AddHours(int.Parse(value) - currTask.NextRun.Hour);
                return new JObject() { { "value", currTask.NextRun.Hour } };
              case "nextRunMinute":
                currTask.NextRun = currTask.NextRun.AddMinutes(int.Parse(value) - currTask.NextRun.Minute);
                return new JObject() { { "value", currTask.NextRun.Minute } };

              case "interval.years":
                // Each interval part is parsed with int.Parse and stored on its own. A non-numeric
                // value throws and leaves that part unchanged.
                currTask.ScheduleInterval.Years = int.Parse(value);
                return new JObject() { { "value", currTask.ScheduleInterval.Years } };
              case "interval.months":
                currTask.ScheduleInterval.Months = int.Parse(value);
                return new JObject() { { "value", currTask.ScheduleInterval.Months } };
              case "interval.days":
                currTask.ScheduleInterval.Days = int.Parse(value);
                return new JObject() { { "value", currTask.ScheduleInterval.Days } };
              case "interval.hours":
                currTask.ScheduleInterval.Hours = int.Parse(value);
                return new JObject() { { "value", currTask.ScheduleInterval.Hours } };
              case "interval.minutes":
                currTask.ScheduleInterval.Minutes = int.Parse(value);
                return new JObject() { { "value", currTask.ScheduleInterval.Minutes } };
                
              case "sync.domainOid":
                // The domain is changed only if the oid names an existing domain. Otherwise the
                // stored oid is kept and returned unchanged.
                IDomain dom = DataBase.DomainFactory.FindByOID(Oid.Parse(value));

                if (dom != null)
                {
                  param.Put("oid", dom.Oid.ToString());
                  currTask.Args = param;
                }

                return new JObject() { { "value", param.GetStringValue("oid") } };
              case "sync.displayName":
                // Each sync flag is stored under its storage key, not the page name. These are the
                // keys that SchedulesGetTaskData renames on the way out. The value is read back
                // with the default shown in Get.
                param.Put("syncDisplayName", WebRequestArguments.ParseBool(value, false));
                currTask.Args = param;
                return new JObject() { { "value", (bool)param.Get("syncDisplayName", true) } };
              case "sync.alias":
                param.Put("syncAlias", WebRequestArguments.ParseBool(value, false));
                currTask.Args = param;
                return new JObject() { { "value", (bool)param.Get("syncAlias", true) } };
              case "sync.alias_remove_old":
                param.Put("syncAliasRemoveOld", WebRequestArguments.ParseBool(value, false));
                currTask.Args = param;
                return new JObject() { { "value", (bool)param.Get("syncAliasRemoveOld", true) } };
              case "sync.alias_remove_spaces":
                param.Put("syncAliasRemoveSpaces", WebRequestArguments.ParseBool(value, false));
                currTask.Args = param;
                return new JObject() { { "value", (bool)param.Get("syncAliasRemoveSpaces", true) } };
              case "sync.email":
                param.Put("syncEmail", WebRequestArguments.ParseBool(value, false));
                currTask.Args = param;
                return new JObject() { { "value", (bool)param.Get("syncEmail", true) } };
              case "sync.homeDir":
                param.Put("syncHomeDir", WebRequestArguments.ParseBool(value, false));
                currTask.Args = param;
                return new JObject() { { "value", (bool)param.Get("syncHomeDir", true) } };
              case "sync.department":
                param.Put("syncDepartment", WebRequestArguments.ParseBool(value, false));
                currTask.Args = param;
                return new JObject() { { "value", (bool)param.Get("syncDepartment", true) } };
              case "sync.card":
                param.Put("syncCard", WebRequestArguments.ParseBool(value, false));
                currTask.Args = param;
                return new JObject() { { "value", (bool)param.Get("syncCard", true) } };
              case "sync.pin":
                param.Put("syncPin", WebRequestArguments.ParseBool(value, false));
                currTask.Args = param;
                return new JObject() { { "value", (bool)param.Get("syncPin", true) } };
              case "sync.randomPin":
                param.Put("randomPin", WebRequestArguments.ParseBool(value, false));
                currTask.Args = param;
                return new JObject() { { "value", (bool)param.Get("randomPin", false) } };
              case "sync.randomPinLength":
                // A value that does not parse is stored as 0 here, while the read-back default for
                // a missing key is 5.
                param.Put("randomPinLength", WebRequestArguments.ParseInt(value, 0));
                currTask.Args = param;
                return new JObject() { { "value", (int)param.Get("randomPinLength", 5) } };
              case "sync.emailPin":
                param.Put("emailPin", WebRequestArguments.ParseBool(value, false));
                currTask.Args = param;
                return new JObject() { { "value", (bool)param.Get("emailPin", false) } };
              case "sync.addNewUser":
                param.Put("addNewUser", WebRequestArguments.ParseBool(value, false));
                currTask.Args = param;
                return new JObject() { { "value", (bool)param.Get("addNewUser", true) } };

              case "report.reportOid":
                IReport rep = DataBase.ReportFactory.FindByOID(Oid.Parse(value));

                if (rep != null)
                {
                  param.Put("oid", rep.Oid.ToString());
                  currTask.Args = param;
                }

                return new JObject() { { "value", param.GetStringValue("oid") } };
              case "report.reportFileType":
                // The file type is stored as the enum name. Pdf is passed as the fallback value.
                ReportFileType type = EnumUtil.Parse(value, ReportFileType.Pdf);
                param.Put("type", type.ToString());
                currTask.Args = param;
                return new JObject() { { "value", param.GetStringValue("type") } };
              case "report.emailTo":
                // The recipient list may be separated by semicolons or spaces. Each part is only
                // passed to the MailAddress constructor as a check. An invalid address throws, the
                // catch returns its message, and the list is not stored.
                string[] emails = value.Split(';', ' ');

                for (int i = 0; i < emails.Length; i++)
                {
                  new MailAddress(emails[i]);
                }

                param.Put("to", value);
                currTask.Args = param;
                return new JObject() { { "value", param.GetStringValue("to") } };
              case "report.emailToAll":
                param.Put("toAllUsers", (value == "true"));
                currTask.Args = param;
                return new JObject() { { "value", (bool)param.Get("toAllUsers", false) } };
              case "report.emailSubjectAndText":
                // Subject and text come from their own request arguments, not from value, and both
                // are saved together.
                param.Put("text", args.GetStringValue("text"));
                param.Put("subject", args.GetStringValue("subject"));
                currTask.Args = param;
                return new JObject() { { "text", param.GetStringValue("text") }, { "subject", param.GetStringValue("subject") } };

              case "recordsSync.TestConnection":
                // These two actions only use the current settings and change nothing. The helper
                // returns an error text, and an empty result means success.
                string connErr = RecordsSyncTask.TestConnection(currTask.Args);

                if (!string.IsNullOrEmpty(connErr))
                  return WebTools.CreateErrorJson(string.Format(Text.GetText("schedules.task.records_sync.test.connection.error"), currTask.Name, connErr));
                else
                  return WebTools.CreateSuccessJson(string.Format(Text.GetText("schedules.task.records_sync.test.connection.success"), currTask.Name));
              case "recordsSync.DropAndCreateTable":
                string dbErr = RecordsSyncTask.DropAndCreateTable(currTask.Args);

                if (!string.IsNullOrEmpty(dbErr))
                  return WebTools.CreateErrorJson(string.Format(Text.GetText("schedules.task.records_sync.drop_and_create.error"), dbErr));
                else
                  return WebTools.CreateSuccessJson(Text.GetText("schedules.task.records_sync.drop_and_create.success"));
              case "recordsSync.ResetLastSync":
                // Storing DateTime.MinValue marks the task as never synced, so
                // SchedulesGetTaskData shows an empty last-sync date.
                param.Put("lastSync", DateTime.MinValue);
                currTask.Args = param;
                return new JObject();
              case "recordsSync.hostname":
                param.Put("hostname", value);
                currTask.Args = param;
                return new JObject() { { "value", param.GetStringValue("hostname") } };
              case "recordsSync.port":
                // The port goes through Port.Parse and is stored as a string.
                param.Put("port", Port.Parse(value).ToString());
                currTask.Args = param;
                return new JObject() { { "value", param.GetStringValue("port") } };
              case "recordsSync.username":
                param.Put("username", value);
                currTask.Args = param;
                return new JObject() { { "value", param.GetStringValue("username") } };
              case "recordsSync.password":
                // The page sends the password Base64-encoded. It is decoded and then encrypted
                // with Crypter before it is stored. The response is empty, so the password is
                // never echoed back.
                param.Put("password",  new Crypter().Encrypt(WebTools.DecodeBase64(value)));
                currTask.Args = param;
                return new JObject() { };
              case "recordsSync.databaseName":
                // Every character that is not a letter, digit, underscore or hyphen is removed;
                // for example "sales db;1" becomes "salesdb1". lastSync is then reset to MinValue,
                // as with ResetLastSync.
                param.Put("databaseName", Regex.Replace(value, @"[^\p{L}\p{N}_\-]", string.Empty));
                param.Put("lastSync", DateTime.MinValue);
                currTask.Args = param;
                return new JObject() { { "value", param.GetStringValue("databaseName") } };
              case "recordsSync.schemaName":
                param.Put("schemaName", Regex.Replace(value, @"[^\p{L}\p{N}_\-]", string.Empty));
                param.Put("lastSync", DateTime.MinValue);
                currTask.Args = param;
                return new JObject() { { "value", param.GetStringValue("schemaName") } };
              case "recordsSync.windows":
                // Any casing of "true" sets the flag. The reply converts the stored value back to
                // a bool by comparing its lower-cased string form.
                param.Put("windows", value.ToLowerInvariant() == "true");
                currTask.Args = param;
                return new JObject() { { "value", param.GetStringValue("windows").ToLowerInvariant() == "true" } };
              case "recordsSync.domain":
                param.Put("domain", value);
                currTask.Args = param;
                return new JObject() { { "value", param.GetStringValue("domain") } };

              case "balance.action":
                // The action is parsed into ActivityType and stored by its enum name, like the
                // default AddBalance set at creation.
                ActivityType act = EnumUtil.Parse<ActivityType>(value);
                param.Put("action", act.ToString());
                currTask.Args = param;
                return new JObject() { { "value", param.GetStringValue("action") } };
              case "balance.allusers":
                // Only the exact value "AllUsers" selects all users. Anything else stores false,
                // so the users and departments lists are used.
                param.Put("allusers", (value == "AllUsers"));
                currTask.Args = param;
                return new JObject() { { "value", (bool)param.Get("allusers", true) } };
              case "balance.addUsers":
                // New oids are appended to the stored comma-separated list, with a comma added
                // only when the list already has entries. For example, "" plus "x" gives "x", and
                // "a" plus "x" gives "a,x". The full updated list is then returned.
                string aUids = param.GetStringValue("users");

                if (!string.IsNullOrEmpty(aUids))
                  aUids += ",";

                param.Put("users", aUids + value);
                currTask.Args = param;
                List<OID> arr_uids = WebRequestArguments.ParseOidList(param.GetStringValue("users"));
                IEnumerable<JObject> arr_addUsers = from u in DataBase.UserFactory.GetAllForOIDs(arr_uids)
                            select new JObject()
                            {
                              { "oid", u.Oid.ToString() },
                              { "name", u.Fullname == "" ? u.Name : u.Fullname }
                            };

                return new JObject() { { "arr", new JArray(arr_addUsers) } };
              case "balance.removeUsers":
                // Both the stored list and the request value are split on commas with empty
                // entries dropped. Every stored oid that appears in the request is removed; for
                // example "a,b,c" minus "b" leaves "a,c". The remaining list is returned with
                // names.
                string[] oUids = param.GetStringValue("users").Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                string[] remUids = value.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                param.Put("users", string.Join(",", oUids.Where(userOid => !remUids.Contains(userOid)).ToArray()));
                currTask.Args = param;
                List<OID> arr_oUids = WebRequestArguments.ParseOidList(param.GetStringValue("users"));
                IEnumerable<JObject> arr_remUsers = from u in DataBase.UserFactory.GetAllForOIDs(arr_oUids)
                            select new JObject()
                            {
                              { "oid", u.Oid.ToString() },
                              { "name", u.Fullname == "" ? u.Name : u.Fullname }
                            };

                return new JObject() { { "arr", new JArray(arr_remUsers) } };
              case "balance.addDepartments":
                string aDids = param.GetStringValue("departments");

                if (!string.IsNullOrEmpty(aDids))
                  aDids += ",";

                param.Put("departments", aDids + value);
                currTask.Args = param;
                List<OID> arr_did = WebRequestArguments.ParseOidList(param.GetStringValue("departments"));
                IEnumerable<JObject> arr_addDepts = from d in DataBase.DepartmentFactory.GetAllForOIDs(arr_did)
                             select new JObject()
                             {
                               { "oid", d.Oid.ToString() },
                               { "name", d.Name }
                             };

                return new JObject() { { "arr", new JArray(arr_addDepts) } };
              case "balance.removeDepartments":
                string[] oDids = param.GetStringValue("departments").Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                string[] remDids = value.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                param.Put("departments", string.Join(",", oDids.Where(userOid => !remDids.Contains(userOid)).ToArray()));
                currTask.Args = param;
                List<OID> arr_oDids = WebRequestArguments.ParseOidList(param.GetStringValue("departments"));
                IEnumerable<JObject> arr_remDepts = from d in DataBase.DepartmentFactory.GetAllForOIDs(arr_oDids)
                            select new JObject()
                            {
                              { "oid", d.Oid.ToString() },
                              { "name", d.Name }
                            };

                return new JObject() { { "arr", new JArray(arr_remDepts) } };
              case "balance.value":
                // The amount is parsed using the configured currency format and stored as an int.
                // It is returned formatted the same way SchedulesGetTaskData shows it.
                int balance = CurrencyParser.ParseFromRequest(value, Core.App.Config.CurrencyFormatUsage);
                param.Put("value", balance);
                currTask.Args = param;
                return new JObject() { { "value", new CurrencyBuilder().Create(balance, Core.App.Config.CurrencyFormatUsage, false) } };

              case "quota.value":
                // The quota value must be a plain integer. int.Parse throws on anything else, and
                // the catch reports it.
                param.Put("value", int.Parse(value));
                currTask.Args = param;
                return new JObject() { { "value", (int)param.Get("value", 0) } };
              case "quota.addUsers":
                // Users, departments and devices all share the same "oids" key. Which kind the
                // list holds depends on the quota target, as read in SchedulesGetTaskData.
                string aaUids = param.GetStringValue("oids");

                if (!string.IsNullOrEmpty(aaUids))
                  aaUids += ",";

                param.Put("oids", aaUids + value);
                currTask.Args = param;
                List<OID> arr_auids = WebRequestArguments.ParseOidList(param.GetStringValue("oids"));
                IEnumerable<JObject> arr_aaUsers = from u in DataBase.UserFactory.GetAllForOIDs(arr_auids)
                             select new JObject()
                             {
                               { "oid", u.Oid.ToString() },
                               { "name", u.Fullname == "" ? u.Name : u.Fullname }
                             };

                return new JObject() { { "arr", new JArray(arr_aaUsers) } };
              case "quota.addDepartments":
                string aaDids = param.GetStringValue("oids");

                if (!string.IsNullOrEmpty(aaDids))
                  aaDids += ",";

                param.Put("oids", aaDids + value);
                currTask.Args = param;
                List<OID> arr_aadid = WebRequestArguments.ParseOidList(param.GetStringValue("oids"));
                IEnumerable<JObject> arr_aaDepts = from d in DataBase.DepartmentFactory.GetAllForOIDs(arr_aadid)
                              select new JObject()
                              {
                                { "oid", d.Oid.ToString() },
                                { "name", d.Name }
                              };

                return new JObject() { { "arr", new JArray(arr_aaDepts) } };
              case "quota.addDevices":
                string aaaDids = param.GetStringValue("oids");

                if (!string.IsNullOrEmpty(aaaDids))
                  aaaDids += ",";

                param.Put("oids", aaaDids + value);
                currTask.Args = param;
                List<OID> arr_aadevs = WebRequestArguments.ParseOidList(param.GetStringValue("oids"));
                IEnumerable<JObject> arr_aaDevs = from d in DataBase.DeviceFactory.GetAllForOIDs(arr_aadevs)
                              select new JObject()
                              {
                                { "oid", d.Oid.ToString() },
                                { "name", d.UniqueIdentifier }
                              };

                return new JObject() { { "arr", new JArray(arr_aaDevs) } };
              case "quota.removeUsers":
                string[] oaUids = param.GetStringValue("oids").Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                string[] rremUids = value.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                param.Put("oids", string.Join(",", oaUids.Where(userOid => !rremUids.Contains(userOid)).ToArray()));
                currTask.Args = param;
                List<OID> arr_rrUids = WebRequestArguments.ParseOidList(param.GetStringValue("oids"));
                IEnumerable<JObject> arr_rremUsers = from u in DataBase.UserFactory.GetAllForOIDs(arr_rrUids)
                              select new JObject()
                              {
                                { "oid", u.Oid.ToString() },
                                { "name", u.Fullname == "" ? u.Name : u.Fullname }
                              };

                return new JObject() { { "arr", new JArray(arr_rremUsers) } };
              case "quota.removeDepartments":
                string[] oaDids = param.GetStringValue("oids").Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                string[] rremDids = value.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                param.Put("oids", string.Join(",", oaDids.Where(userOid => !rremDids.Contains(userOid)).ToArray()));
                currTask.Args = param;
                List<OID> arr_rrDids = WebRequestArguments.ParseOidList(param.GetStringValue("oids"));
                IEnumerable<JObject> arr_rremDepts = from d in DataBase.DepartmentFactory.GetAllForOIDs(arr_rrDids)
                               select new JObject()
                               {
                                 { "oid", d.Oid.ToString() },
                                 { "name", d.Name }
                               };

                return new JObject() { { "arr", new JArray(arr_rremDepts) } };
              case "quota.removeDevices":
                string[] oaDevs = param.GetStringValue("oids").Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                // Unlike the other remove cases, the device ids to remove are read with
                // ParseStringList instead of a plain comma split.
                List<string> rremDevs = WebRequestArguments.ParseStringList(value);
                param.Put("oids", string.Join(",", oaDevs.Where(userOid => !rremDevs.Contains(userOid)).ToArray()));
                currTask.Args = param;
                List<OID> arr_rrDevs = WebRequestArguments.ParseOidList(param.GetStringValue("oids"));
                IEnumerable<JObject> arr_rremDevs = from d in DataBase.DeviceFactory.GetAllForOIDs(arr_rrDevs)
                             select new JObject()
                             {
                               { "oid", d.Oid.ToString() },
                               { "name", d.UniqueIdentifier }
                             };

                return new JObject() { { "arr", new JArray(arr_rremDevs) } };

              case "quota.action":
                // The value is a combined action and quota, such as "addtotal" or "settotal". Any
                // value not starting with "add" becomes "set", and everything after the first
                // three characters becomes the quota. Values of three characters or fewer change
                // nothing and return the current combination.
                if (value.Length > 3)
                {
                  param.Put("action", value.StartsWith("add") ? "add" : "set");
                  param.Put("quota", value.Substring(3));
                  currTask.Args = param;
                }
                return new JObject() { { "value", param.GetStringValue("action") + param.GetStringValue("quota") } };
              case "quota.target":
                param.Put("target", value);
                currTask.Args = param;
                return new JObject() { { "value", param.GetStringValue("target") } };

              case "cards.target":
                param.Put("target", value);
                currTask.Args = param;
                return new JObject() { { "value", param.GetStringValue("target") } };
              case "cards.addCards":
                string aCids = param.GetStringValue("ids");

                if (!string.IsNullOrEmpty(aCids))
                  aCids += ",";

                // A card id already in the list is rejected. The comma appended above also means
                // an empty value matches the empty last piece of a non-empty list.
                if (aCids.Split(',').Contains(value))
                {
                  return WebTools.CreateErrorJson(string.Format(Text.GetText("schedules.task.cards.already.added", language)));
                }

                param.Put("ids", aCids + value);
                currTask.Args = param;
                IEnumerable<JObject> arr_aaCids = from cardId in WebRequestArguments.ParseStringList(param.GetStringValue("ids"))
                              select new JObject()
                              {
                                { "oid", cardId },
                                { "name", cardId }
                              };

                return new JObject() { { "arr", new JArray(arr_aaCids) } };
              case "cards.removeCardIds":
                // Card ids are removed the same way as user oids: a comma split with empty entries
                // dropped, then a filter against the requested ids.
                string[] oCids = param.GetStringValue("ids").Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                string[] remCids = value.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                param.Put("ids", string.Join(",", oCids.Where(cardId => !remCids.Contains(cardId)).ToArray()));
                currTask.Args = param;
                IEnumerable<JObject> arr_remCids = from cardId in WebRequestArguments.ParseStringList(param.GetStringValue("ids"))
                               select new JObject()
                                {
                                  { "oid", cardId },
                                  { "name", cardId }
                                };

                return new JObject() { { "arr", new JArray(arr_remCids) } };

              case "backup.backupFileNr":
                // The count is read as an integer from the request's value argument, with 0 as the
                // fallback. Counts above 30 are refused.
                int count = args.GetInteger("value", 0);

                if (count <= 30)
                {
                  param.Put("backupFileNr", count);
                  currTask.Args = param;
                  return new JObject() { { "value", param.GetStringValue("backupFileNr") } };
                }
                else
                {
                  Logger.Management("SchedulesChangeSetting").Error("[{0}] task variable '{1}'", execUser, name);
                  return WebTools.CreateErrorJson("Not allowed number of backups.");
                }

              case "project_import.separator":
                param.Put("separator", value);
                currTask.Args = param;
                return new JObject() { { "value", param.GetStringValue("separator") } };

              case "project_import.brackets":
                param.Put("brackets", value);
                currTask.Args = param;
                return new JObject() { { "value", param.GetStringValue("brackets") } };

              default:
                // A setting name not listed above is logged and reported as unknown. The task is
                // left unchanged.
                Logger.Management("SchedulesChangeSetting").Error("[{0}] task setting '{1}'", execUser, name);
                return WebTools.CreateErrorJson("unknown task setting");
            }
          }
        }

        Logger.Management("SchedulesChangeSetting").Error("[{0}] unknown task BsonId '{1}'", execUser, soid);
        return WebTools.CreateErrorJson("unknown task");
      }
      catch (Exception e)
      {
        Logger.Management("SchedulesChangeSetting").Error(e);
        return WebTools.CreateErrorJson(e.Message);
      }
    }

    /// <summary>
    /// Executes task immediately.
    /// </summary>
    public JObject SchedulesExecuteTask(WebRequestArguments args)
    {
      try
      {
        string soid = args.GetStringValue("oid");
        ITask currTask = null;

        if (!string.IsNullOrEmpty(soid))
        {
          currTask = DataBase.TaskFactory.FindByOID(DataBase.Oid.Parse(soid));

          if (currTask != null)
          {
            // The task runs at once through the scheduler, whatever its next run time is. A false
            // result is reported as a translated execution error.
            if (Scheduler.ExecuteSingleTask(currTask))
            {
              return new JObject();
            }
            else
            {
              return WebTools.CreateErrorJson(Text.GetText("schedules.task.execute.error"));
            }
          }
        }

        // Unlike the other methods, an unknown or empty oid here returns the error without writing
        // a log line.
        return WebTools.CreateErrorJson("unknown task");
      }
      catch (Exception e)
      {
        Logger.Management("SchedulesExecuteTask").Error(e);
        return WebTools.CreateErrorJson(e.Message);
      }
    }
  }
}
