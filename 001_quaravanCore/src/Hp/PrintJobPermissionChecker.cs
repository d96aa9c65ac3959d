/*
 * Narrows a JSON object of permission flags in place to what the session's user may do on the
 * device. Each key that is true is checked again against the user's HP permissions, using the
 * user's security groups, and stays true only if the check returns OK. Keys that are already false
 * stay false.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.App.SecurityGroups;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.ToolBox.Misc;
using quaravan.Core.Log;

namespace quaravan.Core.Hp
{
    public class PrintJobPermissionChecker
    {
        public static void VerifyUserPermissions(IDevice device, IEbxSession session, ref JObject permissions)
        {
            IUser user = UserFactory.FindByOID(session.UserId);
            // A missing user turns every flag false.
            if (user == null)
            {
                Logger.General().Error(device.IpAddress, "Cant find user for HpOkSession");
                foreach (var property in permissions)
                    permissions[property.Key] = false;
                return;
            }

            foreach (var property in permissions)
            {
                // Each value must convert to bool; for example {"a":true,"b":false} checks only a.
                if ((bool)permissions[property.Key])
                {
                    // The user's groups are fetched again for each true key.
                    ActiveDirectoryGroups ad = new ActiveDirectoryGroups();
                    List<SecurityGroup> securityGroups = ad.GetSecurityGroupsForUser(user, true);

                    PermissionCheckerResult permissionCheckerResult = PermissionFactory.CheckUserHpPermission(user, securityGroups, device, property.Key);
                    if (PermissionCheckerResult.OK == permissionCheckerResult)
                        permissions[property.Key] = true;
                    else
                        permissions[property.Key] = false;
                }
            }
        }
    }
}
