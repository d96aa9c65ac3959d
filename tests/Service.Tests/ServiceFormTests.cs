using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.CSharp;
using Microsoft.Win32;
using Service;
using Xunit;

namespace Service.Tests
{
    /// <summary>
    /// An installed DataManager service in an own Mono registry: a small service program, compiled here,
    /// registered under the service's key with its ImagePath, as the service manager keeps it.
    /// </summary>
    public sealed class InstalledServiceFixture : IDisposable
    {
        public const string DmService = "bririTo.DataManager";
        private const string ServicesKey = @"HKEY_LOCAL_MACHINE\System\CurrentControlSet\Services\";
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "service-tests-" + Guid.NewGuid().ToString("N"));

        private const string ServiceProgram = @"
using System.IO;
using System.ServiceProcess;
class DataManagerService : ServiceBase
{
    DataManagerService() { ServiceName = ""bririTo.DataManager""; }
    protected override void OnStart(string[] args) { File.AppendAllText(""events.log"", ""start\n""); }
    protected override void OnStop() { File.AppendAllText(""events.log"", ""stop\n""); }
    static void Main() { ServiceBase.Run(new DataManagerService()); }
}";

        public InstalledServiceFixture()
        {
            Directory.CreateDirectory(Dir);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Dir, "registry"));
            var options = new CompilerParameters(new[] { "System.dll", "System.ServiceProcess.dll" }, Path.Combine(Dir, "DataManager.exe")) { GenerateExecutable = true };
            using (var provider = new CSharpCodeProvider())
            {
                CompilerResults result = provider.CompileAssemblyFromSource(options, ServiceProgram);
                Assert.False(result.Errors.HasErrors, string.Join("\n", result.Output));
            }
            Registry.SetValue(ServicesKey + DmService, "ImagePath", "\"" + Path.Combine(Dir, "DataManager.exe") + "\"");
        }

        public string Events
        {
            get { string log = Path.Combine(Dir, "events.log"); return File.Exists(log) ? File.ReadAllText(log) : ""; }
        }

        public void Dispose()
        {
            try { new ServiceHandler(DmService).Stop(); } catch { }
            Registry.LocalMachine.DeleteSubKeyTree(@"System\CurrentControlSet\Services\" + DmService, false);
            Directory.Delete(Dir, true);
        }
    }

    public class ServiceFormTests : IClassFixture<InstalledServiceFixture>
    {
        private readonly InstalledServiceFixture installed;

        public ServiceFormTests(InstalledServiceFixture fixture)
        {
            installed = fixture;
        }

        [Fact]
        public void StartAndStop_RunAndEndTheServiceProgram()
        {
            var handler = new ServiceHandler(InstalledServiceFixture.DmService);
            string before = installed.Events;
            Assert.Equal(ServiceStatus.Stopped, handler.GetStatus());
            Assert.Equal(ServiceStatus.None, new ServiceHandler("bririTo.PrinterManager").GetStatus());

            Assert.True(Task.Run(() => handler.Start()).Wait(30000));
            Assert.Equal(ServiceStatus.Running, handler.GetStatus());
            Assert.True(WaitFor(() => installed.Events == before + "start\n"));

            Assert.True(Task.Run(() => handler.Stop()).Wait(30000));
            Assert.Equal(ServiceStatus.Stopped, handler.GetStatus());
            Assert.True(WaitFor(() => installed.Events == before + "start\nstop\n"));
        }

        [Fact]
        public void Form_ShowsEachServicesButton_FromItsState()
        {
            var handler = new ServiceHandler(InstalledServiceFixture.DmService);
            using (var form = new ServicesForm())
            {
                Assert.Equal("Start", Button(form, "BtnDataManager").Text);
                Assert.True(Button(form, "BtnDataManager").Enabled);
                Assert.Equal("Install", Button(form, "BtnPrinterManager").Text);
            }
            try
            {
                Assert.True(Task.Run(() => handler.Start()).Wait(30000));
                using (var form = new ServicesForm())
                    Assert.Equal("Stop", Button(form, "BtnDataManager").Text);
            }
            finally
            {
                Assert.True(Task.Run(() => handler.Stop()).Wait(30000));
            }
        }

        private static Button Button(ServicesForm form, string name)
        {
            return (Button)typeof(ServicesForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static bool WaitFor(Func<bool> probe)
        {
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < 15000)
            {
                if (probe())
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }
    }
}
