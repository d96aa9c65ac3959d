/*
 * Turns job statistics reported by an HP device into RecordData accounting records for one user on
 * one device, either for print and copy jobs or for scan jobs. The constructor fixes the user,
 * possibly swapping a multi-user copy for its template account, and the device. Both public
 * methods read these to fill the user, domain, device and project fields. The print path recovers
 * a job id from the tail of the device job name, looks up the stored job, and sums a cost over
 * each printed sheet set through ParsePrintedSheetSet, which adds into a cost shared by reference.
 * The scan path prices the total scanned sheets by job type.
 */
using quaravan.Core.App;
using quaravan.Core.Hp;
using quaravan.Core.Misc;
using quaravan.Core.DB;
using quaravan.Core.DB.PriceTable;
using quaravan.Core.Util;
using quaravan.ToolBox.Misc;
using OXPd.Domain.Statistics;
using System;
using quaravan.Hp.EventHandler.Log;


namespace quaravan.Hp.EventHandler
{
    internal sealed class HpStatisticsConverter
    {
        private IUser user;
        private IDevice device;

        /// <summary>
        /// The template account replaces the user for every later record only when the user is a
        /// multi-user copy with a template and the config flag is on. If the template lookup finds
        /// nothing, the original user stays.
        /// </summary>
        public HpStatisticsConverter(IUser user, IDevice device)
        {
            if (user.IsMultiUserCopy && user.MultiUserTemplate != null && quaravan.Core.App.Config.ChromeMultiUsersAccountAsTemplate)
            {
                var template = DataBase.UserFactory.FindByOID(user.MultiUserTemplate);

                if (template != null)
                {
                    Logger.System().Info("MultiUser accounting will be changed from user " + user.Name + " to template " + template.Name);
                    user = template;
                }
            }
            this.user = user;
            this.device = device;
        }

