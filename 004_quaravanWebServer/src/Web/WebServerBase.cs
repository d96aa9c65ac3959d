using quaravan.Core.App;
using quaravan.ToolBox.Cloud;
using quaravan.WebServer.Html;
using quaravan.WebServer.Http;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Request;
using quaravan.WebServer.Web.Session;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using WebRequest = quaravan.WebServer.Web.Request.WebRequest;

namespace quaravan.WebServer.Web
{
    /// <summary>
    /// The HTTP(S) listener every web server of this part runs on. A request goes, by its path, to
    /// the server's special paths, its Ajax router, the scan upload, its HTML router, or else to a
    /// file of the web directory of its source. One request is answered per connection.
    /// </summary>
    internal abstract class WebServerBase
    {
        public abstract string Name { get; }
        public abstract int Port { get; }
        public abstract bool UseSSL { get; }
        public abstract string HtmlPath { get; }
        public abstract string AjaxPath { get; }
        public abstract string ScanUploadPath { get; }
        public virtual List<string> SpecialPaths => new List<string>();

        public abstract bool HasStartPermission();
        public abstract AjaxRouterBase CreateAjaxRouter();
        public abstract HtmlRouterBase CreateHtmlRouter(WebRequest request);

        public virtual void SpecialPathsResponse(WebRequest request, ref WebResponse response)
        {
        }

        private const int READ_TIMEOUT_MS = 30000;
        private static int sessionsStarted = 0;
        private readonly object startLock = new object();
        private TcpListener listener;

        public void Start()
        {
            lock (startLock)
            {
                if (listener != null || !HasStartPermission())
                    return;

                // The session expiry thread serves all servers and starts with the first one.
                if (Interlocked.Exchange(ref sessionsStarted, 1) == 0)
                    WebSessions.InitWebSessions();

                TcpListener newListener = new TcpListener(IPAddress.Any, Port);
                newListener.Start();
                listener = newListener;
                new Thread(() => AcceptLoop(newListener)) { Name = SmallBusiness.GetNameForThread(), IsBackground = true }.Start();
                Logger.System().Info(Name + " started on port " + Port + (UseSSL ? " (https)" : " (http)"));
            }
        }

        public void Stop()
        {
            lock (startLock)
            {
                if (listener == null)
                    return;
                listener.Stop();
                listener = null;
                Logger.System().Info(Name + " stopped");
            }
        }

