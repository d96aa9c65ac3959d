/*
 * Plain, unencrypted counterpart of SslStreamHandler. It puts a reader and a writer directly on
 * the network stream and disposes them together with it.
 */
using quaravan.Core.App;
using System.IO;
using System.Net.Sockets;

namespace quaravan.WebServer.Http
{
  internal class StreamHandler : StreamHandlerBase
  {
    private StreamReader streamReader;
    private StreamWriter streamWriter;

    public StreamHandler(NetworkStream networkStream)
      : base(networkStream)
    {
      streamReader = new StreamReader((Stream) networkStream, Config.EnvironmentDefaultEncoding);
      // The reader decodes with the configured environment encoding. The writer uses the
      // StreamWriter default, UTF-8 without a byte order mark, so input and output encodings can
      // differ.
      streamWriter = new StreamWriter((Stream) networkStream);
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

    public override void Dispose()
    {
      if (streamReader != null)
        streamReader.Dispose();
      if (streamWriter != null)
        streamWriter.Dispose();
      base.Dispose();
    }
  }
}
