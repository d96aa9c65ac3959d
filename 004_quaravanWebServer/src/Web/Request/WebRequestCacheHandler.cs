using System;
using System.IO;
using System.Linq;
using quaravan.Core.Misc;

namespace quaravan.WebServer.Web.Request
{
    /// <summary>
    /// Decides whether the browser's cached copy is still current. It compares If-None-Match and
    /// If-Modified-Since with the file's date and an ETag built from it, and picks the ETag and
    /// date to send back.
    /// </summary>
    internal class WebRequestCacheHandler
    {
        // from http://wiki.selfhtml.org/wiki/HTTP/Header/Last-Modified

        //  General methods to cache web requests

        //  1) for all files the server uses the header tag ETag and Last-Modified 
        //     and sends them back with RESPONSE 200 - OK
        //     ETag=“ebe1d9176805e34fb7de0fdc8f79128d“
        //        ETag  is a hash value from the server which should be stored by the browser
        //        Last-Modified:Wed, 08 Jan 2003 23:11:55 GMT
        //
        //  2) If the browser gets the next request for the same page, it appends its last saved hash values to the request header:
        //
        //               If-None-Match: ebe1d9176805e34fb7de0fdc8f79128d
        //               If-Modified-Since: Wed, 08 Jan 2003 23:11:55 GMT
        //               ETag and Last-Modified, 
        //
        //  3) Checks if web page has been changed using Etag or ("if-modified-since) and 
        //     sends RESPONSE 304 (Not Modified) header

        private string clientEtag;
        private DateTime clientModifiedValue;

        private string serverEtag;
        private DateTime serverModifiedValue;

        public bool IsClientUpTodate { get; private set; }
        public ResponseStatus ResponseState { get; private set; }
        public string ResponseEtag { get; private set; }
        public DateTime ResponseModifiedValue { get; private set; }

        public WebRequestCacheHandler(WebRequest request, FileInfo file)
        {
            // Holds DateTime.MinValue when the header is missing or not in RFC1123 form, so the
            // date check then fails for any later server date.
            clientModifiedValue = request.Headers.IfModifiedSince;
            clientEtag = request.Headers.IfNoneMatch;

            DateTime lastModification = GetLatestModificationDate(request.SourceType, file);
            // Trimmed to whole seconds because the client's RFC1123 date has no fractions.
            // Otherwise a file written at 23:11:55.740 would always look newer than the echoed
            // 23:11:55.
            serverModifiedValue = CreateModifiedValue(lastModification);
            // Built from the trimmed date, so it stays identical across requests for an unchanged
            // file.
            serverEtag = CreateEtag(serverModifiedValue);

            // Files ending in ".token" are never reported as up to date and always get 200 OK.
            IsClientUpTodate = IsClientVersionUpToDate() && IsFileCacheable(file);
            ResponseState = IsClientUpTodate ? ResponseStatus.NotModified : ResponseStatus.OK;

            //  if client version is up to date..
            if (IsClientUpTodate)
            {
                //  ..send with the client´s values
                ResponseEtag = !string.IsNullOrEmpty(clientEtag) ? clientEtag : serverEtag;
                // MinValue means the client sent no usable date, so the server's date is sent
                // instead.
                ResponseModifiedValue = clientModifiedValue > DateTime.MinValue
                    ? clientModifiedValue
                    : serverModifiedValue;
            }
            else
            {
                //  ..else send with the server´s values
                ResponseEtag = serverEtag;
                ResponseModifiedValue = serverModifiedValue;
            }
        }

        private static DateTime GetLatestModificationDate(WebRequestSource sourceType, FileInfo file)
        {
            // The extension compare is case-sensitive, so ".CSS" uses only the file's own date.
            // For ".css" the date also moves when an image changes, so the stylesheet's ETag
            // changes with it.
            if (file.Extension != ".css")
                return file.LastWriteTimeUtc;
            //  if the css file, include images subfolder
            var latestModification = GetLastestImageModificationDate(sourceType);
            if (file.LastWriteTimeUtc > latestModification)
                latestModification = file.LastWriteTimeUtc;
            return latestModification;
        }

        /// <summary>
        /// Scans the whole images tree on every call and returns DateTime.MinValue when the folder
        /// does not exist. Every source other than Ewb and Userportal uses the WebDirectory images.
        /// </summary>
        private static DateTime GetLastestImageModificationDate(WebRequestSource sourceType)
        {
            var lastChange = DateTime.MinValue;
            string imageFolder = null;
            switch (sourceType)
            {
                case WebRequestSource.Ewb:
                    imageFolder = Path.Combine(Core.App.Application.EwbDirectory, "images\\");
                    break;
                case WebRequestSource.Userportal:
                    imageFolder = Path.Combine(Core.App.Application.UserPortalDirectory, "images\\");
                    break;
                default:
                    imageFolder = Path.Combine(Core.App.Application.WebDirectory, "images\\");
                    break;
            }
            
            if (Directory.Exists(imageFolder))
            {
                var imageDir = new DirectoryInfo(imageFolder);
                var images = imageDir.GetFiles("*.*", SearchOption.AllDirectories);
                // Changes to images in the QR subfolder do not move the stylesheet's date for Ewb.
                if (sourceType == WebRequestSource.Ewb) // exclude the qr code images in ewb
                {
                    // DirectoryName has no trailing separator, so a backslash is appended before
                    // the suffix compare.
                    images = images.Where(img => !(img.DirectoryName + "\\").EndsWith(Core.App.Application.QrSubDirectory)).ToArray();
                }
                foreach (var img in images)
                    if (img.LastWriteTimeUtc > lastChange)
                        lastChange = img.LastWriteTimeUtc;                
            }
            return lastChange;
        }

        private static string CreateEtag(DateTime fileLastWriteTimeUtc)
        {
            // The package version is part of the hash, so a new version changes every ETag even
            // for unchanged files. DateTime.ToString() follows the server's current culture. The
            // quotes are part of the value that If-None-Match must echo.
            return "\"" +Tools.ConvertToMD5(Core.App.Application.PackageVersion + fileLastWriteTimeUtc.ToString()).Replace("-", "") + "\"";
        }

        /// <summary>
        /// Keeps Kind, so a UTC value stays UTC. Example: 23:11:55.740 becomes 23:11:55.
        /// </summary>
        private static DateTime CreateModifiedValue(DateTime lastWriteTimeUtc)
        {
            var result = lastWriteTimeUtc;

            //  remove Milliseconds (1/10 Sekunde -> ein Wert der bei Integer-Timestamps unter den Tisch fällt)
            result = new DateTime(result.Year, result.Month, result.Day, result.Hour, result.Minute, result.Second, result.Kind);
            return result;
        }

        /// <summary>
        /// Without an ETag the date alone decides. With one, both the ETag and the date must match.
        /// </summary>
        private bool IsClientVersionUpToDate()
        {
            //  if no file hash
            if (string.IsNullOrEmpty(clientEtag))
            {
                //  check server and client dates
                return IsServerModifiedValueOlderOrEqual();
            }

            //   check for eTag!
            return IsEtagEqual() && IsServerModifiedValueOlderOrEqual();
        }

        private bool IsServerModifiedValueOlderOrEqual()
        {
            return serverModifiedValue <= clientModifiedValue;
        }

        private bool IsEtagEqual()
        {
            // The whole header value must equal the quoted server ETag. A list of several tags or
            // a "W/" prefix never matches.
            return serverEtag.Equals(clientEtag, StringComparison.OrdinalIgnoreCase);
        }

        private bool IsFileCacheable(FileInfo file)
        {
            return file.Extension != ".token";
        }
    }
}
