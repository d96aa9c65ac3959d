/*
 * One statistics record with a date alongside separate year and month fields, job-size and page
 * totals, and a last-update time. Active serial numbers are added from a device, because the list
 * has no setter. Serialize returns the record as a JObject.
 */
using quaravan.ToolBox.Misc;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using quaravan.ToolBox.Cloud;
namespace quaravan.Core.DB.Stat{
    public interface IStat{
        OID Oid { get; }
        DateTime Date { get; set; }
        int Year { get; set; }
        int Month { get; set; }
        long TotalDownloadJobSize { get; set; }
        long TotalUploadJobSize { get; set; }
        int TotalPagesCount { get; set; }
        List<string> ActiveSerialNumbers { get; }
        void AddActiveSerialNumber(IDevice device);
        DateTime LastUpdate { get; set; }
        JObject Serialize();
    }
}
