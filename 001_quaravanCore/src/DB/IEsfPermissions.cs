/*
 * Declares one device's Esf function permissions as nullable flags. They cover copy, print, fax,
 * USB, FTP, held-job and email functions, and AsJson renders them as a JObject.
 */
using System;
using Newtonsoft.Json.Linq;

namespace quaravan.Core.DB
{
    public interface IEsfPermissions
    {
        // Public
        OID DeviceID { get; }
        /// <summary>
        /// For every flag here, null is a separate state from false.
        /// </summary>
        Nullable<bool> CopyJob { get; set; }
        Nullable<bool> ColorCopy { get; set; }
        Nullable<bool> PrintJob { get; set; }
        Nullable<bool> ColorPrint { get; set; }
        Nullable<bool> FaxFunction { get; set; }
        Nullable<bool> FaxPrint { get; set; }
        Nullable<bool> UsbColorPrint { get; set; }
        Nullable<bool> UsbPrint { get; set; }
        Nullable<bool> UsbScan { get; set; }
        Nullable<bool> FtpFunction { get; set; }
        Nullable<bool> HeldJobFunction { get; set; }
        Nullable<bool> EmailFunction { get; set; }

        // Methods
        JObject AsJson();
    }
}
