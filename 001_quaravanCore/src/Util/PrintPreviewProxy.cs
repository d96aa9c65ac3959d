/*
 * Gets page previews from a remote preview service over HTTP and stores the returned image in the
 * preview directory. CreatePreview returns a cached ".jpg" or ".jpg.enc" file when one larger than
 * 64 bytes exists. Otherwise SendRequestToIppPrintPreview posts a length-prefixed serialized
 * request followed by the IPP spool file and passes a successful reply to AnalyzeResponse. The
 * reply carries an 8-byte length, that many bytes of serialized result, then the image bytes.
 * AnalyzeResponse writes the image under the name the result gives, after checking that the name
 * stays inside the preview directory.
 */
using quaravan.Core.App;
using quaravan.Core.Log;
using quaravan.ToolBox;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Common;
using quaravan.ToolBox.Misc;
using System;
using System.IO;
using System.Net.Http;
using quaravan.Core.DB;
using static quaravan.ToolBox.Cloud.IppPrintPreviewCloudProtocol;

namespace quaravan.Core.Util
{
    internal class PrintPreviewProxy : PrintPreview
    {
        /// <summary>
        /// Static, so every instance shares it. Overwritten with the service's flag after each
        /// successful response.
        /// </summary>
        internal static bool EncryptPCL;

        /// <summary>
        /// A failure to create the preview directory is only logged, so construction still
        /// succeeds.
        /// </summary>
        public PrintPreviewProxy(IJob dbJob, string sourceOrNull = null) : base(dbJob.JobId, dbJob.DocumentName, dbJob.PJL, dbJob.IsIpp, sourceOrNull)
        {
            try
            {
                if (!Directory.Exists(Application.PrintPreviewAbsoluteDir))
                {
                    Directory.CreateDirectory(Application.PrintPreviewAbsoluteDir);
                }
            }
            catch (Exception ex)
            {
                Logger.General().Error(dbJob.JobId, "Can't create '" + Application.PrintPreviewAbsoluteDir + "'; Exception=" + ex);
            }
        }

        public override string CreatePreview(int page, int dpi = 72)
        {
            try
            {
                var pageString = page.ToString("0000");
                var previewFilename = "preview_" + parsingParameters.DbJobId + "_" + pageString + ".jpg";
                var previewFilePath = Path.Combine(Application.PrintPreviewAbsoluteDir, previewFilename);
                // Files of 64 bytes or less count as empty. A cached file of that size returns ""
                // without asking the service again.
                var sizeConst = 64L;

                if (File.Exists(previewFilePath))
                {
                    var file = new FileInfo(previewFilePath);
                    if (file.Length <= sizeConst)
                    {
                        Logger.General().Info(previewFilename, "Preview file exists but is empty.");
                        return "";
                    }

                    Logger.General().Info(previewFilename, "Preview is already created. No need to send request to IppPrintPreview microservice.");
                    return previewFilename;
                }
                // The plain ".jpg" name is checked before the ".enc" variant. The encrypted name
                // is returned with its suffix.
                if (File.Exists(previewFilePath + ".enc"))
                {
                    var file = new FileInfo(previewFilePath + ".enc");
                    if (file.Length <= sizeConst)
                    {
                        Logger.General().Info(previewFilename, "Encrypted preview file exists but is empty.");
                        return "";
                    }
                    Logger.General().Info(previewFilename, "Preview is already created. No need to send request to IppPrintPreview microservice.");
                    previewFilename += ".enc";
                    return previewFilename;
                }
                // The name returned by the service is trusted only after the file is found on disk
                // and is larger than sizeConst.
                var previewFileName = SendRequestToIppPrintPreview(page, dpi);
                if (string.IsNullOrEmpty(previewFileName))
                {
                    Logger.System().Info("No preview file generated.");
                    return "";
                }

                var pathPlusFileName = Path.Combine(Application.PrintPreviewAbsoluteDir, previewFileName);
                if (!File.Exists(pathPlusFileName))
                {
                    Logger.System().Info("Preview file '" + previewFileName + "' does not exist.");
                    return "";
                }

                var fileInfo = new FileInfo(pathPlusFileName);
                if (fileInfo.Length <= sizeConst)
                {
                    Logger.System().Info("Preview file '" + previewFileName + "' exists but is empty or too small.");
                    return "";
                }

                return previewFileName;
            }
            finally
            {
                // Runs after every return path, including the early cache hits.
                GC.Collect();
            }

        }

