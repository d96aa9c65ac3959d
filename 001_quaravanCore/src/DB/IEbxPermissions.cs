/*
 * Declares one device's Ebx function permissions. Each permission is a nullable flag, so unset
 * (null) is kept apart from true and false. AsJson renders the whole set as a Newtonsoft JObject.
 */
using System;
using Newtonsoft.Json.Linq;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB
{
    public interface IEbxPermissions
    {
        // Public
        OID DeviceID { get; }
        /// <summary>
        /// Every flag below is Nullable&lt;bool&gt;. Callers must test HasValue rather than read
        /// null as false.
        /// </summary>
        Nullable<bool> CopyJob { get; set; }
        Nullable<bool> PrintJob { get; set; }
        Nullable<bool> PrintManagement { get; set; }
        Nullable<bool> RemoteScan { get; set; }
        Nullable<bool> InternetFaxTransmission { get; set; }
        Nullable<bool> FaxTransmission { get; set; }
        Nullable<bool> FaxReceivedPrint { get; set; }
        Nullable<bool> ColorPrint { get; set; }
        Nullable<bool> StoreToLocalStorage { get; set; }
        Nullable<bool> StoreToUSBDevice { get; set; }
        Nullable<bool> SendEmail { get; set; }
        Nullable<bool> StoreToRemoteServer { get; set; }
        Nullable<bool> WSScanPush { get; set; }
        Nullable<bool> eFilingAccess { get; set; }

        // Methods
        JObject AsJson();
    }
}
