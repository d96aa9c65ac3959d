/*
 * Records print, copy, scan, fax and erase jobs against a user's quota and balance, and stores
 * them as database records. The constructor fixes which user is charged; each Record method then
 * runs the same sequence: licence check, quota reduction, optional balance reduction, and storing
 * a record when the user's accounting type is not None. For Ebx devices whose log-data privacy
 * forbids storing, a limited-info record is written instead and the rest of the sequence stops.
 * The Create methods build a RecordData from a queue plus a spooler job or database job, ready to
 * pass to a Record method.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.Core.Util.Checker;
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;
using quaravan.Core.DB.PriceTable;
using System;
using System.Collections.Generic;
using System.Linq;

namespace quaravan.Core.Util
{
    public sealed class Accounting
    {
        /// <summary>
        /// The user every quota, balance and record call in this instance is charged against; after
        /// construction it may be the multi-user template rather than the user passed in.
        /// </summary>
        private IUser user;

        /// <summary>
        /// When the given user is a multi-user copy with a template and
        /// Config.ChromeMultiUsersAccountAsTemplate is on, the template is looked up by OID and
        /// charged instead. If that lookup returns null, the copy itself stays the accounted user.
        /// </summary>
        public Accounting(IUser user)
        {
            if (user.IsMultiUserCopy && user.MultiUserTemplate != null && Config.ChromeMultiUsersAccountAsTemplate)
            {
                var realUser = DataBase.UserFactory.FindByOID(user.MultiUserTemplate);
                if (realUser != null)
                {
                    Logger.System().Info("MultiUser accounting will be changed from user " + user.Name + " to template " + realUser.Name);
                    user = realUser;
                }
            }
            this.user = user;
        }
        /// <summary>
        /// Exposes the user chosen by the constructor, which can be a different object from the one
        /// passed in.
        /// </summary>
        public IUser User { get { return this.user; } private set { } }

        /// <summary>
        /// Charges a trap-reported job of any kind. Unlike the other Record methods it does not
        /// check for a null recordData, does not touch the monthly serial statistics, and reduces
        /// balance only for AccountingType Balance, not for QuotaAndBalance.
        /// </summary>
        public void RecordTrap(RecordData recordData, IDevice device, RecordType recordType)
        {
            if (device.IsLicensedOrTrial())
            {
                // Maps the record type to its quota type; any record type outside Copy, Fax, Scan
                // and Print maps to QuotaTypes.None.
                QuotaTypes quotaType = recordType == RecordType.Copy ? QuotaTypes.Copy : recordType == RecordType.Fax ? 
                    QuotaTypes.Fax : recordType == RecordType.Scan ? QuotaTypes.Scan : recordType == RecordType.Print ? QuotaTypes.Print : QuotaTypes.None;
                
                new QuotaChecker().ReduceQuota(this.user, device, recordData, quotaType);

                // Balance is reduced whenever the user's type is Balance; this method has no
                // reduceBalance switch.
                if (this.user.AccountingType == UserAccType.Balance)
                {
                    Logger.General().Info(device.UniqueIdentifier, string.Format("record " + recordType.ToString() + " job for user '{0}': reduce balance > -{1}", this.user.Name, recordData.Cost));
                    this.user.ReduceBalance(recordData.Cost);
                    recordData.Accounted = recordData.Cost;
                }

                // Users with AccountingType None are charged quota above but get no stored record
                // and no LastAccounted update.
                if (this.user.AccountingType != UserAccType.None)
                {
                    LogRecord(recordData, recordType.ToString() + "Trap");
                    DataBase.RecordFactory.Create(user, recordData, recordType);
                    device.LastAccounted = DateTime.Now;
                }
            }
            else
            {
                Logger.General().Error(device.UniqueIdentifier, "NO TRAP ACCOUNTING >>> device is not licensed");
            }
        }

        /// <summary>
        /// Accounts a job printed through a direct-print queue, so there is no IDevice: the quota
        /// reduction receives null as device and the error log uses recordData.Device, the queue
        /// name.
        /// </summary>
        public void RecordPrintDirect(RecordData recordData, bool reduceBalance)
        {
            // There is no device here, so the installation licence is checked instead. Unclear
            // Trial mode still accounts, and TALLEZO accounts in every licence mode.
            if (Installation.LicenseMode == Installation.Mode.Licensed || Installation.LicenseMode == Installation.Mode.Trial ||
                Application.CSProduct == CSProduct.TALLEZO)
            {
                Tools.SetPrintFeedbackStats(recordData);

                new QuotaChecker().ReduceQuota(this.user, null, recordData, QuotaTypes.Print);

                if (reduceBalance)
                {
                    // Balance is taken for pure Balance users, and for QuotaAndBalance users only
                    // while their ReducingBalanceType is Balance, which RecordCopy and RecordScan
                    // set on the same user object.
                    if (this.user.AccountingType == UserAccType.Balance || (this.user.AccountingType == UserAccType.QuotaAndBalance && this.user.ReducingBalanceType == ReduceBalanceType.Balance))
                    {
                        Logger.System().Info("record direct print job for user '{0}': reduce balance > -{1}", this.user.Name, recordData.Cost);
                        this.user.ReduceBalance(recordData.Cost);
                        recordData.Accounted = recordData.Cost;
                    }
                }

                if (this.user.AccountingType != UserAccType.None)
                {
                    LogRecord(recordData, "PrintDirect");
                    DataBase.RecordFactory.Create(this.user, recordData, RecordType.Print);

                    // Adds the pages of every duplex print to EcoPages. Because of +=, any
                    // EcoPages value already on recordData is kept and added to.
                    foreach (var print in recordData.Prints)
                    {
                        if (print.Duplex) //calculate eco pages
                        {
                            recordData.EcoPages += print.Pages;
                            recordData.Reason = EcoReason.ConvertToDuplexByUser;
                        }
                    }

                    // The eco figure is the summed duplex pages halved and rounded up, e.g. 5
                    // duplex pages give ceil(2.5) = 3. The same recordData, now carrying EcoPages
                    // and Reason, is stored a second time as an Eco record.
                    if (recordData.EcoPages != 0)
                    {
                        recordData.EcoPages = (int)Math.Ceiling((decimal)recordData.EcoPages / 2);
                        DataBase.RecordFactory.Create(this.user, recordData, RecordType.Eco);
                    }
                }
            }
            else
            {
                Logger.General().Error(recordData.Device, "NO DIRECT PRINT ACCOUNTING. LicenseMode=" + Installation.LicenseMode.ToString());
            }
        }

        /// <summary>
        /// Accounts a print job on a licensed or trial device. The order matters: quota first, then
        /// balance, then the record, then eco pages, so Accounted is already set when the record is
        /// created.
        /// </summary>
        public void RecordPrint(RecordData recordData, IDevice device, bool reduceBalance = true)
        {
            // A null recordData is only logged; the device must not be null here, since its
            // identifier is used in that log.
            if (recordData == null)
            {
                Logger.General().Error(device.UniqueIdentifier, "NO PRINT ACCOUNTING >>> recordData is null");
                return;
            }
            if (device.IsLicensedOrTrial())
            {
                DataBase.StatFactory.AddActiveSerialNumberToCurrentMonth(device);
                Tools.SetPrintFeedbackStats(recordData);
                new QuotaChecker().ReduceQuota(this.user, device, recordData, QuotaTypes.Print);                

                if (reduceBalance)
                {
                    if (this.user.AccountingType == UserAccType.Balance || (this.user.AccountingType == UserAccType.QuotaAndBalance && this.user.ReducingBalanceType == ReduceBalanceType.Balance))
                    {
                        Logger.General().Info(device.UniqueIdentifier, string.Format("record print job for user '{0}': reduce balance > -{1}", this.user.Name, recordData.Cost));
                        this.user.ReduceBalance(recordData.Cost);
                        recordData.Accounted = recordData.Cost;
                    }
                }

                if (this.user.AccountingType != UserAccType.None)
                {
                    // Decided once and reused below: it selects the record kind and also ends the
                    // method before LastAccounted and eco handling.
                    var isLimitedInfoLog = IsEbxLogDataPrivacySettingAgainstStoring(device, recordData, RecordType.Print);

                    IRecord record;

                    if (isLimitedInfoLog)
                    {
                        record = DataBase.RecordFactory.CreateLimitedInfoRecord(recordData, RecordType.Print);
                    }
                    else
                    {
                        LogRecord(recordData, "Print" + recordData.DeviceType.ToString());
                        record = DataBase.RecordFactory.Create(user, recordData, RecordType.Print);
                    }
                    
                    // In cloud mode, jobs not created by the client service with a non-zero
                    // JobSize carry that size onto the stored record as download size, and as
                    // upload size too when AddUploadJobSize is set.
                    if (Config.CloudMode && recordData.CreatorType != CreatorType.CLIENT_SERVICE && recordData.JobSize != 0)
                    {
                        record.DownloadJobSize = recordData.JobSize;
                        if (recordData.AddUploadJobSize)
                        {
                            record.UploadJobSize = recordData.JobSize;
                        }
                        
                    }

                    // Limited-info print jobs stop here, so they never update LastAccounted and
                    // never produce an Eco record.
                    if (isLimitedInfoLog)
                    {
                        return;
                    }

                    device.LastAccounted = DateTime.Now;

                    // Reason precedence per print: a script conversion to duplex counts every
                    // print as ByRule; otherwise a forced-duplex policy counts every print as
                    // ByPolicy regardless of its own Duplex flag; otherwise only duplex prints
                    // count as ByUser. Reason ends as whatever the last counted print set.
                    foreach (var print in recordData.Prints)
                    {
                        if (!recordData.ScriptConvertToDuplex)
                        {
                            if (Util.Checker.PrintSettingsChecker.CheckForceDuplex(this.User, device))
                            {
                                recordData.EcoPages += print.Pages;
                                recordData.Reason = EcoReason.ConvertToDuplexByPolicy;
                            }
                            else if (print.Duplex) //calculate eco pages
                            {
                                recordData.EcoPages += print.Pages;
                                recordData.Reason = EcoReason.ConvertToDuplexByUser;
                            }
                        }
                        else
                        {
                            recordData.EcoPages += print.Pages;
                            recordData.Reason = EcoReason.ConvertToDuplexByRule;
                        }
                    }

                    // Same halving as in RecordPrintDirect: e.g. two prints of 4 and 3 pages under
                    // a forced-duplex policy sum to 7, stored as an Eco record of ceil(3.5) = 4.
                    if (recordData.EcoPages != 0)
                    {
                        recordData.EcoPages = (int)Math.Ceiling((decimal)recordData.EcoPages / 2);
                        DataBase.RecordFactory.Create(user, recordData, RecordType.Eco);
                    }
                }
            }
            else
            {
                Logger.General().Error(device.UniqueIdentifier, "NO PRINT ACCOUNTING >>> device is not licensed");
            }
        }

        /// <summary>
        /// Records an erased Ebx job as an Eco record with Reason Empty; no quota or balance is
        /// touched, and nothing is stored for users with AccountingType None.
        /// </summary>
        public void RecordEraseEbx(RecordData recordData, IDevice device)
        {
            if (device.IsLicensedOrTrial())
            {
                DataBase.StatFactory.AddActiveSerialNumberToCurrentMonth(device);
                if (this.user.AccountingType != UserAccType.None)
                {
                    // RecordType.Eco is passed here only so the limited-accounting log line names
                    // ECO.
                    if (IsEbxLogDataPrivacySettingAgainstStoring(device, recordData, RecordType.Eco))
                    {
                        recordData.Reason = EcoReason.Empty;
                        DataBase.RecordFactory.CreateLimitedInfoRecord(recordData, RecordType.Eco);
                        return;
                    }

                    LogRecord(recordData, "EraseEbx");

                    recordData.Reason = EcoReason.Empty;
                    DataBase.RecordFactory.Create(user, recordData, RecordType.Eco);
                    device.LastAccounted = DateTime.Now;
                }
            }
            else
            {
                Logger.General().Error(device.UniqueIdentifier, "NO PRINT ACCOUNTING >>> device is not licensed");
            }
        }

        /// <summary>
        /// Accounts a copy job. Before the quota is reduced, the user's ReducingBalanceType is
        /// reset from the total-quota check, which decides whether a QuotaAndBalance user is
        /// charged balance below.
        /// </summary>
        public void RecordCopy(RecordData recordData, IDevice device, bool reduceBalance = true)
        {
            if (recordData == null)
            {
                Logger.General().Error(device.UniqueIdentifier, "NO COPY ACCOUNTING >>> recordData is null");
                return;
            }
            if (device.IsLicensedOrTrial())
            {
                DataBase.StatFactory.AddActiveSerialNumberToCurrentMonth(device);
                Tools.SetCopyFeedbackStats(recordData);
                // A result other than OK sets ReducingBalanceType to None, so the QuotaAndBalance
                // branch below skips the balance; OK sets it to Balance. The value stays on the
                // user object and is also read by later Record calls on that user.
                var totalQuota = new QuotaChecker().HasUserEnoughTotalQuota(user, device);
                if (totalQuota != QuotaChecker.QuotaCheckerResult.OK)
                {
                    user.ReducingBalanceType = ReduceBalanceType.None;
                }
                else
                {
                    user.ReducingBalanceType = ReduceBalanceType.Balance;
                }
                new QuotaChecker().ReduceQuota(this.user, device, recordData, QuotaTypes.Copy);

                if (reduceBalance)
                {
                    if (this.user.AccountingType == UserAccType.Balance || (this.user.AccountingType == UserAccType.QuotaAndBalance && this.user.ReducingBalanceType == ReduceBalanceType.Balance))
                    {
                        Logger.General().Info(device.UniqueIdentifier, string.Format("record copy job for user '{0}': reduce balance > -{1}", this.user.Name, recordData.Cost));
                        this.user.ReduceBalance(recordData.Cost);
                        recordData.Accounted = recordData.Cost;
                    }
                }

                if (this.user.AccountingType != UserAccType.None)
                {
                    if (IsEbxLogDataPrivacySettingAgainstStoring(device, recordData, RecordType.Copy))
                    {
                        // Copy has to be logged, but no data is allowed to store, regardless of chargeable or deparmental budget
                        DataBase.RecordFactory.CreateLimitedInfoRecord(recordData, RecordType.Copy);
                        return;
                    }

                    LogRecord(recordData, "Copy" + recordData.DeviceType.ToString());
                    DataBase.RecordFactory.Create(user, recordData, RecordType.Copy);
                    device.LastAccounted = DateTime.Now;

                    // Only the user's own duplex choice yields eco pages for copies; there is no
                    // policy or rule branch here as in RecordPrint.
                    foreach (var print in recordData.Prints) //calculate eco pages
                    {
                        if (print.Duplex)
                        {
                            recordData.EcoPages += print.Pages;
                            recordData.Reason = EcoReason.ConvertToDuplexByUser;
                        }
                    }

                    // Halved and rounded up as in the print paths, e.g. 9 duplex pages become an
                    // Eco record of 5.
                    if (recordData.EcoPages != 0)
                    {
                        recordData.EcoPages = (int)Math.Ceiling((decimal)recordData.EcoPages / 2);
                        DataBase.RecordFactory.Create(user, recordData, RecordType.Eco);
                    }
                }
            }
            else
            {
                Logger.General().Error(device.UniqueIdentifier, "NO COPY ACCOUNTING >>> device is not licensed");
            }
        }

        /// <summary>
        /// Accounts a scan job with the same ReducingBalanceType reset and quota-then-balance order
        /// as RecordCopy, but produces no Eco record.
        /// </summary>
        public void RecordScan(RecordData recordData, IDevice device, bool reduceBalance = true)
        {
            if (recordData == null)
            {
                Logger.General().Error(device.UniqueIdentifier, "NO SCAN ACCOUNTING >>> recordData is null");
                return;
            }
            if (device.IsLicensedOrTrial())
            {
                DataBase.StatFactory.AddActiveSerialNumberToCurrentMonth(device);
                Tools.SetScanFeedbackStats(recordData);
                var totalQuota = new QuotaChecker().HasUserEnoughTotalQuota(user, device);
                if (totalQuota != QuotaChecker.QuotaCheckerResult.OK)
                {
                    user.ReducingBalanceType = ReduceBalanceType.None;
                }
                else
                {
                    user.ReducingBalanceType = ReduceBalanceType.Balance;
                }
                new QuotaChecker().ReduceQuota(this.user, device, recordData, QuotaTypes.Scan);

                if (reduceBalance)
                {
                    if (this.user.AccountingType == UserAccType.Balance || (this.user.AccountingType == UserAccType.QuotaAndBalance && this.user.ReducingBalanceType == ReduceBalanceType.Balance))
                    {
                        Logger.General().Info(device.UniqueIdentifier, string.Format("record scan job for user '{0}': reduce balance > -{1}", this.user.Name, recordData.Cost));
                        this.user.ReduceBalance(recordData.Cost);
                        recordData.Accounted = recordData.Cost;
                    }
                }

                if (this.user.AccountingType != UserAccType.None)
                {
                    if (IsEbxLogDataPrivacySettingAgainstStoring(device, recordData, RecordType.Scan))
                    {
                        // Scan has to be logged, but no data is allowed to store, regardless of chargeable or deparmental budget
                        DataBase.RecordFactory.CreateLimitedInfoRecord(recordData, RecordType.Scan);
                        return;
                    }

                    LogRecord(recordData, "Scan" + recordData.DeviceType.ToString());
                    DataBase.RecordFactory.Create(user, recordData, RecordType.Scan);
                    device.LastAccounted = DateTime.Now;
                }
            }
            else
            {
                Logger.General().Error(device.UniqueIdentifier, "NO SCAN ACCOUNTING >>> device is not licensed");
            }
        }

        /// <summary>
        /// Accounts a sent fax. Quota is reduced first; Cost and Accounted are then zeroed, so a
        /// fax never reduces balance and is stored at no cost, and the reduceBalance argument has
        /// no effect.
        /// </summary>
        public void RecordFaxSent(RecordData recordData, IDevice device, bool reduceBalance = true)
        {
            if (recordData == null)
            {
                Logger.General().Error(device.UniqueIdentifier, "NO FAX ACCOUNTING >>> recordData is null");
                return;
            }
            if (device.IsLicensedOrTrial())
            {
                DataBase.StatFactory.AddActiveSerialNumberToCurrentMonth(device);
                new QuotaChecker().ReduceQuota(this.user, device, recordData, QuotaTypes.Fax);
                // Zeroing after ReduceQuota means the quota checker still saw the original cost;
                // moving these lines above that call would change what it receives.
                recordData.Cost = 0;
                recordData.Accounted = 0;

                if (this.user.AccountingType != UserAccType.None)
                {
                    if (IsEbxLogDataPrivacySettingAgainstStoring(device, recordData, RecordType.Fax))
                    {
                        // Fax has to be logged, but no data is allowed to store, regardless of chargeable or deparmental budget
                        DataBase.RecordFactory.CreateLimitedInfoRecord(recordData, RecordType.Fax);
                        return;
                    }

                    LogRecord(recordData, "FaxSent" + recordData.DeviceType.ToString());
                    DataBase.RecordFactory.Create(user, recordData, RecordType.Fax);
                    device.LastAccounted = DateTime.Now;
                }
            }
            else
            {
                Logger.General().Error(device.UniqueIdentifier, "NO FAX ACCOUNTING >>> device is not licensed");
            }
        }

        /// <summary>
        /// Builds one multi-line log entry: a header with workflow, user and job id, a project
        /// line, one line per print, and a closing scan and cost line, all logged under
        /// recordData.Device.
        /// </summary>
        private void LogRecord(RecordData recordData, string type)
        {
            var log = new List<string>();
            log.Add(string.Format("Account Workflow: ID {0}, ErrorCode: {1}, User '{2}', JobType '{3}', JobID '{4}'",
                recordData.WorkflowID, recordData.WorkflowError, user.Name, type, recordData.JobId));
            log.Add(string.Format("   Project '{0}', SubProject '{1}', SendingHost '{2}', DocumentName '{3}'",
                recordData.Project, recordData.Subproject, recordData.SendingHost, recordData.DocumentName));
            foreach (var print in recordData.Prints)
            {
                // Copies comes from recordData, so every print line repeats the same job-wide copy
                // count.
                log.Add(string.Format("   PrintPages {0}, PrintBw {1}, PrintColor {2}, Copies {3}, ColorMode '{4}', Color '{5}', Duplex '{6}', Format '{7}'",
                    print.Pages, print.PagesBw, print.PagesColor, recordData.Copies, print.ColorMode.ToString(), print.Color, print.Duplex, print.Format));
            }
            log.Add(string.Format("   ScanPages {0}, Cost '{1}'", recordData.ScanPages, recordData.Cost));
            Logger.General().Info(recordData.Device, log);
        }

        /// <summary>
        /// Builds RecordData for a direct-print job announced by the spooler. Cost and Accounted
        /// start at 0; pricing is left to whoever fills Cost before RecordPrintDirect.
        /// </summary>
        public RecordData CreateDirectPrintDataFromNewJobEvent(PrintJobInfo job, IQueue queue)
        {
            var recordData = new RecordData();

            recordData.Username = user.Name;
            recordData.UserFullname = user.Fullname;
            recordData.Department = user.DepartmentName;
            recordData.Device = queue.Name;
            recordData.DeviceType = RecordDeviceType.DirectPrint;
            recordData.SendingHost = job.SendingHost;
            recordData.DocumentName = job.DocumentName;
            recordData.SubmissionTime = job.SubmissionTime;
            recordData.FinishTime = DateTime.Now;
            recordData.WorkflowID = string.Empty;
            recordData.Project = string.Empty;
            recordData.Subproject = string.Empty;
            recordData.Cost = 0;
            recordData.Accounted = 0;
            recordData.CreatorType = job.Creator;
            recordData.JobSize = job.Size;

            int copies = 1;
            // TryParse sets copies to 0 when the PJL value is missing or not numeric, and the
            // clamp below turns that into 1; e.g. "abc" gives 1, "3" gives 3, "-2" gives 1.
            Int32.TryParse(job.Pjl.Copies, out copies);

            recordData.Copies = copies < 1 ? 1 : copies;

            // Device details are copied only when the queue has a direct printer; otherwise those
            // fields stay at their defaults.
            if (queue.DirectOrNull != null)
            {
                recordData.Model = queue.DirectOrNull.Model;
                recordData.Location = queue.DirectOrNull.Location;
                recordData.Description = queue.DirectOrNull.Description;
                recordData.NameForReport = queue.DirectOrNull.NameForReport;
                recordData.Serial = queue.DirectOrNull.Serial;
            }

            var print = new RecordData.Print();

            // A black-and-white printer forces the print to mono even if the job reports colour.
            if (queue.DirectOrNull != null && queue.DirectOrNull.BwPrinter)
            {
                print.Color = false;
            }
            else
            {
                print.Color = job.IsColor;
            }
            print.Duplex = job.IsDuplex;
            print.Pages = job.Pages;
            print.PagesBw = job.PagesBw;
            print.PagesColor = job.PagesColor;
            print.Format = job.Format;

            // Unknown formats fall back to Config.DefaultPaperFormat so the record always carries
            // a concrete paper size.
            if (print.Format == PaperFormat.Unknown)
            {
                print.Format = Config.DefaultPaperFormat;
            }

            recordData.Prints = new List<RecordData.Print>() { print };

            return recordData;
        }

        /// <summary>
        /// Builds a single-print RecordData for a copy on a direct queue. No page counts, duplex
        /// flag or cost are set, so they keep their defaults until the caller fills them; colour is
        /// assumed unless the printer is black and white.
        /// </summary>
        public RecordData CreateCopyData(IQueue queue)
        {
            var recordData = new RecordData();

            recordData.Username = user.Name;
            recordData.UserFullname = user.Fullname;
            recordData.Department = user.DepartmentName;
            recordData.Device = queue.Name;
            recordData.DeviceType = RecordDeviceType.DirectPrint;
            recordData.DocumentName = "Copy_" + DateTimeTools.ToDateTimeString(DateTime.Now);
            recordData.SubmissionTime = DateTime.Now;
            recordData.FinishTime = DateTime.Now;
            recordData.WorkflowID = string.Empty;
            recordData.Project = string.Empty;
            recordData.Subproject = string.Empty;
            recordData.Cost = 0;
            recordData.Accounted = 0;

            if (queue.DirectOrNull != null)
            {
                recordData.Model = queue.DirectOrNull.Model;
                recordData.Location = queue.DirectOrNull.Location;
                recordData.Description = queue.DirectOrNull.Description;
                recordData.NameForReport = queue.DirectOrNull.NameForReport;
                recordData.Serial = queue.DirectOrNull.Serial;
            }

            var print = new RecordData.Print();

            if (queue.DirectOrNull != null && queue.DirectOrNull.BwPrinter)
            {
                print.Color = false;
            }
            else
            {
                print.Color = true;
            }

            // A Format that is still Unknown on the new print is replaced by the configured
            // default paper format.
            if (print.Format == PaperFormat.Unknown)
            {
                print.Format = Config.DefaultPaperFormat;
            }

            recordData.Prints = new List<RecordData.Print>() { print };

            return recordData;
        }

        /// <summary>
        /// Builds RecordData for a direct-print job taken from the database and prices it at once,
        /// so Accounted equals Cost from the start.
        /// </summary>
        public RecordData CreateDirectPrintDataFromDBJob(IJob job, IQueue queue)
        {
            var recordData = new RecordData();

            recordData.Username = user.Name;
            recordData.UserFullname = user.Fullname;
            recordData.Department = user.DepartmentName;
            recordData.Device = queue.Name;
            recordData.DeviceType = RecordDeviceType.DirectPrint;
            recordData.SendingHost = job.Client;
            recordData.DocumentName = job.DocumentName;
            // A job with no submission time is treated as submitted now.
            recordData.SubmissionTime = job.Submitted.HasValue ? job.Submitted.Value : DateTime.Now;
            recordData.FinishTime = DateTime.Now;
            recordData.WorkflowID = string.Empty;
            recordData.Project = job.ProjectName;
            recordData.Subproject = job.SubprojectName;
            recordData.CreatorType = job.Creator;
            recordData.JobSize = job.Size;

            int cost = 0;
            // Pricing depends on the product: TALLEZO uses the queue's price table or the default
            // one, MOPS uses the direct-print price, and any other product leaves cost at 0.
            if (App.Application.CSProduct == CSProduct.TALLEZO) //docuprint (no projects)
            {
                IPriceTable priceTable = DataBase.PriceTableFactory.GetForQueueOrDefault(queue);
                cost = new Util.PriceCalculator().GetPrintPriceTallezo(priceTable, job); 
            }
            else if (App.Application.CSProduct == CSProduct.MOPS) //direct print (with projects)
            {
                cost = new Util.PriceCalculator().GetDirectPrintPrice(queue, job);
            }

            recordData.Cost = cost;
            recordData.Accounted = cost;
            // Copies below 1 are stored as 1, e.g. 0 becomes 1.
            recordData.Copies = job.Copies < 1 ? 1 : job.Copies;
            recordData.JobId = job.JobId;

            if (queue.DirectOrNull != null)
            {
                recordData.Model = queue.DirectOrNull.Model;
                recordData.Location = queue.DirectOrNull.Location;
                recordData.Description = queue.DirectOrNull.Description;
                recordData.NameForReport = queue.DirectOrNull.NameForReport;
                recordData.Serial = queue.DirectOrNull.Serial;
            }

            var print = new RecordData.Print();

            if (queue.DirectOrNull != null && queue.DirectOrNull.BwPrinter)
            {
                print.Color = false;
            }
            else
            {
                print.Color = job.Color;
            }
            print.Pages = job.Pages;
            print.PagesBw = job.PagesBw;
            print.PagesColor = job.PagesColor;
            print.Duplex = job.Duplex;
            // Unlike the other builders, an Unknown format is not replaced with the default here.
            print.Format = job.Format;

            recordData.Prints = new List<RecordData.Print>() { print };

            return recordData;
        }

        /// <summary>
        /// Builds RecordData for an Eco record from a database job, marked as Trap with zero cost.
        /// With a null user an untouched new RecordData is returned, without device, pages or
        /// Prints.
        /// </summary>
        public RecordData CreateRecordDataForEco(IJob job, IQueue queue, EcoReason reason)
        {
            var recordData = new RecordData();

            if (user != null)
            {
                recordData.Username = user.Name;
                recordData.UserFullname = user.Fullname;
                recordData.Department = user.DepartmentName;
                recordData.Device = queue.Name;
                recordData.DeviceType = RecordDeviceType.Trap;
                recordData.SendingHost = job.Client;
                recordData.DocumentName = job.DocumentName;
                recordData.SubmissionTime = job.Submitted.HasValue ? job.Submitted.Value : DateTime.Now;
                recordData.FinishTime = DateTime.Now; 
                recordData.WorkflowID = string.Empty;
                recordData.Project = job.ProjectName;
                recordData.Subproject = job.SubprojectName;
                recordData.Cost = 0;
                recordData.Accounted = 0;

                recordData.Copies = job.Copies < 1 ? 1 : job.Copies;
                // A job printed duplex, either by itself or through a script conversion, counts
                // half its pages rounded up, e.g. 7 pages give 4; a simplex job counts all its
                // pages.
                if (job.Duplex || job.ScriptConvertToDuplex)
                {
                    recordData.EcoPages = (int)Math.Ceiling((decimal)job.Pages / 2);
                }
                else
                {
                    recordData.EcoPages = job.Pages;
                }
                recordData.Reason = reason;

                if (queue.DirectOrNull != null)
                {
                    recordData.Model = queue.DirectOrNull.Model;
                    recordData.Location = queue.DirectOrNull.Location;
                    recordData.Description = queue.DirectOrNull.Description;
                    recordData.NameForReport = queue.DirectOrNull.NameForReport;
                    recordData.Serial = queue.DirectOrNull.Serial;
                }

                var print = new RecordData.Print();

                print.Pages = job.Pages;
                print.Color = job.Color;
                // The print is marked duplex when the script conversion applies, even if the job
                // itself was simplex; the printer's black-and-white flag is not applied here.
                print.Duplex = job.Duplex || job.ScriptConvertToDuplex;
                print.Format = job.Format;

                recordData.Prints = new List<RecordData.Print>() { print };
            }

            return recordData;
        }

        /// <summary>
        /// Returns true only for Ebx devices, either when the global setting is NotToStore, or when
        /// the global setting defers to the MFP and that device's own setting is NotToStore. Every
        /// other device type always gets false.
        /// </summary>
        private static bool IsEbxLogDataPrivacySettingAgainstStoring(IDevice device, RecordData recordData, RecordType recordType)
        {
            if (device.Type == DeviceType.Ebx) // account as limited info
            {
                if (Config.AutoConfigLogDataPrivacy == LogDataPrivacyConfig.NotToStore)
                {
                    Logger.General().Info(device.UniqueIdentifier, "LIMITED {0} ACCOUNTING >>> LogDataPrivacy (Global)", recordType.ToString().ToUpper());
                    return true;
                }
                else if (Config.AutoConfigLogDataPrivacy == LogDataPrivacyConfig.UseMFPsValue && device.EbxOrNull?.LogDataPrivacySetting == LogDataPrivacy.NotToStore)
                {
                    Logger.General().Info(device.UniqueIdentifier, "LIMITED {0} ACCOUNTING >>> LogDataPrivacy (MFP setting)", recordType.ToString().ToUpper());
                    return true;
                }
            }

            return false;
        }
    }
}
