/*
 * Common base for connection handlers. It owns the network stream and disposes it, while Open
 * picks the plain or TLS variant.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace quaravan.WebServer.Http
{
  internal abstract class StreamHandlerBase : IDisposable
  {
    public NetworkStream networkStream;

    public abstract StreamReader StreamReader { get; }

    public abstract StreamWriter StreamWriter { get; }

    public StreamHandlerBase(NetworkStream networkStream)
    {
      this.networkStream = networkStream;
    }

    public virtual void Dispose()
    {
      networkStream.Dispose();
    }

    /// <summary>
    /// With useSSL set, the TLS handshake runs inside this call and may throw.
    /// </summary>
    internal static StreamHandlerBase Open(NetworkStream networkStream, bool useSSL)
    {
      if (!useSSL)
        return (StreamHandlerBase) new StreamHandler(networkStream);
      return (StreamHandlerBase) new SslStreamHandler(networkStream);
    }
  }
}
