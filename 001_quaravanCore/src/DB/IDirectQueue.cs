/*
 * Settings of a direct print queue: fallback queue, per-format prices, SNMP accounting and device
 * data, print protocols and mode flags.
 */
using quaravan.ToolBox.Misc;
using System.Collections.Generic;

namespace quaravan.Core.DB
{
    public interface IDirectQueue
    {
        // Queue-stuff
        OID FallbackQueueID { get; set; }
        bool NotifyUserAboutFailedJobs { get; set; }

        /// <summary>
        /// Read-only sorted list keyed by paper format. Entries change through AddFormat,
        /// SetAllFormats and DeleteFormat.
        /// </summary>
        SortedList<PaperFormat, IDirectQueuePrice> Prices { get; }

        // advanced-stuff
        bool IsSnmpAccounted { get; set; }

        bool IsSnmpEnabled { get; set; }

        string SnmpIpAddress { get; set; }

        OID SnmpTableID { get; set; }

        OID PriceTableID { get; set; }

        string IpAddress { get; set; }

        SnmpDeviceBrand SnmpDeviceType { get; set; }

        bool AutoDetectIp {get; set;}

        /// <summary>
        /// Takes the black prices before the color ones, the reverse of the property order in
        /// IDirectQueuePrice, so check the argument order at call sites.
        /// </summary>
        void AddFormat(PaperFormat format, int blackSimplex, int blackDuplex, int colorSimplex, int colorDuplex);

        void SetAllFormats(SortedList<PaperFormat, IDirectQueuePrice> prices);

        void DeleteFormat(PaperFormat format);

        /// <summary>
        /// Counterpart to setting FallbackQueueID.
        /// </summary>
        void RemoveFallbackQueue();

        string Model { get; set; }

        string Serial { get; set; }

        string Description { get; set; }

        string NameForReport { get; set; }

        string Location { get; set; }

        /// <summary>
        /// RawPrint and IppPrint are separate flags, and the IPP address is kept in IppPrinterUrl.
        /// </summary>
        bool RawPrint { get; set; }

        bool IppPrint { get; set; }

        string IppPrinterUrl { get; set; }

        string DeleteCommand { get; set; }

        string WriteCommunity { get; set; }
        
        bool BwPrinter { get; set; }

        bool DuplexEnabled { get; set; }
        bool CopyModeEnabled { get; set; }
        bool PrintModeEnabled { get; set; }
        bool ScanModeEnabled { get; set; }
        bool Usb2PrintEnabled { get; set; }
    }
}
