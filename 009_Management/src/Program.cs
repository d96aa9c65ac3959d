/*
 * Reads the local data manager's HTTP port from the machine registry and opens a browser at that
 * port on the loopback address.
 */
using System;
using System.Windows.Forms;

namespace Management
{
    class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            var Port = 11080;
            try
            {
                // If the Config key is absent, GetValue returns null and the int cast throws; a
                // value that is not a DWORD also throws. Either way Port keeps 11080.
                Port = (int)Microsoft.Win32.Registry.GetValue(string.Format(@"{0}\SOFTWARE\{1}\{2}\Config", Microsoft.Win32.Registry.LocalMachine.ToString(), ApplicationInfo.Product.Name, "DataManager"), "HttpPort", 11080);
            }
            catch (Exception e)
            {
                // After showing the error, execution continues and the browser still opens on the
                // default port.
                MessageBox.Show(e.ToString());
            }
            // Mono finds no browser for a URL on Linux: hand it to xdg-open there.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("xdg-open", "http://127.0.0.1:" + Port.ToString()) { UseShellExecute = false });
            else
                System.Diagnostics.Process.Start("http://127.0.0.1:" + Port.ToString());
        }
    }
}
