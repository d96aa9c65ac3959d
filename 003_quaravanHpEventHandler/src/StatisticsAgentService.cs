/*
 * Receives statistics callbacks that an HP device sends through OXPd and turns them into
 * accounting and budget updates. Each handler resolves the device from serverContextId and
 * requires it to have HP data. It then looks up the open HP session on that device and the HP job
 * keyed by the device's jobId. The two per-sheet handlers charge each delivered sheet while it is
 * produced, reduce the session budget in money mode and stop the device's jobs once the remaining
 * budget would not cover the overrun margin. EndJobNotification does the final accounting for the
 * whole job, then deletes the HP job record.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using System.Xml;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.HpJob;
using quaravan.Core.Hp;
using quaravan.Core.Util;
using quaravan.Hp.EventHandler.Log;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Logger;
using quaravan.ToolBox.Misc;
using OXPd.Domain.Job;
using RecordData = quaravan.Core.App.RecordData;
using Thread = System.Threading.Thread;

namespace quaravan.Hp.EventHandler
{
    /// <summary>
    /// Implements the OXPd statistics agent contract. It holds no fields, so every call works only
    /// from its arguments and from what the DataBase factories return for that device.
    /// </summary>
    public class StatisticsAgentService : OXPd.Service.StatisticsAgent.IStatisticsAgentService

    {
        /// <summary>
        /// Books a finished job by its category: DigitalSend as a scan, Print sourced from the
        /// scanner as a copy, and anything else as a print. Print jobs may also release the user's
        /// next waiting job. Each return gives Ack.OK, and exceptions from the body are caught and
        /// logged rather than passed back to the device. The finally block removes the HP job even
        /// after an early return.
        /// </summary>
        public OXPd.Common.Ack EndJobNotification(string deviceId, string jobId, uint ordinal, OXPd.Common.XMLElementContainer payload, string serverContextId)
        {
            // Filled by ReleaseJobsEmbedded only when a single-print job is released below.
            string releasedJob = null;
            // The device's jobId is the key under which HP job records are stored, so it is used
            // as-is as the lookup GUID.
            string hpGuid = jobId;

            // Declared outside the try because the finally block needs both values to decide
            // whether to remove the HP job or log that it could not.
            IEbxSession session = null;
            IHpJob hpJob = null;

            try
            {
                Logger.General(nameof(EndJobNotification)).Info(serverContextId, nameof(EndJobNotification));

                // serverContextId carries the device address here, so the device is found by IP or
                // resolved IP.
                var device = DataBase.DeviceFactory.FindByIpOrResolvedIp(serverContextId);

                if (device == null)
                {
                    Logger.General(nameof(EndJobNotification)).Error(serverContextId, "Unknown device.");
                    // Returning OK for an unknown device acknowledges the notification without
                    // accounting. session and hpJob are still null, so the finally block does
                    // nothing.
                    return OXPd.Common.Ack.OK;
                }

                if (device.HpOrNull == null)
                {
                    Logger.General(nameof(EndJobNotification)).Error(serverContextId, "Device is no HP device.");
                    return OXPd.Common.Ack.OK;
                }

                // Translate payload to HpStatistics Job
                var jobstat = OXPd.Helpers.StatisticsTranslator.ToOXPdJobStatisticsData(payload);
                //Atempt to Log Additional Useful info from the payload
                string authtype = string.Empty;
                string appname = string.Empty;
                string devicejobname = string.Empty;
                string jobcategory = string.Empty;
                string datasource = string.Empty;
                string destination = string.Empty;
                string jobdonestatus = string.Empty;
                string jobpaused = string.Empty;
                string jobStarttimestamp = string.Empty;
                string usernameAuth = string.Empty;

                // Each field gets its own try so a null anywhere in the nested payload chain
                // leaves only that field empty instead of dropping the log line. For example, a
                // job with no authenticated user still logs its category and destinations.
                try { authtype = jobstat.extendedUserInfo.authenticatedUserInfo.authenticationType.ToString(); } catch (Exception) { }
                try { usernameAuth = jobstat.extendedUserInfo.authenticatedUserInfo.userName; } catch (Exception) { }
                try { appname = jobstat.jobInfo.applicationName; } catch (Exception) { }
                try { devicejobname = jobstat.jobInfo.deviceJobName; } catch (Exception) { }
                try { jobcategory = jobstat.jobInfo.jobCategory.ToString(); } catch (Exception) { }
                try { datasource = jobstat.jobInfo.jobDataSource.ToString(); } catch (Exception) { }
                try { destination = string.Join(", ", jobstat.jobInfo.jobDestinations); } catch (Exception) { }
                try { jobdonestatus = jobstat.jobInfo.jobDoneStatus.ToString(); } catch (Exception) { }
                try { jobpaused = jobstat.jobInfo.jobPaused.ToString(); } catch (Exception) { }
                try { jobStarttimestamp = jobstat.jobInfo.jobStartedTimestamp.ToString(); } catch (Exception) { }

                Logger.General(nameof(EndJobNotification)).Info(serverContextId, "EndJobNotification-->" + jobdonestatus + " AuthType=" + authtype + " AuthUser=" + usernameAuth + " AppName=" + appname + " DeviceJobName=" + devicejobname + " Category=" + jobcategory + " DataSource=" + datasource + " Destination=" + destination + " Paused=" + jobpaused + " Started=" + jobStarttimestamp);

                // Find user for this job
                IUser user = null;

                // An open HP session on the device identifies the user. Without one, the
                // authenticated user name from the payload is the only fallback.
                session = DataBase.EbxSessionFactory.FindHpOkSession(device);

                if (session == null)
                {
                    Logger.General(nameof(EndJobNotification)).Info(serverContextId, "Can't find session.");

                    if (!string.IsNullOrEmpty(usernameAuth))
                    {
                        // Only tried when the payload carries a user name; an empty name leaves
                        // user null and ends the method below.
                        user = DataBase.UserFactory.FindByNameOrAlias(usernameAuth, true);
                    }
                }
                else
                {
                    // With a session, the user comes from its UserId and the payload name is
                    // ignored. Marking the session active keeps it from looking idle while jobs
                    // finish.
                    user = DataBase.UserFactory.FindByOID(session.UserId);
                    // Update Last Activity
                    session.HpSession.LastActive = DateTime.Now;
                }



                if (user == null)
                {
                    // The message includes whichever identifiers were available, so a failed
                    // lookup shows both the payload name and the session's UserId. If a session
                    // exists, the finally block will also log that no HP job could be removed.
                    Logger.General(nameof(EndJobNotification)).Error(serverContextId, $"Can't find user. {(string.IsNullOrEmpty(usernameAuth) ? "" : $"authUserName={usernameAuth} ")}{(session == null ? "" : $"session.UserId={session.UserId} ")}");
                    return OXPd.Common.Ack.OK;
                }


                // Find hpJob
                if (session != null)
                {
                    // HP jobs are looked up per session, so without a session hpJob stays null
                    // here and may only be recovered in the print branch.
                    hpJob = DataBase.HpJobFactory.GetHpJobByHpGuid(session, hpGuid);
                }

                if (hpJob == null)
                {
                    Logger.General(nameof(EndJobNotification)).Info(serverContextId, $"Can't find hpJob for hpGuid={hpGuid}");
                }


                // Do accounting and log job if needed
                HpStatisticsConverter converter = new HpStatisticsConverter(user, device);
                // The device's own price table is used when it has one, otherwise the default
                // table.
                var priceTable = DataBase.PriceTableFactory.GetForDeviceOrDefault(device);
                var accounting = new Accounting(user);

                // jobCategory and jobDataSource are read without the guards used for logging; a
                // missing jobInfo throws here and ends in the catch block.
                if (jobstat.jobInfo.jobCategory == JobCategory.DigitalSend)
                {
                    // The scan type comes from the stored HP job when one exists. Otherwise it is
                    // derived from the payload's job destinations.
                    var scanData = converter.CreateDataFromScanOperationLog(jobstat, hpGuid, priceTable, (hpJob == null) ? HpTools.ConvertScanJobType(jobstat.jobInfo.jobDestinations) : hpJob.Type);


                    if (scanData != null)
                    {
                        accounting.RecordScan(scanData, device, false);
                    }
                    else
                    {
                        Logger.General(nameof(EndJobNotification)).Info(serverContextId, "scanData == null. No accounting.");
                    }
                }
                else if (jobstat.jobInfo.jobCategory == JobCategory.Print && jobstat.jobInfo.jobDataSource == JobDataSource.Scanner)
                {
                    // A print whose data source is the scanner is a copy, so it is priced and
                    // recorded with RecordType.Copy. The stored job out value is discarded.
                    var copyData = converter.CreateDataFromPrintOperationLog(jobstat, hpGuid, priceTable, RecordType.Copy, out _);

                    if (copyData != null)
                    {
                        accounting.RecordCopy(copyData, device, false);
                    }
                    else
                    {
                        Logger.General(nameof(EndJobNotification)).Info(serverContextId, "printData == null. No accounting.");
                    }
                }
                else
                {
                    // Besides the record data, the converter hands back a stored job that matches
                    // this print. That job drives the cleanup below.
                    var printData = converter.CreateDataFromPrintOperationLog(jobstat, hpGuid, priceTable, RecordType.Print, out var tallezoJob);

                    // A matched stored job is deleted whether or not printData could be built, so
                    // it cannot be printed again.
                    if (tallezoJob != null)
                    {
                        // Try to find hp job by job
                        if (hpJob == null && session != null)
                        {
                            // This second lookup uses the stored job and must run before the job
                            // is deleted. It recovers the HP job when the GUID lookup failed, so
                            // the finally block can still remove it.
                            hpJob = DataBase.HpJobFactory.GetHpJobByJob(session, tallezoJob);

                            if (hpJob != null)
                            {
                                Logger.General(nameof(EndJobNotification)).Info(serverContextId, $"Found hpJob ({hpJob.JobId}) for hpGuid={hpGuid} by using job {tallezoJob.JobId}");
                            }
                        }

                        // Remove Job
                        DataBase.JobFactory.Delete(tallezoJob);
                        // Logged against the device IP instead of serverContextId.
                        Logger.General(nameof(EndJobNotification)).Info(device.IpAddress, $"{tallezoJob.JobId} ({tallezoJob.DocumentName}) for HpGuid={hpGuid} found in DB and was deleted.");
                    }

                    if (printData != null)
                    {
                        // Accounting runs after the stored job is deleted. A null printData skips
                        // accounting but not the deletion.
                        accounting.RecordPrint(printData, device, false);
                    }
                    else
                    {
                        Logger.General(nameof(EndJobNotification)).Info(serverContextId, "printData == null. No accounting.");
                    }


                    // Fehler bei EW Workflow Einstellung "Auftrag nach Ausgabe löschen"
                    // EW Workflow - Auftrag nach Ausgabe löschen

                    bool isSinglePrint = accounting.User.Ewb.WorkflowDeleteOnLogout || accounting.User.Ewb.WorkflowDeleteOnError;

                    // Money mode forces single printing even when neither workflow flag is set:
                    // one job is released per finished job.
                    if (HpTools.IsMoneyModeEnabled(device, user))
                    {
                        isSinglePrint = true;
                    }


                    if (isSinglePrint)
                    {
                        // Only one job is fetched, and it is released immediately on the same
                        // device. A chain of prints therefore advances one job each time a print
                        // finishes.
                        var job = DataBase.JobFactory.GetNextForEwbSinglePrint(device, accounting.User);

                        if (job != null)
                        {



                            // Wrapped in a one-element list because ReleaseJobsEmbedded takes a
                            // list of jobs.
                            new Printing(device, accounting.User).ReleaseJobsEmbedded(new List<IJob> { job }, out releasedJob);



                        }
                    }
                }

            }
            catch (Exception e)
            {


                // Swallowing the exception keeps the device from receiving a fault. The finally
                // block still runs and tries to remove the HP job.
                Logger.General(nameof(EndJobNotification)).Error(serverContextId, $"EndJobNotification error: {e}");
            }
            finally
            {
                // The removal has its own try so an error there is logged with the deviceId and
                // never replaces the OK acknowledgement.
                try
                {
                    if (hpJob != null)
                    {
                        DataBase.HpJobFactory.RemoveHpJob(hpJob);
                    }
                    else if (session != null)
                    {
                        // Logged only when a session existed, since a missing HP job is expected
                        // when no session could be found at all.
                        Logger.General(nameof(EndJobNotification)).Error(serverContextId, "Can't remove HpJob because hpJob == null");
                    }
                }
                catch (Exception e)
                {
                    Logger.General(nameof(EndJobNotification)).Error(serverContextId, "Could not remove hp job for device " + deviceId + ": " + e);
                }
            }

            return OXPd.Common.Ack.OK;
        }

        /// <summary>
        /// Charges each printed sheet as soon as the device reports it. This keeps the HP job's
        /// page counts and the session budget current while the job is still running.
        /// </summary>
        public void PrintedSheetDeliveredNotification(string deviceId, string jobId, OXPd.Common.XMLElementContainer payload, string serverContextId)
        {
            try
            {
                Logger.General(nameof(PrintedSheetDeliveredNotification)).Info(serverContextId, "PrintedSheetDeliveredNotification for " + jobId);

                string hpGuid = jobId;

                // A self-test call ends before any database lookup or accounting.
                if (serverContextId == "SelfTest")
                {
                    return;
                }

                var device = DataBase.DeviceFactory.FindByIpOrResolvedIp(serverContextId);

                if (device == null)
                {
                    Logger.General(nameof(PrintedSheetDeliveredNotification)).Warning(serverContextId, "Unknown device.");
                    return;
                }

                if (device.HpOrNull == null)
                {
                    Logger.General(nameof(PrintedSheetDeliveredNotification)).Warning(serverContextId, "Device is no HP device.");
                    return;
                }

                var session = DataBase.EbxSessionFactory.FindHpOkSession(device);

                // Unlike EndJobNotification, there is no fallback to the payload user. Without a
                // session nothing is charged.
                if (session == null)
                {
                    Logger.General(nameof(PrintedSheetDeliveredNotification)).Info(serverContextId, "No HpSession found.");
                    return;
                }

                var user = DataBase.UserFactory.FindByOID(session.UserId);

                session.HpSession.LastActive = DateTime.Now;

                // hpJob may be null; sheets are still priced and charged to the budget, but no
                // page counts are kept.
                var hpJob = DataBase.HpJobFactory.GetHpJobByHpGuid(session, hpGuid);

                var priceCalculator = new PriceCalculator();



                bool isColor = false;
                // the classification of each printed sheet, in the order the payload lists the sheets
                var sheetIsColor = new Queue<bool>();
                // Colour is read from the raw XML because the classification is taken from the
                // jasi:ImpressionClassification elements. The translated sheets below are used
                // only for their media size.
                var anys = payload.Any;
                // check if the used paper was color and set the type and price values accordingly
                if (device.IsColor)
                {
                    // Only colour devices are inspected. On a monochrome device the queue stays
                    // empty, so every sheet is charged as black and white.
                    foreach (var any in anys)
                    {
                        if (any.Name == "jasi:PrintedSheet")
                        {
                            // retrieve the once jasi:PrintedSheet that can count 1...n slides and iterate through it
                            XmlNodeList impressionClassificationList = any.GetElementsByTagName("jasi:ImpressionClassification");

                            // If one sheet lists several classifications, the last non-empty one
                            // wins. If all are empty, isColor keeps the value from the previous
                            // sheet, or false for the first.
                            for (int i = 0; i < impressionClassificationList.Count; i++)
                            {
                                if (!string.IsNullOrEmpty(impressionClassificationList[i].InnerText))
                                {
                                    var innerText = impressionClassificationList[i].InnerText.ToLower();

                                    switch (innerText)
                                    {
                                        case "monochrome":
                                            {
                                                isColor = false;
                                                break;
                                            }
                                        case "fullcolor":
                                            {
                                                isColor = true;
                                                break;
                                            }
                                        // Any non-empty value other than "monochrome" or
                                        // "fullcolor" is charged as colour.
                                        default:
                                            {
                                                isColor = true;

                                                break;
                                            }
                                    }
                                }



                            }

                            // One entry is queued per PrintedSheet element, in document order, to
                            // be paired with the translated sheets below.
                            sheetIsColor.Enqueue(isColor);
                        }
                    }
                }
                else
                {
                    isColor = false;

                }


                var printedSheets = OXPd.Helpers.StatisticsTranslator.ToOXPdPrintedSheetDeliveredData(payload).printedSheets;

                foreach (OXPd.Domain.Statistics.PrintedSheet printedSheet in printedSheets)
                {
                    // Sheets are paired with queued flags by position. Any translated sheet
                    // without a queued flag counts as monochrome, because the Count check
                    // short-circuits before Dequeue.
                    isColor = sheetIsColor.Count > 0 && sheetIsColor.Dequeue();

                    var mediaSizeId = printedSheet.mediaSizeId;

                    var tallezoMediaSize = HpTools.ConvertFromHpMediaSize(mediaSizeId);

                    // Each sheet is priced as one page, with colour and media size taken from this
                    // sheet.
                    int price = priceCalculator.GetPrintPriceTallezo(DataBase.PriceTableFactory.GetForDeviceOrDefault(device), pages: 1, pagesBw: 0, pagesColor: 0, copies: 0, color: isColor, format: tallezoMediaSize);

                    // The margin kept in reserve. For example, a price of 10 with OverrunPages 3
                    // gives 30.
                    int overrunPrice = price * device.HpOrNull.OverrunPages;

                    if (hpJob != null)
                    {
                        if (isColor)
                        {
                            // Judging by the two calls, the first count is monochrome pages and
                            // the second colour pages. A colour sheet adds 0 and 1.
                            hpJob.AddPages(0, 1, tallezoMediaSize);
                        }
                        else
                        {
                            hpJob.AddPages(1, 0, tallezoMediaSize);
                        }
                        hpJob.Price += price;
                    }

                    // Budget is only charged in money mode. Otherwise the sheet only updates the
                    // HP job.
                    if (HpTools.IsMoneyModeEnabled(device, user))
                    {
                        // Without an HP job the charge is booked as HpJobType.UNKNOWN.
                        DataBase.EbxSessionFactory.ReduceBudgetAndBalance(session, user, device, price, (hpJob != null) ? hpJob.Type : HpJobType.UNKNOWN, Config.AccountingPriority);

                        // The check uses the budget after this sheet was charged. With BudgetTotal
                        // 25 and overrunPrice 30, 25 - 30 <= 0, so jobs are stopped. It runs for
                        // every sheet, so each sheet past the limit starts another stop thread.
                        if (session.BudgetTotal - overrunPrice <= 0)
                        {
                            var message = $"BudgetTotal - OverrunPrice (=price * OverrunPages) <= 0 | {session.BudgetTotal} - {overrunPrice}(={price} * {device.HpOrNull.OverrunPages}) <= 0.";
                            Logger.General(nameof(PrintedSheetDeliveredNotification)).Info(serverContextId, message + " Stopping all jobs.");


                            // Stop job in a separate thread.
                            new Thread(() =>
                            {
                                // The stop runs on its own thread so the notification can return
                                // without waiting for it. Exceptions are swallowed there because
                                // an unhandled exception on a thread would end the process.
                                try
                                {
                                    HpJobStopper.StopHpJobs(device);
                                }
                                catch { }
                            })
                            {

                                // Naming the thread makes it identifiable in logs and debuggers.
                                Name = SmallBusiness.GetNameForThread($"{nameof(PrintedSheetDeliveredNotification)}")
                            }.Start();
                        }
                    }



                }



            }
            catch (Exception e)
            {
                // Errors are only logged; the method returns nothing to the device.
                Logger.General(nameof(PrintedSheetDeliveredNotification)).Error(serverContextId, e);
            }
        }


        /// <summary>
        /// Charges scanned sheets one at a time like the print handler. The difference is that an
        /// HP job is required and IpFax jobs are not charged per sheet here.
        /// </summary>
        public void ScannedSheetDeliveredNotification(string deviceId, string jobId, OXPd.Common.XMLElementContainer payload, string serverContextId)
        {
            try
            {
                Logger.General(nameof(ScannedSheetDeliveredNotification)).Info(serverContextId, "ScannedSheetDeliveredNotification");

                // Load HpJob
                string hpGuid = jobId;


                var device = DataBase.DeviceFactory.FindByIpOrResolvedIp(serverContextId);

                if (device == null)
                {
                    Logger.General(nameof(ScannedSheetDeliveredNotification)).Warning(serverContextId, "Unknown device.");
                    return;
                }

                if (device.HpOrNull == null)
                {
                    Logger.General(nameof(ScannedSheetDeliveredNotification)).Warning(serverContextId, "Device is no HP device.");
                    return;
                }

                var session = DataBase.EbxSessionFactory.FindHpOkSession(device);

                if (session == null)
                {
                    Logger.General(nameof(ScannedSheetDeliveredNotification)).Info(serverContextId, "No HpSession found.");
                    return;
                }

                var user = DataBase.UserFactory.FindByOID(session.UserId);

                session.HpSession.LastActive = DateTime.Now;

                var hpJob = DataBase.HpJobFactory.GetHpJobByHpGuid(session, hpGuid);

                // Without an HP job the scan type, and so the price, is unknown, so nothing is
                // charged.
                if (hpJob == null)
                {
                    Logger.General(nameof(ScannedSheetDeliveredNotification)).Info(serverContextId, "No HP Job found");
                    return;
                }

                // IpFax jobs pass through without per-sheet pricing or budget reduction.
                if (hpJob.Type != HpJobType.IpFax)
                {
                    var priceCalculator = new PriceCalculator();

                    var scannedSheets = OXPd.Helpers.StatisticsTranslator.ToOXPdScannedSheetDeliveredData(payload).scannedSheets;

                    foreach (OXPd.Domain.Statistics.ScannedSheet scannedSheet in scannedSheets)
                    {
                        var mediaSizeId = scannedSheet.mediaSizeId;

                        var tallezoMediaSize = HpTools.ConvertFromHpMediaSize(mediaSizeId);

                        int price;

                        // Scan-to-mail sheets use the mail price. Every other non-fax type is
                        // priced as scan to network.
                        if (hpJob.Type == HpJobType.SCAN_4_MAIL)
                        {
                            price = priceCalculator.GetScan4MailPriceTallezo(DataBase.PriceTableFactory.GetForDeviceOrDefault(device), pages: 1);
                        }
                        else
                        {
                            price = priceCalculator.GetScan4NetPriceTallezo(DataBase.PriceTableFactory.GetForDeviceOrDefault(device), pages: 1);
                        }

                        int overrunPrice = price * device.HpOrNull.OverrunPages;

                        // Every scanned sheet is counted as one monochrome page; there is no
                        // colour detection for scans.
                        hpJob.AddPages(1, 0, tallezoMediaSize);

                        if (HpTools.IsMoneyModeEnabled(device, user))
                        {
                            DataBase.EbxSessionFactory.ReduceBudgetAndBalance(session, user, device, price, hpJob.Type, Config.AccountingPriority);

                            // Same overrun rule as for printed sheets, applied after each sheet's
                            // charge.
                            if (session.BudgetTotal - overrunPrice <= 0)
                            {
                                var message = $"Budget - OverrunPrice (=price * OverrunPages) <= 0 | {session.BudgetTotal} - {overrunPrice}(={price} * {device.HpOrNull.OverrunPages}) <= 0.";
                                Logger.General(nameof(ScannedSheetDeliveredNotification)).Info(serverContextId, message + " Stopping all jobs.");
                                // Here the jobs are stopped on the calling thread, so the
                                // notification waits for the stop. An exception from it falls into
                                // the catch below.
                                HpJobStopper.StopHpJobs(device);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors end processing of the remaining sheets. Sheets charged before the error
                // stay charged.
                Logger.General(nameof(ScannedSheetDeliveredNotification)).Error(serverContextId, e);
            }
        }
    }
}
