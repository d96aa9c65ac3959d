/*
 * Wraps an accepted connection in TLS as the server and exposes a text reader and writer over the
 * decrypted stream. The constructor blocks until the handshake finishes, and a failed handshake
 * throws out of the constructor.
 */
using quaravan.Core.App;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace quaravan.WebServer.Http
{
  internal class SslStreamHandler : StreamHandlerBase
  {
    private StreamReader streamReader;
    private StreamWriter streamWriter;
    private SslStream sslStream;

    public SslStreamHandler(NetworkStream networkStream)
      : base(networkStream)
    {
      // Passing false means that disposing sslStream also closes the network stream under it.
      sslStream = new SslStream((Stream) networkStream, false);
      // No client certificate is requested, and TLS 1.0 to 1.3 are accepted. The revocation flag
      // applies only to client certificates.
      sslStream.AuthenticateAsServer((X509Certificate) SslCertificate.GetCertificate(), false, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12 | SslProtocols.Tls13, true);
      // Five-second read and write timeouts, set after the handshake, so they do not cover the
      // handshake itself.
      sslStream.ReadTimeout = 5000;
      sslStream.WriteTimeout = 5000;
      streamReader = new StreamReader((Stream) sslStream, Config.EnvironmentDefaultEncoding);
      streamWriter = new StreamWriter((Stream) sslStream);
    }

    public override StreamReader StreamReader
    {
      get
      {
        return streamReader;
      }
    }

    public override StreamWriter StreamWriter
    {
      get
      {
        return streamWriter;
      }
    }

    /// <summary>
    /// Releases the reader, the writer and the TLS stream, then lets the base class dispose the
    /// network stream last.
    /// </summary>
    public override void Dispose()
    {
      if (streamReader != null)
        streamReader.Dispose();
      if (streamWriter != null)
        streamWriter.Dispose();
      if (sslStream != null)
        sslStream.Dispose();
      base.Dispose();
    }
  }
}
