/*
 * Holds a user's assigned and favorite project OIDs, the last project and subproject chosen, and
 * flags for using, requiring and skipping projects and for manual entry.
 */
using System.Collections.Generic;

namespace quaravan.Core.DB.NestedBson
{
    public interface IProjectSettings
    {
        List<OID> ProjectIds { get; }


        List<OID> FavoriteProjectIds { get; }

        string LastProject { get; set; }

        string LastSubproject { get; set; }

        bool Use { get; set; }

        bool Required { get; set; }

        bool SkipIfNone { get; set; }

        bool Manual { get; set; }

        bool ManualSubproject { get; set; }

        bool AddManual { get; set; }

        void AddProjects(List<IProject> projects);

        void RemoveProject(List<IProject> projects);

        /// <summary>
        /// Assigned projects are added and removed as IProject lists, and favorites are added and
        /// removed as OID lists, while SetFavoriteProjects takes IProject objects instead.
        /// </summary>
        void SetFavoriteProjects(List<IProject> projects);

        void AddFavoriteProjects(List<OID> projects);

        void RemoveFavoriteProjects(List<OID> projects);
    }
}
