/*
 * Turns one stored IPP job record, a JSON object of attribute names to values, into an IppJob and
 * logs a summary of it. ParseFromDb is the only way to create an instance, because the constructor
 * is private. It copies each known attribute into a property, derives the queue name and the spool
 * file path, and calls WriteLog before returning. On any failure it logs the record through
 * MaskUserToken, so the user token never reaches the log, and then rethrows.
 */
using Newtonsoft.Json;
using quaravan.PrinterManager.Log;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;

namespace quaravan.PrinterManager.Monitor
{
    public class IppJob
    {
        /// <summary>
        /// These are the attribute names as they appear in the stored record. A key is picked up
        /// only if it matches exactly, including case.
        /// </summary>
        const string KEY_JOB_NAME = "job-name";
        const string KEY_CHARSET = "attributes-charset";
        const string KEY_PRINTER_URI = "job-printer-uri";
        const string KEY_USERNAME = "requesting-user-name";
        const string KEY_LANGUAGE = "attributes-natural-language";
        const string KEY_SENDER_IP_ADDRESS = "sender-ip-address";
        const string KEY_SUBMISSION_TIME = "submission-time";
        const string KEY_SIZE = "size";
        const string KEY_USER_TOKEN = "user-token";
        const string KEY_MEDIASIZE = "media-size";
        const string KEY_PAGESIZE = "page-size";
        const string KEY_DUPLEX = "duplex";
        const string KEY_COLORMODE = "color-mode";
        const string KEY_COPIES = "copies";
        const string KEY_PAGES_COUNT = "pages-count";

        private IppJob()
        {
        }

