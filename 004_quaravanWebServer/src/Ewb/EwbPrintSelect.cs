/*
 * Builds the print-selection screen of the embedded web browser and serves the JSON calls that
 * fill and refresh it. GetPage returns the static HTML shell: the header, an empty job table with
 * a fixed row count, buttons, a status bar and a scrollbar. Client scripts then call FillJobTable
 * to fill one page of rows, GetJobDetails or GetJobDetailsMulit for the detail panel,
 * GetAllJobsForSelect for the total cost of a selection, PrintPreview for a preview image, and
 * RefreshEwbSinglePrintStatus for the single-print status text. Each call resolves the device and
 * the user again from the request, through Ewb2Tools.CheckForEwb2 and the userBsonId parameter, so
 * no state is kept between calls. The table rows, the job-selection strings and the element ids
 * written here must match what the client scripts expect.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Misc;
using quaravan.Core.Misc.Currency;
using quaravan.Core.Util;
using quaravan.Core.Util.Checker;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Ewb2;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Request;

#endregion

namespace quaravan.WebServer.Ewb
{
    /// <summary>
    /// Has no fields; every method works only from its request and the database, so one instance
    /// can serve any number of calls.
    /// </summary>
    internal sealed class EwbPrintSelect
    {
        /// <summary>
        /// Returns one page of the job list as JSON with keys job0 to job(lines-1). Every key is
        /// always present: rows past the last job carry jobId "0" and empty strings, so the client
        /// can blank the leftover table rows. If the user or the device cannot be found, it returns
        /// an empty object.
        /// </summary>
        public JObject FillJobTable(WebRequest request)
        {
            string identifier;
            IDevice dbDevice;

            // Gives the ewb2 flag, which selects the absolute image URL further down, the device
            // identifier used in every log line, and the device, which may be null and is checked
            // after the user.
            Ewb2Tools.CheckForEwb2(request, out var ewb2, out identifier, out dbDevice);
            string userBson = request.GetParam("userBsonId");

            int page = -1;
            // If parsing fails, TryParse sets page to 0 and the -1 above is lost, so a missing
            // page parameter means the first page. A negative value that parses is clamped to 0
            // below.
            int.TryParse(request.GetParam("page"), out page);

            int lines = 6;
            // The row count falls back to 6 when it is missing, not numeric, or below 1. This also
            // keeps the later divisions by lines from ever dividing by zero.
            if (!int.TryParse(request.GetParam("lines"), out lines) || lines < 1)
            {
                lines = 6;
            }

            string sortOrderParam = request.GetParam("sort_order");

            JObject json = new JObject();

            // Oid.Parse runs before the null check, so a malformed userBsonId does not reach the
            // "Can't find user" branch.
            IUser dbUser = DataBase.UserFactory.FindByOID(Oid.Parse(userBson));

            if (dbUser != null)
            {
                Logger.General().Info(identifier,
                    "dbUser=" + dbUser.Name);
            }
            else
            {
                Logger.General().Error(identifier,
                    "Can't find user for bsonId=" + userBson);
                // The user is checked before the device, so when both are missing only the user
                // error is logged.
                return json;
            }

            if (dbDevice == null)
            {
                Logger.General().Error(identifier,
                    "Can't find device for identifier=" + identifier);
                return json;
            }

            // A sort_order parameter that can be parsed wins. Otherwise the sort order stored in
            // the user's own Ewb settings is used.
            EwbJoblistSort sortOrder = EnumUtil.Parse(sortOrderParam, dbUser.Ewb.JoblistSort);

            // The session carries the user's rights on this device. Here it is used only for the
            // colour-print right.
            IEbxSession dbSession = DataBase.EbxSessionFactory.GetOrCreateSession(dbDevice, dbUser);

            bool hideColorJobs = false;

            // Colour jobs are hidden only when the device is set to hide them and the session
            // lacks the ColorPrint right. The same flag goes to both the count and the fetch, so
            // paging matches the list that is shown.
            if (dbDevice.HideColorPrintIfNoRights &&
                dbSession.Rights[EbxPermission.ColorPrint] != EbxRightStatus.OK)
            {
                hideColorJobs = true;
            }

            Printing printing = new Printing(dbDevice, dbUser);

            // Counts all matching jobs, not one page. maxPage, the down button and allJobsSize all
            // derive from this number.
            int allJobsSize = printing.GetJobCount(hideColorJobs);

            int maxPage = (allJobsSize - 1) / lines; // when the job-count is a multiple of lines an empty page is created. this code-fragment cuts it off 
            int actualPage = page;

            // Clamps the requested page into 0..maxPage. Only actualPage is used for fetching and
            // for btnDown; the raw page is still echoed in the reply.
            if (page > maxPage)
            {
                actualPage = maxPage;
            }
            else if (page < 0)
            {
                actualPage = 0;
            }

            // Row offset of the first job on the page. For example, page 2 with 6 lines starts at
            // job 12.
            int offset = actualPage * lines;

            // Fetches at most lines jobs from offset, with the same colour filter and sort order
            // as the count.
            List<IJob> jobs = printing.GetJobs(offset, lines, hideColorJobs, sortOrder, false);

            PriceCalculator priceCalculator = new PriceCalculator();
            // Prepares the calculator for this user and device before the CalcPrice calls in the
            // loop.
            priceCalculator.GetPrices(dbUser, dbDevice);

            Logger.General().Info(identifier,
                    "jobCount=" + allJobsSize + " dbUser=" + dbUser.Name + " hideColor=" + hideColorJobs);

            // Loops over the full row count, not jobs.Count, so the JSON always has exactly lines
            // entries.
            for (int i = 0; i < lines; i++)
            {
                // These defaults are what an empty row sends: job id "0", zero prices, empty text
                // and colour "bw".
                string jobId = "0";
                int calcPrice = 0;
                int calcPriceBW = 0;
                int calcPriceMulti = 0;
                int calcPriceBW_EB = 0;
                string userName = "";
                string docName = "";
                string dateTime = "";
                string project = "";
                string subproject = "";
                string pages = "";
                string calcPages = "";
                string originalCopies = "";
                string details = "";
                string cost = "";
                string color = "bw";

                // A short last page has fewer jobs than lines; rows past jobs.Count keep the
                // defaults above.
                if (i < jobs.Count)
                {
                    IJob job = jobs[i];

                    jobId = job.JobId;
                    userName = job.UserName;
                    docName = job.DocumentName;

                    // Jobs created today show only the time; older jobs show only the date. Both
                    // day-of-year and year must match, so the same day in another year shows a
                    // date.
                    if ((job.Created.DayOfYear == DateTime.Now.DayOfYear) &&
                        (job.Created.Year == DateTime.Now.Year))
                    {
                        dateTime = string.Format("{0:HH:mm:ss}", job.Created);
                    }
                    else
                    {
                        dateTime = string.Format("{0:yyyy-MM-dd}", job.Created);
                    }

                    // Shows pages times copies, for example 5 pages and 3 copies gives "5x3". With
                    // one copy or fewer it shows only the page count.
                    if (job.Copies > 1)
                    {
                        pages = job.Pages + "x" + job.Copies;
                    }
                    else
                    {
                        pages = job.Pages + "";
                    }

                    calcPages = job.Pages + "";
                    // Copies below 1 are reported as 1, the same floor used for calcPriceMulti.
                    originalCopies = (job.Copies < 1 ? 1 : job.Copies) + "";
                    project = job.ProjectName;
                    subproject = job.SubprojectName;

                    // The image path is built up in pieces: base folder, paper format, then
                    // optional _duplex, _eb or _color, then a suffix for the device type with
                    // ".png". For example an A4 duplex colour job on a plain device gives
                    // "/ewb/images/format/a4_duplex_color.png".
                    if (ewb2)
                    {
                        details = Ewb2Tools.GetCloudAddress() + "/ewb/images/format/";
                    }
                    else
                    {
                        details = "/ewb/images/format/";
                    }

                    // Only A3, A4 and A5 have their own icon. Any other format, including a null
                    // Format that turns into "", falls back to "unknown".
                    switch (job.Format + "")
                    {
                        case "A3": details += "a3"; break;
                        case "A4": details += "a4"; break;
                        case "A5": details += "a5"; break;
                        default: details += "unknown"; break;
                    }

                    // For a simplex job, a forced duplex, a script conversion or a device default
                    // of DuplexBook all make it shown as duplex. Otherwise the job's own Duplex
                    // flag decides.
                    if (job.DuplexMode == EbxDuplexMode.Simplex)
                    {
                        // The same three conditions turn a simplex job into DuplexBook in
                        // GetJobDetails, so the icon and the detail panel agree.
                        if (PrintSettingsChecker.CheckForceDuplex(job, dbDevice) ||
                            job.ScriptConvertToDuplex ||
                            PrintSettingsChecker.CheckDefaultDuplexMode(job, dbDevice) == EbxDuplexMode.DuplexBook)
                        {
                            details += "_duplex";
                        }
                        else
                        {
                            details += job.Duplex ? "_duplex" : "";
                        }
                    }
                    else
                    {
                        // For a duplex job with no forced duplex and a device default of Simplex,
                        // the icon gets no _duplex part. This mirrors the switch to Simplex in
                        // GetJobDetails.
                        if (job.DuplexMode == EbxDuplexMode.DuplexBook ||
                            job.DuplexMode == EbxDuplexMode.DuplexCalendar ||
                            job.DuplexMode == EbxDuplexMode.DuplexBook)
                        {
                            if (!PrintSettingsChecker.CheckForceDuplex(job, dbDevice) &&
                                PrintSettingsChecker.CheckDefaultDuplexMode(job, dbDevice) == EbxDuplexMode.Simplex)
                            {
                                // Leaves details as it is, so no duplex part is added in this
                                // case.
                                details = details ?? "";
                            }
                            else
                            {
                                details += job.Duplex ? "_duplex" : "";
                            }
                        }
                        else
                        {
                            details += job.Duplex ? "_duplex" : "";
                        }
                    }

                    // A script conversion to black and white suppresses both _eb and _color, so
                    // the icon stays plain, as does the color field's default of "bw".
                    if (!job.ScriptConvertToBW)
                    {
                        if (job.ScriptConvertToEB ||
                            PrintSettingsChecker.CheckForceErasableBlue(job, dbDevice))
                        {
                            details += "_eb";

                            color = "eb";
                        }
                        else
                        {
                            if (job.Color && !PrintSettingsChecker.CheckForceMono(job, dbDevice) &&
                                !PrintSettingsChecker.CheckDefaultMono(job, dbDevice))
                            {
                                details += "_color";

                                color = "color";
                            }
                        }
                    }

                    // The suffix follows the device type: EBN devices pick _B or _N from their
                    // display mode, EB3 devices use _3, and all others use the plain .png.
                    if (EwbTools.isEBN(request, dbDevice))
                    {
                        if (dbDevice.EbnDisplayMode == EbnDisplayMode.BRIGHT)
                        {
                            details += "_B.png";
                        }
                        else
                        {
                            details += "_N.png";
                        }
                    }
                    else if (EwbTools.isEB3(request, dbDevice))
                    {
                        details += "_3.png";
                    }
                    else
                    {
                        details += ".png";
                    }

                    // Price of one copy with the job's own render mode and colour split. The last
                    // argument 1 is the copy count passed to the calculator.
                    calcPrice = priceCalculator.CalcPrice(
                        dbUser,
                        dbDevice,
                        job.Format + "",
                        job.RenderMode,
                        job.Color,
                        job.Pages,
                        job.PagesBw,
                        job.PagesColor,
                        1);
                    // Price of one copy forced to black and white: no render mode, colour false,
                    // and no colour or mono page split.
                    calcPriceBW = priceCalculator.CalcPrice(
                        dbUser,
                        dbDevice,
                        job.Format + "",
                        null,
                        false,
                        job.Pages,
                        0,
                        0,
                        1);
                    // Price of all copies at the unadjusted calcPrice, taken before the overrides
                    // below. Copies below 1 count as 1, so 0 copies still gives one copy's price.
                    calcPriceMulti = calcPrice * ((job.Copies < 1) ? 1 : job.Copies);

                    // The erasable-blue price is computed only on Eco devices. Elsewhere
                    // calcPriceBW_EB stays 0.
                    if (dbDevice.IsEco)
                    {
                        calcPriceBW_EB = priceCalculator.CalcPrice(
                            dbUser,
                            dbDevice,
                            job.Format + "",
                            EbxRenderModes.ERASABLEBLUE,
                            false,
                            job.Pages,
                            0,
                            0,
                            1);
                    }

                    // Order matters here: a forced erasable blue below overrides a forced mono, so
                    // a job with both takes the EB price. On a non-Eco device that price is 0.
                    if (PrintSettingsChecker.CheckForceMono(job, dbDevice) || job.ScriptConvertToBW)
                    {
                        calcPrice = calcPriceBW;
                    }

                    // Overrides calcPrice after the mono check, so the EB price wins when both
                    // conditions hold.
                    if (PrintSettingsChecker.CheckForceErasableBlue(job, dbDevice) ||
                        job.ScriptConvertToEB)
                    {
                        calcPrice = calcPriceBW_EB;
                    }

                    // When the device default is mono, the cost column uses the black-and-white
                    // price even if calcPrice was not switched above. This product uses job.Copies
                    // directly, with no floor at 1.
                    if (PrintSettingsChecker.CheckDefaultMono(job, dbDevice))
                    {
                        cost = new CurrencyBuilder().Create(calcPriceBW * job.Copies, true);
                    }
                    else
                    {
                        cost = new CurrencyBuilder().Create(calcPrice * job.Copies, true);
                    }
                }

                JObject jObj = new JObject();

                jObj.Add("job_id", jobId);
                jObj.Add("calc_cost", calcPrice);
                jObj.Add("calc_cost_multi", calcPriceMulti);
                jObj.Add("calc_cost_bw", calcPriceBW);
                // AddShy is given the text and 10; the result goes into the fixed-size cells of
                // the table built by GetJobTable.
                jObj.Add("username", EwbTools.AddShy(userName, 10));
                jObj.Add("docname", EwbTools.AddShy(docName, 10));
                jObj.Add("date_time", dateTime);
                jObj.Add("project", EwbTools.AddShy(project, 10));
                jObj.Add("subproject", EwbTools.AddShy(subproject, 10));
                jObj.Add("pages", pages);
                jObj.Add("calc_pages", calcPages);
                jObj.Add("copies", originalCopies);
                jObj.Add("details", details);
                jObj.Add("cost", cost);
                jObj.Add("color", color);

                // The keys job0, job1 and so on line up with the table rows tr_job_row0 and up
                // that GetJobTable writes.
                json.Add("job" + i, jObj);
            }

            // "page" is the requested page plus one and is not clamped, while "maxpage" is
            // one-based from the clamped calculation. For example, a request for page 5 with
            // maxPage 1 reports page 6 and maxpage 2.
            json.Add("rows", lines);
            json.Add("page", page + 1);
            json.Add("maxpage", maxPage + 1);

            // The up button depends on the requested page being above 0, not on actualPage.
            json.Add("btnUp", page > 0);
            // Down is enabled while jobs remain past the current page. For example, 12 jobs with 6
            // lines on page 1 gives 12 < 12, which is false, so down is off.
            json.Add("btnDown", (actualPage + 1) * lines < allJobsSize);

            json.Add("allJobsSize", allJobsSize);

            return json;
        }

        /// <summary>
        /// Returns a localized count of jobs waiting for single print on this device for this user.
        /// One job and several jobs use different text keys, and none gives a non-breaking space so
        /// the status element keeps its height.
        /// </summary>
        internal JObject RefreshEwbSinglePrintStatus(WebRequest request)
        {
            IDevice dbDevice;
            Ewb2Tools.CheckForEwb2(request, out var ewb2, out var identifier, out dbDevice);
            Lang lang = EwbTools.GetLanguage(request);
            string userBsonId = request.GetParam("userBsonId");

            IUser dbUser = DataBase.UserFactory.FindByOID(Oid.Parse(userBsonId));
            // Neither the device nor the user is checked for null before this lookup, so what it
            // returns for them depends on JobFactory.
            List<IJob> jobList = DataBase.JobFactory.GetEwbSinglePrintJobs(dbDevice, dbUser);

            JObject returnJson = new JObject();
            // The text key is a format string that gets the count as its first argument.
            if (jobList.Count == 1)
            {
                returnJson.Add("status", string.Format(Text.GetTextEwb("ewb.print.single_print.job", lang), jobList.Count));
            }
            else if (jobList.Count > 1)
            {
                returnJson.Add("status", string.Format(Text.GetTextEwb("ewb.print.single_print.jobs", lang), jobList.Count));
            }
            else
            {
                // An HTML space entity, not an empty string, so the client writes something
                // visible-width into the status div.
                returnJson.Add("status", "&nbsp;");
            }

            return returnJson;
        }

        /// <summary>
        /// Returns every job id of the user as a string of bracketed ids, such as "[a][b]", and the
        /// summed price of all jobs. Per-job choices sent in jobDetails replace the job's own
        /// copies and colour for the jobs they name.
        /// </summary>
        public JObject GetAllJobsForSelect(WebRequest request)
        {
            string identifier;
            IDevice dbDevice;
            Ewb2Tools.CheckForEwb2(request, out var ewb2, out identifier, out dbDevice);

            JObject json = new JObject();

            string userBsonId = request.GetParam("userBsonId");
            string jobDetails = request.GetParam("jobDetails");

            // Parses the client's per-job choices, keyed by job id, before the user and device are
            // checked.
            Dictionary<string, EwbPrinting.JobDetails> details = new EwbPrinting().ParseJobDetails(identifier, jobDetails);

            IUser dbUser = DataBase.UserFactory.FindByOID(Oid.Parse(userBsonId));
            // The session is created or fetched before the null checks below, so it is requested
            // with whatever user and device were found.
            IEbxSession dbSession = DataBase.EbxSessionFactory.GetOrCreateSession(dbDevice, dbUser);

            if (dbUser != null)
            {
                Logger.General().Info(identifier, "dbUser=" + dbUser.Name);
            }
            else
            {
                Logger.General().Error(identifier, "Can't user for bsonId=" + userBsonId);
                return json;
            }

            if (dbDevice == null)
            {
                Logger.General().Error(identifier,
                    "Can't find device for identifier=" + identifier);
                return json;
            }

            bool hideColorJobs = false;
            if (dbDevice.HideColorPrintIfNoRights &&
                dbSession.Rights[EbxPermission.ColorPrint] != EbxRightStatus.OK)
            {
                hideColorJobs = true;
            }

            Printing printing = new Printing(dbDevice, dbUser);

            PriceCalculator priceCalculator = new PriceCalculator();

            // Built in the same "[id]" form that GetJobDetailsMulit counts by splitting on '['.
            string jobs = "";
            int sum = 0;
            // Uses the unpaged overload, so every job the user can see is summed, not only the
            // page shown.
            foreach (IJob job in printing.GetJobs(hideColorJobs))
            {
                jobs += "[" + job.JobId + "]";

                // With client choices, the colour is off when any of these hold: a forced mono, no
                // colour right, a BW or EB choice, a script conversion, or a forced EB. Otherwise
                // the job's own Color flag decides.
                if (details.ContainsKey(job.JobId))
                {
                    EwbPrinting.JobDetails jobDetail = details[job.JobId];

                    bool color = true;

                    if (PrintSettingsChecker.CheckForceMono(job, dbDevice) ||
                        dbSession.Rights[EbxPermission.ColorPrint] != EbxRightStatus.OK ||
                        jobDetail.printBW ||
                        jobDetail.printEB ||
                        job.ScriptConvertToBW ||
                        job.ScriptConvertToEB ||
                        PrintSettingsChecker.CheckForceErasableBlue(job, dbDevice))
                    {
                        color = false;
                    }
                    else
                    {
                        color = job.Color;
                    }

                    // A multiCount of 0 is treated as 1, so a job named in the details is never
                    // priced at zero copies. This changes the parsed entry in the dictionary.
                    if (jobDetail.multiCount == 0)
                    {
                        jobDetail.multiCount = 1;
                    }

                    // In colour the job's page split is passed through. In mono the split is
                    // zeroed so every page is charged as black and white. Neither branch passes a
                    // render mode, so an EB choice is priced as plain mono here.
                    if (color)
                    {
                        sum += priceCalculator.CalcPrice(
                            dbUser,
                            dbDevice,
                            job.Format + "",
                            null,
                            color,
                            job.Pages,
                            job.PagesBw,
                            job.PagesColor,
                            jobDetail.multiCount);
                    }
                    else
                    {
                        sum += priceCalculator.CalcPrice(
                            dbUser,
                            dbDevice,
                            job.Format + "",
                            null,
                            color,
                            job.Pages,
                            0,
                            0,
                            jobDetail.multiCount);
                    }
                }
                else
                {
                    // Jobs without client choices are priced with job.Copies. A forced or scripted
                    // mono comes first, then a forced or scripted erasable blue, and only then the
                    // job's own settings through the job-based overload.
                    if (PrintSettingsChecker.CheckForceMono(job, dbDevice) || job.ScriptConvertToBW)
                    {
                        sum += priceCalculator.CalcPrice(
                            dbUser,
                            dbDevice,
                            job.Format + "",
                            null,
                            false,
                            job.Pages,
                            0,
                            0, job.Copies);
                    }
                    else
                    {
                        if (PrintSettingsChecker.CheckForceErasableBlue(job, dbDevice) ||
                            job.ScriptConvertToEB)
                        {
                            sum += priceCalculator.CalcPrice(
                                dbUser,
                                dbDevice,
                                job.Format + "",
                                EbxRenderModes.ERASABLEBLUE,
                                false,
                                job.Pages,
                                0,
                                0, job.Copies);
                        }
                        else
                        {
                            // The overload that takes the whole job reads all its settings itself,
                            // including copies.
                            sum += priceCalculator.CalcPrice(dbUser, dbDevice, job);
                        }
                    }
                }
            }

            // Both values are returned even when the loop ran zero times: an empty string and a
            // sum of 0.
            json.Add("jobs", jobs);
            json.Add("sum", sum);

            return json;
        }

        /// <summary>
        /// Builds the whole print-selection page as an HTML string. If CheckDeviceAndUser returns
        /// text, that text is returned instead, unchanged.
        /// </summary>
        public string GetPage(WebRequest request)
        {
            Lang lang = EwbTools.GetLanguage(request);

            IDevice dbDevice;
            IUser dbUser;

            // A non-empty result means the device or user check failed and already holds the
            // response. An empty string means both out values are set.
            string result = new EwbTools().CheckDeviceAndUser(request, out dbDevice, out dbUser);

            if (result.Length > 0)
            {
                return result;
            }

            IEbxSession dbSession = DataBase.EbxSessionFactory.GetOrCreateSession(dbDevice, dbUser);

            bool showUserName = true;
            // When a card is assigned after login, the user name is hidden in the head area. The
            // same flag is also passed to EwbHead.GetPage.
            if (dbDevice.CardAssignAfterLogin)
            {
                showUserName = false;
            }

            // The document starts with GetHeader's head section, then the body opens with the
            // shared head bar. The closing body and html tags are only added at the end.
            string html = GetHeader(request, dbUser) + "<body>" + new EwbHead().GetPage(request, true, showUserName, true, true, dbDevice.CardAssignAfterLogin);

            // These hidden divs pass the server's currency settings to the client script that
            // formats prices. When CurrencyFormatUsage is off, the digit count is sent as "0".
            html += "<div class='hidden' id='calc_format_curSymbol'>" + Config.CurrencySymbol + "</div>";
            html += "<div class='hidden' id='calc_format_decSymbol'>" + Config.CurrencyDecimalSymbol + "</div>";
            html += "<div class='hidden' id='calc_format_digits'>" + (Config.CurrencyFormatUsage ? Config.CurrencyDigitsAfterDecimal + "" : "0") + "</div>";
            html += "<div class='hidden' id='calc_format_negPattern'>" + CurrencyBuilder.GetNegativePattern(Config.CurrencyFormatUsage) + "</div>";
            html += "<div class='hidden' id='calc_format_posPattern'>" + CurrencyBuilder.GetPositivePattern(Config.CurrencyFormatUsage) + "</div>";

            // A marker div only. Its presence tells the client that the session lacks the PrintJob
            // right.
            if (dbSession.Rights[EbxPermission.PrintJob] != EbxRightStatus.OK)
            {
                html += "<div class='hidden' id='div_no_print_permissions'></div>";
            }

            html += "<div id='div_main'>";
            html += "  <center>";
            html += "    <div>";
            html += "      <table width=100%>";
            html += "        <tr><td>";

            // Small 800x600 and 1024x600 screens get 9 rows; all others get 6. The cost column
            // appears only for Balance or QuotaAndBalance accounting, and the user column only
            // when team print is active.
            if (EwbTools.Has800x600Screen(request, dbDevice) || EwbTools.Has1024x600Screen(request, dbDevice))
            {
                html += GetJobTable(9, ((dbUser.AccountingType == UserAccType.Balance) || (dbUser.AccountingType == UserAccType.QuotaAndBalance)), dbUser.Teamprint.IsTeamPrintActive, lang);
            }
            else
            {
                html += GetJobTable(6, ((dbUser.AccountingType == UserAccType.Balance) || (dbUser.AccountingType == UserAccType.QuotaAndBalance)), dbUser.Teamprint.IsTeamPrintActive, lang);
            }

            html += "        </td></tr>";

            html += "        <tr><td colspan='2'>";

            // The check decides whether a print-and-keep button is added and which button margins
            // are used.
            html += GetButtons(PrintSettingsChecker.CheckShowPrintAndKeepButton(dbUser, dbDevice), lang);

            html += "        </td></tr>";
            html += "      </table>";
            html += "    </div>";
            html += "  </center>";
            html += "</div>";

            html += GetStatusBar(lang);

            html += GetScrollBar();

            // The debug div takes priority. The single-print status div appears only without debug
            // and when the user deletes on error or on logout; its contents come from
            // RefreshEwbSinglePrintStatus.
            if (Config.DebugPrintSelect)
            {
                html += "<div id='div_debug_print_select'>" + Text.GetTextEwb("ewb.print.select.loading", lang) + " </div>";
            }
            else if (dbUser.Ewb.WorkflowDeleteOnError || dbUser.Ewb.WorkflowDeleteOnLogout)
            {
                html += "<div id='div_ewb_single_print_status'></div>";
            }

            html += "<div id='div_job_details'>";
            html += "   <div id='div_preview_img'><img class='img_preview' src='' /></div>";
            html += "   <div id='div_no_preview_available'></div>";
            // On Ebx devices the preview paging buttons are written but hidden. On other devices
            // they are visible.
            if (dbDevice.Type == DeviceType.Ebx)
            {
                html += "   <button id='btn_print_preview_prev' style='display: none'></button>";
                html += "   <button id='btn_print_preview_next' style='display: none'></button>";
            }
            else
            {
                html += "   <button id='btn_print_preview_prev'></button>";
                html += "   <button id='btn_print_preview_next'></button>";
            }
            html += "   <div id='div_print_preview_loading'></div>";
            html += "   <div id='div_print_preview_btn_background'></div>";
            html += "   <div id='div_preview_info'></div>";
            html += "</div>";

            // EB3 devices and the development IP mode call both onload functions inline. Outside
            // cloud mode, a window.onload handler is written instead, which shows div_wait and
            // reloads after 1000 ms if either function throws. In cloud mode with neither
            // condition, no onload script is added.
            if (EwbTools.isEB3(request, dbDevice) || Config.DevelopmentModeIP)
            {
                html += "<script type='text/javascript' language='JavaScript'>onloadHead();onloadPrintSelect();</script>";
            }
            else if (!Config.CloudMode)
            {
                html += "<script type='text/javascript' language='JavaScript'>";
                html += "window.onload = function () {";
                html += "  try { onloadHead(); } catch (e) {";
                html += "    if (document.getElementById('div_wait')) { document.getElementById('div_wait').style.display = 'block'; }";
                html += "    window.setTimeout( function() { window.location.reload(true);}, 1000);";
                html += "  };";
                html += "  try { onloadPrintSelect(); } catch (e) {";
                html += "    if (document.getElementById('div_wait')) { document.getElementById('div_wait').style.display = 'block'; }";
                html += "    window.setTimeout( function() { window.location.reload(true);}, 1000);";
                html += "  };";
                html += "}";
                html += "</script>";
            }

            html += "</body></html>";

            return html;
        }

        /// <summary>
        /// Builds the detail panel for several selected jobs. Settings are decided per user and
        /// device, not per job, and the panel adds no delete button. The reply carries the panel
        /// HTML and the user's forced-duplex flag.
        /// </summary>
        public JObject GetJobDetailsMulit(WebRequest request)
        {
            string identifier;
            IDevice dbDevice;
            Ewb2Tools.CheckForEwb2(request, out var ewb2, out identifier, out dbDevice);
            string userBsonId = request.GetParam("userBsonId");
            IUser dbUser = DataBase.UserFactory.FindByOID(Oid.Parse(userBsonId));
            IEbxSession dbSession = DataBase.EbxSessionFactory.GetOrCreateSession(dbDevice, dbUser);

            // selRows holds the selected ids in the bracketed form used by GetAllJobsForSelect,
            // for example "[a][b]".
            string jobIDs = request.GetParam("selRows");
            int numJobs = 0;
            if (!string.IsNullOrEmpty(jobIDs))
            {
                // Splitting "[a][b]" on '[' gives "", "a]" and "b]", so 3 - 1 = 2 jobs. A missing
                // or empty value gives 0.
                numJobs = jobIDs.Split('[').Length - 1;
            }

            Lang lang = EwbTools.GetLanguage(request);

            string html = "";

            html += "<div id='div_detail_multiple_selection'>" + string.Format(Text.GetTextEwb("ewb.print.details.multiple_selection", lang), numJobs) + "</div>";

            // multipe_print
            html += "<div id='div_detail_multi_print'>" + Text.GetTextEwb("ewb.print.details.multi_print", lang);
            html += "  <span id='span_multi_count'>1</span>";
            html += "  <button id='btn_multi_sub_10'></button>";
            html += "  <button id='btn_multi_sub_1'></button>";
            html += "  <button id='btn_multi_add_1'></button>";
            html += "  <button id='btn_multi_add_10'></button>";
            html += "</div>";

            // duplex
            html += "<div id='div_detail_duplex'>" + Text.GetTextEwb("ewb.print.details.duplex", lang);
            html += "  <span id='span_simplex'>" + Text.GetTextEwb("ewb.print.details.simplex", lang) + "</span>";
            html += "  <span id='span_duplex_book'>" + Text.GetTextEwb("ewb.print.details.duplex_book", lang) + "</span>";
            html += "  <span id='span_duplex_calendar'>" + Text.GetTextEwb("ewb.print.details.duplex_calendar", lang) + "</span>";
            html += "  <button id='btn_simplex'></button>";
            html += "  <button id='btn_duplex_calendar'></button>";
            html += "  <button id='btn_duplex_book'></button>";
            html += "</div>";

            // The staple labels and the label of the staple block are looked up without the lang
            // argument, unlike the other texts.
            if (dbDevice.SupportStaple)
            {
                // staple
                html += "<div id='div_detail_staple'>" + Text.GetTextEwb("ewb.print.details.staple");
                html += "  <span id='span_staple_topleft'>" + Text.GetTextEwb("ewb.print.details.staple.topleft") + "</span>";
                html += "  <span id='span_staple_dualleft'>" + Text.GetTextEwb("ewb.print.details.staple.dualleft") + "</span>";
                html += "  <button id='btn_staple_topleft'></button>";
                html += "  <button id='btn_staple_dualleft'></button>";
                html += "</div>";
            }

            string styleTopMargin = string.Empty;
            if (dbDevice.SupportStaple)
            {
                styleTopMargin = "style='margin-top: 30px'";
            }

            bool colorJob = true;

            // Colour is off for a forced mono, a missing colour right, a forced erasable blue, or
            // a mono default. In those cases a BW checkbox makes no sense, so the branches below
            // may offer EB instead.
            if (PrintSettingsChecker.CheckForceMono(dbUser, dbDevice) ||
                dbSession.Rights[EbxPermission.ColorPrint] != EbxRightStatus.OK ||
                PrintSettingsChecker.CheckForceErasableBlue(dbUser, dbDevice) ||
                PrintSettingsChecker.CheckDefaultMono(dbUser, dbDevice)) // is mono we don't need 'printed: color' we need 'printed: eb' 
            {
                colorJob = false;
            }

            // With colour, Eco devices offer an erasable-blue checkbox and other devices a BW
            // checkbox. Without colour, an Eco device without forced EB still gets the EB
            // checkbox, and a mono default that is not forced shows the BW checkbox pre-checked.
            if (colorJob)
            {
                if (dbDevice.IsEco)
                {
                    html += "<div id='div_detail_eb' " + styleTopMargin + "> " + Text.GetTextEwb("ewb.print.details.erasable_blue", lang);
                    html += "  <input id='chk_detail_print_eb' type='checkbox'></input>";
                    html += "</div>";
                }
                else
                {
                    html += "<div id='div_detail_color' " + styleTopMargin + ">" + Text.GetTextEwb("ewb.print.details.color", lang);
                    html += "  <input id='chk_detail_print_bw' type='checkbox'></input>";
                    html += "</div>";
                }
            }
            else if (dbDevice.IsEco && !PrintSettingsChecker.CheckForceErasableBlue(dbUser, dbDevice))
            {
                // Reached only when colour is off and EB is not forced, so the user can still opt
                // into erasable blue.
                html += "<div id='div_detail_eb' " + styleTopMargin + ">" + Text.GetTextEwb("ewb.print.details.erasable_blue", lang);
                html += "  <input id='chk_detail_print_eb' type='checkbox'></input>";
                html += "</div>";
            }
            else if (PrintSettingsChecker.CheckDefaultMono(dbUser, dbDevice) && !(PrintSettingsChecker.CheckForceMono(dbUser, dbDevice)))
            {
                html += "<div id='div_detail_color' " + styleTopMargin + ">" + Text.GetTextEwb("ewb.print.details.color", lang);
                html += "  <input id='chk_detail_print_bw' type='checkbox' checked></input>";
                html += "</div>";
            }

            // keep stays null unless the user may change it; then it holds the default. A null
            // keep means no keep checkbox is written.
            bool? keep = null;
            if (dbDevice != null)
            {
                if (PrintSettingsChecker.CheckKeepJobsAfterPrintingUserEditable(
                    dbUser,
                    dbDevice))
                {
                    keep = PrintSettingsChecker.CheckKeepJobAfterPrintingDefault(
                        dbUser,
                        dbDevice);
                }
            }
            // Here the checkbox is pre-checked from the default, so the multi panel shows the
            // user's default for keeping jobs.
            if (keep != null)
            {
                html += "<div id='div_detail_keep' " + styleTopMargin + ">" + Text.GetTextEwb("ewb.print.details.keep", lang);
                if (keep == true)
                {
                    html += "  <input id='chk_detail_keep' type='checkbox' checked></input>";
                }
                else
                {
                    html += "  <input id='chk_detail_keep' type='checkbox'></input>";
                }
                html += "</div>";
            }

            // print button
            html += "<button id='btn_detail_print_multi' class='button'>" + string.Format(Text.GetTextEwb("ewb.print.details.print_multi", lang), numJobs) + "</button>";

            // forceDuplex lets the client lock the duplex buttons; the panel itself always shows
            // all three duplex choices.
            return new JObject
            {
                { "html", html },
                {  "forceDuplex", PrintSettingsChecker.CheckForceDuplex(dbUser, dbDevice) },
            };
        }

        /// <summary>
        /// Builds the detail panel for one job and returns it with the job's effective duplex mode
        /// and its colour, EB and keep flags for the client script. The job is read by jobID and
        /// must exist; its DocumentName and RenderMode are used directly.
        /// </summary>
        public JObject GetJobDetails(WebRequest request)
        {
            string identifier;
            IDevice dbDevice;
            Ewb2Tools.CheckForEwb2(request, out var ewb2, out identifier, out dbDevice);
            Lang lang = EwbTools.GetLanguage(request);

            string jobID = request.GetParam("jobID");
            // The job id is written into a hidden input, HTML-encoded, so the client's delete and
            // print buttons know which job they act on.
            IJob dbJob = DataBase.JobFactory.FindByJobId(jobID);
            string userBsonId = request.GetParam("userBsonId");
            IUser dbUser = DataBase.UserFactory.FindByOID(Oid.Parse(userBsonId));
            IEbxSession dbSession = DataBase.EbxSessionFactory.GetOrCreateSession(dbDevice, dbUser);

            string html = "";

            // job id and document name
            html += "<input type='hidden' value='" + HttpUtility.HtmlEncode(jobID) + "'>";
            // With stapling, the date line is left out and the name gets a bottom margin, making
            // room for the staple block.
            if (dbDevice.SupportStaple)
            {
                html += "<div id='div_detail_docname' style='margin-bottom: 50px'>" + HttpUtility.HtmlEncode(dbJob.DocumentName) + "</div>";
            }
            else
            {
                html += "<div id='div_detail_docname'>" + HttpUtility.HtmlEncode(dbJob.DocumentName) + "</div>";
                html += "<div id='div_detail_date_time'>" + DateTimeTools.ToDateTimeString(dbJob.Created) + "</div>";
            }

            // multipe_print
            html += "<div id='div_detail_multi_print'>" + Text.GetTextEwb("ewb.print.details.multi_print", lang);
            html += "  <span id='span_multi_count'>1</span>";
            html += "  <button id='btn_multi_sub_10'></button>";
            html += "  <button id='btn_multi_sub_1'></button>";
            html += "  <button id='btn_multi_add_1'></button>";
            html += "  <button id='btn_multi_add_10'></button>";
            html += "</div>";

            // duplex
            EbxDuplexMode duplexMode = dbJob.DuplexMode;

            // Works out the duplex mode the client should preselect, using the same conditions as
            // the icon logic in FillJobTable. A simplex job becomes DuplexBook when duplex is
            // forced, scripted or the device default. A duplex job becomes Simplex when duplex is
            // not forced and the device default is Simplex.
            if (dbJob.DuplexMode == EbxDuplexMode.Simplex)
            {
                if (PrintSettingsChecker.CheckForceDuplex(dbJob, dbDevice) ||
                    dbJob.ScriptConvertToDuplex ||
                    PrintSettingsChecker.CheckDefaultDuplexMode(dbJob, dbDevice) == EbxDuplexMode.DuplexBook)
                {
                    duplexMode = EbxDuplexMode.DuplexBook;
                }
            }
            else
            {
                if (dbJob.DuplexMode == EbxDuplexMode.DuplexBook ||
                    dbJob.DuplexMode == EbxDuplexMode.DuplexCalendar ||
                    dbJob.DuplexMode == EbxDuplexMode.DuplexBook)
                {
                    if (!PrintSettingsChecker.CheckForceDuplex(dbJob, dbDevice) &&
                        PrintSettingsChecker.CheckDefaultDuplexMode(dbJob, dbDevice) == EbxDuplexMode.Simplex)
                    {
                        duplexMode = EbxDuplexMode.Simplex;
                    }
                }
            }

            // The duplex block is written only for these three modes; any other mode value leaves
            // it out.
            if ((duplexMode == EbxDuplexMode.Simplex) ||
                (duplexMode == EbxDuplexMode.DuplexBook) ||
                (duplexMode == EbxDuplexMode.DuplexCalendar))
            {
                html += "<div id='div_detail_duplex'>" + Text.GetTextEwb("ewb.print.details.duplex", lang);
                html += "  <span id='span_simplex'>" + Text.GetTextEwb("ewb.print.details.simplex", lang) + "</span>";
                html += "  <span id='span_duplex_book'>" + Text.GetTextEwb("ewb.print.details.duplex_book", lang) + "</span>";
                html += "  <span id='span_duplex_calendar'>" + Text.GetTextEwb("ewb.print.details.duplex_calendar", lang) + "</span>";
                html += "  <button id='btn_simplex'></button>";
                html += "  <button id='btn_duplex_calendar'></button>";
                html += "  <button id='btn_duplex_book'></button>";
                html += "</div>";
            }

            if (dbDevice.SupportStaple)
            {
                // staple
                html += "<div id='div_detail_staple'>" + Text.GetTextEwb("ewb.print.details.staple");
                html += "  <span id='span_staple_topleft'>" + Text.GetTextEwb("ewb.print.details.staple.topleft") + "</span>";
                html += "  <span id='span_staple_dualleft'>" + Text.GetTextEwb("ewb.print.details.staple.dualleft") + "</span>";
                html += "  <button id='btn_staple_topleft'></button>";
                html += "  <button id='btn_staple_dualleft'></button>";
                html += "</div>";
            }

            bool color = false;

            // Colour starts on for the AUTO, COLOR and TWINCOLOR render modes. It also starts on
            // when no render mode is known and the PJL header type is UNKNOWN.
            if ((dbJob.RenderMode == EbxRenderModes.AUTO) ||
                (dbJob.RenderMode == EbxRenderModes.COLOR) ||
                (dbJob.RenderMode == EbxRenderModes.TWINCOLOR))
            {
                color = true;
            }

            // This covers jobs whose header gave no render mode, so they are offered as colour by
            // default.
            if (string.IsNullOrEmpty(dbJob.RenderMode) && (dbJob.PjlHeaderType == PjlHeaderType.UNKNOWN))
            {
                color = true;
            }

            // Any of these overrides switches colour back off, whatever the render mode said.
            if (PrintSettingsChecker.CheckForceMono(dbJob, dbDevice) ||
                dbSession.Rights[EbxPermission.ColorPrint] != EbxRightStatus.OK ||
                dbJob.ScriptConvertToBW ||
                dbJob.ScriptConvertToEB ||
                PrintSettingsChecker.CheckForceErasableBlue(dbJob, dbDevice) ||
                PrintSettingsChecker.CheckDefaultMono(dbJob, dbDevice)) // is mono we don't need 'printed: color' we need 'printed: eb' 
            {
                color = false;
            }

            string styleTopMargin = string.Empty;
            if (dbDevice.SupportStaple)
            {
                styleTopMargin = "style='margin-top: 30px'";
            }

            // A grayscale preview is asked for only when the header type is unknown and colour
            // ended up off. Jobs with a known header keep their preview as rendered.
            bool makePreviewGrayscale = false;
            if ((dbJob.PjlHeaderType == PjlHeaderType.UNKNOWN) && !color)
            {
                makePreviewGrayscale = true;
            }

            // Same checkbox choice as in GetJobDetailsMulit. The EB branch also excludes jobs
            // already converted to EB by script.
            if (color)
            {
                if (dbDevice.IsEco)
                {
                    html += "<div id='div_detail_eb' " + styleTopMargin + "> " + Text.GetTextEwb("ewb.print.details.erasable_blue", lang);
                    html += "  <input id='chk_detail_print_eb' type='checkbox'></input>";
                    html += "</div>";
                }
                else
                {
                    html += "<div id='div_detail_color' " + styleTopMargin + ">" + Text.GetTextEwb("ewb.print.details.color", lang);
                    html += "  <input id='chk_detail_print_bw' type='checkbox'></input>";
                    html += "</div>";
                }
            }
            else if (dbDevice.IsEco && !dbJob.ScriptConvertToEB && !PrintSettingsChecker.CheckForceErasableBlue(dbJob, dbDevice))
            {
                html += "<div id='div_detail_eb' " + styleTopMargin + ">" + Text.GetTextEwb("ewb.print.details.erasable_blue", lang);
                html += "  <input id='chk_detail_print_eb' type='checkbox'></input>";
                html += "</div>";
            }
            else if (PrintSettingsChecker.CheckDefaultMono(dbJob, dbDevice) && !PrintSettingsChecker.CheckForceMono(dbJob, dbDevice))
            {
                html += "<div id='div_detail_color' " + styleTopMargin + ">" + Text.GetTextEwb("ewb.print.details.color", lang);
                html += "  <input id='chk_detail_print_bw' type='checkbox' checked></input>";
                html += "</div>";
            }

            // keep is worked out as in GetJobDetailsMulit. This checkbox is never written
            // pre-checked; the default only reaches the client through the "keep" key below.
            bool? keep = null;
            if (dbDevice != null)
            {
                if (PrintSettingsChecker.CheckKeepJobsAfterPrintingUserEditable(
                    dbUser,
                    dbDevice))
                {
                    keep = PrintSettingsChecker.CheckKeepJobAfterPrintingDefault(
                        dbUser,
                        dbDevice);
                }
            }
            if (keep != null)
            {
                html += "<div id='div_detail_keep' " + styleTopMargin + ">" + Text.GetTextEwb("ewb.print.details.keep", lang);
                html += "  <input id='chk_detail_keep' type='checkbox'></input>";
                html += "</div>";
            }

            // delete and print button
            html += "<button id='btn_detail_delete' class='button'>" + Text.GetTextEwb("ewb.print.details.delete", lang) + "</button>";
            html += "<button id='btn_detail_print' class='button'>" + Text.GetTextEwb("ewb.print.details.print", lang) + "</button>";

            // duplexMode is sent as the enum name, for example "DuplexBook". forceDuplex and
            // printEB include the script conversions so the client can lock those controls.
            JObject jObjDetails = new JObject();
            jObjDetails.Add("html", html);
            jObjDetails.Add("duplexMode", duplexMode.ToString());
            jObjDetails.Add("forceDuplex", PrintSettingsChecker.CheckForceDuplex(dbJob, dbDevice) || dbJob.ScriptConvertToDuplex);
            jObjDetails.Add("printEB", PrintSettingsChecker.CheckForceErasableBlue(dbJob, dbDevice) || dbJob.ScriptConvertToEB);
            jObjDetails.Add("color", color);

            // In cloud mode the preview allows only one page; locally it may page through every
            // page of the job.
            if (Config.CloudMode)
            {
                jObjDetails.Add("maxPages", 1);
            }
            else
            {
                jObjDetails.Add("maxPages", dbJob.Pages);
            }

            jObjDetails.Add("keep", keep);
            jObjDetails.Add("makePreviewGrayscale", makePreviewGrayscale);

            return jObjDetails;
        }

        /// <summary>
        /// Returns a preview image path for one page of a job, or an "error" key with localized
        /// text. Locally the preview is rendered on demand. In cloud mode uploaded jobs reuse a
        /// file made at upload, other jobs go through a proxy with a size limit, and nothing is
        /// made when previews are disabled.
        /// </summary>
        public JObject PrintPreview(WebRequest request)
        {
            string identifier;
            IDevice dbDevice;
            Ewb2Tools.CheckForEwb2(request, out var ewb2, out identifier, out dbDevice);
            Lang lang = EwbTools.GetLanguage(request);

            JObject retObj = new JObject();

            string jobID = request.GetParam("jobID");
            if (Config.DebugPrintPreview)
            {
                Logger.General().Info(identifier,
                    "jobID=" + jobID);
            }

            // A missing, non-numeric or 0 page all end as 0, which is rejected below. Pages are
            // therefore counted from 1.
            int pageToShow = 0; // default 
            int.TryParse(request.GetParam("page"), out pageToShow);
            if (pageToShow == 0)
            {
                retObj.Add("error", Text.GetTextEwb("ewb.print.details.error.preview", lang));
                return retObj;
            }
            if (Config.DebugPrintPreview)
            {
                Logger.General().Info(identifier,
                    "page=" + pageToShow);
            }

            // A missing job and a job with an unknown creator give the same error reply.
            IJob job = DataBase.JobFactory.FindByJobId(jobID);
            if (Config.DebugPrintPreview && job == null)
            {
                Logger.General().Info(identifier,
                    "dbJob == null");
            }

            if (job == null || job.Creator == CreatorType.UNKNOWN)
            {
                retObj.Add("error", Text.GetTextEwb("ewb.print.details.error.preview", lang));
                return retObj;
            }

            // filename stays empty on every path that makes no preview, and that empty value
            // triggers the error at the end.
            string filename = string.Empty;
            if (!Config.CloudMode)
            {
                // The second argument 72 is passed through to CreatePreview as given.
                filename = new LocalPrintPreview(job, identifier).CreatePreview(pageToShow, 72);

                string path = Application.PrintPreviewAbsoluteDir + filename;

                // For PCL, PCL XL, PostScript and PDF jobs whose encryption flag is set, the reply
                // carries only the file name. All other cases get the absolute preview directory
                // joined to the name.
                if ((job.PJL == PrintJobLanguage.PCL) || (job.PJL == PrintJobLanguage.PCLXL))
                {
                    if (LocalPrintPreview.EncryptPCL)
                    {
                        path = filename;
                    }
                }
                else if (job.PJL == PrintJobLanguage.POSTSCRIPT)
                {
                    if (LocalPrintPreview.EncryptPostScript)
                    {
                        path = filename;
                    }
                }
                else if (job.PJL == PrintJobLanguage.PDF)
                {
                    if (LocalPrintPreview.EncryptPdf)
                    {
                        path = filename;
                    }
                }

                retObj.Add("preview", path);
            }
            else
            {
                // Cloud replies use the relative "preview\\" prefix, not the absolute directory.
                if (Config.EnablePrintPreview)
                {
                    // Uploaded jobs search the preview directory for the first file whose name
                    // without extension contains "preview_" plus the job id. If none matches,
                    // filename stays empty and the error is added.
                    if (job.Creator == CreatorType.WEB_UPLOAD)
                    {
                        // BM-162: preview already created when job was uploaded
                        if (Directory.Exists(Application.PrintPreviewAbsoluteDir))
                        {
                            foreach (string prevFilename in Directory.GetFiles(Application.PrintPreviewAbsoluteDir))
                            {
                                if (Path.GetFileNameWithoutExtension(prevFilename).Contains("preview_" + job.JobId))
                                {
                                    filename = Path.GetFileName(prevFilename);
                                    retObj.Add("preview", "preview\\" + filename);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            Logger.General().Error(job.JobId,
                                $"Job '{job.DocumentName}' was uploaded, but preview was not created");
                        }
                    }
                    else
                    {
                        // Jobs larger than PrintPreviewMaxJobSize are not sent to the proxy, so
                        // they end with the error reply.
                        if (job.Size <= Config.PrintPreviewMaxJobSize)
                        {
                            filename = new PrintPreviewProxy(job, identifier).CreatePreview(pageToShow, 72);
                        }

                        // The proxy may return an empty name, which leaves out "preview" and leads
                        // to the error below.
                        if (!string.IsNullOrEmpty(filename))
                        {
                            retObj.Add("preview", "preview\\" + filename);
                        }
                    }
                }
                else
                {
                    Logger.General().Info(job.JobId,
                        $"Document Name: '{job.DocumentName}'. Preview creation is not enabled. Check settings to enable preview creation");
                }
            }

            // The error is added even after a path was given, if filename stayed empty, so the
            // client checks for "error".
            if (string.IsNullOrEmpty(filename))
            {
                retObj.Add("error", Text.GetTextEwb("ewb.print.details.error.preview", lang));
            }

            if (Config.DebugPrintPreview && job == null)
            {
                Logger.General().Info(identifier,
                    "previewFilename=" + filename);
            }
            return retObj;
        }

        /// <summary>
        /// Writes the empty job table that FillJobTable later fills. Each row has hidden data cells
        /// (job id, prices, copies, page count, colour) followed by the visible cells. The visible
        /// header and cells show or hide the user and cost columns with the same two flags, so the
        /// columns stay aligned.
        /// </summary>
        private string GetJobTable(int lines, bool useBalance, bool teamPrint, Lang lang)
        {
            string html = "";

            html += "<table id='tbl_jobs' cellspacing='1' cellpadding='0'>";

            html += "  <tr>";
            html += "    <th style='display:none;'></th>";
            html += "    <th style='display:none;'></th>";
            html += "    <th><button id='btn_th_document_name'><div id='div_document_name_txt'>" + Text.GetTextEwb("ewb.print.select.job", lang) + "</div><div id='div_sort_document_name'></div></button></th>";
            html += "    <th><button id='btn_th_date_time'><div id='div_date_time_txt'>" + Text.GetTextEwb("ewb.print.select.datetime", lang) + "</div><div id='div_sort_date_time'></div></button></th>";

            if (teamPrint)
            {
                html += "    <th>" + Text.GetTextEwb("ewb.print.select.teamprint.user", lang) + "</th>";
            }

            html += "    <th>" + Text.GetTextEwb("ewb.print.select.pages", lang) + "</th>";

            if (useBalance)
            {
                html += "    <th>" + Text.GetTextEwb("ewb.print.select.cost", lang) + "</th>";
            }

            html += "    <th>" + Text.GetTextEwb("ewb.print.select.details", lang) + "</th>";
            html += "  </tr>";

            for (int i = 0; i < lines; i++)
            {
                // Row ids tr_job_row0 and up match the job0 and up keys of FillJobTable. Rows
                // alternate between the even and odd classes.
                html += "<tr id='tr_job_row" + i + "' class='" + ((i % 2 == 0) ? "even" : "odd") + "'>";
                // These cell classes match the JSON field names that FillJobTable sends, so the
                // client can fill each cell by class.
                html += "  <td class='job_id'>0</td>";
                html += "  <td class='calc_cost'>&nbsp;</td>";
                html += "  <td class='calc_cost_bw'>&nbsp;</td>";
                html += "  <td class='calc_cost_multi'>&nbsp;</td>";
                html += "  <td class='copies'>&nbsp;</td>";
                html += "  <td class='calc_pages'>&nbsp;</td>";
                html += "  <td class='color' style='display:none;'>&nbsp;</td>";
                html += "  <td class='docname'><div class='fixed_size'>&nbsp;</div></td>";
                html += "  <td class='date_time'><div class='fixed_size'>&nbsp;</div></td>";

                if (teamPrint)
                {
                    html += "<td class='username'><div class='fixed_size'>&nbsp;</div></td>";
                }

                html += "  <td class='pages'>&nbsp;</td>";

                if (useBalance)
                {
                    html += "  <td class='cost'>&nbsp;</td>";
                }

                html += "  <td class='details'>&nbsp;</td>";
                html += "</tr>";
            }

            html += "</table>";

            return html;
        }

        /// <summary>
        /// Static scrollbar with up and down buttons and a page counter that starts at 1 of 1. The
        /// client updates it from the page, maxpage, btnUp and btnDown values returned by
        /// FillJobTable.
        /// </summary>
        private string GetScrollBar()
        {
            string html = "";

            html += "<div id='div_scrollbar'>";
            html += "  <button id='btn_scroll_up'></button>";
            html += "  <div id='div_page_nr'>";
            html += "    <div id='txt_page_nr'>1</div>";
            html += "    <div id='div_img_slash'></div>";
            html += "    <div id='txt_max_pages'>1</div>";
            html += "  </div>";
            html += "  <button id='btn_scroll_down'></button>";
            html += "</div>";

            return html;
        }

        /// <summary>
        /// Status bar with an empty text area and a localized job-status button.
        /// </summary>
        private string GetStatusBar(Lang lang)
        {
            string html = "";

            html += "<div id='div_status_bar'>";
            html += "   <div id='div_status_bar_text'></div>";
            html += "   <button id='btn_job_status'>" + Text.GetTextEwb("ewb.job_status", lang) + "</button>";
            html += "</div>";

            return html;
        }

        /// <summary>
        /// Left and right button groups for select, unselect, delete and print. With
        /// print-and-keep, the margins shrink from 25px to 10px and an extra button is added after
        /// Print.
        /// </summary>
        private string GetButtons(bool printAndKeep, Lang lang)
        {
            string html = "";

            html += "<div style='float: left;'>";
            html += "  <button class='button' id='btn_select_all'>" + Text.GetTextEwb("ewb.print.select.select_all", lang) + "</button>";
            html += "  <button class='button' id='btn_unselect_all'>" + Text.GetTextEwb("ewb.print.select.unselect", lang) + "</button>";
            if (printAndKeep)
            {
                html += "  <button class='button' style='margin-left: 10px;' id='btn_delete'>" + Text.GetTextEwb("ewb.print.select.delete", lang) + "</button>";
            }
            else
            {
                html += "  <button class='button' style='margin-left: 25px;' id='btn_delete'>" + Text.GetTextEwb("ewb.print.select.delete", lang) + "</button>";
            }
            html += "</div>";

            html += "<div style='float: right;'>";
            if (printAndKeep)
            {
                html += "  <button class='button' style='margin-right: 10px;' id='btn_print_all'>" + Text.GetTextEwb("ewb.print.select.print_all", lang) + "</button>";
            }
            else
            {
                html += "  <button class='button' style='margin-right: 25px;' id='btn_print_all'>" + Text.GetTextEwb("ewb.print.select.print_all", lang) + "</button>";
            }
            html += "  <button class='button' id='btn_print'>" + Text.GetTextEwb("ewb.print.select.print", lang) + "</button>";
            if (printAndKeep)
            {
                html += "  <button class='button' style='margin-right: 10px;' id='btn_print_and_keep'>" + Text.GetTextEwb("ewb.print.select.print_and_keep", lang) + "</button>";
            }
            html += "</div>";

            return html;
        }

        /// <summary>
        /// Builds the head section. Style sheets are added in a fixed order, general sheets first
        /// and then the print-select ones, with screen-size and device-type variants after each
        /// base sheet. The order lets later sheets override earlier ones.
        /// </summary>
        private string GetHeader(WebRequest request, IUser user)
        {
            // Resolves the device again from the request, independent of the device GetPage
            // already holds.
            Ewb2Tools.CheckForEwb2(request, out var ewb2, out var identifier, out var dbDevice);

            string cloudAddress = string.Empty;
            if (ewb2)
            {
                cloudAddress = Ewb2Tools.GetCloudAddress();
            }

            string html = "";

            // The XML declaration, doctype and opening html tag are written only outside EWB2, and
            // style sheet URLs get the cloud address only in EWB2. Outside EWB2 the address stays
            // empty, so the links are site-relative.
            if (!ewb2)
            {
                html += "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>";
                html += "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">";
                html += "<html xmlns=\"http://www.w3.org/1999/xhtml\">";
            }
            html += "  <head>";
            html += "    <meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\" />";
            html += "    <title>" + ApplicationInfo.Product.Name + " " + Core.App.Application.PackageVersion + "</title>";
            html += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/global.css\" />";
            if (EwbTools.Has800x600Screen(request, dbDevice))
            {
                html += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/global800x600.css\" />";
            }
            if (EwbTools.isEB3(request, dbDevice))
            {
                html += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/global3.css\" />";
            }
            if (EwbTools.isEBN(request, dbDevice))
            {
                if (dbDevice.EbnDisplayMode == EbnDisplayMode.BRIGHT)
                {
                    html += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/globalB.css\" />";
                }
                else
                {
                    html += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/globalN.css\" />";
                }
            }
            if (EwbTools.Has1024x600Screen(request, dbDevice))
            {
                html += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/global1024x600.css\" />";
            }
            if (EwbTools.isEB4(request, dbDevice))
            {
                html += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/global4.css\" />";
            }
            html += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/print_select.css\" />";
            if (EwbTools.Has800x600Screen(request, dbDevice))
            {
                html += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/print_select800x600.css\" />";
            }
            if (EwbTools.Has1024x600Screen(request, dbDevice))
            {
                html += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/print_select1024x600.css\" />";
            }
            if (EwbTools.isEB3(request, dbDevice))
            {
                html += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/print_select3.css\" />";
            }
            if (EwbTools.isEB3(request, dbDevice))
            {
                html += "    <script type=\"text/javascript\" src=\"/ewb/js/json2.js\"></script>";
            }
            if (EwbTools.isEBN(request, dbDevice))
            {
                if (dbDevice.EbnDisplayMode == EbnDisplayMode.BRIGHT)
                {
                    html += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/print_selectB.css\" />";
                }
                else
                {
                    html += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/print_selectN.css\" />";
                }
            }
            // The core script depends on the mode: core_ewb2.js for EWB2, with quick_print.js when
            // quick print is enabled; core_3.js for EB3; otherwise core.js. EB3 devices also get
            // print_select_3.js instead of print_select.js.
            if (ewb2)
            {
                html += "    <script type=\"text/javascript\" src=\"/ewb/js/core_ewb2.js\"></script>";
                if (PrintSettingsChecker.CheckQuickPrint(user, dbDevice))
                {
                    html += "    <script type=\"text/javascript\" src=\"/ewb/js/quick_print.js\"></script>";
                }
                if (EwbTools.isEBN(request, dbDevice))
                {
                    html += "<style>#tbl_jobs .imgDetails { margin-bottom: -4px; }</style>";
                }
            }
            else if (EwbTools.isEB3(request, dbDevice))
            {
                html += "    <script type=\"text/javascript\" src=\"/ewb/js/core_3.js\"></script>";
            }
            else
            {
                html += "    <script type=\"text/javascript\" src=\"/ewb/js/core.js\"></script>";
            }
            html += "<script type=\"text/javascript\" src=\"/ewb/js/head.js\"></script>";
            if (EwbTools.isEB3(request, dbDevice))
            {
                html += "<script type=\"text/javascript\" src=\"/ewb/js/print_select_3.js\"></script>";
            }
            else
            {
                html += "<script type=\"text/javascript\" src=\"/ewb/js/print_select.js\"></script>";
            }
            html += "  </head>";

            return html;
        }
    }
}
