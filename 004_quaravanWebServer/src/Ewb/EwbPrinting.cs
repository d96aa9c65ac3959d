/*
 * Handles print and delete requests from the embedded web browser on a device. PrintJobs releases
 * a chosen list of the user's jobs, PrintAllJobs releases every job waiting for the user, and
 * DeleteJobs removes a chosen list. Each entry point first resolves the device, the caller address
 * and the EWB2 flag through Ewb2Tools.CheckForEwb2, then loads the user from the userBsonId
 * parameter. The print paths check the license and, when the user's settings ask for it, the paper
 * level. They then create a print object per job, layer settings from defaults, the parsed
 * jobDetails parameter, forced policies and color rights, and check quota or balance before
 * handing the list to Printing.ReleaseJobsEmbedded. Every reply is a JObject carrying either ok or
 * error, with ParseJobDetails and CheckBalance shared as helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using quaravan.WebServer.Ewb2;
using quaravan.WebServer.Web.Request;

using Newtonsoft.Json.Linq;

using quaravan.Core;
using quaravan.Core.Misc;
using quaravan.Core.Util;
using quaravan.Core.DB;

using quaravan.ToolBox.Misc;
using quaravan.Core.Util.Checker;

namespace quaravan.WebServer.Ewb
{
    /// <summary>
    /// Has no fields, so each request is handled only from its parameters and database state, and
    /// the public methods can be called in any order.
    /// </summary>
    internal sealed class EwbPrinting
    {

        /// <summary>
        /// Releases the jobs named in the bracketed jobs parameter. For each job it works out
        /// copies, duplex, staple, color and keep. The last assignment to a print setting wins, so
        /// the order of the blocks below decides which setting prevails.
        /// </summary>
        public JObject PrintJobs(WebRequest request)
        {
            bool isEwb2 = false;
            string ip;
            IDevice device;
            // The ip value is used only to tag log lines; isEwb2 chooses how paper is checked and
            // whether the reply carries serialized job info.
            Ewb2Tools.CheckForEwb2(request, out isEwb2, out ip, out device);

            string userBsonId = request.GetParam("userBsonId");
            string jobs = request.GetParam("jobs");
            string jobDetails = request.GetParam("jobDetails");
            bool printAndKeep;
            // A missing or unparsable value leaves printAndKeep false.
            bool.TryParse(request.GetParam("printAndKeep"), out printAndKeep);
            // DocumentNameDesc is the fallback passed in for a missing or unknown sort_order.
            EwbJoblistSort sortOrder = EnumUtil.Parse(request.GetParam("sort_order"), EwbJoblistSort.DocumentNameDesc);

            // Parsed once before the loop and looked up per job ID; a malformed value yields an
            // empty or partial dictionary rather than an exception.
            Dictionary<string, JobDetails> jobDetailList = ParseJobDetails(ip, jobDetails);

            string error = string.Empty;
            string clientErrorMessage = string.Empty;
            // Stays an empty instance when no jobs are released, and that empty instance is what
            // an EWB2 reply serializes in that case.
            var jobInfo = new quaravan.Core.Util.Printing.CloudPrintJobInfo();

            // Without a license or trial nothing is printed and the else branch puts the license
            // text into error.
            if (device.IsLicensedOrTrial())
            {
                IUser user = DataBase.UserFactory.FindByOID(DataBase.Oid.Parse(userBsonId));
                // The session supplies the color print right and the project and subproject names
                // written onto jobs below.
                IEbxSession session = DataBase.EbxSessionFactory.GetOrCreateSession(device, user);

                // Check if the device has enough paper left
                if (PrintSettingsChecker.CheckDoNotPrintIfLowPaper(user))
                {
                    // EWB2 devices are checked through EwbTools; other devices are asked directly
                    // over SNMP. Either way the method returns before any print object is created,
                    // so there is nothing to undo.
                    if (isEwb2)
                    {
                        String snmpMessage, notificationMessage, jsonMessage;
                        if (new EwbTools().IsOneDrawerLowOrEmpty(device, out snmpMessage, out notificationMessage, out jsonMessage))
                        {
                            Log.Logger.General().Info(ip, "DoNotPrintIfLowPaper. Printing for user " + user.Name + " not started. " + snmpMessage);
                            // The reply text is the localized low-paper message followed by the
                            // drawer notification text.
                            var lowPaperResult = new JObject { { "error", Text.GetTextEwb("ewb.print.low_or_no_paper") + notificationMessage } };
                            return lowPaperResult;
                        }
                    }
                    else
                    {
                        var snmp = new quaravan.Core.Util.Snmp.Snmp(device, 0, false);
                        String snmpMessage, notificationMessage, jsonMessage;
                        if (snmp.IsOneDrawerLowOrEmpty(out snmpMessage, out notificationMessage, out jsonMessage))
                        {
                            Log.Logger.General().Info(ip, "DoNotPrintIfLowPaper. Printing for user " + user.Name + " not started. " + snmpMessage);
                            var lowPaperResult = new JObject { { "error", Text.GetTextEwb("ewb.print.low_or_no_paper") + notificationMessage } };
                            return lowPaperResult;
                        }
                    }
                }

                quaravan.Core.Util.Printing printer = new quaravan.Core.Util.Printing(device, user);
                // Expects IDs wrapped in brackets, such as "[a][b]". Any other value skips
                // printing entirely, leaves error empty, and so still produces an ok reply.
                if (jobs.Length > 0 && jobs.StartsWith("[") && jobs.EndsWith("]"))
                {
                    // Trimming the outer brackets turns "[a][b]" into "a][b". The char array makes
                    // Split cut at either bracket, which gives "a" and "b" once empty pieces are
                    // removed.
                    string[] jobList = jobs.Substring(1, jobs.Length - 2)
                        .Split("][".ToArray(), StringSplitOptions.RemoveEmptyEntries);
                    List<IJob> printJobs = new List<IJob>();
                    // Only IDs among the user's own jobs on this device are looked up, so a
                    // foreign or unknown ID is handled exactly like a job missing from the
                    // database.
                    HashSet<string> userJobIds = new HashSet<string>(printer.GetJobs(false).Select(job => job.JobId));
                    foreach (string jobId in jobList)
                    {
                        // The && style ternary means the database is queried only for IDs the user
                        // owns.
                        IJob j = userJobIds.Contains(jobId) ? DataBase.JobFactory.FindByJobId(jobId) : null;
                        JobDetails jobDetail = new JobDetails();
                        if (j != null)
                        {
                            // All settings below go onto this print object. CheckBalance later
                            // reads it back through PrintOrNull, and the quota failure path
                            // removes it again.
                            IPrint print = j.CreatePrintObject(device, user);
                            print.StartTime = DateTime.Now;
                            print.LastError = "";
                            // printAndKeep forces keeping. Otherwise the user and device default
                            // applies, and job details may still override that default further
                            // down.
                            if (printAndKeep)
                            {
                                print.Keep = true;
                            }
                            else
                            {
                                print.Keep = PrintSettingsChecker.CheckKeepJobAfterPrintingDefault(user, device);
                            }
                            // Each string records the reason for the latest change to one setting;
                            // a later override replaces the text, so only the final reason is
                            // logged.
                            string manualOverrideColor = string.Empty;
                            string manualOverrideDuplex = string.Empty; ;
                            string manualStaple = string.Empty; ;
                            // Defaults come first so that client job details, forced policies and
                            // rights checks can all override them.
                            if(PrintSettingsChecker.CheckDefaultMono(j , device))
                            {
                                print.SetColor = EbxRenderModes.GRAYSCALE;
                                manualOverrideColor = "PrintBwByDefault active. Changed to GRAYSCALE.";
                            }
                            // Only DuplexBook and Simplex defaults change anything; any other
                            // returned mode leaves SetDuplex as the print object created it.
                            EbxDuplexMode defaultDuplexMode = PrintSettingsChecker.CheckDefaultDuplexMode(j, device);
                            if (defaultDuplexMode == EbxDuplexMode.DuplexBook)
                            {
                                print.SetDuplex = EbxDuplexMode.DuplexBook;
                                manualOverrideDuplex = "PrintDuplexByDefault active. Changed to DuplexBook.";
                            }
                            if (defaultDuplexMode == EbxDuplexMode.Simplex)
                            {
                                print.SetDuplex = EbxDuplexMode.Simplex;
                                manualOverrideDuplex = "PrintSimplexByDefault active. Changed to Simplex.";
                            }

                            // Client details override the defaults above. SetDuplex is assigned
                            // whatever the parsed detail holds, including the field's default when
                            // the client sent no duplexMode.
                            if (jobDetailList.ContainsKey(jobId))
                            {
                                jobDetail = jobDetailList[jobId];
                                print.SetCopies = jobDetail.multiCount;
                                print.SetDuplex = jobDetail.ebxDuplexMode;
                                manualOverrideDuplex = "EWB job details found. Duplex changed to " + print.SetDuplex.ToString() + ".";
                                // Staple mode is set only from job details; a non-None value adds
                                // a staple note to the log line.
                                print.SetStaple = jobDetail.ebxStableMode;
                                if (print.SetStaple != EbxStapleMode.None)
                                {
                                    manualStaple = "Staple set to " + print.SetStaple.ToString() + ".";
                                }
                                if (jobDetail.printBW)
                                {
                                    print.SetColor = EbxRenderModes.GRAYSCALE;
                                }
                                else
                                {
                                    // An empty SetColor means the job keeps its own color;
                                    // CheckBalance treats empty the same way.
                                    print.SetColor = "";
                                }
                                // Checked after printBW, so a detail with both printBW and printEB
                                // true ends up as erasable blue.
                                if (jobDetail.printEB)
                                {
                                    print.SetColor = EbxRenderModes.ERASABLEBLUE;
                                }
                                if (print.SetColor == "")
                                {
                                    manualOverrideColor = "EWB job details found. Color will not be changed.";
                                } else
                                {
                                    manualOverrideColor = "EWB job details found. Color changed to " + print.SetColor + ".";
                                }
                                // printAndKeep beats the detail keep flag; a null detail keep
                                // leaves the default from above in place.
                                if (printAndKeep)
                                {
                                    print.Keep = true;
                                }
                                else
                                {
                                    if (jobDetail.keep != null)
                                    {
                                        print.Keep = (bool)jobDetail.keep;
                                    }
                                }
                            }

                            // Forcing duplex applies only to jobs submitted as Simplex. The script
                            // flag is checked second, so its message is the one logged when both
                            // apply.
                            if (j.DuplexMode == EbxDuplexMode.Simplex)
                            {
                                if (PrintSettingsChecker.CheckForceDuplex(j, device))
                                {
                                    print.SetDuplex = EbxDuplexMode.DuplexBook;
                                    manualOverrideDuplex = "force_duplex active. Changed to DuplexBook.";
                                }
                                if (j.ScriptConvertToDuplex)
                                {
                                    print.SetDuplex = EbxDuplexMode.DuplexBook;
                                    manualOverrideDuplex = "ScriptConvertToDuplex active. Changed to DuplexBook.";
                                }
                            }

                            // Grayscale forcing is skipped for jobs already rendered grayscale,
                            // and it overrides a color choice made in job details.
                            if (j.RenderMode != EbxRenderModes.GRAYSCALE)
                            {
                                if (PrintSettingsChecker.CheckForceMono(j, device))
                                {
                                    print.SetColor = EbxRenderModes.GRAYSCALE;
                                    manualOverrideColor = "force_mono active. Changed to GRAYSCALE.";
                                }
                                if (j.ScriptConvertToBW)
                                {
                                    print.SetColor = EbxRenderModes.GRAYSCALE;
                                    manualOverrideColor = "ScriptConvertToBW active. Changed to GRAYSCALE.";
                                }
                            }

                            // A missing color right turns any earlier color choice into grayscale.
                            // The erasable blue block below still runs afterwards: for a job with
                            // force_erasable_blue, this grayscale is replaced by erasable blue.
                            if (session.Rights[EbxPermission.ColorPrint] != EbxRightStatus.OK)
                            {
                                print.SetColor = EbxRenderModes.GRAYSCALE;
                                manualOverrideColor = "No color rights. Changed to GRAYSCALE.";                                
                            }

                            if (j.RenderMode != EbxRenderModes.ERASABLEBLUE)
                            {
                                if (PrintSettingsChecker.CheckForceErasableBlue(j, device))
                                {
                                    print.SetColor = EbxRenderModes.ERASABLEBLUE;
                                    manualOverrideColor = "force_erasable_blue active. Changed to Erasable Blue.";
                                }
                                if (j.ScriptConvertToEB)
                                {
                                    print.SetColor = EbxRenderModes.ERASABLEBLUE;
                                    manualOverrideColor = "ScriptConvertToEB active. Changed to Erasable Blue.";
                                }
                            }

                            // Builds one line per job from the non-empty reasons, each prefixed by
                            // a space, such as " force_mono active. Changed to GRAYSCALE.
                            // PrintDuplexByDefault active. Changed to DuplexBook.".
                            string printLogString = string.Empty;
                            if (!string.IsNullOrEmpty(manualOverrideColor))
                            {
                                printLogString += " " + manualOverrideColor;
                            }
                            if (!string.IsNullOrEmpty(manualOverrideDuplex))
                            {
                                printLogString += " " + manualOverrideDuplex;
                            }
                            if (!string.IsNullOrEmpty(manualStaple))
                            {
                                printLogString += " " + manualStaple;
                            }

                            if (!string.IsNullOrEmpty(printLogString))
                            {
                                Log.Logger.General().Info(ip, j.JobId + " " + printLogString);
                            }

                            // Only jobs without a popup take the session's project and subproject;
                            // other jobs keep the values they already carry.
                            if (j.PopupType == PopupType.None)
                            {
                                j.ProjectName = session.Project;
                                j.SubprojectName = session.Subproject;
                            }

                            printJobs.Add(j);
                        }
                        else
                        {
                            // A missing job does not stop the loop. The remaining jobs are still
                            // released, but because error is non-empty the reply carries error
                            // instead of ok.
                            Log.Logger.General().Error(ip, "No Job found in DataBase for jobID=" + jobId);
                            error += "No Job found in DataBase for jobID=" + jobId + "<br>";
                        }
                    }

                    // Sorting happens before the quota check and release, so jobs are released in
                    // the requested order.
                    printJobs = sortPrintJobs(printJobs, sortOrder);

                    // Only quota accounts are checked here; other accounting types go straight to
                    // release.
                    if (user.AccountingType == UserAccType.Quota)
                    {
                        // Quota is tried before balance. ReducingBalanceType records which source
                        // the release should charge.
                        if (new QuotaChecker().CheckTotalQuota(user, device, printJobs))
                        {
                            user.ReducingBalanceType = ReduceBalanceType.Quota;
                        }
                        else if (CheckBalance(user, device, printJobs))
                        {
                            user.ReducingBalanceType = ReduceBalanceType.Balance;
                        }
                        else
                        {
                            // The quota text is appended after any missing-job lines already
                            // collected.
                            error += Text.GetText("notification.reason.no_quota_balance");

                            // Undoes CreatePrintObject for every collected job before returning,
                            // since none of them will be released.
                            foreach (IJob j in printJobs)
                            {
                                j.RemovePrintObject();
                            }

                            var failedResult = new JObject { { "error", error } };
                            return failedResult;
                        }
                    }

                    // clientErrorMessage is reported in the reply whether or not error is empty.
                    jobInfo = printer.ReleaseJobsEmbedded(printJobs, out clientErrorMessage);
                }
            }
            else
            {
                Log.Logger.General().Error(ip, "no license");
                error += Text.GetText("ewb.info.no_license");
            }

            JObject jsonResult = new JObject();
            // With no error, the reply is ok. For EWB2 it is the serialized job info with ok
            // added, which replaces the empty object.
            if (error.Length == 0)
            {
                if (isEwb2)
                {
                    jsonResult = jobInfo.Serialize();
                    jsonResult.Add("ok", true);
                }
                else
                {
                    jsonResult.Add("ok", true);
                }
            }
            else
            {
                jsonResult.Add("error", error);
            }
            if (!string.IsNullOrEmpty(clientErrorMessage))
            {
                jsonResult.Add("clientErrorMessage", clientErrorMessage);
            }

            return jsonResult;
        }

        /// <summary>
        /// Returns a new ordered list. The default case matches DateTimeDesc, and because LINQ
        /// ordering is stable, jobs with equal keys keep their collected order.
        /// </summary>
        private List<IJob> sortPrintJobs(List<IJob> printJobs, EwbJoblistSort sortOrder)
        {
            switch (sortOrder)
            {
                case EwbJoblistSort.DocumentNameAsc:
                    printJobs = printJobs.OrderBy(x => x.DocumentName).ToList();
                    break;

                case EwbJoblistSort.DocumentNameDesc:
                    printJobs = printJobs.OrderByDescending(x => x.DocumentName).ToList();
                    break;

                case EwbJoblistSort.DateTimeAsc:
                    printJobs = printJobs.OrderBy(x => x.Created).ToList();
                    break;

                case EwbJoblistSort.DateTimeDesc:
                    printJobs = printJobs.OrderByDescending(x => x.Created).ToList();
                    break;

                default:
                    printJobs = printJobs.OrderByDescending(x => x.Created).ToList();
                    break;
            }

            return printJobs;
        }

        /// <summary>
        /// Releases every job the user has waiting on this device. The settings chain mirrors
        /// PrintJobs, but the job list comes from GetJobs instead of the request, so there are no
        /// missing-job errors, and keeping starts from keepJobs rather than a printAndKeep
        /// parameter.
        /// </summary>
        public JObject PrintAllJobs(WebRequest request)
        {
            bool isEwb2 = false;
            string ip;
            IDevice device;
            Ewb2Tools.CheckForEwb2(request, out isEwb2, out ip, out device);

            string userBsonId = request.GetParam("userBsonId");
            // Read but not used below; keeping is decided from the user and device settings
            // instead.
            string keep = request.GetParam("keep");
            string jobDetails = request.GetParam("jobDetails");
            EwbJoblistSort sortOrder = EnumUtil.Parse(request.GetParam("sort_order"), EwbJoblistSort.DateTimeDesc);
            Dictionary<string, JobDetails> jobDetailList = ParseJobDetails(ip, jobDetails);

            string error = string.Empty;
            string clientErrorMessage = string.Empty;
            var jobInfo = new quaravan.Core.Util.Printing.CloudPrintJobInfo();

            if (device.IsLicensedOrTrial())
            {
                IUser user = DataBase.UserFactory.FindByOID(DataBase.Oid.Parse(userBsonId));
                IEbxSession session = DataBase.EbxSessionFactory.GetOrCreateSession(device, user);

                // Check if the device has enough paper left
                if (PrintSettingsChecker.CheckDoNotPrintIfLowPaper(user))
                {
                    if (isEwb2)
                    {
                        String snmpMessage, notificationMessage, jsonMessage;
                        if (new EwbTools().IsOneDrawerLowOrEmpty(device, out snmpMessage, out notificationMessage, out jsonMessage))
                        {
                            Log.Logger.General().Info(ip, "DoNotPrintIfLowPaper. Printing for user " + user.Name + " not started. " + snmpMessage);
                            var lowPaperResult = new JObject { { "error", Text.GetTextEwb("ewb.print.low_or_no_paper") + notificationMessage } };
                            return lowPaperResult;
                        }
                    }
                    else
                    {
                        var snmp = new quaravan.Core.Util.Snmp.Snmp(device, 0, false);
                        String snmpMessage, notificationMessage, jsonMessage;
                        if (snmp.IsOneDrawerLowOrEmpty(out snmpMessage, out notificationMessage, out jsonMessage))
                        {
                            Log.Logger.General().Info(ip, "DoNotPrintIfLowPaper. Printing for user " + user.Name + " not started. " + snmpMessage);
                            var lowPaperResult = new JObject { { "error", Text.GetTextEwb("ewb.print.low_or_no_paper") + notificationMessage } };
                            return lowPaperResult;
                        }
                    }
                }

                // if the user has no color rights, we pull only BW jobs
                bool pullOnlyBWJobs = false;
                // Color jobs are left out of the fetch only when the device hides color print and
                // the user lacks the right. Otherwise they are fetched and turned to grayscale by
                // the rights check further down.
                if (device.HideColorPrintIfNoRights && session.Rights[EbxPermission.ColorPrint] != EbxRightStatus.OK)
                {
                    pullOnlyBWJobs = true;
                }

                bool keepJobs = false;
                // In cloud mode, quick print turns keeping off even when the keep default is set;
                // outside cloud mode only the keep default counts.
                if (quaravan.Core.App.Config.CloudMode)
                {
                    if (!PrintSettingsChecker.CheckQuickPrint(user, device) && PrintSettingsChecker.CheckKeepJobAfterPrintingDefault(user, device))
                    {
                        keepJobs = true;
                    }
                } else
                {
                    if (PrintSettingsChecker.CheckKeepJobAfterPrintingDefault(user, device))
                    {
                        keepJobs = true;
                    }
                }

                quaravan.Core.Util.Printing printer = new quaravan.Core.Util.Printing(device, user);
                // An empty list leaves printJobs empty, so the quota check and the release run on
                // an empty list.
                List<IJob> f = printer.GetJobs(pullOnlyBWJobs);
                List<IJob> printJobs = new List<IJob>();
                foreach (IJob j in f)
                {
                    JobDetails jobDetail = new JobDetails();
                    IPrint print = j.CreatePrintObject(device, user);
                    print.StartTime = System.DateTime.Now;
                    print.LastError = "";
                    // keepJobs is the baseline that a non-null keep from job details replaces.
                    print.Keep = keepJobs;
                    string manualOverrideColor = string.Empty;
                    string manualOverrideDuplex = string.Empty;
                    if (PrintSettingsChecker.CheckDefaultMono(j, device))
                    {
                        print.SetColor = EbxRenderModes.GRAYSCALE;
                        manualOverrideColor = "PrintBwByDefault active. Changed to GRAYSCALE.";
                    }
                    EbxDuplexMode defaultDuplexMode = PrintSettingsChecker.CheckDefaultDuplexMode(j, device);
                    if (defaultDuplexMode == EbxDuplexMode.DuplexBook)
                    {
                        print.SetDuplex = EbxDuplexMode.DuplexBook;
                        manualOverrideDuplex = "PrintDuplexByDefault active. Changed to DuplexBook.";
                    }
                    if (defaultDuplexMode == EbxDuplexMode.Simplex)
                    {
                        print.SetDuplex = EbxDuplexMode.Simplex;
                        manualOverrideDuplex = "PrintSimplexByDefault active. Changed to Simplex.";
                    }

                    // Detail lookup uses the job's own ID, since there is no request list to index
                    // by here.
                    if (jobDetailList.ContainsKey(j.JobId))
                    {
                        jobDetail = jobDetailList[j.JobId];
                        print.SetCopies = jobDetail.multiCount;
                        print.SetDuplex = jobDetail.ebxDuplexMode;
                        manualOverrideDuplex = "EWB job details found. Duplex changed to " + print.SetDuplex.ToString() + ".";
                        if (jobDetail.printBW)
                        {
                            print.SetColor = EbxRenderModes.GRAYSCALE;
                        }
                        else
                        {
                            print.SetColor = "";
                        }
                        if (jobDetail.printEB)
                        {
                            print.SetColor = EbxRenderModes.ERASABLEBLUE;
                        }
                        if (print.SetColor == "")
                        {
                            manualOverrideColor = "EWB job details found. Color will not be changed.";
                        } else
                        {
                            manualOverrideColor = "EWB job details found. Color changed to " + print.SetColor + ".";
                        }
                        if (jobDetail.keep != null)
                        {
                            print.Keep = (bool)jobDetail.keep;
                        }
                    }

                    // Same override order as PrintJobs: forced duplex only for Simplex jobs, then
                    // grayscale forcing, then color rights, then erasable blue forcing.
                    if (j.DuplexMode == EbxDuplexMode.Simplex)
                    {
                        if (PrintSettingsChecker.CheckForceDuplex(j, device))
                        {
                            print.SetDuplex = EbxDuplexMode.DuplexBook;
                            manualOverrideDuplex = "force_duplex active. Changed to DuplexBook.";
                        }
                        if (j.ScriptConvertToDuplex)
                        {
                            print.SetDuplex = EbxDuplexMode.DuplexBook;
                            manualOverrideDuplex = "ScriptConvertToDuplex active. Changed to DuplexBook.";
                        }
                    }

                    if (j.RenderMode != EbxRenderModes.GRAYSCALE)
                    {
                        if (PrintSettingsChecker.CheckForceMono(j, device))
                        {
                            print.SetColor = EbxRenderModes.GRAYSCALE;
                            manualOverrideColor = "force_mono active. Changed to GRAYSCALE.";
                        }
                        if (j.ScriptConvertToBW)
                        {
                            print.SetColor = EbxRenderModes.GRAYSCALE;
                            manualOverrideColor = "ScriptConvertToBW active. Changed to GRAYSCALE.";
                        }
                    }
                    if (session.Rights[EbxPermission.ColorPrint] != EbxRightStatus.OK)
                    {
                        print.SetColor = EbxRenderModes.GRAYSCALE;
                        manualOverrideColor = "No color rights. Changed to GRAYSCALE";
                    }
                    if (j.RenderMode != EbxRenderModes.ERASABLEBLUE)
                    {
                        if (PrintSettingsChecker.CheckForceErasableBlue(j, device))
                        {
                            print.SetColor = EbxRenderModes.ERASABLEBLUE;
                            manualOverrideColor = "force_erasable_blue active. Changed to Erasable Blue.";
                        }
                        if (j.ScriptConvertToEB)
                        {
                            print.SetColor = EbxRenderModes.ERASABLEBLUE;
                            manualOverrideColor = "ScriptConvertToEB active. Changed to Erasable Blue.";
                        }
                    }

                    string printLogString = string.Empty;
                    if (!string.IsNullOrEmpty(manualOverrideColor))
                    {
                        printLogString += " " + manualOverrideColor;
                    }
                    if (!string.IsNullOrEmpty(manualOverrideDuplex))
                    {
                        printLogString += " " + manualOverrideDuplex;
                    }

                    if (!string.IsNullOrEmpty(printLogString))
                    {
                        Log.Logger.General().Info(ip, j.JobId + " " + printLogString);
                    }

                    // Same project rule as PrintJobs: only jobs without a popup take the session's
                    // project names.
                    if (j.PopupType == PopupType.None)
                    {
                        j.ProjectName = session.Project;
                        j.SubprojectName = session.Subproject;
                    }

                    printJobs.Add(j);
                }

                // On failure every job's print object is removed and the method returns before
                // anything is released.
                if (user.AccountingType == UserAccType.Quota)
                {
                    if (new QuotaChecker().CheckTotalQuota(user, device, printJobs))
                    {
                        user.ReducingBalanceType = ReduceBalanceType.Quota;
                    }
                    else if (CheckBalance(user, device, printJobs))
                    {
                        user.ReducingBalanceType = ReduceBalanceType.Balance;
                    }
                    else
                    {
                        error += Text.GetText("notification.reason.no_quota_balance");

                        foreach (IJob j in printJobs)
                        {
                            j.RemovePrintObject();
                        }

                        var failedResult = new JObject {{ "error", error }};
                        return failedResult;
                    }

                }

                jobInfo = printer.ReleaseJobsEmbedded(printJobs, out clientErrorMessage);
            }
            else
            {
                Log.Logger.General().Error(ip, "no license");
                error += Text.GetText("ewb.info.no_license");
            }

            JObject jsonResult = new JObject();
            if (error.Length == 0)
            {
                if (isEwb2)
                {
                    jsonResult = jobInfo.Serialize();
                    jsonResult.Add("ok", true);
                }
                else
                {
                    jsonResult.Add("ok", true);
                }
            }
            else
            {
                jsonResult.Add("error", error);
            }
            if (!string.IsNullOrEmpty(clientErrorMessage))
            {
                jsonResult.Add("clientErrorMessage", clientErrorMessage);
            }

            return jsonResult;
        }

        /// <summary>
        /// Deletes the bracketed job IDs the user owns. There is no license or paper check, and
        /// found jobs are deleted even when other IDs were missing, which still yields an error
        /// reply.
        /// </summary>
        public JObject DeleteJobs(WebRequest request)
        {
            string ip;
            bool isEwb2;
            IDevice device;
            Ewb2Tools.CheckForEwb2(request, out isEwb2, out ip, out device);

            string userBsonId = request.GetParam("userBsonId");
            string jobs = request.GetParam("jobs");

            string error = "";

            // A value that is not bracketed deletes nothing and returns ok, because error stays
            // empty.
            if (jobs.Length > 0 && jobs.StartsWith("[") && jobs.EndsWith("]"))
            {
                string[] jobList = jobs.Substring(1, jobs.Length - 2).Split("][".ToArray(), StringSplitOptions.RemoveEmptyEntries);
                List<IJob> deleteJobs = new List<IJob>();
                IUser user = DataBase.UserFactory.FindByOID(DataBase.Oid.Parse(userBsonId));
                // Same ownership filter as PrintJobs, so the user can only delete jobs returned
                // for them on this device.
                HashSet<string> userJobIds = new HashSet<string>(new quaravan.Core.Util.Printing(device, user).GetJobs(false).Select(job => job.JobId));
                foreach (string jobId in jobList)
                {
                    IJob j = userJobIds.Contains(jobId) ? DataBase.JobFactory.FindByJobId(jobId) : null;
                    if (j != null)
                    {
                        deleteJobs.Add(j);
                    }
                    else
                    {
                        Log.Logger.General().Error(ip, "No Job found in DataBase for jobID=" + jobId);
                        error += "No Job found in DataBase for jobID=" + jobId + "<br>";
                    }
                }

                // Runs even with an empty list. DeletedByUser is the reason passed to JobRemover
                // for these removals.
                new quaravan.Core.Util.JobRemover().DeleteJobs(device, deleteJobs, EcoReason.DeletedByUser);
            }
            if (error.Length == 0)
            {
                return new JObject { { "ok", true } };
            }
            return new JObject { { "error", error } };
        }

        /// <summary>
        /// Turns a JSON-like string such as
        /// {"A":{"multiCount":2,"printBW":true},"B":{"keep":false}} into a dictionary keyed by job
        /// ID. It works by string splitting rather than a JSON parser, and returns an empty
        /// dictionary for null, empty or "{}".
        /// </summary>
        public Dictionary<string, JobDetails> ParseJobDetails(string ip, string jobDetails)
        {
            Dictionary<string, JobDetails> jobDetailsList = new Dictionary<string, JobDetails>();
            if (jobDetails == null || jobDetails.Length == 0 || jobDetails == "{}")
            {
                return jobDetailsList;
            }

            try
            {
                // Splitting at "}," separates jobs: the example gives
                // {"A":{"multiCount":2,"printBW":true and "B":{"keep":false}}.
                string[] jobsJobDetails = jobDetails.Split(new String[] { "}," }, StringSplitOptions.None);

                for (int i = 0; i < jobsJobDetails.Length; i++)
                {
                    // Removing every quote and closing brace, then one leading "{", turns the
                    // first piece into A:{multiCount:2,printBW:true and the second into
                    // B:{keep:false.
                    jobsJobDetails[i] = jobsJobDetails[i].Replace("\"", "");
                    jobsJobDetails[i] = jobsJobDetails[i].Replace("}", "");
                    if (jobsJobDetails[i].StartsWith("{"))
                    {
                        jobsJobDetails[i] = jobsJobDetails[i].Remove(0, 1);
                    }
                }

                for (int i = 0; i < jobsJobDetails.Length; i++)
                {
                    // Splitting at "{" separates "A:" from "multiCount:2,printBW:true"; removing
                    // the colon from the first part leaves the job ID "A".
                    string[] jobJobDetails = jobsJobDetails[i].Split(new String[] { "{" }, StringSplitOptions.None);
                    JobDetails jobDetail = new JobDetails();
                    string jobId = jobJobDetails[0].Replace(":", "");

                    // Each comma piece is one key:value pair; unknown keys are ignored.
                    string[] details = jobJobDetails[1].Split(new String[] { "," }, StringSplitOptions.None);
                    foreach (string detail in details)
                    {
                        string[] value = detail.Split(new String[] { ":" }, StringSplitOptions.None);
                        if (value[0] == "multiCount")
                        {
                            // TryParse writes 0 on failure, so an unparsable multiCount yields 0
                            // copies.
                            Int32.TryParse(value[1], out jobDetail.multiCount);
                        }
                        else if (value[0] == "duplexMode")
                        {
                            jobDetail.ebxDuplexMode = EnumUtil.Parse(value[1], EbxDuplexMode.None);
                        }
                        else if (value[0] == "stapleMode")
                        {
                            jobDetail.ebxStableMode = EnumUtil.Parse(value[1], EbxStapleMode.None);
                        }
                        else if (value[0] == "printBW")
                        {
                            // Only the exact lowercase text "true" sets the flag; anything else
                            // gives false.
                            jobDetail.printBW = value[1] == "true" ? true : false;
                        }
                        else if (value[0] == "printEB")
                        {
                            jobDetail.printEB = value[1] == "true" ? true : false;
                        }
                        else if (value[0] == "keep")
                        {
                            // keep is three-valued: true, false, or null for any other text, where
                            // null means the caller's keep setting stays as it is.
                            if (value[1] == "true")
                            {
                                jobDetail.keep = true;
                            } else if (value[1] == "false")
                            {
                                jobDetail.keep = false;
                            }
                            else
                            {
                                jobDetail.keep = null;
                            }
                        }
                    }
                    // Dictionary.Add throws on a duplicate job ID. The catch below then stops
                    // parsing, keeping the entries added so far.
                    jobDetailsList.Add(jobId, jobDetail);
                }
            }
            catch (Exception ex)
            {
                // Malformed input, such as an entry without "{" that makes index 1 out of range,
                // is only logged, and the partially filled dictionary is returned.
                Log.Logger.General().Error(ip, ex);
            }

            return jobDetailsList;
        }

        /// <summary>
        /// Sums a price over all jobs and asks BalanceChecker whether the user can pay it. Print
        /// object settings are used where they exist, so overrides such as forced grayscale lower
        /// the price.
        /// </summary>
        private bool CheckBalance(IUser user, IDevice device, List<IJob> jobs)
        {
            int price = 0;
           
            foreach (IJob job in jobs)
            {
                // Copy counts below 1 on the job are priced as 1.
                int copies = (job.Copies < 1) ? 1 : job.Copies;
                bool color = job.Color;
                if (job.PrintOrNull != null)
                {
                    // With a print object, its SetCopies replaces the job's copy count.
                    copies = job.PrintOrNull.SetCopies;
                    // Empty SetColor keeps the job's color. Otherwise the job counts as color only
                    // if it was color and the new setting is not grayscale: a color job set to
                    // GRAYSCALE is priced as black and white, while a color job set to
                    // ERASABLEBLUE stays color.
                    color = string.IsNullOrEmpty(job.PrintOrNull.SetColor) ? job.Color : (job.PrintOrNull.SetColor != EbxRenderModes.GRAYSCALE && job.Color);
                }
                if (color)
                {
                    price += new quaravan.Core.Util.PriceCalculator().CalcPrice(user, device, job.Format.ToString(), job.RenderMode, color, job.Pages, job.PagesBw, job.PagesColor, copies);
                }
                else
                {
                    // Black and white pricing passes 0 for both the black and white and the color
                    // page counts, leaving only the total page count.
                    price += new quaravan.Core.Util.PriceCalculator().CalcPrice(user, device, job.Format.ToString(), job.RenderMode, color, job.Pages, 0, 0, copies);
                }
            }

            return new BalanceChecker().HasUserEnoughBalanceForMobileEbxJob(user, device, price);
        }

        /// <summary>
        /// Holds one job's client choices from ParseJobDetails; fields not present in the string
        /// keep their default values.
        /// </summary>
        public class JobDetails
        {
            public int multiCount;
            public EbxDuplexMode ebxDuplexMode;
            public bool printBW;
            public bool printEB;
            /// <summary>
            /// Nullable so that "no instruction" can be told apart from an explicit false.
            /// </summary>
            public bool? keep;
            /// <summary>
            /// Filled from the stapleMode key and applied only by PrintJobs.
            /// </summary>
            public EbxStapleMode ebxStableMode;
        }
    }
}