        private void AcceptLoop(TcpListener acceptListener)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = acceptListener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    // Stop() closed the listener.
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => HandleClient(client));
            }
        }

        private void HandleClient(TcpClient client)
        {
            try
            {
                using (client)
                {
                    client.ReceiveTimeout = READ_TIMEOUT_MS;
                    client.SendTimeout = READ_TIMEOUT_MS;
                    IPEndPoint remote = (IPEndPoint)client.Client.RemoteEndPoint;
                    string remoteAddress = (remote.Address.IsIPv4MappedToIPv6 ? remote.Address.MapToIPv4() : remote.Address).ToString();
                    int localPort = ((IPEndPoint)client.Client.LocalEndPoint).Port;

                    using (StreamHandlerBase handler = StreamHandlerBase.Open(client.GetStream(), UseSSL))
                    {
                        HandleRequest(handler, remoteAddress, localPort);
                    }
                }
            }
            catch (Exception ex)
            {
                // A client that left or failed the TLS handshake.
                if (Config.WebServerExtraLogging)
                    Logger.General().Error(ex);
            }
        }

        private void HandleRequest(StreamHandlerBase handler, string remoteAddress, int localPort)
        {
            WebRequest request = null;
            WebResponse response = new WebResponse { GzipEncoded = true };
            byte[] fileBody = null;
            List<string> headers = new List<string>();
            try
            {
                request = new WebRequest(handler.StreamReader, remoteAddress, remoteAddress, localPort);
                if (request.Url == null)
                    return;
                fileBody = Dispatch(request, ref response, headers);
            }
            catch (WebRequestException ex)
            {
                response = WebResponse.CreateErrorResponse(ex.ErrorStatus, ex.ErrorDescription);
            }
            catch (Exception ex)
            {
                Logger.General().Error(ex);
                response = WebResponse.CreateErrorResponse(Config.WebServerResponseWithError5xx ? ResponseStatus.InternalServerError : ResponseStatus.OK, ex.Message);
            }

            if (Config.WebServerExtraLogging)
                Logger.General().Info("[" + Name + "] " + remoteAddress + " " + request?.HttpMethod + " " + request?.Url + " -> " + response.Status.Code);

            WriteResponse(handler, request, response, fileBody, headers);
        }

        /// <summary>
        /// Fills the response; returns the bytes of a file to send instead of the message, if any,
        /// with its header lines added to headers.
        /// </summary>
        private byte[] Dispatch(WebRequest request, ref WebResponse response, List<string> headers)
        {
            string url = request.Url;
            if (SpecialPaths.Contains(url))
            {
                SpecialPathsResponse(request, ref response);
                return null;
            }
            if (url == AjaxPath)
            {
                CreateAjaxRouter().GetResponse(request, ref response);
                return null;
            }
            if (url == ScanUploadPath)
            {
                // FormDataParser has handed the uploaded files on while the request was read.
                return null;
            }
            if (url == HtmlPath || url == "/index.html")
            {
                response.ContentType = ResponseContentType.Html;
                CreateHtmlRouter(request).GetResponse(request, ref response);
                return null;
            }
            return GetFile(request, ref response, headers);
        }

        private static string GetRootDirectory(WebRequest request, ref string url)
        {
            if (url.StartsWith("/ewb/"))
            {
                url = url.Substring("/ewb".Length);
                return Application.EwbDirectory;
            }
            if (url.StartsWith("/download/"))
            {
                url = url.Substring("/download".Length);
                return Application.DownloadDirectory;
            }
            switch (request.SourceType)
            {
                case WebRequestSource.Userportal:
                    return Application.UserPortalDirectory;
                case WebRequestSource.HpPanel:
                    return Application.HpPanelDirectory;
                case WebRequestSource.Ewb2:
                    return Application.Ewb2Directory;
                default:
                    return Application.WebDirectory;
            }
        }

        private static string Native(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        private byte[] GetFile(WebRequest request, ref WebResponse response, List<string> headers)
        {
            string url = request.Url;
            string root = Path.GetFullPath(Native(GetRootDirectory(request, ref url))).TrimEnd(Path.DirectorySeparatorChar);
            string path = MatchCase(root, Path.GetFullPath(Path.Combine(root, Native(url.TrimStart('/')))));
            FileInfo file = new FileInfo(path);
            if (!path.StartsWith(root + Path.DirectorySeparatorChar) || !file.Exists)
            {
                throw new WebRequestException(ResponseStatus.NotFound, "The requested URL " + request.Url + " was not found on this server.");
            }

            WebRequestCacheHandler cache = new WebRequestCacheHandler(request, file);
            response.Status = cache.ResponseState;
            response.ContentType = GetContentType(file.Extension.ToLowerInvariant());
            response.GzipEncoded = false;
            headers.Add("ETag: " + cache.ResponseEtag);
            headers.Add("Last-Modified: " + cache.ResponseModifiedValue.ToString("r"));
            return cache.IsClientUpTodate ? new byte[0] : File.ReadAllBytes(path);
        }

        /// <summary>
        /// WebRequest lowercases the path (the file system it was written for ignores case): below the
        /// root, each missing part is looked up ignoring case, so /tmp/reports/report_..._A1.csv is found.
        /// </summary>
        private static string MatchCase(string root, string path)
        {
            if (File.Exists(path) || !path.StartsWith(root + Path.DirectorySeparatorChar))
                return path;
            string found = root;
            foreach (string part in path.Substring(root.Length + 1).Split(Path.DirectorySeparatorChar))
            {
                string next = Path.Combine(found, part);
                if (!File.Exists(next) && !Directory.Exists(next))
                    next = Directory.Exists(found) ? Directory.EnumerateFileSystemEntries(found).FirstOrDefault(e => string.Equals(Path.GetFileName(e), part, StringComparison.OrdinalIgnoreCase)) : null;
                if (next == null)
                    return path;
                found = next;
            }
            return found;
        }

        private static ResponseContentType GetContentType(string extension)
        {
            switch (extension)
            {
                case ".html":
                case ".htm": return ResponseContentType.Html;
                case ".js": return ResponseContentType.Javascript;
                case ".css": return ResponseContentType.Css;
                case ".json": return ResponseContentType.Json;
                case ".xml": return ResponseContentType.Xml;
                case ".txt":
                case ".log": return ResponseContentType.Plain;
                case ".png": return ResponseContentType.Png;
                case ".gif": return ResponseContentType.Gif;
                case ".jpg":
                case ".jpeg": return ResponseContentType.Jpeg;
                case ".ico": return ResponseContentType.Icon;
                case ".svg": return ResponseContentType.Svg;
                case ".pdf": return ResponseContentType.Pdf;
                case ".zip": return ResponseContentType.Zip;
                case ".exe":
                case ".msi": return ResponseContentType.Executable;
                case ".token": return ResponseContentType.TokenFile;
                default: return ResponseContentType.ReportFile;
            }
        }

        private static void WriteResponse(StreamHandlerBase handler, WebRequest request, WebResponse response, byte[] fileBody, List<string> headers)
        {
            byte[] body = fileBody ?? Encoding.UTF8.GetBytes(response.Message ?? string.Empty);
            bool gzip = fileBody == null && response.GzipEncoded && request != null && request.Headers.AcceptEncoding.Contains("gzip");
            if (gzip)
            {
                using (MemoryStream compressed = new MemoryStream())
                {
                    using (GZipStream zip = new GZipStream(compressed, CompressionMode.Compress))
                        zip.Write(body, 0, body.Length);
                    body = compressed.ToArray();
                }
            }
            if (response.Status == ResponseStatus.NotModified)
                body = new byte[0];

            StringBuilder head = new StringBuilder();
            head.Append((response.Protocol ?? "HTTP/1.0") + " " + response.Status.Code + " " + response.Status.Text + "\r\n");
            head.Append("Content-Type: " + response.ContentType.Value + "\r\n");
            head.Append("Content-Length: " + body.Length + "\r\n");
            if (gzip)
                head.Append("Content-Encoding: gzip\r\n");
            if (!string.IsNullOrEmpty(Config.WebServerAccessControlAllowOrigin))
            {
                head.Append("Access-Control-Allow-Origin: " + Config.WebServerAccessControlAllowOrigin + "\r\n");
                if (request != null && request.HttpMethod == RestfulHttpMethod.Options)
                    head.Append("Access-Control-Allow-Methods: GET, POST, OPTIONS\r\nAccess-Control-Allow-Headers: *\r\n");
            }
            if (Config.WebServerAccessControlPrivateNetwork)
                head.Append("Access-Control-Allow-Private-Network: true\r\n");
            foreach (string line in headers)
                head.Append(line + "\r\n");
            foreach (string line in response.SetCookieCommands)
                head.Append(line + "\r\n");
            head.Append("Connection: close\r\n\r\n");

            Stream stream = handler.StreamWriter.BaseStream;
            byte[] headBytes = Encoding.UTF8.GetBytes(head.ToString());
            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(body, 0, body.Length);
            stream.Flush();
        }
    }
}
