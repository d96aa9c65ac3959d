/*
 * Provides the self-signed certificate for the mobile HTTPS endpoint and binds it to a port with
 * operating-system tools. GetCertificate caches one certificate per process. On first use
 * CreateCertificate builds a PFX through SslCertificateBuilder if Config holds none, loads it, and
 * writes the public part as a PEM file into the web directory for download. If loading fails, the
 * stored PFX is cleared so a later call builds a new one. InstallCertificate and RemoveCertificate
 * run httpcfg or netsh, chosen by platform and Windows version, and read all their output before
 * waiting for exit.
 */
using System;
using System.Text;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using quaravan.Core.App;
using quaravan.Mobile.Log;

namespace quaravan.Mobile.Misc
{
    using System.Diagnostics;
    

    sealed class SslCertificate
    {
        /// <summary>
        /// Must stay above ABSOLUTE_FILEPATH: static initialisers run in textual order, so below it
        /// Path.Combine would receive null.
        /// </summary>
        static string RELATIVE_FILEPATH = ApplicationInfo.Product.Name + "-mobile.cer";
        static readonly string ABSOLUTE_FILEPATH = Path.Combine(
            Application.WebDirectory,
            RELATIVE_FILEPATH);
        
        /// <summary>
        /// Process-wide cache filled by GetCertificate. It stays null while creation keeps failing,
        /// so each call tries again.
        /// </summary>
        static X509Certificate2 serverCertificate;

        public X509Certificate2 CreateCertificate()
        {
            X509Certificate2 certificate = null;

            try
            {
                // The PFX bytes persist in Config, so the same key is reused across restarts. A
                // new one is built only when none is stored or a failed load below cleared it.
                if (Config.MobileSslCertificate == null)
                {
                    Logger.System().Info(
                        "Generating new Mobile certificate..."
                        );

                    // The builder's own PFX is kept: Mono's Export pads the key's integers to full length (non-DER),
                    // and Mono reloads such a PFX without its private key (no TLS handshake).
                    Config.MobileSslCertificate = SslCertificateBuilder.Build("CN=" + Config.IpAddress, "");
                }

                // Uses the same empty password the PFX was built with. MachineKeySet puts the
                // private key in the machine key store rather than the user's.
                certificate = new X509Certificate2(
                    Config.MobileSslCertificate,
                    "",
                    X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable |
                    X509KeyStorageFlags.PersistKeySet);
            }
            catch (Exception ex)
            {
                Logger.System().Error(ex);
            }
            finally
            {
                // Runs after success and after a caught exception alike: a null result clears the
                // stored PFX, and a loaded certificate refreshes the public PEM file.
                if (certificate == null)
                {
                    Logger.System().Error(
                        "Could not initialize Mobile certificate. " +
                        "Disabling ssl, removing old certificate if exits");

                    Config.MobileSslCertificate = null;
                }
                else
                {
                    WritePublicCertificateFile(certificate);
                }
            }

            return certificate;
        }

        internal string GetRelativeFilePath()
        {
            // Recreates the download file if it is missing. With no cached certificate,
            // WritePublicCertificateFile goes through GetCertificate, and the creation path writes
            // the file.
            if (System.IO.File.Exists(ABSOLUTE_FILEPATH) == false)
                WritePublicCertificateFile(serverCertificate);

            return RELATIVE_FILEPATH;
        }

        void WritePublicCertificateFile(X509Certificate2 cert)
        {
            // A null argument triggers creation instead, and CreateCertificate writes the file
            // itself on success, so nothing more is done here.
            if (cert == null)
            {
                GetCertificate();
                return;
            }

            // Exporting as Cert yields only the public certificate in DER form, without the
            // private key.
            var data = cert.Export(X509ContentType.Cert);

            var builder = new StringBuilder();
            builder.AppendLine("-----BEGIN CERTIFICATE-----");
            // Base64 with line breaks between the BEGIN and END markers gives the PEM text form
            // that clients can import.
            builder.AppendLine(Convert.ToBase64String(data, Base64FormattingOptions.InsertLineBreaks));
            builder.AppendLine("-----END CERTIFICATE-----");

            System.IO.File.WriteAllText(
                ABSOLUTE_FILEPATH,
                builder.ToString(),
                Encoding.UTF8);
        }

