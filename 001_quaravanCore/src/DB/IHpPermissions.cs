/*
 * Declares one device's Hp function permissions as nullable flags. They span print, copy, scan,
 * fax, contacts, admin settings, job control, tray settings, USB and job storage. AsJson and
 * AsStringList give two renderings of the set.
 */
using System;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace quaravan.Core.DB
{
    public interface IHpPermissions
    {
        // Public
        OID DeviceID { get; }
        /// <summary>
        /// Each flag is Nullable&lt;bool&gt;, so unset is kept apart from false.
        /// </summary>
        Nullable<bool> TalleZoPrint { get; set; }
        Nullable<bool> TalleZoCopy { get; set; }
        Nullable<bool> TalleZoScan { get; set; }
        Nullable<bool> AdminSettings { get; set; }
        Nullable<bool> Contacts { get; set; }
        Nullable<bool> Fax { get; set; }
        Nullable<bool> DetailsOrCancelAnyUsersJob { get; set; }
        Nullable<bool> Copy { get; set; }
        Nullable<bool> MakeAColorCopy { get; set; }
        Nullable<bool> OneSidedCopyOutput { get; set; }
        Nullable<bool> AbilityToModifyTraySizeAndTypeSettings { get; set; }
        Nullable<bool> PrintInColor { get; set; }
        Nullable<bool> PrintFromUsbDrive { get; set; }
        Nullable<bool> PrintFromJobStorage { get; set; }
        Nullable<bool> Email { get; set; }
        Nullable<bool> AbilityToEditTheFromFieldForEmail { get; set; }
        Nullable<bool> ScanToNetworkFolder { get; set; }
        Nullable<bool> ScanToUsbDrive { get; set; }
        Nullable<bool> ScanToJobStorage { get; set; }

        // Methods
        JObject AsJson();
        /// <summary>
        /// Returns a List&lt;string&gt; instead of a JObject, for callers that need plain strings.
        /// </summary>
        List<string> AsStringList();
    }
}
