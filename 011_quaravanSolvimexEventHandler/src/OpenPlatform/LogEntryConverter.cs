/*
 * Turns device log entries for print, copy, scan, fax and erase workflows into RecordData
 * accounting records for one user and one device, both fixed when the converter is built. The
 * constructor may swap a multi-user copy account for its template, so every record from that
 * instance is charged to the template. Each public method fills the same user, domain and device
 * fields, then the fields for its workflow kind, and returns null when the entry cannot be
 * accounted. Print and copy entries are priced per page count through ParsePrint, which adds to a
 * running total passed by reference. For print entries, a job ID at the end of the document name
 * links the record to a stored job, which is then deleted.
 */
using System;
using System.Linq;

using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using static quaravan.Core.Util.PriceCalculator;
using quaravan.Solvimex.Connector.OpenPlatform;
using quaravan.Solvimex.EventHandler.Log;
using quaravan.ToolBox.Misc;

namespace quaravan.Solvimex.EventHandler.OpenPlatform
{
    /// <summary>
    /// One instance serves a single user and device pair; it holds no other state, so its methods
    /// can be called in any order.
    /// </summary>
    public sealed class LogEntryConverter
    {
        /// <summary>
        /// Set once in the constructor; after a template swap this is the template user, not the
        /// account that was passed in.
        /// </summary>
        private readonly IUser user;
        private readonly IDevice device;

        public LogEntryConverter(IUser user, IDevice device)
        {
            // All three conditions must hold: the account is a multi-user copy, it names a
            // template, and the config flag is on. If the template lookup returns null, the
            // passed-in user is kept.
            if (user.IsMultiUserCopy && user.MultiUserTemplate is not null && Core.App.Config.ChromeMultiUsersAccountAsTemplate)
            {
                IUser templateUser = DataBase.UserFactory.FindByOID(user.MultiUserTemplate);

                if (templateUser is not null)
                {
                    Logger.System().Info($"MultiUser accounting will be changed from user {user.Name} to template {templateUser.Name}");
                    user = templateUser;
                }
            }

            this.user = user;

            this.device = device;
        }

