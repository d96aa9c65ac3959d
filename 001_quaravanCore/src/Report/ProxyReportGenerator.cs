/*
 * Generates a report by handing the work to a remote report generator over HTTP and saving the
 * returned file locally. Generate calls SendRequestToReportGenerator, which gets its response from
 * CreateRequest, checks the X-AppName response header and the status code, and then passes the
 * body to AnalyzeResponse. The body is read in order: an 8-byte length, a JSON result of that
 * length, and then the report bytes, which CreateFile writes to a fresh path from
 * ReportBase.GetFileName. Most failures are logged and reported to the caller as a null FileInfo
 * rather than thrown.
 */
using Newtonsoft.Json;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.ToolBox.Cloud;
using static quaravan.ToolBox.Cloud.ReportGeneratorCloudProtocol;
using quaravan.ToolBox.Logger;
using quaravan.ToolBox.Misc;
using System;
using System.IO;
using System.Net.Http;

namespace quaravan.Core.Report
{
    /// <summary>
    /// Takes the report and file type through the base class and keeps no state of its own; Type
    /// chooses the output file extension.
    /// </summary>
    internal class ProxyReportGenerator : ToolBox.Common.ReportGeneration
    {
        public ProxyReportGenerator(IReport report, ReportFileType type) : base(report, type)
        {
        }

        /// <summary>
        /// Returns the generated report file, or null if the request, the response check or the
        /// parsing failed.
        /// </summary>
        public override FileInfo Generate(string sortBy, ReportSortDirection sort, object filter, string encryptPassword, bool proVersion)
        {
            try
            {
                return SendRequestToReportGenerator(sortBy, sort, filter, encryptPassword, proVersion);
            }
            finally
            {
                // Sits in finally, so a full collection runs after every attempt, whether it
                // succeeded or threw.
                GC.Collect();
            }
        }

        private FileInfo SendRequestToReportGenerator(string sortBy, ReportSortDirection sort, object objFilter, string encryptPassword, bool proVersion)
        {
            HttpResponseMessage analyzeHttpResponseMessage = CreateRequest(sortBy, sort, objFilter, encryptPassword, proVersion);

            // A null response means CreateRequest already logged a send failure.
            if (analyzeHttpResponseMessage == null)
            {
                return null;
            }

            if (analyzeHttpResponseMessage.Content.ReadAsStreamAsync().Result == null)
            {
                Logger.General().Error(ReportId, "Response content stream is null.");
                return null;
            }

            Stream responseOutputStream = null;

            try
            {
                // HttpHeaders.GetValues throws InvalidOperationException when the header is
                // absent, so a response without X-AppName goes to the catch rather than yielding
                // null.
                if (analyzeHttpResponseMessage.Headers.GetValues("X-AppName") != null)
                {
                    responseOutputStream = analyzeHttpResponseMessage.Content.ReadAsStreamAsync().Result;
                }
            }
            catch (InvalidOperationException e)
            {
                ThrowNoHeaderException(analyzeHttpResponseMessage, e);
                return null;
            }

            // A failed status code has its body logged as error text and no file is written.
            if (!analyzeHttpResponseMessage.IsSuccessStatusCode)
            {
                using (StreamReader errorStreamReader = new StreamReader(responseOutputStream))
                {
                    Logger.General().Error(analyzeHttpResponseMessage.StatusCode.ToString(), "Error: " + errorStreamReader.ReadToEnd());
                }

                return null;
            }

            // The using disposes the stream only after both the JSON result and the trailing
            // report bytes have been read from it.
            using (responseOutputStream)
            {
                return AnalyzeResponse(responseOutputStream);
            }
        }

