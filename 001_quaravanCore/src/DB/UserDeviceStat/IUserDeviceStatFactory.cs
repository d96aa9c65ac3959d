/*
 * Gets or creates a record for a year, month and type from monthly data, finds records by OID,
 * lists all of them and batch-deletes. Three management queries return paginated JObjects for user
 * upload size, user page counts and device page counts, each taking an encryptPassword string.
 * UpdateMonthlyUserDeviceStat takes no arguments.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using quaravan.Core.DB;
using quaravan.Core.Web;
using quaravan.ToolBox;
using quaravan.ToolBox.Misc;
using System.Collections.Generic;

namespace quaravan.Core.DB.UserDeviceStat {
    public interface IUserDeviceStatFactory {
        IUserDeviceStat FindByOID(OID oid);
        IUserDeviceStat GetOrCreateUserDeviceStatByDate(int year, int month, UserDeviceStatType type, IMonthlyUserDeviceStatData userDeviceStatData);
        JObject GetUserUploadJobSizeForManagement(IPaginatedListParameters args, string encryptPassword);
        JObject GetUserPagesCountForManagement(IPaginatedListParameters args, string encryptPassword);
        JObject GetDevicePagesCountForManagement(IPaginatedListParameters args, string encryptPassword);
        void UpdateMonthlyUserDeviceStat();
        List<IUserDeviceStat> GetAll();
        long Delete(List<OID> oids);
    }
}