        public RecordData CreateDataFromPrintLogEntry(printLogEntryType printLog, Prices prices)
        {
            RecordData data = new RecordData();

            data.Copies = 1;

            data.Username = user.Name;
            data.UserFullname = user.Fullname;
            data.Department = user.DepartmentName;
            IDomain domain = DataBase.DomainFactory.FindByOID(user.Login.DomainId);
            if (domain is not null)
            {
                data.DomainName = domain.Name;
            }

            data.Device = device.UniqueIdentifier;
            data.DeviceType = RecordDeviceType.Ebx;

            data.WorkflowID = printLog.WorkflowId;

            data.SubmissionTime = printLog.BasicInfo.SubmissionTime;
            data.FinishTime = printLog.BasicInfo.FinishTime;
            data.WorkflowError = printLog.BasicInfo.StatusCode;

            data.SendingHost = printLog.IPAddress;

            // In this mode the name is stored as it came from the device, with no job ID split or
            // job lookup, so JobId, JobSize and the job's project fields stay unset.
            if (Core.App.Config.EbxOnlyPrintDirectly)
            {
                data.DocumentName = printLog.DocumentName;
            }
            else if (printLog.DocumentName is not null && printLog.DocumentName.Trim('"').Length >= 9)
            {
                if (printLog.DocumentName.StartsWith("\""))
                {
                    printLog.DocumentName = printLog.DocumentName.Substring(1);
                }
                if (printLog.DocumentName.EndsWith("\""))
                {
                    printLog.DocumentName = printLog.DocumentName.Substring(0, printLog.DocumentName.Length - 1);
                }

                // For a 19-character name "Report.pdf_AB12CD34", dropping 9 characters leaves
                // "Report.pdf" (length 10), and the next line takes the last 8, "AB12CD34", as the
                // job ID.
                data.DocumentName = printLog.DocumentName.Substring(0, printLog.DocumentName.Length - 9);

                string jobId = printLog.DocumentName.Substring(printLog.DocumentName.Length - 8);

                data.JobId = jobId;

                IJob job = DataBase.JobFactory.FindByJobId(jobId);
                if (job is not null)
                {
                    data.JobSize = job.Size;
                    // Upload size is flagged only in cloud mode, when the job has no print entry
                    // or one not marked Keep, and the job was not created by the client service.
                    if (Core.App.Config.CloudMode && (job.PrintOrNull is null || !job.PrintOrNull.Keep) && job.Creator != CreatorType.CLIENT_SERVICE)
                    {
                        data.AddUploadJobSize = true;
                    }
                    data.CreatorType = job.Creator;

                    // The user name is compared with Common.Printope case-insensitively. On a
                    // match the record is charged to the print entry's user if the job has one, or
                    // else to the job's owner.
                    if (Core.App.Config.AccountPrintOpe && user.Name.ToLower() == Common.Printope.ToLower())
                    {
                        IUser printOpeUser = job.PrintOrNull != null
                            ? DataBase.UserFactory.FindByOID(job.PrintOrNull.PrintUserOid)
                            : DataBase.UserFactory.FindByOID(job.UserOid);

                        if (printOpeUser is null)
                        {
                            Logger.General().Error(device.UniqueIdentifier, $"Can't find user {Common.Printope}. {printLog.DocumentName} will not be accounted.");
                            // Returning here also skips the job delete below, so the stored job
                            // stays in the database and no record is made.
                            return null;
                        }

                        Logger.General().Info(device.UniqueIdentifier, $"Replaced {Common.Printope} with {printOpeUser.Name} for {printLog.DocumentName}");
                        data.Username = printOpeUser.Name;
                        data.UserFullname = printOpeUser.Fullname;
                        data.Department = printOpeUser.DepartmentName;

                        IDomain printOpeDomain = DataBase.DomainFactory.FindByOID(printOpeUser.Login.DomainId);
                        if (printOpeDomain is not null)
                        {
                            data.DomainName = printOpeDomain.Name;
                        }
                    }

                    // The stored job's name replaces the one split from the log, even in the
                    // Printope branch above.
                    data.DocumentName = job.DocumentName;
                    data.Project = job.ProjectName;
                    data.Subproject = job.SubprojectName;
                    data.ScriptConvertToDuplex = job.ScriptConvertToDuplex;

                    // Deletion comes after all job fields are copied; the log line that follows
                    // still reads the job object already in memory.
                    DataBase.JobFactory.Delete(job);

                    Logger.General().Info(device.UniqueIdentifier, $"JobId {jobId} ({job.DocumentName}) for workflow ID {printLog.WorkflowId} found in DB and was deleted.");
                }
                else
                {
                    Logger.General().Error(device.UniqueIdentifier, "Can't find job for id {0}", jobId);
                    // The name kept here is the quote-stripped log name, still carrying its
                    // separator and 8-character job ID suffix.
                    data.DocumentName = printLog.DocumentName;

                    if (Core.App.Config.ShowJobIdNotFoundError)
                    {
                        EventLogger.Error("event.printing.accounting", new string[] { printLog.DocumentName });
                    }
                }
            }
            else
            {
                data.DocumentName = printLog.DocumentName;
            }

            Int32 totalCost = 0;
            RecordData.Print printData = new RecordData.Print();

            // Without a count list there is nothing to price, so no record is made; this check
            // comes after any job lookup and delete above. Unlike the other log kinds, print
            // parsing has no try block, so exceptions here reach the caller.
            if (printLog.PrintCountList is null || printLog.PrintCountList.PrintCount is null)
            {
                Logger.General().Info(device.UniqueIdentifier, "No printlog for workflow " + printLog.WorkflowId);
                return null;
            }
            foreach (printCountType printCount in printLog.PrintCountList.PrintCount)
            {
                // Each count adds its own cost to totalCost by reference; two counts of 10
                // monochrome small pages and 2 full-color small pages give 10 × BlackSmall + 2 ×
                // FullColorSmall.
                printData = ParsePrint(printCount, prices, ref totalCost);
                data.Prints.Add(printData);
            }
            data.Cost = totalCost;            
            data.Serial = device.SerialNumber;
            data.Model = device.Model;
            data.Location = device.Location;
            data.Description = device.Description;
            data.NameForReport = device.NameForReport;


            return data;
        }

