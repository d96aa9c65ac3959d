/*
 * Reply from OnGetServerAnalyserStrings carrying two plain strings, PmString and IppServerString,
 * and a Newtonsoft JObject, PmStatsForCloudManager, all null unless set, alongside a
 * BridgeErrorCode and an error description that starts as an empty string.
 */
using quaravan.PmBridge.Misc;
using Newtonsoft.Json.Linq;

namespace quaravan.PmBridge.GetFromPM.Data
{
    public sealed class GetServerAnalyserStringsResponse : IResponse
    {
        public string PmString { get; set; }
        public string IppServerString { get; set; }
        public JObject PmStatsForCloudManager { get; set; }

        BridgeErrorCode errorCode;
        public BridgeErrorCode ErrorCode
        {
            get { return errorCode; }
            set { errorCode = value; }
        }

        string errorDesc = string.Empty;
        public string ErrorDescription
        {
            get { return errorDesc; }
            set { errorDesc = value; }
        }
    }
}