        private HttpResponseMessage CreateRequest(string sortBy, ReportSortDirection sort, object objFilter, string encryptPassword, bool proVersion)
        {
            // The filter is cast with "as", so an object that is not an IReportFilter reaches the
            // ReportFilter constructor as null.
            string filterJson = JsonConvert.SerializeObject(new ReportFilter(objFilter as IReportFilter));
            string reportId = (Report as IReport).Oid.ToString();

            using (HttpClient httpClient = new HttpClient())
            {
                // Minus one millisecond is an infinite timeout, so the call waits however long the
                // remote generation takes.
                httpClient.Timeout = TimeSpan.FromMilliseconds(-1); // infinite
                httpClient.DefaultRequestHeaders.Add("X-AppName", "bririTo");
                httpClient.DefaultRequestHeaders.TransferEncodingChunked = true;

                // EndCustomerId falls back to the local IP address when no startup Uid exists, and
                // in Azure mode ClientAddress becomes "svc-" followed by that Uid.
                CloudHeader request = new ReportGenerateRequest {
                    EndCustomerId = CloudManager.StartupInfo.Uid ?? Config.IpAddress,
                    SmallBusinessUid = CloudManager.StartupInfo.IsSmallBusinessHost ? SmallBusiness.StaticUid : null,
                    ClientAddress = Config.AzureMode ? "svc-" + CloudManager.StartupInfo.Uid : Config.IpAddress,
                    ReportId = reportId,
                    Type = Type,
                    SortBy = sortBy,
                    Sort = sort,
                    Filter = filterJson,
                    EncryptPassword = encryptPassword,
                    ProVersion = proVersion
                };

                string requestData = request.Serialize();

                try
                {
                    Logger.General().Info(Type.ToString(), "Send 'Report generate' request to the remote ReportGenerator.");

                    // Blocks on the POST; any exception is logged and turned into a null response.
                    return httpClient.PostAsync(GetRequestAddress("/generateReport"), new StringContent(requestData)).Result;
                }
                catch (Exception ex)
                {
                    Logger.General().Error(ReportId, "Error during sending request to ReportGenerator. " + ex?.ToString());
                    return null;
                }
            }
        }

        private FileInfo AnalyzeResponse(Stream responseOutputStream)
        {
            try
            {
                // The body begins with an 8-byte Int64 that gives the length of the JSON result.
                // For example, if it decodes to 120, the next 120 bytes are the JSON and
                // everything after them is the report file.
                int responseLength = 8;
                byte[] lengthBuffer = new byte[responseLength];
                responseOutputStream.Read(lengthBuffer, 0, responseLength);

                long jsonResponseLength = BitConverter.ToInt64(lengthBuffer, 0);
                Stream memoryStream = new MemoryStream();
                // Only the JSON part is copied into the memory stream, so responseOutputStream
                // stays positioned at the start of the report bytes for CreateFile.
                Helper.CopyTo(responseOutputStream, memoryStream, jsonResponseLength);

                StreamReader sr = new StreamReader(memoryStream);
                string result = sr.ReadToEnd();
                sr.Close();

                Logger.General().Info(ReportId, "Result: " + result);
                ReportGenerateResponse response = CloudHeader.Deserialize<ReportGenerateResponse>(result);

                // A response with no ReportId counts as a failure, and then the remaining report
                // bytes are not written out.
                if (response == null || string.IsNullOrEmpty(response.ReportId))
                {
                    Logger.General().Error(ReportId, "Deserialization returns wrong result. ReportGenerateResponse or stream object is null");
                    return null;
                }
                // A new FileInfo is built because FileInfo caches its state, and the one from
                // GetFileName last saw the file as missing.
                return new FileInfo(CreateFile(responseOutputStream).FullName);
            }
            catch (Exception ex)
            {
                Logger.General().Error(ReportId, "Error while parsing response " + ex?.ToString());
                return null;
            }
        }

        private FileInfo CreateFile(Stream responseOutputStream)
        {
            string fileInfoExtension;
            // Pdf and Csv get their own extensions; every other type is saved as htm.
            switch (Type)
            {
                case ReportFileType.Pdf:
                    fileInfoExtension = "pdf";
                    break;
                case ReportFileType.Csv:
                    fileInfoExtension = "csv";
                    break;
                default:
                    fileInfoExtension = "htm";
                    break;
            }

            FileInfo fileInfo = ReportBase.GetFileName(fileInfoExtension);
            // GetFileName returns only a path that did not exist yet, so OpenOrCreate creates a
            // new file here.
            FileStream fileStream = new FileStream(fileInfo.FullName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            Helper.CopyTo(responseOutputStream, fileStream);
            fileStream.Close();
            return fileInfo;
        }

        /// <summary>
        /// Logs up to the first 1000 characters of the response body for a reply without X-AppName;
        /// the caller then returns null.
        /// </summary>
        private void ThrowNoHeaderException(HttpResponseMessage analyzeHttpResponseMessage, InvalidOperationException e)
        {
            Logger.General().Error(ReportId, "Header 'X-AppName' is missing. Error: " + e);

            string errorContent = analyzeHttpResponseMessage.Content.ReadAsStringAsync().Result;
            if (string.IsNullOrEmpty(errorContent))
            {
                Logger.General().Error(ReportId, "Error. Content is empty.");
            }
            else
            {
                Logger.General().Error(ReportId, "Error content: " + errorContent.Substring(0, Math.Min(errorContent.Length, 1000)));
            }
            Logger.General().Info(ReportId, "Creating report failed. Response content contains error.");
        }

        private static string GetRequestAddress(string path)
        {
            // The path is appended directly, so the configured address must not end with a slash.
            return Config.CloudReportGeneratorAddress + path;
        }
    }
}
