/*
 * Parses one raw HTTP request from a StreamReader while the object is being constructed. It reads
 * the request line, then the header lines up to the first blank line, and then, for a recognised
 * content type, the body. ParseUrl removes any scheme and host, puts the query string into
 * Parameters, and decodes and lowercases the path. Body parameters are merged in afterwards and
 * replace query values that share a key. The reader stays on the object, positioned after whatever
 * was consumed, and any input that can't be parsed throws WebRequestException with a response
 * status.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;

namespace quaravan.WebServer.Web.Request
{
    internal class WebRequest
    {
        internal RestfulHttpMethod HttpMethod { get; private set; }
        internal string RemoteAddress { get; private set; }
        internal string Url { get; private set; }
        internal string Protocol { get; set; }
        internal WebRequestSource SourceType { get; private set; }
        internal WebRequestHeaders Headers { get; private set; }
        internal StreamReader StreamReader { get; private set; }
        internal WebRequestArguments Parameters { get; private set; }

        internal string GetParam(string key)
        {
            return Parameters.GetStringValue(key);
        }

        internal WebRequest(StreamReader streamReader, string deviceAddress, string remoteAddress, int localPort)
        {
            RemoteAddress = remoteAddress;
            // These defaults keep Parameters and Headers non-null even when the early return below
            // is taken; Url and Protocol stay null in that case.
            Parameters = new WebRequestArguments();
            Headers = new WebRequestHeaders.Builder().Build();
            StreamReader = streamReader;

            var url = string.Empty;
            try
            {
                // ReadLine returns null at end of stream, and an IOException here is swallowed, so
                // both cases leave url null or empty.
                url = streamReader.ReadLine();
            }
            catch (IOException)
            {
                // can happen when ewb app opend local URL. Then no request is send.

                // hint: when ewb app opens local web server request is lost
            }

            // If there is no request line, the object keeps only the defaults set above.
            if (string.IsNullOrEmpty(url)) return;

            var parts = url.Split(" ".ToCharArray());
            // A two-part line is read as a method-less request, e.g. "index.html HTTP/1.1" becomes
            // GET "/index.html" "HTTP/1.1".
            if (parts.Length == 2)
            {
                parts = new[] {"GET", "/" + parts[0], parts[1]};
            }

            // Any other part count is rejected, e.g. a path with a raw space that splits into four
            // parts.
            if (parts.Length != 3)
                throw new WebRequestException(ResponseStatus.BadRequest, "Can't handle this request.");

            HttpMethod = parts[0].TryParse(RestfulHttpMethod.Get);
            // ParseUrl replaces Parameters with the query arguments, so it has to run before body
            // parameters are added; otherwise the body values would be lost.
            Url = ParseUrl(parts[1]);
            Protocol = ParseProtocol(parts[2]);
            // Prefix checks inside ParseSourceType see the decoded, lowercased path.
            SourceType = ParseSourceType(localPort, Url);

            // Header parsing consumes lines up to the blank separator, which leaves the reader at
            // the start of the body.
            Headers = ParseHeaders(streamReader);
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                SmallBusiness.SetUidFromHost(Headers.Host);
            }
            if (Headers.ContentType != WebRequestHeaders.RequestContentType.None)
            {
                // Passing true lets a body value replace a query value with the same key.
                Parameters.Add(ParseParams(streamReader, deviceAddress, remoteAddress), true);
            }
        }

        private static string ParseProtocol(string value)
        {
            // Only the prefix is checked: "HTTP/1.1" passes and is returned unchanged, while
            // "FTP/1.0" throws.
            if (!value.StartsWith("HTTP/"))
                throw new WebRequestException(ResponseStatus.BadGateway, "Protocol " + value + " is not supported");
            return value;
        }

        private static WebRequestHeaders ParseHeaders(StreamReader streamReader)
        {
            var builder = new WebRequestHeaders.Builder();
            string line;
            string headerName;
            // The loop ends at a blank line or at end of stream, whichever comes first.
            while ((line = streamReader.ReadLine()) != null && line != string.Empty)
            {
                line = HttpUtility.UrlDecode(line, Encoding.UTF8);
                // The split is at the first colon, so the value may contain more colons: "Host:
                // a:8080" gives the name "Host" and the value "a:8080".
                var seperatorIndex = line.IndexOf(":");
                if (seperatorIndex != -1)
                {
                    headerName = line.Substring(0, seperatorIndex);
                    var headerValue = line.Substring(seperatorIndex + 1).Trim();
                    builder.Add(headerName, headerValue);
                }
                else
                {
                    throw new WebRequestException(ResponseStatus.BadRequest, "Invalid header line: " + line);
                }
            }
            return builder.Build();
        }

        /// <summary>
        /// The checks run in order: the two port matches, then the "/ewb" prefix, then the HpPanel
        /// port. A request on the HpPanel port for "/ewb/x" therefore counts as Ewb, and anything
        /// unmatched counts as Management.
        /// </summary>
        private static WebRequestSource ParseSourceType(int localPort, string url)
        {
            if (localPort == Core.App.Config.HttpPortUserPortal)
                return WebRequestSource.Userportal;
            if (localPort == Core.App.Config.Ewb2Port)
                return WebRequestSource.Ewb2;
            if (url.StartsWith("/ewb"))
                return WebRequestSource.Ewb;
            if (localPort == Core.App.Config.HpPanelPort)
                return WebRequestSource.HpPanel;
            if (url.StartsWith("/chrome"))
                return WebRequestSource.Chrome;
            return WebRequestSource.Management;
        }

        private WebRequestArguments ParseParams(StreamReader streamReader, string deviceAddress, string remoteAddress)
        {
            // A body is read only when Content-Length is positive, and Plain content always gives
            // empty arguments.
            var contentLength = Headers.ContentLength;
            if (contentLength > 0)
            {
                if (Headers.ContentType == WebRequestHeaders.RequestContentType.FormData)
                {
                    // Form data gets the reader and the headers, and reads the body itself.
                    return FormDataParser.Parse(streamReader, Headers, SourceType, deviceAddress, remoteAddress);
                }
                if (Headers.ContentType == WebRequestHeaders.RequestContentType.UrlEncoded)
                {
                    return ParseUrlEncodedParams(ReadBody(streamReader, contentLength));
                }

                if (Headers.ContentType == WebRequestHeaders.RequestContentType.Json)
                {
                    var result = new WebRequestArguments();
                    // The JSON body is stored as raw text under the key "json".
                    result.Add("json", ReadBody(streamReader, contentLength));
                    return result;
                }
            }

            return new WebRequestArguments();
        }

        /// <summary>
        /// Reads characters until contentLength bytes are consumed, in blocks of up to 4096, and
        /// stops early if the stream ends.
        /// </summary>
        private static string ReadBody(StreamReader streamReader, int contentLength)
        {
            var body = new StringBuilder();
            // The buffer is never larger than the body length or 4096 chars.
            var chunk = new char[Math.Min(contentLength, 4096)];
            var remaining = contentLength;
            while (remaining > 0)
            {
                var read = streamReader.Read(chunk, 0, Math.Min(chunk.Length, remaining));
                if (read <= 0)
                    break;
                body.Append(chunk, 0, read);
                // Content-Length counts bytes, so the decoded chars are re-encoded to count them:
                // a UTF-8 "é" uses one char but takes 2 off remaining.
                remaining -= streamReader.CurrentEncoding.GetByteCount(chunk, 0, read);
            }
            return body.ToString();
        }

        private string ParseUrl(string rawUrl)
        {
            //  e.g.: 203.0.113.15:80/assets/applicationCommon.css?guid=8a304b88-c67e-4422-8dcf-c27b5b3e225f

            if (rawUrl.StartsWith("http://"))
            {
                var indexOfSlash = -1;
                if ((indexOfSlash = rawUrl.IndexOf("/", 7)) > -1) // 7 = x in .../x
                    rawUrl = rawUrl.Substring(indexOfSlash);
            }

            if (rawUrl.StartsWith("https://"))
            {
                var indexOfSlash = -1;
                if ((indexOfSlash = rawUrl.IndexOf("/", 8)) > -1) // 8= x in .../x
                    rawUrl = rawUrl.Substring(indexOfSlash);
            }

            if (!rawUrl.StartsWith("/"))
            {
                throw new WebRequestException(ResponseStatus.BadGateway,
                    "The requested URL " + rawUrl + " was not found on this server.");
            }

            var urlDecoded = rawUrl;

            //  check for get params
            var indexOfQuestionMark = -1;
            if ((indexOfQuestionMark = urlDecoded.IndexOf("?")) > -1)
            {
                // Parameters is replaced rather than merged here, which is why this must come
                // before any body parameters are added.
                Parameters = ParseUrlEncodedParams(urlDecoded.Substring(indexOfQuestionMark + 1));
                urlDecoded = urlDecoded.Substring(0, indexOfQuestionMark);
            }
            // Decoding after the query split means an encoded "%3F" in the path stays in the path.
            urlDecoded = HttpUtility.UrlDecode(urlDecoded, Encoding.UTF8);

            // The path is lowercased for routing, while query values keep their case.
            return urlDecoded.ToLower();
        }

        private WebRequestArguments ParseUrlEncodedParams(string encodedArgs)
        {
            // Pairs without "=" are dropped. Keys and values are trimmed and then decoded, and a
            // repeated key is joined by Add, so "a=1&a=2&b" gives a = "1; 2".
            var commaSaperated = encodedArgs.Split("&".ToCharArray());

            var result = new WebRequestArguments();

            foreach (var param in commaSaperated)
            {
                var idx = -1;
                if ((idx = param.IndexOf("=")) > -1)
                {
                    var key = HttpUtility.UrlDecode(param.Substring(0, idx).Trim(), Encoding.UTF8);
                    var value = HttpUtility.UrlDecode(param.Substring(idx + 1).Trim(), Encoding.UTF8);
                    result.Add(key, value);
                }
            }

            return result;
        }
    }
}
