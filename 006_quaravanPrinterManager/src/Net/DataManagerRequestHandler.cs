/*
 * Answers each bridge request from the data manager by handing the work to printer monitoring,
 * spooling, the IPP server, configuration and job-handling components, and turns every outcome
 * into a response object. Every handler has the same shape. It does its work inside a try, and on
 * any exception it logs the error and returns a response whose ErrorCode is
 * BridgeErrorCode.Exception with the exception message, so no exception reaches the caller. One
 * shared instance comes from GetInstance; OnChangePort and OnShutdown stop that same instance, and
 * OnChangePort starts it again on the new port. Spool files are deleted only through
 * GetSpoolFilePath, which rejects names that resolve outside the given spool directory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using quaravan.PmBridge.GetFromPM.Data;
using quaravan.PmBridge.Misc;
using Config = quaravan.PrinterManager.Misc.Config;
using quaravan.PrinterManager.Log;
using quaravan.PrinterManager.Misc;
using quaravan.PrinterManager.Monitor;
using quaravan.PrinterManager.Printing;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using quaravan.PmBridge.GetFromPM;


namespace quaravan.PrinterManager.Net
{
  /// <summary>
  /// Sealed, with a private constructor, so the only instance is the one GetInstance creates and
  /// caches.
  /// </summary>
  sealed class DataManagerRequestHandler : DataManagerRequestHandlerBase
  {
    /// <summary>
    /// Held for a whole batch in OnCopyJobsToDirectQueue, so two batches never interleave their
    /// copies. It is public, so code outside this class can hold the same lock.
    /// </summary>
    public static readonly object CopyJobLock = new object();
    /// <summary>
    /// Null until the first GetInstance call, and reused by every call after it.
    /// </summary>
    static DataManagerRequestHandler instance = null;

    /// <summary>
    /// Creates the instance on the first call and returns the cached one afterwards. OnChangePort
    /// and OnShutdown rely on this to stop and restart the same object that other code got from
    /// here.
    /// </summary>
    public static DataManagerRequestHandler GetInstance()
    {
      if (instance == null)
        instance = new DataManagerRequestHandler();

      return instance;
    }

    /// <summary>
    /// Private, so other code can only get an instance through GetInstance.
    /// </summary>
    DataManagerRequestHandler() { }


    #region Methods for GetFromPM

    /// <summary>
    /// Lists every printer name that PmUtils reports. For two printers A and B, the log line reads
    /// "2 printers found: 'A', 'B'". On failure QueueList is left unset and only the error fields
    /// are filled.
    /// </summary>
    public override GetQueueListResponse OnGetQueueList(GetQueueListRequest request)
    {
      try
      {
        var queueList = new PmUtils().GetAllPrinterNames();
        Logger.General(nameof(OnGetQueueList)).Info(null, "{0} printers found: '{1}'", queueList.Count, String.Join("', '", queueList.ToArray()));
        return new GetQueueListResponse { QueueList = queueList };
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnGetQueueList)).Error(null, e);
        return new GetQueueListResponse { ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }
    /// <summary>
    /// IppVersion is whatever IppsPrinting.Test reports for the given URL. Any exception it throws
    /// becomes an error response instead.
    /// </summary>
    public override TestIppResponse OnTestIpp(TestIppRequest request)
    {
      try
      {
        return new TestIppResponse { IppVersion = IppsPrinting.Test(request.Url) };
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnTestIpp)).Error(null, e);
        return new TestIppResponse { ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }
    public override IppServerHealthStatusResponse OnIppServerHealthStatus(IppServerHealthStatusRequest request)
    {
      try
      {
        // Running and accessible are two separate checks, so the response can report a server
        // process that exists but does not answer.
        return new IppServerHealthStatusResponse { IppServerRunning = IppServerStarter.IsRunning(), IppServerAccessible = IppServerStarter.IsAlive() };
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnIppServerHealthStatus)).Error(null, e);
        return new IppServerHealthStatusResponse { ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }
    /// <summary>
    /// Adds or changes monitoring for each queue in the request, passing its type and raw-print
    /// flag.
    /// </summary>
    public override ChangeMonitoringResponse OnChangeMonitoring(ChangeMonitoringRequest request)
    {
      try
      {
        request.Queues.ForEach(queue =>
        {
          // Queues with a null or empty name are skipped silently. If one queue throws, the queues
          // before it stay changed and the response carries Result false.
          if (!String.IsNullOrEmpty(queue.Name))
          {
            PrinterMonitor2.AddOrChangePrinterMonitor(queue.Name, queue.Type, queue.RawPrint);
          }
        });
        return new ChangeMonitoringResponse { Result = true };
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnChangeMonitoring)).Error(null, e);
        return new ChangeMonitoringResponse { Result = false, ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }
    /// <summary>
    /// Stops monitoring for each named queue; blank names are skipped as in OnChangeMonitoring. On
    /// success the response has its defaults and no error code.
    /// </summary>
    public override StopMonitoringResponse OnStopMonitoring(StopMonitoringRequest request)
    {
      try
      {
        request.Queues.ForEach(queue =>
        {
          if (!String.IsNullOrEmpty(queue.Name))
          {
            PrinterMonitor2.StopPrinterMonitor(queue.Name);
          }
        });
        return new StopMonitoringResponse();
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnStopMonitoring)).Error(null, e);
        return new StopMonitoringResponse { ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }
    public override ChangePortResponse OnChangePort(ChangePortRequest request)
    {
      try
      {
        // A port of zero or below changes nothing, yet the response still reports Result true.
        if (request.PrinterManagerPort > 0)
        {
          // The handler binds its port on its own thread, so a port in use is found here,
          // before the handler stops and the port is saved.
          if (request.PrinterManagerPort != Misc.Config.Port)
          {
            // Binds a listener on all interfaces and releases it at once. If the port is taken,
            // Start throws, the outer catch returns Result false, and the saved port and running
            // handler stay untouched. The probe is skipped when the requested port equals the
            // current one.
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Any, request.PrinterManagerPort);
            probe.Start();
            probe.Stop();
          }
          DataManagerRequestHandler dataManagerRequestHandler = DataManagerRequestHandler.GetInstance();
          // The sequence is stop, save the new port, then start on the saved value. Errors from
          // Stop and Start are swallowed, so the new port is kept and Result is true even if the
          // restart failed.
          try { dataManagerRequestHandler.Stop(); } catch { }
          Misc.Config.Port = request.PrinterManagerPort;
          try { dataManagerRequestHandler.Start(Misc.Config.Port); } catch { }
        }
        return new ChangePortResponse { Result = true };
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnChangePort)).Error(null, e);
        return new ChangePortResponse { Result = false, ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }
    public override ChangeIppSettingResponse OnChangeIppSetting(ChangeIppSettingRequest request)
    {
      try
      {
        // Config and Misc.Config name the same class here, through the using alias. The IPP server
        // is touched only if a positive port arrives or the external host name differs. With
        // IppPort 0, IppsPort 8443 and the same host name, only IppHttpsPort is set before the
        // restart below.
        if ((request.IppPort > 0) || (request.IppsPort > 0) || (Config.ExternalHostName.Equals(request.ExternalHostName) == false))
        {
          if (request.IppPort > 0)
            Misc.Config.IppHttpPort = request.IppPort;
          if (request.IppsPort > 0)
            Misc.Config.IppHttpsPort = request.IppsPort;
          if (Config.ExternalHostName.Equals(request.ExternalHostName) == false)
          {
            Misc.Config.ExternalHostName = request.ExternalHostName;
            // A new external host name also removes the external IPPS certificates through
            // IppServerStarter.
            IppServerStarter.RemoveExternalIppsCerts();
          }
          // The server is always stopped once a setting changed. It is started again only when
          // IppServerStart is set and either ProVersion is on or the product name matches the
          // fixed name. Otherwise it stays stopped.
          IppServerStarter.Stop();
          if (Misc.Config.IppServerStart)
          {
            if (Misc.Config.ProVersion || ApplicationInfo.Product.Name == "MOPS")
            {
              IppServerStarter.Init();
            }
          }
        }
        return new ChangeIppSettingResponse { Result = true };
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnChangeIppSetting)).Error(null, e);
        return new ChangeIppSettingResponse { Result = false, ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }
    /// <summary>
    /// Refreshes the time zone on request. The real work is in UpdateTimeZone, which
    /// OnSetStartupInfo also calls.
    /// </summary>
    public override UpdateTimeZoneResponse OnUpdateTimeZone(UpdateTimeZoneRequest request)
    {
      try
      {
        UpdateTimeZone();
        return new UpdateTimeZoneResponse { Result = true };
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnUpdateTimeZone)).Error(null, e);
        return new UpdateTimeZoneResponse { Result = false, ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }
    /// <summary>
    /// Clears the time-zone data that .NET caches, so later local-time lookups read the current
    /// system setting again, then tells the IPP server to update its time zone too.
    /// </summary>
    static void UpdateTimeZone()
    {
      Logger.System(nameof(UpdateTimeZone)).Info("Updating cache of the TimeZone");
      TimeZoneInfo.ClearCachedData();
      IppServerStarter.UpdateIppTimeZone();
    }
    /// <summary>
    /// Ends the process instead of restarting it in place. Exit happens on a separate thread after
    /// a 2000 ms sleep, which gives this method time to return Result true before
    /// Environment.Exit(0) stops everything.
    /// </summary>
    public override RestartPMResponse OnRestartPM(RestartPMRequest request)
    {
      try
      {
        var thread = new Thread(delegate ()
        {
          Thread.Sleep(2000);
          Logger.System(nameof(OnRestartPM)).Info("Stopping PrinterManager");
          Environment.Exit(0);
        })
        { Name = SmallBusiness.GetNameForThread(nameof(OnRestartPM)) };
        thread.Start();

        return new RestartPMResponse { Result = true };
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnRestartPM)).Error(null, e);
        return new RestartPMResponse { Result = false, ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }
    /// <summary>
    /// Only the port is checked, and it must be positive. The IP is stored as given. A port of zero
    /// or below leaves the address unchanged and returns MissingParameter.
    /// </summary>
    public override SetDataManagerAddressResponse OnSetDataManagerAddress(SetDataManagerAddressRequest request)
    {
      try
      {
        if (request.Port > 0)
        {
          Config.DataServerIP = request.Ip;
          Config.DataServerPort = request.Port;
          return new SetDataManagerAddressResponse { Result = true };
        }
        Logger.General(nameof(OnSetDataManagerAddress)).Error(null, "Wrong port number {0}", request.Port);
        return new SetDataManagerAddressResponse { Result = false, ErrorCode = BridgeErrorCode.MissingParameter, ErrorDescription = $"Wrong port number {request.Port}" };
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnSetDataManagerAddress)).Error(null, e);
        return new SetDataManagerAddressResponse { Result = false, ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }
    /// <summary>
    /// Hands each job to SpoolerFactory.AddJob in request order and collects one header line plus
    /// one line per job. The log is written only after every job was added, so a failure partway
    /// leaves the earlier jobs queued and writes only the error log.
    /// </summary>
    public override ReleaseJobsResponse OnReleaseJobs(ReleaseJobsRequest request)
    {
      try
      {
        List<string> log = new List<string>();
        log.Add(request.Jobs.Count.ToString() + " jobs to release:");
        request.Jobs.ForEach(job =>
        {
          log.Add("   " + job.ToString());
          SpoolerFactory.AddJob(job);
        });
        Logger.General(nameof(OnReleaseJobs)).Info(null, log);
        return new ReleaseJobsResponse { Result = true };
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnReleaseJobs)).Error(null, e);
        return new ReleaseJobsResponse { Result = false, ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }
    /// <summary>
    /// Builds seven parallel lists with one entry per job in request order, so index i in Urls,
    /// Copies, the Set lists and DocumentNamesWithJobId always describes the same job.
    /// </summary>
    public override PrepareJobsForCloudPrintResponse OnPrepareJobsForCloudPrint(PrepareJobsForCloudPrintRequest request)
    {
      try
      {
        List<string> log = new List<string>();
        log.Add(request.Jobs.Count.ToString() + " jobs to release:");
        List<string> urls = new List<string>();
        List<int> copies = new List<int>();
        List<string> setDrawer = new List<string>();
        List<string> setPaperSize = new List<string>();
        List<string> setPaperType = new List<string>();
        List<string> setScalingType = new List<string>();
        List<string> documentNamesWithJobId = new List<string>();
        request.Jobs.ForEach(job =>
        {
          log.Add("   " + job.ToString());
          // The URL comes from RawPrint.ChangeHeaderAndSend for the job's device serial. The job
          // is then marked Ready with an empty error, and that status is reported to the data
          // manager right away, job by job.
          urls.Add(RawPrint.ChangeHeaderAndSend(job.DeviceSerial, job));
          job.Process.Status = PrintJobStatus.Ready;
          job.Process.LastError = string.Empty;
          new DataManagerConnector().SetJobStatus(job.JobID, job.Process.Status, job.Process.LastError);
          // The spool file is deleted unless the job asks to keep it. Only IOException is caught
          // here, and that includes the one GetSpoolFilePath throws for a name outside the spool
          // directory. Any other exception ends the whole request through the outer catch.
          if (!job.Keep)
          {
            try
            {
              File.Delete(GetSpoolFilePath(SpoolDir.GetVirtualSpoolDirectory(), job.FileName));
              Logger.General(nameof(OnPrepareJobsForCloudPrint)).Info(job.JobID, "File.Deleted->" + SpoolDir.GetVirtualSpoolDirectory() + "\\" + job.FileName);
            }
            catch (IOException ex)
            {
              Logger.General(nameof(OnPrepareJobsForCloudPrint)).Error(job.JobID, "Exception on deleting file " + ex.ToString());
            }
          }
          // A non-empty SetCopies takes priority over Copies. TryParse sets copy to 0 when it
          // fails, which is why it is reset to 1. With SetCopies "" and Copies "3" the count is 3;
          // with SetCopies "x" it is 1; with SetCopies "0" it stays 0.
          int copy = 1;
          if (!String.IsNullOrEmpty(job.SetCopies))
          {
            if (!Int32.TryParse(job.SetCopies, out copy))
              copy = 1;
          }
          else
          {
            if (!Int32.TryParse(job.Copies, out copy))
              copy = 1;
          }
          copies.Add(copy);
          // Null settings become empty strings, so the returned lists never hold nulls. NewJobName
          // is added as it is.
          setDrawer.Add(job.SetDrawer == null ? string.Empty : job.SetDrawer);
          setPaperSize.Add(job.SetPaperSize == null ? string.Empty : job.SetPaperSize);
          setPaperType.Add(job.SetPaperType == null ? string.Empty : job.SetPaperType);
          setScalingType.Add(job.SetScalingType == null ? string.Empty : job.SetScalingType);
          documentNamesWithJobId.Add(job.NewJobName);
        });

        Logger.General(nameof(OnPrepareJobsForCloudPrint)).Info(null, log);
        return new PrepareJobsForCloudPrintResponse
        {
          Urls = urls,
          Copies = copies,
          DocumentNamesWithJobId = documentNamesWithJobId,
          SetDrawers = setDrawer,
          SetPaperSizes = setPaperSize,
          SetPaperTypes = setPaperType,
          SetScalingTypes = setScalingType
        };
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnPrepareJobsForCloudPrint)).Error(null, e);
        // On failure Urls is null and the other lists are left unset.
        return new PrepareJobsForCloudPrintResponse { Urls = null, ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }
    /// <summary>
    /// For each ID it deletes both ID.SPL and ID.IPP from the virtual spool directory. For ID "42"
    /// these are "&lt;dir&gt;\42.SPL" and "&lt;dir&gt;\42.IPP".
    /// </summary>
    public override DeleteJobsResponse OnDeleteJobs(DeleteJobsRequest request)
    {
      try
      {
        var virtualSpoolDir = SpoolDir.GetVirtualSpoolDirectory();
        Logger.General(nameof(OnDeleteJobs)).Info(null, "{0} to delete: {1}", request.IDs.Count, string.Join(", ", request.IDs));
        request.IDs.ForEach(id =>
        {
          // Each deletion has its own try, so one failure is logged under the job ID and the other
          // file and remaining IDs are still tried. Result stays true even if every deletion
          // failed.
          try
          {
            File.Delete(GetSpoolFilePath(virtualSpoolDir, id + ".SPL"));
            Logger.General(nameof(OnDeleteJobs)).Info(null, "File.Deleted->" + virtualSpoolDir + "\\" + id + ".SPL");
          }
          catch (Exception e)
          {
            Logger.General(nameof(OnDeleteJobs)).Error(id, "OnDeleteJobs Ex " + e.Message);
          }
          try
          {
            File.Delete(GetSpoolFilePath(virtualSpoolDir, id + ".IPP"));
            Logger.General(nameof(OnDeleteJobs)).Info(null, "File.Deleted->" + virtualSpoolDir + "\\" + id + ".IPP");
          }
          catch (Exception e)
          {
            Logger.General(nameof(OnDeleteJobs)).Error(id, "OnDeleteJobs Ex " + e.Message);
          }
        });
        return new DeleteJobsResponse { Result = true };
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnDeleteJobs)).Error(null, e);
        return new DeleteJobsResponse { Result = false, ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }
    /// <summary>
    /// Joins the directory and file name with a backslash. The joined path is resolved to a full
    /// path and must start with the full directory path plus a separator, compared without regard
    /// to case. The trailing separator stops a sibling such as C:\spool2 from matching C:\spool.
    /// </summary>
    private static string GetSpoolFilePath(string spoolDir, string fileName)
    {
      string path = spoolDir + "\\" + fileName;
      string fullBase = Path.GetFullPath(spoolDir + "\\");
      if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
        fullBase += Path.DirectorySeparatorChar;
      // For spoolDir C:\spool and fileName "..\x.SPL", the full path is C:\x.SPL, which does not
      // start with C:\spool\, so an IOException is thrown. The returned path is the joined path,
      // not its resolved form.
      if (!Path.GetFullPath(path).StartsWith(fullBase, StringComparison.OrdinalIgnoreCase))
        throw new IOException("File '" + fileName + "' is not located in the spool directory");
      return path;
    }
    /// <summary>
    /// Copies each job's file into the named queue under its new document name. The lock covers the
    /// whole batch. If one copy throws, the earlier copies stay done, the lock is released, and
    /// Result is false.
    /// </summary>
    public override CopyJobsToDirectQueueResponse OnCopyJobsToDirectQueue(CopyJobsToDirectQueueRequest request)
    {
      try
      {
        lock (CopyJobLock)
        {
          request.Jobs.ForEach(job =>
          {
            PrintJobMove.CopyJobToDirectQueue(job.FileName, request.QueueName, job.NewDocumentName);
          });
        }

        return new CopyJobsToDirectQueueResponse { Result = true };
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnCopyJobsToDirectQueue)).Error(null, e);
        return new CopyJobsToDirectQueueResponse { Result = false, ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }
    /// <summary>
    /// Returns one IP per queue in request order. Where a lookup failed, the entry is an empty
    /// string, so positions always match the request.
    /// </summary>
    public override GetIpsForQueuesResponse OnGetIpsForQueues(GetIpsForQueuesRequest request)
    {
      try
      {
        List<string> ips = new List<string>();
        foreach (GetIpsForQueuesRequest.Queue queue in request.Queues)
        {
          string ip = String.Empty;
          try
          {
            // IPP queues are resolved from their IPP URL and other queues from their queue name.
            // An empty result is thrown only to reach the inner catch, which logs it at Info level
            // and lets the loop go on.
            if (queue.IppPrint) // ipp
            {
              ip = Tools.GetIpAddressForUrl(queue.IppUrl);
              if (String.IsNullOrEmpty(ip))
              {
                ip = String.Empty;
                throw new Exception("Can't get IpAddress from " + queue.IppUrl);
              }
            }
            else
            {
              ip = Tools.GetIpForQueue(queue.Name);
              if (String.IsNullOrEmpty(ip))
              {
                ip = String.Empty;
                throw new Exception("Can't get IpAddress for " + queue.Name);
              }
            }
          }
          catch (Exception e)
          {
            Logger.General(nameof(OnGetIpsForQueues)).Info(null, "Can't find IP address for queue " + queue.Name + " Exception: " + e?.ToString());
          }
          ips.Add(ip);
        }
        return new GetIpsForQueuesResponse { Ips = ips };
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnGetIpsForQueues)).Error(null, e);
        return new GetIpsForQueuesResponse { ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }
    /// <summary>
    /// Passes the spooler job ID and queue name to JobHandler. An empty response means success.
    /// </summary>
    public override ResumeDirectJobResponse OnResumeDirectJob(ResumeDirectJobRequest request)
    {
      try
      {
        Logger.General(nameof(OnResumeDirectJob)).Info(null, "Resuming direct job with ID '" + request.WinSpoolerID.ToString() + "' on queue '" + request.QueueName + "'");
        JobHandler.ResumeJob(request.WinSpoolerID, request.QueueName);
        return new ResumeDirectJobResponse();
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnResumeDirectJob)).Error(null, e);
        return new ResumeDirectJobResponse { ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }
    /// <summary>
    /// Moves the direct job into the virtual queue under the given job ID, through JobHandler.
    /// </summary>
    public override MoveDirectJobToVirualQueueResponse OnMoveDirectJobToVirualQueue(MoveDirectJobToVirualQueueRequest request)
    {
      try
      {
        Logger.General(nameof(OnMoveDirectJobToVirualQueue)).Info(null, "Moving direct job with ID '" + request.WinSpoolerID.ToString() + "' on queue '" + request.QueueName + "' to virtual directory.");
        JobHandler.MoveDirectJobToVirualQueue(request.WinSpoolerID, request.QueueName, request.JobID);
        return new MoveDirectJobToVirualQueueResponse();
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnMoveDirectJobToVirualQueue)).Error(null, e);
        return new MoveDirectJobToVirualQueueResponse { ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }
    /// <summary>
    /// Cancels the direct job through JobHandler, using its spooler job ID and queue name.
    /// </summary>
    public override CancelDirectJobResponse OnCancelDirectJob(CancelDirectJobRequest request)
    {
      try
      {
        Logger.General(nameof(OnCancelDirectJob)).Info(null, "Cancel direct job with ID '" + request.WinSpoolerID.ToString() + "' on queue '" + request.QueueName + "'.");
        JobHandler.CancelDirectJob(request.WinSpoolerID, request.QueueName);
        return new CancelDirectJobResponse();
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnCancelDirectJob)).Error(null, e);
        return new CancelDirectJobResponse { ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }
    /// <summary>
    /// Each request uses a new IppServerHandler, which applies the queue update.
    /// </summary>
    public override UpdateIppQueuesResponse OnUpdateIppQueues(UpdateIppQueuesRequest request)
    {
      try
      {
        new IppServerHandler().UpdateIppQueues(request);
        return new UpdateIppQueuesResponse();
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnUpdateIppQueues)).Error(null, e);
        return new UpdateIppQueuesResponse { ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }
    /// <summary>
    /// Reads a public static property of Config whose name matches exactly, with case counting. An
    /// unknown name makes GetProperty return null, and the call on it throws, which turns into an
    /// error response.
    /// </summary>
    public override GetParameterResponse OnGetParameter(GetParameterRequest request)
    {
      try
      {
        Logger.General(nameof(OnGetParameter)).Info(null, "GetParameter. Name: " + request.Name);
        var val = typeof(Config).GetProperty(request.Name).GetValue(null, null);
        return new GetParameterResponse() { Value = val };
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnGetParameter)).Error(null, e);
        return new GetParameterResponse { ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }
    /// <summary>
    /// Keys are the Config property names, so each one also works with OnGetParameter and
    /// OnSetParameter. The analysis limits, the cloud module address and the error-message setting
    /// are included only in CloudMode. Every key is distinct, which Dictionary.Add requires.
    /// </summary>
    public override GetAllParametersResponse OnGetAllParameters(GetAllParametersRequest request)
    {
      try
      {
        Logger.General(nameof(OnGetAllParameters)).Info(null, "GetAllParameters");
        var paramDict = new Dictionary<string, object>();
        paramDict.Add("AnalysePostScript", Config.AnalysePostScript);
        paramDict.Add("AnalysePostScriptBytesRead", Config.AnalysePostScriptBytesRead);
        paramDict.Add("AnalyzePdfAfterConvert", Config.AnalyzePdfAfterConvert);
        paramDict.Add("DebugIppPrint", Config.DebugIppPrint);
        paramDict.Add("DebugRawPrint", Config.DebugRawPrint);
        paramDict.Add("DebugResolveSendingHost", Config.DebugResolveSendingHost);
        paramDict.Add("DebugResolveSendingHostForIp", Config.DebugResolveSendingHostForIp);
        paramDict.Add("DebugSnmpDeviceEmulator", Config.DebugSnmpDeviceEmulator);
        paramDict.Add("DebugSpooler", Config.DebugSpooler);
        paramDict.Add("DirectQueueCleaner", Config.DirectQueueCleaner);
        paramDict.Add("DirectQueueCleanerCounter", Config.DirectQueueCleanerCounter);
        paramDict.Add("DirectQueueCleanerTimeout", Config.DirectQueueCleanerTimeout);
        paramDict.Add("DirectQueueCleanerWait", Config.DirectQueueCleanerWait);
        paramDict.Add("DirectRawPrintBufferSize", Config.DirectRawPrintBufferSize);
        paramDict.Add("DirectRawPrintSendBufferSize", Config.DirectRawPrintSendBufferSize);
        paramDict.Add("GetMonitoringPrinterListWait", Config.GetMonitoringPrinterListWait);
        paramDict.Add("HeartbeatInterval", Config.HeartbeatInterval);
        paramDict.Add("HpGetGuidTimeout", Config.HpGetGuidTimeout);
        paramDict.Add("HpGetGuidSleep", Config.HpGetGuidSleep);
        paramDict.Add("IgnoreJobs", Config.IgnoreJobs);
        paramDict.Add("IgnoreJobsEndsWith", Config.IgnoreJobsEndsWith);
        paramDict.Add("IpAddress", Config.IpAddress);
        paramDict.Add("IppServerHandlerSleep", Config.IppServerHandlerSleep);
        paramDict.Add("IppServerHandlerStart", Config.IppServerHandlerStart);
        paramDict.Add("IppServerShowLog", Config.IppServerShowLog);
        paramDict.Add("IppServerStart", Config.IppServerStart);
        paramDict.Add("IppsPrintingTimeout", Config.IppsPrintingTimeout);
        paramDict.Add("LocalPrintServerUseRefresh", Config.LocalPrintServerUseRefresh);
        paramDict.Add("LogDirMaxSize", Config.LogDirMaxSize);
        paramDict.Add("LogDeleteAfterDays", Config.LogDeleteAfterDays);
        paramDict.Add("OnlyAllowPclAndPS", Config.OnlyAllowPclAndPS);
        paramDict.Add("OnlyUseVirtualQueueCleaner", Config.OnlyUseVirtualQueueCleaner);
        paramDict.Add("PclXlDeepAnalysis", Config.PclXlDeepAnalysis);
        if(Config.CloudMode)
        {
          paramDict.Add("PclXlDeepAnalysisMaxJobSize", Config.PclXlDeepAnalysisMaxJobSize);
          paramDict.Add("PclXlDeepAnalysisSkipIfJobEndPjl", Config.PclXlDeepAnalysisSkipIfJobEndPjl);
        }
        paramDict.Add("PclXlFastAnalysis", Config.PclXlFastAnalysis);
        if(Config.CloudMode)
        {
          paramDict.Add("CloudPJAModuleAddress", Config.CloudPJAModuleAddress);
        }
        paramDict.Add("PostScriptGetCopies", Config.PostScriptGetCopies);
        paramDict.Add("ProjectCodeFromPjl", Config.ProjectCodeFromPjl);
        paramDict.Add("QueueCleanerExtraLogging", Config.QueueCleanerExtraLogging);
        paramDict.Add("QueueCleanerUseRefresh", Config.QueueCleanerUseRefresh);
        paramDict.Add("RawPrintBufferSize", Config.RawPrintBufferSize);
        paramDict.Add("RawPrintSendBufferSize", Config.RawPrintSendBufferSize);
        paramDict.Add("ResolveSendingHost", Config.ResolveSendingHost);
        if(Config.CloudMode)
        {
          paramDict.Add("SendErrorMessageInCloudManager", Config.SendErrorMessageInCloudManager);
        }
        paramDict.Add("SpoolDirWatcherSleep", Config.SpoolDirWatcherSleep);
        paramDict.Add("SpoolerInterval", Config.SpoolerInterval);
        paramDict.Add("SpoolerTimeout", Config.SpoolerTimeout);
        paramDict.Add("SpoolerWaitError", Config.SpoolerWaitError);
        paramDict.Add("StaticLocalPrintServer", Config.StaticLocalPrintServer);
        paramDict.Add("StartSnmpDeviceEmulator", Config.StartSnmpDeviceEmulator);
        paramDict.Add("UseManagementObjectSearcher", Config.UseManagementObjectSearcher);
        paramDict.Add("VirtualQueueCleanerTimeout", Config.VirtualQueueCleanerTimeout);
        paramDict.Add("VirtualQueueCleanerWait", Config.VirtualQueueCleanerWait);
        paramDict.Add("WinSpoolTimeout", Config.WinSpoolTimeout);
        paramDict.Add("WriteAllDirectPrintJobsToHDD", Config.WriteAllDirectPrintJobsToHDD);
        paramDict.Add("WriteAllDirectPrintJobsToHDD2", Config.WriteAllDirectPrintJobsToHDD2);
        paramDict.Add("WriteAllPrintJobsToHDD", Config.WriteAllPrintJobsToHDD);
        paramDict.Add("WriteAllPrintJobsToHDD2", Config.WriteAllPrintJobsToHDD2);
        paramDict.Add("WriteAllPrintJobsToHddDirectory", Config.WriteAllPrintJobsToHddDirectory);
        paramDict.Add("XpsConvertToPdf", Config.XpsConvertToPdf);
        return new GetAllParametersResponse() { Values = paramDict };
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnGetAllParameters)).Error(null, e);
        return new GetAllParametersResponse { ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }
    public override SetParameterResponse OnSetParameter(SetParameterRequest request)
    {
      try
      {
        // An unknown name leaves prop null, and the first SetValue call throws.
        var prop = typeof(Config).GetProperty(request.Name);
        // Every non-null value is applied in turn: string, int, long, then bool. If several are
        // set, the last one applied wins. A value whose type does not fit the property throws, and
        // the values set before it stay applied.
        if (request.StringValue != null)
        {
          prop.SetValue(null, request.StringValue);
          Logger.General(nameof(OnSetParameter)).Info(null, "SetParameter. Name: " + request.Name + " Value: " + request.StringValue);
        }
        if (request.IntValue != null)
        {
          prop.SetValue(null, request.IntValue.Value);
          Logger.General(nameof(OnSetParameter)).Info(null, "SetParameter. Name: " + request.Name + " Value: " + request.IntValue.Value.ToString());
        }
        if (request.LongValue != null)
        {
          prop.SetValue(null, request.LongValue.Value);
          Logger.General(nameof(OnSetParameter)).Info(null, "SetParameter. Name: " + request.Name + " Value: " + request.LongValue.Value.ToString());
        }
        if (request.BoolValue != null)
        {
          prop.SetValue(null, request.BoolValue.Value);
          Logger.General(nameof(OnSetParameter)).Info(null, "SetParameter. Name: " + request.Name + " Value: " + request.BoolValue.Value.ToString());
          // For this one setting, the new value also starts or stops the SNMP device emulator at
          // once, instead of waiting for a restart.
          if (request.Name == "StartSnmpDeviceEmulator")
          {
            if (request.BoolValue.Value)
            {
              SnmpDeviceEmulator.GetInstance().Start();
            }
            else
            {
              SnmpDeviceEmulator.GetInstance().Stop();
            }
          }
        }
        return new SetParameterResponse();
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnSetParameter)).Error(null, e);
        return new SetParameterResponse { ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }
    public override SearchIppDevicesResponse OnSearchIppDevices(SearchIppDevicesRequest request)
    {
      try
      {
        Stopwatch stopWatch = new Stopwatch();
        stopWatch.Start();
        Logger.General(nameof(OnSearchIppDevices)).Info(null, "SearchIppDevices started");
        // Runs the enumeration on the thread pool and blocks until it has finished.
        var ippDevices = Task.Run(() => { return ServiceDiscovery.EnumerateAllIppServices(); }).Result;
        DateTime end = DateTime.Now;
        int runningThreads = 0;
        // The loop runs over a copy of the list, so removing devices from ippDevices inside the
        // loop is allowed. Devices whose lower-cased name does not start with the fixed prefix are
        // dropped.
        foreach (var ippDevice in ippDevices.ToList())
        {
          if (!ippDevice.Name.ToLower().StartsWith("solvimex"))
          {
            ippDevices.Remove(ippDevice);
            continue;
          }
          // When the model marker appears after the start of the name and a dash follows it, the
          // name is cut just before that dash. For a marker at position 5 and a dash after it at
          // 16, the name keeps characters 0 to 15. A marker at position 0 is not trimmed.
          int studioPos = ippDevice.Name.IndexOf("e-STUDIO");
          if (studioPos > 0)
          {
            int dashPos = ippDevice.Name.IndexOf("-", studioPos + "e-STUDIO".Length);
            if (dashPos > 0)
            {
              ippDevice.Name = ippDevice.Name.Substring(0, dashPos);
            }
          }
          // Each kept device gets its own thread that asks SNMP for its brand. A failed query is
          // ignored, so that device's SnmpDeviceBrand stays unset. The counter is decremented in
          // every case, and that is what ends the wait below.
          Interlocked.Increment(ref runningThreads);
          new Thread(delegate ()
          {
            try
            {
              ippDevice.SnmpDeviceBrand = (new SnmpMini(ippDevice.Ip)).GetSolvimexOrEsf();
            }
            catch (Exception)
            {
            }
            Interlocked.Decrement(ref runningThreads);
          })
          { Name = SmallBusiness.GetNameForThread(nameof(OnSearchIppDevices)) }.Start();
        }
        // Polls every 100 ms for up to 5 seconds, counted from after the enumeration. On timeout
        // it logs an error and returns the devices anyway, so some brands can still be unset or
        // arrive later.
        while (runningThreads > 0)
        {
          Thread.Sleep(100);
          if (DateTime.Now > end.AddSeconds(5))
          {
            Logger.General(nameof(OnSearchIppDevices)).Error(null, "Timeout for SearchIppDevices reached.");
            break;
          }
        }
        Logger.General(nameof(OnSearchIppDevices)).Info(null, "SearchIppDevices finished in " + stopWatch.ElapsedMilliseconds.ToString() + " ms");
        return new SearchIppDevicesResponse { Devices = ippDevices };
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnSearchIppDevices)).Error(null, e);
        return new SearchIppDevicesResponse { ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }
    public override GetServerAnalyserStringsResponse OnGetServerAnalyserStrings(GetServerAnalyserStringsRequest request)
    {
      try
      {
        Logger.General(nameof(OnGetServerAnalyserStrings)).Info(null, "GetServerAnalyserStrings");
        // Sets the options on the shared ServerAnalyser instance, and they stay set for later
        // users of it. The first flag picks the report: false gives the PrinterManager string and
        // true gives the IPP server string. In CloudMode the response also carries the stats for
        // the cloud manager.
        ServerAnalyser serverAnalyser = ServerAnalyser.GetInstance();
        serverAnalyser.WithIppServer = true;
        serverAnalyser.IppServerExe = IppServerStarter.IppsExe;
        serverAnalyser.WithMongoDb = false;
        string pmString = serverAnalyser.GetFeedbackString(false, false);
        string ippServerString = serverAnalyser.GetFeedbackString(true, false);
        if (Config.CloudMode)
        {
          var pmStatsForCloudManager = serverAnalyser.GetPmStatsForCloudManager();
          return new GetServerAnalyserStringsResponse { PmString = pmString, IppServerString = ippServerString, PmStatsForCloudManager = pmStatsForCloudManager };
        }
        else
        {
          return new GetServerAnalyserStringsResponse { PmString = pmString, IppServerString = ippServerString };
        }
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnGetServerAnalyserStrings)).Error(null, e);
        return new GetServerAnalyserStringsResponse { ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }
    public override ShutdownResponse OnShutdown(ShutdownRequest request)
    {
      try
      {
        // Refused outside CloudMode, with an error response and nothing stopped. The reason and
        // exit code are logged at Error level on the system log before anything is shut down.
        if (!Config.CloudMode)
          return new ShutdownResponse { ErrorCode = BridgeErrorCode.Exception, ErrorDescription = "Shutdown is only possible in CloudMode" };
        Logger.General(nameof(OnShutdown)).Info(null, "Shutdown");
        Logger.System(nameof(OnShutdown)).Error("Shutdown! Reason=" + request.Reason + " ExitCode=" + request.ExitCode.ToString());
        // Each component is stopped in its own try, so a failure in one does not keep the later
        // steps or the final exit from running.
        try
        {
          GetInstance().Stop();
        }
        catch
        {
        }
        try
        {
          Heartbeat.GetInstance().Stop();
        }
        catch
        {
        }
        try
        {
          SnmpDeviceEmulator.GetInstance().Stop();
        }
        catch
        {
        }
        try
        {
          // Kills every process whose lower-cased name starts with the fixed prefix. The try wraps
          // the whole loop, so a failed kill skips the processes after it in this group.
          Process.GetProcesses().Where(p => p.ProcessName.ToLower().StartsWith("e-winspool")).ToList()
            .ForEach(p => p.Kill());
        }
        catch
        {
        }
        try
        {
          var allIppServerProcs = Process.GetProcesses().Where(p => p.ProcessName.ToLower().Contains("ippserver")).ToList();
          try
          {
            allIppServerProcs.ForEach(p => p.Kill());
          }
          catch
          {
          }
          // The process ends here with the requested exit code. The response below is returned
          // only if Exit throws, in which case the inner catch reports the error instead.
          Environment.Exit(request.ExitCode);
          return new ShutdownResponse();
        }
        catch (Exception e)
        {
          Logger.General(nameof(OnShutdown)).Error(null, e);
          return new ShutdownResponse { ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
        }
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnShutdown)).Error(null, e);
        return new ShutdownResponse { ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }
    public override GetIppCertificateResponse OnGetIppCertificate(GetIppCertificateRequest request)
    {
      try
      {
        // The certificate folder is bin\ipps_certs\ under the parent of the application's base
        // directory. The request flag picks the external certificate or the default one.
        string basedir = Path.Combine(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + @"\..\"), @"bin\ipps_certs\");
        string fileName = request.IsExternal ? "certExternal.cer" : "cert.cer";
        FileInfo fi = new FileInfo(Path.Combine(basedir, fileName));
        if (!fi.Exists)
          throw new FileNotFoundException("Ipp certificate '" + fileName + "' was not found in ipp_certs directory");
        // Files too large for an int-sized buffer, with a 256-byte margin, are refused. Files over
        // 10485760 bytes (10 MB) are still sent, with only a warning logged.
        if (fi.Length > Int32.MaxValue - 256)
          throw new Exception("Ipp certificate ('" + fileName + "') is too big to be transmited (~2GB)");
        int maxLength = (int)fi.Length;
        if (maxLength > 10485760)
        {
          Logger.System(nameof(OnGetIppCertificate)).Warning("Ipp certificate's ('" + fileName + "') size is over 10MB");
        }
        // The buffer is sized to the file length and filled from the file, so CertificateData
        // holds the certificate bytes as they are stored.
        byte[] fileData = new byte[maxLength];
        using (FileStream fs = File.OpenRead(fi.FullName))
        {
          fs.Read(fileData, 0, maxLength);
        }
        return new GetIppCertificateResponse { CertificateData = fileData };
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnGetIppCertificate)).Error(null, e);
        return new GetIppCertificateResponse { ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }
    public override SetStartupInfoResponse OnSetStartupInfo(SetStartupInfoRequest request)
    {
      try
      {
        // Refused outside CloudMode. Otherwise UseSsl and BaseUrl are always taken from the
        // request, and the rest applies only on a small-business host.
        if (!Config.CloudMode)
          return new SetStartupInfoResponse { ErrorCode = BridgeErrorCode.Exception, ErrorDescription = "StartupInfo update is only possible in CloudMode" };
        CloudManager.StartupInfo.UseSsl = request.StartupInfoData.UseSsl;
        CloudManager.StartupInfo.BaseUrl = request.StartupInfoData.BaseUrl;
        if (CloudManager.StartupInfo.IsSmallBusinessHost)
        {
          // The time zone changes only when a non-empty value differs from the stored one. The
          // cache is then refreshed through UpdateTimeZone.
          if (!string.IsNullOrEmpty(request.StartupInfoData.SmallBusinessHostTimeZone) && CloudManager.StartupInfo.SmallBusinessHostTimeZone != request.StartupInfoData.SmallBusinessHostTimeZone)
          {
            CloudManager.StartupInfo.SmallBusinessHostTimeZone = request.StartupInfoData.SmallBusinessHostTimeZone;
            UpdateTimeZone();
          }
          // Rebuilds the small-business list in request order. Existing entries are reused by Uid,
          // and unknown Uids get new entries that are started afterwards. With stored {A, B} and
          // requested {B, C}, the list becomes {B (the old entry), C (new)}, only C is started,
          // and A is dropped from the list without being stopped here.
          List<StartupInfoData> oldStartupInfoDatas = CloudManager.StartupInfo.SmallBusinessDatas.ToList();
          List<StartupInfoData> startupInfoDatas = new List<StartupInfoData>();
          List<StartupInfoData> newStartupInfoDatas = new List<StartupInfoData>();
          foreach (StartupInfoData sbData in request.StartupInfoData.SmallBusinessDatas)
          {
            string smallBusinessUid = sbData.Uid;
            StartupInfoData startupInfoData = oldStartupInfoDatas.Where(sb => sb.Uid == smallBusinessUid).FirstOrDefault();
            if (startupInfoData == null)
            {
              startupInfoData = new StartupInfoData() { Uid = smallBusinessUid };
              newStartupInfoDatas.Add(startupInfoData);
            }
            else
            {
              // Removing the matched entry means a Uid that appears twice in the request is not
              // found the second time, so it gets a second new entry and is started again.
              oldStartupInfoDatas.Remove(startupInfoData);
            }
            startupInfoDatas.Add(startupInfoData);
          }
          CloudManager.StartupInfo.SmallBusinessDatas = startupInfoDatas;
          if (newStartupInfoDatas.Count > 0)
          {
            foreach (StartupInfoData sbData in newStartupInfoDatas)
            {
              new Service.PrinterManagerApplication().StartSmallBusiness(sbData.Uid);
            }
          }
        }
        return new SetStartupInfoResponse();
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnSetStartupInfo)).Error(null, e);
        return new SetStartupInfoResponse { ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }
    public override PatchMoveToSmallBusinessResponse OnPatchMoveToSmallBusiness(PatchMoveToSmallBusinessRequest request)
    {
      try
      {
        // Delegates entirely to Config.PatchMoveToSmallBusiness. An empty response means it
        // finished without an exception.
        Config.PatchMoveToSmallBusiness();
        return new PatchMoveToSmallBusinessResponse();
      }
      catch (Exception e)
      {
        Logger.General(nameof(OnPatchMoveToSmallBusiness)).Error(null, e);
        return new PatchMoveToSmallBusinessResponse { ErrorCode = BridgeErrorCode.Exception, ErrorDescription = e.Message };
      }
    }

    #endregion
  }
}