        public X509Certificate2 GetCertificate()
        {
            if (serverCertificate == null)
            {
                serverCertificate = CreateCertificate();
            }

            return serverCertificate;
        }

        /// <summary>
        /// Install SSL certificate on port.
        /// </summary>
        /// <param name="port">port number</param>
        /// <param name="certificate">the certificate to be installed</param>
        public void InstallCertificate(int port, X509Certificate2 certificate)
        {
            var startInfo = new ProcessStartInfo();
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardOutput = true;

            // Unix platforms use httpcfg with the stored PFX. Windows with a major version below 6
            // uses httpcfg.exe, and later versions use netsh; both bind by thumbprint on all
            // addresses.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // Mono's HTTP listener takes the port's certificate from its own store, filled by httpcfg.
                var pfx = Path.Combine(Path.GetTempPath(), "mobile-" + port.ToString() + ".pfx");
                System.IO.File.WriteAllBytes(pfx, Config.MobileSslCertificate); // the stored PFX, not a Mono re-export
                startInfo.FileName = "httpcfg";
                startInfo.Arguments = "-add -port " + port.ToString() + " -p12 \"" + pfx + "\" -pwd \"\"";
            }
            else if (Environment.OSVersion.Version.Major < 6)
            {
                startInfo.FileName = "httpcfg.exe";
                startInfo.Arguments = "set ssl -i 0.0.0.0:" + port.ToString() + " -h " + certificate.Thumbprint;
            }
            else
            {
                // netsh needs an application id, which comes from the executing assembly's
                // GuidAttribute. Indexing [0] throws if the assembly carries none.
                var appId = ((GuidAttribute)Assembly.GetExecutingAssembly()
                    .GetCustomAttributes(typeof(GuidAttribute), true)[0]).Value;

                startInfo.FileName = "netsh";
                startInfo.Arguments = "http add sslcert ipport=0.0.0.0:" + port.ToString() +
                    " certhash=" + certificate.Thumbprint +
                    " appid=\"{" + appId + "}\"";
            }

            using (var process = Process.Start(startInfo))
            {
                var output = string.Empty;
                // Reading all output before WaitForExit keeps the child process from blocking on a
                // full output pipe.
                using (var reader = process.StandardOutput)
                {
                    while (!reader.EndOfStream)
                    {
                        var line = reader.ReadLine();
                        output += line;
                    }
                    reader.Close();
                }

                process.WaitForExit();

                // Only positive exit codes count as failure. The failure is logged with the
                // command line and output, then thrown with the output as its message.
                if (process.ExitCode > 0)
                {
                    Logger.System().Error(
                        "Install Mobile certificate error: " + startInfo.FileName +
                        " '" + startInfo.Arguments + "' > error code " +
                        process.ExitCode.ToString() + " >>> " + output);

                    throw new Exception(output);
                }

                Logger.System().Info("Mobile certificate installed.");
            }
        }

        /// <summary>
        /// Mirrors InstallCertificate's platform choice with the matching delete command. A
        /// positive exit code is only logged at Info level and is not thrown.
        /// </summary>
        public void RemoveCertificate(int port)
        {
            var startInfo = new ProcessStartInfo();
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardOutput = true;

            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                startInfo.FileName = "httpcfg";
                startInfo.Arguments = "-del -port " + port.ToString();
            }
            else if (Environment.OSVersion.Version.Major < 6)
            {
                startInfo.FileName = "httpcfg.exe";
                startInfo.Arguments = "delete ssl -i 0.0.0.0:" + port.ToString();
            }
            else
            {
                startInfo.FileName = "netsh";
                startInfo.Arguments = "http delete sslcert ipport=0.0.0.0:" + port.ToString();
            }

            using (var process = Process.Start(startInfo))
            {
                var output = string.Empty;
                using (var reader = process.StandardOutput)
                {
                    while (!reader.EndOfStream)
                    {
                        var line = reader.ReadLine();
                        output += line;
                    }
                    reader.Close();
                }

                process.WaitForExit();

                if (process.ExitCode > 0)
                {
                    Logger.System().Info(
                        "Couldn't delete Mobile certificate. (" + startInfo.FileName +
                        " '" + startInfo.Arguments + "' > exit code " +
                        process.ExitCode.ToString() + ")");
                    return;
                }

                Logger.System().Info("Mobile certificate deleted.");
            }
        }
    }
}
