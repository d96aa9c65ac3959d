/*
 * Sends a document to a remote conversion module over HTTP and returns the converted stream, or
 * null on any failure. Each public Convert method passes through UploadStream to Upload, which
 * calls CreateRequest. CreateRequest starts the instance stopwatch and posts one body made of a
 * length prefix, a serialized request header and the file bytes. Upload then checks the response's
 * X-AppName header and status code and parses the reply. It keeps only the first result and stores
 * the timings and analysis data in static properties, which every instance shares and each
 * conversion overwrites.
 */
using quaravan.ToolBox.Logger;
using quaravan.Core.App;
using quaravan.Core.Log;
using quaravan.ToolBox.Cloud;
using static quaravan.ToolBox.Cloud.AsposeCloudProtocol;
using quaravan.ToolBox.Common;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;

namespace quaravan.Core.FilePrint {
  public class ConverterProxy : IConverter {

    /// <summary>
    /// Milliseconds from the start of CreateRequest until the response has been parsed, for the
    /// most recent successful conversion by any instance.
    /// </summary>
    public static long LastConvertionTime { get; set;}
    /// <summary>
    /// First converter time that the parsed response reports for the latest conversion.
    /// </summary>
    public static long LastPdfConvertionTimeServer { get; set; }
    /// <summary>
    /// Created and started in CreateRequest and stopped in Upload, so its reading is only
    /// meaningful inside one Upload call.
    /// </summary>
    private Stopwatch _stopwatch;
    public static DocumentAnalyzeData LastDocumentAnalyzeData { get; set; }

    public Stream Upload(Stream fileStream, string filename, string methodName, string convertFormat) {
      string logId = WebUploadHandler.WorkflowId;
      HttpResponseMessage convertHttpResponseMessage = CreateRequest(fileStream, filename, methodName, convertFormat, logId);
      Logger.General().Info(logId, $"'Convert to Pdf' request was send to the remote AsposeModule.");
      if(convertHttpResponseMessage == null) {
        return null;
      }
      if(convertHttpResponseMessage.Content.ReadAsStreamAsync().Result == null) {
        Logger.General().Error(logId, "Response content stream is null.");
        return null;
      }
      Stream memoryStreamResult = null;
      try {
        // GetValues throws InvalidOperationException when the header is absent, so a reply without
        // X-AppName lands in the catch below instead of being read as a result.
        if(convertHttpResponseMessage.Headers.GetValues("X-AppName") != null) {
          memoryStreamResult = convertHttpResponseMessage.Content.ReadAsStreamAsync().Result;
        }
      } catch(InvalidOperationException ex) {
        ThrowNoHeaderException(logId, convertHttpResponseMessage, ex);
        return null;
      }
      // The error body is read as text, and up to its first 4 characters are added to the log id:
      // a body "E404: not found" is logged under id "<logId>_E404".
      if(!convertHttpResponseMessage.IsSuccessStatusCode) {
        using(StreamReader sr = new StreamReader(memoryStreamResult)) {
          string logContent = sr.ReadToEnd();
          Logger.General().Error(logId + "_" + logContent.Substring(0, Math.Min(logContent.Length, 4)), "Error: " + logContent);
        }
        return null;
      }
      using(Stream responseStream = memoryStreamResult) {
        // The parser can return several streams; only the first stream, converter time and
        // analysis entry are used.
        Stream result = AsposeResponseParser.ParseConvertResponse(responseStream, 
          out List<string> fileNames, out List<long> converterTime, logId, out string workflow, out List<DocumentAnalyzeData> documentAnalyzeData).FirstOrDefault();
        _stopwatch.Stop();
        LastPdfConvertionTimeServer = converterTime.First();
        ConverterProxy.LastDocumentAnalyzeData = documentAnalyzeData.First();

        LastConvertionTime = _stopwatch.ElapsedMilliseconds;
        Logger.General().Info(logId + "_" + workflow, $"Convertion to Pdf using cloud AsposeModule done in: {_stopwatch.ElapsedMilliseconds}ms");
        return result;
      }
    }