        /// <summary>
        /// Returns the stored file name or "". A null response, a null content stream, a missing
        /// header and a non-success status each end with "" after logging.
        /// </summary>
        private string SendRequestToIppPrintPreview(int page, int dpi)
        {
            var analyzeHttpResponseMessage = CreateRequest(page, dpi);
            if (analyzeHttpResponseMessage == null)
            {
                return string.Empty;
            }

            if (analyzeHttpResponseMessage.Content.ReadAsStreamAsync().Result == null)
            {
                Logger.General().Error(parsingParameters.LogHeader, "Response content stream is null.");
                return string.Empty;
            }
            Stream responseOutputStream = null;

            try
            {
                // HttpHeaders.GetValues throws InvalidOperationException when the header is
                // absent. A reply without "X-AppName" is therefore treated as an error reply.
                if (analyzeHttpResponseMessage.Headers.GetValues("X-AppName") != null)
                {
                    responseOutputStream = analyzeHttpResponseMessage.Content.ReadAsStreamAsync().Result;
                }
            }
            catch (InvalidOperationException e)
            {
                ThrowNoHeaderException(analyzeHttpResponseMessage, e);
                return string.Empty;
            }

            if (!analyzeHttpResponseMessage.IsSuccessStatusCode)
            {
                using (var streamReader = new StreamReader(responseOutputStream))
                {
                    Logger.General().Error(parsingParameters.LogHeader, "Error " + analyzeHttpResponseMessage.StatusCode + ": " + streamReader.ReadToEnd());
                }
                return string.Empty;
            }
            // Disposes the response stream once AnalyzeResponse has consumed it.
            using (responseOutputStream)
            {
                return AnalyzeResponse(responseOutputStream);
            }

        }

        private HttpResponseMessage CreateRequest(int page, int dpi)
        {
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Add("X-AppName", "bririTo");
                client.DefaultRequestHeaders.TransferEncodingChunked = true;
                // EndCustomerId falls back to Config.IpAddress when the startup Uid is null.
                var stream = Helper.GenerateStreamFromString((new IppPrintPreviewRequest
                {
                    EndCustomerId = CloudManager.StartupInfo.Uid ?? Config.IpAddress,
                    ParsingParameters = parsingParameters,
                    PageNumber = page,
                    Dpi = dpi
                }).Serialize());
                // The body is laid out as the 8-byte length of the serialized request
                // (BitConverter byte order), then the request itself, then the raw IPP spool file.
                // The service needs that order to split the parts. Chunked transfer is used
                // because no total length is set.
                var metaDataStreamStreamLength = new MemoryStream(BitConverter.GetBytes(stream.Length));
                // Opened outside the try, so a missing ".IPP" spool file throws out of
                // CreatePreview instead of returning null.
                var localSpoolFileStream = new FileStream(spoolDir + parsingParameters.DbJobId + ".IPP", FileMode.Open, FileAccess.Read);
                using (var multiStream = new MultiStream(metaDataStreamStreamLength, stream, localSpoolFileStream))//order is important!
                {
                    try
                    {
                        Logger.General().Info(parsingParameters.LogHeader, "Send 'Create Preview' request to the remote IppPrintPreview.");
                        // Blocks until the service answers. Any send failure is logged and becomes
                        // null.
                        return client.PostAsync(GetRequestAddress("/createPreview"), new StreamContent(multiStream)).Result;
                    }
                    catch (Exception e)
                    {
                        Logger.General().Error(parsingParameters.LogHeader, "Error during sending request to IppPrintPreview. " + e);
                        return null;
                    }
                }
            }

        }

