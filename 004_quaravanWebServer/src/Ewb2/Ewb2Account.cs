/*
 * Turns device job logs into accounting records and, after a print, may release the user's next
 * queued single-print job. There are two routes in. Accounting reads a JSON log_list, builds a
 * RecordData per entry and prices its pages with PriceCalculator prices. AccountOpenPlatformLogs
 * unwraps JSON that carries an XML getLogResponse, gathers the entry lists and sends each job
 * entry to a per-kind Account method guarded by a workflow-id duplicate check. Shared state lives
 * in the database factories, the Config switches and the device's LastAccountedWorkflowId, which
 * that duplicate check reads and advances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using quaravan.Solvimex.Connector.OpenPlatform;
using quaravan.Solvimex.EventHandler.OpenPlatform;
using quaravan.WebServer.Log;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.Core.Util;
using quaravan.Core.Util.Checker;
using quaravan.ToolBox.Misc;
using XmlSerializer = System.Xml.Serialization.XmlSerializer;
using System.Globalization;

namespace quaravan.WebServer.Ewb2
{
    static class Ewb2Account
    {
        /// <summary>
        /// Placeholder compared against user and document names read from logs; a value equal to it
        /// is treated like an empty one, so the request's own username or documentName is used in
        /// its place.
        /// </summary>
        private const string CONFIDENTIAL_DATA_REPLACEMENT = "**********";

        /// <summary>
        /// Accounts each entry of log_object["log_list"] as a copy or print and returns the release
        /// data of the last single-print job released here, or an empty JObject when none was.
        /// Entries whose job_type is neither "Copy" nor "Print" still go through
        /// CreateDataFromPrintLogEntry, which can delete a matching queued job, but are not
        /// recorded. A null log_object is logged and thrown as an exception.
        /// </summary>
        public static JObject Accounting(IDevice device, JObject log_object)
        {
            var result = new JObject();
            if (log_object == null)
            {
                Logger.General().Info(device.UniqueIdentifier, "log == null");
                throw new Exception("log == null");
            }

            // The value is cast straight to JArray, so log_list is expected to be an array of
            // entry objects.
            var log_list = log_object["log_list"];
            foreach (JToken log in ((JArray)log_list).Children())
            {
                IUser user;
                // user comes back as whoever the entry is charged to; after a print-operator swap
                // that can differ from the log's user_name.
                var data = CreateDataFromPrintLogEntry(device, log, out user);
                // A null data only skips this entry; its user may then be null.
                if (data != null)
                {
                    var accounting = new Core.Util.Accounting(user);
                    // With AccountPrintOpe on, data.Username may name the job's print user rather
                    // than the accounting user, so a fresh Accounting is built for that name; the
                    // comparison ignores case.
                    if (Config.AccountPrintOpe)
                    {
                        if (!accounting.User.Name.ToLower().Equals(data.Username.ToLower()))
                        {
                            user = DataBase.UserFactory.FindByNameOrAlias(data.Username, true);
                            accounting = new Core.Util.Accounting(user);
                        }
                    }

                    var job_type = GetStringFromLog(log, "job_type");

                    // Copies leave here, before the single-print logic, which only follows a
                    // print.
                    if (job_type == "Copy")
                    {
                        accounting.RecordCopy(data, device, true);
                        continue;
                    }

                    if (job_type != "Print") continue;

                    accounting.RecordPrint(data, device, true);

                    // Only users whose workflow is deleted on logout or on error get their next
                    // queued single-print job released.
                    if (accounting.User.Ewb.WorkflowDeleteOnLogout || accounting.User.Ewb.WorkflowDeleteOnError)
                    {
                        //in some cases then printing we got jobId and user by job
                        if (accounting.User.AccountingType == UserAccType.Balance ||
                            accounting.User.AccountingType == UserAccType.Protocol)
                        {
                            // Balance and Protocol users with a balance of zero or less have their
                            // pending single prints reset with reason NotEnoughBalance, and
                            // nothing is released for this entry.
                            int balance = new BalanceChecker().GetBalanceEwb(accounting.User, device);
                            if (balance <= 0)
                            {
                                Logger.General().Info(device.UniqueIdentifier, "ResetEwbSinglePrint for user " + accounting.User.Name + " because balance=" + balance);
                                DataBase.JobFactory.ResetEwbSinglePrint(device, accounting.User, "NotEnoughBalance");
                                continue;
                            }
                        }

                        // Each released job overwrites result, so when several entries release
                        // jobs only the last one's properties are returned.
                        var job = DataBase.JobFactory.GetNextForEwbSinglePrint(device, accounting.User);
                        if (job != null)
                        {
                            //release single print job
                            string errorMessage;
                            var printProperties = new Printing(device, accounting.User).ReleaseJobsEmbedded(new List<IJob> { job }, out errorMessage);
                            result = printProperties.Serialize();
                            // The name added comes from the local user variable, under the key
                            // userName; the OpenPlatform route uses the key username.
                            result.Add("userName", user.Name);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Merges several release results into one. Every later item's Urls, Copies and
        /// DocumentNamesWithJobId entries are appended to the first item's lists, so that first
        /// item is changed in place. An empty list serializes a default CloudPrintJobInfo instead.
        /// E.g. results with 1 and 2 URLs give one object with 3 URLs.
        /// </summary>
        private static JObject SerializeSinglePrintResults(IList<Printing.CloudPrintJobInfo> singlePrintResults)
        {
            //product all urls and nupmber of copies
            var printJobInfo = singlePrintResults.FirstOrDefault();
            if (printJobInfo == null)
            {
                //serialize empty, just to be fully compatible with external code
                printJobInfo = new Printing.CloudPrintJobInfo();
            }
            foreach (var propInfo in singlePrintResults.Skip(1))
            {
                printJobInfo.Urls.AddRange(propInfo.Urls);
                printJobInfo.Copies.AddRange(propInfo.Copies);
                printJobInfo.DocumentNamesWithJobId.AddRange(propInfo.DocumentNamesWithJobId);
            }
            return printJobInfo.Serialize();
        }

        /// <summary>
        /// Builds a RecordData for one JSON log entry and returns it with the user it is charged
        /// to, or null when no user can be found. If user_name matches no user but has at least 10
        /// characters, its last 8 characters are taken as a job id and that job's owner is used; no
        /// such job gives null. A document name carrying a job id ties the entry to a queued job,
        /// which supplies size, project and name data and is then deleted.
        /// </summary>
        private static RecordData CreateDataFromPrintLogEntry(IDevice device, JToken log, out IUser user)
        {
            user = DataBase.UserFactory.FindByNameOrAlias(GetStringFromLog(log, "user_name"), true);

            if (user == null)
            {
                var strUser = GetStringFromLog(log, "user_name");
                if (strUser != null && strUser.Length > 9)
                {
                    // E.g. a user_name of "scanuser_ABCDEFGH" (17 characters) gives the job id
                    // "ABCDEFGH".
                    var docName = strUser.Substring(strUser.Length - 8);
                    var docJob = DataBase.JobFactory.FindByJobId(docName);

                    if (docJob == null) //Print Log for SinglePrint
                        return null;

                    var jobUsername = docJob.UserName;

                    user = DataBase.UserFactory.FindByNameOrAlias(jobUsername, true);
                }
            }

            if (user == null)
            {
                Logger.General().Error(device.UniqueIdentifier, "Can't find user for print log. Entry will not be accounted.");
                return null;
            }

            // Copies is fixed at 1, and Device, SendingHost and Serial all take the serial number.
            // Both times are parsed with en-US formatting whatever the server culture is.
            var data = new RecordData
            {
                Copies = 1, //AccountingData.Copies
                Username = user.Name, // FinalUserName
                UserFullname = user.Fullname,
                Department = user.DepartmentName,
                Device = device.SerialNumber, //EventLog->EventData->Printer
                SendingHost = device.SerialNumber, //EventLog->EventData->Printer
                Serial = device.SerialNumber,
                Model = device.Model,
                Location = device.Location,
                Description = device.Description,
                NameForReport = device.NameForReport,
                DeviceType = RecordDeviceType.Ebx,
                WorkflowID = GetStringFromLog(log, "workflow_id"),
                SubmissionTime = DateTime.Parse(GetStringFromLog(log, "accepted_time"), new CultureInfo("en-US", false)),
                FinishTime = DateTime.Parse(GetStringFromLog(log, "completed_time"), new CultureInfo("en-US", false)),
                WorkflowError = GetStringFromLog(log, "process_error_code"),
                DocumentName = GetStringFromLog(log, "document_name")
            };

            // DomainName stays unset when the user's login domain is not found.
            var domain = DataBase.DomainFactory.FindByOID(user.Login.DomainId);
            if (domain != null)
            {
                data.DomainName = domain.Name;
            }

            IJob job = null;

            // With EbxOnlyPrintDirectly off, a document name of 9 or more characters is read as a
            // name, one separator character and an 8-character job id. E.g. "report.pdf_ABCDEFGH"
            // (19 characters) yields JobId "ABCDEFGH" and DocumentName "report.pdf".
            if (!Config.EbxOnlyPrintDirectly && data.DocumentName != null && data.DocumentName.Length >= 9)
            {
                data.JobId = data.DocumentName.Substring(data.DocumentName.Length - 8);
                data.DocumentName = data.DocumentName.Substring(0, data.DocumentName.Length - 9);

                job = DataBase.JobFactory.FindByJobId(data.JobId);
                if (job != null)
                {
                    data.JobSize = job.Size;
                    data.CreatorType = job.Creator;

                    if (Config.AccountPrintOpe)
                    {
                        // When the logged user is the print operator account (case-insensitive),
                        // the entry is charged to the job's print user if the job has print data,
                        // else to the job's owner. The user, name, department and domain fields
                        // are rewritten, and a failed lookup drops the entry.
                        if (user.Name.ToLower().Equals(Common.Printope.ToLower()))
                        {
                            if (job.PrintOrNull != null)
                            {
                                user = DataBase.UserFactory.FindByOID(job.PrintOrNull.PrintUserOid);
                            }
                            else
                            {
                                user = DataBase.UserFactory.FindByOID(job.UserOid);
                            }
                            if (user == null)
                            {
                                Logger.General().Error(device.UniqueIdentifier, "Can't find user " + Common.Printope + ". " + data.DocumentName + " will not be accounted.");
                                return null;
                            }

                            Logger.General().Info(device.UniqueIdentifier, "Replaced " + Common.Printope + " with " + user.Name + " for " + data.DocumentName);

                            data.Username = user.Name;
                            data.UserFullname = user.Fullname;
                            data.Department = user.DepartmentName;

                            domain = DataBase.DomainFactory.FindByOID(user.Login.DomainId);
                            if (domain != null)
                            {
                                data.DomainName = domain.Name;
                            }
                        }
                    }

                    // The job's own document name, project, subproject and duplex-conversion flag
                    // override what was taken from the log.
                    data.DocumentName = job.DocumentName;
                    data.Project = job.ProjectName;
                    data.Subproject = job.SubprojectName;
                    data.ScriptConvertToDuplex = job.ScriptConvertToDuplex;

                    // The job is deleted once matched, so a later log naming the same job id takes
                    // the not-found branch.
                    DataBase.JobFactory.Delete(job);
                    Logger.General().Info(device.UniqueIdentifier, "JobId " + data.JobId + " (" + job.DocumentName + ") for workflow ID " + data.WorkflowID + " found in DB and was deleted.");
                }
                else
                {
                    // An unmatched job id is only logged, and raised as an event when
                    // ShowJobIdNotFoundError is set; the entry is still accounted with the name
                    // split from the log.
                    Logger.General().Error(device.UniqueIdentifier, "Can't find job for id {0}", data.JobId);
                    if (Config.ShowJobIdNotFoundError)
                    {
                        EventLogger.Error("event.printing.accounting", data.DocumentName);
                    }
                }
            }

            // ParsePrint adds each print block's cost into cost, which starts at zero, and
            // data.Cost gets the total. Prices depend on both the final user and the device.
            int cost = 0;
            var prices = new PriceCalculator().GetPrices(user, device);
            data.Prints = ParsePrint(log, prices, ref cost, job);
            data.Cost = cost;
            return data;
        }

        /// <summary>
        /// Returns the named property as a string, or null when it is absent. With isObligatory
        /// set, a null or empty value throws instead.
        /// </summary>
        private static string GetStringFromLog(JToken jObject, string name, bool isObligatory = false)
        {
            var str = (string)jObject[name];
            if (isObligatory)
            {
                if (str == null || String.Equals(str, ""))
                {
                    throw new Exception("Object has no attribute " + name);
                }
            }
            return str;
        }

        /// <summary>
        /// Splits one print log into priced page blocks and adds their cost to cost. Nothing is
        /// returned or added when printed_pages is 0 or not a number, or when print_count_pages is
        /// not a number. Otherwise one block uses print_count_pages. When that differs from
        /// printed_pages, the difference is folded into that block, split by the job's per-set
        /// color and black-and-white counts, or added as a block in the other color mode.
        /// </summary>
        private static List<RecordData.Print> ParsePrint(JToken log, PriceCalculator.Prices prices, ref int cost, IJob job)
        {
            var prints = new List<RecordData.Print>();

            // hasError is true only for the code "4000"; it decides below whether the job's page
            // counts are used.
            var hasError = GetStringFromLog(log, "process_error_code").Equals("4000");

            int printedPages;
            // An unparsable printed_pages leaves 0, which returns the empty list just below.
            int.TryParse(GetStringFromLog(log, "printed_pages"), out printedPages);

            if(printedPages == 0)
            {
                return prints;
            }

            int printCountPages;
            if (!int.TryParse(GetStringFromLog(log, "print_count_pages"), out printCountPages))
            {
                Logger.General().Warning(GetStringFromLog(log, "workflow_id"), "Print Log has no PrintCountList object. Probably document had only blank pages");
                return prints;
            }


            // Paper sizes that don't parse fall back to Config.DefaultPaperFormat.
            var paperFormat = EnumUtil.Parse(GetStringFromLog(log, "print_count_paper_size"), PaperFormat.Unknown);
            if (paperFormat == PaperFormat.Unknown)
            {
                paperFormat = Config.DefaultPaperFormat;
            }

            // color_mode keeps Unknown when it doesn't parse, and the check below pairs that with
            // the raw value "AutoColor". print_count_color_mode defaults to FullColor instead.
            var colorMode = EnumUtil.Parse(GetStringFromLog(log, "color_mode"), RecordColorMode.Unknown);
            var printColorMode = EnumUtil.Parse(GetStringFromLog(log, "print_count_color_mode"), RecordColorMode.FullColor);

            // An explicit Unknown value is also turned into FullColor, so the first block never
            // carries Unknown.
            if (printColorMode == RecordColorMode.Unknown)
            {
                Logger.System().Info("Colormode \"Unknown\" will be changed to \"FullColor\"");
                printColorMode = RecordColorMode.FullColor;
            }

            // Duplex is true only when the value is exactly "Duplex"; a missing or other value
            // gives false.
            var duplex = GetStringFromLog(log, "print_count_duplex") == "Duplex";

            var print = new RecordData.Print();
            prints.Add(print);
            print.Duplex = duplex;
            print.Pages = printCountPages;
            print.Format = paperFormat;
            print.ColorMode = printColorMode;

            // When the two page counts differ, the page mix is worked out below instead of using
            // the count block alone.
            if (printCountPages != printedPages)
            {
                //print job is complex
                if(colorMode == RecordColorMode.Unknown && GetStringFromLog(log, "color_mode") == "AutoColor")
                {
                    int setsPrinted;
                    // setsPrinted stays 0 when printed_sets is missing or not a number, which
                    // makes the per-set blocks below zero pages.
                    int.TryParse(GetStringFromLog(log, "printed_sets"), out setsPrinted);//is enough

                    //if any error occured and we can not calculate number of pages and its types
                    if (job == null || job.PagesBw == 0 && job.PagesColor == 0 || !hasError)
                    {
                        // Because && binds tighter than ||, this fallback runs when there is no
                        // job, when the job has neither color nor black-and-white pages, or when
                        // hasError is false.
                        Logger.General().Error("LOG#"+ GetStringFromLog(log, "log_id") , "Print job is complex (different sets) and no sufficient information is presented for correct accounting");
                        //use some fallback logic: account as expensive BW
                        var rest = new RecordData.Print
                        {
                            Duplex = duplex,
                            Pages = printedPages - printCountPages,
                            Format = paperFormat,
                            ColorMode = printColorMode == RecordColorMode.FullColor ? RecordColorMode.Monochrome : RecordColorMode.FullColor
                        };
                        prints.Add(rest);

                        cost += CalculateCost(prices, rest);
                    }
                    else //we have all necessary info to account job correctly, new code
                    {
                        //full color + black and white
                        if (job.PagesColor != 0)
                        {
                            // Pages per set times sets printed: a job with 2 color and 3
                            // black-and-white pages printed as 4 sets gives 8 FullColor and 12
                            // Monochrome pages, both in the job's format and with the log's duplex
                            // setting.
                            var printColor = new RecordData.Print
                            {
                                Format = job.Format,
                                Duplex = print.Duplex,
                                Pages = job.PagesColor * setsPrinted,
                                ColorMode = RecordColorMode.FullColor
                            };
                            prints.Add(printColor);
                            cost += CalculateCost(prices, printColor);
                        }
                        if (job.PagesBw != 0)
                        {
                            var printBw = new RecordData.Print
                            {
                                Format = job.Format,
                                Duplex = print.Duplex,
                                Pages = job.PagesBw * setsPrinted,
                                ColorMode = RecordColorMode.Monochrome
                            };
                            prints.Add(printBw);
                            cost += CalculateCost(prices, printBw);
                        }
                        // The count block is removed here and print set to null, so it is neither
                        // returned nor costed at the end.
                        prints.Remove(print);
                        print = null;
                    }
                }
                else //simple old logic for simple jobs
                {
                    // In this case the single block simply takes the full printed_pages count.
                    print.Pages = printedPages;
                }
            }

            if (print != null)
            {
                cost += CalculateCost(prices, print);
            }
            return prints;
        }

        /// <summary>
        /// Cost is pages times one per-page price, chosen by color mode and by whether the format
        /// is listed in Config.EbxLargeFormats. Monochrome and both grayscale modes use black
        /// prices, ErasableBlue its own, TwinColor and MonoColor twin-color prices, and every other
        /// mode, Unknown included, full-color prices. E.g. 12 monochrome pages in a small format at
        /// a BlackSmall of 5 cost 60.
        /// </summary>
        private static int CalculateCost(PriceCalculator.Prices prices, RecordData.Print print)
        {
            var isLargeFormat = Config.EbxLargeFormats.Contains(print.Format);
            int cost;

            switch (print.ColorMode)
            {
                case RecordColorMode.Monochrome:
                case RecordColorMode.GrayScale4bit:
                case RecordColorMode.GrayScale8bit:
                    cost = print.Pages * (isLargeFormat ? prices.BlackLarge : prices.BlackSmall);
                    break;
                case RecordColorMode.ErasableBlue:
                    cost = print.Pages * (isLargeFormat ? prices.ErasableBlueLarge : prices.ErasableBlueSmall);
                    break;
                case RecordColorMode.TwinColor:
                case RecordColorMode.MonoColor:
                    cost = print.Pages * (isLargeFormat ? prices.TwinColorLarge : prices.TwinColorSmall);
                    break;
                default:
                    cost = print.Pages * (isLargeFormat ? prices.FullColorLarge : prices.FullColorSmall);
                    break;
            }
            return cost;
        }

        #region KIOSK350

        /// <summary>
        /// Entry point for OpenPlatform logs sent as JSON with an xmlString field and optional
        /// username, documentName, workflowsData and isAnyJobRunning. Parsing, XML deserializing
        /// and accounting each run in their own try block. A failure in any of them returns {"ok":
        /// false, "error": ...} with the exception text instead of throwing. The session budget
        /// reset runs just before accounting.
        /// </summary>
        internal static JObject AccountOpenPlatformLogs(IDevice device, string jsonString)
        {
            string xmlString;
            // Both start as empty strings, so later fallbacks see a non-null value when the JSON
            // lacks these keys.
            var username = string.Empty;
            var documentName = string.Empty;
            Dictionary<string, Tuple<string, string>> workflowDataDict;

            try
            {
                // Each helper parses the same JSON text on its own. A missing or empty xmlString
                // throws here and lands in the catch below.
                xmlString = GetXmlStringFromJson(jsonString);
                workflowDataDict = GetWorkflowData(jsonString);

                var jsonObject = JObject.Parse(jsonString);
                if(jsonObject != null)
                {
                    if (jsonObject.ContainsKey("username"))
                    {
                        username = (string)jsonObject["username"];
                    }

                    if (jsonObject.ContainsKey("documentName"))
                    {
                        documentName = (string)jsonObject["documentName"];
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.General().Error(device.UniqueIdentifier, "Error while parsing json with OpenPlatform Print/Scan Log: '{0}'", jsonString);
                Logger.General().Error(device.UniqueIdentifier, ex);

                return new JObject
                {
                    {"ok", false},
                    {"error", "Error while parsing json with OpenPlatform Print/Scan Log: "+ex}
                };
            }

            getLogResponse getLogResponse;
            try
            {
                getLogResponse = ParseOpenPlatformLog(xmlString);
            }
            catch (Exception ex)
            {
                Logger.General().Error(device.UniqueIdentifier, "Error while parsing OpenPlatform Print/Scan Log: '{0}'", xmlString);
                Logger.General().Error(device.UniqueIdentifier, ex);

                return new JObject
                {
                    {"ok", false},
                    {"error", "Error while parsing OpenPlatform Print/Scan Log: "+ex}
                };
            }

            try
            {
                TryResetSessionBudget(device, jsonString);

                // The overload collects errors on single entries into its own result; only
                // failures outside its entry loop reach this catch.
                return AccountOpenPlatformLogs(device, getLogResponse, workflowDataDict, username, documentName);
            }
            catch (Exception ex)
            {
                Logger.General().Error(device.UniqueIdentifier, "Error while accounting OpenPlatform Print/Scan Log: '{0}'", xmlString);
                Logger.General().Error(device.UniqueIdentifier, ex);

                return new JObject
                {
                    {"ok", false},
                    {"error", "Error while accounting OpenPlatform Print/Scan Log: "+ex}
                };
            }
        }

        /// <summary>
        /// Throws ArgumentException when xmlString is absent or empty, so the caller reports a
        /// parse error.
        /// </summary>
        private static string GetXmlStringFromJson(string jsonString)
        {
            var jObject = JObject.Parse(jsonString);
            var xmlString = (string)jObject["xmlString"];

            if (String.IsNullOrEmpty(xmlString))
            {
                throw new ArgumentException("Empty xml string");
            }
            return xmlString;
        }

        //<workflowId, Tuple<project, subproject>>
        private static Dictionary<string, Tuple<string, string>> GetWorkflowData(string jsonString)
        {
            // Maps each workflow_id in the workflowsData array to its project and subproject,
            // either of which may be null. Entries without a workflow_id are skipped, and a
            // repeated id keeps its last entry. A missing or non-array workflowsData gives an
            // empty map.
            var dict = new Dictionary<string, Tuple<string, string>>();

            var jObject = JObject.Parse(jsonString);
            if(jObject.ContainsKey("workflowsData") && jObject["workflowsData"] is JArray)
            {
                foreach (var workflowObj in (JArray)jObject["workflowsData"])
                {
                    //all parameters could be null!
                    var workflowId = (string)workflowObj["workflow_id"];
                    var projectStr = (string)workflowObj["project"];
                    var subprojectStr = (string)workflowObj["subproject"];

                    if (workflowId == null)
                    {
                        continue;
                    }

                    dict[workflowId] = new Tuple<string, string>(projectStr, subprojectStr);
                }
            }
            return dict;
        }

        /// <summary>
        /// Writes the XML into a memory stream and rewinds it so the serializer reads from the
        /// start, then deserializes a getLogResponse. A null result becomes an ArgumentException.
        /// The stream is closed in every case, and errors propagate to the caller's catch.
        /// </summary>
        private static getLogResponse ParseOpenPlatformLog(string xmlString)
        {
            System.IO.Stream stream = new System.IO.MemoryStream();
            try
            {
                // Create a writer and write the XML to the memory stream
                var streamWriter = new System.IO.StreamWriter(stream);
                streamWriter.Write(xmlString);
                streamWriter.Flush();
                stream.Position = 0;

                var serializer = new XmlSerializer(typeof(getLogResponse));
                var getLogResponse = (getLogResponse)serializer.Deserialize(stream);
                if (getLogResponse == null)
                {
                    throw new ArgumentException("getLogResponse is null");
                }
                return getLogResponse;
            }
            catch
            {
                throw;
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>
        /// Flattens the response into one sequence, in the order scan, print, copy, fax reception,
        /// fax sent and erase, then the four connector lists, and accounts each entry. A failing
        /// entry is logged with its Id and the loop goes on. ok is false, with all messages joined
        /// by "\n---\n", when any entry failed, and singlePrintJobs appears only when at least one
        /// release was made.
        /// </summary>
        private static JObject AccountOpenPlatformLogs(IDevice device, getLogResponse getLogResponse, Dictionary<string, Tuple<string, string>> workflowDataDict, string username, string documentName)
        {
            //collect all logs
            IEnumerable<workflowInfoLogEntryType> logEntries = new List<workflowInfoLogEntryType>();

            // Missing branches of the response tree are skipped, and ConcatEvenIfNull tolerates
            // null entry arrays.
            if (getLogResponse.Log != null && getLogResponse.Log.OperationLog != null)
            {
                //jobLogEntryType entries
                if (getLogResponse.Log.OperationLog.JobLog != null)
                {
                    if (getLogResponse.Log.OperationLog.JobLog.ScanLog != null)
                    {
                        logEntries = logEntries.ConcatEvenIfNull(getLogResponse.Log.OperationLog.JobLog.ScanLog.ScanLogEntry);
                    }
                    if (getLogResponse.Log.OperationLog.JobLog.PrintLog != null)
                    {
                        logEntries = logEntries.ConcatEvenIfNull(getLogResponse.Log.OperationLog.JobLog.PrintLog.PrintLogEntry);
                    }
                    if (getLogResponse.Log.OperationLog.JobLog.CopyLog != null)
                    {
                        logEntries = logEntries.ConcatEvenIfNull(getLogResponse.Log.OperationLog.JobLog.CopyLog.CopyLogEntry);
                    }
                    if (getLogResponse.Log.OperationLog.JobLog.FaxLog != null)
                    {
                        if (getLogResponse.Log.OperationLog.JobLog.FaxLog.FaxReceptionLog != null)
                        {
                            logEntries = logEntries.ConcatEvenIfNull(getLogResponse.Log.OperationLog.JobLog.FaxLog.FaxReceptionLog.FaxReceptionLogEntry);
                        }
                        if (getLogResponse.Log.OperationLog.JobLog.FaxLog.FaxSentLog != null)
                        {
                            logEntries = logEntries.ConcatEvenIfNull(getLogResponse.Log.OperationLog.JobLog.FaxLog.FaxSentLog.FaxSentLogEntry);
                        }
                    }
                    if (getLogResponse.Log.OperationLog.JobLog.EraseLog != null)
                    {
                        logEntries = logEntries.ConcatEvenIfNull(getLogResponse.Log.OperationLog.JobLog.EraseLog.EraseLogEntry);
                    }
                }
                //generalLogEntryType entries
                if (getLogResponse.Log.OperationLog.ConnectorLog != null)
                {
                    // Connector entries are collected too, but AccountOpenPlatformLog skips any
                    // entry that isn't a jobLogEntryType.
                    if (getLogResponse.Log.OperationLog.ConnectorLog.SaveAsFile != null)
                    {
                        logEntries = logEntries.ConcatEvenIfNull(getLogResponse.Log.OperationLog.ConnectorLog.SaveAsFile.SaveAsFileConnectorLogEntry);
                    }
                    if (getLogResponse.Log.OperationLog.ConnectorLog.Efiling != null)
                    {
                        logEntries = logEntries.ConcatEvenIfNull(getLogResponse.Log.OperationLog.ConnectorLog.Efiling.eFilingConnectorLogEntry);
                    }
                    if (getLogResponse.Log.OperationLog.ConnectorLog.Mail != null)
                    {
                        logEntries = logEntries.ConcatEvenIfNull(getLogResponse.Log.OperationLog.ConnectorLog.Mail.mailConnectorLogEntry);
                    }
                    if (getLogResponse.Log.OperationLog.ConnectorLog.OtherConnectors != null)
                    {
                        logEntries = logEntries.ConcatEvenIfNull(getLogResponse.Log.OperationLog.ConnectorLog.OtherConnectors.GeneralConnectorLogEntry);
                    }
                }
            }

            var jobLogs = new JArray();//only jobLogs (not scan! not general!)
            var errors = new List<string>();

            foreach (var workflowLogEntry in logEntries)
            {
                JObject job;
                try
                {
                    job = AccountOpenPlatformLog(device, workflowLogEntry, workflowDataDict, username, documentName);
                }
                catch (Exception ex)
                {
                    Logger.General().Error(device.UniqueIdentifier, "Error while accounting Job: {0}", ex);
                    errors.Add(String.Format("Error while accounting Job (Log #{0}): {1}", workflowLogEntry.Id, ex));
                    continue;
                }

                if (job != null)
                {
                    jobLogs.Add(job);
                }
            }

            var result = new JObject();
            if (errors.Count > 0)
            {
                result.Add("ok", false);
                result.Add("errorString", string.Join("\n---\n", errors));
            }
            else
            {
                result.Add("ok", true);
            }

            if (jobLogs.Count > 0)
            {
                result.Add("singlePrintJobs", jobLogs);
            }
            return result;
        }

        /// <summary>
        /// Concatenation that treats a null sequence on either side as empty, so absent entry
        /// arrays add nothing; evaluation waits until the result is enumerated.
        /// </summary>
        static IEnumerable<T> ConcatEvenIfNull<T>(
        this IEnumerable<T> first, IEnumerable<T> second)
        {
            return (first ?? Enumerable.Empty<T>()).Concat(second ?? Enumerable.Empty<T>());
        }

        /// <summary>
        /// Accounts one log entry according to its runtime type. It returns release data only for a
        /// print that released a single-print job, and null otherwise. Non-job entries are skipped
        /// with an info log. An unhandled job type throws, and the caller records that as an entry
        /// error.
        /// </summary>
        private static JObject AccountOpenPlatformLog(IDevice device, workflowInfoLogEntryType workflowLogEntry, Dictionary<string, Tuple<string, string>> workflowDataDict, string username, string documentName)
        {
            //check by jobLogEntryType - it is not scanLogEntryType type, etc
            if (!(workflowLogEntry is jobLogEntryType))
            {
                Logger.General().Info(device.UniqueIdentifier, "Skipping unsupported log type: {0}", workflowLogEntry.GetType());
                return null;
            }
            var log = (workflowLogEntry as jobLogEntryType);

            IUser user;
            try
            {
                user = GetUserFromJobLog(log, username);
                // Both checks only log: a print-operator user and the configured system fallback
                // user are still accounted.
                if (user.Name.ToLower() == Common.Printope.ToLower())
                {
                    Logger.General().Info(device.UniqueIdentifier, "AccountPrintOpe is active.");
                }
                else if (user.Oid.Equals(Config.AccountingUserSystem))
                {
                    Logger.General().Error(device.UniqueIdentifier, " unknown user >>> using AccountingUserSystem " + user.Name);
                }
            }
            catch
            {
                throw;
            }

            var accounting = new Core.Util.Accounting(user);
            var logEntryConverter = new LogEntryConverter(user, device);
            var prices = new PriceCalculator().GetPrices(user, device);

            JObject printJobInfo = null;

            string project = String.Empty, subproject = String.Empty;
            // Project and subproject come from the request's workflowsData, keyed by the log's
            // workflow id; entries without a match use empty strings.
            if (workflowDataDict.ContainsKey(log.WorkflowId))
            {
                project = workflowDataDict[log.WorkflowId].Item1;
                subproject = workflowDataDict[log.WorkflowId].Item2;
            }

            if (log is scanLogEntryType)
            {
                AccountScan(device, log as scanLogEntryType, accounting, logEntryConverter, prices, project, subproject);
            }
            else if (log is printLogEntryType)
            {
                var printLogEntry = log as printLogEntryType;
                // A missing or placeholder document name is replaced by the request's documentName
                // when that is non-empty. The change is written into the log entry before
                // conversion, so the record carries it.
                if (String.IsNullOrEmpty(printLogEntry.DocumentName) ||
                    printLogEntry.DocumentName == CONFIDENTIAL_DATA_REPLACEMENT)
                {
                    if (!String.IsNullOrEmpty(documentName))
                    {
                        printLogEntry.DocumentName = documentName;
                    }
                }

                // accounting is passed by ref because AccountPrint may rebuild it for another
                // user, and the single-print check below must see that user.
                AccountPrint(device, printLogEntry, ref accounting, logEntryConverter, prices);

                //in some cases then printing we got jobId and user by job
                if (accounting.User.Ewb.WorkflowDeleteOnLogout || accounting.User.Ewb.WorkflowDeleteOnError)
                {
                    printJobInfo = GetEwbSinglePrintJob(device, accounting);
                }
            }
            else if (log is copyLogEntryType)
            {
                AccountCopy(device, log as copyLogEntryType, accounting, logEntryConverter, prices, project, subproject);
            }
            else if (log is faxReceptionLogEntryType)
            {
                // Received faxes are only logged with their JSON form, never recorded.
                Logger.General().Warning(device.UniqueIdentifier, "FaxReceptionLog will not be accounted. FaxReceptionLog=" + Tools.ObjectToJson(log));
            }
            else if (log is faxSentLogEntryType)
            {
                AccountFaxSent(device, log as faxSentLogEntryType, accounting, logEntryConverter, project, subproject);
            }
            else if (log is eraseLogEntryType)
            {
                AccountErase(device, log as eraseLogEntryType, accounting, logEntryConverter, project, subproject);
            }
            else
            {
                throw new Exception(String.Format("Not handled jobLogEntry: {0}", log.GetType().ToString()));
            }

            return printJobInfo;
        }

        /// <summary>
        /// Picks the log's BasicInfo.UserName unless it is empty or the placeholder, else the
        /// request's username, and resolves it through Ewb2Tools.GetUser with the entry id. A null
        /// entry or BasicInfo, or any lookup error, becomes an ArgumentNullException whose text
        /// names the problem.
        /// </summary>
        private static IUser GetUserFromJobLog(jobLogEntryType jobEntry, string username)
        {
            if ((jobEntry == null) || (jobEntry.BasicInfo == null))
            {
                throw new ArgumentNullException("Workflow or its Basic Info is null");
            }

            var userName = jobEntry.BasicInfo.UserName;
            if (!String.IsNullOrEmpty(userName) && userName != CONFIDENTIAL_DATA_REPLACEMENT) //exist, not null, no conf. data
            {
                username = userName;
            }

            IUser user;
            try
            {
                user = Ewb2Tools.GetUser(jobEntry.Id.ToString(), username ?? string.Empty);
            }
            catch (Exception)
            {
                throw new ArgumentNullException(String.Format("Unknown User '{0}'", username));
            }
            return user;
        }


        /// <summary>
        /// Checks if workflowId is bigger than last id for passed device, in this case resets the last accounted workflowId to passed workflowId and returns true. 
        /// If last for device lastworkflowId are the same, then checks if there is a log with passed workflowId in DB. If the log entry exists reset the last workflow id and returns true, 
        /// else returns false.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="data"></param>
        /// <param name="recordType"></param>
        /// <returns></returns>
        private static bool CanLogEntryBeAccounted(IDevice device, RecordData data, RecordType recordType)
        {
            // WorkflowID is parsed as an integer, so a non-numeric id throws. When an older id has
            // no stored record, the entry is accepted without moving LastAccountedWorkflowId. E.g.
            // with LastAccountedWorkflowId 120 and id 118 already stored with matching fields, the
            // result is false.
            var workflowId = int.Parse(data.WorkflowID);
            //workflow id could stop on 9999.
            //In this case all first new workflow logs will be ignored

            if (device.EbxOrNull.LastAccountedWorkflowId < workflowId)
            {
                //if the log enty is new, then no other checks are necessary.
                device.EbxOrNull.LastAccountedWorkflowId = workflowId;
                return true;
            }

            // Existing records are looked up by the device serial number and the workflow id.
            var existingRecord = DataBase.RecordFactory.FindByIpSerialOrNameAndWorkflowId(device.SerialNumber, data.WorkflowID);
            if (existingRecord == null)
            {
                //no duplicates found
                return true;
            }

            //the record already exists, so we assume that something went wrong an reset the last workflow id for device
            var hasProblems = false;
            // problems gathers every mismatch for the log message; all fields except DocumentName
            // and FinishTime also set hasProblems.
            var problems = new List<string>();

            //just for logging
            if (existingRecord.Type != recordType)
            {
                hasProblems = true;
                problems.Add(string.Format("Type: '{0}' vs '{1}'", existingRecord.Type, recordType));
            }

            // Null values on the new data compare as empty strings against the stored record.
            if (existingRecord.UserFullname != (data.UserFullname ?? string.Empty))
            {
                hasProblems = true;
                problems.Add("UserFullname: '" + existingRecord.UserFullname + "' vs '" + data.UserFullname + "'");
            }

            if (existingRecord.UserName != (data.Username ?? string.Empty))
            {
                hasProblems = true;
                problems.Add("UserName: '" + existingRecord.UserName + "' vs '" + data.Username + "'");
            }

            if (existingRecord.DocumentName != (data.DocumentName ?? string.Empty))
            {
                problems.Add("DocumentName: '" + existingRecord.DocumentName + "' vs '" + data.DocumentName + "'");
            }

            if (existingRecord.JobId != (data.JobId ?? string.Empty))
            {
                hasProblems = true;
                problems.Add("JobId: '" + existingRecord.JobId + "' vs '" + data.JobId + "'");
            }

            //existing record has dates in local time, the new in utc
            if (existingRecord.SubmissionTime.ToUniversalTime() != data.SubmissionTime.ToUniversalTime())
            {
                hasProblems = true;
                problems.Add(String.Format("SubmissionTime: '{0}' vs '{1}'",
                    existingRecord.SubmissionTime.ToUniversalTime(), data.SubmissionTime.ToUniversalTime()));
            }

            //existing record has dates in local time, the new in utc
            if (existingRecord.FinishTime.ToUniversalTime() != data.FinishTime.ToUniversalTime())
            {
                problems.Add(String.Format("FinishTime: '{0}' vs '{1}'",
                    existingRecord.FinishTime.ToUniversalTime(), data.FinishTime.ToUniversalTime()));
            }

            if (existingRecord.Department != (data.Department ?? string.Empty))
            {
                hasProblems = true;
                problems.Add("Department: '" + existingRecord.Department + "' vs '" + data.Department + "'");
            }

            if (existingRecord.DomainName != (data.DomainName ?? string.Empty))
            {
                hasProblems = true;
                problems.Add("DomainName: '" + existingRecord.DomainName + "' vs '" + data.DomainName + "'");
            }

            if (existingRecord.SendingHost != (data.SendingHost ?? string.Empty))
            {
                hasProblems = true;
                problems.Add("SendingHost: '" + existingRecord.SendingHost + "' vs '" + data.SendingHost + "'");
            }


            // When any counted field differs, the device counter is set to this id and the entry
            // is accounted; a record matching on all counted fields blocks it as a duplicate.
            if (hasProblems)
            {
                Logger.Test().Info(string.Format("LastAccountedWorkflowId for device '{0}' was reset to '{1}' while checking for duplicates. Differences: {2}", device.SerialNumber, workflowId, string.Join(", ", problems)));

                device.EbxOrNull.LastAccountedWorkflowId = workflowId;
                return true;
            }

            Logger.General().Warning(device.UniqueIdentifier, string.Format("Prevented duplicate record for workflowId: '{0}', created: '{1}'", existingRecord.WorkflowID, existingRecord.Created));
            return false;
        }

        /// <summary>
        /// The converter builds the record with project data and the workflow id parsed as an
        /// integer. A null record or a duplicate workflow id stops it before recording.
        /// </summary>
        private static void AccountScan(IDevice device, scanLogEntryType scanLogEntry, Core.Util.Accounting accounting, LogEntryConverter converter, PriceCalculator.Prices prices, string project, string subproject)
        {
            //accounting
            var data = converter.CreateDataFromScanLogEntry(scanLogEntry, prices, project, subproject, int.Parse(scanLogEntry.WorkflowId));

            if (data == null || !CanLogEntryBeAccounted(device, data, RecordType.Scan))
                return;

            accounting.RecordScan(data, device, true);
        }

        /// <summary>
        /// Print records take no project data here. With AccountPrintOpe on, a record whose user
        /// name differs from the accounting user (case-insensitive) gets a new Accounting for that
        /// name, which reaches the caller through ref.
        /// </summary>
        private static void AccountPrint(IDevice device, printLogEntryType printLogEntry, ref Core.Util.Accounting accounting, LogEntryConverter converter, PriceCalculator.Prices prices)
        {
            //accounting
            var data = converter.CreateDataFromPrintLogEntry(printLogEntry, prices);

            if (data == null || !CanLogEntryBeAccounted(device, data, RecordType.Print))
                return;

            if (Config.AccountPrintOpe)
            {
                if (!accounting.User.Name.ToLower().Equals(data.Username.ToLower()))
                {
                    var user = DataBase.UserFactory.FindByNameOrAlias(data.Username, true);
                    accounting = new Core.Util.Accounting(user);
                }
            }            
            accounting.RecordPrint(data, device, true);
        }

        /// <summary>
        /// Decides whether to release the user's next queued single-print job after a print. A low
        /// or empty drawer is checked first, when the user's DoNotPrintIfLowPaper check applies.
        /// Next comes a non-positive balance for Balance and Protocol users. Either case resets the
        /// pending single prints with its reason and returns null. Otherwise the next job, if any,
        /// is released, and its properties are returned with the user name under "username".
        /// </summary>
        private static JObject GetEwbSinglePrintJob(IDevice device, Core.Util.Accounting accounting)
        {
            string lowDrawerName;
            string lowAccessoryName;
            string accessorySerialNumber;

            //DoNotPrintIfLowPaper has priority
            if (PrintSettingsChecker.CheckDoNotPrintIfLowPaper(accounting.User) && new Ewb.EwbTools().IsOneDrawerLowOrEmpty(device, out lowDrawerName, out lowAccessoryName, out accessorySerialNumber))
            {
                Logger.General().Info(device.UniqueIdentifier, "ResetEwbSinglePrint and DoNotPrintIfLowPaper for user " + accounting.User.Name + " because: " + lowDrawerName);
                DataBase.JobFactory.ResetEwbSinglePrint(device, accounting.User, "DoNotPrintIfLowPaper");
                return null;
            }

            if (accounting.User.AccountingType == UserAccType.Balance || accounting.User.AccountingType == UserAccType.Protocol)
            {
                int balance = new BalanceChecker().GetBalanceEwb(accounting.User, device);
                if (balance <= 0)
                {
                    Logger.General().Info(device.UniqueIdentifier, "ResetEwbSinglePrint for user " + accounting.User.Name + " because balance=" + balance);
                    DataBase.JobFactory.ResetEwbSinglePrint(device, accounting.User, "NotEnoughBalance");
                    return null;
                }
            }

            var job = DataBase.JobFactory.GetNextForEwbSinglePrint(device, accounting.User);
            if (job != null)
            {
                //release single print job
                string errorMessage;
                var printProperties = new Printing(device, accounting.User).ReleaseJobsEmbedded(new List<IJob> { job }, out errorMessage);
                var result = printProperties.Serialize();
                result.Add("username", accounting.User.Name);
                return result;
            }
            return null;
        }

        private static void AccountCopy(IDevice device, copyLogEntryType copyLogEntry, Core.Util.Accounting accounting, LogEntryConverter converter, PriceCalculator.Prices prices, string project, string subproject)
        {
            //accounting
            var data = converter.CreateDataFromCopyLogEntry(copyLogEntry, prices, project, subproject, int.Parse(copyLogEntry.WorkflowId));

            // Copy entries are checked against existing records as RecordType.Copy before being
            // recorded.
            if (data == null || !CanLogEntryBeAccounted(device, data, RecordType.Copy))
                return;

            accounting.RecordCopy(data, device, true);
        }

        private static void AccountFaxSent(IDevice device, faxSentLogEntryType faxSentLogEntry, Core.Util.Accounting accounting, LogEntryConverter converter, string project, string subproject)
        {
            //accounting
            var data = converter.CreateDataFromFaxLogEntry(faxSentLogEntry, project, subproject, int.Parse(faxSentLogEntry.WorkflowId));

            // Sent faxes take no prices; the converter builds their record from the entry, project
            // data and workflow id alone.
            if (data == null || !CanLogEntryBeAccounted(device, data, RecordType.Fax))
                return;

            accounting.RecordFaxSent(data, device, true);
        }

        private static void AccountErase(IDevice device, eraseLogEntryType eraseLogEntry, Core.Util.Accounting accounting, LogEntryConverter converter, string project, string subproject)
        {
            //accounting
            var data = converter.CreateDataFromEraseLogEntry(eraseLogEntry, project, subproject, int.Parse(eraseLogEntry.WorkflowId));

            // Erase entries are checked against existing records as RecordType.Eco and recorded
            // through RecordEraseEbx.
            if (data == null || !CanLogEntryBeAccounted(device, data, RecordType.Eco))
                return;

            accounting.RecordEraseEbx(data, device);
        }

        #endregion KIOSK350

        /// <summary>
        /// Zeroes the internal session budget of a Balance user once the request reports
        /// isAnyJobRunning as false. Requests without username or isAnyJobRunning change nothing.
        /// Any error, including a non-boolean isAnyJobRunning, is logged with the JSON and
        /// swallowed, so accounting still runs.
        /// </summary>
        static void TryResetSessionBudget(IDevice device, string jsonString)
        {
            try
            {
                var jsonObject = JObject.Parse(jsonString);

                if (jsonObject.ContainsKey("username") && jsonObject.ContainsKey("isAnyJobRunning") && (bool)jsonObject["isAnyJobRunning"] == false)
                {
                    var username = (string)jsonObject["username"];
                    var user = Ewb2Tools.GetUser(device.UniqueIdentifier, username);
                    if (user != null && user.AccountingType == UserAccType.Balance)
                    {
                        var session = DataBase.EbxSessionFactory.GetOrCreateSession(device, user);
                        session.BudgetInternal = 0;
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.General().Error(device.UniqueIdentifier, ex.ToString() + "\n" + jsonString);
                //ignore
            }
        }
    }
}
