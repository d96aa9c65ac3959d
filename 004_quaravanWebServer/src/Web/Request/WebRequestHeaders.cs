/*
 * Holds the parsed request headers, built through the nested Builder. The private constructor
 * gives every standard header a neutral default. Builder.Add matches each header name without
 * regard to case and stores it in one property, converting some values on the way. Build returns
 * that same instance. Unknown headers are ignored, a repeated header overwrites the earlier value,
 * and the vendor headers stay null unless they were sent, because the constructor leaves them
 * unset.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using quaravan.ToolBox.Misc;

namespace quaravan.WebServer.Web.Request
{
    internal class WebRequestHeaders
    {
        /// <summary>
        /// None stands for an absent or unrecognised type, and the request body is parsed only when
        /// the type is not None.
        /// </summary>
        internal enum RequestContentType
        {
            None,
            UrlEncoded,
            FormData,
            Plain,
            Json
        }

        /// <summary>
        /// These defaults let callers compare values without null checks; IfModifiedSince at
        /// MinValue means the client sent no date.
        /// </summary>
        private WebRequestHeaders()
        {
            Accept = string.Empty;
            AcceptEncoding = string.Empty;
            AcceptLanguage = string.Empty;
            CacheControl = string.Empty;
            Connection = string.Empty;
            ContentLength = 0;
            ContentType = RequestContentType.None;
            Cookie = new Dictionary<string, string>();
            FormDataBoundary = string.Empty;
            IfModifiedSince = DateTime.MinValue;
            IfNoneMatch = string.Empty;
            Host = string.Empty;
            Origin = string.Empty;
            Pragma = string.Empty;
            Referer = string.Empty;
            UserAgent = string.Empty;
            XRequestedWith = string.Empty;
        }

        public string Accept { get; private set; }
        public string AcceptEncoding { get; private set; }
        public string AcceptLanguage { get; private set; }
        public string CacheControl { get; private set; }
        public string Connection { get; private set; }
        /// <summary>
        /// This is 0 when no Content-Length header was sent.
        /// </summary>
        public int ContentLength { get; private set; }
        public RequestContentType ContentType { get; private set; }
        public Dictionary<string, string> Cookie { get; private set; }
        /// <summary>
        /// It includes the "--" prefix and is empty unless the content type is FormData.
        /// </summary>
        public string FormDataBoundary { get; private set; }
        public DateTime IfModifiedSince { get; private set; }
        public string IfNoneMatch { get; private set; }
        public string Host { get; private set; }
        public string Origin { get; private set; }
        public string Pragma { get; private set; }
        public string Referer { get; private set; }
        public string UserAgent { get; private set; }
        public string XRequestedWith { get; private set; }

        /// <summary>
        /// These stay null unless the client sent the matching header.
        /// </summary>
        public string OXPdUIContextId { get; private set; }
        public string OXPdAuthenticationContextId { get; private set; }
        public string XEwbModelName { get; private set; }
        public string XEwbDisplaySize { get; private set; }
        public string XEwbUserName { get; private set; }
        public string XEwbEncodedUserName { get; private set; }
        public string XEwbUserDomain { get; private set; }
        public string XEwbEncodedUserDomain { get; private set; }
        public string XEwbDeptCode { get; private set; }
        public string XEwbProjectCode { get; private set; }
        public string XEwbMFPSerialNumber { get; private set; }

        internal class Builder
        {
            /// <summary>
            /// Build returns this object itself, so any Add after Build still changes the headers
            /// already handed out.
            /// </summary>
            private WebRequestHeaders headers;

            public Builder()
            {
                headers = new WebRequestHeaders();
            }

            public void Add(string name, string value)
            {
                switch (name.ToLowerInvariant())
                {
                    case("accept"):
                        headers.Accept = value.ToLowerInvariant();
                        return;
                    case ("accept-encoding"):
                        headers.AcceptEncoding = value.ToLowerInvariant();
                        return;
                    case ("accept-language"):
                        headers.AcceptLanguage = value.ToLowerInvariant();
                        return;
                    case ("connection"):
                        headers.Connection = value.ToLowerInvariant();
                        return;
                    case ("cache-control"):
                        headers.CacheControl = value.ToLowerInvariant();
                        return;
                    case ("content-length"):
                        // Convert.ToInt32 throws FormatException for non-numeric text and
                        // OverflowException for values outside the int range.
                        headers.ContentLength = Convert.ToInt32(value);
                        return;
                    case ("content-type"):
                        headers.ContentType = ParseContentType(value);
                        // A later non-multipart Content-Type resets the boundary to empty.
                        headers.FormDataBoundary = headers.ContentType == RequestContentType.FormData ? ParseFormDataBoundary(value) : string.Empty;
                        return;
                    case ("cookie"):
                        headers.Cookie = ParseCookies(value);
                        return;
                    case ("if-modified-since"):
                        // A date that can't be parsed becomes MinValue, the same as having no
                        // header.
                        headers.IfModifiedSince = ParseHttpDate(value);
                        return;
                    case ("if-none-match"):
                        headers.IfNoneMatch = value;
                        return;
                    case ("host"):
                        headers.Host = value.ToLowerInvariant();
                        return;
                    case ("origin"):
                        headers.Origin = value;
                        return;
                    case ("pragma"):
                        headers.Pragma = value.ToLowerInvariant();
                        return;
                    case ("referer"):
                        headers.Referer = value;
                        return;
                    case ("user-agent"):
                        headers.UserAgent = value;
                        return;
                    case ("x-requested-with"):
                        headers.XRequestedWith = value;
                        return;

                    case ("oxpd.uicontextid"):
                        headers.OXPdUIContextId = value;
                        return;
                    case ("oxpd.authenticationcontextid"):
                        headers.OXPdAuthenticationContextId = value;
                        return;
                    case ("x-ewb-modelname"):
                        headers.XEwbModelName = value;
                        return;
                    case ("x-ewb-displaysize"):
                        headers.XEwbDisplaySize = value;
                        return;
                    case ("x-ewb-username"):
                        headers.XEwbUserName = value;
                        return;
                    case ("x-ewb-encodedusername"):
                        headers.XEwbEncodedUserName = value;
                        return;
                    case ("x-ewb-userdomain"):
                        headers.XEwbUserDomain = value;
                        return;
                    case ("x-ewb-encodeduserdomain"):
                        headers.XEwbEncodedUserDomain = value;
                        return;
                    case ("x-ewb-deptcode"):
                        headers.XEwbDeptCode = value;
                        return;
                    case ("x-ewb-projectcode"):
                        headers.XEwbProjectCode = value;
                        return;
                    case ("x-ewb-mfpserialnumber"):
                        headers.XEwbMFPSerialNumber = value;
                        return;
                }
            }

            private RequestContentType ParseContentType(string mimeTypeText)
            {
                // Parameters after ";" are dropped, so "application/json; charset=utf-8" counts as
                // Json. Matching is case-sensitive. Both "text/plain" and the bare token "plain"
                // give Plain.
                var separatorIndex = mimeTypeText.IndexOf(';');
                if (separatorIndex > -1)
                    mimeTypeText = mimeTypeText.Substring(0, separatorIndex);
                mimeTypeText = mimeTypeText.Trim();

                if (mimeTypeText.Equals("application/x-www-form-urlencoded"))
                    return RequestContentType.UrlEncoded;
                if (mimeTypeText.Equals("multipart/form-data"))
                    return RequestContentType.FormData;
                if (mimeTypeText.Equals("text/plain") || mimeTypeText.Equals("plain"))
                    return RequestContentType.Plain;
                if (mimeTypeText.Equals("application/json"))
                    return RequestContentType.Json;

                // Any other type, e.g. "text/html", gives None, so no body is read.
                return RequestContentType.None;
            }

            private string ParseFormDataBoundary(string mimeTypeText)
            {
                // Takes the value after "boundary=" and prefixes "--", as used between parts.
                // Example: "multipart/form-data; boundary=abc" gives "--abc". Surrounding quotes
                // and later parameters are dropped.
                var separatorIndex = mimeTypeText.IndexOf("boundary=");
                if (separatorIndex > -1)
                {
                    var boundary = mimeTypeText.Substring(separatorIndex + "boundary=".Length);
                    var endIndex = boundary.IndexOf(';');
                    if (endIndex > -1)
                        boundary = boundary.Substring(0, endIndex);
                    return "--" + boundary.Trim().Trim('"');
                }
                // Without "boundary=" the result is empty.
                return string.Empty;
            }

            private static DateTime ParseHttpDate(string value)
            {
                var culture = CultureInfo.InvariantCulture;
                // The invariant RFC1123 pattern accepts "Wed, 08 Jan 2003 23:11:55 GMT"; other
                // date forms fail and give MinValue.
                var rfc1123Pattern = culture.DateTimeFormat.RFC1123Pattern;

                try
                {
                    return DateTime.ParseExact(value, rfc1123Pattern, culture);
                }
                catch
                {
                    return DateTime.MinValue;
                }
            }

            private Dictionary<string, string> ParseCookies(string raw)
            {
                Map<string, string> result = new Map<string, string>();
                if (string.IsNullOrEmpty(raw))
                    return result;

                // Each item is split at its first "=" only: "a=1; b=x=y; c" gives a = "1" and b =
                // "x=y", and c is dropped because it has no "=".
                foreach (var tmp in raw.Split(";".ToCharArray()))
                {
                    var keyValue = tmp.Split("=".ToCharArray(), 2);
                    if (keyValue.Length == 2)
                        result.Put(keyValue[0].Trim(), keyValue[1].Trim());
                }

                return result;
            }

            /// <summary>
            /// This is the same instance the builder filled, not a copy.
            /// </summary>
            internal WebRequestHeaders Build()
            {
                return headers;
            }
        }
    }
}
