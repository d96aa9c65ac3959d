/*
 * Request data object with a monitor key, a server address and port, two more port numbers and a
 * list of names. It implements both request interfaces, so the bridge's send path can fill in the
 * monitor key and server before it encrypts the request.
 */
using quaravan.PmBridge.Misc;
using System.Collections.Generic;

namespace quaravan.PmBridge.GetFromDM.Data
{
    /// <summary>
    /// PRINTmanager requests monitoring printer names with the server/port combination from DataManager. 
    /// With that PM can search printers on a remote machine to print jobs on it
    /// </summary>
    public sealed class GetMonitoringPrinterListRequest : IMonitorRequest, IRequest
    {
        #region IMonitorRequest Members

        public string MonitorOid { get; set; } // id of the monitor (or "" to request for all monitors) - for all sub requests

        public string Server { get; set; } // ip of the print server

        public int Port { get; set; } // port of the print server

        #endregion

        public int IppPort { get; set; }

        public int IppsPort { get; set; }

        /// <summary>
        /// This is a public field that starts as an empty list, so callers can add names without
        /// creating the list first.
        /// </summary>
        public List<string> Names = new List<string>();
    }
}
