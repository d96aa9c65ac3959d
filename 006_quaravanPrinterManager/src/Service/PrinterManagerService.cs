using System.ServiceProcess;
using quaravan.ToolBox.Cloud;

namespace quaravan.PrinterManager.Service
{
  /// <summary>
  /// The Windows service form of the PrinterManager: runs the same application as the console
  /// start ("-noservice").
  /// </summary>
  internal class PrinterManagerService : ServiceBase
  {
    private PrinterManagerApplication app;

    public PrinterManagerService()
    {
      ServiceName = ApplicationInfo.PrinterManager.ServiceName;
    }

    protected override void OnStart(string[] args)
    {
      app = new PrinterManagerApplication();
      if(CloudManager.StartupInfo.IsSmallBusinessHost)
        app.StartSmallBusiness();
      else
        app.Start();
    }

    protected override void OnStop()
    {
      app?.Stop();
    }
  }
}
