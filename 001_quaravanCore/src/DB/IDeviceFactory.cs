using System;
using Newtonsoft.Json.Linq;
using quaravan.Core.Web;
using quaravan.ToolBox.Misc;
using System.Collections.Generic;

namespace quaravan.Core.DB
{
    public interface IDeviceFactory
    {
        int LicensesAssigned { get; }

        int LicensesAvailable { get; }

        void UpdateLicenses();

        bool IsLicensed(OID bsonId);

        void CommitEsfSettingsTask();

        void SetEsfDeviceSettings(IDevice device);

        string EsfUpdateOrInstallApp(OID deviceOid);

        void UnlockEsfDevice(OID deviceOid);

        /// <summary>
        /// Returns an int. When tryUpdate is true, an update may be attempted.
        /// </summary>
        int CheckEsfAppVersion(IDevice device, bool tryUpdate);

        /// <summary>
        /// Creates WS session to set Workflow dummyField1=usable
        /// </summary>
        /// <param name="device"></param>
        /// <returns>Taks success</returns>
        bool CheckEbCloudAppVersion(IDevice device);

        /// <summary>
        /// The health collector refreshes ESF toner through this call, and that path does not set
        /// LastOnline.
        /// </summary>
        void SetEsfTonerLevels(IDevice device);

        IDevice FindByOID(OID oid);

        IDevice FindByNameForReport(string nameForReport, bool ignoreCase = true);

        /// <summary>
        /// Matches either the configured address or the resolved one.
        /// </summary>
        IDevice FindByIpOrResolvedIp(string ip);

        /// <summary>
        /// Serial numbers are looked up within one device type.
        /// </summary>
        IDevice FindBySerialNumber(string serialNr, DeviceType deviceType);

        List<IDevice> GetAllForOIDs(List<OID> objectIds);

        List<IDevice> GetAllForType(DeviceType type);

        List<IDevice> GetAllForTypes(List<DeviceType> types);

        List<IDevice> GetAll();

        List<IDevice> GetAllUsingCardProfile(ICardProfile profile);

        List<IDevice> GetAllInstantPrintAllowed();

        IDevice Create(string ipOrSerial, DeviceType type);

        JObject GetTemporaryInstantPrintDevicesForSelectionBox(ISelectionBoxParameters args);

        /// <summary>
        /// The copy gets the new address and serial passed here.
        /// </summary>
        IDevice Copy(IDevice device, string newIpAddress, String newSerialNumber);

        long Delete(IEnumerable<OID> oids);

        long DeleteQueuesIds(List<OID> queuesOids);

        /// <summary>
        /// Takes the same paging arguments as GetDevicesForManagement and returns only the matching
        /// OIDs.
        /// </summary>
        List<OID> GetOidsForBatchQuery(IPaginatedListParameters args);

        JObject GetDevicesForManagement(IPaginatedListParameters args);

        JObject GetDevicesForSelectionBox(ISelectionBoxParameters args);

        /// <summary>
        /// The Multiple calls take execUser and return a long. MultipleChangeQuota returns nothing
        /// and uses add to pick the kind of quota change.
        /// </summary>
        long MultipleSetQueues(string execUser, List<OID> oids, List<OID> queueOids);

        long MultipleSetPrices(string execUser, List<OID> oids, Map<string, string> prices);

        long MultipleUseQuota(string execUser, List<OID> oids, bool use);

        void MultipleChangeQuota(string execUser, List<OID> oids, Map<string, string> args, bool add);

        long MultipleChangeCardProfile(string execUser, List<OID> oids, OID profile);

        long MultipleChangeCardSettings(string execUser, List<OID> oids, Map<string, string> args);

        long MultipleChangeEwbSettings(string execUser, List<OID> oids, Map<string, string> args);

        long MultipleChangePrintSettings(string execUser, List<OID> oids, Map<string, string> args);

        void ResolveAllHostnamesToIpAddresses();

        /// <summary>
        /// Converts hostname in IP
        /// 
        /// Single IPs are returned directly (valid and invalid ips), if it is not an ip or an invalid ip, try resolve it as a hostname
        /// </summary>
        /// <param name="ipOrHostname"></param>
        /// <param name="throwException">break immediately and throw exception, else return empty string</param>
        /// <returns>Real or resolved IP</returns>
        string ResolveHostnameToIpAddress(string ipOrHostname, bool throwException);

        /// <summary>
        /// for performance reason queries all ips with nslookup
        /// device.NameForReport is not provided here because the check is executed async, this causes errors in the DB calls, so it has to be run in the calling context
        /// </summary>
        /// <param name="ip"></param>
        void ResolveIpToHostnameInBackground(string ip);

        /// <summary>
        /// A call with no parameters that works on cloud devices.
        /// </summary>
        void InitializeNameForReportForCloud();

        /// <summary>
        /// Both classify one raw level through out flags. The toner version adds not installed and
        /// exists.
        /// </summary>
        void CheckDrawerLevel(int level, out bool isLow, out bool isEmpty);
        void CheckTonerLevel(int level, out bool isLow, out bool isEmpty, out bool tonerIsNotinstalled, out bool exists);
    }
}
