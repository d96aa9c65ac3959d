/*
 * Declares lookups, selection box feeds and bulk maintenance for queues. Lookups work by name,
 * OID, type, monitor or capability flag and return lists. Web-facing variants return JObject or
 * JArray built from paging or selection box parameters. Create needs the owning IMonitor, a name
 * and a QueueType. Deletes and bulk edits take OID lists and return a long.
 */
using System.Collections.Generic;
using quaravan.ToolBox.Misc;
using quaravan.Core.Web;
using Newtonsoft.Json.Linq;

namespace quaravan.Core.DB
{
    public interface IQueueFactory
    {
        /// <summary>
        /// Two name lookups, one also taking a monitor OID and one without. ignoreCase chooses
        /// case-insensitive matching.
        /// </summary>
        IQueue FindByName(OID monitorId, string name, bool ignoreCase);
        IQueue FindByName(string name, bool ignoreCase);
        IQueue FindByOID(OID oid);
        IQueue FindByNameForReport(string nameForReport);
        List<IQueue> GetAll();
        List<IQueue> GetAllForMonitor(OID monitorId);
        List<IQueue> GetAllVirtualQueues();
        List<IQueue> GetAllForMonitorAndCheckLicense(OID monitorId);
        List<IQueue> GetAllEbxForSolvimexDevice(OID deviceId);
        JObject GetAllQueuesForMonitor(IPaginatedListParameters args);
        List<IQueue> GetAllForOIDs(List<OID> objectIds);
        List<IQueue> GetAllVirtualForJobCleaner();
        List<IQueue> GetAllForType(QueueType type);
        /// <summary>
        /// params accepts any number of QueueType values or an array. Calling it with none passes
        /// an empty array.
        /// </summary>
        List<IQueue> GetAllForTypes(params QueueType[] types);
        List<IQueue> GetAllIppQueues();
        List<IQueue> GetAllIppQueuesForMonitor(OID monitorId);
        List<IQueue> GetAllPersonalizableIppQueues();
        JObject GetTemporaryInstantPrintQueuesForSelectionBox(ISelectionBoxParameters args);
        /// <summary>
        /// A property, so its getter runs on every access.
        /// </summary>
        bool HasPersonalizableIppQueues { get; }
        List<IQueue> GetAllDirectQueuesToGetIps(OID monitorOid);
        /// <summary>
        /// Takes IDevice objects and returns IQueue objects.
        /// </summary>
        List<IQueue> GetDistinctQueues(List<IDevice> devices);

        List<IQueue> GetAllInstantPrintAvailable();
        List<IQueue> GetAllInstantPrintAllowed();

        void PatchMoveToSmallBusiness(OID newMonitorId);
        void PatchMoveFromSmallBusiness(OID newMonitorId);

        /// <summary>
        /// Needs the IMonitor object rather than its OID.
        /// </summary>
        IQueue Create(IMonitor monitor, string name, QueueType type);
        long Delete(List<OID> oids);
        void UpdateLicenses();
        void UpdateHrnFieldForMonitor(IMonitor monitor, string hrnHostName);

        /// <summary>
        /// Returns an int, unlike the long results of Delete and MultipleChangeQueueSettings.
        /// </summary>
        int CloneDirectPrices(IQueue queue);

        JObject GetQueuesForSelectionBox(ISelectionBoxParameters args);
        JObject GetVirtualQueuesForSelectionBox(ISelectionBoxParameters args);
        JObject GetVirtualQueuesForUploadSelectionBox(ISelectionBoxParameters args, OID localMonitorId);
        JObject GetVirtualQueuesForChromeSelectionBox(ISelectionBoxParameters args, OID localMonitorId);
        JObject GetIppQueuesForSelectionBox(ISelectionBoxParameters args);
        JObject GetEbxAndVirtualQueuesForSelectionBox(ISelectionBoxParameters args);
        /// <summary>
        /// The direct-queue box returns a JArray, while the other selection boxes return a JObject.
        /// </summary>
        JArray GetDirectQueuesForSelectionBox(ISelectionBoxParameters args);
        JObject GetWindowsQueuesForSelectionBox(ISelectionBoxParameters args);

        /// <summary>
        /// Fallback queues are listed either for a monitor and target queue pair, or for a device.
        /// </summary>
        JArray GetAllFallbackQueues(OID monitorOid, IQueue targetQueue);
        JArray GetAllFallbackQueuesForDevice(IDevice device);

        /// <summary>
        /// One of two OID queries driven by paginated parameters; GetOidsForBatchOperation is the
        /// other.
        /// </summary>
        List<OID> GetOidsForBatchQuery(IPaginatedListParameters args);

        void RemoveUnassignedEbxQueues();

        /// <summary>
        /// Settings are passed as a string-to-string Map, so the caller formats every value as
        /// text.
        /// </summary>
        long MultipleChangeQueueSettings(List<OID> oids, Map<string, string> args);
        List<OID> GetOidsForBatchOperation(IPaginatedListParameters args);
        IQueue GetLocalStorageQueue();
    }
}
