/*
 * Describes one job recorded for a session and tied to it by SessionOid, with its type, status,
 * times, duplex mode, price and page counts.
 */
using System;
using System.Collections.Generic;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB.HpJob
{
    public interface IHpJob
    {
        OID Oid { get; }
        OID SessionOid { get; }
        int HpPrintJobId { get; set; }
        string HpGuid { get; set; }
        HpJobType Type { get; set; }
        string JobId { get; set; }
        HpJobStatus Status { get; set; }
        DateTime Created { get; set; }
        DateTime LastActive { get; set; }
        EbxDuplexMode DuplexMode { get; set; }
        int Price { get; set; }
        /// <summary>
        /// Each IPages entry holds black-and-white and color counts for one paper format.
        /// </summary>
        List<IPages> Pages { get; }

        void AddPages(int bw, int color, PaperFormat format);
        void SetPages(int bw, int color, PaperFormat format);
    }
}
