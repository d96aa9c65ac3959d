/*
 * Mutable holder of plain get/set properties for one print job release. It covers the job and
 * file, the device address and connection details, requested job settings, printer-language data
 * and HP-specific parameters. Process holds runtime state for the job. Nothing here validates the
 * fields or links them to each other; every value is whatever a caller last set.
 */
using System;

namespace quaravan.ToolBox.Misc
{
    public sealed class ReleaseJobInfo
    {
        public string JobID { get; set; }
        public string FileName { get; set; }
        public string Copies { get; set; }
        public EbxDuplexMode OriginalDuplex { get; set; }
        public string DeviceIP { get; set; } 
        public string DeviceSerial { get; set; }
        public string LocalIpAddress { get; set; }
        public string LocalHostName { get; set; }
        public DeviceConnectionType ConnectionType { get; set; }
        public int RawPort { get; set; }
        public string IppUrl { get; set; }
        public int WinspoolerId { get; set; }
        public string NewUserLogin { get; set; }
        public string NewJobName { get; set; }
        public string NewLdapName { get; set; }
        public bool Keep { get; set; }
        public EbxDuplexMode SetDuplex { get; set; }
        public HpDuplexMode SetHpDuplex { get; set; }
        public string SetColor { get; set; }
        public string SetCopies { get; set; }
        public EbxStapleMode SetStaple { get; set; }
        public bool DirectRawOrIppPrint { get; set; }
        public PrintJobLanguage Pjl { get; set; }
        public PjlHeaderType PjlHeaderType { get; set; }
        public DeviceType DeviceType { get; set; }
        public string SetDrawer { get; set; }
        public string SetPaperSize { get; set; }
        public string SetPaperType { get; set; }
        public string SetScalingType { get; set; }
        public long Size { get; set; }
        public HpPrintParameters Hp { get; set; }

        /// <summary>
        /// Shows only the id, file and device IP, e.g. id: 12, file: 'report.ps', device: ''. Null
        /// values print as empty text, and no other field appears.
        /// </summary>
        public override string ToString()
        {
            return string.Format("id: {0}, file: '{1}', device: '{2}'", JobID, FileName, DeviceIP);
        }

        /// <summary>
        /// Created with each instance, so Process is non-null until replaced. Start begins at
        /// DateTime.MinValue, LastError is empty and Status is Ready.
        /// </summary>
        public Processing Process = new Processing { Start = DateTime.MinValue, LastError = string.Empty, Status = PrintJobStatus.Ready, };

        public sealed class Processing
        {
            public DateTime Start { get; set; }
            public string LastError { get; set; }
            public PrintJobStatus Status { get; set; }
        }

        public sealed class HpPrintParameters
        {
            public string uiContextId { get; set; }
            public string HpAdminPass { get; set; }
            public short HpOxpPort { get; set; }
            public bool HpOxpSsl { get; set; }
            public int copies { get; set; }
            /// <summary>
            /// Nullable, so it offers an unset state alongside true and false; copies, by contrast,
            /// is a plain int starting at 0.
            /// </summary>
            public bool? duplex { get; set; }
            public string HpColorMode { get; set; }
            public bool MoneyMode { get; set; }
            public bool PrintOverHttps { get; set; }
        }
    }
}
