using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.ToolBox.Logger;
using System.Reflection;

namespace quaravan.Lexmark.Misc
{
    /// <summary>
    /// Holds the self-signed certificate the devices use for SSL. It also writes its public part as
    /// a file into the web directory and binds it to a port.
    /// </summary>
    internal sealed class SslCertificate
    {
        private static string RELATIVE_FILEPATH = ApplicationInfo.Product.Name + "-lexmark.cer";
        /// <summary>
        /// Evaluated once at type initialisation, so later changes to the web directory are not
        /// picked up.
        /// </summary>
        private static readonly string ABSOLUTE_FILEPATH = Path.Combine(Application.WebDirectory, RELATIVE_FILEPATH);

        static X509Certificate2 serverCertificate;

        /// <summary>
        /// Creates and saves a new certificate as encryption key for ssl communication for lexmark devices
        /// </summary>
        /// <returns></returns>
        public X509Certificate2 CreateCertificate() {
            // Change Certificate
            X509Certificate2 certificate = null;
            try {
                // A certificate is generated only when none is stored in the configuration.
                // Otherwise the stored PFX, with an empty password, is reloaded.
                if (Config.LexmarkSslCertificate == null) {
                    Logger.System().Info("Generating new eSF certificate...");
                    // The builder's own PFX is kept: Mono's Export pads the key's integers to full length (non-DER),
                    // and Mono reloads such a PFX without its private key.
                    Config.LexmarkSslCertificate = SslCertificateBuilder.Build("CN=" + Config.IpAddress, "");
                }
                // MachineKeySet and PersistKeySet keep the private key in the machine store. This
                // lets the HTTP binding made in InstallCertificate use it.
                certificate = new X509Certificate2(Config.LexmarkSslCertificate, "",
                    X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            } catch(Exception ex) {
                Logger.System().Error(ex);
            }finally {
                // On any failure the stored certificate is cleared, so the next call generates a
                // fresh one.
                if (certificate == null) {
                    Logger.System().Error("Could not initialize eSF certificate. Disabling ssl, removing old certificate if exits");
                    Config.LexmarkSslCertificate = null;
                } else {
                    WritePublicCertificateFile(certificate);
                }
            }

            return certificate;
        }

        private void WritePublicCertificateFile(X509Certificate2 cert) {
            if (cert == null) {
                GetCertificate();
                return;
            }
            byte[] rawBytes = cert.Export(X509ContentType.Cert);

            // first convert to base 64 encoded string
            StringBuilder builder = new StringBuilder();
            // Writes PEM, meaning base64 DER between BEGIN/END lines, so the public certificate
            // can be downloaded from the web directory.
            builder.AppendLine("-----BEGIN CERTIFICATE-----");
            builder.AppendLine(Convert.ToBase64String(rawBytes, Base64FormattingOptions.InsertLineBreaks));
            builder.AppendLine("-----END CERTIFICATE-----");
            File.WriteAllText(ABSOLUTE_FILEPATH, builder.ToString(), Encoding.UTF8);
        }



        /// <summary>
        /// Returns the current Certificate, creates a new one if it has not already been done.
        /// </summary>
        /// <returns></returns>
        public X509Certificate2 GetCertificate() {
            // Cached per process in a static field and not synchronised. If creation failed, null
            // is cached as absent and creation is retried on the next call.
            if (serverCertificate == null) {
                serverCertificate = CreateCertificate();
            }
            return serverCertificate;
        }

        /// <summary>
        /// Adds the certificate to the certificate store and to the IP:port structure
        /// </summary>
        /// <param name="port"></param>
        /// <param name="certificate"></param>
        public void InstallCertificate(int port, X509Certificate2 certificate) {

            // Save it into the certificate store
            if (System.Environment.OSVersion.Platform != System.PlatformID.Unix) {
            X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            store.Add(certificate);
            store.Close();
            }

            // Take the Thumbprint and insert it into the IP:port store

            ProcessStartInfo httpcfg = new ProcessStartInfo();
            httpcfg.UseShellExecute = false;
            httpcfg.CreateNoWindow = true;
            httpcfg.RedirectStandardOutput = true;

            // http://msdn.microsoft.com/en-us/library/ms733791(v=vs.110).aspx
            if (System.Environment.OSVersion.Platform == System.PlatformID.Unix) {
                // Mono's HTTP listener takes the port's certificate from its own store, filled by httpcfg.
                string pfx = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "esf-" + port + ".pfx");
                // The stored PFX the certificate was loaded from: Mono's Export of it is padded again (see
                // CreateCertificate), and httpcfg would load that without its private key.
                System.IO.File.WriteAllBytes(pfx, Config.LexmarkSslCertificate);
                httpcfg.FileName = "httpcfg";
                httpcfg.Arguments = "-add -port " + port + " -p12 \"" + pfx + "\" -pwd \"\"";
            } else if (System.Environment.OSVersion.Version.Major < 6) {
                httpcfg.FileName = "httpcfg.exe";
                httpcfg.Arguments = "set ssl -i 0.0.0.0:" + port + " -h " + certificate.Thumbprint;
            } else {
                // http://msdn.microsoft.com/en-us/library/ms733791(v=vs.110).aspx

                string assemblyGuid = ((System.Runtime.InteropServices.GuidAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes
                  (typeof(System.Runtime.InteropServices.GuidAttribute), true)[0]).Value;

                httpcfg.FileName = "netsh";
                httpcfg.Arguments = "http add sslcert"
                + " ipport=0.0.0.0:" + port + " certhash="
                + certificate.Thumbprint + " appid="
                + "\"{" + assemblyGuid + "}\"";
            }

            using (Process p = Process.Start(httpcfg)) {
                string error = string.Empty;
                using (StreamReader r = p.StandardOutput) {
                    // Output is read fully before waiting for the exit code. This avoids blocking
                    // on a full output pipe.
                    while (!r.EndOfStream) {
                        string line = r.ReadLine();
                        error += line;
                    }

                    r.Close();
                }
                // A positive exit code throws with the tool's output. Failure to delete in
                // RemoveCertificate is only logged.
                p.WaitForExit();
                if (p.ExitCode > 0) {
                    Logger.System().Error("Install eSF certificate error: " + httpcfg.FileName + " '" + httpcfg.Arguments + "' > error code " + p.ExitCode + " >>> " + error);
                    throw new Exception(error);
                } else {
                    Logger.System().Info("eSF certificate installed.");
                }
            }
        }

        public void RemoveCertificate(int port) {
            ProcessStartInfo httpcfg = new ProcessStartInfo();
            httpcfg.UseShellExecute = false;
            httpcfg.CreateNoWindow = true;
            httpcfg.RedirectStandardOutput = true;

            // http://msdn.microsoft.com/en-us/library/ms733791(v=vs.110).aspx
            if (System.Environment.OSVersion.Platform == System.PlatformID.Unix) {
                httpcfg.FileName = "httpcfg";
                httpcfg.Arguments = "-del -port " + port;
            } else if (System.Environment.OSVersion.Version.Major < 6) {
                httpcfg.FileName = "httpcfg.exe";
                httpcfg.Arguments = "delete ssl -i 0.0.0.0:" + port;
            } else {
                httpcfg.FileName = "netsh";
                httpcfg.Arguments = "http delete sslcert"
                                + " ipport=0.0.0.0:" + port;
            }
            using (Process p = Process.Start(httpcfg)) {
                string error = string.Empty;
                using (StreamReader r = p.StandardOutput) {
                    while (!r.EndOfStream) {
                        string line = r.ReadLine();
                        error += line;
                    }

                    r.Close();
                }

                p.WaitForExit();
                if (p.ExitCode > 0) {
                    Logger.System().Info("Couldn't delete certificate. (" + httpcfg.FileName + " '" + httpcfg.Arguments + "' > exit code " + p.ExitCode + ")");
                } else {
                    Logger.System().Info("eSF certificate deleted.");
                }
            }
        }
    }
}
