/*
 * Handles management Ajax requests for queue settings: direct-price paper formats, the Ebx target
 * device, the fallback queue for failed jobs, failed-job notification, the job deletion delay, and
 * batch moves of jobs into another queue. Each handler reads its arguments from
 * WebRequestArguments, looks up the queue through DataBase.QueueFactory, checks the queue type,
 * and then changes the queue or its DirectOrNull part in place. Success returns an empty or small
 * JObject, and refusals return WebTools.CreateErrorJson. Any exception is caught per handler,
 * logged through Logger.Management, and its message is returned as error JSON, so the Ajax caller
 * always gets a JSON reply.
 */
using Newtonsoft.Json.Linq;
using quaravan.Core;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.Core.PrinterManager;
using quaravan.Core.Util;
using quaravan.Core.Util.Checker;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using System;
using System.Collections.Generic;
using App = quaravan.Core.App;

namespace quaravan.WebServer.Management.Ajax
{
  internal sealed partial class AjaxQueuePage
  {
    /// <summary>
    /// Source path handed to every Logger call in this file as the location of the logged event.
    /// </summary>
    private const string SourceFile = "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs";

    /// <summary>
    /// Removes one paper format from a direct queue's price table, refusing non-Pro installations
    /// before any argument is read.
    /// </summary>
    public JObject QueueDoDeleteDirectPrice(WebRequestArguments args)
    {
      Lang language = App.Config.Language;
      bool formatUsage = App.Config.CurrencyFormatUsage;
      try
      {
        if (!App.Installation.ProVersion)
          return WebTools.CreateErrorJson(Text.GetText("index.error.only.pro.version", language));
        string queueOid = args.GetStringValue("oid");
        // The format argument is parsed with PaperFormat.A4 passed as the fallback value to
        // EnumUtil.Parse.
        PaperFormat paperFormat = EnumUtil.Parse<PaperFormat>(args.GetStringValue("format"), PaperFormat.A4);
        IQueue queue = null;
        // The queue is assigned inside the condition and only when the oid is non-empty, so an
        // empty oid skips the lookup and falls through to the "unknown queue" reply. A malformed
        // oid that makes Oid.Parse throw ends in the catch block instead.
        if (!string.IsNullOrEmpty(queueOid) && (queue = DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(queueOid))) != null)
        {
          // Both Direct and EbxDirect carry direct prices. DirectSolvimex queues are refused here.
          if (queue.Type == QueueType.Direct || queue.Type == QueueType.IppDirect)
          {
            Logger.Management(nameof (QueueDoDeleteDirectPrice), SourceFile, 1963).Info("[" + this.execUser + "] queue '" + queue.Name + "': delete '" + paperFormat.ToString() + "'");
            // DirectOrNull is used without a null check here; this branch relies on Direct and
            // IppDirect queues always having it.
            queue.DirectOrNull.DeleteFormat(paperFormat);
            // An empty object is the success reply the client expects; errors always carry the
            // CreateErrorJson shape instead.
            return new JObject();
          }
          Logger.Management(nameof (QueueDoDeleteDirectPrice), SourceFile, 1967).Error("[" + this.execUser + "] queue '" + queue.Name + "' is not Direct (" + queue.Oid.ToString() + ")");
          return WebTools.CreateErrorJson(Text.GetText("queue.error.not.direct", language));
        }
        Logger.Management(nameof (QueueDoDeleteDirectPrice), SourceFile, 1971).Error("[" + this.execUser + "] unknown queue BsonId '" + queueOid + "'");
        return WebTools.CreateErrorJson("unknown queue");
      }
      catch (Exception ex)
      {
        Logger.Management(nameof (QueueDoDeleteDirectPrice), SourceFile, 1975).Error(ex);
        return WebTools.CreateErrorJson(ex.Message);
      }
    }

