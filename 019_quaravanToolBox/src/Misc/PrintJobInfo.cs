/*
 * Holds the details of one print job (spooler or IPP identifier, document, owner, sending host,
 * queue, size, page counts, colour, duplex, paper and timing figures) plus a nested set of PJL
 * header values, and renders them as text lines for a log.
 */
using System;
using System.Collections.Generic;

namespace quaravan.ToolBox.Misc
{
    public sealed class PrintJobInfo
    {
        /// <summary>
        /// Identifier for log lines: the spooler number as text when IsIpp is false, otherwise
        /// IppJobID, which may be null.
        /// </summary>
        public string JobIdForLog
        {
            get
            {
                if (!IsIpp)
                {
                    return WinSpoolerID.ToString() ?? "";
                }
                else
                {
                    return IppJobID;
                }
            }
        }

        public int WinSpoolerID { get; set; }
        public string IppJobID { get; set; }
        public string DocumentName { get; set; }
        public string JobOwner { get; set; }
        public string SendingHost { get; set; }
        public string QueueName { get; set; }
        public long Size { get; set; }
        public int Pages { get; set; }
        public int PagesColor { get; set; }
        public int PagesBw { get; set; }
        public DateTime SubmissionTime { get; set; }
        public bool IsColor { get; set; }
        public bool IsHeaderForcedBw { get; set; }
        public bool IsDuplex { get; set; }
        public PaperFormat Format { get; set; }
        public int PaperLength { get; set; }
        public int PaperWidth { get; set; }
        /// <summary>
        /// Decides which identifier JobIdForLog reports.
        /// </summary>
        public bool IsIpp { get; set; }
        public string UserToken { get; set; }
        public CreatorType Creator { get; set; }
        public long PdfConvertionTime { get; set; }
        public long PdfConvertionTimeServer { get; set; }
        public string ClientId { get; set; }

        /// <summary>
        /// Returns five lines in a fixed order: job id, document name, owner, one line of host,
        /// size, page and format figures, and one line of PJL values. Null strings print as empty
        /// text because string concatenation treats null as empty.
        /// </summary>
        public List<string> ToLogString()
        {
            List<string> log = new List<string>();
            log.Add("JobID=" + JobIdForLog);
            log.Add("DocumentName=" + DocumentName);
            log.Add("JobOwner=" + JobOwner);
            log.Add("SendingHost=" + SendingHost + " ClientId=" + ClientId + " Size=" + Size + " Pages=" + Pages + " PagesBw=" + PagesBw + " PagesColor=" + PagesColor+ " Color=" + IsColor + " Duplex=" + IsDuplex + " Format=" + Format);
            // Reads through the Pjl field, so setting that field to null makes this line throw.
            log.Add("PJL Username=" + Pjl.UserName + " Duplex=" + Pjl.Duplex + " SheetOrientation=" + Pjl.SheetOrientation + " Orientation=" + Pjl.Orientation + " RenderMode=" + Pjl.RenderMode + " Copies=" + Pjl.Copies + " Language=" + Pjl.Language + " AppName=" + Pjl.AppName + " Project=" + Pjl.Project + " PjlHeaderType=" + Pjl.PjlHeaderType);
            return log;
        }

        public  sealed class PjlInfo
        {
            public string UserName { get; set; }
            public string Duplex { get; set; }
            public string SheetOrientation { get; set; }
            public string Orientation { get; set; }
            public string RenderMode { get; set; }
            public string Copies { get; set; }
            public PrintJobLanguage Language { get; set; }
            public string DomainName { get; set; }
            public string AppName { get; set; }
            public PjlHeaderType PjlHeaderType { get; set; }
            public string Project { get; set; }
        }
        /// <summary>
        /// Each job gets its own PJL object with empty strings and UNKNOWN language; Orientation
        /// and DomainName stay null, PjlHeaderType keeps its enum default, and DomainName is not
        /// logged.
        /// </summary>
        public PjlInfo Pjl = new PjlInfo() { UserName = string.Empty, Duplex = string.Empty, SheetOrientation = string.Empty, RenderMode = string.Empty, Copies = string.Empty, Language = PrintJobLanguage.UNKNOWN, AppName = string.Empty, Project = string.Empty };
    }
}