        /// <summary>
        /// Copy entries have no job to look up, so project and subproject come from the caller. The
        /// workflowId parameter is used only in log text, while the record's WorkflowID is read
        /// from the copy log.
        /// </summary>
        public RecordData CreateDataFromCopyLogEntry(copyLogEntryType copyLog, Prices prices, string project, string subproject, int workflowId)
        {
            RecordData data = new RecordData();

            data.Copies = 1;

            data.Username = user.Name;
            data.UserFullname = user.Fullname;
            data.Department = user.DepartmentName;
            IDomain domain = DataBase.DomainFactory.FindByOID(user.Login.DomainId);
            if (domain is not null)
            {
                data.DomainName = domain.Name;
            }

            data.Device = device.UniqueIdentifier;
            data.DeviceType = RecordDeviceType.Ebx;

            data.Project = project;
            data.Subproject = subproject;

            Int32 totalCost = 0;

            // Any exception while reading the entry, such as a null BasicInfo, is logged together
            // with the entry serialized as JSON, and the method returns null instead of a partial
            // record.
            try
            {
                data.WorkflowID = copyLog.WorkflowId;

                data.SubmissionTime = copyLog.BasicInfo.SubmissionTime;
                data.FinishTime = copyLog.BasicInfo.FinishTime;
                data.WorkflowError = copyLog.BasicInfo.StatusCode;

                // Checked inside the try, so a missing count list gives null with an info message
                // rather than an error log.
                if (copyLog.PrintCountList is null || copyLog.PrintCountList.PrintCount is null)
                {
                    Logger.General().Info(device.UniqueIdentifier, "No copylog for workflow " + workflowId);
                    return null;
                }

                RecordData.Print printData = new RecordData.Print();
                foreach (printCountType printCount in copyLog.PrintCountList.PrintCount)
                {
                    printData = ParsePrint(printCount, prices, ref totalCost);
                    data.Prints.Add(printData);
                }
            }
            catch (Exception ex)
            {
                Logger.General().Error(device.UniqueIdentifier, "Error while parsing copylog for workflowID: " + workflowId + " for user " + user.Name + ". CopyLog=" + Tools.ObjectToJson(copyLog) + Environment.NewLine + " Exception =" + ex);

                return null;
            }
            data.Cost = totalCost;
            data.Serial = device.SerialNumber;
            data.Model = device.Model;
            data.Location = device.Location;
            data.Description = device.Description;
            data.NameForReport = device.NameForReport;

            return data;
        }

