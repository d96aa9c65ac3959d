using System;
using quaravan.ToolBox.Misc;
using System.Collections.Generic;

namespace quaravan.Core.App
{
    public sealed class RecordData
    {
        public sealed class Print
        {
            public int Pages;
            public int PagesBw;
            public int PagesColor;
            public ToolBox.Misc.PaperFormat Format;
            private ToolBox.Misc.RecordColorMode colorMode;
            public bool Duplex;
            public ToolBox.Misc.RecordColorMode ColorMode { get { return colorMode; } set { Color = (colorMode = value).HasColor(); } }
            public bool Color = true;
        }
        
        public string Username { get; set; }
        public string UserFullname { get; set; }
        public string Department { get; set; }
        public string DomainName { get; set; }
        public string Device { get; set; }
        public ToolBox.Misc.RecordDeviceType DeviceType { get; set; }
        public string SendingHost { get; set; }
        public string DocumentName { get; set; }
        public string JobId { get; set; }
        public DateTime SubmissionTime { get; set; }
        public DateTime FinishTime { get; set; }
        public string WorkflowID { get; set; }
        public string WorkflowError { get; set; }
        public string Project { get; set; }
        public string Subproject { get; set; }
        public int Cost { get; set; }
        public int Accounted { get; set; }
        public int ScanPages { get; set; }
        public int FaxPages { get; set; }
        public int EcoPages { get; set; }
        public int Copies { get; set; }
        public string Serial { get; set; }
        public string Model { get; set; }
        public string Location { get; set; }
        public string Description { get; set; }
        public string NameForReport { get; set; }
        public List<Print> Prints = new List<Print>();
        public ToolBox.Misc.EcoReason Reason { get; set; }
        public ToolBox.Misc.CreatorType CreatorType { get; set; }
        public long JobSize { get; set; }
        public bool AddUploadJobSize { get; set; }
        public bool ScriptConvertToDuplex = false;
    }
}
