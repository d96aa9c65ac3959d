/*
 * Converts an uploaded file into a printable stream, picking a converter method by the file
 * extension, and submits the result to a print queue. A hidden job is created first so that a job
 * id exists before conversion. The converted stream then takes one of two paths. In cloud mode, or
 * for a virtual queue whose monitor is on the local host, SimplePrint creates a real job and the
 * hidden one is deleted afterwards. Otherwise PrintPdf.Print sends the stream under a name built
 * from the hidden job's id. Every failure is logged and reported as false rather than thrown.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Log;
using quaravan.ToolBox.Common;
using quaravan.ToolBox.Misc;
using static quaravan.ToolBox.Cloud.AsposeCloudProtocol;
using System;
using System.IO;
using System.Linq;

namespace quaravan.Core.FilePrint
{
    internal class FilePrinter
    {
        /// <summary>
        /// Returns true only when conversion gave a non-empty stream and it was handed to a print
        /// path. An unknown extension, an empty conversion result or any exception returns false.
        /// </summary>
        public static bool Print(string fileNameWithExtension, Stream inputStream, IUser user, IQueue queue, CreatorType creatorType)
        {
            IConverter converter;
            try
            {
                string workflowId = WebUploadHandler.WorkflowId;
                PrintJobInfo jobInfo = new PrintJobInfo();
                jobInfo.DocumentName = fileNameWithExtension;
                jobInfo.SubmissionTime = DateTime.Now;
                jobInfo.JobOwner = user.Name;
                // The hidden job is created before conversion so its JobId can go into the name
                // used by the PrintPdf path. Only the SimplePrint path deletes it below; on the
                // PrintPdf path this method leaves it in place.
                IJob hiddenjob = JobFactory.CreateHidden(user, queue, jobInfo, creatorType);
                // Builds the file name, then SplitterBetweenNameAndJobId, then the job id. For
                // example, "report.pdf" and job 42 give "report.pdf", the splitter, then "42".
                string username = fileNameWithExtension + Common.SplitterBetweenNameAndJobId + hiddenjob.JobId;
                // Log values are masked when the config asks not to record document or user names.
                string logDocumentName = (Config.DontRecordDocumentNames ? "***" : username);
                string logUserName = (Config.DontRecordUserNames ? "*" : user.Name);

                // The GUID prefix gives each call a distinct name for the converter. The cloud
                // preview file is looked up under this same prefixed name further down.
                string guid = Guid.NewGuid().ToString();
                string nameWithPrefix = guid + fileNameWithExtension;

                // Takes the text after the last dot, upper-cased, so "scan.final.jpeg" gives
                // "JPEG". A name with no dot yields the whole name, which normally matches no case
                // and ends in the unknown-extension return.
                string source = fileNameWithExtension.Split('.').Last().ToUpperInvariant();
                Func<Stream, string, System.IO.Stream> func = null;
                // The converter is chosen once. Every branch below binds one of its methods, so
                // the conversion runs either in the cloud or locally.
                converter = Config.CloudMode ? new ConverterProxy() : new LocalConverter();
                switch (source)
                {
                    case "PDF":
                        func = converter.ConvertPdf;
                        break;
                    case "TIF":
                    case "TIFF":
                    case "GIF":
                    case "JPG":
                    case "JPEG":
                    case "BMP":
                    case "PNG":
                    case "EMF":
                    case "EXIF":
                    case "ICO":
                    case "ICON":
                    case "WMF":
                        // The image converter takes the target size as a string. Concatenating
                        // with "" turns queue.ConvertImageSize into its string form.
                        func = (fileStream, fileName_) => { return converter.ConvertImages(fileStream, fileName_, "" + queue.ConvertImageSize); };
                        break;
                    case "DOC":
                    case "DOCX":
                    case "RTF":
                    case "XPS":
                    case "TXT":
                    case "ODT":
                    case "XML":
                    case "HTML":
                    case "XHTML":
                    case "MHTML":
                    case "SWF":
                        func = converter.ConvertWords;
                        break;
                    case "XLS":
                    case "XLSX":
                    case "XLSM":
                    case "XLSB":
                    case "CSV":
                    case "ODS":
                        func = converter.ConvertCells;
                        break;
                    case "PPT":
                    case "PPTX":
                    case "PPTM":
                    case "PPS":
                    case "POT":
                    case "PPSX":
                    case "POTX":
                    case "ODP":
                        func = converter.ConvertSlides;
                        break;
                }
                if (func == null)
                {
                    Logger.General().Error(workflowId, "Unknown extension:" + source);
                    return false;
                }

                // The monitor may be null. The "?." below then makes the IP comparison false,
                // which routes the job to the PrintPdf path.
                var monitor = MonitorFactory.FindByOID(queue.MonitorID);

                try
                {
                    using (Stream fileStream = func(inputStream, nameWithPrefix))
                    {
                        // A null or zero-length result counts as failure and returns false. The
                        // finally block still runs and may delete the hidden job.
                        if (fileStream != null && fileStream.Length > 0)
                        {
                            // New method for cloud or client print server
                            if (Config.CloudMode || (queue.Type == QueueType.Virtual && monitor?.IpAddress == MonitorFactory.LocalHostIp))
                            {
                                IJob job;
                                // In cloud mode, the timings and analysis data come from
                                // ConverterProxy's static "Last" values, set by the conversion
                                // just made. Locally, -1 is passed for both timings and the stream
                                // is analysed here instead.
                                if (Config.CloudMode)
                                    job = SimplePrint.CreatePrintJob(user, queue, jobInfo, fileStream, creatorType, ConverterProxy.LastConvertionTime, ConverterProxy.LastPdfConvertionTimeServer, workflowId, ConverterProxy.LastDocumentAnalyzeData);
                                else
                                {
                                    DocumentAnalyzeData documentMetaData = SimplePrint.GetDocumentMetaData(fileStream);
                                    job = SimplePrint.CreatePrintJob(user, queue, jobInfo, fileStream, creatorType, -1, -1, workflowId, documentMetaData);
                                }

                                // Substring(guid.Length) strips the GUID prefix to recover the
                                // uploaded file name. The name is then rebuilt with the real job's
                                // id instead of the hidden one's.
                                username = nameWithPrefix.Substring(guid.Length) + quaravan.ToolBox.Misc.Common.SplitterBetweenNameAndJobId + job.JobId;

                                // Rename the preview images, if from the cloud
                                if (Config.CloudMode && System.IO.File.Exists(Application.PrintPreviewAbsoluteDir + nameWithPrefix + ".enc"))
                                {
                                    // The preview saved under the prefixed name is renamed to
                                    // "preview_<JobId>_0001.jpg.enc", so it is keyed by the new
                                    // job.
                                    new FileInfo(Application.PrintPreviewAbsoluteDir + nameWithPrefix + ".enc").MoveTo(Application.PrintPreviewAbsoluteDir + "preview_" + job.JobId + "_0001.jpg.enc");
                                }

                                // The log names are computed again because username now carries
                                // the real job id.
                                logDocumentName = (Config.DontRecordDocumentNames ? "***" : username);
                                logUserName = (Config.DontRecordUserNames ? "*" : user.Name);
                                Logger.General().Info(workflowId, "[{0}] convert and print '{1}'", logUserName, logDocumentName);
                            }
                            else
                            {
                                // old method, only for client print server
                                PrintPdf.Print(queue, fileStream, username);
                                Logger.General().Info(workflowId, "[{0}] convert and print '{1}'", logUserName, logDocumentName);
                            }
                        }
                        else
                        {
                            Logger.General().Info(workflowId, "Creating print job failed. Returned after convertion stream is null or empty");
                            return false;
                        }
                    }
                }
                finally
                {
                    try
                    {
                        // This repeats the routing condition, so the hidden job is deleted only
                        // where a real job replaced it. A failure here is logged and swallowed so
                        // it cannot change the method's result.
                        if (Config.CloudMode || (queue.Type == QueueType.Virtual && monitor?.IpAddress == MonitorFactory.LocalHostIp))
                            JobFactory.Delete(hiddenjob);
                    }
                    catch (Exception ex)
                    {
                        Logger.System().Error(ex);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.System().Error(ex);
                return false;
            }
        }
    }
}
