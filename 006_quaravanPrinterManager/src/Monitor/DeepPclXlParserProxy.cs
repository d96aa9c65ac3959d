/*
 * Sends a print job to a remote analysis service over HTTP and turns the JSON-style reply into a
 * PJAnalysis, in place of parsing the file locally. GetDeepAnalysisResult calls SendRequestToPJA,
 * which calls CreateRequest to build and post the body, checks the response, and hands the stream
 * to AnalyzeResponse. The _stopwatch field is shared state: CreateRequest starts it,
 * AnalyzeResponse stops it, and SendErrorToCloudManager reads it, so those calls must run in that
 * order. Every failure along the path is logged and becomes null, which the public method turns
 * into an empty analysis.
 */
using System.Net.Http;
using quaravan.PrinterManager.Log;
using quaravan.PrinterManager.Misc;
using quaravan.ToolBox;
using quaravan.ToolBox.Cloud;
using static quaravan.ToolBox.Cloud.PJACloudProtocol;
using quaravan.ToolBox.Common;
using quaravan.ToolBox.Misc;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http.Headers;
using System.Text;

namespace quaravan.PrinterManager.Monitor
{
    internal class DeepPclXlParserProxy : DeepPclXlParser
    {
        /// <summary>
        /// Measures the whole round trip, upload included, from the start of CreateRequest until
        /// the reply has been deserialized.
        /// </summary>
        private Stopwatch _stopwatch;

        /// <summary>
        /// Passes the file name, the job's IPP flag and size, and the Config parse settings to the
        /// base parser; parsingParameters, used throughout below, is not declared in this class.
        /// </summary>
        public DeepPclXlParserProxy(string fileName, PrintJobInfo jobInfo)
            : base(fileName, jobInfo.IsIpp, jobInfo.Size, Config.ParseBufferSize, Config.DebugParse, Config.ParseTimeLimit)
        {
        }

        public override PJAnalysis GetDeepAnalysisResult()
        {
            try
            {
                // Any null from the request path is replaced with an empty PJAnalysis, so callers
                // never receive null from this override.
                return SendRequestToPJA() ?? new PJAnalysis();
            }
            finally
            {
                // The finally block runs on success, on a null result and on an exception.
                GC.Collect();
            }
        }

        private PJAnalysis SendRequestToPJA()
        {
            var analyzeHttpResponseMessage = CreateRequest();

            if (analyzeHttpResponseMessage == null)
            {
                return null;
            }

            // A null content stream is logged and treated the same as a failed request.
            if (analyzeHttpResponseMessage.Content.ReadAsStreamAsync().Result == null)
            {
                Logger.General(nameof(SendRequestToPJA)).Error(parsingParameters.LogName, "Response content stream is null.");
                return null;
            }

            Stream responseOutputStream = null;
            try
            {
                // HttpResponseHeaders.GetValues throws InvalidOperationException when the header
                // is absent, so a missing X-AppName ends in the catch block below rather than in
                // this if.
                if (analyzeHttpResponseMessage.Headers.GetValues("X-AppName") != null)
                {
                    responseOutputStream = analyzeHttpResponseMessage.Content.ReadAsStreamAsync().Result;
                }
            }
            catch (InvalidOperationException e)
            {
                // Despite its name, this call only logs the missing header and up to 1000
                // characters of the body, and then null is returned.
                ThrowNoHeaderException(analyzeHttpResponseMessage, e);
                return null;
            }

            // The status check comes after the header check, so a failed response that also lacks
            // the header is reported through the header path instead.
            if (!analyzeHttpResponseMessage.IsSuccessStatusCode)
            {
                using (StreamReader sr = new StreamReader(responseOutputStream))
                {
                    Logger.General(nameof(SendRequestToPJA)).Error(parsingParameters.LogName, "Error " + analyzeHttpResponseMessage.StatusCode + ": " + sr.ReadToEnd());
                }

                return null;
            }

            // The response stream is disposed once AnalyzeResponse has read it.
            using (responseOutputStream)
            {
                return AnalyzeResponse(responseOutputStream);
            }
        }

        private HttpResponseMessage CreateRequest()
        {
            // A new stopwatch is created for each request, so the timing never carries over from
            // an earlier call.
            _stopwatch = new Stopwatch();
            _stopwatch.Start();

            using (HttpClient httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Add("X-AppName", "bririTo");
                httpClient.DefaultRequestHeaders.TransferEncodingChunked = true;
                // The timeout is the parse time limit plus one minute; for example, a TimeLimit of
                // 30000 ms gives 90 seconds.
                httpClient.Timeout = TimeSpan.FromMilliseconds(parsingParameters.TimeLimit).Add(TimeSpan.FromMinutes(1));

                Stream postPayloadBefore = Helper.GenerateStreamFromString(new DeepJobAnalyzeRequest()
                {
                    EndCustomerId = CloudManager.StartupInfo.Uid ?? Config.IpAddress,
                    ParsingParameters = parsingParameters
                }.Serialize());

                // The body is sent as the request length, then the serialized request, then the
                // raw print file. BitConverter writes the long length as 8 bytes in machine byte
                // order, so a 200-byte request starts with 8 bytes that encode 200.
                var payloadSizeStream = new MemoryStream(BitConverter.GetBytes(postPayloadBefore.Length));
                var printFileStream = new FileStream(parsingParameters.FileName, FileMode.Open, FileAccess.Read);

                using (var stream = new MultiStream(payloadSizeStream, postPayloadBefore, printFileStream))
                {
                    try
                    {
                        Logger.General(nameof(CreateRequest)).Info(parsingParameters.LogName, "Send 'Deep Joob Analyze' request to the remote PJA.");
                        // The call blocks on .Result. Any send failure, including a timeout, is
                        // caught below, logged, and turned into null.
                        return httpClient.PostAsync(GetRequestAddress("/deepJobAnalyze"), new StreamContent(stream)).Result;
                    }
                    catch (Exception e)
                    {
                        Logger.General(nameof(CreateRequest)).Error(parsingParameters.LogName, "Error during sending request to PJA. " + e);
                        return null;
                    }
                }
            }
        }

