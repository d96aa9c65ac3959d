/*
 * Describes an HTTP response. ResponseStatus pairs a status code with its reason phrase, and
 * ResponseContentType names a MIME type; both provide named instances. WebResponse collects the
 * status, content type, message, protocol, keep-alive and gzip flags, plus ready-made Set-Cookie
 * header lines. Defaults are 200 OK, text/plain, an empty message and HTTP/1.0, with keep-alive
 * and gzip off.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace quaravan.WebServer.Web
{
    internal class ResponseStatus
    {
        /// <summary>
        /// These initial values are overwritten by the constructor, so each instance carries the
        /// pair passed to it.
        /// </summary>
        public readonly int Code = 200;
        public readonly string Text = "OK";

        /// <summary>
        /// The private constructor limits statuses to the named instances below.
        /// </summary>
        private ResponseStatus(int code, string text)
        {
            Code = code;
            Text = text;
        }

        public static ResponseStatus OK = new ResponseStatus(200, "OK");
        public static ResponseStatus Created = new ResponseStatus(201, "Created");
        public static ResponseStatus Accepted = new ResponseStatus(202, "Accepted");
        public static ResponseStatus NoContent = new ResponseStatus(204, "No Content");
        public static ResponseStatus MultipleChoices = new ResponseStatus(300, "Multiple Choices");
        public static ResponseStatus MovedPermanently = new ResponseStatus(301, "Moved Permanently");
        public static ResponseStatus MovedTemporarily = new ResponseStatus(302, "Moved Temporarily");
        public static ResponseStatus SeeOther = new ResponseStatus(303, "See Other");
        public static ResponseStatus NotModified = new ResponseStatus(304, "Not Modified");
        public static ResponseStatus BadRequest = new ResponseStatus(400, "Bad Request");
        public static ResponseStatus Unauthorized = new ResponseStatus(401, "Unauthorized");
        public static ResponseStatus Forbidden = new ResponseStatus(403, "Forbidden");
        public static ResponseStatus NotFound = new ResponseStatus(404, "Not Found");
        public static ResponseStatus InternalServerError = new ResponseStatus(500, "Internal Server Error");
        public static ResponseStatus NotImplemented = new ResponseStatus(501, "Not Implemented");
        public static ResponseStatus BadGateway = new ResponseStatus(502, "Bad Gateway");
        public static ResponseStatus ServiceUnavailable = new ResponseStatus(503, "Service Unavailable");

    } // ResponseStatus


    internal class ResponseContentType
    {
        public readonly string Value = string.Empty;

        /// <summary>
        /// Unlike ResponseStatus, this constructor is public, so content types other than the
        /// listed ones can be created.
        /// </summary>
        public ResponseContentType(string value)
        {
            Value = value;
        }

        public static ResponseContentType Plain = new ResponseContentType("text/plain");
        public static ResponseContentType Html = new ResponseContentType("text/html");
        public static ResponseContentType Xml = new ResponseContentType("text/xml");
        public static ResponseContentType Json = new ResponseContentType("application/json");
        public static ResponseContentType Javascript = new ResponseContentType("text/javascript; charset=UTF-8");
        public static ResponseContentType Css = new ResponseContentType("text/css; charset=UTF-8");
        public static ResponseContentType Png = new ResponseContentType("image/png");
        public static ResponseContentType Icon = new ResponseContentType("image/x-icon");
        public static ResponseContentType Gif = new ResponseContentType("image/gif");
        public static ResponseContentType Jpeg = new ResponseContentType("image/jpeg");
        /// <summary>
        /// Report, QR code and token files share the same generic type string and differ only as
        /// instances.
        /// </summary>
        public static ResponseContentType ReportFile = new ResponseContentType("application/x");
        public static ResponseContentType QrCodesFile = new ResponseContentType("application/x");
        public static ResponseContentType TokenFile = new ResponseContentType("application/x");
        public static ResponseContentType Pdf = new ResponseContentType("application/pdf");
        public static ResponseContentType Svg = new ResponseContentType("image/svg+xml");
        public static ResponseContentType Zip = new ResponseContentType("application/zip");
        public static ResponseContentType Executable = new ResponseContentType("application/x-msdownload");

    } // ResponseContentType


    internal class WebResponse
    {
        private ResponseContentType contentType = ResponseContentType.Plain;
        private ResponseStatus status = ResponseStatus.OK;
        private string message = string.Empty;
        private bool keepAlive = false;
        private bool gzipEncoding = false;
        private List<string> setCookiesCommands = new List<string>();
        private const int COOKIE_MAX_AGE_SECONDS = 31536000; // 60 * 60 * 24 * 365 -> a day comprises of 24 hours, each containing 60 minutes, each minute contains 60 seconds 


        internal WebResponse()
        {
            Protocol = "HTTP/1.0";
        }


        /// <summary>
        /// Error responses are sent as HTML with the given status and carry the error text as their
        /// message.
        /// </summary>
        public static WebResponse CreateErrorResponse(ResponseStatus status, string errorMessage)
        {
            return new WebResponse()
            {
                Status = status,
                Message = errorMessage,
                ContentType = ResponseContentType.Html
            };
        }


        public ResponseContentType ContentType
        {
            get { return contentType; }
            set { contentType = value; }
        }


        public ResponseStatus Status
        {
            get { return status; }
            set { status = value; }
        }


        public string Message
        {
            get { return message; }
            set { message = value; }
        }


        public string Protocol { get; set; }


        public bool KeepAlive
        {
            get { return keepAlive; }
            set { keepAlive = value; }
        }


        public bool GzipEncoded
        {
            get { return gzipEncoding; }
            set { gzipEncoding = value; }
        }


        /// <summary>
        /// The list itself is returned rather than a copy, so callers read, and can add to, the
        /// same lines that SetCookie and RemoveCookie append.
        /// </summary>
        public List<string> SetCookieCommands
        {
            get { return setCookiesCommands; }
        }
        

        internal void SetCookie(string key, string value, bool httpOnly = true)
        {
            // Each call appends one full header line. SetCookie("k", "v") gives "Set-Cookie: k=v;
            // Path=/; Max-Age=31536000;HttpOnly;", and with httpOnly false the HttpOnly attribute
            // is left out. Calling it twice for one key appends two lines.
            string cookieCommand = string.Format("Set-Cookie: {0}={1}; Path=/; Max-Age={2};" + (httpOnly ? "HttpOnly;" : ""), key, value, COOKIE_MAX_AGE_SECONDS);
            setCookiesCommands.Add(cookieCommand);
        }

        internal void RemoveCookie(string key)
        {
            // The cookie is cleared by setting its value to the text null with an expiry at the
            // Unix epoch, which is in the past, so clients drop it; Path=/ matches the path
            // SetCookie uses.
            string cookieCommand = string.Format("Set-Cookie: {0}=null; Path=/; expires=Thu, 01 Jan 1970 00:00:00 GMT;", key);
            setCookiesCommands.Add(cookieCommand);
        }

    } // WebResponse

}
