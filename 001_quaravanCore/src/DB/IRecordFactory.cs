/*
 * Declares creation, report queries, statistics and maintenance for records. A record is created
 * from RecordData and a RecordType, with or without an IUser. Reports read records through
 * GetRecordsForReport, using an IReportFilter, a timespan, a sort field name, a direction and a
 * limit. The two Match methods convert field names between record and report form. The remaining
 * methods page records by time range, give monthly statistics, rename users, copy user, department
 * and pin data into stored records, and delete.
 */
using quaravan.Core.App;
using quaravan.Core.Web;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using quaravan.Core.Report;
using Newtonsoft.Json.Linq;

namespace quaravan.Core.DB
{
    public interface IRecordFactory
    {

        IRecord Create(IUser user, RecordData data, RecordType type);
        IRecord CreateLimitedInfoRecord(RecordData data, RecordType type);
        void CreateRandom();
        long DeleteAllRandom();

        bool StartCopyNameForReportToDevice(bool undo, bool copyDevice, bool copyQueue);
        bool UpdateNameForReport(string oldNameForReport, string newNameForReport);

        void CreateIndex();

        /// <summary>
        /// sortBy is a string, while reports hold ReportField values. MatchReportFieldToRecordField
        /// converts between the two.
        /// </summary>
        List<IRecord> GetRecordsForReport(IReportFilter query, ReportFilterTimespan fromTo, string sortBy, ReportSortDirection sort, int limit);

        ReportField MatchRecordFieldToReportField(string field);
        string MatchReportFieldToRecordField(ReportField field);

        List<string> GetAvailableSortingFieldsForManagement();
        List<IRecord> FindForUser(IUser user, int skip, int limit, bool includeEco);
        IRecord FindByIpSerialOrNameAndWorkflowId(string ipSerialOrName, string workflowId);
        int GetPrintedPagesForUser(IUser user);
        /// <summary>
        /// Pages within a date range by index and amount, not by skip and limit.
        /// </summary>
        List<IRecord> GetRecordsBetween(DateTime from, DateTime to, int index, int amount);
        List<OID> GetAllRecordsOidsBetween(DateTime from, DateTime to);
        TotalMonthlyStatData GetMonthlyStat(DateTime from, DateTime to);
        long Delete(List<OID> oid);
        long DeleteRecordsBetween(DateTime from, DateTime to);
        bool CompactRecords();
        /// <summary>
        /// Takes old and new values for both the user name and the full name, so all four must be
        /// supplied.
        /// </summary>
        void RenameUser(string oldUserName, string newUserName, string oldUserFullName, string newUserFullName);
        List<string> GetUsersFromAllRecords();
        List<string> GetDepartmentsFromAllRecords();
        List<string> GetProjectsFromAllRecords();
        List<MonthlyUserStatData> GetPagesAndUploadJobSizePerUser(DateTime from, DateTime to);
        List<MonthlyDeviceStatData> GetPagesPerDevice(DateTime from, DateTime to);

        /// <summary>
        /// Each Old-suffixed selection box method has the same signature as its counterpart.
        /// </summary>
        JObject GetUsersFromRecordsForSelectionBox(Map<string, string> args);
        JObject GetUsersFromRecordsForSelectionBoxOld(Map<string, string> args);
        JObject GetDepartmentsFromRecordsForSelectionBox(Map<string, string> args);
        JObject GetDepartmentsFromRecordsForSelectionBoxOld(Map<string, string> args);
        JObject GetProjectsFromRecordsForSelectionBox(ISelectionBoxParameters args);
        JObject GetProjectsFromRecordsForSelectionBoxOld(ISelectionBoxParameters args);
        JObject GetDevicesFromRecordsForSelectionBox(ISelectionBoxParameters args, string filter);

        /// <summary>
        /// These three take lists of user or department objects, not OIDs.
        /// </summary>
        void UpdateRecordsWithUserFields(List<IUser> users);
        void UpdateRecordsWithDepartmentFields(List<IDepartment> departments);
        void UpdateRecordsWithUserPin(List<IUser> users);

        void DeleteDuplicatedEbCloudRecords();
    }
}
