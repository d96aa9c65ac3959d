/*
 * Pages through the user's finished jobs for the print history view. It returns the next skip
 * offset, whether more entries exist, and one compact record per job.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;

namespace quaravan.WebServer.Userportal.Ajax
{
    /// <summary>
    /// Ajax Page for the Print History in Userportal
    /// </summary>
    internal class AjaxPrintHistoryPage
    {
        private readonly IUser user;

        public AjaxPrintHistoryPage(IUser user, Lang language)
        {
            this.user = user;
        }

        /// <summary>
        /// Gets all the print history of the user
        /// </summary>
        public JObject PrintHistoryGetHistory(Web.Request.WebRequestArguments args)
        {
            int skip = args.GetInteger("skip", 0);
            // The first request (skip 0) shows 15 entries, and each later request adds 25 more.
            int max = skip > 0 ? 25 : 15;

            var history = DataBase.RecordFactory.FindForUser(this.user, skip, 0, false);

            // More entries are detected only when the list read from offset skip holds more than
            // max items; the list is then cut down to max.
            var moreEntries = history.Count > max;
            if (moreEntries)
                history = history.Take(max).ToList();

            JObject frame = new JObject();
            // Example: with skip 15 and max 25, if 10 entries remain then newSkip is 25. If 40
            // remain, the list is cut to 25 and newSkip is 40.
            var newSkip = skip + (history.Count < max ? history.Count : max);
            frame.Add("skip", newSkip);
            frame.Add("moreEntries", moreEntries);

            JArray entries = new JArray();
            foreach (var entry in history)
            {
                JObject record = new JObject();
                record.Add("date", DateTimeTools.ToDateTimeString(entry.FinishTime));
                record.Add("docname", entry.DocumentName);

                // Scan and fax jobs report their own page counters. Copy jobs and every other type
                // use PrintPages, and any type not listed is labelled "print".
                switch (entry.Type)
                {
                    case RecordType.Scan:
                        record.Add("type", "scan");
                        record.Add("pages", entry.ScanPages);
                        break;
                    case RecordType.Fax:
                        record.Add("type", "fax");
                        record.Add("pages", entry.FaxPages);
                        break;
                    case RecordType.Copy:
                        record.Add("type", "copy");
                        record.Add("pages", entry.PrintPages);
                        break;
                    default:
                        record.Add("type", "print");
                        record.Add("pages", entry.PrintPages);
                        break;
                }

                entries.Add(record);
            }

            frame.Add("entries", entries);

            return frame;
        }
    }
}
