/*
 * Supplies the web server's TLS certificate and manages where it is stored. GetCertificate loads
 * it once and caches it. It uses a configured PFX file when one is set and readable, and otherwise
 * falls back to GenerateCertificate. GenerateCertificate reuses the self-signed PFX bytes kept in
 * Config.WebSslCertificate until they expire, builds new ones with SslCertificateBuilder, and
 * writes the public part to the web directory. If no certificate can be made, it switches SSL off.
 * On Windows only, InstallCertificate and RemoveCertificate add the certificate to the machine
 * store and bind it to, or unbind it from, a port through httpcfg or netsh. DeleteCertificate
 * clears both the cache and the stored bytes, so the next GetCertificate builds a new certificate.
 */
using quaravan.Core.App;
using quaravan.WebServer.Log;
using quaravan.Core.Misc;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;


namespace quaravan.WebServer.Http
{
  internal class SslCertificate
  {
    /// <summary>
    /// Filled by the first GetCertificate call and reset only by DeleteCertificate.
    /// </summary>
    private static X509Certificate2 serverCertificate;

    /// <summary>
    /// Once a certificate is cached, later changes to the PFX path or password have no effect until
    /// DeleteCertificate runs. Every failure falls back to GenerateCertificate, which can itself
    /// return null, so callers may receive null.
    /// </summary>
    public static X509Certificate2 GetCertificate()
    {
      if (SslCertificate.serverCertificate == null)
      {
        if (Config.WebServerCertExternal)
        {
          // A missing PFX file is logged and reported as an event, then replaced by the
          // self-signed certificate.
          if (!File.Exists(Config.WebServerCertPfxFile))
          {
            Logger.System().Error("Can't find pfx certificate at " + Config.WebServerCertPfxFile);
            EventLogger.Error("event.ssl.error.pfx_file", new string[1]
            {
              Config.WebServerCertPfxFile
            });
            SslCertificate.serverCertificate = SslCertificate.GenerateCertificate();
          }
          else
          {
            try
            {
              // An empty or null password loads the file with the one-argument constructor.
              if (string.IsNullOrEmpty(Config.WebServerCertPfxPassword))
              {
                Logger.System().Info("Using Certificate " + Config.WebServerCertPfxFile + " for WebServer. Password is empty");
                SslCertificate.serverCertificate = new X509Certificate2(Config.WebServerCertPfxFile);
              }
              else
              {
                Logger.System().Info("Using Certificate " + Config.WebServerCertPfxFile + " for WebServer with Password");
                SslCertificate.serverCertificate = new X509Certificate2(Config.WebServerCertPfxFile, Config.WebServerCertPfxPassword);
              }
            }
            catch (Exception ex)
            {
              // Any load failure, such as a wrong password or an unreadable file, is logged and
              // reported together with its message, then falls back to the self-signed
              // certificate.
              Logger.System().Error(ex);
              EventLogger.Error("event.ssl.error", new string[2]
              {
                Config.WebServerCertPfxFile,
                ex.Message
              });
              SslCertificate.serverCertificate = SslCertificate.GenerateCertificate();
            }
          }
        }
        else
          SslCertificate.serverCertificate = SslCertificate.GenerateCertificate();
      }
      return SslCertificate.serverCertificate;
    }

