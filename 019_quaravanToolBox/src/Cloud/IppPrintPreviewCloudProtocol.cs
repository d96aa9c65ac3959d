/*
 * Message shapes for an IPP print preview exchange: a request naming end customer, parsing
 * parameters, page number and resolution, and a response naming the preview file and timing.
 */
using static quaravan.ToolBox.Common.PrintPreview;

namespace quaravan.ToolBox.Cloud
{
    public class IppPrintPreviewCloudProtocol
    {
        public class IppPrintPreviewRequest : CloudHeader
        {
            public string EndCustomerId;
            public ParsingParameters ParsingParameters;
            public int PageNumber;
            public int Dpi;
        }

        public class IppPrintPreviewResponse : CloudHeader
        {
            public string PreviewFileName;
            public bool EncryptPCL;
            public long AnalyzeTime;
            public string PodIdentifier;
        }
    }
}
