/*
 * Answers the user portal's request for the current user's permissions with a JSON object that
 * maps each permission to its states.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using quaravan.Core.App.SecurityGroups;
using quaravan.Core.Auth;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Web.Misc;

namespace quaravan.WebServer.Userportal.Ajax
{
    /// <summary>
    /// Ajax Page for the User Permissions
    /// </summary>
    internal class AjaxPermissionsPage
    {
        private readonly IUser user;

        public AjaxPermissionsPage(IUser user, Lang language)
        {
            this.user = user;
        }

        /// <summary>
        /// Returns a list of all available user permissions
        /// </summary>
        public JObject PermissionsGetAll()
        {
            // The factory receives the user together with their Active Directory security groups
            // and their Azure AD groups, so permissions can be resolved from all three sources.
            var result = DataBase.PermissionFactory.GetAllPermissionsFor(user, new ActiveDirectoryGroups().GetSecurityGroupsForUser(user, false), AzureAdAuthentication.GetGroupsForUser(user, true));

            JObject dict = new JObject();
            foreach (var entry in result)
            {
                var permission = entry.Key;
                // Each permission maps to an array of booleans, one per state in the factory's
                // list, which is true for any state other than Prohibited.
                JArray permissionStates = new JArray(entry.Value.Select(x => x != PermissionState.Prohibited));
                // The key is the enum name with its first letter lower-cased, so a value named
                // Print becomes "print".
                dict.Add(permission.ToString().FirstCharacterToLower(), permissionStates);
            }

            return dict;
        }
    }
}
