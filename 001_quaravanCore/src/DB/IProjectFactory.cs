/*
 * Declares lookup, paging and management queries for projects. The GetUserAndGlobal and
 * GetUserFavorites overloads page with skip and limit. They take count by ref, so the
 * implementation can write a total back and the caller must pass a variable. Results for the web
 * layer come back as JObject, built from IPaginatedListParameters or ISelectionBoxParameters.
 */
using quaravan.ToolBox.Misc;
using quaravan.Core.Web;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace quaravan.Core.DB
{
    /// <see cref="IProject"/>
    public interface IProjectFactory
    {
        IProject FindByOID(OID oid);
        IProject FindByName(string name, bool ignoreCase);
        List<IProject> GetAll();
        List<IProject> GetAllUserProjects();
        List<IProject> GetAllForMobileService(string pattern, string username, int skip, int limit);

        /// <summary>
        /// Later overloads add, in order, a favorites list and a flag to also search subprojects.
        /// The desc flag sets sort direction; the overloads without it leave direction to the
        /// implementation.
        /// </summary>
        List<IProject> GetUserAndGlobal(List<OID> projectIds, string search, int skip, int limit, bool desc, ref long count);
        List<IProject> GetUserAndGlobal(List<OID> favorites, List<OID> projectIds, string search, int skip, int limit, bool desc, ref long count);
        List<IProject> GetUserAndGlobal(List<OID> favorites, List<OID> projectIds, string search, bool deepSearchIncludeSubprojects, int skip, int limit, bool desc, ref long count);
        
        List<IProject> GetUserAndGlobal(List<OID> projectIds, string search, int skip, int limit, ref long count);
        List<IProject> GetUserAndGlobal(List<OID> favorites, List<OID> projectIds, string search, int skip, int limit, ref long count);
        /// <summary>
        /// Count-only companion that takes just the project ids, with no search or paging.
        /// </summary>
        long GetUserAndGlobalCount(List<OID> projectIds);
        List<IProject> GetUserFavorites(List<OID> projectIds, string search, int skip, int limit, bool desc, ref long count);
        List<IProject> GetUserFavorites(List<OID> projectIds, string search, bool deepSearchIncludeSubprojects, int skip, int limit, bool desc, ref long count);
        /// <summary>
        /// Pages the subprojects of one project, using the same search, skip, limit, desc and ref
        /// count pattern.
        /// </summary>
        List<ISubproject> GetSubprojectsByProjectOid(OID projectId, string search, int skip, int limit, bool desc, ref long count);
        List<IProject> GetAllForOIDs(IEnumerable<OID> oids);

        IProject Create(string projectName, string description, bool global);
        /// <summary>
        /// Accepts any IEnumerable of OIDs and returns a long.
        /// </summary>
        long Delete(IEnumerable<OID> oids);
        void DeleteAll();

        List<OID> GetOidsForBatchQuery(IPaginatedListParameters args);
        JObject GetProjectsForManagement(IPaginatedListParameters args);
        JObject GetProjectsForSelectionBox(ISelectionBoxParameters args);
        JObject GetUserProjectsForSelectionBox(ISelectionBoxParameters args);
    }
}
