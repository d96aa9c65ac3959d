/*
 * Looks up statistics records by OID, by a DateTime, or by year and month. The year-month key also
 * has GetOrCreate and Create variants, and records can be listed across a date range. Other
 * members add a device serial to the current month, update job-size sums, and estimate upload size
 * from StartupInfoData. Two Migrate methods take no parameters, and deletion works on OID lists.
 */
using Newtonsoft.Json;
using quaravan.Core.DB;
using quaravan.ToolBox;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using quaravan.ToolBox.Cloud;
namespace quaravan.Core.DB.Stat{
    public interface IStatFactory{
        IStat FindByOID(OID oid);
        List<IStat> GetAll();
        IStat GetFirstStat();
        IStat GetOrCreateStatByDate(DateTime date);
        IStat GetOrCreateStatByDate(int year, int month);
        IStat CreateStatByDate(int year, int month);
        IStat GetStatByDate(DateTime date);
        IStat GetStatByDate(int year, int month);
        List<IStat> GetAllStatsBetween(DateTime from, DateTime to);
        List<IStat> GetStatsWithTotalUploadJobSize(DateTime from, DateTime to);
        long GetEstimatedUploadJobSize(StartupInfoData startupInfo);
        void AddActiveSerialNumberToCurrentMonth(IDevice device);
        void UpdateJobSizeSums();
        void MigrateActiveSerialNumbers();
        void MigrateDateToYearMonth();
        long Delete(List<OID> oids);
    }     
}