        /// <summary>
        /// Builds one print or copy record. It returns null when the job owner for a printope
        /// replacement can't be found, when printInfo is missing, or when parsing the sheet sets
        /// throws.
        /// </summary>
        public RecordData CreateDataFromPrintOperationLog(JobStatisticsData jobStatisticsData, string hpGuid, IPriceTable priceTable, RecordType recordType, out IJob job)
        {
            RecordData rd = new RecordData();
            job = null;
            rd.Copies = 1;
            rd.Username = user.Name;
            rd.UserFullname = user.Fullname;
            rd.Department = user.DepartmentName;
            IDomain domain = DataBase.DomainFactory.FindByOID(user.Login.DomainId);
            if (domain != null)
            {
                rd.DomainName = domain.Name;
            }
            rd.Device = device.IpAddress;
            rd.DeviceType = RecordDeviceType.HP;
            rd.WorkflowID = hpGuid;
            rd.SubmissionTime = jobStatisticsData.jobInfo.jobStartedTimestamp.time;
            rd.FinishTime = jobStatisticsData.jobInfo.jobDoneTimestamp.time;
            // Names of 9 characters or fewer skip job matching and become the document name whole.
            // Longer names are read as a document name, one separator character and an 8-character
            // job id.
            if (jobStatisticsData.jobInfo.deviceJobName != null && jobStatisticsData.jobInfo.deviceJobName.Length > 9)
            {
                if (jobStatisticsData.jobInfo.deviceJobName.StartsWith("\""))
                {
                    // The quote stripping writes back into the caller's jobInfo, so the passed-in
                    // statistics object is changed.
                    jobStatisticsData.jobInfo.deviceJobName = jobStatisticsData.jobInfo.deviceJobName.Substring(1);
                }
                if (jobStatisticsData.jobInfo.deviceJobName.EndsWith("\""))
                {
                    jobStatisticsData.jobInfo.deviceJobName = jobStatisticsData.jobInfo.deviceJobName.Substring(0, jobStatisticsData.jobInfo.deviceJobName.Length - 1);
                }
                // Example: "\"report.pdf_AB12CD34\"" becomes "report.pdf_AB12CD34" (19 chars), so
                // the document name is "report.pdf" and the job id is "AB12CD34". Math.Max keeps
                // the start index from going negative when stripping leaves fewer than 9
                // characters.
                rd.DocumentName = jobStatisticsData.jobInfo.deviceJobName.Substring(0, Math.Max(0, jobStatisticsData.jobInfo.deviceJobName.Length - 9));
                string jobId = jobStatisticsData.jobInfo.deviceJobName.Substring(jobStatisticsData.jobInfo.deviceJobName.Length - 8);
                rd.JobId = jobId;
                job = DataBase.JobFactory.FindByJobId(jobId);
                if (job != null)
                {
                    // The name comparison ignores case. When the shared printope account printed
                    // and the setting is on, the record is charged to the owner of the stored job
                    // instead. If that owner is missing, the whole record is dropped.
                    if (Config.AccountPrintOpe && user.Name.ToLower() == Common.Printope.ToLower())
                    {
                        // a colleague has printed using "printope". Change the user account with the one that has sent the job to the solution
                        IUser jobUser = DataBase.UserFactory.FindByOID(job.UserOid);
                        if (jobUser == null)
                        {
                            Logger.General().Error(device.IpAddress, "Can't find user " + Common.Printope + ". " + jobStatisticsData.jobInfo.deviceJobName + " will not be accounted.");
                            return null;
                        }
                        Logger.General().Info(device.IpAddress, "Replaced " + Common.Printope + " with " + jobUser.Name + " for " + jobStatisticsData.jobInfo.deviceJobName);
                        rd.Username = jobUser.Name;
                        rd.UserFullname = jobUser.Fullname;
                        rd.Department = jobUser.DepartmentName;
                        IDomain jobDomain = DataBase.DomainFactory.FindByOID(jobUser.Login.DomainId);
                        if (jobDomain != null)
                        {
                            rd.DomainName = jobDomain.Name;
                        }
                    }

                    // The stored job's document name replaces the one parsed from the device job
                    // name.
                    rd.DocumentName = job.DocumentName;
                    rd.Project = job.ProjectName;
                    rd.Subproject = job.SubprojectName;
                    rd.ScriptConvertToDuplex = job.ScriptConvertToDuplex;
                }
                else
                {
                    // A missing job is only logged. The record is still built with the parsed
                    // name, the device user and the user's last project.
                    Logger.General().Error(device.IpAddress, "Can't find job for id " + hpGuid + " jobId=" + jobId);
                    if (quaravan.Core.App.Config.ShowJobIdNotFoundError)
                    {
                        EventLogger.Error("event.printing.accounting", new string[1] { jobStatisticsData.jobInfo.deviceJobName });
                    }
                }
            }
            else
            {
                rd.DocumentName = jobStatisticsData.jobInfo.deviceJobName;
            }
            // Without a matched job, or when the job carries no project, the record carries the
            // user's last project settings.
            if (job == null || string.IsNullOrEmpty(job.ProjectName))
            {
                rd.Project = user.ProjectSettings.LastProject;
                rd.Subproject = user.ProjectSettings.LastSubproject;
            }

            // Each sheet set adds its price into this total through the ref parameter.
            int cost = 0;

            // This check runs after the job lookup, so the job out parameter can already be set
            // even though null is returned.
            if (jobStatisticsData.printInfo == null)
            {
                Logger.General().Info(device.IpAddress, "jobStatisticsData.printInfo=null HpGuid=" + hpGuid + " for user " + user.Name);
                return null;
            }

            // An exception from any sheet set discards the whole record, including the prints
            // already added.
            try
            {
                RecordData.Print print = new RecordData.Print();
                foreach (PrintedSheetSet printedSheetSet in jobStatisticsData.printInfo.printedSheetInfo.printedSheetSets)
                {
                    print = ParsePrintedSheetSet(printedSheetSet, priceTable, ref cost, recordType);
                    rd.Prints.Add(print);
                }
            }
            catch (Exception e)
            {
                Logger.General().Error(device.IpAddress, "Error while parsing JobStatisticsData for HpGuid: " + hpGuid + " for user " + user.Name + ". JobStatisticsData=" + Tools.ObjectToJson(jobStatisticsData) + Environment.NewLine + " Exception =" + e);
                return null;
            }

            rd.Cost = cost;
            rd.Serial = device.SerialNumber;
            rd.Model = device.Model;
            rd.Location = device.Location;
            rd.Description = device.Description;
            rd.NameForReport = device.NameForReport;

            return rd;
        }