        /// <summary>
        /// Both paths are normalized with GetFullPath, so ".." segments are resolved before
        /// comparing. The trailing separator keeps a sibling such as "...\preview2" from matching
        /// "...\preview". The length test rejects the directory itself. For example, base "C:\p\"
        /// and name "..\x.jpg" resolve to "C:\x.jpg" and fail. An empty base means the current
        /// directory.
        /// </summary>
        private static bool IsInsidePreviewDir(string path)
        {
            var baseDir = Application.PrintPreviewAbsoluteDir;
            var fullBaseDir = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            if (!fullBaseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                fullBaseDir += Path.DirectorySeparatorChar;
            }
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBaseDir, StringComparison.OrdinalIgnoreCase) && fullPath.Length > fullBaseDir.Length;
        }

        private static string GetRequestAddress(string path)
        {
            // The path, such as "/createPreview", is appended directly to the configured address.
            return Config.CloudIppPrintPreviewAddress + path;
        }

        /// <summary>
        /// Logs the missing header and at most the first 1000 characters of the reply body. It does
        /// not throw; the caller then returns "".
        /// </summary>
        private void ThrowNoHeaderException(HttpResponseMessage analyzeHttpResponseMessage, InvalidOperationException e)
        {
            Logger.General().Error(parsingParameters.LogHeader, "Header 'X-AppName' is missing. Error: " + e);

            var content = analyzeHttpResponseMessage.Content.ReadAsStringAsync().Result;
            if (string.IsNullOrEmpty(content))
            {
                Logger.General().Error(parsingParameters.LogHeader, "Error. Content is empty.");
            }
            else
            {
                Logger.General().Error(parsingParameters.LogHeader, "Error content: " + content.Substring(0, Math.Min(content.Length, 1000)));
            }
            Logger.General().Info(parsingParameters.LogHeader, "Creating preview failed. Response content contains error.");
        }

        private string AnalyzeResponse(Stream responseOutputStream)
        {
            try
            {
                const int metaDataStreamLength = sizeof(long);
                var bufferMetaData = new byte[metaDataStreamLength];
                // The first 8 bytes give the length N of the serialized result. The next N bytes
                // are copied out and deserialized, and what remains of the stream is the image.
                responseOutputStream.Read(bufferMetaData, 0, metaDataStreamLength);
                var lengthOfResultStream = BitConverter.ToInt64(bufferMetaData, 0);
                var resultStream = new MemoryStream();
                Helper.CopyTo(responseOutputStream, resultStream, lengthOfResultStream);
                var sr = new StreamReader(resultStream);
                var resultObject = sr.ReadToEnd();
                sr.Close();
                Logger.General().Info(parsingParameters.LogHeader, "Result: " + resultObject);
                var ippPrintPreviewResponse = CloudHeader.Deserialize<IppPrintPreviewResponse>(resultObject);
                if (ippPrintPreviewResponse == null || string.IsNullOrEmpty(ippPrintPreviewResponse.PreviewFileName))
                {
                    Logger.General().Error(parsingParameters.LogHeader,
                        "Deserialization returns wrong result. IppPrintPreviewResponse or stream object is null");
                    return string.Empty;
                }
                var fileName = ippPrintPreviewResponse.PreviewFileName;
                // The name is appended directly to the directory string, as in the local renderer,
                // and then checked against that same directory.
                var previewTargetPath = Application.PrintPreviewAbsoluteDir + fileName;
                if (!IsInsidePreviewDir(previewTargetPath))
                {
                    Logger.General().Error(parsingParameters.LogHeader, "Preview file name '" + fileName + "' points outside of the preview directory.");
                    return string.Empty;
                }
                var fileStream = new FileStream(previewTargetPath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                // Copies the rest of the response, the image bytes, into the target file.
                Helper.CopyTo(responseOutputStream, fileStream);
                fileStream.Close();

                // Updated only after the image has been written. Any exception in this method is
                // logged and yields "".
                EncryptPCL = ippPrintPreviewResponse.EncryptPCL;
                return fileName;
            }
            catch (Exception e)
            {
                Logger.General().Error(parsingParameters.LogHeader, "Error while parsing response " + e);
                return string.Empty;
            }

        }
    }
}