    private HttpResponseMessage CreateRequest(Stream fileStream, string filename, string methodName, string convertFormat, string workflowId) {
      _stopwatch = new Stopwatch();
      _stopwatch.Start(); 
      
      Logger.General().Info(workflowId, $"Transferring file to cloud AsposeModule STARTED.");

      using(HttpClient client = new HttpClient()) {
        client.DefaultRequestHeaders.Add("X-AppName", "bririTo");
        client.DefaultRequestHeaders.TransferEncodingChunked = true;
        // Example: a configured timeout of 120000 ms gives the client 3 minutes.
        client.Timeout = TimeSpan.FromMilliseconds(App.Config.AsposeModuleRequestTimeout).Add(TimeSpan.FromMinutes(1)); //Adding 1 minute to ensure that Cloud will response before MPS
        AsposeConvertFileRequest convertRequest = new AsposeConvertFileRequest {
          EndCustomerId = CloudManager.StartupInfo.Uid ?? Config.IpAddress,
          Type = CloudHeaderType.ConvertToPdf,
          Method = methodName,
          FileId = filename,
          ConvertFormat = convertFormat
        };
        Stream cloudHeader = Helper.GenerateStreamFromString(convertRequest.Serialize());
        // The header length is written as the 8 bytes of a long in platform byte order, so the
        // receiver can split the header from the file bytes.
        MemoryStream cloudHeaderLength = new MemoryStream(BitConverter.GetBytes(cloudHeader.Length));
        // The body is read in order: length prefix, then serialized header, then the file.
        using(Stream finalStream = new MultiStream(cloudHeaderLength, cloudHeader, fileStream)) {
          try {
            Logger.General().Info(workflowId, $"Sending 'Convert to Pdf' request to the remote AsposeModule.");
            // Any exception while sending is logged and turned into a null response, which makes
            // Upload return null.
            return client.PostAsync(GetRequestAddress("/convertFile"), new StreamContent(finalStream)).Result;
          } catch(Exception e) {
            Logger.General().Error(workflowId, $"Error during sending request to AsposeModule. " + e);
            return null;
          }
        };
      }
    }



    private static string GetRequestAddress(string path) => App.Config.CloudAsposeModuleAddress + path;



    /// <summary>
    /// Only logs the missing header and up to 1000 characters of the response body; Upload returns
    /// null after it.
    /// </summary>
    private static void ThrowNoHeaderException(string workflowId, HttpResponseMessage convertHttpResponseMessage, InvalidOperationException e) {
      Logger.General().Error(workflowId, $"Header 'X-AppName' is missing. Error: " + e);
      string errorContent = convertHttpResponseMessage.Content.ReadAsStringAsync().Result;
      if(string.IsNullOrEmpty(errorContent)) {
        Logger.General().Error(workflowId, "Error. Content is empty.");
      } else {
        Logger.General().Error(workflowId, "Error content: " + errorContent.Substring(0, Math.Min(errorContent.Length, 1000)));
      }
      Logger.General().Info(workflowId, $"Convertion failed. Response content contains error.");
    }



    /// <summary>
    /// The input stream is disposed whether Upload returns or throws, and a full garbage collection
    /// follows.
    /// </summary>
    private Stream UploadStream(Stream stream, string filename, string methodName, string convertFormat = "") {
      try {
        return Upload(stream, filename, methodName, convertFormat);
      } finally {
         stream.Dispose();
        GC.Collect();
      }
    }

    /// <summary>
    /// Each method sends its own method name to the module; only images also pass a convert format,
    /// the others send an empty string.
    /// </summary>
    public Stream ConvertCells(Stream stream, string filename) => UploadStream(stream, filename, "cells");
    public Stream ConvertImages(Stream stream, string filename, string convertFormat) => UploadStream(stream, filename, "images", convertFormat);
    public Stream ConvertSlides(Stream stream, string filename) => UploadStream(stream, filename, "slides");
    public Stream ConvertWords(Stream stream, string filename) => UploadStream(stream, filename, "words");
    public Stream ConvertPdf(Stream stream, string filename) => UploadStream(stream, filename, "pdf");
  }
}