        /// <summary>
        /// Scans are charged by original page count alone; prices apply per page and depend only on
        /// color, not on paper format.
        /// </summary>
        public RecordData CreateDataFromScanLogEntry(scanLogEntryType scanLog, Prices prices, string project, string subproject, int workflowId)
        {
            RecordData data = new RecordData();

            data.Copies = 1;

            data.Username = user.Name;
            data.UserFullname = user.Fullname;
            data.Department = user.DepartmentName;
            IDomain domain = DataBase.DomainFactory.FindByOID(user.Login.DomainId);
            if (domain is not null)
            {
                data.DomainName = domain.Name;
            }

            data.Device = device.UniqueIdentifier;
            data.DeviceType = RecordDeviceType.Ebx;
            try
            {
                data.WorkflowID = scanLog.WorkflowId;

                data.SubmissionTime = scanLog.BasicInfo.SubmissionTime;
                data.FinishTime = scanLog.BasicInfo.FinishTime;
                data.WorkflowError = scanLog.BasicInfo.StatusCode;


                data.ScanPages = scanLog.OriginalPages;


                // One color entry is enough to price the whole scan as color. Five pages with
                // modes Monochrome and FullColor cost 5 × ScanColor.
                bool isColor = false;
                if (scanLog.ColorMode is not null)
                {
                    foreach (string colorMode in scanLog.ColorMode)
                    {
                        if (colorMode == "AutoColor" || colorMode == "FullColor" || colorMode == "TwinColor")
                        {
                            isColor = true;
                        }
                    }
                }

                if (isColor)
                {
                    data.Cost = data.ScanPages * prices.ScanColor;
                }
                else
                {
                    data.Cost = data.ScanPages * prices.ScanBlack;
                }
            }
            catch (Exception ex)
            {
                Logger.General().Error(device.UniqueIdentifier, "Error while parsing scanlog for workflowID: " + workflowId + " for user " + user.Name + ". ScanLog=" + Tools.ObjectToJson(scanLog) + Environment.NewLine + " Exception =" + ex);

                return null;
            }

            // These fields are set after the try, so they are filled only once parsing has
            // succeeded.
            data.Project = project;
            data.Subproject = subproject;
            data.Serial = device.SerialNumber;
            data.Model = device.Model;
            data.Location = device.Location;
            data.Description = device.Description;
            data.NameForReport = device.NameForReport;

            return data;
        }

        /// <summary>
        /// Fax records carry only a page count; cost is fixed at zero and no price table is taken.
        /// </summary>
        public RecordData CreateDataFromFaxLogEntry(faxSentLogEntryType faxLog, string project, string subproject, int workflowId)
        {
            RecordData data = new RecordData();

            data.Copies = 1;

            data.Username = user.Name;
            data.UserFullname = user.Fullname;
            data.Department = user.DepartmentName;
            IDomain domain = DataBase.DomainFactory.FindByOID(user.Login.DomainId);
            if (domain is not null)
            {
                data.DomainName = domain.Name;
            }

            data.Device = device.UniqueIdentifier;
            data.DeviceType = RecordDeviceType.Ebx;
            try
            {
                data.WorkflowID = faxLog.WorkflowId;

                data.SubmissionTime = faxLog.BasicInfo.SubmissionTime;
                data.FinishTime = faxLog.BasicInfo.FinishTime;
                data.WorkflowError = faxLog.BasicInfo.StatusCode;


                data.FaxPages = faxLog.OriginalPages;
            }
            catch (Exception ex)
            {
                Logger.General().Error(device.UniqueIdentifier, "Error while parsing faxlog for workflowID: " + workflowId + " for user " + user.Name + ". FaxLog=" + Tools.ObjectToJson(faxLog) + Environment.NewLine + " Exception =" + ex);

                return null;
            }

            data.Project = project;
            data.Subproject = subproject;
            data.Cost = 0;
            data.Serial = device.SerialNumber;
            data.Model = device.Model;
            data.Location = device.Location;
            data.Description = device.Description;
            data.NameForReport = device.NameForReport;

            return data;
        }

