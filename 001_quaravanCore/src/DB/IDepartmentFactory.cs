/*
 * Looks up, lists, creates and deletes departments, and applies print settings and quota changes
 * to many departments at once.
 */
using Newtonsoft.Json.Linq;
using quaravan.Core.Web;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;

namespace quaravan.Core.DB
{
    public interface IDepartmentFactory
    {
        IDepartment FindByName(String name, bool ignoreCase);

        IDepartment FindByOID(OID oid);

        List<IDepartment> GetAll();

        /// <summary>
        /// Paginated overload that returns JSON, next to the plain list overload above.
        /// </summary>
        JObject GetAll(IPaginatedListParameters args);

        List<IDepartment> GetAllForOIDs(List<OID> oids);

        IDepartment Create(string name, DepartmentType type, string description);

        /// <summary>
        /// Delete and the batch setters below take the executing user's name as their first
        /// argument.
        /// </summary>
        long Delete(String execUser, List<OID> oids);

        JObject GetDepartmentsForSelectionBox(ISelectionBoxParameters args);

        JObject GetDepartmentsForSelectionBox(Map<string, string> args);

        List<OID> GetOidsForBatchOperation(IPaginatedListParameters args);

        long MultipleSetPrintSettings(string execUser, List<OID> oids, Map<string, string> args);

        void MultipleChangeQuota(string execUser, List<OID> oids, Map<string, string> args, bool add);
    }
}
