/*
 * Turns Lexmark job statistics into RecordData accounting records for one user and one device,
 * both fixed when the converter is built. Each Create method fills in who ran the job, which
 * device it ran on, start and finish times and project. It then adds the page counts and cost for
 * its job kind. Print and copy logs pass each side through ParsePrint, which adds to a running
 * cost by ref, and then fold sides that match into shared Print entries. The print path also finds
 * the stored job by an id at the end of the job name, copies its data and deletes it.
 * CreateDataFromFaxReceivedOperationLog overwrites the shared user field that every other method
 * reads.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using static quaravan.Core.Util.PriceCalculator;
using quaravan.Lexmark.Service;
using quaravan.ToolBox.Logger;
using quaravan.ToolBox.Misc;
using System;
using System.Linq;

namespace quaravan.Lexmark.Misc
{
    /// <summary>
    /// Holds the accounting identity and device for one session; every Create method reads both
    /// fields, and ParsePrint also reads the device for color support and logging.
    /// </summary>
    internal sealed class LexmarkJobStatsConverter
    {
        /// <summary>
        /// Account that records are charged to; chosen in the constructor and reassigned by
        /// CreateDataFromFaxReceivedOperationLog.
        /// </summary>
        private IUser user;
        private IDevice device;


        /// <summary>
        /// When the user is a multi-user copy with a template, and
        /// Config.ChromeMultiUsersAccountAsTemplate is on, accounting goes to the template account
        /// instead; if the template lookup returns null, the original user is kept.
        /// </summary>
        public LexmarkJobStatsConverter(IUser user, IDevice device)
        {

            if (user.IsMultiUserCopy && user.MultiUserTemplate != null && Config.ChromeMultiUsersAccountAsTemplate) {
                IUser template = DataBase.UserFactory.FindByOID(user.MultiUserTemplate);
                if (template != null) {
                    Logger.System().Info("MultiUser accounting will be changed from user " + user.Name + " to template " + template.Name);
                    user = template;
                }
            }
            this.user = user;
            this.device = device;
        }

        //PrintOperationLog
        public RecordData CreateDataFromPrintOperationLog (LexmarkJobStats jobStats, Prices prices)
        {
            // Copies is always 1 here; page counts live in the Print entries, so each printed side
            // adds one page rather than scaling by copies.
            RecordData accountingData = new RecordData ();

            accountingData.Copies = 1;
            accountingData.Username = user.Name;
            accountingData.UserFullname = user.Fullname;
            accountingData.Department = user.DepartmentName;
            // Domain name is filled only if the user's login domain is found, otherwise DomainName
            // is left unset.
            IDomain domain = DataBase.DomainFactory.FindByOID (user.Login.DomainId);
            if (domain != null) {
                accountingData.DomainName = domain.Name;
            }

            string deviceId = device.UniqueIdentifier;

            accountingData.Device = deviceId;
            accountingData.DeviceType = RecordDeviceType.Esf;
            accountingData.WorkflowID = jobStats.jobID;
            // Device times are milliseconds since the Unix epoch, converted to UTC by
            // FromUnixTime.
            accountingData.SubmissionTime = FromUnixTime (jobStats.startTime);
            accountingData.FinishTime = FromUnixTime (jobStats.finishTime);

            //User project & subproject
            accountingData.Project = user.ProjectSettings.LastProject;
            // The user's last project is only a default; a stored job with a non-empty ProjectName
            // overrides it below.
            accountingData.Subproject = user.ProjectSettings.LastSubproject;

            //Find Job by JobId
            if (jobStats.jobName != null && jobStats.jobName.Length > 9 && jobStats.jobName.Trim ('"').Length > 8) {
                // Quotes are stripped first so the fixed-width id is cut from the real end of the
                // name. The length check above ignores the quotes, so the stripped name still
                // holds the 9 characters cut below.
                if (jobStats.jobName.StartsWith ("\"")) {
                    // Only one quote is removed from each end, so a name with doubled quotes keeps
                    // the inner ones.
                    jobStats.jobName = jobStats.jobName.Substring (1);
                }
                if (jobStats.jobName.EndsWith ("\"")) {
                    jobStats.jobName = jobStats.jobName.Substring (0, jobStats.jobName.Length - 1);
                }

                // The name ends in one separator character followed by an 8-character job id. For
                // example, "report.pdf_12345678" has length 19, so DocumentName takes the first 10
                // characters, "report.pdf", and the separator at index 10 is dropped.
                accountingData.DocumentName = jobStats.jobName.Substring (0, jobStats.jobName.Length - 9);
                // Takes the last 8 characters as the id; in the example above this gives
                // "12345678", which is used as the database lookup key.
                string jobId = jobStats.jobName.Substring (jobStats.jobName.Length - 8);
                accountingData.JobId = jobId;

				// If no job matches, the record keeps the document name cut from the job name and
				// has no creator type or job size.
				IJob job = DataBase.JobFactory.FindByJobId (jobId);
                if (job != null) {
                    accountingData.CreatorType = job.Creator;
                    accountingData.JobSize = job.Size;

                    // In cloud mode the uploaded size is added to the record unless the print is
                    // marked to keep or the job came from the client service.
                    if (Config.CloudMode && (job.PrintOrNull == null || !job.PrintOrNull.Keep) && job.Creator != CreatorType.CLIENT_SERVICE) {
                        accountingData.AddUploadJobSize = true;
                    }

                    // Jobs released under the shared Printope account (name compared
                    // case-insensitively) are charged to the job's real owner when AccountPrintOpe
                    // is set.
                    if (Config.AccountPrintOpe && user.Name.ToLower () == Common.Printope.ToLower ()) {
                        IUser user = DataBase.UserFactory.FindByOID (job.UserOid);
                        if (user == null) {
                            Logger.General().Error(deviceId, "Can't find user " + Common.Printope + ". " + jobStats.jobName + " will not be accounted.");
                            // Returning here happens before the Delete below, so the stored job
                            // stays in the database when its owner cannot be found.
                            return null;
                        }

                        Logger.General().Info(deviceId, "Replaced " + Common.Printope + " with " + user.Name + " for " + jobStats.jobName);
                        accountingData.Username = user.Name;
                        accountingData.UserFullname = user.Fullname;
                        accountingData.Department = user.DepartmentName;
                        IDomain ownerDomain = DataBase.DomainFactory.FindByOID (user.Login.DomainId);
                        if (ownerDomain != null) {
                            accountingData.DomainName = ownerDomain.Name;
                        }
                    }

                    // The stored document name replaces the one cut from the job name.
                    accountingData.DocumentName = job.DocumentName;
                    // Project and subproject are copied together; the job's subproject is taken
                    // even if it is empty, as long as ProjectName is set.
                    if (!string.IsNullOrEmpty (job.ProjectName)) {
                        accountingData.Project = job.ProjectName;
                        accountingData.Subproject = job.SubprojectName;
                    }
                    accountingData.ScriptConvertToDuplex = job.ScriptConvertToDuplex;

                    // Deleting the job means a second log carrying the same id finds nothing and
                    // takes the error branch.
                    DataBase.JobFactory.Delete (job);

                    Logger.General().Info(deviceId, "JobId " + jobId + " (" + job.DocumentName + ") for workflow ID " + jobStats.jobName + " found in DB and was deleted.");
                } else {
                    // With ShowJobIdNotFoundError set, a missing job also raises an event-log
                    // error named by the full job name.
                    Logger.General().Error(deviceId, "Can't find job for id {0}", jobId);
                    if (Config.ShowJobIdNotFoundError) {
                        EventLogger.Error("event.printing.accounting", jobStats.jobName);
                    }
                }

            } else {
                accountingData.DocumentName = jobStats.jobName;
            }

            int totalCost = 0;
            RecordData.Print print = new RecordData.Print ();
            // This check comes after the job lookup, so a log without prints still deletes the
            // matched job and then returns null.
            if (jobStats.prints == null ||jobStats.prints.Count == 0) {
                Logger.General().Error(deviceId, "No prints for jobID " + jobStats.jobID);
                return null;
            }
            //Sides
            foreach (LexmarkPrintSide printside in jobStats.prints) {
                // Each side adds its own price to totalCost, whether or not it is merged into an
                // existing entry below.
                print = ParsePrint (printside, prices, ref totalCost);

                //Merge prices if the same
                bool merged = false;
                // Sides that agree on color, color mode, duplex and format share one entry. For
                // example, three simplex A4 monochrome sides and one simplex A4 full-color side
                // give two entries, with 3 and 1 pages.
                foreach (RecordData.Print p in accountingData.Prints) {
                    if (p.Color == print.Color
                        && p.ColorMode == print.ColorMode
                        && p.Duplex == print.Duplex
                        && p.Format == print.Format) {
                        p.Pages += print.Pages;
                        merged = true;
                        break;
                    }
                }

                // The first side of a new combination becomes an entry of its own with Pages 1.
                if (!merged) {
                    accountingData.Prints.Add (print);
                }
            }

            //total cost
            accountingData.Cost = totalCost;
            // Device details are copied last, only on the success path.
            accountingData.Serial = device.SerialNumber;
            accountingData.Model = device.Model;
            accountingData.Location = device.Location;
            accountingData.Description = device.Description;
            accountingData.NameForReport = device.NameForReport;

            return accountingData;
        }

        //CopyOperationLog
        public RecordData CreateDataFromCopyOperationLog (LexmarkJobStats jobStats, Prices prices)
        {
            // Builds the record the same way as the print path, but there is no job-name lookup
            // and no job deletion.
            RecordData accountingData = new RecordData ();

            accountingData.Copies = 1;
            accountingData.Username = user.Name;
            accountingData.UserFullname = user.Fullname;
            accountingData.Department = user.DepartmentName;
            IDomain domain = DataBase.DomainFactory.FindByOID (user.Login.DomainId);
            if (domain != null) {
                accountingData.DomainName = domain.Name;
            }
            string deviceId = device.UniqueIdentifier;
            accountingData.Device = deviceId;
            accountingData.DeviceType = RecordDeviceType.Esf;

            //User project & subproject
            accountingData.Project = user.ProjectSettings.LastProject;
            accountingData.Subproject = user.ProjectSettings.LastSubproject;

            int totalCost = 0;
            // Any exception while reading times or sides, such as a null coverage entry, is logged
            // together with the whole log as JSON, and the method returns null.
            try
            {
                accountingData.WorkflowID = jobStats.jobID;
                accountingData.SubmissionTime = FromUnixTime(jobStats.startTime);
                accountingData.FinishTime = FromUnixTime(jobStats.finishTime);

                // An empty copy log is logged at Info level rather than Error and gives null.
                if (jobStats.prints == null || jobStats.prints.Count == 0)
                {
                    Logger.General().Info(deviceId, "No copylog for jobID " + jobStats.jobID);
                    return null;
                }
                RecordData.Print print = new RecordData.Print();
                //Sides
                foreach (LexmarkPrintSide printside in jobStats.prints) {
                    print = ParsePrint (printside, prices, ref totalCost);

                    //Merge prices if the same
                    bool merged = false;
                    foreach (RecordData.Print p in accountingData.Prints) {
                        if (p.Color == print.Color
                            && p.ColorMode == print.ColorMode
                            && p.Duplex == print.Duplex
                            && p.Format == print.Format) {
                            p.Pages += print.Pages;
                            merged = true;
                            break;
                        }
                    }

                    if (!merged) {
                        accountingData.Prints.Add (print);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.General().Error(deviceId, 
                    "Error while parsing copylog for jobID: " + jobStats.jobID + " for user " + user.Name + ". " +
                    "CopyLog=" + Tools.ObjectToJson(jobStats) + Environment.NewLine + " Exception =" + ex);
                return null;
            }
            //total cost
            accountingData.Cost = totalCost;

            accountingData.Serial = device.SerialNumber;
            accountingData.Model = device.Model;
            accountingData.Location = device.Location;
            accountingData.Description = device.Description;
            accountingData.NameForReport = device.NameForReport;

            return accountingData;
        }



        //ScanOperationLog
        public RecordData CreateDataFromScanOperationLog(LexmarkJobStats jobStats, Prices prices)
        {
            // Scan cost uses the scan prices and adds to accountingData.Cost directly; no Print
            // entries are created.
            RecordData accountingData = new RecordData();

            accountingData.Copies = 1;
            accountingData.Username = user.Name;
            accountingData.UserFullname = user.Fullname;
            accountingData.Department = user.DepartmentName;
            IDomain domain = DataBase.DomainFactory.FindByOID(user.Login.DomainId);
            if (domain != null)
            {
                accountingData.DomainName = domain.Name;
            }
            string deviceId = device.UniqueIdentifier;
            accountingData.Device = deviceId;
            accountingData.DeviceType = RecordDeviceType.Esf;

            try
            {
                accountingData.WorkflowID = jobStats.jobID;
                accountingData.SubmissionTime = FromUnixTime(jobStats.startTime);
                accountingData.FinishTime = FromUnixTime(jobStats.finishTime);

                // ScanPages is the number of scan sides; a null scans list throws here and is
                // handled by the catch below, which returns null.
                accountingData.ScanPages = jobStats.scans.Count;
                if (jobStats.scans != null)
                {
                    foreach (LexmarkScanSide scanSide in jobStats.scans)
                    {
                        // Color and "unknown" sides, compared case-insensitively, are both charged
                        // the color rate. For example, two "Color" sides and one "Gray" side cost
                        // 2 × ScanColor + ScanBlack. A null colorType throws and the method
                        // returns null.
                        if (scanSide.colorType.ToLowerInvariant().Equals("color") || scanSide.colorType.ToLowerInvariant().Equals("unknown"))
                        {
                            accountingData.Cost += prices.ScanColor;
                        }
                        else
                        {
                            accountingData.Cost += prices.ScanBlack;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.General().Error(deviceId, "Error while parsing scanlog for jobID: " + jobStats.jobID + " for user " + user.Name + ". " +
                    "ScanLog=" + Tools.ObjectToJson(jobStats) + Environment.NewLine +
                    " Exception =" + ex);
                return null;
            }
            //User project & subproject
            accountingData.Project = user.ProjectSettings.LastProject;
            accountingData.Subproject = user.ProjectSettings.LastSubproject;


            accountingData.Serial = device.SerialNumber;
            accountingData.Model = device.Model;
            accountingData.Location = device.Location;
            accountingData.Description = device.Description;
            accountingData.NameForReport = device.NameForReport;

            return accountingData;
        }

        //FaxOperationLog
        public RecordData CreateDataFromFaxOperationLog(LexmarkJobStats jobStats)
        {
            // Fax records count pages only and are never charged.
            RecordData accountingData = new RecordData();

            accountingData.Copies = 1;
            accountingData.Username = user.Name;
            accountingData.UserFullname = user.Fullname;
            accountingData.Department = user.DepartmentName;
            IDomain domain = DataBase.DomainFactory.FindByOID(user.Login.DomainId);
            if (domain != null)
            {
                accountingData.DomainName = domain.Name;
            }
            string deviceId = device.UniqueIdentifier;
            accountingData.Device = deviceId;
            accountingData.DeviceType = RecordDeviceType.Esf;

            try
            {
                accountingData.WorkflowID = jobStats.jobID;
                accountingData.SubmissionTime = FromUnixTime(jobStats.startTime);
                accountingData.FinishTime = FromUnixTime(jobStats.finishTime);

                // Pages are the sum of scanned and printed sides. If either list is null, the
                // exception is caught and the method returns null.
                accountingData.FaxPages = jobStats.scans.Count + jobStats.prints.Count;
            }
            catch (Exception ex)
            {
                Logger.General().Error(deviceId, "Error while parsing faxlog: for user " + user.Name + Environment.NewLine +
                    " Exception =" + ex);
                return null;
            }
            //User project & subproject
            accountingData.Project = user.ProjectSettings.LastProject;
            accountingData.Subproject = user.ProjectSettings.LastSubproject;

            accountingData.Cost = 0;

            accountingData.Serial = device.SerialNumber;
            accountingData.Model = device.Model;
            accountingData.Location = device.Location;
            accountingData.Description = device.Description;
            accountingData.NameForReport = device.NameForReport;

            return accountingData;
        }

        //FaxReceivedOperationLog
        public RecordData CreateDataFromFaxReceivedOperationLog(LexmarkJobStats jobStats)
        {
            RecordData accountingData = new RecordData();

            accountingData.Copies = 1;
            
            try
            {
                // Assigns the shared user field, so later calls on this converter account to this
                // result. If the lookup throws, the previous user stays; if it returns null, the
                // record is filed under "FaxReceive".
                user = DataBase.UserFactory.FindByOID(Config.AccountingUserFaxReceived);
            }
            catch (Exception) { }
            // With no account found, only Username is set; the name, department, domain and
            // project fields stay empty.
            if (user == null)
            {
                accountingData.Username = "FaxReceive";
            }
            else
            {
                accountingData.Username = user.Name;
                accountingData.UserFullname = user.Fullname;
                accountingData.Department = user.DepartmentName;
                IDomain domain = DataBase.DomainFactory.FindByOID(user.Login.DomainId);
                if (domain != null)
                {
                    accountingData.DomainName = domain.Name;
                }
            }

            string deviceId = device.UniqueIdentifier;
            accountingData.Device = deviceId;
            accountingData.DeviceType = RecordDeviceType.Esf;

            try
            {
                accountingData.WorkflowID = jobStats.jobID;
                accountingData.SubmissionTime = FromUnixTime(jobStats.startTime);
                accountingData.FinishTime = FromUnixTime(jobStats.finishTime);

                // Same page count as a sent fax: scanned plus printed sides, and a null list leads
                // to a null result.
                accountingData.FaxPages = jobStats.scans.Count + jobStats.prints.Count;
            }
            catch (Exception ex)
            {
                Logger.General().Error(deviceId,
                    "Error while parsing faxlog: for user " + accountingData.Username + Environment.NewLine +
                    " Exception =" + ex);
                return null;
            }
            //User project & subproject
            if (user != null)
            {
                accountingData.Project = user.ProjectSettings.LastProject;
                accountingData.Subproject = user.ProjectSettings.LastSubproject;
            }

            accountingData.Cost = 0;

            accountingData.Serial = device.SerialNumber;
            accountingData.Model = device.Model;
            accountingData.Location = device.Location;
            accountingData.Description = device.Description;
            accountingData.NameForReport = device.NameForReport;

            return accountingData;
        }

        /// <summary>
        /// Prices one printed side and returns it as a one-page Print entry. The price is added to
        /// cost through the ref parameter, so callers get the total cost separately from the merged
        /// entries.
        /// </summary>
        private RecordData.Print ParsePrint (LexmarkPrintSide printSide, Prices prices, ref int cost)
        {
            RecordData.Print print = new RecordData.Print ();

            print.Pages = 1;
            // Media sizes that are not mapped come back as Unknown and are replaced with
            // Config.DefaultPaperFormat, so every entry has a concrete format.
            print.Format = ConvertPaperSize (printSide.mediaSize, device.UniqueIdentifier);
            if (print.Format == PaperFormat.Unknown) {
                print.Format = Config.DefaultPaperFormat;
            }
            // Coverage is read only on color devices, and a monochrome device is always charged
            // the black rate.
            if (device.IsColor) {
                print.ColorMode = ConvertPrintSideColorMode (printSide.coverageInfo);
            } else {
                print.ColorMode = RecordColorMode.Monochrome;
            }

            //colormod sometimes Unknown when pages are black, so we force it to fullcolor
            if (print.ColorMode == RecordColorMode.Unknown) {
                Logger.System().Info("Colormode \"Unknown\" will be changed to \"FullColor\"");
                print.ColorMode = RecordColorMode.FullColor;
            }

            print.Duplex = printSide.isDuplex;
			// Formats listed in Config.EsfLargeFormats take the large price. For example, an A3
			// full-color side with A3 in that list adds FullColorLarge.
			bool largeFormat = Config.EsfLargeFormats.Contains(print.Format);
			switch (print.ColorMode) {
                case RecordColorMode.Monochrome:
                case RecordColorMode.GrayScale8bit:
                case RecordColorMode.GrayScale4bit:
					cost += largeFormat ? prices.BlackLarge : prices.BlackSmall;
                    break;
                case RecordColorMode.TwinColor:
                case RecordColorMode.MonoColor:
					cost += largeFormat ? prices.TwinColorLarge : prices.TwinColorSmall;
                    break;
                default:
                    // FullColor and all other colormodes
					cost += largeFormat ? prices.FullColorLarge : prices.FullColorSmall;
                    break;
            }

            return print;
        }

        /// <summary>
        /// Maps the device's media size names to PaperFormat. Any other value is logged against the
        /// device and returns Unknown.
        /// </summary>
        private PaperFormat ConvertPaperSize (string paperSize, string ipOrSerial )
        {
            switch (paperSize) {
                case "ISO_A3":
                    return PaperFormat.A3;
                case "ISO_A4":
                    return PaperFormat.A4;
                case "ISO_A5":
                    return PaperFormat.A5;
                case "LEGAL":
                    return PaperFormat.Legal;
                case "LETTER":
                    return PaperFormat.Letter;
                case "TABLOID":
                    return PaperFormat.Tabloid;
                default:
                    Logger.General ().Error (ipOrSerial, "unknown paperSize '{0}'", paperSize);
                    return PaperFormat.Unknown;
            }
        }

        /// <summary>
        /// Any non-zero cyan, magenta or yellow coverage makes the side full color; black coverage
        /// is not looked at. For example, cyan 0, magenta 0, yellow 0.1 gives FullColor.
        /// </summary>
        private RecordColorMode ConvertPrintSideColorMode (LexmarkPrintSideCoverageInfo coverage)
        {
            if (coverage.cyan == 0 && coverage.magenta == 0 && coverage.yellow == 0) {
                return RecordColorMode.Monochrome;
            } else {
                return RecordColorMode.FullColor;
            }
        }

        /// <summary>
        /// Treats the value as milliseconds, not seconds; for example, 1000 gives one second after
        /// the epoch.
        /// </summary>
        public DateTime FromUnixTime (long unixTimeMillis)
        {
            DateTime epoch = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Kind stays Utc, so callers that need local time must convert it themselves.
            return epoch.AddMilliseconds (unixTimeMillis);
        }
    }
}