        /// <summary>
        /// Builds one scan record. The scan record has no job lookup, and any exception while
        /// reading the statistics or pricing yields null.
        /// </summary>
        public RecordData CreateDataFromScanOperationLog(JobStatisticsData jobStatisticsData, string hpGuid, IPriceTable priceTable, HpJobType hpJobType)
        {
            RecordData rd = new RecordData();
            rd.Copies = 1;
            rd.Username = user.Name;
            rd.UserFullname = user.Fullname;
            rd.Department = user.DepartmentName;
            IDomain domain = DataBase.DomainFactory.FindByOID(user.Login.DomainId);
            if (domain != null)
            {
                rd.DomainName = domain.Name;
            }
            rd.Device = device.IpAddress;
            rd.DeviceType = RecordDeviceType.HP;
            try
            {
                rd.WorkflowID = hpGuid;
                rd.SubmissionTime = jobStatisticsData.jobInfo.jobStartedTimestamp.time;
                rd.FinishTime = jobStatisticsData.jobInfo.jobDoneTimestamp.time;

                // The job's done status is stored as text in WorkflowError.
                rd.WorkflowError = jobStatisticsData.jobInfo.jobDoneStatus.ToString();
                if (jobStatisticsData.scanInfo != null)
                {
                    // A missing scanInfo counts as zero scanned pages. That zero is still passed
                    // to the price calculator for the two priced scan types.
                    rd.ScanPages = (int)jobStatisticsData.scanInfo.totalSheets;
                }
                else
                {
                    rd.ScanPages = 0;
                }

                // Only SCAN_4_MAIL and SCAN_4_NET are priced; any other job type adds no cost.
                if (hpJobType == HpJobType.SCAN_4_MAIL)
                {
                    rd.Cost += new PriceCalculator().GetScan4MailPriceTallezo(priceTable, rd.ScanPages);
                }
                else if (hpJobType == HpJobType.SCAN_4_NET)
                {
                    rd.Cost += new PriceCalculator().GetScan4NetPriceTallezo(priceTable, rd.ScanPages);
                }
            }
            catch (Exception e)
            {
                Logger.General().Error(device.IpAddress, "Error while parsing scanlog for hpGuid: " + hpGuid + " for user " + user.Name + ". ScanLog=" + Tools.ObjectToJson(jobStatisticsData) + Environment.NewLine + " Exception =" + e);
                return null;
            }
            // Scans always take the user's last project settings, since no stored job is matched
            // here.
            rd.Project = user.ProjectSettings.LastProject;
            rd.Subproject = user.ProjectSettings.LastSubproject;
            rd.Serial = device.SerialNumber;
            rd.Model = device.Model;
            rd.Location = device.Location;
            rd.Description = device.Description;
            rd.NameForReport = device.NameForReport;
            return rd;
        }

        /// <summary>
        /// Converts one printed sheet set into a Print entry. Its price is added to the caller's
        /// running cost.
        /// </summary>
        private RecordData.Print ParsePrintedSheetSet(PrintedSheetSet printedSheetSet, IPriceTable priceTable, ref int cost, RecordType recordType)
        {
            RecordData.Print print = new RecordData.Print();
            print.Pages = (int)printedSheetSet.count;
            print.Format = HpTools.ConvertFromHpMediaSize(printedSheetSet.mediaSizeId);
            // An unrecognised HP media size falls back to the configured default paper format, so
            // the price lookup always gets a known format.
            if (print.Format == PaperFormat.Unknown)
            {
                print.Format = Config.DefaultPaperFormat;
            }
            // Sheets count as color only when the device is a color device and the front
            // impression is classified as color. On monochrome devices every sheet is monochrome
            // and print.Color is never set true.
            if (device.IsColor)
            {
                if (printedSheetSet.frontImpressionClassification == ImpressionClassification.Color)
                {
                    print.ColorMode = quaravan.ToolBox.Misc.RecordColorMode.FullColor;
                    print.Color = true;
                }
                else
                {
                    print.ColorMode = quaravan.ToolBox.Misc.RecordColorMode.Monochrome;
                }
            }
            else
            {
                print.ColorMode = quaravan.ToolBox.Misc.RecordColorMode.Monochrome;
            }
            print.Duplex = (printedSheetSet.plex == Plex.Duplex);

            // Copy records are priced with the copy price and every other record type with the
            // print price. Each result is cast to int before it is added, so any fractional part
            // of a set's price is dropped.
            if (recordType == RecordType.Copy)
            {
                cost += (int)new PriceCalculator().GetCopyPriceTallezo(priceTable, print.Pages, 1, print.Color, print.Format);
            }
            else
            {
                cost += (int)new PriceCalculator().GetPrintPriceTallezo(priceTable, print.Pages, 0, 0, 1, print.Color, print.Format);
            }
            return print;
        }
    }
}
