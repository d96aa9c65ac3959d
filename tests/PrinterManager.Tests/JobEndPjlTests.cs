using System;
using System.Text;
using Microsoft.Win32;
using quaravan.PrinterManager.Misc;
using Xunit;

namespace PrinterManager.Tests
{
    /// <summary>The job-end PJL driver setting of a queue (Misc/JobEndPjl).</summary>
    public class JobEndPjlTests
    {
        [Fact]
        public void EnablingJobEndPjlKeepsTheOtherDriverSettings()
        {
            string queue = "pjl-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            string key = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Print\Printers\" + queue + @"\PrinterDriverData";
            string settings = "<Items><Item id=\"PaperSize\" value=\"A4-R\"/><Item id=\"JobEndPjl\" value=\"False\"/><Item id=\"ModelSelection\" value=\"e-STUDIO\"/></Items>";
            foreach (var name in new[] { "TOSHPrinterDefaultsPSettings", "TOSHPrinterInstallDefaultsPSettings" })
                Registry.SetValue(key, name, Encoding.ASCII.GetBytes(settings), RegistryValueKind.Binary);

            JobEndPjl.EnableJobEndPjl(queue);

            string expected = "<Items><Item id=\"PaperSize\" value=\"A4-R\"/><Item id=\"JobEndPjl\" value=\"True\"/><Item id=\"ModelSelection\" value=\"Weisshorn\"/></Items>";
            foreach (var name in new[] { "TOSHPrinterDefaultsPSettings", "TOSHPrinterInstallDefaultsPSettings" })
                Assert.Equal(expected, Encoding.ASCII.GetString((byte[])Registry.GetValue(key, name, null)));
        }
    }
}
