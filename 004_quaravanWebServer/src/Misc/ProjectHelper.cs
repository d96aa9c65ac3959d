/*
 * Builds the JSON answer for a user's project search. In the default mode it returns one page of
 * the user's own and global projects, plus the number of matching favorites. In favorites-only
 * mode it returns one page of favorites under a separate key. Both branches call
 * DataBase.ProjectFactory with the same search text and description flag, and each project is
 * serialized together with its subprojects. Paging totals come from the count that the factory
 * writes back through its ref argument.
 */
using Newtonsoft.Json.Linq;
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace quaravan.WebServer.Misc
{
    /// <summary>
    /// Static wrapper class for search projects
    /// </summary>
    public static class ProjectHelper
    {
        /// <summary>
        /// Build a search query for a user, that searches in project.Name and optionally in project.Description
        /// 
        /// If user has favorites set, it will return them aswell
        /// </summary>
        public static JObject SearchProjectByUser(string searchQuery, IUser user, bool favoritesOnly = false, int page = 0, int projectsPerPage = 0, ProjectSearchMode searchMode = ProjectSearchMode.Project)
        {
            JObject frame = new JObject();
            JArray projectsJson = new JArray();

            // Skip counts projects, not pages: page 2 with 10 per page skips 20. With the default
            // projectsPerPage of 0, skip is always 0.
            int skip = page * projectsPerPage;

            long foundProjects = 0;
            long foundFavorites = 0;

            List<IProject> userAndGlobalProjects;
            List<IProject> favoriteProjects;

            // Description search is switched on only when searchMode is
            // ProjectSearchMode.ProjectDesc. For any other mode only names are matched.
            if (!favoritesOnly)
            {
                // Get projects by this user aswell as global projects
                userAndGlobalProjects = DataBase.ProjectFactory.GetUserAndGlobal(new List<OID>(), user.ProjectSettings.ProjectIds, searchQuery, true, skip, projectsPerPage,
                    searchMode == ProjectSearchMode.ProjectDesc || searchMode == ProjectSearchMode.ProjectDesc, ref foundProjects);

                // Get favorites
                favoriteProjects = DataBase.ProjectFactory.GetUserFavorites(user.ProjectSettings.FavoriteProjectIds, searchQuery, true, 0, 0,
                    searchMode == ProjectSearchMode.ProjectDesc || searchMode == ProjectSearchMode.ProjectDesc, ref foundFavorites);
                
                // Create JSON
                foreach (var project in userAndGlobalProjects)
                {
                    JObject projectJson = new JObject();

                    projectJson.Add("id", project.Oid.ToString());
                    projectJson.Add("name", project.Name);
                    projectJson.Add("description", project.Description);
                    // A project that also appears in the user's favorites is still listed here,
                    // with this flag set to true.
                    projectJson.Add("is_favorite", user.ProjectSettings.FavoriteProjectIds.Contains(project.Oid));

                    JArray subprojects = new JArray();
                    project.Subprojects.ForEach((s0) => {
                        JObject s0Json = new JObject();
                        s0Json.Add("name", s0.Name);
                        s0Json.Add("description", s0.Description);
                        subprojects.Add(s0Json);
                    });
                    projectJson.Add("subprojects", subprojects);

                    projectsJson.Add(projectJson);
                }
            }
            else
            {
                // foundProjects is reset and then receives the favorites total. In this mode
                // project_count and max_page describe favorites, and "projects" stays an empty
                // array.
                foundProjects = 0;
                // Get favorites 
                favoriteProjects = DataBase.ProjectFactory.GetUserFavorites(user.ProjectSettings.FavoriteProjectIds, searchQuery, true, skip, projectsPerPage,
                    searchMode == ProjectSearchMode.ProjectDesc || searchMode == ProjectSearchMode.ProjectDesc, ref foundProjects);

                // Create JSON
                if (favoriteProjects.Count > 0)
                {
                    // The "favorites" key is added only when at least one favorite matched, so
                    // clients must cope with it being absent.
                    JArray favoritesJson = new JArray();
                    foreach (var project in favoriteProjects)
                    {
                        JObject projectJson = new JObject();

                        projectJson.Add("id", project.Oid.ToString());
                        projectJson.Add("name", project.Name);
                        projectJson.Add("description", project.Description);
                        projectJson.Add("is_favorite", user.ProjectSettings.FavoriteProjectIds.Contains(project.Oid));

                        JArray subprojects = new JArray();
                        project.Subprojects.ForEach((s0) => {
                            JObject s0Json = new JObject();
                            s0Json.Add("name", s0.Name);
                            s0Json.Add("description", s0.Description);
                            subprojects.Add(s0Json);
                        });
                        projectJson.Add("subprojects", subprojects);

                        favoritesJson.Add(projectJson);
                    }
                    frame.Add("favorites", favoritesJson);
                }
            }

            // In the default branch this is the size of the favorites list fetched without paging.
            // In favorites-only mode it is the number of favorites on the current page, not the
            // total.
            frame.Add("number_of_favorites", favoriteProjects.Count);

            // Example: 23 found with 10 per page gives ceil(2.3) - 1 = 2, so pages run from 0 to
            // 2. With 0 found the result is -1, which the clamp below turns into 0.
            int maxPage = projectsPerPage > 0 ? (int)Math.Ceiling((double)foundProjects / projectsPerPage) - 1 : 0; // -1 because we want a zero index
            frame.Add("projects", projectsJson);
            frame.Add("project_count", foundProjects);
            frame.Add("project_per_page", projectsPerPage);
            frame.Add("max_page", maxPage >= 0 ? maxPage : 0);

            return frame;
        }
    }
}