    /// <summary>
    /// Adds each requested paper format to a direct queue's price table, again only on Pro
    /// installations.
    /// </summary>
    public JObject QueueDoAddDirectPriceFormats(WebRequestArguments args)
    {
      Lang language = App.Config.Language;
      try
      {
        if (!App.Installation.ProVersion)
          return WebTools.CreateErrorJson(Text.GetText("index.error.only.pro.version", language));
        string queueOid = args.GetStringValue("oid");
        List<string> stringList = args.GetStringList("formats");
        IQueue queue = null;
        if (!string.IsNullOrEmpty(queueOid) && (queue = DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(queueOid))) != null)
        {
          if (queue.Type == QueueType.Direct || queue.Type == QueueType.IppDirect)
          {
            // The whole list is logged once before any format is added, so the log entry appears
            // even if a later AddFormat call throws.
            Logger.Management(nameof (QueueDoAddDirectPriceFormats), SourceFile, 1991).Info("[" + this.execUser + "] queue '" + queue.Name + "': add formats '" + string.Join("', '", (IEnumerable<string>) stringList) + "'");
            foreach (string str in stringList)
            {
              // Each entry is parsed separately with A4 as the fallback, so two unparsable strings
              // both become A4 and AddFormat is called twice for it. An empty list adds nothing
              // and still returns success.
              PaperFormat format = EnumUtil.Parse<PaperFormat>(str, PaperFormat.A4);
              // New formats start with all four price values at zero; prices are set elsewhere.
              queue.DirectOrNull.AddFormat(format, 0, 0, 0, 0);
            }
            return new JObject();
          }
          Logger.Management(nameof (QueueDoAddDirectPriceFormats), SourceFile, 1998).Error("[" + this.execUser + "] queue '" + queue.Name + "' is not Direct (" + queue.Oid.ToString() + ")");
          return WebTools.CreateErrorJson(Text.GetText("queue.error.not.direct", language));
        }
        Logger.Management(nameof (QueueDoAddDirectPriceFormats), SourceFile, 2002).Error("[" + this.execUser + "] unknown queue BsonId '" + queueOid + "'");
        return WebTools.CreateErrorJson("unknown queue");
      }
      catch (Exception ex)
      {
        Logger.Management(nameof (QueueDoAddDirectPriceFormats), SourceFile, 2006).Error(ex);
        return WebTools.CreateErrorJson(ex.Message);
      }
    }

    /// <summary>
    /// Points an EbxDirect queue at a device, with no Pro check unlike the price handlers.
    /// </summary>
    public JObject QueueDoChangeEbxDevice(WebRequestArguments args)
    {
      Lang language = App.Config.Language;
      try
      {
        string queueOid = args.GetStringValue("oid");
        string deviceOid = args.GetStringValue("device");
        IQueue queue = null;
        if (!string.IsNullOrEmpty(queueOid) && (queue = DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(queueOid))) != null)
        {
          // Only DirectSolvimex queues take a device here, and that device must itself be of type
          // Solvimex.
          if (queue.Type == QueueType.EbxDirect)
          {
            // The device oid is parsed even when empty; a failed lookup or parse either yields
            // null, which gives the "no device" error, or throws into the catch block.
            IDevice deviceById = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(deviceOid));
            if (deviceById != null && deviceById.Type == DeviceType.Ebx)
            {
              // The change is made by assigning the property; nothing else is called to store it.
              queue.TargetDeviceID = deviceById.Oid;
              Logger.Management(nameof (QueueDoChangeEbxDevice), SourceFile, 2023).Info("[" + this.execUser + "] queue '" + queue.Name + "': EbxDevice > '" + deviceById.UniqueIdentifier + "'");
              return new JObject();
            }
            Logger.Management(nameof (QueueDoChangeEbxDevice), SourceFile, 2026).Error("[" + this.execUser + "] queue '" + queue.Name + "': device " + deviceOid + " is not found or is not Ebx");
            return WebTools.CreateErrorJson(Text.GetText("queue.error.no.device", language));
          }
          Logger.Management(nameof (QueueDoChangeEbxDevice), SourceFile, 2030).Error("[" + this.execUser + "] queue '" + queue.Name + "' is not EbxDirect (" + queue.Oid.ToString() + ")");
          return WebTools.CreateErrorJson(Text.GetText("queue.error.not.ebx", language));
        }
        Logger.Management(nameof (QueueDoChangeEbxDevice), SourceFile, 2034).Error("[" + this.execUser + "] unknown queue BsonId '" + queueOid + "'");
        return WebTools.CreateErrorJson("unknown queue");
      }
      catch (Exception ex)
      {
        Logger.Management(nameof (QueueDoChangeEbxDevice), SourceFile, 2038).Error(ex);
        return WebTools.CreateErrorJson(ex.Message);
      }
    }

    /// <summary>
    /// Sets or clears the queue that receives failed jobs of a Direct, IppDirect or EbxDirect queue
    /// and replies with the resulting fallback oid under "queue".
    /// </summary>
    public JObject QueueChangeVQueue(WebRequestArguments args)
    {
      Lang language = App.Config.Language;
      try
      {
        string queueOid = args.GetStringValue("oid");
        string fallbackQueueOid = args.GetStringValue("target");
        IQueue queue = null;
        if (!string.IsNullOrEmpty(queueOid) && (queue = DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(queueOid))) != null)
        {
          if (queue.Type == QueueType.Direct || queue.Type == QueueType.IppDirect || queue.Type == QueueType.EbxDirect)
          {
            // A queue of a valid type without a DirectOrNull part skips all changes and gets the
            // {"queue": ""} reply below.
            if (queue.DirectOrNull != null)
            {
              IQueue vqueue = null;
              // An empty target removes the fallback. For a DirectSolvimex queue it is also removed
              // from every queue returned by GetAllEbxForSolvimexDevice for this queue.
              if (string.IsNullOrEmpty(fallbackQueueOid))
              {
                // This first removal applies to the queue itself for every accepted type; the
                // switch then handles the type-specific part.
                queue.DirectOrNull.RemoveFallbackQueue();
                switch (queue.Type)
                {
                  case QueueType.Direct:
                  case QueueType.IppDirect:
                    queue.DirectOrNull.RemoveFallbackQueue();
                    break;
                  case QueueType.EbxDirect:
                    // GetAllEbxForSolvimexDevice is keyed by this queue's oid, and each returned
                    // queue's DirectOrNull is used without a null check.
                    foreach (IQueue ebxForSolvimexDevice in DataBase.QueueFactory.GetAllEbxForSolvimexDevice(queue.Oid))
                      ebxForSolvimexDevice.DirectOrNull.RemoveFallbackQueue();
                    break;
                }
                // After a removal control falls through to the reply with an empty "queue" value,
                // which tells the client that no fallback is set.
                Logger.Management(nameof (QueueChangeVQueue), SourceFile, 2061).Info("[" + this.execUser + "] queue '" + queue.Name + "': HandleFailedJobs > delete");
              }
              else if ((vqueue = DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(fallbackQueueOid))) != null)
              {
                // With AllowRedirectToDirectOrEbx on, any found queue type is accepted as
                // fallback, but only this queue is updated; the related Ebx queues handled in the
                // branch below are not touched.
                if (App.Config.AllowRedirectToDirectOrEbx)
                {
                  queue.DirectOrNull.FallbackQueueID = vqueue.Oid;
                  Logger.Management(nameof (QueueChangeVQueue), SourceFile, 2066).Info("[" + this.execUser + "] queue '" + queue.Name + "': HandleFailedJobs > move to '" + vqueue.Name + "'");
                  return new JObject()
                  {
                    {
                      "queue",
                      queue.DirectOrNull.FallbackQueueID.ToString()
                    }
                  };
                }
                // Without the flag only VirtualPrinter and SendAndHold queues may receive failed
                // jobs. For DirectSolvimex the same fallback is written to every related queue.
                if (vqueue.Type == QueueType.Virtual || vqueue.Type == QueueType.IppVirtual)
                {
                  // Example: an EbxDirect queue with target V of type Virtual sets V on this queue
                  // and then on each queue from GetAllEbxForSolvimexDevice, and replies with V's
                  // oid.
                  queue.DirectOrNull.FallbackQueueID = vqueue.Oid;
                  switch (queue.Type)
                  {
                    case QueueType.Direct:
                    case QueueType.IppDirect:
                      queue.DirectOrNull.FallbackQueueID = vqueue.Oid;
                      break;
                    case QueueType.EbxDirect:
                      foreach (IQueue ebxForSolvimexDevice in DataBase.QueueFactory.GetAllEbxForSolvimexDevice(queue.Oid))
                        ebxForSolvimexDevice.DirectOrNull.FallbackQueueID = vqueue.Oid;
                      break;
                  }
                  Logger.Management(nameof (QueueChangeVQueue), SourceFile, 2079).Info("[" + this.execUser + "] queue '" + queue.Name + "': HandleFailedJobs > move to '" + vqueue.Name + "'");
                  return new JObject()
                  {
                    {
                      "queue",
                      queue.DirectOrNull.FallbackQueueID.ToString()
                    }
                  };
                }
              }
            }
          }
          // Reached when the queue type is not accepted, DirectOrNull is null, the target oid
          // matches no queue, or the flag is off and the target is not Virtual or IppVirtual. None
          // of these is reported as an error; the client only sees an empty fallback.
          return new JObject() { { "queue", "" } };
        }
        Logger.Management(nameof (QueueChangeVQueue), SourceFile, 2087).Error("[" + this.execUser + "] unknown queue BsonId '" + queueOid + "'");
        return WebTools.CreateErrorJson("unknown queue");
      }
      catch (Exception ex)
      {
        Logger.Management(nameof (QueueChangeVQueue), SourceFile, 2091).Error(ex);
        return WebTools.CreateErrorJson(ex.Message);
      }
    }

    /// <summary>
    /// Turns the failed-job user notification of a direct-type queue on or off and echoes the
    /// stored value.
    /// </summary>
    public JObject QueueDoNotifyFailedJobs(WebRequestArguments args)
    {
      Lang language = App.Config.Language;
      try
      {
        string queueOid = args.GetStringValue("oid");
        string on = args.GetStringValue("on");
        IQueue queue = null;
        if (!string.IsNullOrEmpty(queueOid) && (queue = DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(queueOid))) != null)
        {
          if (queue.Type == QueueType.Direct || queue.Type == QueueType.IppDirect || queue.Type == QueueType.EbxDirect)
          {
            if (queue.DirectOrNull != null)
            {
              // Only the exact string "true" enables it; "True", "1", an empty value or a missing
              // argument all store false.
              queue.DirectOrNull.NotifyUserAboutFailedJobs = on == "true";
              Logger.Management(nameof (QueueDoNotifyFailedJobs), SourceFile, 2107).Info("[" + this.execUser + "] queue '" + queue.Name + "': NotifyUserAboutFailedJobs > " + on);
              // The reply reads the value back from the queue rather than echoing the request, so
              // the client shows what was actually stored.
              return new JObject()
              {
                {
                  "on",
                  queue.DirectOrNull.NotifyUserAboutFailedJobs
                }
              };
            }
          }
          // A queue of a valid type whose DirectOrNull is null also ends here and is reported as
          // not direct.
          Logger.Management(nameof (QueueDoNotifyFailedJobs), SourceFile, 2110).Error("[" + this.execUser + "] queue '" + queue.Name + "' is not (Ebx)Direct (" + queue.Oid.ToString() + ")");
          return WebTools.CreateErrorJson(Text.GetText("queue.error.nor.ebx.direct", language));
        }
        Logger.Management(nameof (QueueDoNotifyFailedJobs), SourceFile, 2114).Error("[" + this.execUser + "] unknown queue BsonId '" + queueOid + "'");
        return WebTools.CreateErrorJson("unknown queue");
      }
      catch (Exception ex)
      {
        Logger.Management(nameof (QueueDoNotifyFailedJobs), SourceFile, 2118).Error(ex);
        return WebTools.CreateErrorJson(ex.Message);
      }
    }

    /// <summary>
    /// Sets how many hours a queue keeps its jobs and replies with the resulting value under
    /// "value".
    /// </summary>
    public JObject QueueDoChangeJobsDeleteTime(WebRequestArguments args)
    {
      Lang language = App.Config.Language;
      try
      {
        string queueOid = args.GetStringValue("oid");
        int result;
        // The TryParse result is ignored, so a missing or non-numeric value leaves result at 0.
        int.TryParse(args.GetStringValue("value"), out result);
        // The lookup runs before any check that the oid is present; an unparsable oid goes to the
        // catch block.
        IQueue queue = DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(queueOid));
        // In cloud mode only 1 to 336 inclusive is accepted. Example: value "0" or "400" changes
        // nothing and replies with the queue's current setting, or with 1 when the queue was not
        // found, and no error is raised.
        if (App.Config.CloudMode && (result <= 0 || result > 336))
        {
          return queue != null ? new JObject()
          {
            {
              "value",
              queue.DeleteJobsAfterHours
            }
          } : new JObject()
          {
            {
              "value",
              1
            }
          };
        }
        if (queue != null)
        {
          // Outside cloud mode there is no range check, so 0, a negative number or a failed parse
          // is stored as given.
          queue.DeleteJobsAfterHours = result;
          Logger.Management(nameof (QueueDoChangeJobsDeleteTime), SourceFile, 2140).Info("[" + this.execUser + "] queue '" + queue.Name + "': DeleteJobsAfterHours > " + result.ToString());
          return new JObject()
          {
            {
              "value",
              queue.DeleteJobsAfterHours
            }
          };
        }
        Logger.Management(nameof (QueueDoChangeJobsDeleteTime), SourceFile, 2143).Error("[" + this.execUser + "] unknown queue BsonId '" + queueOid + "'");
        return WebTools.CreateErrorJson("unknown queue");
      }
      catch (Exception ex)
      {
        Logger.Management(nameof (QueueDoChangeJobsDeleteTime), SourceFile, 2147).Error(ex);
        return WebTools.CreateErrorJson(ex.Message);
      }
    }

    /// <summary>
    /// Moves a selection of jobs into a target queue, using a different path for each target type,
    /// and replies with a summary message.
    /// </summary>
    public JObject QueueDoBatchMoveToQueue(WebRequestArguments args)
    {
      Lang language = App.Config.Language;
      try
      {
        string targetQueueOid = args.GetStringValue("target");
        bool allSelected = args.GetStringValue("allSelected") == "true";
        // FilterJobOidsForBatch narrows the submitted oids before anything else is checked.
        List<OID> jobOidsForBatch = this.FilterJobOidsForBatch(args.GetOidList("elements"));
        // The non-short-circuit | evaluates both sides; a batch proceeds with at least one job or
        // the allSelected flag, otherwise the "batch in process" text is returned as an error.
        if (jobOidsForBatch.Count > 0 | allSelected)
        {
          IQueue queue = DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(targetQueueOid));
          if (queue != null)
          {
            // Without AllowRedirectToDirectOrEbx only Virtual and IppVirtual targets pass. With
            // the flag on, any other target type matches no switch case, moves nothing, and still
            // returns the summary message.
            if (!App.Config.AllowRedirectToDirectOrEbx && queue.Type != QueueType.Virtual && queue.Type != QueueType.IppVirtual)
              return WebTools.CreateErrorJson("Only virtual queues are supported");
            if (allSelected)
              jobOidsForBatch = this.GetJobOidsForAllSelected(args, jobOidsForBatch);
            // Only the virtual branch assigns movedCount; Ebx and Direct targets leave it at 0 for
            // the summary message.
            long movedCount = 0;
            switch (queue.Type)
            {
              case QueueType.Virtual:
              case QueueType.IppVirtual:
                Logger.General(nameof (QueueDoBatchMoveToQueue), SourceFile, 2174).Info(1, " MoveTo virtual queue ");
                movedCount = DataBase.JobFactory.MultipleJobsMove(this.execUser, jobOidsForBatch, queue);
                break;
              case QueueType.EbxDirect:
                bool keep = args.GetBool("keep", false);
                // The Ebx device comes from the queue's TargetDeviceID, as set by
                // QueueDoChangeEbxDevice.
                IDevice deviceById = DataBase.DeviceFactory.FindByOID(queue.TargetDeviceID);
                if (deviceById == null)
                {
                  Logger.General(nameof (QueueDoBatchMoveToQueue), SourceFile, 2182).Error(queue.Name, "Can't move Jobs to queue '" + queue.Name + "' because no Solvimex device was found for this queue");
                  return WebTools.CreateErrorJson("Can't move Jobs to queue '" + queue.Name + "' because no Solvimex device was found for this queue");
                }
                foreach (OID jobsOid in jobOidsForBatch)
                {
                  IJob jobByOid = DataBase.JobFactory.FindByOID(jobsOid);
                  // The job found is used without a null check, so a vanished job ends in the
                  // catch block.
                  IUser userByOid = DataBase.UserFactory.FindByOID(jobByOid.UserOid);
                  // A job whose owner is missing stops the whole batch with an error; jobs already
                  // released earlier in the loop stay released.
                  if (userByOid == null)
                  {
                    Logger.General(nameof (QueueDoBatchMoveToQueue), SourceFile, 2191).Error(jobByOid.JobId, "Can't move Job with ID '" + jobsOid?.ToString() + "' to queue '" + queue.Name + "' because user from Job (" + jobByOid.UserName + ") was not found in database");
                    return WebTools.CreateErrorJson("Can't move Job with ID '" + jobsOid?.ToString() + "' to queue '" + queue.Name + "' because user from Job (" + jobByOid.UserName + ") was not found in database");
                  }
                  Logger.General(nameof (QueueDoBatchMoveToQueue), SourceFile, 2195).Info(jobByOid.JobId, "MoveTo EbxDirect queue '" + queue + "'");
                  // Only jobs whose check yields JobErrorReason.Ok are released. Others are not
                  // released here and the loop continues with the next job.
                  if (new JobChecker().CheckEbxDirektJobAndHandleError(userByOid, deviceById, jobByOid, queue).Reason == JobErrorReason.Ok)
                  {
                    // Devices of type SOLVIMEXGENERIC skip the LoginInitProcess step; all other
                    // Ebx devices run it for the job's user before release.
                    if (deviceById.Type != DeviceType.SOLVIMEXGENERIC)
                      new LoginInitProcess().ProcessAtNewJob(deviceById, userByOid, userByOid.Name);
                    // A job without a print object gets one for this device and user; an existing
                    // one is pointed at the device and owner instead, so Keep and StartTime below
                    // can always be set.
                    if (jobByOid.PrintOrNull == null)
                    {
                      jobByOid.CreatePrintObject(deviceById, userByOid);
                    }
                    else
                    {
                      jobByOid.PrintOrNull.SetDevice(deviceById);
                      jobByOid.PrintOrNull.PrintUserName = userByOid.Name;
                      jobByOid.PrintOrNull.PrintUserOid = userByOid.Oid;
                    }
                    jobByOid.PrintOrNull.Keep = keep;
                    jobByOid.PrintOrNull.StartTime = DateTime.Now;
                    // Each job is released on its own with a fresh Printing instance for the
                    // device and user.
                    new Printing(deviceById, userByOid).ReleaseJobs(new List<IJob>()
                    {
                      jobByOid
                    });
                  }
                }
                break;
              case QueueType.Direct:
              case QueueType.IppDirect:
                bool keepPrint = args.GetBool("keep", false);
                // The monitor is looked up once for the target queue and reused for every job.
                IMonitor monitorByOid = DataBase.MonitorFactory.FindByOID(queue.MonitorID);
                foreach (OID jobsOid in jobOidsForBatch)
                {
                  IJob jobByOid = DataBase.JobFactory.FindByOID(jobsOid);
                  Logger.General(nameof (QueueDoBatchMoveToQueue), SourceFile, 2229).Info(jobByOid.JobId, "MoveTo direct queue '" + queue.Name + "'");
                  IUser userByOid = DataBase.UserFactory.FindByOID(jobByOid.UserOid);
                  // The check result decides one of three outcomes: print, delete, or move to the
                  // queue the check names. A result with none of these leaves the job where it is.
                  JobCheckerResult jobCheckerResult = new JobChecker().CheckDirektJobAndHandleError(userByOid, queue, jobByOid);
                  if (jobCheckerResult.Reason == JobErrorReason.Ok)
                  {
                    // Keep is only applied when a new print object is created here; a job that
                    // already has one keeps its existing Keep value.
                    if (keepPrint && jobByOid.PrintOrNull == null)
                    {
                      jobByOid.CreatePrintObject(queue, userByOid);
                      jobByOid.PrintOrNull.Keep = keepPrint;
                    }
                    // Each job is sent on its own through a PrinterManagerConnector built from the
                    // monitor's address and port.
                    new PrinterManagerConnector(monitorByOid.IpAddress, monitorByOid.Port).PrintAndAccountVirtualJobsToDirectQueue(new List<IJob>()
                    {
                      jobByOid
                    }, queue);
                  }
                  else if (jobCheckerResult.Delete)
                    new JobRemover().DeleteJobsNoSourceLog(new List<IJob>()
                    {
                      jobByOid
                    }, EcoReason.DeletedByRule);
                  else if (jobCheckerResult.MoveToQueue != null)
                    jobByOid.ChangeQueue(jobCheckerResult.MoveToQueue);
                }
                break;
            }
            // Exactly one job gives the fixed singular message. Any other count fills the template
            // with movedCount and the job count.
            return jobOidsForBatch.Count != 1 ? new JObject()
            {
              {
                "message",
                string.Format(Text.GetText("queue.box.batch.move.to.queue.message", language), movedCount, jobOidsForBatch.Count)
              }
            } : new JObject()
            {
              {
                "message",
                Text.GetText("queue.box.batch.move.to.queue.one.message", language)
              }
            };
          }
          // Reached only when the batch was allowed to start but the target oid matched no queue.
          Logger.Management(nameof (QueueDoBatchMoveToQueue), SourceFile, 2267).Error("[" + this.execUser + "] unknown target queue BsonId '" + targetQueueOid + "'");
          return WebTools.CreateErrorJson("unknown target queue");
        }
        return WebTools.CreateErrorJson(Text.GetText("queue.box.batch.in.process", language));
      }
      catch (Exception ex)
      {
        Logger.Management(nameof (QueueDoBatchMoveToQueue), SourceFile, 2274).Error(ex);
        return WebTools.CreateErrorJson(ex.Message);
      }
    }
  }
}
