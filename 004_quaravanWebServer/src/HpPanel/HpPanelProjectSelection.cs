/*
 * Handles project selection on an HP panel for the logged-in user: searching, choosing a project
 * and subproject, editing favorites and clearing the choice. Every handler except the reset first
 * rejects a missing session and users whose ProjectSettings.Use is off, each with translated error
 * JSON. A chosen project is stored both in the user's ProjectSettings and in the session. The
 * router reports ProjectSettings back with print and scan data.
 */
using System.Collections.Generic;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.WebServer.Misc;
using quaravan.WebServer.Web.Misc;
using quaravan.Core.Misc;
using quaravan.WebServer.Html;
using Newtonsoft.Json.Linq;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Web.Request;

namespace quaravan.WebServer.HpPanel {
	internal sealed class HpPanelProjectSelection {
		public JObject DoSearchProject(WebRequest request, IUser user, IEbxSession session) {
			if (session == null) {
				return WebTools.CreateErrorJson(Text.GetText("hp.panel.project_selection.error.no_session"));
			}

			if (!user.ProjectSettings.Use) {
				return
					WebTools.CreateErrorJson(
						Text.GetText("hp.panel.project_selection.error.project_selection_not_available.user"));
			}

			var returnObject = new JObject();

			// A missing search_query becomes an empty string; page and lines default to 0 and
			// favorites_only to false before the search is handed to ProjectHelper.
			var searchQuery = request.Parameters.GetStringValue("search_query");
			if(searchQuery == null) {
				searchQuery = "";
			}

			var page = request.Parameters.GetInteger("page", 0);
			var lines = request.Parameters.GetInteger("lines", 0);
			var favoritesOnly = request.Parameters.GetBool("favorites_only", false);

			return ProjectHelper.SearchProjectByUser(
			    searchQuery, user, favoritesOnly, page, lines,  ProjectSearchMode.Project);
		}

		/// <summary>
		/// Selects a project by project_id and, when the project has subprojects, a subproject by
		/// its name in subproject_id. The subproject is checked before anything is written, so a
		/// failed choice leaves the previous selection as it was. A project without subprojects
		/// clears any stored subproject. A null project_id or an unknown project gives the generic
		/// selection error.
		/// </summary>
		public JObject DoSelectProject(WebRequest request, IUser user, IEbxSession session) {
			if (session == null) {
				return WebTools.CreateErrorJson(Text.GetText("hp.panel.project_selection.error.no_session"));
			}

			if (!user.ProjectSettings.Use) {
				return
					WebTools.CreateErrorJson(
						Text.GetText("hp.panel.project_selection.error.project_selection_not_available.user"));
			}

			var projectId = request.Parameters.GetOID("project_id");
			var subprojectId = request.GetParam("subproject_id");
			IProject project = null;
			ISubproject subproject = null;

			if (!projectId.IsNull) {
				project = DataBase.ProjectFactory.FindByOID(projectId);
				if (project == null) {
					return WebTools.CreateErrorJson(Text.GetText("hp.panel.project_selection.error"));
				}
				if (project.Subprojects.Count > 0) {
					if (!string.IsNullOrEmpty(subprojectId)) {
						// Names are compared with Equals, so the case must match exactly.
						subproject = project.Subprojects.Find(proj => proj.Name.Equals(subprojectId));
						if (subproject != null) {
							user.ProjectSettings.LastSubproject = subproject.Name;
							session.Subproject = subproject.Name;
						} else {
							return
								WebTools.CreateErrorJson(string.Format(
									Text.GetText("hp.panel.project_selection.error.subproject_not_found_for_name"),
									subprojectId));
						}
					} else {
						
						return
							WebTools.CreateErrorJson(
								Text.GetText("hp.panel.project_selection.error.no_subproject_selected"));
					}
				} else if(project.Subprojects.Count == 0) {
					user.ProjectSettings.LastSubproject = string.Empty;
					session.Subproject = string.Empty;
				}

				// The project is written last, after any subproject, so on success both are
				// updated together.
				user.ProjectSettings.LastProject = project.Name;
				session.Project = project.Name;

				return WebTools.CreateSuccessJson(Text.GetText("hp.panel.project_selection.success.project_selected"));
			}

			return WebTools.CreateErrorJson(Text.GetText("hp.panel.project_selection.error"));
		}

		public JObject AddProjectToFavorites(WebRequest request, IUser user, IEbxSession session) {
			if (session == null) {
				return WebTools.CreateErrorJson(Text.GetText("hp.panel.project_selection.error.no_session"));
			}

			if (!user.ProjectSettings.Use) {
				return
					WebTools.CreateErrorJson(
						Text.GetText("hp.panel.project_selection.error.project_selection_not_available.user"));
			}

			var returnObject = new JObject();

			var projectId = request.Parameters.GetOID("project_id");
			// Adding a project that is already a favorite returns a warning, not an error, and
			// leaves the list unchanged.
			if (user.ProjectSettings.FavoriteProjectIds.Contains(projectId)) {
				return
					WebTools.CreateWarningJson(
						Text.GetText("hp.panel.project_selection.warning.project_already_added_to_favorites"));
			}

			user.ProjectSettings.AddFavoriteProjects(new List<OID> {projectId});
			return WebTools.CreateSuccessJson(Text.GetText("hp.panel.project_selection.success.project_added_to_favorites"));
		}

		public JObject RemoveProjectFromFavorites(WebRequest request, IUser user, IEbxSession session) {
			if (session == null) {
				return WebTools.CreateErrorJson(Text.GetText("hp.panel.project_selection.error.no_session"));
			}

			if (!user.ProjectSettings.Use) {
				return
					WebTools.CreateErrorJson(
						Text.GetText("hp.panel.project_selection.error.project_selection_not_available.user"));
			}

			var returnObject = new JObject();

			var projectId = request.Parameters.GetOID("project_id");
			// Removing a project that isn't a favorite likewise only warns.
			if (!user.ProjectSettings.FavoriteProjectIds.Contains(projectId)) {
				return
					WebTools.CreateWarningJson(Text.GetText("hp.panel.project_selection.warning.project_is_no_favorite"));
			}

			user.ProjectSettings.RemoveFavoriteProjects(new List<OID> {projectId});
			return WebTools.CreateSuccessJson(Text.GetText("hp.panel.project_selection.success.project_removed_from_favorites"));
		}

	    /// <summary>
	    /// Clears the user's last project and subproject but not the session's Project and
	    /// Subproject. Unlike the other handlers it doesn't check ProjectSettings.Use, and a
	    /// missing session or user gives the reset error.
	    /// </summary>
	    public JObject ResetProjectSelection(WebRequest request, IUser user, IEbxSession session) {
            var retVal = new JObject();

            if (session != null && user != null) {
                user.ProjectSettings.LastProject = string.Empty;
                user.ProjectSettings.LastSubproject = string.Empty;

                retVal = WebTools.CreateSuccessJson(Text.GetText("hp.panel.project_selection.success.reset"));
            } else {
                retVal = WebTools.CreateErrorJson(Text.GetText("hp.panel.project_selection.error.reset"));
            }
            return retVal;
        }
	}
}