        /// <summary>
        /// Erase records count their pages as EcoPages and always carry EcoReason.Empty with zero
        /// cost.
        /// </summary>
        public RecordData CreateDataFromEraseLogEntry(eraseLogEntryType eraseLog, string project, string subproject, int workflowId)
        {
            RecordData data = new RecordData();

            data.Copies = 1;

            data.Username = user.Name;
            data.UserFullname = user.Fullname;
            data.Department = user.DepartmentName;
            IDomain domain = DataBase.DomainFactory.FindByOID(user.Login.DomainId);
            if (domain is not null)
            {
                data.DomainName = domain.Name;
            }

            data.Device = device.UniqueIdentifier;
            data.DeviceType = RecordDeviceType.Ebx;
            try
            {
                data.WorkflowID = eraseLog.WorkflowId;

                data.SubmissionTime = eraseLog.BasicInfo.SubmissionTime;
                data.FinishTime = eraseLog.BasicInfo.FinishTime;
                data.WorkflowError = eraseLog.BasicInfo.StatusCode;

                data.EcoPages = eraseLog.OriginalPages;
            }
            catch (Exception ex)
            {
                Logger.General().Error(device.UniqueIdentifier, "Error while parsing eraseLog for workflowID: " + workflowId + " for user " + user.Name + ". EraseLog=" + Tools.ObjectToJson(eraseLog) + Environment.NewLine + " Exception =" + ex);

                return null;
            }

            data.Reason = EcoReason.Empty;
            data.Project = project;
            data.Subproject = subproject;
            data.Cost = 0;
            data.Serial = device.SerialNumber;
            data.Model = device.Model;
            data.Location = device.Location;
            data.Description = device.Description;
            data.NameForReport = device.NameForReport;

            return data;
        }

        #region Private Methods

        /// <summary>
        /// Builds one print line from a device count and adds its price to cost; the returned line
        /// itself has no price field.
        /// </summary>
        private RecordData.Print ParsePrint(printCountType printCount, Prices prices, ref Int32 cost)

        {
            RecordData.Print data = new RecordData.Print();

            data.Pages = printCount.Pages;

            // A paper size that does not parse falls back to the configured default format, and
            // that resolved format later decides large or small pricing.
            data.Format = EnumUtil.Parse(printCount.PrintInfo.PaperSize, PaperFormat.Unknown);
            if (data.Format == PaperFormat.Unknown)
            {
                data.Format = Core.App.Config.DefaultPaperFormat;
            }

            // An unparsable color string becomes FullColor, and a string that parses to Unknown is
            // changed to FullColor below, so the stored mode is never Unknown.
            data.ColorMode = EnumUtil.Parse(printCount.PrintInfo.ColorMode, RecordColorMode.FullColor);

            if (data.ColorMode == RecordColorMode.Unknown)
            {
                Logger.System().Info("Colormode \"Unknown\" will be changed to \"FullColor\"");
                data.ColorMode = RecordColorMode.FullColor;
            }
            // Only the exact string "Duplex" counts as duplex; any other value, including null,
            // gives false.
            data.Duplex = printCount.PrintInfo.Duplex == "Duplex";

            // Large format means the resolved format is in the configured large-format list; three
            // monochrome pages in such a format add 3 × BlackLarge.
            bool isLargeFormat = Core.App.Config.EbxLargeFormats.Contains(data.Format);

            // The raw color string is parsed again here instead of reading data.ColorMode. An
            // unparsable value and "Unknown" both land in the default branch, so they are priced
            // as full color, which matches the mode stored above.
            switch (EnumUtil.Parse(printCount.PrintInfo.ColorMode, RecordColorMode.FullColor))
            {
                case RecordColorMode.Monochrome:
                case RecordColorMode.GrayScale4bit:
                case RecordColorMode.GrayScale8bit:
                    cost += printCount.Pages * (isLargeFormat ? prices.BlackLarge : prices.BlackSmall);
                    break;
                // Erasable blue and twin color have their own price pairs; every other mode uses
                // the full-color prices.
                case RecordColorMode.ErasableBlue:
                    cost += printCount.Pages * (isLargeFormat ? prices.ErasableBlueLarge : prices.ErasableBlueSmall);
                    break;
                case RecordColorMode.TwinColor:
                    cost += printCount.Pages * (isLargeFormat ? prices.TwinColorLarge : prices.TwinColorSmall);
                    break;
                default:
                    cost += printCount.Pages * (isLargeFormat ? prices.FullColorLarge : prices.FullColorSmall);
                    break;
            }

            return data;
        }

        #endregion
    }
}