        private static string GetRequestAddress(string path)
        {
            // The address is built by plain string concatenation of the configured base address
            // and the path.
            return Config.CloudPJAModuleAddress + path;
        }

        private void ThrowNoHeaderException(HttpResponseMessage analyzeHttpResponseMessage, InvalidOperationException e)
        {
            Logger.General(nameof(ThrowNoHeaderException)).Error(parsingParameters.LogName, "Header 'X-AppName' is missing. Error: " + e);
            string errorContent = analyzeHttpResponseMessage.Content.ReadAsStringAsync().Result;
            if (String.IsNullOrEmpty(errorContent))
            {
                Logger.General(nameof(ThrowNoHeaderException)).Error(parsingParameters.LogName, "Error. Content is empty.");
            }
            else
            {
                // The logged body is cut to at most 1000 characters.
                Logger.General(nameof(ThrowNoHeaderException)).Error(parsingParameters.LogName, "Error content: " + errorContent.Substring(0, Math.Min(errorContent.Length, 1000)));
            }

            Logger.General(nameof(ThrowNoHeaderException)).Info(parsingParameters.LogName, "Analysing failed. Response content contains error.");
        }

        private PJAnalysis AnalyzeResponse(Stream responseOutputStream)
        {
            try
            {
                StreamReader streamReader = new StreamReader(responseOutputStream);
                string deepJobAnalyzeResponseBytes = streamReader.ReadToEnd();
                streamReader.Close();
                Logger.General(nameof(AnalyzeResponse)).Info(parsingParameters.LogName, "Result: " + deepJobAnalyzeResponseBytes);

                var deepJobAnalyzeResponse = CloudHeader.Deserialize<DeepJobAnalyzeResponse>(deepJobAnalyzeResponseBytes);

                if (deepJobAnalyzeResponse?.PJAnalysis == null)
                {
                    Logger.General(nameof(AnalyzeResponse)).Error(parsingParameters.LogName, "Deserialization returns wrong result. DeepJobAnalyzeResponse or PJAnalysis object is null");
                    return null;
                }

                // The stopwatch is stopped only after a reply has been deserialized successfully;
                // the early returns above skip it.
                _stopwatch.Stop();

                // The round trip is compared with the AnalyzeTime the service reports. For
                // example, 95000 ms elapsed minus an AnalyzeTime of 20000 is 75000, which is over
                // 60000, so a slow-communication error is raised; the analysis is still returned.
                if (_stopwatch.ElapsedMilliseconds - deepJobAnalyzeResponse.AnalyzeTime > 60_000)
                {
                    SendErrorToCloudManager(deepJobAnalyzeResponse);
                }

                return deepJobAnalyzeResponse.PJAnalysis;
            }
            catch (Exception e)
            {
                Logger.General(nameof(AnalyzeResponse)).Error(parsingParameters.LogName, "Error while parsing response " + e);
                return null;
            }
        }

        private void SendErrorToCloudManager(DeepJobAnalyzeResponse deepJobAnalyzeResponse)
        {
            // The slowness is always logged, but it is sent to the cloud manager only when
            // Config.SendErrorMessageInCloudManager is set.
            Logger.General(nameof(SendErrorToCloudManager)).Error(parsingParameters.LogName, "Communication between bririTo and PrintJobAnalyzer is slow. Request time: {0}. AnalyzeTime: {1}", _stopwatch.ElapsedMilliseconds, deepJobAnalyzeResponse.AnalyzeTime);

            if (Config.SendErrorMessageInCloudManager)
            {
                string dataManagerName = CloudManager.StartupInfo.Uid ?? Config.IpAddress;
                // The message is sent on a separate thread so the analysis result is not held
                // back. The catch inside matters, because an unhandled exception on a plain thread
                // would end the process.
                new System.Threading.Thread(() =>
                {
                    try
                    {
                        CloudManager.SendErrorMessage(dataManagerName, "Communication between bririTo and PrintJobAnalyzer is slow", "DataManager");
                    }
                    catch (Exception e)
                    {
                        Logger.General(nameof(SendErrorToCloudManager)).Error(dataManagerName, "SendErrorMessage to CloudManager has an exception: '" + e.Message + "'");
                    }
                })
                { Name = SmallBusiness.GetNameForThread() }.Start();
            }
        }
    }
}
