/*
 * One record typed by UserDeviceStatType, with user name and full name, a device serial, upload
 * job size, page count, and date, year, month and last-update fields. Every member except Oid is
 * settable.
 */
using quaravan.ToolBox.Misc;
using System;
namespace quaravan.Core.DB.UserDeviceStat {
    public interface IUserDeviceStat {
        OID Oid { get; }
        DateTime Date { get; set; }
        int Year { get; set; }
        int Month { get; set; }
        UserDeviceStatType Type { get; set; }
        string UserName { get; set; }
        string UserFullname { get; set; }
        string SerialNumber { get; set; }
        long UploadJobSize { get; set; }
        int PagesCount { get; set; }
        DateTime LastUpdate { get; set; }
    }
}
