/*
 * Runs the mail-print polling service against a remote conversion module over HTTP. StartMailPrint
 * starts one controller thread per host, or per Small Business uid. Each cycle the controller
 * reads all mail-print records, starts one CheckMailPrint worker per enabled record and stops
 * workers whose record is gone or disabled. Each worker sends a getMails request every
 * Config.MailPrintWait milliseconds, asks the module to convert the accepted mails, then turns the
 * returned files into print jobs. Controller and worker share one RunThread flag object, and all
 * workers share the static ShowLog flag.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.MailPrint;
using quaravan.Core.Misc;
using quaravan.ToolBox;
using quaravan.ToolBox.Cloud;
using static quaravan.ToolBox.Cloud.AsposeCloudProtocol;
using quaravan.ToolBox.Misc;
using Logger = quaravan.Core.Log.Logger;

namespace quaravan.Core.FilePrint
{
    /// <summary>
    /// Has only static members, so all state lives in the static maps and the ShowLog flag.
    /// </summary>
    public sealed class CloudAsposeWorker
    {
        /// <summary>
        /// Stop flag shared by one worker and the controller. The controller sets IsRunning to
        /// false and joins the thread. The worker reads the flag only at the top of its loop, so it
        /// stops after its current cycle and wait.
        /// </summary>
        private class RunThread
        {
            public bool IsRunning { get; set; }
        }

        /// <summary>
        /// Shared by every worker thread. The first worker that finds no new mail logs "New mail
        /// count = 0" and clears the flag. Later empty polls from any worker stay quiet until some
        /// worker receives mail and sets it back to true.
        /// </summary>
        private static bool ShowLog = true;

        // only for hosts other than Small Business
        private static Map<OID, Tuple<Thread, RunThread>> mapStatic = null;

        // only for Small Business
        private static ConcurrentDictionary<string, Map<OID, Tuple<Thread, RunThread>>> mapSmallBusiness =
            new ConcurrentDictionary<string, Map<OID, Tuple<Thread, RunThread>>>();

        /// <summary>
        /// Starts at most one controller per map. On a Small Business host, TryAdd succeeds only
        /// for the first call with a given SmallBusiness.StaticUid, so repeated calls start
        /// nothing. On other hosts the null check on mapStatic does the same job.
        /// </summary>
        public static void StartMailPrint()
        {
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                // Small Business
                var map = new Map<OID, Tuple<Thread, RunThread>>();
                // The new map is created before TryAdd, but a thread is started only when this uid
                // had no map yet.
                if (mapSmallBusiness.TryAdd(SmallBusiness.StaticUid, map))
                {
                    StartMailPrintThread(map);
                }
            }
            else
            {
                if (mapStatic == null)
                {
                    mapStatic = new Map<OID, Tuple<Thread, RunThread>>();
                    StartMailPrintThread(mapStatic);
                }
            }
        }

        /// <summary>
        /// The map is passed as the thread start argument, so the controller works on exactly the
        /// map that was registered for this host or uid.
        /// </summary>
        private static void StartMailPrintThread(Map<OID, Tuple<Thread, RunThread>> map)
        {
            (new Thread(ControlThreads) { Name = SmallBusiness.GetNameForThread() }).Start(map);
        }

        /// <summary>
        /// Never returns in normal operation. Each cycle makes the set of running workers match the
        /// enabled records in the database. Errors inside a cycle are logged and the loop goes on;
        /// only an error outside the loop ends the controller.
        /// </summary>
        private static void ControlThreads(object mapObj)
        {
            try
            {
                var map = mapObj as Map<OID, Tuple<Thread, RunThread>>;

                var stopWatch = new Stopwatch();
                while (true)
                {
                    stopWatch.Restart();
                    try
                    {
                        var mailPrintList = new List<IMailPrint>();
                        // Outside the Pro version and the two MailPrintForLP products the list
                        // stays empty, so the cleanup below stops every worker in the map.
                        if (Installation.ProVersion ||
                            Application.CSProduct == CSProduct.MailPrintForLP ||
                            Application.CSProduct == CSProduct.MailPrintForLPWithConnect)
                        {
                            try
                            {
                                // If reading the records fails, the list stays empty. The cleanup
                                // below then treats every running worker as obsolete and stops it;
                                // the next successful read starts them again.
                                mailPrintList = DataBase.MailPrintFactory.GetAll();
                            }
                            catch { } // it will stay empty...
                        }

                        var oidList = mailPrintList.Select(mp => mp.Oid);
                        // ToList takes a snapshot of the obsolete keys first, because the loop
                        // body removes entries from the same map.
                        foreach (var obsoleteThreadOid in map.Keys.Except(oidList).ToList())
                        {
                            if (map.TryGetValue(obsoleteThreadOid, out var threadAndRT))
                            {
                                threadAndRT.Item2.IsRunning = false;
                                // Join blocks the controller until the worker finishes its current
                                // cycle, which can take a full request plus the MailPrintWait
                                // sleep. Other records are handled only after that. If the worker
                                // has already returned, Join returns at once.
                                threadAndRT.Item1.Join();
                            }

                            map.Remove(obsoleteThreadOid);
                        }

                        // An enabled record with no entry gets a new worker. A disabled record
                        // with an entry has its worker stopped and removed. Records already in the
                        // right state are left alone.
                        foreach (var mailPrint in mailPrintList)
                        {
                            if (mailPrint.Enabled)
                            {
                                // existing mail print was enabled
                                if (!map.ContainsKey(mailPrint.Oid))
                                {
                                    var rt = new RunThread
                                    {
                                        IsRunning = true
                                    };

                                    // The worker receives the record as read now and reloads it
                                    // from the database on every cycle.
                                    var thr = new Thread(CheckMailPrint) { Name = SmallBusiness.GetNameForThread() };
                                    // run the task
                                    thr.Start(Tuple.Create(mailPrint, rt));

                                    // The entry is added after the thread has started. The
                                    // controller is the only code that adds to or removes from
                                    // this map.
                                    map.Add(mailPrint.Oid, Tuple.Create(thr, rt));
                                }
                            }
                            else
                            {
                                // existing mail print was disabled or it was never enabled at all
                                if (map.ContainsKey(mailPrint.Oid))
                                {
                                    if (map.TryGetValue(mailPrint.Oid, out var threadAndRT))
                                    {
                                        threadAndRT.Item2.IsRunning = false;
                                        threadAndRT.Item1.Join();
                                    }

                                    map.Remove(mailPrint.Oid);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.System().Error(ex);
                    }

                    // Paces the controller to one cycle per MailPrintWait, counted from the start
                    // of the cycle.
                    WaitTimeout(stopWatch);
                }
            }
            catch (Exception ex)
            {
                Logger.System().Error(ex);
            }
        }

        /// <summary>
        /// Worker loop for one mail-print record. Runs until RunThread.IsRunning is false, until
        /// the record is deleted, or until more than five consecutive module errors disable it.
        /// Every exit from a cycle goes through WaitTimeout, so polling never happens faster than
        /// MailPrintWait.
        /// </summary>
        private static void CheckMailPrint(object tupleObject)
        {
            try
            {
#pragma warning disable IDE0059 // Unnecessary assignment of a value
                // Runs once per worker thread, before any request is sent.
                AsposeLicense.Init();
#pragma warning restore IDE0059 // Unnecessary assignment of a value

                var tuple = (Tuple<IMailPrint, RunThread>)tupleObject;
                var mailPrint = tuple.Item1;
                var rt = tuple.Item2;

                Logger.General().Info(mailPrint.Name, "START CloudAsposeWorker");
                var stopWatch = new Stopwatch();
                while (rt.IsRunning)
                {
                    stopWatch.Restart();
                    try
                    {
                        IMailPrint mp = null;
                        try
                        {
                            // The record is read again on each cycle so that settings and the
                            // error counter reflect the database.
                            mp = DataBase.MailPrintFactory.FindByOID(mailPrint.Oid);
                        }
                        catch
                        {
                            // the record could not be read now, try again later
                            WaitTimeout(stopWatch);
                            // A failed read skips this cycle but keeps the thread alive. A missing
                            // record (null) ends the thread below.
                            continue;
                        }

                        if (mp == null)
                        {
                            Logger.General().Warning(mailPrint.Name,
                                "Mail print was deleted from DataBase. Stopping thread.");
                            // Returning ends the thread. The controller then drops the map entry
                            // once the record is missing from its list; joining a thread that has
                            // finished returns immediately.
                            return;
                        }

                        // get updated version (with the last mail count)
                        mailPrint = mp;

                        // Both the connector parameters and an assigned queue are required.
                        // Otherwise the else branch at the end of this block logs a settings
                        // error.
                        if (MailConnector.CheckMailPrintParameters(mailPrint) && MailPrintHasCorrectRelationSetting(mailPrint))
                        {
                            using (var sendingClient = new HttpClient())
                            {
                                sendingClient.DefaultRequestHeaders.Add("X-AppName", "bririTo");
                                // The getMails call uses the configured timeout as is; the
                                // convertMails call adds one minute to it.
                                sendingClient.Timeout = TimeSpan.FromMilliseconds(Config.AsposeModuleRequestTimeout);
                                if (Config.AsposeModuleExtraLogging)
                                {
                                    Logger.General().Info(mailPrint.Name,
                                        "Sending 'getMails' request to cloud AsposeModule STARTED.");
                                }

                                // The customer id is the startup uid when present and the
                                // configured IP address otherwise. The protocol block carries the
                                // mailbox credentials for the module to use.
                                var radiusHdr = new AsposeMailPrintRequest()
                                {
                                    EndCustomerId = CloudManager.StartupInfo.Uid ?? Config.IpAddress,
                                    MailPrintName = mailPrint.Name,
                                    Type = CloudHeaderType.GetEmailAndConvert,
                                    AsposeMailProtocol = GetAsposeMailProtocol(mailPrint)
                                };

                                // Serialized request body, sent as the POST content.
                                string responseContent = CloudHeader.Serialize(radiusHdr);

                                try
                                {
                                    if (ShowLog || Config.AsposeModuleExtraLogging)
                                    {
                                        Logger.General().Info(mailPrint.Name, "Send 'Get emails' request to the remote AsposeModule.");
                                    }

                                    // .Result blocks this worker thread. A timeout or network
                                    // failure arrives wrapped in an AggregateException and is
                                    // caught further down.
                                    var httpResponse = sendingClient.PostAsync(GetRequestAddress("/getMails"), new StringContent(responseContent)).Result;

                                    // Stays empty unless the response carries the X-AppName
                                    // header. An empty stream is then what reaches Deserialize
                                    // below.
                                    Stream streamResponse = new MemoryStream();

                                    if (httpResponse.Content.ReadAsStreamAsync().Result != null)
                                    {
                                        try
                                        {
                                            // HttpHeaders.GetValues throws
                                            // InvalidOperationException when the header is absent.
                                            // That exception is what routes a response without the
                                            // header into the catch below.
                                            var values = httpResponse.Headers.GetValues("X-AppName");
                                            if (values != null)
                                            {
                                                httpResponse.Content.ReadAsStreamAsync().Result.CopyTo(streamResponse);
                                                streamResponse.Position = 0;
                                            }
                                        }
                                        catch (InvalidOperationException ex)
                                        {
                                            Logger.General().Error(mailPrint.Name, "Header 'X-AppName' is missing. Error: " + ex);

                                            Logger.General().Info(mailPrint.Name, "Get mails request failed. Response content contains error.");
                                            WaitTimeout(stopWatch);
                                            // A response without the header skips this cycle and
                                            // does not raise the error counter.
                                            continue;
                                        }
                                    }

                                    var response = CloudHeader.Deserialize<AsposeGetNewMailsResponse>(new StreamReader(streamResponse).ReadToEnd()) as AsposeGetNewMailsResponse;

                                    // Module errors are counted across cycles in
                                    // mailPrint.ErrorCount, and any successful response resets the
                                    // count to 0. Starting from 0, the sixth error in a row makes
                                    // the count 6. That passes the "> 5" test, so Enabled is set
                                    // to false, the count goes back to 0 and the thread returns.
                                    if (response.ErrorOccured)
                                    {
                                        EventLogger.Error("event.mailprint.exception", new[] { mailPrint.Name, response.ErrorMessage ?? "-" });

                                        // The stored message gets a timestamp prefix. When the
                                        // module sends no message text, "-" is stored instead.
                                        mailPrint.LastErrorMessage = response.ErrorMessage != null ? $"{Core.Misc.DateTimeTools.ToDateTimeString(DateTime.Now)}. {response.ErrorMessage}" : "-";
                                        mailPrint.ErrorCount++;
                                        if (mailPrint.ErrorCount > 5)
                                        {
                                            mailPrint.Enabled = false;
                                            mailPrint.ErrorCount = 0;

                                            EventLogger.Error("mobile_print.mail.mail_disabled", new[] { mailPrint.Name });

                                            // Unlike the other error paths, this return ends the
                                            // worker immediately, without a wait.
                                            return;
                                        }

                                        WaitTimeout(stopWatch);
                                        continue;
                                    }
                                    else
                                    {
                                        mailPrint.LastErrorMessage = "-";
                                        mailPrint.ErrorCount = 0;
                                    }

                                    // Nothing new in the mailbox, so this cycle ends here and no
                                    // convertMails request is sent.
                                    if (response.MailInfoList.Count == 0)
                                    {
                                        if (ShowLog || Config.AsposeModuleExtraLogging)
                                        {
                                            Logger.General().Info(mailPrint.Name + "_" + response.AsposeModuleLogIdentifier, $"New mail count = {0}");
                                            ShowLog = false;
                                        }

                                        WaitTimeout(stopWatch);
                                        continue;
                                    }
                                    else
                                    {
                                        ShowLog = true;
                                    }

                                    // Runs synchronously, so the next poll waits for conversion
                                    // and job creation to finish.
                                    ExecuteConvertMailsRequest(mailPrint, response);
                                }
                                catch (AggregateException ex)
                                {
                                    // Because of .Result, every failure of the POST (timeouts,
                                    // cancellations, connection errors) is wrapped in an
                                    // AggregateException and lands here.
                                    Logger.General().Error(mailPrint.Name, "Timeout exception while sending request '/getMails' to AsposeModule. " + ex);
                                }
                                catch (Exception ex)
                                {
                                    Logger.General().Error(mailPrint.Name, "Error during sending request '/getMails' to AsposeModule. " + ex);
                                }
                            }
                        }
                        else
                        {
                            Logger.General().Error(mailPrint.Name, "Skipping server. Missing parameters.");
                            EventLogger.Error("mobile_print.mail.settings_error", new[] { mailPrint.Name });
                            // Only the in-memory object is changed. The loop keeps running and
                            // reloads the record at the start of the next cycle.
                            mailPrint.Enabled = false;
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.General().Error(mailPrint.Name , e);
                        EventLogger.Error("event.mailprint.exception", new[] { mailPrint.Name, e.Message });
                    }
                    // Normal end of a cycle, reached after a completed conversion or after a
                    // handled exception.
                    WaitTimeout(stopWatch);
                }
            }
            catch (Exception e)
            {
                Logger.System().Error(e);
                EventLogger.Error("event.mailprint.exception", new[] { "", e.Message });
            }
        }

        /// <summary>
        /// Sends the filter decision for every listed mail in one convertMails request. It then
        /// parses the returned files and hands them to CreatePrintJobs. The GUID prefix produced by
        /// GetMailDecision links each returned file to its original mail. Errors are logged here
        /// and never reach the worker loop.
        /// </summary>
        private static void ExecuteConvertMailsRequest(IMailPrint mailPrint, AsposeGetNewMailsResponse asposeGetNewMailsResponse)
        {
            // Measures the request, the response parsing and everything before them. The measured
            // value is passed on as the total conversion time of each job.
            Stopwatch stopwatch = new();
            stopwatch.Start();

            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Add("X-AppName", "bririTo");
                // One minute longer than getMails, because the module has to convert the mails
                // before it responds. For example, a 30000 ms setting gives a 90000 ms timeout.
                client.Timeout = TimeSpan.FromMilliseconds(Config.AsposeModuleRequestTimeout).Add(TimeSpan.FromMinutes(1));
                
                // Used when the record's queue cannot be found. Otherwise the queue's
                // ConvertImageSize decides the page format.
                var format = "A4";
                var queue = DataBase.QueueFactory.FindByOID(mailPrint.QueueId);
                
                if (queue != null)
                {
                    format = queue.ConvertImageSize.ToString();
                }

                var hdr = new AsposeConvertMailsRequest()
                {
                    EndCustomerId = CloudManager.StartupInfo.Uid ?? Config.IpAddress,
                    Type = CloudHeaderType.GetEmailAndConvert,
                    ConvertFormat = format,
                    MinImageSize = mailPrint.MinImageSize,
                    MailPrintDeleteMail = Config.MailPrintDeleteMail,
                    PrintBody = mailPrint.PrintBody,
                    AsposeMailProtocol = GetAsposeMailProtocol(mailPrint),
                    MailDecisionList = new List<AsposeConvertMailsRequest.MailDecision>()
                };

                // Only mails accepted for printing get an entry, keyed by their 36-character GUID
                // prefix. Rejected mails still appear in MailDecisionList, with IsMailPrinting
                // false and an empty prefix.
                var mailDecisionMap = new Map<string, AsposeGetNewMailsResponse.MailInfo>();
                foreach (var email in asposeGetNewMailsResponse.MailInfoList)
                {
                    var decision = GetMailDecision(mailPrint, email);
                    hdr.MailDecisionList.Add(decision);
                    if (!string.IsNullOrEmpty(decision.FileIdBeginning))
                    {
                        mailDecisionMap.Add(decision.FileIdBeginning, email);
                    }
                }

                Logger.General().Info(mailPrint.Name, "Sending 'convertMails' request to cloud AsposeModule STARTED.");

                var content = CloudHeader.Serialize(hdr);
                try
                {
                    var response = client.PostAsync(GetRequestAddress("/convertMails"), new StringContent(content)).Result;
                    Logger.General().Info(mailPrint.Name, "Send 'Convert mails' request to the remote AsposeModule.");

                    // Stays null unless the X-AppName header is present, so the length check below
                    // also covers a missing header.
                    Stream streamResponse = null;
                    if (response.Content.ReadAsStreamAsync().Result != null)
                    {
                        try
                        {
                            var values = response.Headers.GetValues("X-AppName");
                            if (values != null)
                            {
                                streamResponse = response.Content.ReadAsStreamAsync().Result;
                            }
                        }
                        catch (InvalidOperationException ex)
                        {
                            Logger.General().Error(mailPrint.Name, "Header 'X-AppName' is missing. Error: " + ex);

                            // In the error case the response body is logged, cut to at most 1000
                            // characters.
                            var streamResponseContent = response.Content.ReadAsStringAsync().Result;
                            if (string.IsNullOrEmpty(streamResponseContent))
                            {
                                Logger.General().Error(mailPrint.Name, "Error. Content is empty.");
                            }
                            else
                            {
                                Logger.General().Error(mailPrint.Name, "Error content: " + streamResponseContent.Substring(0, Math.Min(streamResponseContent.Length, 1000)));
                            }

                            Logger.General().Info(mailPrint.Name, "Convertion failed. Response content contains error.");
                        }

                        // if response is OK, then Read result
                        if (streamResponse is { Length: > 0 })
                        {
                            // The returned lists are parallel: entry i of each list belongs to the
                            // same converted file.
                            var fileStreams = AsposeResponseParser.ParseConvertResponse(streamResponse, out var fileNames, out var convertionTimeList, mailPrint.Name, out var identifier, out var analyzeDatas);
                            stopwatch.Stop();

                            Logger.General().Info(mailPrint.Name + "_" + identifier, "Convertion mails to Pdf using cloud AsposeModule done in: " + stopwatch.ElapsedMilliseconds + "ms");
                            // Runs inside this try, so an exception during job creation is logged
                            // by the catch below. Files after the failing one are not processed.
                            CreatePrintJobs(mailPrint, mailDecisionMap, fileStreams, fileNames, stopwatch.ElapsedMilliseconds, convertionTimeList, analyzeDatas);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.General().Error(mailPrint.Name, "Error during sending request '/convertMails' to AsposeModule. " + ex);
                }
            }
        }

        /// <summary>
        /// Plain string concatenation, e.g. the configured base address followed by "/getMails".
        /// The base must not end with a slash, or the path gets a double slash.
        /// </summary>
        private static string GetRequestAddress(string path)
        {
            return Config.CloudAsposeModuleAddress + path;
        }

        /// <summary>
        /// Used for a one-off connection check outside the polling threads. Unlike the worker, it
        /// catches nothing. A missing X-AppName header (GetValues throws), a failed POST or a
        /// non-empty ExceptionMessage from the module all reach the caller as exceptions. No
        /// timeout is set, so HttpClient's default applies.
        /// </summary>
        public static int TestConnection(IMailPrint mailPrint, out string podIdentifier)
        {
            using (var testConnectionClient = new HttpClient())
            {
                Logger.General().Info(mailPrint.Name, "Sending 'testMail' request to cloud AsposeModule.");

                var radiusHdr = new AsposeMailPrintRequest()
                {
                    EndCustomerId = CloudManager.StartupInfo.Uid ?? Config.IpAddress,
                    MailPrintName = mailPrint.Name,
                    Type = CloudHeaderType.GetEmailAndConvert,
                    AsposeMailProtocol = GetAsposeMailProtocol(mailPrint),
                };

                var requestContent = CloudHeader.Serialize(radiusHdr);

                testConnectionClient.DefaultRequestHeaders.Add("X-AppName", "bririTo");
                Logger.General().Info(mailPrint.Name, "Send 'testMail' request to the remote AsposeModule.");
                // The address is appended to the text, so the "{0}" placeholder stays in the
                // logged message as written.
                Logger.General().Info(mailPrint.Name, "Address: {0}" + GetRequestAddress("/testMail"));
                var httpResponse = testConnectionClient.PostAsync(GetRequestAddress("/testMail"), new StringContent(requestContent)).Result;

                Stream streamResponse = new MemoryStream();

                var values = httpResponse.Headers.GetValues("X-AppName");
                if (values != null)
                {
                    httpResponse.Content.ReadAsStreamAsync().Result.CopyTo(streamResponse);
                    streamResponse.Position = 0;
                }

                var response =
                    CloudHeader.Deserialize<AsposeGetTestMailsResponse>(new StreamReader(streamResponse).ReadToEnd()) as AsposeGetTestMailsResponse;

                if (!string.IsNullOrEmpty(response.ExceptionMessage))
                {
                    throw new Exception(response.ExceptionMessage);
                }

                podIdentifier = response.AsposeModuleLogIdentifier;
                // Returns the module's mail count and passes back its log identifier through
                // podIdentifier.
                return response.MailsCount;
            }
        }

        /// <summary>
        /// Sleeps for whatever is left of MailPrintWait since the stopwatch was restarted. For
        /// example, with MailPrintWait 60000 and a 12000 ms cycle it sleeps 48000 ms. A cycle that
        /// took longer than MailPrintWait causes no sleep at all.
        /// </summary>
        private static void WaitTimeout(Stopwatch stopWatch)
        {
            stopWatch.Stop();
            if (stopWatch.ElapsedMilliseconds < Config.MailPrintWait)
            {
                Thread.Sleep((int)(Config.MailPrintWait - stopWatch.ElapsedMilliseconds));
            }
        }

        /// <summary>
        /// Creates one print job per converted file. Each file is matched back to its mail through
        /// the GUID prefix of its name, and the file's user is chosen from the sender address or
        /// the record's user settings. A file with no usable user is skipped with an event. Each
        /// job's preview file is renamed to match the new job id.
        /// </summary>
        private static void CreatePrintJobs(IMailPrint mailPrint, Map<string, AsposeGetNewMailsResponse.MailInfo> map,
            List<Stream> fileStreams, List<string> fileNames, long convertionTime, List<long> convertionTimeList,
            List<DocumentAnalyzeData> analyzeDatas)
        {
            var queue = DataBase.QueueFactory.FindByOID(mailPrint.QueueId);
            IUser user = null;

            AsposeGetNewMailsResponse.MailInfo mailInfo = null;
            // The four parallel lists from ParseConvertResponse are walked together, one converted
            // file per step.
            foreach (var (path, fileStream, convTime, analyzeData) in fileNames.Zip(fileStreams, convertionTimeList, analyzeDatas))
            {
                // Reset on every file, so a user found for one file never carries over to the
                // next.
                user = null;

                // validate user for creating print job
                var jobName = path.Substring(37);
                var mailAddress = string.Empty;
                var mailSubject = string.Empty;
                // When no accepted mail matches the prefix, both the sender address and the
                // subject stay empty.
                if (map.TryGetValue(path.Substring(0, 36), out mailInfo))
                {
                    if (!string.IsNullOrEmpty(mailInfo.From))
                    {
                        user = DataBase.UserFactory.FindByMailAddress(mailInfo.From);
                        mailAddress = mailInfo.From;
                    }

                    if (!string.IsNullOrEmpty(mailInfo.Subject))
                    {
                        mailSubject = mailInfo.Subject;
                    }
                }

                // Fallback order: the record's fixed user if UseExistingUser is set, otherwise a
                // user found or created from the sender address if CreateNewUser is set, otherwise
                // the file is skipped.
                if (user == null)
                {
                    if (mailPrint.UseExistingUser)
                    {
                        if (mailPrint.UserID != null)
                        {
                            user = DataBase.UserFactory.FindByOID(mailPrint.UserID);
                        }

                        if (user == null)
                        {
                            Logger.System().Error("Can't find user for mailAddress. From: " + mailAddress + " Subject: " + mailSubject);
                            EventLogger.Error("event.mailprint.user.error", new[] { mailPrint.Name, mailAddress, mailSubject });
                            // Skips only this file; the remaining files are still processed.
                            continue;
                        }
                    }
                    else if (mailPrint.CreateNewUser)
                    {
                        user = DataBase.UserFactory.FindByMailAddress(mailAddress);
                        if (user == null)
                        {
                            // The new user's generated PIN also becomes its internal login
                            // password. PinLength controls the PIN size.
                            user = DataBase.UserFactory.Create(mailAddress, UserCreatorType.MAIL_PRINT);
                            user.Fullname = mailAddress;
                            user.Login.Type = LoginType.Internal;
                            user.Pin = DataBase.UserFactory.GenerateRandomPinAndWriteToDirectory(user, mailPrint.PinLength);
                            user.AllowMobilePinLogin = mailPrint.AllowMobilePinLogin;
                            user.PrimaryEmail = mailAddress;
                            user.Login.Password = user.Pin;
                        }
                    }
                    else
                    {
                        Logger.System().Error("Can't find user for mailAddress. From:" + mailAddress + " Subject:" + mailSubject);
                        EventLogger.Error("event.mailprint.user.error", new[] { mailPrint.Name, mailAddress, mailSubject });
                        continue;
                    }
                }

                var printJobInfo = new PrintJobInfo();
                printJobInfo.DocumentName = jobName;
                printJobInfo.SubmissionTime = DateTime.Now;
                if (!string.IsNullOrEmpty(mailAddress))
                {
                    printJobInfo.SendingHost = mailAddress;
                }

                // The job takes the file stream together with both the total conversion time and
                // this file's own conversion time.
                var createdJob = SimplePrint.CreatePrintJob(user, queue, printJobInfo, fileStream,
                    quaravan.ToolBox.Misc.CreatorType.EMAIL, convertionTime, convTime, mailPrint.Name, analyzeData);

                var doc = jobName + Common.SplitterBetweenNameAndJobId + createdJob.JobId;

                // The converted preview sits in the preview directory as the file name plus
                // ".enc". It is renamed to "preview_<JobId>_0001.jpg.enc" so that it matches the
                // new job. FileInfo.MoveTo throws if the source is missing or the target exists.
                var fileInfo = new FileInfo(Application.PrintPreviewAbsoluteDir + path + ".enc");
                fileInfo.MoveTo(Application.PrintPreviewAbsoluteDir +
                                "preview_" +
                                createdJob.JobId + "_0001.jpg.enc");

                // These config flags mask document and user names in the log as "***" and "*".
                string practDoc = Config.DontRecordDocumentNames ? "***" : doc;
                string practUser = Config.DontRecordUserNames ? "*" : user.Name;
                Logger.General().Info(mailPrint.Name, "[{0}] convert and print '{1}'", practUser, practDoc);
            }
        }

        /// <summary>
        /// Runs the record's connector filter on a mail's sender, subject and size. Only accepted
        /// mails get a fresh GUID as FileIdBeginning, which later prefixes their converted files. A
        /// protocol with no matching settings block leaves the mail rejected.
        /// </summary>
        private static AsposeConvertMailsRequest.MailDecision GetMailDecision(IMailPrint mailPrint,
            AsposeGetNewMailsResponse.MailInfo mailInfo)
        {
            var isMailPrinting = false;
            var beginning = string.Empty;

            if (mailPrint.Protocol == MailPrintProtocol.POP3 && mailPrint.Pop3 != null)
            {
                var connector = new Pop3Connector(mailPrint);
                isMailPrinting = connector.CheckMail(mailInfo.From, mailInfo.Subject, mailInfo.Size, mailPrint);
            }
            else if (mailPrint.Protocol == MailPrintProtocol.IMAP && mailPrint.Imap != null)
            {
                var connector = new ImapConnector(mailPrint);
                isMailPrinting = connector.CheckMail(mailInfo.From, mailInfo.Subject, mailInfo.Size, mailPrint);
            }
            else if (mailPrint.Protocol == MailPrintProtocol.EXCHANGE && mailPrint.Exchange != null)
            {
                var connector = new ExchangeConnector(mailPrint);
                isMailPrinting = connector.CheckMail(mailInfo.From, mailInfo.Subject, mailInfo.Size, mailPrint);
            }
            else if (mailPrint.Protocol == MailPrintProtocol.EXCHANGE_ONLINE && mailPrint.ExchangeOnline != null)
            {
                var connector = new ExchangeOnlineConnector(mailPrint);
                isMailPrinting = connector.CheckMail(mailInfo.From, mailInfo.Subject, mailInfo.Size, mailPrint);
            }

            if (isMailPrinting)
            {
                // A new GUID per accepted mail keeps the file prefixes unique within one
                // convertMails request, and therefore the keys of mailDecisionMap as well.
                beginning = Guid.NewGuid().ToString();
            }

            return new AsposeConvertMailsRequest.MailDecision
            {
                UniqueId = mailInfo.Id,
                IsMailPrinting = isMailPrinting,
                FileIdBeginning = beginning
            };
        }

        /// <summary>
        /// Builds the mailbox settings that the module uses to connect. Only the block for the
        /// record's protocol is filled, and only when that protocol's settings exist. Otherwise
        /// just Protocol is sent.
        /// </summary>
        private static AsposeMailProtocol GetAsposeMailProtocol(IMailPrint mailPrint)
        {
            var resultProtocol = new AsposeMailProtocol()
            {
                Protocol = mailPrint.Protocol,
            };

            if (resultProtocol.Protocol == MailPrintProtocol.POP3 && mailPrint.Pop3 != null)
            {
                resultProtocol.Pop3Protocol = new AsposeMailProtocol.Pop3()
                {
                    Hostname = mailPrint.Pop3.Hostname,
                    Port = mailPrint.Pop3.Port,
                    Username = mailPrint.Pop3.Username,
                    Password = mailPrint.Pop3.Password,
                    Ssl = mailPrint.Pop3.Ssl,
                    ClientTimeout = Config.MailPrintPop3Timeout
                };
            }
            else if (resultProtocol.Protocol == MailPrintProtocol.IMAP && mailPrint.Imap != null)
            {
                resultProtocol.ImapProtocol = new AsposeMailProtocol.Imap()
                {
                    Hostname = mailPrint.Imap.Hostname,
                    Port = mailPrint.Imap.Port,
                    Username = mailPrint.Imap.Username,
                    Password = mailPrint.Imap.Password,
                    Ssl = mailPrint.Imap.Ssl,
                    ClientTimeout = Config.MailPrintImapTimeout
                };
            }
            else if (resultProtocol.Protocol == MailPrintProtocol.EXCHANGE && mailPrint.Exchange != null)
            {
                resultProtocol.ExchangeProtocol = new AsposeMailProtocol.Exchange()
                {
                    Domain = mailPrint.Exchange.Domain,
                    Username = mailPrint.Exchange.Username,
                    Password = mailPrint.Exchange.Password,
                    Url = mailPrint.Exchange.EwsUrl,
                    ClientTimeout = Config.MailPrintExchangeTimeout
                };
            }
            else if (resultProtocol.Protocol == MailPrintProtocol.EXCHANGE_ONLINE && mailPrint.ExchangeOnline != null)
            {
                resultProtocol.ExchangeOnlineProtocol = new AsposeMailProtocol.ExchangeOnline()
                {
                    AccessToken = ExchangeOnlineConnector.GetToken(mailPrint),
                    MailboxUri = mailPrint.ExchangeOnline.MailboxUri,
                    ClientTimeout = Config.MailPrintExchangeOnlineTimeout
                };
            }

            return resultProtocol;
        }

        /// <summary>
        /// The only relation checked is that a queue is assigned. CreatePrintJobs sends every job
        /// to that queue.
        /// </summary>
        private static bool MailPrintHasCorrectRelationSetting(IMailPrint mailPrint)
        {
            return !mailPrint.QueueId.IsNull;
        }
    }
}
