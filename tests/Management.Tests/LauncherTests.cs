using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace Management.Tests
{
    /// <summary>
    /// Runs Management.exe (its own Main) with the browser stand-in first on PATH and an own Mono registry,
    /// and reads the URL the stand-in was handed.
    /// </summary>
    public sealed class LauncherTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "management-tests-" + Guid.NewGuid().ToString("N"));
        private readonly string configKey = @"SOFTWARE\" + ApplicationInfo.Product.Name + @"\DataManager\Config";

        public LauncherTests()
        {
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(dir, "registry"));
        }

        [Fact]
        public void OpensTheManagementPage_OnTheRegistryPort_Else11080()
        {
            Assert.Equal("http://127.0.0.1:11080", Launch());

            using (RegistryKey config = Registry.LocalMachine.CreateSubKey(configKey))
            {
                config.SetValue("HttpPort", 12345);
                config.Flush();
            }
            Assert.Equal("http://127.0.0.1:12345", Launch());
        }

        private string Launch()
        {
            string log = Path.Combine(dir, "browser-" + Guid.NewGuid().ToString("N") + ".log");
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Management.exe") + "\"") { UseShellExecute = false };
            psi.EnvironmentVariables["PATH"] = BrowserStandIn() + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
            psi.EnvironmentVariables["BROWSER_STANDIN_LOG"] = log;
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(dir, "registry");
            using (var p = Process.Start(psi))
                Assert.True(p.WaitForExit(60000));
            var sw = Stopwatch.StartNew();
            while (!File.Exists(log) && sw.ElapsedMilliseconds < 10000)
                Thread.Sleep(100);
            Thread.Sleep(200);
            return File.Exists(log) ? File.ReadAllText(log).Trim() : null;
        }

        private static string BrowserStandIn()
        {
            for (var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
            {
                string candidate = Path.Combine(d.FullName, "stubs", "Browser");
                if (File.Exists(Path.Combine(candidate, "xdg-open")))
                    return candidate;
            }
            throw new FileNotFoundException("stubs/Browser/xdg-open");
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }
    }
}