        /// <summary>
        /// Unknown keys are ignored, and properties whose key is missing stay at their defaults
        /// (null, 0 or DateTime.MinValue). Any parse failure is logged with the JSON, user token
        /// masked, and rethrown.
        /// </summary>
        public static IppJob ParseFromDb(string ippJobId, string jsonString)
        {
            try
            {
                var job = new IppJob();
                job.IppJobId = ippJobId;

                // A null jsonString throws here. The text "null" gives a null dictionary, which
                // throws in the loop. Both cases end in the catch below.
                var data = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonString);

                // Each entry is tested against every key with no else, so at most one branch
                // matches. A JSON null value makes ToString throw, which fails the whole parse.
                foreach (var item in data)
                {
                    if (item.Key == KEY_JOB_NAME)
                    {
                        job.JobName = item.Value.ToString();
                    }
                    if (item.Key == KEY_CHARSET)
                    {
                        job.CharSet = item.Value.ToString();
                    }
                    if (item.Key == KEY_USERNAME)
                    {
                        job.UserName = item.Value.ToString();
                    }
                    if (item.Key == KEY_LANGUAGE)
                    {
                        job.Language = item.Value.ToString();
                    }
                    if (item.Key == KEY_SENDER_IP_ADDRESS)
                    {
                        job.SenderIpAddress = item.Value.ToString();
                    }
                    if (item.Key == KEY_SUBMISSION_TIME)
                    {
                        // A value that DateTime.Parse cannot read throws and fails the whole
                        // parse, rather than leaving MinValue.
                        job.SubmissionTime = DateTime.Parse(item.Value.ToString());
                    }
                    if (item.Key == KEY_SIZE)
                    {
                        // Size falls back to 0 when the value is not a whole number, such as
                        // "12.5" or "n/a", instead of failing the parse.
                        job.Size = 0;
                        long size = 0;
                        if (long.TryParse(item.Value.ToString(), out size))
                        {
                            job.Size = size;
                        } 
                    }
                    if (item.Key == KEY_PRINTER_URI)
                    {
                        job.PrinterUri = item.Value.ToString();
                        job.QueueName = job.PrinterUri.Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries)[2];
                    }
                    if (item.Key == KEY_USER_TOKEN)
                    {
                        job.UserToken = item.Value.ToString();
                    }
                    if (item.Key == KEY_MEDIASIZE)
                    {
                        job.MediaSize = item.Value.ToString();
                    }
                    if (item.Key == KEY_PAGESIZE)
                    {
                        job.PageSize = item.Value.ToString();
                    }
                    if (item.Key == KEY_DUPLEX)
                    {
                        job.Duplex = item.Value.ToString();
                    }
                    if (item.Key == KEY_COLORMODE)
                    {
                        job.ColorMode = item.Value.ToString();
                    }
                    if (item.Key == KEY_COPIES)
                    {
                        job.Copies = item.Value.ToString();
                    }
                    if (item.Key == KEY_PAGES_COUNT)
                    {
                        job.PagesCount = item.Value.ToString();
                    }
                }
                // The spool file is the job id plus ".ipp" in the virtual spool directory, so id
                // "42" gives "<spool dir>\42.ipp".
                job.PrintJobFile = SpoolDir.GetVirtualSpoolDirectory() + "\\" + job.IppJobId + ".ipp";
                job.WriteLog();
                return job;
            }
            catch (Exception ex)
            {
                // The raw record is never logged directly, because MaskUserToken replaces the
                // token first.
                Logger.General().Error(ippJobId, "Can't parse " + MaskUserToken(jsonString));
                Logger.General().Error(ippJobId, ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns the record with the user token value replaced by "***" for logging.
        /// </summary>
        private static string MaskUserToken(string jsonString)
        {
            try
            {
                // Re-parses the record independently of ParseFromDb. If that parse fails, the
                // catch returns a fixed text, so malformed input is never logged verbatim.
                var data = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonString);
                if (data != null && data.ContainsKey(KEY_USER_TOKEN))
                {
                    data[KEY_USER_TOKEN] = "***";
                }
                // The output is re-serialized, so its spacing and layout may differ from the
                // stored text. A record that parses to null is written as "null".
                return JsonConvert.SerializeObject(data);
            }
            catch (Exception)
            {
                return "(unreadable record)";
            }
        }

        public void WriteLog()
        {
            // A null or empty token is printed as it is, and any other value as "***".
            // SubmissionTime shows DateTime.MinValue when the record had no submission time.
            Logger.General().Info(IppJobId, "JobName=" + JobName + " UserName=" + UserName + " UserToken=" + (string.IsNullOrEmpty(UserToken) ? UserToken : "***")
                + " QueueName=" + QueueName + " SenderIpAddress=" + SenderIpAddress + " PrinterUri=" + PrinterUri + " CharSet=" + CharSet + " Language=" + Language + " SubmissionTime=" + SubmissionTime.ToString()
                + " MediaSize=" + MediaSize + " PageSize=" + PageSize + " Duplex=" + Duplex + " ColorMode=" + ColorMode + " Copies=" + Copies + " PagesCount=" + PagesCount);
        }

        #region Public Properties

        /// <summary>
        /// Set from the ippJobId argument, not from the record. It also names the spool file and
        /// tags every log line for this job.
        /// </summary>
        public string IppJobId
        {
            get; set;
        }

        public string PrinterUri
        {
            get; set;
        }

        public string SenderIpAddress
        {
            get; set;
        }

        public DateTime SubmissionTime
        {
            get; set;
        }

        public string JobName
        {
            get; set;
        }

        public string UserName
        {
            get; set;
        }

        public string CharSet
        {
            get; set;
        }

        public string Language
        {
            get; set;
        }

        /// <summary>
        /// Derived from PrinterUri and never read from the record directly. It stays null when the
        /// record has no job-printer-uri.
        /// </summary>
        public string QueueName
        {
            get; set;
        }

        /// <summary>
        /// 0 when the size is missing or is not a whole number.
        /// </summary>
        public long Size
        {
            get; set;
        }

        public string PrintJobFile
        {
            get; set;
        }

        public string UserToken
        {
            get; set;
        }

        public string MediaSize
        {
            get; set;
        }
        public string PageSize
        {
            get; set;
        }
        public string Duplex
        {
            get; set;
        }
        public string ColorMode
        {
            get; set;
        }
        /// <summary>
        /// Copies and PagesCount keep the record's text form and are not parsed to numbers.
        /// </summary>
        public string Copies
        {
            get; set;
        }
        public string PagesCount
        {
            get; set;
        }
        #endregion
    }
}