    /// <summary>
    /// Returns the self-signed certificate, or null. On success it also writes the public
    /// certificate file. On failure it sets UseSSL and UserportalUseSSL to false and clears the
    /// stored bytes, so the next call starts from nothing.
    /// </summary>
    public static X509Certificate2 GenerateCertificate()
    {
      X509Certificate2 certificate = null;
      try
      {
        // The stored bytes are loaded here only to read NotAfter. If they cannot be parsed,
        // control jumps to the catch, so SSL is switched off instead of a new certificate being
        // built.
        if (Config.WebSslCertificate == null || new X509Certificate2(Config.WebSslCertificate, "", X509KeyStorageFlags.MachineKeySet).NotAfter <= DateTime.Now)
        {
          // An empty IpAddressExternal is passed as null, so the new certificate then carries only
          // the IP address entry.
          Logger.System().Info("Generating new WebServer certificate...");
          // The builder's own PFX is kept: Mono's Export pads the key's integers to full length (non-DER),
          // and Mono reloads such a PFX without its private key (no TLS handshake).
          Config.WebSslCertificate = SslCertificateBuilder.Build(Config.IpAddress, "", Config.IpAddressExternal == "" ? null : Config.IpAddressExternal);
        }
        // Loaded with the empty password that GenerateCertificate gives the builder. PersistKeySet
        // keeps the private key in the machine key store after this object is released.
        certificate = new X509Certificate2(Config.WebSslCertificate, "", X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
      }
      catch (Exception ex)
      {
        Logger.System().Error(ex);
      }
      finally
      {
        // The finally runs after the catch, so a thrown error and a null certificate both end up
        // in this branch.
        if (certificate == null)
        {
          Logger.System().Error("Could not initialize WebServer certificate. Disabling ssl, removing old certificate if exists");
          Config.UseSSL = false;
          Config.UserportalUseSSL = false;
          Config.WebSslCertificate = null;
        }
        else
          SslCertificate.WritePublicCertificateFile(certificate);
      }
      return certificate;
    }

    /// <summary>
    /// Removes the certificate from the LocalMachine personal store and clears the cache and the
    /// stored bytes. With no stored bytes, the constructor throws before anything changes.
    /// </summary>
    public static void DeleteCertificate()
    {
      X509Certificate2 certificate = new X509Certificate2(Config.WebSslCertificate, "", X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
      X509Store x509Store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
      x509Store.Open(OpenFlags.ReadWrite);
      x509Store.Remove(certificate);
      x509Store.Close();
      SslCertificate.serverCertificate = null;
      Config.WebSslCertificate = null;
    }

    /// <summary>
    /// Returns the file name relative to the web directory. If the file is missing, it is written
    /// first.
    /// </summary>
    internal static string GetRelativeFilePath()
    {
      if (!File.Exists(SslCertificate.ABSOLUTE_FILEPATH))
        SslCertificate.WritePublicCertificateFile(SslCertificate.serverCertificate);
      return SslCertificate.RELATIVE_FILEPATH;
    }

    /// <summary>
    /// Given null, this triggers GetCertificate instead of writing. Only the generation path writes
    /// the file during that call, so a certificate loaded from an external PFX is written on the
    /// next call, once it is cached.
    /// </summary>
    private static void WritePublicCertificateFile(X509Certificate2 cert)
    {
      if (cert == null)
      {
        SslCertificate.GetCertificate();
      }
      else
      {
        // The file holds only the DER-encoded public certificate and never the private key.
        byte[] contents = cert.Export(X509ContentType.Cert);
        byte[] rawData = new AsnEncodedData(contents).RawData;
        File.WriteAllBytes(SslCertificate.ABSOLUTE_FILEPATH, rawData);
      }
    }
    public void InstallCertificate(int port, X509Certificate2 certificate)
    {
      // Port bindings (netsh, httpcfg) exist on Windows only; elsewhere the servers' own SslStream
      // takes the certificate from GetCertificate.
      if (Environment.OSVersion.Platform != PlatformID.Win32NT)
        return;
      X509Store x509Store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
      x509Store.Open(OpenFlags.ReadWrite);
      x509Store.Add(certificate);
      x509Store.Close();
      ProcessStartInfo startInfo = new ProcessStartInfo();
      startInfo.UseShellExecute = false;
      startInfo.CreateNoWindow = true;
      startInfo.RedirectStandardOutput = true;
      // Windows versions with a major version below 6 use httpcfg; later ones use netsh.
      if (Environment.OSVersion.Version.Major < 6)
      {
        startInfo.FileName = "httpcfg.exe";
        startInfo.Arguments = "set ssl -i 0.0.0.0:" + port.ToString() + " -h " + certificate.Thumbprint;
      }
      else
      {
        // netsh needs an appid, which is taken from the executing assembly's GuidAttribute. If
        // that attribute is absent, indexing [0] throws.
        string assemblyGuid = ((GuidAttribute) Assembly.GetExecutingAssembly().GetCustomAttributes(typeof (GuidAttribute), true)[0]).Value;
        startInfo.FileName = "netsh";
        startInfo.Arguments = "http add sslcert ipport=0.0.0.0:" + port.ToString() + " certhash=" + certificate.Thumbprint + " appid=\"{" + assemblyGuid + "}\"";
      }
      using (Process process = Process.Start(startInfo))
      {
        string stdoutResult = string.Empty;
        using (StreamReader standardOutput = process.StandardOutput)
        {
          // Standard output is read to the end before WaitForExit, so the tool cannot block on a
          // full output pipe.
          while (!standardOutput.EndOfStream)
          {
            string str = standardOutput.ReadLine();
            stdoutResult += str;
          }
          standardOutput.Close();
        }
        process.WaitForExit();
        if (process.ExitCode > 0)
        {
          Logger.System().Error("Install WebServer certificate error: " + startInfo.FileName + " '" + startInfo.Arguments + "' > error code " + process.ExitCode.ToString() + " >>> " + stdoutResult);
          throw new Exception(stdoutResult);
        }
        Logger.System().Info("WebServer certificate installed.");
      }
    }

    /// <summary>
    /// Only removes the port binding; the certificate stays in the store. A failing tool is only
    /// logged, never thrown, so unbinding a port that has no binding does no harm.
    /// </summary>
    public void RemoveCertificate(int port)
    {
      if (Environment.OSVersion.Platform != PlatformID.Win32NT)
        return;
      ProcessStartInfo startInfo = new ProcessStartInfo();
      startInfo.UseShellExecute = false;
      startInfo.CreateNoWindow = true;
      startInfo.RedirectStandardOutput = true;
      if (Environment.OSVersion.Version.Major < 6)
      {
        startInfo.FileName = "httpcfg.exe";
        startInfo.Arguments = "delete ssl -i 0.0.0.0:" + port.ToString();
      }
      else
      {
        startInfo.FileName = "netsh";
        startInfo.Arguments = "http delete sslcert ipport=0.0.0.0:" + port.ToString();
      }
      using (Process process = Process.Start(startInfo))
      {
        string stdoutResult = string.Empty;
        using (StreamReader standardOutput = process.StandardOutput)
        {
          while (!standardOutput.EndOfStream)
          {
            string str = standardOutput.ReadLine();
            stdoutResult += str;
          }
          standardOutput.Close();
        }
        process.WaitForExit();
        if (process.ExitCode > 0)
          Logger.System().Info("Couldn't delete WebServer certificate. (" + startInfo.FileName + " '" + startInfo.Arguments + "' > exit code " + process.ExitCode.ToString() + ")");
        else
          Logger.System().Info("WebServer certificate deleted.");
      }
    }

    /// <summary>
    /// Static initializers run in the order they are written. RELATIVE_FILEPATH has to come before
    /// ABSOLUTE_FILEPATH, or Path.Combine would receive null and the type would fail to initialize.
    /// </summary>
    private static readonly string RELATIVE_FILEPATH = ApplicationInfo.Product.Name + "-ssl.cer";
    private static readonly string ABSOLUTE_FILEPATH = Path.Combine(quaravan.Core.App.Application.WebDirectory, SslCertificate.RELATIVE_FILEPATH);
  }

    /// <summary>
    /// Builds a self-signed RSA certificate with BouncyCastle and returns it as PKCS#12 bytes. Each
    /// Build call uses a new instance, so every certificate has its own key pair.
    /// </summary>
    internal class SslCertificateBuilder
    {
        private readonly DateTime activationDate;
        private readonly DateTime expirationDate;
        private readonly Org.BouncyCastle.Security.SecureRandom random;
        private readonly Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair subjectKeyPair;

        internal static byte[] Build(string subject, string password, string externalName = null)
        {
            return new SslCertificateBuilder().CreateCertificate(subject, password, externalName);
        }

        private SslCertificateBuilder()
        {
            // Validity starts at midnight UTC on the day before creation and lasts ten years. For
            // example, a certificate built on day D is valid from D-1 00:00 UTC until the same
            // point ten years later, so clients whose clocks run up to a day behind still accept
            // it.
            activationDate = DateTime.UtcNow.Date.AddDays(-1);
            expirationDate = activationDate.AddYears(10);
            // One cryptographic random source serves the 2048-bit key, the serial number, the
            // signature and the PFX encryption.
            random = new Org.BouncyCastle.Security.SecureRandom(new Org.BouncyCastle.Crypto.Prng.CryptoApiRandomGenerator());
            var keyGenerationParameters = new Org.BouncyCastle.Crypto.KeyGenerationParameters(random, 2048);
            var keyPairGenerator = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
            keyPairGenerator.Init(keyGenerationParameters);
            subjectKeyPair = keyPairGenerator.GenerateKeyPair();
        }

        private byte[] CreateCertificate(string commonName, string password, string externalName = null)
        {
            var certGenerator = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
            // A random serial number between 1 and Int64.MaxValue.
            Org.BouncyCastle.Math.BigInteger serialNumber = Org.BouncyCastle.Utilities.BigIntegers.CreateRandomInRange(Org.BouncyCastle.Math.BigInteger.One, Org.BouncyCastle.Math.BigInteger.ValueOf(Int64.MaxValue), random);
            certGenerator.SetSerialNumber(serialNumber);

            const string signatureAlgorithm = "SHA256WithRSA";
            certGenerator.SetSignatureAlgorithm(signatureAlgorithm);

            var subjectDN = new Org.BouncyCastle.Asn1.X509.X509Name($"CN={commonName}");
            // Issuer and subject are the same, and the certificate is signed below with its own
            // private key, which makes it self-signed.
            var issuerDN = subjectDN;
            certGenerator.SetIssuerDN(issuerDN);
            certGenerator.SetSubjectDN(subjectDN);

            // The common name is also used as an IP address entry, so it must be IPv4 or IPv6
            // text, or this constructor throws. The optional external name is added as a DNS name.
            var generalName = new Org.BouncyCastle.Asn1.X509.GeneralName(Org.BouncyCastle.Asn1.X509.GeneralName.IPAddress, commonName);
            var list = new System.Collections.Generic.List<Org.BouncyCastle.Asn1.Asn1Encodable> { generalName };
            if (!string.IsNullOrEmpty(externalName))
            {
                list.Add(new Org.BouncyCastle.Asn1.X509.GeneralName(Org.BouncyCastle.Asn1.X509.GeneralName.DnsName, externalName));
            }
            Org.BouncyCastle.Asn1.DerSequence subjectAlternativeNamesExtension = new Org.BouncyCastle.Asn1.DerSequence(list.ToArray());
            certGenerator.AddExtension(Org.BouncyCastle.Asn1.X509.X509Extensions.SubjectAlternativeName.Id, false, subjectAlternativeNamesExtension);
            certGenerator.SetNotBefore(activationDate);
            certGenerator.SetNotAfter(expirationDate);
            certGenerator.SetPublicKey(subjectKeyPair.Public);
            // Basic constraints set to false mark the certificate as an end entity that cannot act
            // as a CA.
            certGenerator.AddExtension(Org.BouncyCastle.Asn1.X509.X509Extensions.BasicConstraints.Id, false, new Org.BouncyCastle.Asn1.X509.BasicConstraints(false));
            var certificate = certGenerator.Generate(subjectKeyPair.Private, random);
            return ConvertToPfx(certificate, password);
        }
        /// <summary>
        /// Stores the certificate and its private key under one alias, the subject DN text, with
        /// the key chained to that certificate. The password must not be null. GenerateCertificate
        /// passes an empty string, which matches the empty password it later loads with.
        /// </summary>
        private byte[] ConvertToPfx(Org.BouncyCastle.X509.X509Certificate certificate, string password)
        {
            var store = new Org.BouncyCastle.Pkcs.Pkcs12Store();
            string friendlyName = certificate.SubjectDN.ToString();
            var certificateEntry = new Org.BouncyCastle.Pkcs.X509CertificateEntry(certificate);
            store.SetCertificateEntry(friendlyName, certificateEntry);
            store.SetKeyEntry(friendlyName, new Org.BouncyCastle.Pkcs.AsymmetricKeyEntry(subjectKeyPair.Private), new[] { certificateEntry });
            using (var stream = new System.IO.MemoryStream())
            {
                store.Save(stream, password.ToCharArray(), random);
                return stream.ToArray();
            }
        }
    }
}
