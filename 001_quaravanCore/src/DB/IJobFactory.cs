/*
 * Declares lookups, listings, creation, bulk changes and deletion for stored jobs. Listings filter
 * by user, queue, OIDs or device and page with skip and limit, and the management and Ewb job
 * lists take sort options. Bulk moves and user changes take the executing user's name and return a
 * long. The EwbSinglePrint calls fetch, list and reset jobs per device and user.
 */
using System;
using System.Collections.Generic;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB
{
    public interface IJobFactory
    {
        IJob FindByOID(OID oid);
        IJob FindByJobId(string jobId);
        IJob FindByUserAndJobId(IUser user, string jobId);
        IJob FindOneForPopup(IUser user, string client, string ip);
        IJob FindOneForSnmpAccounting(OID queueOid);
        List<IJob> GetAllForSnmpAccounting(OID queueOid);
        List<IJob> GetAll();
        List<IJob> GetAllForOIDs(List<OID> oids);
        List<IJob> GetAllForUsers(List<OID> userOids);
        List<IJob> GetAllForQueue(IQueue queue);
        /// <summary>
        /// The WithHidden variant below takes exactly the same parameters as this listing.
        /// </summary>
        List<IJob> GetAllForUserAndQueues(OID userId, List<OID> queueIds, int skip, int limit, bool hideColor, bool hidePrivate, bool popupMandatory, EwbJoblistSort ewbJoblistSort);
        List<IJob> GetAllForUserAndQueuesWithHidden(OID userId, List<OID> queueIds, int skip, int limit, bool hideColor, bool hidePrivate, bool popupMandatory, EwbJoblistSort ewbJoblistSort);
        /// <summary>
        /// includePrinted decides whether printed jobs are part of the count.
        /// </summary>
        long GetCountForQueue(OID queueOid, bool includePrinted);
        /// <summary>
        /// ignorePopupType defaults to false, so a call with four arguments keeps the popup type in
        /// play.
        /// </summary>
        IJob Create(IUser user, IQueue queue, PrintJobInfo jobInfo, CreatorType creator, bool ignorePopupType = false);
        IJob CreateHidden(IUser user, IQueue queue, PrintJobInfo jobInfo, CreatorType creator);
        long Delete(List<IJob> jobs);
        bool Delete(IJob job);
        IJob Duplicate(IJob dbJob);
        List<IJob> GetJobsForManagement(IQueue queue, int skip, int limit, string sort, string sortBy, List<OID> userFilter, bool includePrinted);
        long GetTotalCountForManagement(IQueue queue, List<OID> userFilter, bool includePrinted);
        /// <summary>
        /// Returns the OIDs of jobs selected in a queue under the user filter, leaving out
        /// exceptOids.
        /// </summary>
        List<OID> GetSelectedWithUserFilter(OID queueOid, List<OID> userFilter, List<OID> exceptOids);
        long MultipleJobsMove(string execUser, List<OID> oids, IQueue targetQueue);
        long MultipleChangeUser(string execUser, List<OID> oids, IUser user);
        /// <summary>
        /// The result is nullable, so there may be no last queue position.
        /// </summary>
        int? GetLastQueuePosition(IDevice device, IUser user);
        IJob GetNextForEwbSinglePrint(IDevice device, IUser user);
        List<IJob> GetEwbSinglePrintJobs(IDevice device, IUser user);
        void ResetEwbSinglePrint(IDevice device, IUser user, string reason);
        void UpdatePrintUser();
        /// <summary>
        /// Each key is a pair of strings that maps to its list of jobs.
        /// </summary>
        Dictionary<Tuple<string, string>, List<IJob>> GetAllEwbSinglePrintJobs();
        Dictionary<string, List<IJob>> GetAllEwbSinglePrintJobsForUser(IUser user);
        IJob FindByWorkflowId(IDevice device, IUser user, string workflowId);
        List<IJob> FindAllForUser(IUser user, int skip, int limit);
        void DeleteAllForFileName(string missingFile);
    }
}
