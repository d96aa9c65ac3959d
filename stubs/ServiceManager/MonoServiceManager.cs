// Stand-in for the Windows service manager, the host of the DataManager and PrinterManager services, which
// Mono does not implement (ServiceController throws NotImplementedException). As on Windows, a service is
// installed when the registry holds its ImagePath under HKLM\System\CurrentControlSet\Services\<name>
// (Mono's file registry here). Debian's mono-service runs that program; the pid in its lock file, once that
// process catches SIGTERM, tells that the service runs, and SIGTERM stops it (mono-service then calls OnStop).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using Microsoft.Win32;

namespace ServiceManager
{
  public static class MonoServiceManager
  {
    public static bool InUse
    {
      get { return Environment.OSVersion.Platform == PlatformID.Unix; }
    }

    /// <summary>The state of the named service, or null when no such service is installed.</summary>
    public static ServiceControllerStatus? GetStatus(string name)
    {
      if (string.IsNullOrEmpty(ImagePath(name)))
        return null;
      return RunningPid(name) > 0 ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
    }

    /// <summary>Starts the stopped service's program under mono-service and waits until it runs.</summary>
    public static void Start(string name)
    {
      string exe = ImagePath(name);
      var psi = new ProcessStartInfo("mono-service", string.Format("-l:\"{0}\" -d:\"{1}\" \"{2}\"", LockFile(name), Path.GetDirectoryName(exe), exe))
      {
        UseShellExecute = false
      };
      // A lock file left by a service that died keeps mono-service from starting it again.
      File.Delete(LockFile(name));
      using (Process.Start(psi)) { }
      while (RunningPid(name) == 0)
        Thread.Sleep(500);
    }

    /// <summary>Sends SIGTERM to the service's process and waits until it has ended.</summary>
    public static void Stop(string name)
    {
      int pid = RunningPid(name);
      if (pid == 0)
        return;
      using (var kill = Process.Start(new ProcessStartInfo("kill", pid.ToString()) { UseShellExecute = false }))
        kill.WaitForExit();
      // mono-service removes its lock file on the way out: wait for the process itself to end.
      while (Status(pid) != null)
        Thread.Sleep(500);
    }

    private static string ImagePath(string name)
    {
      var path = Registry.GetValue(@"HKEY_LOCAL_MACHINE\System\CurrentControlSet\Services\" + name, "ImagePath", null) as string;
      return path == null ? null : path.Replace("\"", "");
    }

    private static string LockFile(string name)
    {
      return Path.Combine(Path.GetTempPath(), name + ".lock");
    }

    /// <summary>
    /// The pid from the lock file while that process catches SIGTERM, else 0: mono-service writes the lock
    /// before it starts the service and sets up its signal handlers only after OnStart, and a SIGTERM
    /// before then would kill it without OnStop.
    /// </summary>
    private static int RunningPid(string name)
    {
      int pid;
      if (!File.Exists(LockFile(name)) || !int.TryParse(File.ReadAllText(LockFile(name)).Trim(), out pid))
        return 0;
      string[] status = Status(pid);
      if (status == null)
        return 0;
      string caught = status.First(l => l.StartsWith("SigCgt:")).Substring(7).Trim();
      return (Convert.ToUInt64(caught, 16) & (1UL << 14)) != 0 ? pid : 0;
    }

    /// <summary>The lines of /proc/pid/status while the process lives (not a zombie), else null.</summary>
    private static string[] Status(int pid)
    {
      try
      {
        string[] status = File.ReadAllLines("/proc/" + pid + "/status");
        return status.Any(l => l.StartsWith("State:") && l.Contains("Z")) ? null : status;
      }
      catch (IOException)
      {
        return null;
      }
    }
  }
}
