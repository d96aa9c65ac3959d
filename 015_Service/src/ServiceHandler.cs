/*
 * Wraps one Windows service, found by its service or display name, so callers can read its state
 * and install, start or stop it. When MonoServiceManager.InUse is true, GetStatus, Start and Stop
 * go to MonoServiceManager instead of ServiceController. GetStatus reduces every state to three
 * values, and callers use them to pick the next action: None leads to install, Stopped to start,
 * Running to stop. Start and Stop poll in a loop and block the calling thread until the state
 * settles.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using Microsoft.Win32;
using ServiceManager;

namespace Service
{
  /// <summary>
  /// None means no service with that name was found.
  /// </summary>
  internal enum ServiceStatus
  {
    None,
    Stopped,
    Running
  }
  internal class ServiceHandler
  {
    private string name = string.Empty;
    internal ServiceHandler(string serviceName)
    {
      name = serviceName;
    }

    internal ServiceStatus GetStatus()
    {
      // Mono has no service manager: its stand-in gives the state there.
      if (MonoServiceManager.InUse)
      {
        ServiceControllerStatus? status = MonoServiceManager.GetStatus(name);
        // A null status means the name is unknown and maps to None; any state other than Running,
        // pending ones included, counts as Stopped.
        return status == null ? ServiceStatus.None : status == ServiceControllerStatus.Running ? ServiceStatus.Running : ServiceStatus.Stopped;
      }
      ServiceController controller = GetService();
      if (controller != null)
      {
        // StartPending, StopPending, Paused and similar states are all reported as Stopped.
        if (controller.Status != ServiceControllerStatus.Running)
          return ServiceStatus.Stopped;
        else
          return ServiceStatus.Running;
      }
      else
        return ServiceStatus.None;
    }

    /// <summary>
    /// Runs InstallUtil from the .NET Framework folder under %windir% on the quoted path
    /// BaseDirectory + exeName + ".exe". For example, exeName "DataManager" gives
    /// "&lt;BaseDirectory&gt;DataManager.exe". It waits for the tool to exit but does not look at
    /// its exit code.
    /// </summary>
    internal void Install(string exeName)
    {
      using (var process = Process.Start(new ProcessStartInfo()
      {
        UseShellExecute = false,
        CreateNoWindow = true,
        WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
        FileName = Environment.ExpandEnvironmentVariables("%windir%") + @"\Microsoft.NET\Framework\v4.0.30319\InstallUtil.exe",
        Arguments =  string.Format("\"{0}{1}.exe\"", 
          AppDomain.CurrentDomain.BaseDirectory, exeName)
      })) { process.WaitForExit(); }
    }

    internal void Start()
    {
      if (MonoServiceManager.InUse)
      {
        MonoServiceManager.Start(name);
        return;
      }
      ServiceController controller = GetService();
      if (controller != null)
      {
        controller.Start();
        // Polls every 500 ms with no timeout until the service is Running, and gives up if it
        // falls back to Stopped.
        while (controller.Status != ServiceControllerStatus.Running)
        {
          Thread.Sleep(500);
          controller.Refresh();
          if (controller.Status == ServiceControllerStatus.Stopped)
            break;
        }
      }
    }

    internal void Stop()
    {
      if (MonoServiceManager.InUse)
      {
        MonoServiceManager.Stop(name);
        return;
      }
      ServiceController controller = GetService();
      if (controller != null)
      {
        controller.Stop();
        // Polls every 500 ms, and reaching Stopped is the only thing that ends this loop.
        while (controller.Status != ServiceControllerStatus.Stopped)
        {
          Thread.Sleep(500);
          controller.Refresh();
        }
      }
    }

    /// <summary>
    /// Returns the first installed service whose ServiceName or DisplayName equals name under
    /// exact, case-sensitive string comparison, or null if none matches.
    /// </summary>
    private ServiceController GetService()
    {
      ServiceController[] services = ServiceController.GetServices();
      foreach (ServiceController service in services)
      {
        if ((service.ServiceName == name) || (service.DisplayName == name))
          return service;
      }
      return null;
    }
  }
}
