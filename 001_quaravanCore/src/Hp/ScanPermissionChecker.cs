/*
 * Sets each flag of a JSON permission object, in place, to whether the session's user passes the
 * HP permission check for that key on the device.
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
    public class ScanPermissionChecker
    {
        public static void VerifyUserScanPermissions(IDevice device, IEbxSession session, ref JObject permissions)
        {
            IUser user = UserFactory.FindByOID(session.UserId);
            // A missing user clears every flag.
            if (user == null)
            {
                Logger.General().Error(device.IpAddress, "Cant find user for HpOkSession");
                foreach (var property in permissions)
                    permissions[property.Key] = false;
                return;
            }

            // Unlike the print checker, this ignores the incoming value, so a flag sent as false
            // can come back true.
            foreach (var property in permissions)
            {

                // The user's groups are fetched again for each key.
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
