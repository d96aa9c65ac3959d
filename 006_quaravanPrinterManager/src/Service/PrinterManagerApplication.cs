/*
 * Starts and stops the printer manager's background services. The System and SmallBusinessUid
 * flags decide which services run. On a host that is not a small business host, both read true and
 * every service starts; on such a host, StartSmallBusiness sets them before it calls Start. Start
 * runs its setup steps in one guarded block and then launches named threads for the
 * monitoring-list fetches, IPP servers, job counter reset, SNMP emulation and spool directory
 * watching, each catching and logging its own errors. Stop shuts down the singleton services one
 * by one, ignoring failures, and kills helper processes that it finds by name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Printing;
using System.Threading;
using MongoDB.Bson;
using MongoDB.Driver;
using quaravan.PrinterManager.DB;
using quaravan.PrinterManager.Log;
using quaravan.PrinterManager.Misc;
using quaravan.PrinterManager.Monitor;
using quaravan.PrinterManager.Net;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;

namespace quaravan.PrinterManager.Service
{
  internal class PrinterManagerApplication
  {
    /// <summary>
    /// Read only through System, and the stored value counts only on a small business host.
    /// </summary>
    private bool _System = true;
    private bool System
    {
      get
      {
        // Outside a small business host the system services always run, whatever
        // StartSmallBusiness stored.
        if(!CloudManager.StartupInfo.IsSmallBusinessHost)
          return true;
        return _System;
      }
    }

    private bool _SmallBusinessUid = false;
    private bool SmallBusinessUid
    {
      get
      {
        // Outside a small business host the per-user steps (virtual spool dir, config patch) also
        // always run.
        if(!CloudManager.StartupInfo.IsSmallBusinessHost)
          return true;
        return _SmallBusinessUid;
      }
    }

    /// <summary>
    /// A null uid starts the shared system instance, with system services on and _SmallBusinessUid
    /// left as it was (false by default). A uid starts a per-user instance that skips the system
    /// services, turns on the per-user steps and initialises its own PM and IPP config before
    /// Start.
    /// </summary>
    public void StartSmallBusiness(string uid = null)
    {
      if(uid == null)
      {
        SmallBusiness.StaticUid = "bririTo.system";
        _System = true;
        Start();
      }
      else
      {
        SmallBusiness.StaticUid = uid;
        _System = false;
        _SmallBusinessUid = true;
        ConfigPMFactory.InitSmallBusiness(uid);
        ConfigIppFactory.InitSmallBusiness(uid);
        Start();
      }
    }

    public void Start()
    {
      // A failure here is logged as fatal and skips the rest of this block, but Start still goes
      // on to the monitor and the threads below.
      try
      {
        if(System)
          DataManagerConnector.InitDataManagerConnector();

        if(SmallBusinessUid)
        {
          // Creates this instance's virtual subfolder under the spool directory if it is missing.
          if(!Directory.Exists(SpoolDir.GetSpoolDirectory() + "\\" + SpoolDir.VirtualDir))
            Directory.CreateDirectory(SpoolDir.GetSpoolDirectory() + "\\" + SpoolDir.VirtualDir);
        }

        // Start data manager request handler
        if(System)
          DataManagerRequestHandler.GetInstance().Start(Config.Port);

        // Start the spool logs dir cleaner
        LogDirCleaner.Start();

        // Start the ipps file cleaner f.e. spool/hp dir
        if(ApplicationInfo.Product.Name == "talleZo")
          HpIppFileCleaner.Start();

        // If not in cloud mode disable Bonjour
        if(!Config.CloudMode)
          Config.BonjourEnabled = "false";
      }
      catch(Exception ex)
      {
        Logger.General().Error($"FATAL: Can't start service >>> {ex.Message}");
      }

      // Start the printer monitor
      if(!Config.CloudMode)
        PrinterMonitor2.InitAndRun();

      Thread.Sleep(100);

      if(System)
      {
        // First-run fetch of the monitoring printer list. A SocketException sets isRunning and
        // retries after 10 seconds. Other exceptions leave isRunning as it was, so they end the
        // loop on a first attempt but keep it retrying after an earlier socket error.
        new Thread(() =>
        {
          bool isRunning = false;

          var maxCount = 30;
          var count = 0;

          do
          {
            try
            {
              if(Config.CloudMode)
              {
                count++;
                Logger.System().Info(
                  $"Connecting to (DataManager {Config.DataServerIP}:{Config.DataServerIP}). Try={count} MaxTries={maxCount}");

                // count is raised before this check, so the 31st try triggers it: after 30 failed
                // tries 10 seconds apart (about 5 minutes) the services are stopped and the
                // process exits with code 502.
                if(count > maxCount)
                {
                  Stop();
                  string msg =
                    $"No connection to (DataManager {Config.DataServerIP}:{Config.DataServerIP}) after 5 minutes. ShutDown now!";
                  Console.WriteLine(msg);
                  Console.Error.WriteLine(msg);
                  Logger.System().Error(msg);
                  Environment.Exit(502);
                }
              }

              var dataManagerConnector = new DataManagerConnector();
              dataManagerConnector.GetMonitoringPrinterList(true);
              // A successful fetch ends the retry loop.
              isRunning = false;
            }
            catch(Exception exception)
            {
              if(exception is global::System.Net.Sockets.SocketException)
              {
                Logger.General().Error("FirstRun", $"Can't get MonitoringPrinterList: {exception.Message}");
                isRunning = true;
              }
              else
              {
                Logger.General().Error("FirstRun", exception);
              }

              Thread.Sleep(10000);
            }
          } while(isRunning);
        }){Name = SmallBusiness.GetNameForThread()}.Start();
      }

      if(!Config.CloudMode)
      {
        // Periodic refresh outside cloud mode. With a wait of 0 it only sleeps 10 seconds and
        // reads the setting again; otherwise it sleeps that many milliseconds and fetches the list
        // again. The loop never exits, and the thread is not a background thread.
        new Thread(() =>
        {
          while(true)
          {
            try
            {
              if(Config.GetMonitoringPrinterListWait == 0)
              {
                Thread.Sleep(10000);
              }
              else
              {
                Thread.Sleep(Config.GetMonitoringPrinterListWait);
                var dataManagerConnector = new DataManagerConnector();
                dataManagerConnector.GetMonitoringPrinterList(false);
              }
            }
            catch(Exception exception)
            {
              if(exception is global::System.Net.Sockets.SocketException)
                Logger.General().Error("WhileLoop", $"Connection error");
              else
                Logger.General().Error("WhileLoop", exception);
            }
          }
        }){Name = SmallBusiness.GetNameForThread()}.Start();
      }

      // Start heartbeats
      if(System)
        Heartbeat.GetInstance().Start();

      if(System)
      {
        // Start IPS
        new Thread(() =>
        {
          try
          {
            int wait = 60;
            // Polls Heartbeat.started up to 60 times, one second apart. If the heartbeat never
            // starts, only a warning is logged and the IPP steps below still run.
            while(!Heartbeat.started && wait > 0)
            {
              Thread.Sleep(1000);
              wait--;
            }

            if(wait <= 0)
              Logger.General().Warning(
                $"Heartbeat wasn't started after 60 seconds. ({Config.ProVersion})");

            // Start IPP server handler
            if(Config.IppServerHandlerStart)
            {
              // The IPP server handler and servers run only in the pro version or under one
              // specific product name.
              if(Config.ProVersion || ApplicationInfo.Product.Name == "MOPS")
              {
                var ippServerHandler = new IppServerHandler();
                ippServerHandler.Run();
              }
            }

            // Start IPP servers
            if(Config.IppServerStart)
            {
              if(Config.ProVersion || ApplicationInfo.Product.Name == "MOPS")
                IppServerStarter.Init();
            }
          }
          catch(Exception ex)
          {
            Logger.General().Error("StartPM", ex);
          }
        }){Name = SmallBusiness.GetNameForThread()}.Start();
      }

      if(System)
      {
        // Start ResetJobCounter
        new Thread(() =>
        {
          try
          {
            Tools.StartResetJobCounterThread();
          }
          catch(Exception ex)
          {
            Logger.General().Error(ex);
          }
        }){Name = SmallBusiness.GetNameForThread()}.Start();
      }

      if(System)
      {
        if(Config.StartSnmpDeviceEmulator)
        {
          new Thread(() =>
          {
            try
            {
              // Wait for localDevices from monitor
              Thread.Sleep(3000);
              SnmpDeviceEmulator.GetInstance().Start();
            }
            catch(Exception ex)
            {
              Logger.General().Error(ex);
            }
          }){Name = SmallBusiness.GetNameForThread()}.Start();
        }
      }

      if(System)
      {
        // Start Server Analyser
        if(Config.ServerAnalyserIsActive)
        {
          try
          {
            // Configured on the calling thread, unlike the threaded services, so that it reports
            // the IPP server executable and no database.
            ServerAnalyser serverAnalyser = ServerAnalyser.GetInstance();
            serverAnalyser.WithIppServer = true;
            serverAnalyser.IppServerExe = IppServerStarter.IppsExe;
            serverAnalyser.WithMongoDb = false;
            serverAnalyser.Name = "PM";
            serverAnalyser.StartWriteToLog();
          }
          catch(Exception ex)
          {
            Logger.General().Error(ex);
          }
        }
      }

      if(System)
      {
        // Start virtual directory watcher thread
        new Thread(() =>
        {
          try
          {
            SpoolDirWatcher.StartDirWatcherThread();
          }
          catch(Exception ex)
          {
            Logger.General().Error(ex);
          }
        }){Name = SmallBusiness.GetNameForThread()}.Start();
      }

      // Because SmallBusinessUid always reads true off a small business host, the host check is
      // needed so that this runs only for a uid-started instance.
      if(CloudManager.StartupInfo.IsSmallBusinessHost && SmallBusinessUid)
      {
        // Check if smallbusiness config values are configured and move them to config sb
        try
        {
          Config.PatchMoveToSmallBusiness();
        }
        catch(Exception e)
        {
          Logger.General().Error(e);
        }
      }
    }

    /// <summary>
    /// Each singleton is stopped in its own try, so a failure in one does not prevent the others
    /// from stopping.
    /// </summary>
    public void Stop()
    {
      try
      {
        var requestHandler = DataManagerRequestHandler.GetInstance();
        requestHandler.Stop();
      }
      catch(Exception)
      {
        // ignore
      }

      try
      {
        var ha = Heartbeat.GetInstance();
        ha.Stop();
      }
      catch(Exception)
      {
        // ignore
      }

      try
      {
        var snmpEmulator = SnmpDeviceEmulator.GetInstance();
        snmpEmulator.Stop();
      }
      catch(Exception)
      {
        // ignore
      }

      // Stop monitor winspool instances
      var winspoolProcesses = Process.GetProcesses().Where(p => p.ProcessName.ToLower().StartsWith("e-winspool")).ToList();
      // Every running process whose lower-cased name starts with the prefix is killed, whether or
      // not this service launched it.
      try
      {
        winspoolProcesses.ForEach(p => p.Kill());
      }
      catch(Exception)
      {
        //ignored
      }

      // Stop all ipps instances
      var ippServerProcesses = Process.GetProcesses().Where(p => p.ProcessName.ToLower().Contains("ippserver")).ToList();
      // Matching here is by substring anywhere in the lower-cased process name, not by prefix.
      try
      {
        ippServerProcesses.ForEach(p => p.Kill());
      }
      catch(Exception)
      {
        //ignored
      }
    }
  }
}
